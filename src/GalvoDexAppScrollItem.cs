/*
 * Each frame, moves this item's Canvas object to layer 4 when it is farther than distanceTreshold
 * from app.centerDummy, and to layer 5 otherwise. The threshold is the screen height and is
 * refreshed whenever the screen size changes.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GalvoDexAppScrollItem : MonoBehaviour {
    [HideInInspector]
    public string additionalProperties;
    public Transform center;
    public float distanceTreshold;
    public Vector2 prevScreen;

    private float distance;
    private Canvas thisCanvas;
    private ScrollRect thisScroll;

    /// <summary>
    /// Needs app.centerDummy and app.scrollRect to be set before this runs.
    /// </summary>
    public virtual void Start () {
        center = app.centerDummy;
        thisCanvas = GetComponent<Canvas>();
        thisScroll = app.scrollRect;
        prevScreen.x = Screen.width;
        prevScreen.y = Screen.height;
        distanceTreshold = Screen.height;
    }
	
    public virtual void Update () {
        // Layer switching is skipped for good if app.scrollRect was null at Start.
        if (thisScroll) {
            distance = Vector3.Distance(center.position,transform.position);

            if (distance > distanceTreshold) {
                thisCanvas.gameObject.layer = 4;
            } else {
                thisCanvas.gameObject.layer = 5;
            }	
        }

        if (prevScreen.x != Screen.width || prevScreen.y != Screen.height) {
            distanceTreshold = Screen.height;
            prevScreen.x = Screen.width;
            prevScreen.y = Screen.height;
        }
    }
}
