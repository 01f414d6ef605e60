/*
 * Serialized settings holder that needs an AnimateAnimation on the same GameObject and exists in
 * edit mode; it declares no methods, only fields for a variant's offset, length and animation
 * index.
 */
using UnityEngine;

[System.Serializable()]
[RequireComponent(typeof(AnimateAnimation))]
[ExecuteInEditMode]
public class AnimateAnimationVariantManager : MonoBehaviour
{
	[HideInInspector()]
	public string additionalProperties;

	public AnimationAssembler assembler;
	public string postfix = "_variant";
	
	public GameObject variantParent;
	public AnimateAnimation variant;
	public float offset = 0;
	public float stretchCurveLength = 0;
	public float length = 0;
	public int animationIndex = 0;

	public bool updateVariant = false;
	
	[HideInInspector()]
	public AnimateAnimation animateAnimation;

}
