/*
 * Wraps an Animator so other code can drive it through methods that take an object array. The
 * setters convert the array entries and forward them, skipping the animator call when none is
 * assigned. SetLayerWeight can schedule a timed blend whose state fields Update advances every
 * frame until it ends. OnAnimatorIK applies the look-at and limb goals described by the
 * inverseKinematics settings.
 */
using UnityEngine;

[System.Serializable]
public class MecanimAnimatorHandler : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public Animator animator;

	public float weightChangeTime = 1;
	/// <summary>
	/// State of the single layer-weight blend. Start and end times of zero mean no blend is
	/// running, and a new SetLayerWeight call replaces any blend in progress.
	/// </summary>
	protected int weightChangeLayerIndex;
	protected float weightChangeSource;
	protected float weightChangeTarget;
	protected float weightChangeStartTime;
	protected float weightChangeEndTime;
	protected float weightChangeInterpolation;
	public MecanimHandlerInverseKinematicsStruct inverseKinematics = new MecanimHandlerInverseKinematicsStruct();

	/// <summary>
	/// Look-at fade state that Update advances in the same way as the layer blend, easing only the
	/// head weight.
	/// </summary>
	protected float lastLookAtWeight;
	protected float interpolatedLookAtWeight;
	public float lookObjectActiveChangeTime = 1;
	protected float lookObjectActiveChangeSource;
	protected float lookObjectActiveChangeTarget;
	protected float lookObjectActiveChangeStartTime;
	protected float lookObjectActiveChangeEndTime;
	protected float lookObjectActiveChangeInterpolation;

	/// <summary>
	/// When set, Update pushes the five look-at weights below to the animator every frame.
	/// </summary>
	public bool updateWeight;
	public float weight = 1.0f;
	public float bodyWeight = 1.0f;
	public float headWeight = 1.0f;
	public float eyesWeight = 1.0f;
	public float clampWeight = 1.0f;

	// Use this for initialization
	public virtual void Start()
	{
		if (animator != null)
		{
			animator.logWarnings = false;
		}
	}

	// Update is called once per frame
	public virtual void Update()
	{
		if (animator != null)
		{
			if (updateWeight)
			{
				animator.SetLookAtWeight(
					weight,
					bodyWeight,
					headWeight,
					eyesWeight,
					clampWeight);
			}


			if ((weightChangeStartTime > 0) && (weightChangeEndTime > 0))
			{
				// Fraction of the blend elapsed; Lerp clamps it, so a late frame lands exactly on
				// the target. Example: a blend from 0 to 1 over 2 s that started at 10 s gives 0.5
				// at 11 s.
				weightChangeInterpolation = (Time.time - weightChangeStartTime) / (weightChangeEndTime - weightChangeStartTime);
				animator.SetLayerWeight(weightChangeLayerIndex, Mathf.Lerp(weightChangeSource, weightChangeTarget, weightChangeInterpolation));
				// Zeroing both times ends the blend once the target is reached.
				if (weightChangeInterpolation >= 1)
				{
					weightChangeStartTime = 0;
					weightChangeEndTime = 0;
				}
			}

			if ((lookObjectActiveChangeStartTime > 0) && (lookObjectActiveChangeEndTime > 0))
			{
				lookObjectActiveChangeInterpolation = (Time.time - lookObjectActiveChangeStartTime) / (lookObjectActiveChangeEndTime - lookObjectActiveChangeStartTime);
				interpolatedLookAtWeight = Mathf.Lerp(lookObjectActiveChangeSource, lookObjectActiveChangeTarget, lookObjectActiveChangeInterpolation);
				animator.SetLookAtWeight(1, 1, interpolatedLookAtWeight, 1, 1);
				if (lookObjectActiveChangeInterpolation >= 1)
				{
					lookObjectActiveChangeStartTime = 0;
					lookObjectActiveChangeEndTime = 0;
				}
				lastLookAtWeight = interpolatedLookAtWeight;
			}

		}
	}

	/// <summary>
	/// Every setter takes a packed argument array. Here [0] is the value and [1] is the parameter
	/// name, both converted with System.Convert, which throws on values it cannot convert.
	/// </summary>
	public virtual void SetBool(object[] _params)
	{
		string _parameter = System.Convert.ToString(_params[1]);
		bool value = System.Convert.ToBoolean(_params[0]);

		if (animator != null)
		{
			animator.SetBool(_parameter, value);
		}
	}

	public virtual void SetInteger(object[] _params)
	{
		string _parameter = System.Convert.ToString(_params[1]);
		int value = System.Convert.ToInt32(_params[0]);

		if (animator != null)
		{
			animator.SetInteger(_parameter, value);
		}
	}

	public virtual void SetFloat(object[] _params)
	{
		string _parameter = System.Convert.ToString(_params[1]);
		float value = System.Convert.ToSingle(_params[0]);

		if (animator != null)
		{
			animator.SetFloat(_parameter, value);
		}
	}

	public virtual void SetLookObjectActive(object[] _params)
	{

	}

	/// <summary>
	/// Arguments are [0] layer index, [1] target weight and an optional [2] duration in seconds
	/// that defaults to weightChangeTime. A positive duration starts a blend from the layer's
	/// current weight, while zero or less sets the weight at once.
	/// </summary>
	public virtual void SetLayerWeight(object[] _params)
	{
		int layerIndex = System.Convert.ToInt32(_params[0]);
		float weight = System.Convert.ToSingle(_params[1]);
		float time = weightChangeTime;
		if (_params.Length > 2)
		{
			time = System.Convert.ToSingle(_params[2]);
		}

		if (animator != null)
		{
			if (time > 0)
			{
				weightChangeLayerIndex = layerIndex;
				weightChangeSource = animator.GetLayerWeight(layerIndex);
				weightChangeTarget = weight;
				weightChangeStartTime = Time.time;
				weightChangeEndTime = weightChangeStartTime + time;
			}
			else
			{
				animator.SetLayerWeight(layerIndex, weight);
			}
		}
	}

	/// <summary>
	/// Unlike the other setters, the trigger name is at [0].
	/// </summary>
	public virtual void SetTrigger(object[] _params)
	{
		string _parameter = System.Convert.ToString(_params[0]);
		if (animator != null)
		{
			animator.SetTrigger(_parameter);
		}
	}

	/// <summary>
	/// Called by Unity during the animator's IK pass. When active, the look target and each
	/// assigned hand or foot goal get full weight and follow their transform. When inactive, every
	/// limb goal and the look-at weight drop to zero.
	/// </summary>
	public virtual void OnAnimatorIK()
	{
		if (animator != null)
		{
			if (inverseKinematics.active)
			{
				if ((inverseKinematics.lookObject != null) && inverseKinematics.lookObjectActive)
				{
					animator.SetLookAtWeight(1f);
					animator.SetLookAtPosition(inverseKinematics.lookObject.position);
				}

				if (inverseKinematics.leftHandObject != null)
				{
					animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1f);
					animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1f);
					animator.SetIKPosition(AvatarIKGoal.LeftHand, inverseKinematics.leftHandObject.position);
					animator.SetIKRotation(AvatarIKGoal.LeftHand, inverseKinematics.leftHandObject.rotation);
				}

				if (inverseKinematics.rightHandObject != null)
				{
					animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1f);
					animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 1f);
					animator.SetIKPosition(AvatarIKGoal.RightHand, inverseKinematics.rightHandObject.position);
					animator.SetIKRotation(AvatarIKGoal.RightHand, inverseKinematics.rightHandObject.rotation);
				}

				if (inverseKinematics.rightFootObject != null)
				{
					animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 1f);
					animator.SetIKRotationWeight(AvatarIKGoal.RightFoot, 1f);
					animator.SetIKPosition(AvatarIKGoal.RightFoot, inverseKinematics.rightFootObject.position);
					animator.SetIKRotation(AvatarIKGoal.RightFoot, inverseKinematics.rightFootObject.rotation);
				}

				if (inverseKinematics.leftFootObject != null)
				{
					animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 1f);
					animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 1f);
					animator.SetIKPosition(AvatarIKGoal.LeftFoot, inverseKinematics.leftFootObject.position);
					animator.SetIKRotation(AvatarIKGoal.LeftFoot, inverseKinematics.leftFootObject.rotation);
				}
			}
			else
			{
				animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 0f);
				animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 0f);

				animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 0f);
				animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 0f);

				animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 0f);
				animator.SetIKRotationWeight(AvatarIKGoal.RightFoot, 0f);

				animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 0f);
				animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 0f);

				animator.SetLookAtWeight(0f);
			}
		}
	}
}
