/*
 * Shows each LensFlare only when the current camera's culling mask includes the flare's layer, and
 * re-evaluates only after that mask changes. While the camera manager reports a transition, every
 * flare is switched off once and a re-evaluation is queued for when the transition ends.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class EnableLensFlareByLayer : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties = "";


    LensFlare[] lensFlares = new LensFlare[0];
    Camera currentCamera;

    int lastCullingMask = -1;
    bool setLensFlares = false;

    bool forceLensFlaresOff = false;

    public virtual void Start()
    {
        // Only flares found when Start runs are tracked; FindObjectsOfType skips inactive objects.
        LensFlare[] components = FindObjectsOfType<LensFlare>();
        int i = 0;

        lensFlares = new LensFlare[0];
        for (i = 0; i < components.Length; i++)
        {
            lensFlares = lensFlares.Concat(new LensFlare[] { components[i] }).ToArray();
        }

        lastCullingMask = -1;
    }

    public virtual void Update()
    {
        int i = 0;
        currentCamera = k.cameraManager.GetCurrentCamera().GetComponent<Camera>();

        if (currentCamera.cullingMask != lastCullingMask)
        {
            setLensFlares = true;
            lastCullingMask = currentCamera.cullingMask;
        }

        if (k.cameraManager.GetCurrentTransition() == null)
        {
            if (setLensFlares)
            {
                for (i = 0; i < lensFlares.Length; i++)
                {
                    if ((currentCamera.cullingMask & (1 << lensFlares[i].gameObject.layer)) != 0)
                    {
                        lensFlares[i].enabled = true;
                    }
                    else
                    {
                        lensFlares[i].enabled = false;
                    }
                }

                setLensFlares = false;
            }

            forceLensFlaresOff = false;
        }
        else
        {
            if (!forceLensFlaresOff)
            {
                for (i = 0; i < lensFlares.Length; i++)
                {
                    lensFlares[i].enabled = false;
                }
            }

            forceLensFlaresOff = true;
            // Keeps the re-evaluation pending so flares return right after the transition, even if
            // the mask never changed.
            setLensFlares = true;
        }
    }
}
