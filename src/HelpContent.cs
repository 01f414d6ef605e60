/*
 * Builds one help-page entry (a style name, an optional image and a label) from a JSON object and
 * prepares its text for display. JsonToObject resets the rect and reads the style and text. It
 * then takes the image either from an explicit image key or from a leading bracketed id in the
 * text, and fills placeholder tokens from service, language and dbinit data. When OnGUI rendering
 * is in use it finally reflows the text for right-to-left languages. The private tempText field is
 * a scratch buffer that these steps overwrite one after another.
 */
using LitJson;
using System;
using UnityEngine;
using Debug = RenderSharp.Debug;

[Serializable]
public class HelpContent
{
	public Rect rect = kConstants.NULLRECT;
	public Texture2D image;
	public string imageId = "";
	public string style = "";
	public GUITextData label = new GUITextData();

	private string tempText = "";

	public virtual void JsonToObject(JsonData jsonData)
	{
		if (jsonData != null)
		{
			#region "try"
			try
			{
				ResetRect();

				// The "nolang_style" key takes precedence over "style" when both are present.
				if (kJson.JsonContainsKey(jsonData, "nolang_style"))
				{
					style = kJson.JsonToString(jsonData["nolang_style"]);
				}
				else
				{
					style = kJson.JsonToString(jsonData["style"]);
				}

				if (kJson.JsonContainsKey(jsonData, "text"))
				{
					tempText = kJson.JsonToString(jsonData["text"]);
				}

				// The label is replaced with a fresh GUITextData holding the trimmed text, so
				// nothing from an earlier parse survives.
				if (label != null)
				{
					tempText = tempText.Trim();
					label = new GUITextData();
					label.SetNewText(tempText);
				}

				// An explicit "nolang_image" wins; otherwise ParseImage looks for an image id in
				// brackets at the start of the text.
				if (kJson.JsonContainsKey(jsonData, "nolang_image"))
				{
					imageId = kJson.JsonToString(jsonData["nolang_image"]);
					LoadImage();
				}
				else
				{
					ParseImage();
				}

				// Placeholders are replaced after the bracketed image id has been removed, and the
				// right-to-left conversion runs last because it needs the loaded image width.
				ReplaceVariables();

				if (k.service.UsingOnGUI())
				{
					ConvertRightToLeft();
				}
			}
			catch (Exception ex)
			{
				// Any exception is only logged, so the fields may be left partly updated.
				Debug.LogError(ex.ToString());
			}
			#endregion "try"
		}
	}

	public virtual void LoadImage()
	{
		// An empty imageId loads nothing and keeps the current image.
		if (!kUtils.StringEmpty(imageId))
		{
			#region "try"
			try
			{
				ResetRect();
				string pref = "";

				SkinStruct skin = kSkinManager.skin;
				// Development skins load from Resources under "GUI Images/Help/" with the
				// development prefix; other skins go through the skin manager, both using
				// "<prefix>GUI Help <imageId>".
				if (kService.skinManager.developmentSkin)
				{
					pref = "GUI Images/Help/" + kService.skinManager.developmentSkinPrefix + "GUI Help ";
					image = (Texture2D)Resources.Load(pref + imageId, typeof(Texture2D));
				}
				else
				{
					pref = skin.prefix + "GUI Help ";
					image = k.skinManager.LoadAsset(pref + imageId, typeof(Texture2D)) as Texture2D;
				}
			}
			catch
			{
			}
			#endregion "try"
		}
	}

	public virtual void ResetRect()
	{
		rect = kConstants.NULLRECT;
	}

	private void ParseImage()
	{
		if (label != null)
		{
			tempText = label.GetRawText();
			if (!kUtils.StringEmpty(tempText))
			{
				if (tempText.Length > 1)
				{
					// Example: "[logo] Press start" has "]" at index 5, so Substring(1, 4) gives
					// imageId "logo", and the remaining text is "Press start". "[]" yields an
					// empty id, so LoadImage does nothing.
					if (tempText.IndexOf("[") == 0 && tempText.IndexOf("]") > 0)
					{
						imageId = tempText.Substring(1, tempText.IndexOf("]") - 1);
						tempText = tempText.Replace("[" + imageId + "]", "").Trim();
						LoadImage();
						label.SetRawText(tempText);
					}
				}
			}
		}
	}

	private void ReplaceVariables()
	{
		if (label != null)
		{
			// Uses the raw text when present and falls back to GetText otherwise.
			if (label.GetRawText() != "")
			{
				tempText = label.GetRawText();
			}
			else
			{
				tempText = label.GetText();
			}

			#region "try"
			try
			{
				// Each data lookup has its own try, so a missing key logs an error and leaves that
				// token in place while the others are still replaced.
				if (tempText.IndexOf("%emailLink%") > -1)
				{
					tempText = tempText.Replace("%emailLink%", kJson.JsonToString(kData.service["links"]["email"]));
				}
			}
			catch (Exception)
			{
				Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_SERVICE_LANG);
			}
			#endregion "try"


			if (tempText.IndexOf("%versionAsset%") > -1)
			{
				string verSuffix = "";
 
                // Platforms not listed get no suffix. Example: prefix "2", number "14" on Windows
                // gives "2.14w".
                switch (Application.platform)
				{
					case RuntimePlatform.WindowsPlayer:
					case RuntimePlatform.WindowsEditor:
						verSuffix = "w";
						break;
					case RuntimePlatform.OSXPlayer:
					case RuntimePlatform.OSXEditor:
						verSuffix = "m";
						break;
					case RuntimePlatform.LinuxPlayer:
						verSuffix = "u";
						break;
					case RuntimePlatform.Android:
						verSuffix = "a";
						break;
					case RuntimePlatform.IPhonePlayer:
						verSuffix = "i";
						break;
				}
                tempText = tempText.Replace("%versionAsset%", RenderPlayer.renderPlayer.versionNumberPrefix + "." + RenderPlayer.renderPlayer.versionNumber + verSuffix);
			}


			#region "try"
			try
			{
				if (tempText.IndexOf("%title3D%") > -1)
				{
					tempText = tempText.Replace("%title3D%", kJson.JsonToString(kData.language.dbinit["title"]));
				}
			}
			catch (Exception)
			{
				Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_DBINIT_LANG);
			}
			#endregion "try"

			#region "try"
			try
			{
				if (tempText.IndexOf("%version3D%") > -1)
				{
					tempText = tempText.Replace("%version3D%", kJson.JsonToString(kData.dbinit["version"]));
				}
			}
			catch (Exception)
			{
				Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_DBINIT);
			}
			#endregion "try"

			label.SetNewText(tempText);
		}
	}

	private void ConvertRightToLeft()
	{
		if (label != null)
		{
			GUISkin gs = kService.skinManager.GetCurrentGUISkin();
			tempText = label.GetRawText();

			// Conversion needs a current skin, a right-to-left language and non-empty text.
			if (gs && kService.data.IsRightToLeft() && !kUtils.StringEmpty(tempText))
			{
				GUIStyle paragraphStyle = gs.GetStyle("Help Paragraph");
				GUIStyle labelStyle = gs.GetStyle("Help Label");
				GUIStyle floatedImageStyle = gs.GetStyle("Help Floated Image");
				// Example: max width 600, paragraph margins 10+10, image 100 wide with margins 5+5
				// gives 470 pixels for the text.
				int width = kService.helpPage.GetContentMaxWidth();

				width -= (paragraphStyle.margin.left + paragraphStyle.margin.right);

				if (image)
				{
					width -= (floatedImageStyle.margin.left + floatedImageStyle.margin.right + image.width);
				}

				// Text containing "@" is left unconverted.
				if (tempText.IndexOf("@") <= -1)
				{
					label.SetText(kConverter.TextToRTL(tempText, width, labelStyle), labelStyle.fontSize, width);
				}
			}
		}
	}
}
