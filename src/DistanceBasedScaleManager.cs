/*
 * Scales a list of objects according to how far an enabled camera is from its kCameraControl
 * target. Beyond farDistance each object grows in proportion to the excess distance, and below
 * closeDistance it shrinks, always relative to the scale recorded in Start. The scale moves toward
 * the target with a Lerp. When a frame that is not flying finds no enabled camera, the original
 * scales are restored.
 */
using UnityEngine;

[System.Serializable]
public class DistanceBasedScaleManager : MonoBehaviour
{
    [HideInInspector] public string additionalProperties;

    public Camera[] cameras = new Camera[0];
    public GameObject[] objects = new GameObject[0];

    public float farDistance = 100;
    public float closeDistance;
    public float strength = 0.1f;
    public float smoothness = 10;

    private bool scaled;
    private Vector3 t;
    private kCameraControl cc;
    private Transform target;
    private Vector3 scaleFactor;

    /// <summary>
    /// Holds the original scales for at most 100 objects, filled in Start with one entry per
    /// object.
    /// </summary>
    private Vector3[] origScale = new Vector3[100];

    public virtual void Start()
    {
        for (int i = 0; i < objects.Length; i++)
        {
            origScale[i] = objects[i].transform.localScale;
        }

        scaleFactor = new Vector3(0, 0, 0);
    }

    public virtual void Update()
    {
        // While the camera manager is flying nothing is recalculated, and scaled keeps its value
        // from the previous frame.
        if (!k.cameraManager.IsFlying())
        {
            scaled = false;
            // Every enabled camera with a target applies its scaling in turn, so the last camera
            // processed sets the final target scale.
            for (int j = 0; j < cameras.Length; j++)
            {
                if (cameras[j].enabled)
                {
                    scaled = true;

                    t = cameras[j].transform.position;

                    cc = null;    //debugging mode lógatása óta a Update-ben ki kell ezt venni, mert itt aztán nem mindegy
                    cc = cameras[j].gameObject.GetComponent<kCameraControl>();    //hogy melyik kCameraControl.cs scriptjével rángatjuk a kamerát
                    if (cc && cc.target)
                    {
                        target = cc.target;

                        float distance = Vector3.Distance(target.position, t);

                        for (int i = 0; i < objects.Length; i++)
                        {
                            // The scale factor is reset for each object, so an object between
                            // closeDistance and farDistance returns to its original scale.
                            scaleFactor = Vector3.zero;
                            if (distance > farDistance)
                            {
                                // Example: distance 120, farDistance 100, strength 0.1 and
                                // original x of 1 give +2, a target x of 3.
                                scaleFactor.x = Mathf.Abs(distance - farDistance) * strength * origScale[i].x;
                                scaleFactor.y = Mathf.Abs(distance - farDistance) * strength * origScale[i].y;
                                scaleFactor.z = Mathf.Abs(distance - farDistance) * strength * origScale[i].z;
                            }
                            if (distance < closeDistance)
                            {
                                // Example: distance 2, closeDistance 5, strength 0.1 and original
                                // x of 1 give -0.3, a target x of 0.7.
                                scaleFactor.x = -1 * Mathf.Abs(distance - closeDistance) * strength * origScale[i].x;
                                scaleFactor.y = -1 * Mathf.Abs(distance - closeDistance) * strength * origScale[i].y;
                                scaleFactor.z = -1 * Mathf.Abs(distance - closeDistance) * strength * origScale[i].z;
                            }

                            // Time.time counts from startup and Lerp clamps t to 1, so once
                            // Time.time exceeds smoothness the scale jumps straight to its target;
                            // the Max call keeps the divisor from reaching zero.
                            objects[i].transform.localScale = Vector3.Lerp(objects[i].transform.localScale, origScale[i] + scaleFactor, Time.time / Mathf.Max(smoothness, 0.001f));
                        }
                    }
                }
            }
        }

        if (!scaled)
        {
            for (int i = 0; i < objects.Length; i++)
            {
                objects[i].transform.localScale = origScale[i];
            }
        }
    }
}
