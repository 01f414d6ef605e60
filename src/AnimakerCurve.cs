/*
 * Drives the GameObjects in elements from one float each physics step while playing.
 * propertyNameID picks one of 34 operations, and AnimateElements applies animakerFloatProperty to
 * every element through the matching helper. Each helper reads the current scale, position or
 * color, replaces a single component with the value, and writes it back, so the other components
 * keep what they held. IDs outside 0 to 33 change nothing.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class AnimakerCurve : MonoBehaviour
{
	[HideInInspector]
	public string description = "";
	[HideInInspector]
	public AnimationCurve animakerCurve = new AnimationCurve();
	[HideInInspector]
	public GameObject[] elements = new GameObject[0];
	[HideInInspector]
	public bool isPreview = true;
	[HideInInspector]
	public bool isEnabled = true;

	/// <summary>
	/// Selects the switch case in AnimateElements, which fixes both the target (scale, renderer,
	/// color, position) and the component written.
	/// </summary>
	[HideInInspector]
	public int propertyNameID;
	[HideInInspector]
	public float animakerFloatProperty;
	[HideInInspector]
	public float[] animakerFloatPropertyArray;
	[HideInInspector]
	public int animakerIntProperty;
	[HideInInspector]
	public int[] animakerIntPropertyArray;
	[HideInInspector]
	public bool animakerBoolProperty;
	[HideInInspector]
	public bool[] animakerBoolPropertyArray;
	[HideInInspector]
	public string[] animakerStringPropertyArray;

	public virtual void Update () {
	}

	/// <summary>
	/// The work happens here rather than in Update, which is empty. So elements change only in play
	/// mode, at the physics rate, and only while isEnabled is set.
	/// </summary>
	public virtual void FixedUpdate () {
		if (Application.isPlaying && isEnabled) {
			AnimateElements();
		}
	}

	//Animates Elements
	public virtual void AnimateElements () {
		//Animates Element
		switch (propertyNameID) {

			// IDs 0 to 3 scale: 0 sets all three axes, and 1 to 3 set x, y and z alone.
			case 0:
				ScaleTransforms ( elements , animakerFloatProperty, 0 );
				break;

			case 1:
				ScaleTransforms ( elements , animakerFloatProperty, 1 );
				break;

			case 2:
				ScaleTransforms ( elements , animakerFloatProperty, 2 );
				break;

			case 3:
				ScaleTransforms ( elements , animakerFloatProperty, 3 );
				break;

			// Renderers are turned on when the value is positive and off at zero or below.
			case 4:
				SetRenderers ( elements , animakerFloatProperty > 0 );
				break;

				// IDs 5 to 8 set red, green, blue and alpha of "_Color" on material 0.
				case 5:
				SetMaterialColor ( elements , animakerFloatProperty, 0, "_Color", 0 );
				break;

			case 6:
				SetMaterialColor ( elements , animakerFloatProperty, 0, "_Color", 1 );
				break;

			case 7:
				SetMaterialColor ( elements , animakerFloatProperty, 0, "_Color", 2 );
				break;

			case 8:
				SetMaterialColor ( elements , animakerFloatProperty, 0, "_Color", 3 );
				break;

			// ID 9 sets the alpha of both kText2D colors. IDs 10 to 13 set text red, green, blue
			// and alpha, and 14 to 17 do the same for the background.
			case 9:
				SetText2DAllColors ( elements , animakerFloatProperty, 3 );
				break;

			case 10:
				SetText2DTextColor ( elements , animakerFloatProperty, 0 );
				break;

			case 11:
				SetText2DTextColor ( elements , animakerFloatProperty, 1 );
				break;

			case 12:
				SetText2DTextColor ( elements , animakerFloatProperty, 2 );
				break;

			case 13:
				SetText2DTextColor ( elements , animakerFloatProperty, 3 );
				break;

			case 14:
				SetText2DBackgroundColor ( elements , animakerFloatProperty, 0 );
				break;

			case 15:
				SetText2DBackgroundColor ( elements , animakerFloatProperty, 1 );
				break;

			case 16:
				SetText2DBackgroundColor ( elements , animakerFloatProperty, 2 );
				break;

			case 17:
				SetText2DBackgroundColor ( elements , animakerFloatProperty, 3 );
				break;

			// IDs 18 to 30 repeat that scheme for kText3D. ID 18 sets the alpha of all three
			// colors, and 27 to 30 set the shadow color.
			case 18:
				SetText3DAllColors ( elements , animakerFloatProperty, 3 );
				break;

			case 19:
				SetText3DTextColor ( elements , animakerFloatProperty, 0 );
				break;

			case 20:
				SetText3DTextColor ( elements , animakerFloatProperty, 1 );
				break;

			case 21:
				SetText3DTextColor ( elements , animakerFloatProperty, 2 );
				break;

			case 22:
				SetText3DTextColor ( elements , animakerFloatProperty, 3 );
				break;

			case 23:
				SetText3DBackgroundColor ( elements , animakerFloatProperty, 0 );
				break;

			case 24:
				SetText3DBackgroundColor ( elements , animakerFloatProperty, 1 );
				break;

			case 25:
				SetText3DBackgroundColor ( elements , animakerFloatProperty, 2 );
				break;

			case 26:
				SetText3DBackgroundColor ( elements , animakerFloatProperty, 3 );
				break;

			case 27:
				SetText3DShadowColor ( elements , animakerFloatProperty, 0 );
				break;

			case 28:
				SetText3DShadowColor ( elements , animakerFloatProperty, 1 );
				break;

			case 29:
				SetText3DShadowColor ( elements , animakerFloatProperty, 2 );
				break;

			case 30:
				SetText3DShadowColor ( elements , animakerFloatProperty, 3 );
				break;

			// IDs 31 to 33 set local position x, y and z; here axis 0 is x, whereas in
			// ScaleTransforms 0 means uniform.
			case 31:
				TranslateTransforms ( elements , animakerFloatProperty, 0 );
				break;

			case 32:
				TranslateTransforms ( elements , animakerFloatProperty, 1 );
				break;

			case 33:
				TranslateTransforms ( elements , animakerFloatProperty, 2 );
				break;
		}
	}

	/// <summary>
	/// Axis 0 writes a uniform (a, a, a); axes 1 to 3 replace only x, y or z. For example, a = 2
	/// with axisID 2 turns (1, 3, 1) into (1, 2, 1).
	/// </summary>
	public virtual void ScaleTransforms(GameObject[] e, float a, int axisID) {

		if (axisID == 0) {
			for(int i = 0; i < e.Length; i++) {
				e[i].transform.localScale = new Vector3(a, a, a);
			}
		}
		else {
			for(int i = 0; i < e.Length; i++) {
				e[i].transform.localScale = new Vector3(
					axisID == 1 ? a : e[i].transform.localScale.x,
					axisID == 2 ? a : e[i].transform.localScale.y,
					axisID == 3 ? a : e[i].transform.localScale.z
				);
			}
		}
	}

	/// <summary>
	/// Replaces local x, y or z for axisID 0, 1 or 2; any other axisID writes the position back
	/// unchanged. With a = 5 and axisID 1, (0, 0, 2) becomes (0, 5, 2).
	/// </summary>
	public virtual void TranslateTransforms(GameObject[] e, float a, int axisID) {

		for(int i = 0; i < e.Length; i++) {
			e[i].transform.localPosition = new Vector3(
				axisID == 0 ? a : e[i].transform.localPosition.x,
				axisID == 1 ? a : e[i].transform.localPosition.y,
				axisID == 2 ? a : e[i].transform.localPosition.z
			);
		}
	}

	/// <summary>
	/// Every element must carry a Renderer, and the flag is assigned on each call whether or not it
	/// changed.
	/// </summary>
	public virtual void SetRenderers ( GameObject[] e, bool b ) {

		for(int i = 0; i < e.Length; i++) {
			e[i].GetComponent<Renderer>().enabled = b;
		}
	}

	/// <summary>
	/// Reads propName from material matID, swaps channel 0 to 3 (red, green, blue, alpha) for a,
	/// and sets it back. With a = 0.5 and channel 3, (1, 0, 0, 1) becomes (1, 0, 0, 0.5). Each
	/// element needs a Renderer with more than matID materials.
	/// </summary>
	public virtual void SetMaterialColor ( GameObject[] e, float a, int matID, string propName, int colorChannel ) {

		for(int i = 0; i < e.Length; i++) {
			Color col = e[i].GetComponent<Renderer>().materials[matID].GetColor(propName);
			col = new Color(
				colorChannel == 0 ? a : col.r,
				colorChannel == 1 ? a : col.g,
				colorChannel == 2 ? a : col.b,
				colorChannel == 3 ? a : col.a
			);
			e[i].GetComponent<Renderer>().materials[matID].SetColor(propName, col);
		}
	}

	/// <summary>
	/// Same single-channel read and write as SetMaterialColor, applied to kText3D.textColor; every
	/// element needs a kText3D component.
	/// </summary>
	public virtual void SetText3DTextColor ( GameObject[] e, float a, int colorChannel ) {

		for(int i = 0; i < e.Length; i++) {
			Color col = e[i].GetComponent<kText3D>().textColor;
			col = new Color(
				colorChannel == 0 ? a : col.r,
				colorChannel == 1 ? a : col.g,
				colorChannel == 2 ? a : col.b,
				colorChannel == 3 ? a : col.a
			);
			e[i].GetComponent<kText3D>().textColor = col;
		}
	}

	public virtual void SetText3DBackgroundColor ( GameObject[] e, float a, int colorChannel ) {

		for(int i = 0; i < e.Length; i++) {
			Color col = e[i].GetComponent<kText3D>().backgroundColor;
			col = new Color(
				colorChannel == 0 ? a : col.r,
				colorChannel == 1 ? a : col.g,
				colorChannel == 2 ? a : col.b,
				colorChannel == 3 ? a : col.a
			);
			e[i].GetComponent<kText3D>().backgroundColor = col;
		}
	}

	public virtual void SetText3DShadowColor ( GameObject[] e, float a, int colorChannel ) {

		for(int i = 0; i < e.Length; i++) {
			Color col = e[i].GetComponent<kText3D>().shadowColor;
			col = new Color(
				colorChannel == 0 ? a : col.r,
				colorChannel == 1 ? a : col.g,
				colorChannel == 2 ? a : col.b,
				colorChannel == 3 ? a : col.a
			);
			e[i].GetComponent<kText3D>().shadowColor = col;
		}
	}

	/// <summary>
	/// Writes one channel of the text, background and shadow colors, in that order; with channel 3,
	/// as case 18 passes, this sets all three alphas.
	/// </summary>
	public virtual void SetText3DAllColors ( GameObject[] e, float a, int colorChannel ) {
		SetText3DTextColor ( e, a, colorChannel );
		SetText3DBackgroundColor ( e, a, colorChannel );
		SetText3DShadowColor ( e, a, colorChannel );
	}

	/// <summary>
	/// Same pattern on kText2D.textColor; every element needs a kText2D component.
	/// </summary>
	public virtual void SetText2DTextColor ( GameObject[] e, float a, int colorChannel ) {

		for(int i = 0; i < e.Length; i++) {
			Color col = e[i].GetComponent<kText2D>().textColor;
			col = new Color(
				colorChannel == 0 ? a : col.r,
				colorChannel == 1 ? a : col.g,
				colorChannel == 2 ? a : col.b,
				colorChannel == 3 ? a : col.a
			);
			e[i].GetComponent<kText2D>().textColor = col;
		}
	}

	public virtual void SetText2DBackgroundColor ( GameObject[] e, float a, int colorChannel ) {

		for(int i = 0; i < e.Length; i++) {
			Color col = e[i].GetComponent<kText2D>().backgroundColor;
			col = new Color(
				colorChannel == 0 ? a : col.r,
				colorChannel == 1 ? a : col.g,
				colorChannel == 2 ? a : col.b,
				colorChannel == 3 ? a : col.a
			);
			e[i].GetComponent<kText2D>().backgroundColor = col;
		}

	}

	/// <summary>
	/// Only text and background are set; kText2D gets no shadow color here.
	/// </summary>
	public virtual void SetText2DAllColors ( GameObject[] e, float a, int colorChannel ) {
		SetText2DTextColor ( e, a, colorChannel );
		SetText2DBackgroundColor ( e, a, colorChannel );
	}
}
