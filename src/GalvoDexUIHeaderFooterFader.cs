using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Debug = RenderSharp.Debug;



[Serializable]
public class GalvoDexUIHeaderFooterFader : MonoBehaviour {
    [HideInInspector] 
	public string additionalProperties;			//This field contains serialized additional properties of this serializable class instance.
	public GameObject targetUIElement;			//Defines which uielement to use for calculations.
	public ScrollRect targetScrollRect;			//Defines which scroll object to use for calculations.
	public bool isVisibleInLastPage;			//Indicates if current page is last page.
	public Vector2 fadeMinMax = new Vector2(0, 1);
												//Fading animation min and max values.
	public float scrollValue;					//Scroll object vertical position.
	public int numberOfTiles;					//Debug number of tiles.
	public bool fadeAllowed = true;				//Indicates if fading is allowed.
	public float imageAlpha;					//Target image transparency.
	public float canvasAlpha;					//Target panel transparency.
	public CanvasGroup thisCanvas;				//Panel reference
	public GameObject backGround;				//Reference of pauseScreen's background game object
	public GameObject button;					//Reference of pauseScreen's button game object
	public float alphaTreshold;					//Treshold for changes if it's visible or isn't 
	private bool isVisibleInCurrentPage;		//Indicates if current page is visible.
	private bool isTrueOne;						//Scroll bar value helper for detects if scroll rect is at top.
	private int childCount;						//Number of scroll rects's children.

	//  Overridable method. Initialize component's properties. Part of Unity lifecycle.
	public virtual void OnEnable() {
		// Both references are looked up again on every enable, which replaces whatever was set in
		// the Inspector.
		targetScrollRect = targetUIElement.GetComponent<ScrollRect>();
		thisCanvas = GetComponent<CanvasGroup>();
	}

	//  Overridable method. Changes canvas alpha depends on scroll bar position and number of childrens. Part of Unity lifecycle.
	public virtual void FixedUpdate() {
		if (app.controller != null) {
			bool hasSearchActive = app.controller.searchActive;
		}

		if (targetUIElement && targetScrollRect) {
			scrollValue = targetScrollRect.verticalNormalizedPosition;

			numberOfTiles = app.manager.GetNumberOfTiles();

			// The header shows on the last page only if isVisibleInLastPage is set; while a search
			// is active it shows only with that flag.
			isVisibleInCurrentPage = isVisibleInLastPage || (app.manager.isLastPage == false && app.controller.searchActive == false);

			// isTrueOne is a hysteresis flag: set above 0.8 and cleared below 0.2. A reading of
			// exactly 1.0 is trusted only when the list was last seen near the top.
			if (scrollValue >= 0.8f) {
				isTrueOne = true;
			}

			if (scrollValue <= 0.2f) {
				isTrueOne = false;
			}

			// Without this, a list with too little content, which reports 1.0, would fade the
			// header out.
			if (scrollValue == 0 || (scrollValue == 1.0f && isTrueOne == false)) {
				scrollValue = 0f;
			}

			if (scrollValue <= 0f) {
				scrollValue = 0f;
			}

			childCount = 0;
			if (app.views.activeView != null && app.views.activeView.holder && app.views.activeView.holder.transform) {
				childCount = app.views.activeView.holder.transform.childCount;
			}

			// Lists with three or fewer children never show the header. scrollValue is clamped to
			// at least 0 above, so the last test always holds.
			if (thisCanvas && childCount > 3 && scrollValue >= 0) {
				if (fadeAllowed) {
					thisCanvas.blocksRaycasts = true;

					// Alpha maps scrollValue linearly over fadeMinMax and inverts it. With (0, 1),
					// a scroll value of 0.3 gives alpha 0.7. Equal x and y divide by zero.
					thisCanvas.alpha = 1f - Mathf.Clamp((scrollValue - fadeMinMax.x) * (1f / (fadeMinMax.y - fadeMinMax.x)), 0, 1);

					if (thisCanvas.alpha <= alphaTreshold) {
						// The background and button float together and only when both are in the
						// same state, so a mismatched pair is left alone.
						if (backGround && button && backGround.GetComponent<GalvoDexAndroidFloat>().isVisible && button.GetComponent<GalvoDexAndroidFloat>().isVisible) {
							backGround.GetComponent<GalvoDexAndroidFloat>().floatOut();
							button.GetComponent<GalvoDexAndroidFloat>().floatOut();
						}
					} else {
						if (backGround && button && !backGround.GetComponent<GalvoDexAndroidFloat>().isVisible && !button.GetComponent<GalvoDexAndroidFloat>().isVisible) {
							backGround.GetComponent<GalvoDexAndroidFloat>().floatIn();
							button.GetComponent<GalvoDexAndroidFloat>().floatIn();
						}
					}
				}
			} else {
				// This branch does not check thisCanvas, unlike the one above.
				thisCanvas.alpha = 0f;
				thisCanvas.blocksRaycasts = false;
			}
		}
	}

	//  Method to change transperency, legacy.
	public virtual void SetFadeAllowed(bool b) {
		fadeAllowed = b;
	}
}
