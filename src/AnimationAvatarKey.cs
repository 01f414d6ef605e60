/*
 * Marks one key of three position curves in the scene, so that moving the object edits that key.
 * In edit mode, setting updateCurve makes the next Update copy the object's world position, and
 * optionally a tangent, into the key at curveIndex on each curve. The flag is then cleared, so it
 * acts as a one-shot trigger. UpdateVariables is called on every Update whether or not the flag is
 * set.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class AnimationAvatarKey : MonoBehaviour {

    [HideInInspector]
    public string additionalProperties;

	public string comment;
	public float frame;
	public float time;
	public KeyframeStructTangentTpye inTangentType;
	public KeyframeStructTangentTpye outTangentType;
	[Range(-1.0f, 1.0f)]
	public float inOutTangent;
	[Range(0, 6)]
	public int inOutTangentScale;
	/// <summary>
	/// This must be a valid index into the keys of every curve it is used with.
	/// </summary>
	public int curveIndex;

	public AnimationCurveStruct positionCurveX;
	public AnimationCurveStruct positionCurveY;
	public AnimationCurveStruct positionCurveZ;

	public bool updateCurve;
	public bool drawIcon;

	[HideInInspector]
	public bool selected = false;

	protected AnimationAssembler animationAssembler;

	public virtual void Start() {
	}

	public virtual void Update() {

		if( !Application.isPlaying && updateCurve){
			UpdateCurve();
			updateCurve = false;
		}
		UpdateVariables();
	}

    public virtual void UpdateVariables(){
    }
	public virtual void UpdateCurve(){

		int i = 0;

		if(positionCurveX != null && positionCurveY != null && positionCurveZ != null){

			positionCurveX.keys[curveIndex].value = transform.position.x;
			positionCurveY.keys[curveIndex].value = transform.position.y;
			positionCurveZ.keys[curveIndex].value = transform.position.z;
		}

		// The slope is inOutTangent × 0.001 × 10^inOutTangentScale, so a scale of 3 and a slider
		// value of 0.5 give 0.5.
		float baseTangent = 0.001f;
		for(i=0;i<inOutTangentScale;i++){
			baseTangent = baseTangent * 10;
		}

		// At zero the existing tangent values and types are left untouched; otherwise the same
		// slope and types go to the key on all three axes.
		if( inOutTangent != 0){
			float tangent = inOutTangent*baseTangent;

			positionCurveX.keys[curveIndex].inTangent = tangent;
			positionCurveX.keys[curveIndex].outTangent = tangent;

			positionCurveY.keys[curveIndex].inTangent = tangent;
			positionCurveY.keys[curveIndex].outTangent = tangent;

			positionCurveZ.keys[curveIndex].inTangent = tangent;
			positionCurveZ.keys[curveIndex].outTangent = tangent;

			positionCurveX.keys[curveIndex].inTangentType = inTangentType;
			positionCurveY.keys[curveIndex].inTangentType = inTangentType;
			positionCurveZ.keys[curveIndex].inTangentType = inTangentType;

			positionCurveX.keys[curveIndex].outTangentType = outTangentType;
			positionCurveY.keys[curveIndex].outTangentType = outTangentType;
			positionCurveZ.keys[curveIndex].outTangentType = outTangentType;
		}
	}
	public virtual void SetAnimationAssembler(AnimationAssembler _animationAssembler){
		animationAssembler = _animationAssembler;
	}
	/// <summary>
	/// An icon is drawn at the object's position when it is selected or when drawIcon is on.
	/// </summary>
	public virtual void OnDrawGizmos() {
            if( selected || drawIcon){
				Gizmos.DrawIcon(transform.position, "Gizmo Line Base Object");
			}
	}
}
