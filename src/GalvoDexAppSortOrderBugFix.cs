/*
 * Raises and then lowers the Canvas sortingOrder on the same GameObject on start and on each
 * enable. The property is written twice and its value ends unchanged.
 */
using UnityEngine;

[System.Serializable]
public class GalvoDexAppSortOrderBugFix : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    public virtual void Start()
    {
        GetComponent<Canvas>().sortingOrder++;
        GetComponent<Canvas>().sortingOrder--;
    }

    public virtual void OnEnable()
    {
        GetComponent<Canvas>().sortingOrder++;
        GetComponent<Canvas>().sortingOrder--;
    }
}
