/*
 * Fills a path-curve data object from one entry of a camera manager's transition list. Setup
 * copies the transition's from and to cameras and their end poses into
 * pathCurveTransformManagerData. When attachPoint is set, its pose replaces the start pose, and
 * when detachPoint is set, its pose replaces the end pose. It then gives every assigned path curve
 * this segment's length and copies the fade settings. Nothing runs until Setup is called with a
 * kCameraManager, and nothing changes if transitionIndex is out of range or the data object is
 * unassigned.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimationCrossFadeTransitionSegment : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	public int transitionIndex;
	
	public bool setup;
	
	public PathCurveTransformManagerData pathCurveTransformManagerData;
	
	public float length;
	
	public Camera viewFadeCamera;
	
	public Camera parallelCamera;
	
	public GUITexture fadeTexture;
	
	public GameObject attachPoint;
	
	public GameObject detachPoint;
	
	public bool mergeLastKeys;
	
	public AnimationCurve timeSmoothCurve;
	
	/// <summary>
	/// Starts timeSmoothCurve as an empty curve with no keys, so a new instance never holds a null
	/// curve.
	/// </summary>
	public AnimationCrossFadeTransitionSegment()
	{
		timeSmoothCurve = new AnimationCurve();
	}

	public virtual void Setup( kCameraManager cameraManagerSample )
	{
		// Both bounds are checked, so a negative index or one equal to the array length skips
		// setup entirely; with three transitions only indices 0 to 2 are used.
		if( transitionIndex >= 0 && transitionIndex < cameraManagerSample.transitions.Length )
		{
			TransitionStruct currentTransition = cameraManagerSample.transitions[ transitionIndex ];
			
			if( pathCurveTransformManagerData )
			{
				pathCurveTransformManagerData.fromCamera = currentTransition.flyingStruct.fromCamera;
				
				pathCurveTransformManagerData.toCamera = currentTransition.flyingStruct.toCamera;

				Vector3 fromCameraPosition = currentTransition.flyingStruct.fromCameraPosition;
				
				Quaternion fromCameraRotation = currentTransition.flyingStruct.fromCameraRotation;
				
				Vector3 toCameraPosition = currentTransition.flyingStruct.toCameraPosition;
				
				Quaternion toCameraRotation = currentTransition.flyingStruct.toCameraRotation;
				
				Vector3 fromTargetPosition = currentTransition.flyingStruct.fromTargetPosition;
				
				Vector3 toTargetPosition = currentTransition.flyingStruct.toTargetPosition;
				
				// The attach point supplies the start position and rotation, but the start target
				// only changes if it also carries an AnimationAvatarCameraKey; otherwise the
				// transition's own target position is kept.
				if( attachPoint )
				{
					fromCameraPosition = attachPoint.transform.position;
					
					fromCameraRotation = attachPoint.transform.rotation;

					AnimationAvatarCameraKey a = attachPoint.GetComponent<AnimationAvatarCameraKey>();

					if( a )
					{
						fromTargetPosition = a.target.position;
					}
				}
				
				if( detachPoint )
				{
					toCameraPosition = detachPoint.transform.position;
					
					toCameraRotation = detachPoint.transform.rotation;

					AnimationAvatarCameraKey d = detachPoint.GetComponent<AnimationAvatarCameraKey>();

					if( d )
					{
						toTargetPosition = d.target.position;
					}
				}

				pathCurveTransformManagerData.SetFromCameraTransform( fromCameraPosition, fromCameraRotation );
				
				// Targets take only a position from the transition or key, and their rotation is
				// always set to identity.
				pathCurveTransformManagerData.SetFromCameraTarget( fromTargetPosition, Quaternion.identity );

				pathCurveTransformManagerData.SetToCameraTransform( toCameraPosition, toCameraRotation );
				
				pathCurveTransformManagerData.SetToCameraTarget( toTargetPosition, Quaternion.identity );
				
				// Each of the six curves is optional, and only assigned ones get the length, so
				// all curves present share the same duration.
				if( pathCurveTransformManagerData.fromCameraPathCurve )
				{
					pathCurveTransformManagerData.fromCameraPathCurve.interpolation.length = length;
				}
				
				if( pathCurveTransformManagerData.fromTargetPathCurve )
				{
					pathCurveTransformManagerData.fromTargetPathCurve.interpolation.length = length;
				}
				
				if( pathCurveTransformManagerData.toCameraPathCurve )
				{
					pathCurveTransformManagerData.toCameraPathCurve.interpolation.length = length;
				}
				
				if( pathCurveTransformManagerData.toTargetPathCurve )
				{
					pathCurveTransformManagerData.toTargetPathCurve.interpolation.length = length;
				}
				
				if( pathCurveTransformManagerData.singleCameraPathCurve )
				{
					pathCurveTransformManagerData.singleCameraPathCurve.interpolation.length = length;
				}
				
				if( pathCurveTransformManagerData.singleTargetPathCurve )
				{
					pathCurveTransformManagerData.singleTargetPathCurve.interpolation.length = length;
				}

				pathCurveTransformManagerData.fadeSettings = currentTransition.fadeSettings;
			}
		}
	}
}
