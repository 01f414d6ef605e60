/*
 * Drives material properties on this object's Renderer from 32 separately serialized Vector4
 * fields. Awake, OnEnable, Update and OnDrawGizmos (the last only while enabled) each call
 * UpdateMaterialPropertyArray to copy the fields into AniMatCurveArray. Update and OnDrawGizmos
 * then call UpdatePropertyValues, which walks the control items and writes each item's chosen
 * curve into the named property of the chosen material, reading the vector according to the item's
 * type code. The copy has to come first, or the writes would use the previous frame's values. In
 * play mode it edits Renderer.materials, which are per-renderer instances; in edit mode it edits
 * sharedMaterials, so editor previews change the material assets themselves.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class AniMat: MonoBehaviour{
	//OK, so we can't animate arrays right now, so I've gotta brute force it
	public Vector4[] AniMatCurveArray = new Vector4[32];
	public int AniMatCurveCount = 32;
	/// <summary>
	/// Fields 00 to 31 are copied into array slots 0 to 31 in the same order.
	/// </summary>
	public Vector4 AniMatCurve00;
	public Vector4 AniMatCurve01;
	public Vector4 AniMatCurve02;
	public Vector4 AniMatCurve03;
	public Vector4 AniMatCurve04;
	public Vector4 AniMatCurve05;
	public Vector4 AniMatCurve06;
	public Vector4 AniMatCurve07;
	public Vector4 AniMatCurve08;
	public Vector4 AniMatCurve09;
	public Vector4 AniMatCurve10;
	public Vector4 AniMatCurve11;
	public Vector4 AniMatCurve12;
	public Vector4 AniMatCurve13;
	public Vector4 AniMatCurve14;
	public Vector4 AniMatCurve15;
	public Vector4 AniMatCurve16;
	public Vector4 AniMatCurve17;
	public Vector4 AniMatCurve18;
	public Vector4 AniMatCurve19;
	public Vector4 AniMatCurve20;
	public Vector4 AniMatCurve21;
	public Vector4 AniMatCurve22;
	public Vector4 AniMatCurve23;
	public Vector4 AniMatCurve24;
	public Vector4 AniMatCurve25;
	public Vector4 AniMatCurve26;
	public Vector4 AniMatCurve27;
	public Vector4 AniMatCurve28;
	public Vector4 AniMatCurve29;
	public Vector4 AniMatCurve30;
	public Vector4 AniMatCurve31;
	/// <summary>
	/// Each item names a material index into the renderer's material list, a property name, a curve
	/// index and a type code from 0 to 6.
	/// </summary>
	public MaterialPropertyControlItem[] AniMatCurveControlItems = new MaterialPropertyControlItem[0];    
	public virtual void Awake(){
		UpdateMaterialPropertyArray();	
	}
	public virtual void OnEnable(){
		UpdateMaterialPropertyArray();
	}
	// Update is called once per frame
	public virtual void Update(){
		UpdateMaterialPropertyArray();
		UpdatePropertyValues();
	}
	/// <summary>
	/// Writes the properties in the Scene view even outside play mode; a disabled component writes
	/// nothing.
	/// </summary>
	public virtual void OnDrawGizmos(){
		if( enabled ){			
			UpdateMaterialPropertyArray();
			UpdatePropertyValues();
		}
	}
	/// <summary>
	/// Requires a Renderer on this object, and each enabled item's materialID must index into its
	/// material array. Items that are not enabled leave their property untouched.
	/// </summary>
	public virtual void UpdatePropertyValues(){
		Color tempColor;
		Material[] tempMats = null;
		//Meshrenderer
		tempMats = Application.isPlaying ? gameObject.GetComponent<Renderer>().materials : gameObject.GetComponent<Renderer>().sharedMaterials;	
		//For each possible item created in the ControlItems array...
		for(int i = 0; i < AniMatCurveControlItems.Length; i ++){
			//If the material property is set to true...
			if(AniMatCurveControlItems[i].AniMatCurveEnabled){
				int thisCurveID = AniMatCurveControlItems[i].curveID;
				//Set the value of corrosponding property.
				switch(AniMatCurveControlItems[i].materialPropertyTypeActiveItem){
				// Maps x, y, z and w to r, g, b and a; for example, curve (1, 0.5, 0, 0.25) sets
				// the color (1, 0.5, 0, 0.25).
				case 0: //Color		
					tempMats[AniMatCurveControlItems[i].materialID].SetColor(AniMatCurveControlItems[i].materialPropertyName, new Color(
					AniMatCurveArray[thisCurveID].x,
					AniMatCurveArray[thisCurveID].y,
					AniMatCurveArray[thisCurveID].z,
					AniMatCurveArray[thisCurveID].w));
					break;
				case 1:	//AlphaMask
					// Reads the current color so that its alpha is kept and the curve's w is
					// ignored; for example, an existing alpha of 0.8 with curve (1, 0, 0, 0.1)
					// gives (1, 0, 0, 0.8).
					tempColor = tempMats[AniMatCurveControlItems[i].materialID].GetColor(AniMatCurveControlItems[i].materialPropertyName);
					
					tempMats[AniMatCurveControlItems[i].materialID].SetColor(AniMatCurveControlItems[i].materialPropertyName, new Color(
						AniMatCurveArray[thisCurveID].x,
						AniMatCurveArray[thisCurveID].y,
						AniMatCurveArray[thisCurveID].z,
						tempColor.a));
					break;
				case 2:	//Color Reset 
					// The reverse of case 1: it keeps the current r, g and b and replaces only the
					// alpha with the curve's w.
					tempColor = tempMats[AniMatCurveControlItems[i].materialID].GetColor(AniMatCurveControlItems[i].materialPropertyName);

					tempMats[AniMatCurveControlItems[i].materialID].SetColor(AniMatCurveControlItems[i].materialPropertyName, new Color(
						tempColor.r,
						tempColor.g,
						tempColor.b,
						AniMatCurveArray[thisCurveID].w));
					break;
				case 3:	//Tile + Offset
					// x and y become the texture scale, and z and w become the offset.
					tempMats[AniMatCurveControlItems[i].materialID].SetTextureScale(AniMatCurveControlItems[i].materialPropertyName, new Vector2(
					AniMatCurveArray[thisCurveID].x,
					AniMatCurveArray[thisCurveID].y));
					
					tempMats[AniMatCurveControlItems[i].materialID].SetTextureOffset(AniMatCurveControlItems[i].materialPropertyName, new Vector2(
					AniMatCurveArray[thisCurveID].z,
					AniMatCurveArray[thisCurveID].w));
					break;
				case 4:	//Tile
					// Uses only x and y; z and w are ignored.
					tempMats[AniMatCurveControlItems[i].materialID].SetTextureScale(AniMatCurveControlItems[i].materialPropertyName, new Vector2(
					AniMatCurveArray[thisCurveID].x,
					AniMatCurveArray[thisCurveID].y));
					break;
				case 5:	//Offset
					// Uses only z and w, so the same curve layout serves cases 3, 4 and 5.
					tempMats[AniMatCurveControlItems[i].materialID].SetTextureOffset(AniMatCurveControlItems[i].materialPropertyName, new Vector2(
					AniMatCurveArray[thisCurveID].z,
					AniMatCurveArray[thisCurveID].w));
					break;
				case 6:	//Float
					// Uses only the curve's x component.
					tempMats[AniMatCurveControlItems[i].materialID].SetFloat(AniMatCurveControlItems[i].materialPropertyName,
						AniMatCurveArray[thisCurveID].x);
					break;
				// Any other type code skips the item; the continue moves on to the next loop
				// iteration.
				default:
					continue;
				}				
			}
		}		
	}
	
	public virtual void UpdateMaterialPropertyArray(){
		AniMatCurveArray[0] = AniMatCurve00;
		AniMatCurveArray[1] = AniMatCurve01;
		AniMatCurveArray[2] = AniMatCurve02;
		AniMatCurveArray[3] = AniMatCurve03;
		AniMatCurveArray[4] = AniMatCurve04;
		AniMatCurveArray[5] = AniMatCurve05;
		AniMatCurveArray[6] = AniMatCurve06;
		AniMatCurveArray[7] = AniMatCurve07;
		AniMatCurveArray[8] = AniMatCurve08;
		AniMatCurveArray[9] = AniMatCurve09;
		AniMatCurveArray[10] = AniMatCurve10;
		AniMatCurveArray[11] = AniMatCurve11;
		AniMatCurveArray[12] = AniMatCurve12;
		AniMatCurveArray[13] = AniMatCurve13;
		AniMatCurveArray[14] = AniMatCurve14;
		AniMatCurveArray[15] = AniMatCurve15;
		AniMatCurveArray[16] = AniMatCurve16;
		AniMatCurveArray[17] = AniMatCurve17;
		AniMatCurveArray[18] = AniMatCurve18;
		AniMatCurveArray[19] = AniMatCurve19;
		AniMatCurveArray[20] = AniMatCurve20;
		AniMatCurveArray[21] = AniMatCurve21;
		AniMatCurveArray[22] = AniMatCurve22;
		AniMatCurveArray[23] = AniMatCurve23;
		AniMatCurveArray[24] = AniMatCurve24;
		AniMatCurveArray[25] = AniMatCurve25;
		AniMatCurveArray[26] = AniMatCurve26;
		AniMatCurveArray[27] = AniMatCurve27;
		AniMatCurveArray[28] = AniMatCurve28;
		AniMatCurveArray[29] = AniMatCurve29;
		AniMatCurveArray[30] = AniMatCurve30;
		AniMatCurveArray[31] = AniMatCurve31;
	}
	
	/// <summary>
	/// Builds a new array holding every item except index i, in the original order; for example,
	/// [A, B, C] with i = 1 gives [A, C]. If i is out of range, all items are kept. The field is
	/// then pointed at the new array.
	/// </summary>
	public virtual void RemoveItemFromList(int i){
		MaterialPropertyControlItem[] tempArray = new MaterialPropertyControlItem[0];
		for(int x =0; x < AniMatCurveControlItems.Length; x ++){
			if(x != i){
				tempArray = tempArray.Concat(new MaterialPropertyControlItem[]{AniMatCurveControlItems[x]}).ToArray();
			}
		}
		AniMatCurveControlItems = tempArray;
	}
}
