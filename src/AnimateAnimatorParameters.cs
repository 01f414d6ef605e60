using UnityEngine;

[System.Serializable()]
public class AnimateAnimatorParameters : MonoBehaviour
{
	[HideInInspector()]
	public string additionalProperties;
	
	public Animator animator;
	public AnimateAnimatorParameterType type;
	public string parameterName;
	public float parameterValue;

    // Use this for initialization
	public AnimateAnimatorParameters()
	{
		type = AnimateAnimatorParameterType.Float;
		parameterName = "";
	}
    public virtual void Awake()
    {
    }

	//check if a string is in an array of strings
	public virtual bool IsStringInArray(string s, string[] array)
	{
		int i = 0;
		for(i = 0; i < array.Length; i++)
		{
			if(array[i] == s)
			{
				return true;
			}
		}
		return false;
	}

    // Update is called once per frame
	public virtual void Update()
	{
		if(animator != null)
		{
			// The name "animator.speed" is reserved. It sets the Animator playback speed directly
			// and skips the typed parameter below.
			if(parameterName == "animator.speed")
			{
				animator.speed = parameterValue;
				return;
			}

			switch(type)
			{
				case AnimateAnimatorParameterType.Float:
					animator.SetFloat(parameterName, parameterValue);
					break;
				case AnimateAnimatorParameterType.Int:
					animator.SetInteger(parameterName, GetIntValue());
					break;
				case AnimateAnimatorParameterType.Bool:
					animator.SetBool(parameterName, GetBoolValue());
					break;
				case AnimateAnimatorParameterType.Trigger:
					// The trigger is set again on every frame for as long as the value stays
					// between 1 and 2.
					if(GetTriggerValue())
					{
						animator.SetTrigger(parameterName);
					}
					break;

			}

		}
	}

	//return true if parameterValue equals with 1
	public virtual bool GetTriggerValue()
	{
		// A value is on only when it floors to exactly 1, so 1.0 to 1.99 is on while 0.5 and 2 are
		// off.
		if(Mathf.Floor(parameterValue) != 1)
		{
			return false;
		}
		return true;
	}

	//return true if parameterValue equals with 1
	public virtual bool GetBoolValue()
	{
		if(Mathf.Floor(parameterValue) != 1)
		{
			return false;
		}
		return true;
	}

	//return the int value of parameterValue
	public virtual int GetIntValue()
	{
		// Floors toward negative infinity, so 2.7 gives 2 and -0.5 gives -1.
		return Mathf.FloorToInt(parameterValue);
	}

	//returns float value of parameterValue
	public virtual float GetFloatValue()
	{
		return parameterValue;
	}
	
}
