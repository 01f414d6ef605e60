/*
 * Extends the position key for a camera-related marker. When a target transform and all three
 * target curves are set, the target's world position is written into the key at the same
 * curveIndex. The base class then writes this object's own position and tangents.
 */
using UnityEngine;

[System.Serializable]
public class AnimationAvatarCameraKey : AnimationAvatarKey {

    public Camera[] sampleCameras = new Camera[0];

    public Transform target;
    public AnimationCurveStruct targetPositionCurveX;
    public AnimationCurveStruct targetPositionCurveY;
    public AnimationCurveStruct targetPositionCurveZ;

	public override void Start() {
		base.Start();
	}

	public override void Update() {
        base.Update();
	}

	public override void UpdateCurve(){

		if(targetPositionCurveX != null && targetPositionCurveY != null && targetPositionCurveZ != null && target){
			targetPositionCurveX.keys[curveIndex].value = target.position.x;
			targetPositionCurveY.keys[curveIndex].value = target.position.y;
			targetPositionCurveZ.keys[curveIndex].value = target.position.z;
		}

        base.UpdateCurve();
    }
}
