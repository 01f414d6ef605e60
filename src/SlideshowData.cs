/*
 * Per-slide state for a 3D slideshow, updated every frame by SlideshowManager. SlideshowImageData
 * sizes an image quad to fill a share of the camera's vertical view at its depth, and fades it
 * together with any extra renderers added to it. SlideshowMovementData pans an image between two
 * anchor offsets and zooms it as its progress runs from 0 to 1. SlideshowTransitionData
 * cross-fades an outgoing and an incoming image and their text. Movement and transition read the
 * manager's screen size, apparent size, camera and lean weight.
 */
using UnityEngine;

using System;
using System.Linq;

[Serializable]
public class SlideshowTransitionData
{
  public bool active;
  public int indexFrom;
  public int indexTo;

  [Range(0f, 1f)]
  public float progress;

  private SlideshowManager manager;

  public virtual void Update(SlideshowManager _manager)
  {
    if (_manager != null)
    {
      manager = _manager;

      if (indexFrom < manager.imageData.Length && indexTo < manager.imageData.Length)
      {
        manager.imageData[indexTo].SetAlpha(progress);
        // The text only appears in the second half of the fade: progress 0.5 gives alpha 0, 0.75
        // gives 0.5, and 1 gives 1.
        manager.imageData[indexTo].text2D.textColor.a = Mathf.Max(0f, progress - 0.5f) * 2f;

        manager.imageData[indexFrom].SetAlpha(1f - progress);
        // This mirrors the incoming text, so the outgoing text is gone once progress reaches 0.5.
        manager.imageData[indexFrom].text2D.textColor.a = Mathf.Max(0f, (1f - progress) - 0.5f) * 2f;
      }
    }
  }
}

[Serializable]
public class SlideshowMovementData
{
  [HideInInspector]
  public string name;
  public bool active;
  public int index;
  public TextAnchor anchorFrom;
  public TextAnchor anchorTo;
  public float magnitude;

  public float zoom = 0.2f;

  [Range(0f, 1f)]
  public float progress;

  [Range(0f, 1f)]
  public float normalizedProgress;

  private Vector3 positionFrom;
  private Vector3 positionTo;

  private SlideshowManager manager;

  public Vector3 scale;

  public virtual void Update(SlideshowManager _manager)
  {
    int o = 0;
    int total = 50;

    // Builds an inspector label such as "3 ] |||||-----… [" from 50 marks, one bar for each 2
    // percent of progress.
    name = "" + index + " ] ";
    for (o = 0; o < total; ++o)
    {
      if (o < progress * total)
      {
        name += "|";
      }
      else
      {
        name += "-";
      }
    }
    name += " [";

    manager = _manager;
    if (active && manager != null && index < manager.imageData.Length)
    {
      Update(manager.imageData[index]);
    }
  }

  /// <summary>
  /// Returns an offset from centre for the anchor: x uses the aspect factor and y uses 1, both
  /// times magnitude, and z is the depth. For example, UpperLeft with scale.x 1.78 and magnitude
  /// 0.1 gives (-0.178, 0.1, depth).
  /// </summary>
  public virtual Vector3 GetPositionVector(TextAnchor textAnchor, Vector3 scale, float _magnitude, float _depth)
  {
    Vector3 _position = Vector3.zero;

    _position.z = _depth;

    switch (textAnchor)
    {
      case TextAnchor.UpperLeft:
        _position.x = scale.x * -1f * _magnitude;
        _position.y = scale.y * 1f * _magnitude;
        break;
      case TextAnchor.UpperCenter:
        _position.x = 0f;
        _position.y = scale.y * 1f * _magnitude;
        break;
      case TextAnchor.UpperRight:
        _position.x = scale.x * 1f * _magnitude;
        _position.y = scale.y * 1f * _magnitude;
        break;
      case TextAnchor.MiddleLeft:
        _position.x = scale.x * -1f * _magnitude;
        _position.y = 0f;
        break;
      case TextAnchor.MiddleCenter:
        _position.x = 0f;
        _position.y = 0f;
        break;
      case TextAnchor.MiddleRight:
        _position.x = scale.x * 1f * _magnitude;
        _position.y = 0f;
        break;
      case TextAnchor.LowerLeft:
        _position.x = scale.x * -1f * _magnitude;
        _position.y = scale.y * -1f * _magnitude;
        break;
      case TextAnchor.LowerCenter:
        _position.x = 0f;
        _position.y = scale.y * -1f * _magnitude;
        break;
      case TextAnchor.LowerRight:
        _position.x = scale.x * 1f * _magnitude;
        _position.y = scale.y * -1f * _magnitude;
        break;
    }

    return _position;
  }

  public virtual void Update(SlideshowImageData imageData)
  {
    scale = Vector3.zero;

    // The aspect factor is width over height, taken from kScreen.rect while playing with k.service
    // initialised, and from the stored screen size otherwise.
    if (Application.isPlaying && k.service.IsInitialized())
    {
      scale.x = manager.screenSize.x / (float)(kScreen.rect.bottom - kScreen.rect.top);
    }
    else
    {
      scale.x = manager.screenSize.x / manager.screenSize.y;
    }
    
    // Multiplying by the quad's own width-to-height ratio widens the x offset for wide images; a
    // 1920x1080 screen and a 4:3 quad give about 1.78 × 1.33 ≈ 2.37.
    if (imageData.renderer.transform.localScale.x > 0 && imageData.renderer.transform.localScale.y > 0)
    {
      scale.x = scale.x * (imageData.renderer.transform.localScale.x / imageData.renderer.transform.localScale.y);
    }
    scale.y = 1f;
    scale.z = 1f;

    if (imageData != null)
    {
      positionFrom = GetPositionVector(anchorFrom, scale, magnitude, imageData.depth);
      positionTo = GetPositionVector(anchorTo, scale, magnitude, imageData.depth);

      imageData.renderer.transform.localPosition = Vector3.Lerp(positionFrom, positionTo, progress);

      if (zoom > 0)
      {
        // Zoom spreads the size evenly around the manager's value: with 0.8 and zoom 0.2, the
        // image grows from 0.7 at progress 0 to 0.9 at progress 1.
        imageData.apparentSize = Mathf.Lerp(manager.apparentSize - (zoom * 0.5f), manager.apparentSize + (zoom * 0.5f), progress);
      }
      else
      {
        imageData.apparentSize = manager.apparentSize;
      }

      if (manager.slideshowCamera != null)
      {
        // With imageLeanWeight 0 the image faces the point straight ahead of the camera at its
        // depth, and with 1 it faces along the line from the camera to itself.
        Vector3 toLook = Vector3.Lerp(manager.slideshowCamera.transform.position + (manager.slideshowCamera.transform.forward * imageData.depth), imageData.renderer.transform.position, manager.imageLeanWeight);
        Debug.DrawLine(toLook, manager.slideshowCamera.transform.position, Color.red);

        imageData.renderer.transform.rotation = Quaternion.LookRotation(toLook - manager.slideshowCamera.transform.position);
      }
    }
  }
}

[Serializable]
public class SlideshowImageData
{
  [HideInInspector]
  public string name;
  public Renderer renderer;
  public Texture2D image;
  public Material material;
  public float depth;
  public float apparentSize = 0.8f;

  public kText2D text2D;

  private Renderer[] renderers = new Renderer[] {};

  private float imageAspectRatio;
  private kCameraControl slideshowCamera;

  public virtual void SetSlideshowCamera(kCameraControl _slideshowCamera)
  {
    slideshowCamera = _slideshowCamera;
  }

  /// <summary>
  /// Added renderers follow the main renderer's alpha and active state in SetAlpha.
  /// </summary>
  public virtual void AddRenderer(Renderer _renderer)
  {
    renderers = renderers.Concat(new Renderer[] {_renderer}).ToArray();
  }

  public virtual void SetAlpha(float _alpha)
  {
    int o = 0;

    tempColor = this.material.color;
    tempColor.a = _alpha;
    this.material.color = tempColor;

    // An alpha of exactly 0 deactivates the object, and any positive alpha reactivates it; the
    // activeSelf checks skip SetActive when nothing would change.
    if (_alpha == 0 && renderer.gameObject.activeSelf)
    {
      renderer.gameObject.SetActive(false);
    }

    if (_alpha > 0 && ! renderer.gameObject.activeSelf)
    {
      renderer.gameObject.SetActive(true);
    }

    for (o = 0; o < renderers.Length; ++o)
    {
      if (_alpha == 0 && renderers[o].gameObject.activeSelf)
      {
        renderers[o].gameObject.SetActive(false);
      }

      if (_alpha > 0 && ! renderers[o].gameObject.activeSelf)
      {
        renderers[o].gameObject.SetActive(true);
      }

      tempColor = renderers[o].material.color;
      tempColor.a = _alpha;
      renderers[o].material.color = tempColor;
    }
  }

  private Color tempColor;
  private Vector3 tempPos;
  public virtual void Update()
  {
    if (image != null)
    {
      imageAspectRatio = (float)image.width / (float)image.height;
    }
    else
    {
      imageAspectRatio = 0f;
    }

    if (this.material != null)
    {
      if (Application.isPlaying && image == null)
      {
        // While playing, a missing image is taken from the material's main texture.
        image = this.material.mainTexture as Texture2D;
      }
      this.name = this.material.name;
    }

    if (renderer != null && slideshowCamera != null)
    {
      // Depth is kept 0.01 inside the camera's near and far clip planes.
      depth = Mathf.Clamp(depth, slideshowCamera.GetComponent<Camera>().nearClipPlane + 0.01f, slideshowCamera.GetComponent<Camera>().farClipPlane - 0.01f);
      
      if (depth > 0)
      {
        tempPos = renderer.transform.localPosition;
        tempPos.z = depth;
        renderer.transform.localPosition = tempPos;
      }

      tempPos = renderer.transform.localScale;
      // The height fills the whole vertical view at that depth, 2*tan(fov/2)*depth, using the
      // camera's original field of view. A fov of 60 at depth 10 gives about 11.55, and
      // apparentSize 0.8 then makes it about 9.24.
      tempPos.y = 2f * Mathf.Tan(slideshowCamera.GetOriginals().fieldOfView * 0.5f * Mathf.Deg2Rad) * depth;

      renderer.transform.localScale = tempPos;

      if (apparentSize > 0.0f)
      {
        tempPos = renderer.transform.localScale;
        tempPos.y = tempPos.y * apparentSize;
        renderer.transform.localScale = tempPos;
      }

      // The width follows the image's aspect ratio, and is left unchanged when there is no image.
      if (imageAspectRatio > 0)
      {
        tempPos = renderer.transform.localScale;
        tempPos.x = renderer.transform.localScale.y * imageAspectRatio;
        renderer.transform.localScale = tempPos;
      }
    }

    if (renderer != null)
    {
      if (Application.isPlaying)
      {
        renderer.material = this.material;
      }
      else
      {
        renderer.sharedMaterial = this.material;
      }
    }
  }
}
