/*
 * Handles clicks on the colour palette. The click position is made relative to the palette's
 * lower-left corner, and the nearest swatch is highlighted. The ColorSelection whose texture name
 * equals that swatch's sprite name supplies the colour passed to PaletteKifesto.SetColor. Update
 * fades the palette and gates input through a CanvasGroup from the alpha given to SetAlpha, and
 * pins the palette's x and y scale to one half. Start registers the handler with PaletteKifesto
 * and hides every highlight.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// One swatch: the highlight image shown when it is chosen, whose sprite name selects the colour,
/// and the transform whose local position is the click target.
/// </summary>
[System.Serializable]
public class KifestoPaletteColorData
{
	public Image selectionImage;
	public Transform selectionTransform;
}

[System.Serializable]
public class KifestoMainPaletteCanvasHandler : MonoBehaviour, IPointerClickHandler
{
	[HideInInspector]
	public string additionalProperties;

	public float alpha;
	public KifestoPaletteColorData[] colorSelections = new KifestoPaletteColorData[] {};
	public PaletteKifesto paletteKifesto;
	public LogicKifesto logicKifesto;

	Vector3[] worldCorners = new Vector3[4];
	float screenWidth;
	float screenHeight;
	Vector2 defaultSize = new Vector2(450, 347);
	Vector2 usedSize = new Vector2(0.5f, 0.5f);

	RectTransform rectTransform;
	CanvasGroup canvasGroup;

	GUIHierarchyManager manager;

	Image paletteImage;

	Vector3 tempV3;

	public virtual void Start()
	{
		paletteKifesto.SetKifestoMainPaletteCanvasHandler(this);
		ResetColor();
	}

    public virtual void SetAlpha(float _alpha)
    {
    	alpha = _alpha;
    }

    public virtual Vector2 GetRelativePosition(Vector2 position)
   	{
   		Rect mainPaletteCanvasRect = GetRect();
   		// Subtracts the bottom-left world corner and divides by scale; at scale 0.5, a click at
   		// (300,200) with the corner at (100,100) gives (400,200).
   		return new Vector2((position.x - mainPaletteCanvasRect.x) / transform.localScale.x, (position.y - mainPaletteCanvasRect.y) / transform.localScale.y);
   	}

    public virtual Rect GetRect()
    { 
    	// World corners come bottom-left, top-left, top-right, bottom-right, so width is measured
    	// along the top edge and height along the left edge.
    	rectTransform.GetWorldCorners(worldCorners);

    	Rect rect = new Rect();
    	rect.x = worldCorners[0].x;
    	rect.y = worldCorners[0].y;
    	rect.width = worldCorners[2].x - worldCorners[1].x;
    	rect.height = worldCorners[1].y - worldCorners[0].y;
    	return rect;
    }

    #region IPointerClickHandler implementation

	public virtual void OnPointerClick(PointerEventData eventData)
	{
		Debug.Log(gameObject.name + " - OnPointerClick " + eventData.position.x + " " + eventData.position.y);
		Vector2 relativePosition = GetRelativePosition(eventData.position);
		Debug.Log(gameObject.name + " - OnPointerClick " + relativePosition.x + " " + relativePosition.y);
		SelectColor(relativePosition);
	}
	#endregion

	public virtual void ResetColor()
	{
		int i;
		for(i = 0; i < colorSelections.Length; i++)
		{
			colorSelections[i].selectionImage.gameObject.SetActive(false);
		}
	}

	public virtual void SelectColor(Vector2 position)
	{
		int i = 0;
		float distance = 0f;
		float shortestDistance = Mathf.Infinity;
		int shortesDistanceIndex = -1;

		// With no swatches the index stays -1 and the click does nothing.
		for(i = 0; i < colorSelections.Length; i++)
		{
			distance = Vector2.Distance(colorSelections[i].selectionTransform.localPosition, position);
			if(distance < shortestDistance)
			{
				shortestDistance = distance;
				shortesDistanceIndex = i;
			}
		}

		if(shortesDistanceIndex > -1)
		{
			for(i = 0; i < colorSelections.Length; i++)
			{
				colorSelections[i].selectionImage.gameObject.SetActive(shortesDistanceIndex == i);
			}

			// Every ColorSelection with a matching name is applied in turn, so the last match
			// wins; if none match, SetColor is not called.
			for(i = 0; i < paletteKifesto.colorSelections.Length; i++)
			{
				if(paletteKifesto.colorSelections[i].texture.name == colorSelections[shortesDistanceIndex].selectionImage.sprite.name)
				{
					 paletteKifesto.SetColor(paletteKifesto.colorSelections[i].color);
				}
			}
		}
	}

	public virtual void Update()
	{
		if(manager == null)
		{
			// Searched for every frame until found; materials are assigned once, when it first
			// appears, including to the palette's own Image.
			manager = GameObject.FindObjectOfType<GUIHierarchyManager>();
			if(manager != null)
			{
				int i = 0;
				for(i = 0; i < colorSelections.Length; i++)
				{
					colorSelections[i].selectionImage.material = manager.imageMaterial;
				}
				paletteImage = gameObject.GetComponent<Image>();
				paletteImage.material = manager.imageMaterial;
			}
		}

		if(rectTransform == null)
    	{ 
    		rectTransform = gameObject.GetComponent<RectTransform>(); 
    	}

    	if(canvasGroup == null)
    	{
    		canvasGroup = gameObject.GetComponent<CanvasGroup>();
    		if(canvasGroup == null)
    			canvasGroup = gameObject.AddComponent<CanvasGroup>();
    	}
    	else
    	{
    		canvasGroup.alpha = alpha;
    		// Below 0.1 the palette is treated as hidden and ignores clicks.
    		if(alpha > 0.1f)
    		{
    			canvasGroup.blocksRaycasts = true;
    			canvasGroup.interactable = true;
    		}
    		else
    		{
    			canvasGroup.blocksRaycasts = false;
    			canvasGroup.interactable = false;
    		}
    	}

		screenWidth = rectTransform.rect.width;
		screenHeight = rectTransform.rect.height;

		// Scale is forced to usedSize every frame; only z keeps its own value.
		tempV3 = transform.localScale;
		tempV3.x = usedSize.x;
		tempV3.y = usedSize.y;
		transform.localScale = tempV3;
    }
}
