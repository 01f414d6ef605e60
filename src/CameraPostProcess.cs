/*
 * Applies a depth-based blur as an image effect, passing the blur amount, far clip plane and focus
 * distance to the material as shader globals.
 */
using UnityEngine;

public class CameraPostProcess : MonoBehaviour {

        public Material postprocessMaterial;
    private Camera camComp;
    [Range(0, 5)]
    public float blur = 5;

    void Awake ()
    {
        camComp = GetComponent<Camera>();
	}

    /// <summary>
    /// With blur at zero the image is copied to destination unblurred.
    /// </summary>
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (blur > 0)
        {
            Shader.SetGlobalFloat("_Blur", blur);
            Shader.SetGlobalFloat("_farClipPlane", camComp.farClipPlane);
            // The focus distance comes from the first CameraFocusComponent on this object or its
            // children and is looked up again every frame.
            Shader.SetGlobalFloat("_focusDistance", transform.GetComponentInChildren<CameraFocusComponent>().lookAtDistance);

            // Uses pass 0 of postprocessMaterial.
            Graphics.Blit(source, destination, postprocessMaterial, 0);
        }
        else
        {
            Graphics.Blit(source, destination);
        }
    }

}
