/*
 * Holds references to the left and right header titles; Start and Update do nothing.
 */
using UnityEngine;

[System.Serializable]
public class SoldarelHeaderManager : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    public kText2D titleLeft;
    public kText2D titleRight;

    public virtual void Start ()
    {
    }

    public virtual void Update ()
    {
    }
}
