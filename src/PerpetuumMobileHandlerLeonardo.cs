/*
 * Shows the weight object for weightTime seconds when this object is clicked, then hides it and
 * returns it to the position recorded in Awake. Clicks made while a run is active are ignored.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PerpetuumMobileHandlerLeonardo : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    public float weightTime = 1;
    public GameObject weight;

    private float startTime = 0;
    private Vector3 weightPosition;

    public virtual void Awake()
    {
        if (weight)
            weightPosition = weight.transform.position;
    }

    public virtual void OnMouseDown()
    {
        // startTime starts at 0, so even the first click is accepted only after Time.time passes
        // weightTime.
        if (Time.time > startTime + weightTime)
            StartCoroutine(EnableWeight());
    }

    public virtual IEnumerator EnableWeight()
    {
        startTime = Time.time;
        
        if (weight)
            weight.SetActive(true);

        yield return new WaitForSeconds(weightTime);

        weight.SetActive(false);
        weight.transform.position = weightPosition;
    }
}
