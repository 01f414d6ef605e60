/*
 * Scales a UI RawImage with the pointer: hovering grows it smoothly toward 1.1 times its size, and
 * leaving shrinks it back to 1. A click is passed to the ShapeGameLogicUIManager together with
 * this component, so the manager can work out its list index. Visibility is set from outside
 * through SetImageEnabled, and Update shows the image only when it is enabled and has a texture.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;

using System;

[Serializable]
public class ShapeGameLogicUIImage : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerClickHandler, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler
{
  [HideInInspector]
  public string additionalProperties;
  public RawImage rawImage;
  public RectTransform rectTransform;
  public ShapeGameLogicUIManager shapeGameLogicUIManager;
  private bool onMouse;
  private bool imageEnabled;
  private float sizeChangeSpeed = 10f;
  public virtual void Start()
  {
    rawImage = this.gameObject.GetComponent<RawImage>();
    rectTransform = this.gameObject.GetComponent<RectTransform>();
  }

  public virtual void DestroyImage()
  {
    rawImage.enabled = false;
    rawImage.texture = (Texture)null;
  }

  public virtual void SetImageEnabled(bool _imageEnabled)
  {
    imageEnabled = _imageEnabled;
  }

  public virtual void Update()
  {
    if (onMouse)
    {
      // Each frame covers a fraction deltaTime*10 of the remaining gap, about 17 percent at 60
      // fps, so the scale eases toward its target instead of jumping.
      rectTransform.localScale = Vector3.Lerp(rectTransform.localScale, Vector3.one * 1.1f, Time.deltaTime * sizeChangeSpeed);
    }
    else
    {
      rectTransform.localScale = Vector3.Lerp(rectTransform.localScale, Vector3.one * 1f, Time.deltaTime * sizeChangeSpeed);
    }

    rawImage.enabled = (imageEnabled && rawImage.texture != (Texture)null);
  }

  public virtual void OnPointerClick(PointerEventData eventData)
  {
    shapeGameLogicUIManager.OnPointerClick(eventData, this);
  }

  public virtual void OnPointerDown(PointerEventData eventData)
  {
  }

  public virtual void OnPointerEnter(PointerEventData eventData)
  {
    onMouse = true;
  }

  public virtual void OnPointerExit(PointerEventData eventData)
  {
    onMouse = false;
  }
}
