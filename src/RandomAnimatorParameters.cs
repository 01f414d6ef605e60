/*
 * Feeds one integer Animator parameter with random values. Each frame Update writes parameterValue
 * to the animator under parameterName. Whenever no wait is pending, it starts
 * GenerateRandomParameter, which picks a new value and blocks further picks for a random time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

[Serializable]
public class RandomAnimatorParameters : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    public Animator animator;

    public string parameterName = "";

    public int parameterValue;

    [Space(10f)]
    public int minParameterValue;

    public int maxParameterValue = 1;

    public float minWaitTime;

    public float maxWaitTime = 1f;

    private bool isWaiting;

    public virtual IEnumerator GenerateRandomParameter()
    {
        isWaiting = true;
        // Integer Random.Range excludes its upper bound, so the +1 makes maxParameterValue
        // reachable; the defaults give 0 or 1.
        parameterValue = UnityEngine.Random.Range(minParameterValue, maxParameterValue + 1);
        yield return new WaitForSeconds(UnityEngine.Random.Range(minWaitTime, maxWaitTime));
        isWaiting = false;
    }

    public virtual void Update()
    {
        if (animator != null)
        {
            animator.SetInteger(parameterName, parameterValue);
        }
        if (!isWaiting)
        {
            StartCoroutine(GenerateRandomParameter());
        }
    }
}
