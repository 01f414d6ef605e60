/*
 * Holds the background, hint and link textures for 2D or 3D text and loads them for the current
 * skin. Each loader picks one of two sources. In development-skin mode it reads from Resources
 * under a fixed folder plus the development prefix. Otherwise it asks the skin manager for assets
 * named with the skin's prefix. Both loaders write the same fields, so whichever runs last decides
 * which set is held.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TextResourcesStruct {
	public Texture2D backgroundColored;
	public Texture2D backgroundGrey;
	public Texture2D backgroundSelectedNormal;
	public Texture2D backgroundSelectedWrong;

	public Texture2D hintTexture;
	/// <summary>
	/// Private and exposed only through GetLinkTexture, so callers can read it but not replace it.
	/// </summary>
	private Texture2D linkTexture;
	
	public virtual Texture2D GetLinkTexture() {
		return linkTexture;
	}
	
	public virtual void Load2DTextures() {
		try {
			SkinStruct skinContent = kSkinManager.skin;
			// Only the 2D hint has a right-to-left variant: in right-to-left mode " RTL" is
			// appended to its asset name, giving prefix + "Text2D Hint RTL".
			string micro_langauge_modifer = k.data.IsRightToLeft() ? " RTL" : "";

			if (kService.skinManager.developmentSkin)
			{
				// Folder, development prefix and asset name are joined with no separator added, so
				// the prefix must carry any slash it needs.
				var textureString = "Textures/Text2D/"+kService.skinManager.developmentSkinPrefix;

				// The as cast turns an asset that is missing or of another type into a null field
				// instead of an exception.
				backgroundColored = Resources.Load(textureString + "Text2D Bg Colored", typeof(Texture2D)) as Texture2D;
				backgroundGrey = Resources.Load(textureString + "Text2D Bg Grey", typeof(Texture2D)) as Texture2D;
				backgroundSelectedNormal = Resources.Load(textureString + "Text2D Bg Selected Normal", typeof(Texture2D)) as Texture2D;
				backgroundSelectedWrong = Resources.Load(textureString + "Text2D Bg Selected Wrong", typeof(Texture2D)) as Texture2D;

				hintTexture = Resources.Load(textureString + "Text2D Hint" + micro_langauge_modifer, typeof(Texture2D)) as Texture2D;
				linkTexture = Resources.Load(textureString + "Text2D Link", typeof(Texture2D)) as Texture2D;
			}
			else
			{

				// In skin mode every name starts with the skin's prefix, so each skin supplies its
				// own set under the same base names.
				backgroundColored = k.skinManager.LoadAsset(skinContent.prefix + "Text2D Bg Colored", typeof(Texture2D)) as Texture2D;
				backgroundGrey = k.skinManager.LoadAsset(skinContent.prefix + "Text2D Bg Grey", typeof(Texture2D)) as Texture2D;
				backgroundSelectedNormal = k.skinManager.LoadAsset(skinContent.prefix + "Text2D Bg Selected Normal", typeof(Texture2D)) as Texture2D;
				backgroundSelectedWrong = k.skinManager.LoadAsset(skinContent.prefix + "Text2D Bg Selected Wrong", typeof(Texture2D)) as Texture2D;

				hintTexture = k.skinManager.LoadAsset(skinContent.prefix + "Text2D Hint" + micro_langauge_modifer, typeof(Texture2D)) as Texture2D;
				linkTexture = k.skinManager.LoadAsset(skinContent.prefix + "Text2D Link", typeof(Texture2D)) as Texture2D;
			}
		} catch (Exception) {
		}
	}
	
	public virtual void Load3DTextures() {
		try {
			SkinStruct skinContent = kSkinManager.skin;

			//Load the resources
			if (kService.skinManager.developmentSkin)
			{
				var textureString = "Textures/Text3D/"+kService.skinManager.developmentSkinPrefix;

				backgroundColored = Resources.Load(textureString+"Text3D Bg Colored", typeof(Texture2D)) as Texture2D;
				backgroundGrey = Resources.Load(textureString+"Text3D Bg Grey", typeof(Texture2D)) as Texture2D;
				backgroundSelectedNormal = Resources.Load(textureString+"Text3D Bg Selected Normal", typeof(Texture2D)) as Texture2D;
				backgroundSelectedWrong = Resources.Load(textureString+"Text3D Bg Selected Wrong", typeof(Texture2D)) as Texture2D;

				// Unlike the 2D loader, the 3D hint has no right-to-left variant.
				hintTexture = Resources.Load(textureString+"Text3D Hint", typeof(Texture2D)) as Texture2D;
				linkTexture = Resources.Load(textureString+"Text3D Link", typeof(Texture2D)) as Texture2D;
			}
			else
			{
				
				backgroundColored = k.skinManager.LoadAsset(skinContent.prefix+"Text3D Bg Colored", typeof(Texture2D)) as Texture2D;
				backgroundGrey = k.skinManager.LoadAsset(skinContent.prefix+"Text3D Bg Grey", typeof(Texture2D)) as Texture2D;
				backgroundSelectedNormal = k.skinManager.LoadAsset(skinContent.prefix+"Text3D Bg Selected Normal", typeof(Texture2D)) as Texture2D;
				backgroundSelectedWrong = k.skinManager.LoadAsset(skinContent.prefix+"Text3D Bg Selected Wrong", typeof(Texture2D)) as Texture2D;
				
				hintTexture = k.skinManager.LoadAsset(skinContent.prefix+"Text3D Hint", typeof(Texture2D)) as Texture2D;
				linkTexture = k.skinManager.LoadAsset(skinContent.prefix+"Text3D Link", typeof(Texture2D)) as Texture2D;
			}
		} catch (Exception) {
		}
	}
}
