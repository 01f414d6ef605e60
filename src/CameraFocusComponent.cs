/*
 * Estimates the distance to whatever lies at the centre of the camera view, for use as a focus
 * distance. Before each render it sets global shader values for the far clip plane and the camera
 * position, and the camera draws through a replacement shader. After rendering, once every
 * frameDivider frames, a small centre square is read back and decoded into a distance. When the
 * parent orbit controller's zoomMethod is 0, its zoomDistance is used directly instead.
 */
using UnityEngine;

public class CameraFocusComponent : MonoBehaviour
{
    public int sampleSize=1;

    [Tooltip("ennyi framenként számolunk távolságot")]
    public int frameDivider=10;
    Color32 colorsample;
    Texture2D tex;
    int frameCounter = 0;
    public float lookAtDistance;
    private Camera cameraComp;

    private kCameraOrbit kCamOrb;

    // Use this for initialization
    void Awake()
    {
        if (kCamOrb == null) kCamOrb = transform.parent.GetComponentInParent<kCameraOrbit>();
        cameraComp = GetComponent<Camera>();
        cameraComp.SetReplacementShader(Shader.Find("Hidden/WorldPosToColors"), "");

        // The texture is created with mipmaps so that its smallest mip level can later be read as
        // a single pixel.
        tex = new Texture2D(sampleSize, sampleSize,TextureFormat.RGB24,true);
    }

    

    void OnPreRender()
    {
        Shader.SetGlobalFloat("_focusLimit", cameraComp.farClipPlane);
        Shader.SetGlobalVector("_focusOrigin", new Vector4(transform.position.x, transform.position.y, transform.position.z, 1));
    }

    void OnPostRender()
    {
        if(kCamOrb!=null)
        {
            if(kCamOrb.zoomMethod==0)
            {
                lookAtDistance = kCamOrb.zoomDistance;
                return;
            }
        }
        frameCounter++;
        // Sampling only happens when the camera is enabled and renders into a target texture,
        // because the read rectangle is sized from that texture.
        if(frameCounter % frameDivider==0 && GetComponent<Camera>().enabled && GetComponent<Camera>().targetTexture != null)
        {
            // The square is centred on the target: for a 512×512 target with sampleSize 1, it
            // reads the pixel at (256, 256).
            tex.ReadPixels(new Rect(cameraComp.targetTexture.width/2-sampleSize/2, cameraComp.targetTexture.height/2-sampleSize/2, sampleSize, sampleSize), 0, 0, true);
            tex.Apply();

            // The last mip level is one pixel, so index 0 holds the sampled colour.
            colorsample = tex.GetPixels(tex.mipmapCount - 1)[0];
            lookAtDistance = ColorToFloat(colorsample);
        }
    }
   
    float ColorToFloat(Color32 color)
    {
        // The channels combine as a base-255 number that is scaled to the 0..1 range and then by
        // farClipPlane: r=0, g=0, b=255 gives 255·65025/255³ = 1, which is the far clip distance.
        return ((float)color.r + (float)color.g * 255.0f + (float)color.b * 255.0f * 255f) / 255 / 255 / 255 * cameraComp.farClipPlane;
    }
}
