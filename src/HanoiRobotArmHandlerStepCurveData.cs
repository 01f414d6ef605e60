/*
 * Serializable holder for eight animation curves, one per move stage, which reshape each stage's
 * 0–1 fraction, plus a stepLength value.
 */
using UnityEngine;


[System.Serializable]
public class HanoiRobotArmHandlerStepCurveData {
    public AnimationCurve stage1;
    public AnimationCurve stage2;
    public AnimationCurve stage3;
    public AnimationCurve stage4;
    public AnimationCurve stage5;
    public AnimationCurve stage6;
    public AnimationCurve stage7;
    public AnimationCurve stage8;

    public float stepLength;
}
