/*
 * Sizes the main menu's grid of sheet previews and binds each preview RawImage to its sheet
 * camera's render texture. Update fades the menu through a CanvasGroup with the alpha that
 * MainMenuKifesto passes in through SetAlpha. It also picks cell sizes for portrait or landscape
 * and keeps each image at its texture's aspect. ButtonClick turns a pressed button into a sheet
 * index for LogicKifesto.MenuClick.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[System.Serializable]
public class KifestoMainMenuCanvasHandler : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;


	public float alpha;
	public KifestoMainMenuItemData[] menuItems = new KifestoMainMenuItemData[] {};
	public GridLayoutGroup gridLayoutGroup;
	public MainMenuKifesto mainMenuKifesto;
	public LogicKifesto logicKifesto;


	float screenWidth;
	float screenHeight;

	float imageSize;
	Vector2 renderTextureSize;

	RectTransform rectTransform;
	CanvasGroup canvasGroup;

	bool imageSizeSet = false;
	Vector2 tempVec2;

	GUIHierarchyManager manager;

	public virtual void Start()
	{
		mainMenuKifesto.SetKifestoMainMenuCanvasHandler(this);
		gridLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
	}

	public virtual void SetAlpha(float _alpha)
    {
    	alpha = _alpha;
    }

    public virtual void ButtonClick(Button button)
    {
    	// The sheet index is found by matching render cameras, not by position in menuItems, so
    	// the two arrays need not share order. The outer break stops after the first match, and a
    	// button with no matching item or camera only logs.
    	int i = 0;
    	int j = 0;
    	bool b = false;
    	for(j = 0; j < menuItems.Length; j++)
    	{
    		if(menuItems[j].button == button)
    		{
    			for(i = 0; i < logicKifesto.sheets.Length; i++)
				{
					if(logicKifesto.sheets[i].GetRenderCamera() == menuItems[j].renderCamera)
					{ 
						logicKifesto.MenuClick(i);	
						b = true;
						break;
					}
				}
    		}

    		if(b) break;
    	}

    	Debug.Log(button.name);
    }

	public virtual void Update()
	{
		int i;

		if(manager == null)
		{
			manager = GameObject.FindObjectOfType<GUIHierarchyManager>();
			if(manager != null)
			{
				for(i = 0; i < menuItems.Length; i++)
				{
					menuItems[i].rawImage.material = manager.imageMaterial;
				}
			}
		}

		if(rectTransform == null)
    	{ 
    		rectTransform = gameObject.GetComponent<RectTransform>(); 
    	}

    	if(canvasGroup == null)
    	{
    		// On the frame the CanvasGroup is first fetched or added, alpha is not applied yet; it
    		// takes effect from the next Update.
    		canvasGroup = gameObject.GetComponent<CanvasGroup>();
    		if(canvasGroup == null)
    			canvasGroup = gameObject.AddComponent<CanvasGroup>();
    	}
    	else
    	{
    		canvasGroup.alpha = alpha;
    		// Below 0.1 the menu is treated as hidden and takes no clicks; at 0.05 it is still
    		// faintly drawn but not interactive.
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

		tempVec2 = gridLayoutGroup.cellSize;
		// Portrait gives 2 columns of width/2 by height/4 cells, and landscape gives 4 columns of
		// width/4 by height/2; a 1000x600 rect gives 250x300 cells.
		if(screenHeight > screenWidth)
		{
			gridLayoutGroup.constraintCount = 2;
			tempVec2.x = screenWidth / 2;
			tempVec2.y = screenHeight / 4;
		}
		else
		{
			gridLayoutGroup.constraintCount = 4;
			tempVec2.x = screenWidth / 4;
			tempVec2.y = screenHeight / 2;
		}
		gridLayoutGroup.cellSize = tempVec2;

    	if(logicKifesto)
    	{
	 		for(i = 0; i < logicKifesto.sheets.Length && i < menuItems.Length; i++)
	    	{
	    		imageSizeSet = true;
	    		if(menuItems[i].rawImage.rectTransform.sizeDelta.x == 0 || menuItems[i].rawImage.rectTransform.sizeDelta.y == 0)
					imageSizeSet = false;

	    		// Images are re-bound and resized only when the camera's target texture changed or
	    		// the image has a zero size, not every frame.
	    		if(menuItems[i].renderTexture == null || menuItems[i].renderTexture != menuItems[i].renderCamera.targetTexture || !imageSizeSet)
	    		{
	    			menuItems[i].renderTexture = menuItems[i].renderCamera.targetTexture;
					menuItems[i].rawImage.texture = menuItems[i].renderTexture;
					renderTextureSize = new Vector2(menuItems[i].renderTexture.width, menuItems[i].renderTexture.height);
					// The shorter cell side bounds the image. Portrait fixes the height and
					// derives the width from the texture aspect, and landscape does the reverse;
					// 250x300 cells with a 400x220 texture give 250x137.5.
					imageSize = Mathf.Min(gridLayoutGroup.cellSize.x, gridLayoutGroup.cellSize.y);

					tempVec2 = menuItems[i].rawImage.rectTransform.sizeDelta;
					if(screenHeight > screenWidth)
					{
						tempVec2.x = imageSize * (renderTextureSize.x / renderTextureSize.y);
						tempVec2.y = imageSize;
					}
					else
					{
						tempVec2.x = imageSize;
						tempVec2.y = imageSize * (renderTextureSize.y / renderTextureSize.x);
					}
					menuItems[i].rawImage.rectTransform.sizeDelta = tempVec2;
	    		}
	    	}
    	}
	}
}
