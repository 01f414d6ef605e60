/*
 * Positions a thumbnail GUITexture in a column along the left edge and forwards left clicks on it
 * to ReconPhotos.ThumbnailClick. ReconPhotos calls UpdatePixelInset after each layout to pass on
 * the screen size, gap, this thumbnail's index in photos and its new size. Update then places the
 * thumbnail every frame from those cached values, and ignores clicks while the pointer is over
 * other GUI.
 */
using UnityEngine;
using System;

/// @cond
[Serializable]
[ExecuteInEditMode]
public class ReconPhotosClickHandler : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;
	
	private ReconPhotos reconPhotos;
	private bool photoEnabled;
	private int thumbnailGap;
	private int thumbnailOrder;
	private Vector2 screenSize;
	private Vector3 tempPos;
	private Rect tempRect;
	
	public virtual void Awake () {
		reconPhotos = FindObjectOfType (typeof(ReconPhotos)) as ReconPhotos;
		
		if (Application.isPlaying) {
			gameObject.GetComponent<GUITexture > ().enabled = false;
			
			// Set Z pos. to 1
			tempPos = transform.localPosition;
			tempPos.z = 1;
			transform.localPosition = tempPos;
		}
	}
	
	public virtual void Update () {
		if (gameObject.GetComponent<GUITexture > ()) {
			if (gameObject.GetComponent<GUITexture > ().enabled && !photoEnabled) {
				photoEnabled = true;
			}
			
			if (!gameObject.GetComponent<GUITexture > ().enabled && photoEnabled) {
				photoEnabled = false;
			}
			
			tempRect = gameObject.GetComponent<GUITexture > ().pixelInset;
			tempRect.x = thumbnailGap;
			// pixelInset y counts up from the bottom, so thumbnails stack downward from the top:
			// screen 1000, top 50, height 90, gap 20, order 2 gives y = 1000 - 50 - 90 - 20 -
			// 2·(90 + 10) = 640.
			tempRect.y = screenSize.y - kScreen.rect.top - gameObject.GetComponent<GUITexture > ().pixelInset.height - thumbnailGap - (thumbnailOrder * (gameObject.GetComponent<GUITexture > ().pixelInset.height + (thumbnailGap * 0.5f)));
			gameObject.GetComponent<GUITexture > ().pixelInset = tempRect;
			
			// Handle Screen Click
			if (gameObject.GetComponent<GUITexture > ().enabled && Input.GetMouseButtonDown (0) && gameObject.GetComponent<GUITexture > ().HitTest (Input.mousePosition) && reconPhotos != null && !k.input.IsMouseOverGUI () && !k.input.IsTouchOverGUI ()) {
				reconPhotos.ThumbnailClick (gameObject.GetComponent<GUITexture > ());
			}
		}
	}
	
	public virtual void UpdatePixelInset () {
		int i = 0;
		
		screenSize = reconPhotos.screenSize;
		thumbnailGap = Mathf.FloorToInt (reconPhotos.thumbnailGapInNormal * Screen.height * kGlobals.skinSize);
		
		if (reconPhotos != null && gameObject.GetComponent<GUITexture > () != null && gameObject.GetComponent<GUITexture > ().texture != null) {
			for (i = 0; i < reconPhotos.photos.Length; i++) {
				// The order is this thumbnail's index in photos; with no match the previous order
				// is kept.
				if (gameObject.GetComponent<GUITexture > () == reconPhotos.photos[i].thumbnail) {
					thumbnailOrder = i;
					break;
				}
			}
			
			tempRect = gameObject.GetComponent<GUITexture > ().pixelInset;
			tempRect.height = reconPhotos.thumbnailHeight;
			// Width keeps the texture's aspect: a 200×100 texture at height 90 becomes 180 wide.
			tempRect.width = gameObject.GetComponent<GUITexture > ().texture.width * (reconPhotos.thumbnailHeight * 1.0f / (gameObject.GetComponent<GUITexture > ().texture.height));
			gameObject.GetComponent<GUITexture > ().pixelInset = tempRect;
		}
	}
}
/// @endcond
