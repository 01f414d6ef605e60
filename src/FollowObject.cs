/*
 * Makes this GameObject, or its parent when moveParent is set, follow another object's position,
 * scale and rotation. It also mirrors a renderer's enabled state and material alpha, and keeps an
 * animation's time in step with another Animation. All the work happens in LateUpdate. It runs
 * every frame during play and, because of ExecuteInEditMode, in the editor only while
 * updateSettingsInEditor is true; that flag is cleared at the end of each pass. Each settings
 * object holds a source reference, and its section is skipped while that source is unset. The
 * sections run in a fixed order: position, scale, rotation, renderer, then animation.
 */
using System;
using UnityEngine;

[Serializable, ExecuteInEditMode]

public class FollowObject : MonoBehaviour
{
    public FollowObjectPositionClass setPosition = new FollowObjectPositionClass();
    public FollowObjectRotationClass setRotation = new FollowObjectRotationClass();
    public FollowObjectScaleClass setScale = new FollowObjectScaleClass();
    public FollowObjectRendererClass setRenderer = new FollowObjectRendererClass();
    public FollowObjectAnimation setAnimation = new FollowObjectAnimation();
    [HideInInspector] public string additionalProperties;
    public bool updateSettingsInEditor = false;
    /// <summary>
    /// When true, position and rotation are written to transform.parent instead of this transform,
    /// so a parent must exist for those branches; scale always targets this transform.
    /// </summary>
    public bool moveParent = false;
    private Vector3 targetPosition;
    private Vector3 desiredPosition;
    /// <summary>
    /// All three components are reassigned in every rotation pass, so nothing from an earlier frame
    /// carries into desiredRotation.
    /// </summary>
    private Vector3 thisEulerAngles;
    private Quaternion desiredRotation;
    private AnimationClip usedClip;
    private float followTime;
    private Vector3 tempVec3;
    private Color tempColor;

    /// <summary>
    /// Runs after every Update, so the followed objects have already moved this frame when their
    /// transforms are read here.
    /// </summary>
    public virtual void LateUpdate()
    {
        // In the editor the body runs once per request: updateSettingsInEditor is cleared at the
        // bottom, so the inspector toggle acts as a one-shot apply.
        if (Application.isPlaying || updateSettingsInEditor)
        {
            // position
            if (setPosition.gameObject)
            {
                // Reparenting happens only while the parent differs. Afterwards followAsChild is
                // cleared, so later frames fall through to the offset-following branch below
                // rather than reparenting again.
                if (setPosition.followAsChild)
                {
                    if (transform.parent != setPosition.gameObject.transform)
                    {
                        transform.parent = setPosition.gameObject.transform;
                        // The offset becomes the local position under the new parent, measured in
                        // that parent's local space.
                        transform.localPosition = setPosition.offset;
                        setPosition.followAsChild = false;
                    }
                }
                else
                {
                    // desiredPosition is the target's world position plus the offset in every
                    // branch below. Each branch starts from the current position and overwrites
                    // only the axes enabled by moveX/moveY/moveZ. Example: target at (5,0,2),
                    // offset (0,1,0) and only moveY set give a y of 1, while x and z stay put.
                    desiredPosition = setPosition.gameObject.transform.position + setPosition.offset;
                    if (moveParent)
                    {
                        if (setPosition.local)
                        {
                            targetPosition = transform.parent.localPosition;
                            if (setPosition.moveX)
                            {
                                targetPosition.x = desiredPosition.x;
                            }

                            if (setPosition.moveY)
                            {
                                targetPosition.y = desiredPosition.y;
                            }

                            if (setPosition.moveZ)
                            {
                                targetPosition.z = desiredPosition.z;
                            }

                            // Smoothing closes a fraction of the remaining gap each frame:
                            // dampening 5 with a 0.02 s frame gives t = 0.1, so the object moves
                            // 10% of the way. Lerp clamps t at 1, so very large values snap like
                            // the zero case. The same rule applies in the local and world branches
                            // below.
                            if (setPosition.dampening > 0f)
                            {
                                transform.parent.localPosition = Vector3.Lerp(transform.parent.localPosition,
                                    targetPosition, Time.deltaTime * setPosition.dampening);
                            }
                            else
                            {
                                transform.parent.localPosition = targetPosition;
                            }
                        }
                        else
                        {
                            targetPosition = transform.parent.position;
                            if (setPosition.moveX)
                            {
                                targetPosition.x = desiredPosition.x;
                            }

                            if (setPosition.moveY)
                            {
                                targetPosition.y = desiredPosition.y;
                            }

                            if (setPosition.moveZ)
                            {
                                targetPosition.z = desiredPosition.z;
                            }

                            if (setPosition.dampening > 0f)
                            {
                                transform.parent.position = Vector3.Lerp(transform.parent.position,
                                    targetPosition, Time.deltaTime * setPosition.dampening);
                            }
                            else
                            {
                                transform.parent.position = targetPosition;
                            }
                        }
                    }
                    else if (setPosition.local)
                    {
                        // Here the chosen components of the world-space desiredPosition are
                        // written straight into localPosition.
                        targetPosition = transform.localPosition;
                        if (setPosition.moveX)
                        {
                            targetPosition.x = desiredPosition.x;
                        }

                        if (setPosition.moveY)
                        {
                            targetPosition.y = desiredPosition.y;
                        }

                        if (setPosition.moveZ)
                        {
                            targetPosition.z = desiredPosition.z;
                        }

                        if (setPosition.dampening > 0f)
                        {
                            transform.localPosition = Vector3.Lerp(transform.localPosition, targetPosition,
                                Time.deltaTime * setPosition.dampening);
                        }
                        else
                        {
                            transform.localPosition = targetPosition;
                        }
                    }
                    else
                    {
                        targetPosition = transform.position;
                        if (setPosition.moveX)
                        {
                            targetPosition.x = desiredPosition.x;
                        }

                        if (setPosition.moveY)
                        {
                            targetPosition.y = desiredPosition.y;
                        }

                        if (setPosition.moveZ)
                        {
                            targetPosition.z = desiredPosition.z;
                        }

                        if (setPosition.dampening > 0f)
                        {
                            transform.position =
                                Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * setPosition.dampening);
                        }
                        else
                        {
                            transform.position = targetPosition;
                        }
                    }
                }
            }

            // scale
            if (setScale.gameObject)
            {
                // Starting from the current scale keeps every axis whose scale flag is off
                // unchanged.
                tempVec3 = transform.localScale;
                if (setScale.scaleX)
                {
                    // Each followed axis is the target's local scale times its multiplier plus its
                    // offset. A target x of 2 with multiplierX 0.5 and offset.x 0.1 gives 1.1.
                    // Only localScale is read, not the target's world scale.
                    tempVec3.x = setScale.gameObject.transform.localScale.x * setScale.multiplierX + setScale.offset.x;
                }

                if (setScale.scaleY)
                {
                    tempVec3.y = setScale.gameObject.transform.localScale.y * setScale.multiplierY + setScale.offset.y;
                }

                if (setScale.scaleZ)
                {
                    tempVec3.z = setScale.gameObject.transform.localScale.z * setScale.multiplierZ + setScale.offset.z;
                }

                transform.localScale = tempVec3;
            }

            // rotation 
            if (setRotation.gameObject)
            {
                // A followed axis takes the target's world Euler angle plus the offset, negated
                // when its inverse flag is set; the offset is inside the negation. Target y 30,
                // offset.y 10 and inverseY give -40.
                if (setRotation.rotateX)
                {
                    thisEulerAngles.x = (setRotation.gameObject.transform.eulerAngles.x + setRotation.offset.x) *
                                        (setRotation.inverseX ? -1 : 1);
                }
                else
                {
                    // An unfollowed axis is set to the offset alone, as an absolute angle, instead
                    // of keeping this object's current angle.
                    thisEulerAngles.x = setRotation.offset.x;
                }

                if (setRotation.rotateY)
                {
                    thisEulerAngles.y = (setRotation.gameObject.transform.eulerAngles.y + setRotation.offset.y) *
                                        (setRotation.inverseY ? -1 : 1);
                }
                else
                {
                    thisEulerAngles.y = setRotation.offset.y;
                }

                if (setRotation.rotateZ)
                {
                    thisEulerAngles.z = (setRotation.gameObject.transform.eulerAngles.z + setRotation.offset.z) *
                                        (setRotation.inverseZ ? -1 : 1);
                }
                else
                {
                    thisEulerAngles.z = setRotation.offset.z;
                }

                // The three angles are combined into one quaternion, which then feeds whichever of
                // the parent, local or world targets is chosen below.
                desiredRotation = Quaternion.Euler(thisEulerAngles);
                if (moveParent)
                {
                    if (setRotation.local)
                    {
                        // Rotation smoothing uses the same Time.deltaTime * dampening factor as
                        // position, and Quaternion.Lerp also clamps it at 1.
                        if (setRotation.dampening > 0f)
                        {
                            transform.parent.localRotation = Quaternion.Lerp(transform.parent.localRotation,
                                desiredRotation, Time.deltaTime * setRotation.dampening);
                        }
                        else
                        {
                            transform.parent.localRotation = desiredRotation;
                        }
                    }
                    else if (setRotation.dampening > 0f)
                    {
                        transform.parent.rotation = Quaternion.Lerp(transform.parent.rotation, desiredRotation,
                            Time.deltaTime * setRotation.dampening);
                    }
                    else
                    {
                        transform.parent.rotation = desiredRotation;
                    }
                }
                else if (setRotation.local)
                {
                    if (setRotation.dampening > 0f)
                    {
                        transform.localRotation = Quaternion.Lerp(transform.localRotation, desiredRotation,
                            Time.deltaTime * setRotation.dampening);
                    }
                    else
                    {
                        transform.localRotation = desiredRotation;
                    }
                }
                else if (setRotation.dampening > 0f)
                {
                    transform.rotation = Quaternion.Lerp(transform.rotation, desiredRotation,
                        Time.deltaTime * setRotation.dampening);
                }
                else
                {
                    transform.rotation = desiredRotation;
                }
            }

            // renderer-meshrenderer (enabled)
            if (GetComponent<Renderer>() && setRenderer.meshRenderer)
            {
                // Copies the source renderer's enabled flag, so hiding the source hides this
                // object too.
                if (setRenderer.followEnabled)
                {
                    GetComponent<Renderer>().enabled = setRenderer.meshRenderer.enabled;
                }

                // Only alpha is taken from the source; this renderer's RGB is read first and kept.
                // During play the source's material instance is read, and in the editor its shared
                // material.
                if (setRenderer.followMaterialColorAlpha)
                {
                    tempColor = GetComponent<Renderer>().material.color;
                    if (Application.isPlaying)
                    {
                        tempColor.a = setRenderer.meshRenderer.material.color.a;
                    }
                    else
                    {
                        tempColor.a = setRenderer.meshRenderer.sharedMaterial.color.a;
                    }

                    GetComponent<Renderer>().material.color = tempColor;
                }
            }

            // animation
            if (setAnimation.animation && GetComponent<Animation>())
            {
                // An explicit setAnimation.clip takes priority over the source Animation's default
                // clip. The chosen clip's state is looked up by name on the source Animation.
                usedClip = setAnimation.clip != null ? setAnimation.clip : setAnimation.animation.clip;
                // followTime is the source time shifted by the offset, then wrapped by one clip
                // length in either direction. With length 2, time 1.8 and offset 0.5 the sum is
                // 2.3, which becomes 0.3. Time 0.2 with offset -0.5 gives -0.3, which becomes 1.7.
                followTime = setAnimation.animation[usedClip.name].time + setAnimation.offset;
                if (followTime < 0)
                {
                    followTime += setAnimation.animation[usedClip.name].length;
                }

                if (followTime > setAnimation.animation[usedClip.name].length)
                {
                    followTime -= setAnimation.animation[usedClip.name].length;
                }

                // Time is applied only when the clip in use is the source's default clip, and it
                // is written to the state of this object's own default clip.
                if (usedClip == setAnimation.animation.clip)
                {
                    // Starts this object's Animation when the source is playing and it is not;
                    // nothing here stops it.
                    if (setAnimation.animation.isPlaying && !GetComponent<Animation>().isPlaying)
                    {
                        GetComponent<Animation>().Play();
                    }

                    GetComponent<Animation>()[GetComponent<Animation>().clip.name].time = followTime;
                }
            }

            // Cleared in play mode too, so an apply request never carries over into the next pass.
            updateSettingsInEditor = false;
        }
    }
}
