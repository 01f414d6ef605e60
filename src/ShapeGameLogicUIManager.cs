/*
 * Keeps the four corner RawImages in one list that a ShapeGameLogic drives by position. On Start
 * the manager registers itself with the game logic and gathers the corners. SetRandomOrder
 * shuffles the list, and SetImageTexture and click handling both use positions in that shuffled
 * list. Each frame the canvas is shown only when k.service.UsingOnGUI() is false. When the game
 * logic's GUI visibility changes, every image is enabled or disabled, and its texture is cleared
 * on hide.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;

using System;
using System.Linq;

[Serializable]
public class ShapeGameLogicUIManager : MonoBehaviour
{
  [HideInInspector]
  public string additionalProperties;

  public RawImage cornerImageTopLeft;
  public RawImage cornerImageTopRight;
  public RawImage cornerImageBottomLeft;
  public RawImage cornerImageBottomRight;

  private RawImage[] rawImages = new RawImage[] {};

  public Canvas uiCanvas;
  public ShapeGameLogic shapeGameLogic;
  private bool uiMode;

  private bool imagesActive;

  public virtual void Start()
  {
    if (shapeGameLogic != null)
    {
      shapeGameLogic.SetShapeGameLogicUIManager(this);
    }

    if (uiCanvas)
    {
      uiCanvas.enabled = uiMode;
    }

    // The starting order is top-left, bottom-left, top-right, bottom-right, and later indices
    // refer to this list after any shuffle.
    rawImages = rawImages.Concat(new RawImage[] {cornerImageTopLeft, cornerImageBottomLeft, cornerImageTopRight, cornerImageBottomRight}).ToArray();
  }

  public virtual void HideWrongImages()
  {
    int o = 0;

    // Starting at 1 leaves the image at position 0 enabled and disables the rest.
    for (o = 1; o < rawImages.Length; ++o)
    {
      rawImages[o].gameObject.GetComponent<ShapeGameLogicUIImage>().SetImageEnabled(false);
    }
  }

  public virtual void ShowImages()
  {
    int o = 0;

    for (o = 0; o < rawImages.Length; ++o)
    {
      rawImages[o].gameObject.GetComponent<ShapeGameLogicUIImage>().SetImageEnabled(true);
    }
  }

  public virtual bool GetUIMode()
  {
    return uiMode;
  }

  public virtual void Update()
  {
    int o = 0;

    uiMode = ! k.service.UsingOnGUI();

    if (uiCanvas && uiCanvas.enabled != uiMode)
    {
      uiCanvas.enabled = uiMode;
    }

    // Images are toggled only when visibility changes, not every frame.
    if (shapeGameLogic && shapeGameLogic.IsGUIVisible() != imagesActive)
    {
      imagesActive = shapeGameLogic.IsGUIVisible();

      for (o = 0; o < rawImages.Length; ++o)
      {
        rawImages[o].gameObject.GetComponent<ShapeGameLogicUIImage>().SetImageEnabled(imagesActive);
        if ( ! imagesActive)
        {
          rawImages[o].gameObject.GetComponent<ShapeGameLogicUIImage>().DestroyImage();
        }
      }
    }
  }

  public virtual void SetRandomOrder()
  {
    int o = 0;
    int index1 = 0;
    int index2 = 0;
    int iterations = 30;
    RawImage tempRawImage = null;

    // Thirty swaps of two random positions; a swap that picks the same position twice leaves the
    // list unchanged.
    for (o = 0; o < iterations; ++o)
    {
      index1 = UnityEngine.Random.Range(0, rawImages.Length);
      index2 = UnityEngine.Random.Range(0, rawImages.Length);
      tempRawImage = rawImages[index1];
      rawImages[index1] = rawImages[index2];
      rawImages[index2] = tempRawImage;
    }
  }

  public virtual void SetImageTexture(int index, Texture2D image)
  {
    if (index >= 0 && index < rawImages.Length)
    {
      rawImages[index].texture = image;
    }
  }

  public virtual int GetImageIndex(ShapeGameLogicUIImage shapeGameLogicUIImage)
  {
    int o = 0;

    for (o = 0; o < rawImages.Length; ++o)
    {
      // The match is by RawImage reference, so the index follows the current shuffled order; -1
      // means the image is not in the list.
      if (rawImages[o] == shapeGameLogicUIImage.rawImage)
      {
        return o;
      }
    }

    return -1;
  }

  public virtual void OnPointerClick(PointerEventData eventData, ShapeGameLogicUIImage shapeGameLogicUIImage)
  {
    shapeGameLogic.DoClick(GetImageIndex(shapeGameLogicUIImage));
    Debug.Log("OnPointerClick - " + shapeGameLogicUIImage.name);
  }
}
