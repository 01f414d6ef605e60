/*
 * Renders the scene around this object into a cube RenderTexture and puts it in the _Cube slot of
 * its renderer's shared material, in edit mode too. A hidden, disabled camera and the texture are
 * created on the first UpdateCubemap and destroyed in OnDisable, so enabling again rebuilds them.
 * The cubemap is redrawn every LateUpdate, all at once or one face per frame.
 */
using System;
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.Rendering;

[Serializable]
[ExecuteInEditMode]
public class RealtimeReflections : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    public int cubemapSize = 128;

    public float nearClip = 1f;

    public float farClip = 100f;

    public LayerMask m_ReflectLayers = -1;

    private Hashtable m_ReflectionCameras = new Hashtable();

    public bool oneFacePerFrame;

    private Camera cam;

    private RenderTexture rtex;

    public virtual void Start()
    {
        UpdateCubemap(63);
    }

    public virtual void LateUpdate()
    {
        if (oneFacePerFrame)
        {
            // With oneFacePerFrame, frame 13 gives 13 % 6 = 1 and mask 2, so each face refreshes
            // every sixth frame; 63 sets all six face bits.
            int face = Time.frameCount % 6;
            int faceMask = 1 << face;
            UpdateCubemap(faceMask);
        }
        else
        {
            UpdateCubemap(63);
        }
    }

    public virtual void UpdateCubemap(int faceMask)
    {
        if (!cam)
        {
            GameObject cameraObject = new GameObject("CubemapCamera", typeof(Camera));
            cameraObject.hideFlags = HideFlags.HideAndDontSave;
            cameraObject.transform.position = base.transform.position;
            cameraObject.transform.rotation = Quaternion.identity;
            cam = cameraObject.GetComponent<Camera>();
            cam.nearClipPlane = nearClip;
            cam.farClipPlane = farClip;
            cam.enabled = false;
        }
        if (!rtex)
        {
            // cubemapSize is read only when the texture is made, so a later change takes effect
            // only after the texture is recreated.
            rtex = new RenderTexture(cubemapSize, cubemapSize, 16);
            rtex.isPowerOfTwo = true;
            rtex.dimension = TextureDimension.Cube;
            rtex.hideFlags = HideFlags.HideAndDontSave;
            GetComponent<Renderer>().sharedMaterial.SetTexture("_Cube", rtex);
        }
        cam.transform.position = base.transform.position;
        cam.cullingMask = m_ReflectLayers.value;
        cam.RenderToCubemap(rtex, faceMask);
    }

    public virtual void OnDisable()
    {
        UnityEngine.Object.DestroyImmediate(cam);
        UnityEngine.Object.DestroyImmediate(rtex);
    }
}
