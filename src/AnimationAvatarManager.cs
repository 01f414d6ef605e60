/*
 * Edits a camera path in the Unity editor by mirroring the local-position curves of a camera and
 * of its look target, held by an AnimationAssembler, as one key GameObject per key time. While not
 * playing, Update fills in missing references, builds or refreshes keys from the curves, drops
 * stale keys and sorts the rest by time, previews the camera pose at the interpolation fraction,
 * and draws the path with debug lines. The six cached curve fields are shared by all keys, so
 * UpdateKeys must run before sorting, previewing or drawing. The updateCurve and resetCurve flags
 * act as one-shot triggers in any mode.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Xml.Serialization;

/// <summary>
/// ExecuteInEditMode makes Update run in the editor, which is where the edit-time branch of Update
/// does all of its work.
/// </summary>
[ExecuteInEditMode]
[System.Serializable()] 
public class AnimationAvatarManager : MonoBehaviour {

    [HideInInspector]
    public string additionalProperties;

    /// <summary>
    /// Fraction of the camera curve's length at which UpdateInterpolation previews the pose: 0
    /// means time zero and 1 means the last key time of the camera x curve.
    /// </summary>
    [RangeAttribute(0, 1)]
    public float interpolation = 0f;
    /// <summary>
    /// When assigned, this receives the previewed position and rotation on every edit-mode update
    /// that has keys.
    /// </summary>
    public Transform interpolatedTransform;
    /// <summary>
    /// SortAvatarKeys keeps this sorted by time and removes keys whose time no longer exists in
    /// their x curve.
    /// </summary>
    public AnimationAvatarKey[] avatarKeys = new AnimationAvatarKey[0];
    /// <summary>
    /// Parent for newly created keys; UpdateReferences falls back to this GameObject.
    /// </summary>
    public GameObject keyParent;
    public AnimationAssembler animationAssembler;
    public Animation anim;
    public AnimationClip clip;

    public Camera animatedCamera;
    /// <summary>
    /// Marker name given to keys that SortAvatarKeys drops; such keys stay in the scene but leave
    /// the array.
    /// </summary>
    private string NAME_LOST = "_lost";

    /// <summary>
    /// Inspector trigger: Update runs UpdateCurve once and clears the flag, in play mode as well as
    /// in edit mode.
    /// </summary>
    public bool updateCurve = false;
    public bool resetCurve = false;

    /// <summary>
    /// Scratch vector reused by OnReadAnimation when it writes key positions.
    /// </summary>
    Vector3 tempPos = new Vector3();
    /// <summary>
    /// Pose computed by UpdateInterpolation and drawn by OnDrawGizmosSelected; each call starts it
    /// from the camera's own pose.
    /// </summary>
    private Vector3 interpolatedPosition = new Vector3();
    private Quaternion interpolatedRotation = new Quaternion();

    private kCameraAnimated animatedCameraControl;

    /// <summary>
    /// Curves found by UpdateKeys. They are never cleared, so a curve found once stays cached even
    /// if a later scan does not find it, and every key gets references to these same six curves.
    /// </summary>
    private AnimationCurveStruct cameraTransformCurveX;
    private AnimationCurveStruct cameraTransformCurveY;
    private AnimationCurveStruct cameraTransformCurveZ;
    private AnimationCurveStruct targetTransformCurveX;
    private AnimationCurveStruct targetTransformCurveY;
    private AnimationCurveStruct targetTransformCurveZ;

    /// <summary>
    /// Makes EvaulateCurve use its own cubic Hermite formula instead of AnimationCurve.Evaluate
    /// when the path is drawn.
    /// </summary>
    public bool hermiteInterpolation = false;

    public virtual void Update()
    {
        // Order matters: references come first so the assembler and camera control exist, then
        // keys so that each key has its curves before SortAvatarKeys reads them, then the preview
        // and the drawing work on the sorted array.
        if (!Application.isPlaying)
        {
            UpdateReferences();
            UpdateKeys();
            SortAvatarKeys();

            UpdateInterpolation();

            DrawKeys();

            UpdateSelection();
        }

        // Each flag is cleared after its call, so one inspector toggle runs the action exactly
        // once.
        if (updateCurve)
        {
            UpdateCurve();
            updateCurve = false;
        }

        if (resetCurve)
        {
            ResetCurve();
            resetCurve = false;
        }
    }

    //----------------------------------------------------------------------------------------------
    //Deletes all avatar keys
    public virtual void ResetCurve()
    {
        // Only camera keys and their targets are destroyed. DestroyImmediate is used because this
        // also runs in edit mode, where Unity does not allow the deferred Destroy.
        int i = 0;
        for (i = 0; i < avatarKeys.Length; i++)
        {
            if (avatarKeys[i] != null)
            {
                AnimationAvatarCameraKey avatarKeyI = avatarKeys[i] as AnimationAvatarCameraKey;
                if (avatarKeyI != null)
                {
                    if (avatarKeyI.target)
                    {
                        DestroyImmediate(avatarKeyI.target.gameObject);
                    }
                    DestroyImmediate(avatarKeyI.gameObject);
                }
            }
        }
        // The array is replaced rather than filtered, so any key that was not destroyed above
        // stays in the scene but is no longer tracked.
        avatarKeys = new AnimationAvatarKey[0];
    }

    //----------------------------------------------------------------------------------------------
    public virtual void UpdateCurve()
    {
        // Every key is asked to update first, and only then does the assembler run CreateAnimation
        // followed by ReadAnimation.
        int i = 0;
        for (i = 0; i < avatarKeys.Length; i++)
        {
            (avatarKeys[i]).UpdateCurve();
        }
        animationAssembler.CreateAnimation();
        animationAssembler.ReadAnimation();
    }

    //----------------------------------------------------------------------------------------------
    //Updates the selection-display of the gizmos.
    //This cares about keys, tracks and the editObject.
    public virtual void UpdateSelection() { }

    //----------------------------------------------------------------------------------------------
    //Sets all subordinate keys to selected
    public virtual void SetSelected(bool selected)
    {
        // Null slots are skipped; every other key gets the same flag.
        int i = 0;
        for (i = 0; i < avatarKeys.Length; i++)
        {
            if (avatarKeys[i] != null)
            {
                avatarKeys[i].selected = selected;
            }
        }
    }

    //----------------------------------------------------------------------------------------------
    public virtual void UpdateReferences()
    {
        // Only unset references are filled, so values chosen in the inspector are kept; keyParent
        // and animationAssembler fall back to this GameObject.
        if (!keyParent)
        {
            keyParent = gameObject;
        }
        if (!animationAssembler)
        {
            animationAssembler = gameObject.GetComponent<AnimationAssembler>();
        }
        if (!animatedCameraControl && animatedCamera)
        {
            animatedCameraControl = animatedCamera.GetComponent<kCameraAnimated>();
        }

        // clip falls back to the Animation's default clip, and the assembler receives this
        // manager's anim and clip only where its own are unset.
        if (anim && animationAssembler)
        {
            if (!clip)
                clip = anim.clip;
            if (!animationAssembler.anim)
                animationAssembler.anim = anim;
            if (!animationAssembler.clip)
                animationAssembler.clip = clip;
        }
    }

    //----------------------------------------------------------------------------------------------
    public virtual void UpdateKeys()
    {
        int i = 0;

        // Every one of these must be present, including the camera control's target; otherwise the
        // keys are left as they are.
        if (animationAssembler && animatedCamera && anim && animatedCameraControl && animatedCameraControl.target != null)
        {
            // A curve belongs to the camera or to the target when its path equals that object's
            // path relative to anim's transform; if several curves match the same path and
            // property, the last one wins.
            for (i = 0; i < animationAssembler.curves.Length; i++)
            {
                // The relative path is recomputed for each curve; both animatedCamera and anim
                // must be assigned, which is checked above.
                if (animationAssembler.curves[i].path == animationAssembler.GetRelativePath(animatedCamera.gameObject, anim.transform))
                {
                    if (animationAssembler.curves[i].propertyName == "m_LocalPosition.x")
                    {
                        cameraTransformCurveX = animationAssembler.curves[i];
                    }
                    else if (animationAssembler.curves[i].propertyName == "m_LocalPosition.y")
                    {
                        cameraTransformCurveY = animationAssembler.curves[i];
                    }
                    else if (animationAssembler.curves[i].propertyName == "m_LocalPosition.z")
                    {
                        cameraTransformCurveZ = animationAssembler.curves[i];
                    }
                }

                if (animationAssembler.curves[i].path == animationAssembler.GetRelativePath(animatedCameraControl.target.gameObject, anim.transform))
                {
                    if (animationAssembler.curves[i].propertyName == "m_LocalPosition.x")
                    {
                        targetTransformCurveX = animationAssembler.curves[i];
                    }
                    else if (animationAssembler.curves[i].propertyName == "m_LocalPosition.y")
                    {
                        targetTransformCurveY = animationAssembler.curves[i];
                    }
                    else if (animationAssembler.curves[i].propertyName == "m_LocalPosition.z")
                    {
                        targetTransformCurveZ = animationAssembler.curves[i];
                    }
                }
            }

            // Keys are built only when all six curves are known and the three camera curves have
            // equal key counts; the key counts of the target curves are not compared.
            if (cameraTransformCurveX != null && cameraTransformCurveY != null && cameraTransformCurveZ != null &&
                targetTransformCurveX != null && targetTransformCurveY != null && targetTransformCurveZ != null)
            {
                if (cameraTransformCurveX.keys.Length == cameraTransformCurveY.keys.Length &&
                    cameraTransformCurveY.keys.Length == cameraTransformCurveZ.keys.Length)
                {
                    // Camera key times must also match at each index: x at 0, 1, 2 against z at 0,
                    // 1, 2.5 fails at index 2, and then no key is touched.
                    bool uniformKeyTime = true;
                    for (i = 0; i < cameraTransformCurveX.keys.Length; i++)
                    {
                        float cx_time = cameraTransformCurveX.keys[i].time;
                        float cy_time = cameraTransformCurveY.keys[i].time;
                        float cz_time = cameraTransformCurveZ.keys[i].time;
                        if (!(cx_time == cy_time && cy_time == cz_time && cx_time == cz_time))
                        {
                            uniformKeyTime = false;
                            break;
                        }
                    }

                    if (uniformKeyTime)
                    {
                        // One key per camera key time: GetKeyByTime reuses a key whose time equals
                        // the curve key time exactly or creates one, and curveIndex records that
                        // index in the camera curves.
                        for (i = 0; i < cameraTransformCurveX.keys.Length; i++)
                        {
                            //Add missing key
                            AnimationAvatarCameraKey avatarKeyI = GetKeyByTime(cameraTransformCurveX.keys[i].time);
                            avatarKeyI.SetAnimationAssembler(animationAssembler);
                            avatarKeyI.curveIndex = i;
                            avatarKeyI.positionCurveX = cameraTransformCurveX;
                            avatarKeyI.positionCurveY = cameraTransformCurveY;
                            avatarKeyI.positionCurveZ = cameraTransformCurveZ;
                            avatarKeyI.targetPositionCurveX = targetTransformCurveX;
                            avatarKeyI.targetPositionCurveY = targetTransformCurveY;
                            avatarKeyI.targetPositionCurveZ = targetTransformCurveZ;
                        }
                    }
                }
            }
        }
    }

    //----------------------------------------------------------------------------------------------
    public virtual void UpdateInterpolation()
    {
        // Without keys, the preview stays at the camera's current pose.
        if (animatedCamera)
        {
            interpolatedPosition = animatedCamera.transform.position;
            interpolatedRotation = animatedCamera.transform.rotation;

            if(avatarKeys.Length > 0){
                // The first key is enough because UpdateKeys gives every key the same six curves.
                AnimationAvatarCameraKey avatarKey = avatarKeys[0] as AnimationAvatarCameraKey; 

                // Evaluation time is interpolation times the last key time of the camera x curve;
                // for example, a last key at 4 s with interpolation 0.25 evaluates at 1 s.
                float cameraEndTime = avatarKey.positionCurveX.keys[avatarKey.positionCurveX.keys.Length - 1].time;
                float cx = avatarKey.positionCurveX.curve.Evaluate(cameraEndTime * interpolation);
                float cy = avatarKey.positionCurveY.curve.Evaluate(cameraEndTime * interpolation);
                float cz = avatarKey.positionCurveZ.curve.Evaluate(cameraEndTime * interpolation);
                float tx = avatarKey.targetPositionCurveX.curve.Evaluate(cameraEndTime * interpolation);
                float ty = avatarKey.targetPositionCurveY.curve.Evaluate(cameraEndTime * interpolation);
                float tz = avatarKey.targetPositionCurveZ.curve.Evaluate(cameraEndTime * interpolation);
                interpolatedPosition = new Vector3 (cx, cy, cz);

                // The preview looks from the camera curve position toward the target curve
                // position.
                interpolatedRotation = Quaternion.LookRotation(new Vector3(tx, ty, tz) - interpolatedPosition);

                if (interpolatedTransform)
                {
                    interpolatedTransform.position = interpolatedPosition;
                    interpolatedTransform.rotation = interpolatedRotation;
                }
            }
        }
    }

    //----------------------------------------------------------------------------------------------
    public virtual void OnDrawGizmosSelected()
    {
        // Passes the pose last computed by UpdateInterpolation; the base DrawCameraFrustum draws
        // nothing.
        DrawCameraFrustum(animatedCamera, interpolatedPosition, interpolatedRotation);
    }

    //----------------------------------------------------------------------------------------------
    public virtual void DrawCameraFrustum(Camera camera, Vector3 position, Quaternion rotation)
    {
    }

    //----------------------------------------------------------------------------------------------
    public virtual float EvaulateCurve(AnimationCurve curve, float time)
    {
        // The Hermite branch returns 0 for curves with fewer than two keys; when the flag is off,
        // AnimationCurve.Evaluate is used instead.
        int i = 0;
        if (hermiteInterpolation)
        {
            float interpolatedValue = 0f;

            if (curve.keys.Length > 1)
            {
                // Defaults to the first segment. If time lies before the first key, or at or after
                // the last one, no segment matches and t falls outside 0..1, which extrapolates
                // from the first two keys.
                Keyframe keyStart = curve.keys[0];
                Keyframe keyEnd = curve.keys[1];

                //Section timings
                for (i = 0; i < curve.keys.Length - 1; i++)
                {
                    if (curve.keys[i].time <= time && curve.keys[i + 1].time > time)
                    {
                        keyStart = curve.keys[i];
                        keyEnd = curve.keys[i + 1];
                        break;
                    }
                }

                // t normalizes time within the segment: keys at 2 and 4 with time 3 give t = 0.5.
                float t = (time - keyStart.time) / (keyEnd.time - keyStart.time);

                // Cubic Hermite basis, with the tangent terms below also scaled by t. Example:
                // keys at time 0 (value 0) and time 2 (value 4) with flat tangents, evaluated at
                // time 1, give t = 0.5, h1 = h2 = 0.5 and a result of 2.
                float h1 = 2 * Mathf.Pow(t, 3) - 3 * Mathf.Pow(t, 2) + 1;
                float h2 = -2 * Mathf.Pow(t, 3) + 3 * Mathf.Pow(t, 2);
                float h3 = Mathf.Pow(t, 3) - 2 * Mathf.Pow(t, 2) + t;
                float h4 = Mathf.Pow(t, 3) - Mathf.Pow(t, 2);

                interpolatedValue = h1 * keyStart.value + h2 * keyEnd.value + h3 * keyStart.outTangent*t + h4 * keyEnd.inTangent*t;
            }

            return interpolatedValue;
        }
        else
        {
            return curve.Evaluate(time);
        }
    }

    //----------------------------------------------------------------------------------------------
    //Draws a line for waypoint curve 
    public virtual void DrawKeys()
    {
        // Debug.DrawLine lasts only one frame, so the path is redrawn on each edit-mode Update.
        // Index i addresses both the key array and the x curve's keys, which relies on both being
        // in the same time order; this is why the loop is also bounded by the curve's key count.
        int i = 0;
        int j = 0;
        int drawCounts = 36;
        Color colorC = Color.white;
        Vector3 posA = Vector3.zero;
        Vector3 posB = Vector3.zero;
        for (i = 0; i < avatarKeys.Length - 1 && i < avatarKeys[i].positionCurveX.keys.Length; i++)
        {
            if (avatarKeys[i] != null)
            {

                colorC = Color.white;
                // Keys on adjacent frames whose x-curve out-tangent at this index is positive
                // infinity get a straight red line instead of sampled segments.
                if (avatarKeys[i].frame == avatarKeys[i + 1].frame - 1 && avatarKeys[i].positionCurveX.keys[i].outTangent == float.PositiveInfinity)
                {
                    colorC = Color.red;
                    Debug.DrawLine(avatarKeys[i].transform.position, avatarKeys[i + 1].transform.position, colorC);
                }
                else
                {
                    // Otherwise 36 samples are taken from this key's time toward the next key: key
                    // times 1 and 2.8 give steps of 0.05 s. The first sample is at the key's own
                    // time, and a final line joins the last sample to the next key's transform.
                    posA = avatarKeys[i].transform.position;

                    float time = avatarKeys[i].time;
                    float subSectionLength = (avatarKeys[i + 1].time - avatarKeys[i].time) / drawCounts;

                    for (j = 0; j < drawCounts; j++)
                    {
                        float cx = EvaulateCurve(avatarKeys[i].positionCurveX.curve, time);
                        float cy = EvaulateCurve(avatarKeys[i].positionCurveY.curve, time);
                        float cz = EvaulateCurve(avatarKeys[i].positionCurveZ.curve, time);

                        posB = new Vector3(cx, cy, cz);
                        Debug.DrawLine(posA, posB, colorC);

                        posA = posB;
                        time += subSectionLength;
                    }

                    Debug.DrawLine(posA, avatarKeys[i + 1].transform.position, colorC);
                }
            }
        }
    }


    //ooooooooooooooooooooooooooooooo=)(=oooooooooooooooooooooooooooooo
    //KEYS///////////////////////////////////////////////////////////
    //ooooooooooooooooooooooooooooooo=)(=oooooooooooooooooooooooooooooo

    //----------------------------------------------------------------------------------------------
    public virtual AnimationAvatarCameraKey GetKeyByTime(float time)
    {
        // Matching uses exact float equality, which holds for times copied from the same curve
        // keys; when nothing matches, a new key is created and appended.
        int i = 0;
        for (i = 0; i < avatarKeys.Length; i++)
        {
            if (avatarKeys[i] && avatarKeys[i].time == time)
            {
                // A key of another type at this time makes the cast yield null.
                return avatarKeys[i] as AnimationAvatarCameraKey;
            }
        }
        return CreateAvatarKey(time);
    }

    //----------------------------------------------------------------------------------------------
    public virtual AnimationAvatarCameraKey CreateAvatarKey(float time)
    {
        // SortAvatarKeys replaces this temporary name on the next edit-mode update.
        GameObject keyGO = new GameObject("#? key @ " + time);
        keyGO.transform.parent = keyParent.transform;
        AnimationAvatarCameraKey key = keyGO.AddComponent<AnimationAvatarCameraKey>();
        key.time = time;
        // The key is appended unsorted; SortAvatarKeys restores the time order.
        avatarKeys = avatarKeys.Concat(new AnimationAvatarKey[] { key }).ToArray();
        return key;
    }

    //----------------------------------------------------------------------------------------------
    public virtual void SortAvatarKeys()
    {
        // Three passes: drop nulls and keys whose time no longer exists in their x curve, order
        // the remaining keys by time, then derive frame numbers and names.
        int i = 0;
        int j = 0;

        AnimationAvatarKey[] avatarKeysSorted = new AnimationAvatarKey[0];
        for (i = 0; i < avatarKeys.Length; i++)
        {
            if (avatarKeys[i] != null)
            {
                bool existent = false;
                // The key's time is compared exactly with the curve key times, so a key whose
                // curve key was moved or deleted is renamed and left out.
                for (j = 0; j < avatarKeys[i].positionCurveX.keys.Length; j++)
                {
                    if (avatarKeys[i].positionCurveX.keys[j].time == avatarKeys[i].time)
                    {
                        existent = true;
                        break;
                    }
                }
                if (existent)
                {
                    avatarKeysSorted = avatarKeysSorted.Concat(new AnimationAvatarKey[] { avatarKeys[i] }).ToArray();
                }
                else
                {
                    avatarKeys[i].name = NAME_LOST;
                }
            }
        }
        avatarKeys = avatarKeysSorted;
        avatarKeysSorted = new AnimationAvatarKey[0];
        float[] times = new float[avatarKeys.Length];
        for (i = 0; i < avatarKeys.Length; i++)
        {
            if (avatarKeys[i] != null)
            {
                times[i] = avatarKeys[i].time;
            }
        }

        // Selection sort: each pass picks the smallest remaining time and sets its slot to
        // Infinity, and the loop ends when no time is below Infinity; strict less-than keeps equal
        // times in array order.
        bool complete=false;
        while (!complete)
        {
            int smallestIndex = -1;
            float smallestTime = Mathf.Infinity;

            for (i = 0; i < avatarKeys.Length; i++)
            {
                if (times[i] < smallestTime)
                {
                    smallestTime = times[i];
                    smallestIndex = i;
                }
            }

            if (smallestIndex > -1)
            {
                avatarKeysSorted = avatarKeysSorted.Concat(new AnimationAvatarKey[] { avatarKeys[smallestIndex] }).ToArray();
                times[smallestIndex] = Mathf.Infinity;
            }
            else
            {
                complete = true;
                break;
            }
        }
        avatarKeys = avatarKeysSorted;
        for (i = 0; i < avatarKeys.Length; i++)
        {
            if (avatarKeys[i] != null)
            {
                // clip must be assigned here. For example, time 1.25 at 24 fps gives frame 30 and
                // a name such as "#2 key @ [30] (1.25)", followed by " - " and the comment when
                // there is one.
                avatarKeys[i].frame = Mathf.Round(avatarKeys[i].time * clip.frameRate);

                if (avatarKeys[i].name != NAME_LOST)
                {
                    avatarKeys[i].name = "#" + i + " key @ [" + avatarKeys[i].frame + "] (" + avatarKeys[i].time + ")";

                    if (avatarKeys[i].comment != "" && avatarKeys[i].comment != null)
                    {
                        avatarKeys[i].name += " - " + avatarKeys[i].comment;
                    }

                    Transform target = (avatarKeys[i] as AnimationAvatarCameraKey).target;
                    if (target)
                    {
                        // The target's name follows its key, replacing the "_target" name that
                        // OnReadAnimation gives it.
                        target.name = "target_" + avatarKeys[i].name;
                    }
                }
            }
        }
    }

    //----------------------------------------------------------------------------------------------
    public virtual void OnReadAnimation(object[] _params)
    {
        int i = 0;

        // cameraTransformCurveX is read below without a check, so the curves must have been found
        // by this call or an earlier one. The target curves need at least as many keys as the
        // camera x curve, because both are indexed by i.
        UpdateKeys();

        for (i = 0; i < cameraTransformCurveX.keys.Length; i++)
        {
            AnimationAvatarCameraKey keyI = GetKeyByTime(cameraTransformCurveX.keys[i].time);
            // The key's current position serves as a base, and all three of its components are
            // then overwritten from the camera curves at index i.
            tempPos = keyI.transform.position;
            tempPos.x = cameraTransformCurveX.keys[i].value;
            tempPos.y = cameraTransformCurveY.keys[i].value;
            tempPos.z = cameraTransformCurveZ.keys[i].value;
            keyI.transform.position = tempPos;
            Vector3 target = new Vector3(targetTransformCurveX.keys[i].value, targetTransformCurveY.keys[i].value, targetTransformCurveZ.keys[i].value);
            if (keyI.target)
            {
                keyI.target.position = target;
            }
            else
            {
                // A missing target is created as a sibling of the key, under the same parent.
                GameObject targetObj = new GameObject(keyI.name + "_target");
                targetObj.transform.parent = keyI.transform.parent;
                keyI.target = targetObj.transform;
                keyI.target.position = target;
            }

            // Each key faces its target, in the same way UpdateInterpolation derives the preview
            // rotation.
            keyI.transform.rotation = Quaternion.LookRotation(target - keyI.transform.position);
        }

    }

}
