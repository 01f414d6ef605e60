/*
 * Scrolls texture offsets every frame on the renderer's materials, for each of up to four texture
 * properties that have been switched on. It works on either one material slot or all slots, and on
 * shared or per-renderer materials. The U and V speeds can be changed at runtime through
 * SetOffsetU and SetOffsetV.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Velletia/TextureScroll")]
public class VelletiaTexScroll : MonoBehaviour {
	
	public float offset_U = 0.1f;
	public float offset_V = 0.1f;
	/// <summary>
	/// This slot index is used only when all_ID is false, and it must be lower than the renderer's
	/// material count.
	/// </summary>
	public int material_ID;
	public bool all_ID;
	public bool diffuse;
	public bool normalmap;
	public bool lightmap;
	public bool cubemap;
	public bool useSharedMaterials;
	
	// Update is called once per frame
	virtual public void Update () {
		ScrollTexture();
	}
	
	
	virtual public void ScrollTexture(){
	
		if (diffuse){
			// A property is scrolled only on materials whose shader has it, because DoScroll
			// checks HasProperty first.
			DoScroll("_MainTex");
		}
		if (normalmap){
			DoScroll("_BumpMap");
		}
		if (lightmap){
			DoScroll("_LightMap");
		}
		if (cubemap){
			DoScroll("_Cube");
		}
	}
	
	virtual public void DoScroll(string prop){
		
		Vector2 offset = new Vector2(0,0);
		float newX = 0;
		float newY = 0;
		
		Material[] mats=null;
		
		// sharedMaterials are the assets themselves, so scrolling them moves the texture on every
		// renderer that uses those materials. materials gives copies for this renderer only.
		if (useSharedMaterials){
			mats = GetComponent<Renderer>().sharedMaterials;
		}else{
			mats = GetComponent<Renderer>().materials;
		}
		
		// Scaling by deltaTime makes offset_U and offset_V speeds in texture widths per second, so
		// the rate does not depend on frame rate.
		float UV_U = Time.deltaTime * offset_U;
		float UV_V = Time.deltaTime * offset_V;
		
		if (all_ID==true){
			
			for (int i = 0 ; i < mats.Length; i++ ){
				if (mats[i].HasProperty(prop)==true){
					offset= mats[i].GetTextureOffset(prop);
					// Subtracting the floor keeps the offset between 0 and 1. For example, 0.95 +
					// 0.1 = 1.05 becomes 0.05, and -0.02 becomes 0.98.
					newX = offset.x + UV_U - Mathf.Floor(offset.x+ UV_U);
					newY = offset.y + UV_V - Mathf.Floor(offset.y+ UV_V);
					mats[i].SetTextureOffset(prop, new Vector2(newX, newY ) );
				}
			}
			
		}else{
			
			if (mats[material_ID].HasProperty(prop)==true){
				offset= mats[material_ID].GetTextureOffset(prop);
				newX = offset.x + UV_U - Mathf.Floor(offset.x+ UV_U);
				newY = offset.y + UV_V - Mathf.Floor(offset.y+ UV_V);
				mats[material_ID].SetTextureOffset(prop, new Vector2(newX, newY ) );
			}
		}
		
		
		
		
		
	}

    /// <summary>
    /// Takes its value from the first element of the array through Convert.ToSingle, so numbers and
    /// numeric strings both work. An empty array leaves offset_U unchanged.
    /// </summary>
    public virtual void SetOffsetU(object[] _params)
    {
        if (_params.Length > 0)
            offset_U = System.Convert.ToSingle(_params[0]);
    }

    /// <summary>
    /// Works the same way as SetOffsetU, but for the V speed.
    /// </summary>
    public virtual void SetOffsetV(object[] _params)
    {
        if (_params.Length > 0)
            offset_V = System.Convert.ToSingle(_params[0]);
    }
}
