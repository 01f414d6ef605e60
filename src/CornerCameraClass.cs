/*
 * Draws one picture-in-picture camera view as a GUITexture framed by four border GUITextures,
 * placed and faded by values read from a CornerCameraHandler. SetHandler must run first: it stores
 * the handler that every later layout and fade step reads, and calls Init to reset the fade state.
 * CreateRenderGUITexture builds the five textures under one shared parent. Each frame, Update
 * positions and tints them with the current alpha, then advances the fade, then copies alpha into
 * lastAlpha so the next frame can detect alpha changes made from outside.
 */
using System;
using UnityEngine;
[System.Serializable]
public class CornerCameraClass
{
	[HideInInspector]
	public string name;

	public Camera renderCamera;

	public kCameraControl[] hostCameras = new kCameraControl[]{};

	public bool visibleFlyingTo;
	public bool visibleFlyingFrom;

	/// <summary>
	/// IsAbsoluteVisible needs enabled, visible and active all true before the view counts as shown
	/// on its own; Show and FadeIn also do nothing unless enabled is set, while Hide and FadeOut
	/// ignore it.
	/// </summary>
	public bool enabled;
	public bool visible;
	public bool active;

	/// <summary>
	/// With VirtualScreen, placement is measured against kScreen.rect; any other value measures
	/// against the full Screen.
	/// </summary>
	public FixedAlignTo fixedAlignTo = FixedAlignTo.VirtualScreen;

	/// <summary>
	/// The CreateRenderGUITexture methods take their own localZ argument, which hides this field
	/// inside them.
	/// </summary>
	public int localZ = -100;

	public CornerCameraTextureLayerUsage layerUsage = CornerCameraTextureLayerUsage.FirstSeenLayer;
	public int usedLayer = -1;



	[HideInInspector]
	public GUITexture renderGUITexture;
	[HideInInspector]
	public RenderTexture renderTexture;

	/// <summary>
	/// Snapshot of the camera's clear flags taken in Init and not refreshed later, so
	/// GetRenderCameraClearFlags returns the value from the last Init.
	/// </summary>
	CameraClearFlags renderCameraClearFlags;

	/// <summary>
	/// Result of IsAbsoluteVisible from the previous UpdateFade; a change between the two starts
	/// exactly one FadeIn or FadeOut.
	/// </summary>
	bool lastVisible;

	/// <summary>
	/// UpdateRenderGUITexture and UpdateFade dereference this without a check, so SetHandler must
	/// run before Update.
	/// </summary>
	CornerCameraHandler handler;

	//Border
	GUITexture renderGUITextureTop;
	GUITexture renderGUITextureBottom;
	GUITexture renderGUITextureLeft;
	GUITexture renderGUITextureRight;

	/// <summary>
	/// Created by the first texture made, so all five textures share one parent object.
	/// </summary>
	Transform guiTextureParent;

	//Fader
	bool fadeIn;
	/// <summary>
	/// fadeOut, like fadeIn, is a one-frame request set by UpdateFade when absolute visibility
	/// flips, and cleared right after the matching fade starts.
	/// </summary>
	bool fadeOut;
	float alpha;
	float lastAlpha;
	CornerCameraFadeState fadeState = CornerCameraFadeState.None;
	/// <summary>
	/// A fade interpolates from alphaFrom to alphaTo as fadingTime climbs from 0 to 1.
	/// </summary>
	float alphaFrom;
	float alphaTo = 1;
	float fadingTime;

	//Layer
	int renderLayer;

	//MyScreen
	[HideInInspector]
	public kCameraControl attachedTo;
	/// <summary>
	/// Recomputed on every layout pass: the device screen size, or handler.fixScreenSize when
	/// fixSize is set.
	/// </summary>
	public Vector2 usedScreenSize;
	Color tempColor;
	Rect tempRect;

	public CornerCameraClass(){

	}

	/// <summary>
	/// Because Init zeroes alpha and clears visible and fadeState, calling this again mid-fade
	/// drops the view back to hidden.
	/// </summary>
	public virtual void SetHandler(CornerCameraHandler _handler){
		handler = _handler;
		Init();
	}

	/// <summary>
	/// Stores the layer so the parameterless overload, which also runs after textures are created,
	/// can reapply it.
	/// </summary>
	public virtual void SetLayer (int _renderLayer){
		renderLayer = _renderLayer;
		SetLayer();
	}

	public virtual void SetLayer (){

		// Each texture is checked because none of them exists until CreateRenderGUITexture runs.
		if (renderGUITexture){renderGUITexture.gameObject.layer = renderLayer;}

		if (renderGUITextureTop){renderGUITextureTop.gameObject.layer = renderLayer;}
		if (renderGUITextureBottom){renderGUITextureBottom.gameObject.layer = renderLayer;}
		if (renderGUITextureLeft){renderGUITextureLeft.gameObject.layer = renderLayer;}
		if (renderGUITextureRight){renderGUITextureRight.gameObject.layer = renderLayer;}

	}


	public virtual void Init(){
		alpha = 0;
		fadeState = CornerCameraFadeState.None;
		alphaFrom = 0;
		alphaTo = 1;
		visible = false;
		lastVisible = false;

		if (renderCamera){
			renderCameraClearFlags = renderCamera.clearFlags;
		}

	}

	public virtual CameraClearFlags GetRenderCameraClearFlags(){
		return renderCameraClearFlags;
	}

	/// <summary>
	/// Layout runs before the fade step, so textures are drawn with the alpha from the previous
	/// frame; lastAlpha is taken after the fade so the next IsAbsoluteVisible compares against this
	/// frame's alpha.
	/// </summary>
	public virtual void Update(){


		UpdateRenderGUITexture();

		UpdateFade();

		lastAlpha = alpha;

	}

	public virtual bool GetVisible(){
		return visible;
	}

	/// <summary>
	/// Only sets the flag; the fade reacts in the next UpdateFade, and only if the combined
	/// visibility changes.
	/// </summary>
	public virtual void SetVisible(bool _visible){
		visible = _visible;
	}

	public virtual bool GetEnabled(){
		return enabled;
	}

	public virtual void SetEnabled(bool _enabled){
		enabled = _enabled;
	}

	public virtual bool GetActive(){
		return active;
	}

	public virtual void SetActive(bool _active){
		active = _active;
	}



	public virtual void UpdateRenderGUITexture(){



		if (renderGUITexture){
			// Kept true, so the Top and Bottom branches always apply the kScreen correction when
			// aligned to VirtualScreen.
			bool fixScreenPixelPosition = true;

			usedScreenSize = new Vector2(Screen.width, Screen.height);
			if (handler.fixSize){
				usedScreenSize = handler.fixScreenSize;
			}

			//usedScreenSize must be the size of the device. Only if fixSize is true it will be the fixScreenSize.
			//For alignment, screen resolution is used.
				handler.pixelSizeVector = new Vector2(usedScreenSize.y * handler.defaultScreenRatio * handler.sizeVector.x, usedScreenSize.y * handler.sizeVector.y);	

			// Width comes from screen height times defaultScreenRatio, so the view keeps its
			// aspect across resolutions; e.g. height 1080, ratio 1.5, sizeVector (0.2, 0.25) gives
			// 1080*1.5*0.2 = 324 by 1080*0.25 = 270 pixels. Negative size factors are clamped to 0
			// here.
			handler.pixelSizeVector.x = Mathf.Max(0, handler.pixelSizeVector.x);
			handler.pixelSizeVector.y = Mathf.Max(0, handler.pixelSizeVector.y);

			tempRect = renderGUITexture.pixelInset;
			tempRect.width = handler.pixelSizeVector.x;
			tempRect.height = handler.pixelSizeVector.y;
			renderGUITexture.pixelInset = tempRect;

			//Adjust Horizontal
			if (handler.horizontalAlign == HorizontalAlign.Left || handler.horizontalAlign == HorizontalAlign.None){
				tempRect = renderGUITexture.pixelInset;
				// Left and None both anchor the left edge; e.g. offset 10, border 2 and
				// kScreen.rect.left 0 give x = 12.
				tempRect.x = handler.offsetVector.x + handler.borderSize + (fixedAlignTo == FixedAlignTo.VirtualScreen?kScreen.rect.left:0);
				renderGUITexture.pixelInset = tempRect;
			} else if (handler.horizontalAlign == HorizontalAlign.Right){
				tempRect = renderGUITexture.pixelInset;
				// The width is subtracted so the view ends offset plus border before the right
				// bound; e.g. right 1920, offset 10, border 2, width 324 gives x = 1584.
				tempRect.x = (fixedAlignTo == FixedAlignTo.VirtualScreen?kScreen.rect.right:Screen.width) - handler.offsetVector.x - handler.borderSize - renderGUITexture.pixelInset.width;
				renderGUITexture.pixelInset = tempRect;
			} else if (handler.horizontalAlign == HorizontalAlign.Center){
				tempRect = renderGUITexture.pixelInset;
				tempRect.x = (fixedAlignTo == FixedAlignTo.VirtualScreen?(kScreen.rect.left + kScreen.rect.width*0.5f):Screen.width*0.5f) - renderGUITexture.pixelInset.width*0.5f;
				renderGUITexture.pixelInset = tempRect;
			}


			//Adjust Vertical
			if (handler.verticalAlign == VerticalAlign.Top || handler.verticalAlign == VerticalAlign.None){
				tempRect = renderGUITexture.pixelInset;
				// y grows upward from the bottom here, so Top is Screen.height minus offset,
				// border and height; e.g. 1080 - 10 - 2 - 270 = 798.
				tempRect.y = Screen.height - handler.offsetVector.y - handler.borderSize - renderGUITexture.pixelInset.height;
				renderGUITexture.pixelInset = tempRect;
				if (fixScreenPixelPosition){
					tempRect = renderGUITexture.pixelInset;
					tempRect.y = tempRect.y - (fixedAlignTo == FixedAlignTo.VirtualScreen?kScreen.rect.top:0);
					renderGUITexture.pixelInset = tempRect;
				}
			} else if (handler.verticalAlign == VerticalAlign.Bottom){
				tempRect = renderGUITexture.pixelInset;
				tempRect.y = handler.offsetVector.y + handler.borderSize;
				renderGUITexture.pixelInset = tempRect;
				if (fixScreenPixelPosition){
					tempRect = renderGUITexture.pixelInset;
					tempRect.y = tempRect.y + (fixedAlignTo == FixedAlignTo.VirtualScreen?(Screen.height - kScreen.rect.bottom):0);
					renderGUITexture.pixelInset = tempRect;
				}
			} else if (handler.verticalAlign == VerticalAlign.Center){
				tempRect = renderGUITexture.pixelInset;
				// Vertical Center ignores offset, border and fixedAlignTo and centres on the full
				// screen height.
				tempRect.y = Screen.height*0.5f - renderGUITexture.pixelInset.height*0.5f;
				renderGUITexture.pixelInset = tempRect;
			}

			tempColor = renderGUITexture.color;
			// Alpha is scaled by handler.MAX_ALPHA, so a finished fade-in reaches that value
			// rather than 1.
			tempColor.a = alpha*handler.MAX_ALPHA;
			renderGUITexture.color = tempColor;
		}


		//Update border textures position, if some GUITexture has been set.
		if (renderGUITextureTop){
			// Borders are placed from the main texture's final inset, so this must follow the
			// layout above, and the main texture must exist whenever a border does. Each strip is
			// borderSize thick and extended by borderSize at one end, so the four meet in a
			// pinwheel with each corner covered once: Top takes top-right, Bottom bottom-left,
			// Left top-left, Right bottom-right.
			tempRect = renderGUITextureTop.pixelInset;
			tempRect.width = renderGUITexture.pixelInset.width + handler.borderSize;
			tempRect.height = handler.borderSize;
			tempRect.x = renderGUITexture.pixelInset.x;
			tempRect.y = renderGUITexture.pixelInset.y + renderGUITexture.pixelInset.height;
			renderGUITextureTop.pixelInset = tempRect;
			renderGUITextureTop.color = handler.borderColor;
			// Border alpha is borderColor.a times the fade alpha, without MAX_ALPHA, so borders
			// fade along with the view.
			tempColor = renderGUITextureTop.color;
			tempColor.a = handler.borderColor.a*alpha;
			renderGUITextureTop.color = tempColor;
			// The layer is copied from the main texture every frame, so borders follow any
			// SetLayer change.
			renderGUITextureTop.gameObject.layer = renderGUITexture.gameObject.layer;
		}

		if (renderGUITextureBottom){
			tempRect = renderGUITextureBottom.pixelInset;
			tempRect.width = renderGUITexture.pixelInset.width + handler.borderSize;
			tempRect.height = handler.borderSize;
			tempRect.x = renderGUITexture.pixelInset.x - handler.borderSize;
			tempRect.y = renderGUITexture.pixelInset.y - handler.borderSize;
			renderGUITextureBottom.pixelInset = tempRect;
			renderGUITextureBottom.color = handler.borderColor;
			tempColor = renderGUITextureBottom.color;
			tempColor.a = handler.borderColor.a*alpha;
			renderGUITextureBottom.color = tempColor;
			renderGUITextureBottom.gameObject.layer = renderGUITexture.gameObject.layer;
		}

		if (renderGUITextureLeft){
			tempRect = renderGUITextureLeft.pixelInset;
			tempRect.width = handler.borderSize;
			tempRect.height = renderGUITexture.pixelInset.height + handler.borderSize;
			tempRect.x = renderGUITexture.pixelInset.x - handler.borderSize;
			tempRect.y = renderGUITexture.pixelInset.y;
			renderGUITextureLeft.pixelInset = tempRect;
			renderGUITextureLeft.color = handler.borderColor;
			tempColor = renderGUITextureLeft.color;
			tempColor.a = handler.borderColor.a*alpha;
			renderGUITextureLeft.color = tempColor;
			renderGUITextureLeft.gameObject.layer = renderGUITexture.gameObject.layer;

		}

		if (renderGUITextureRight){
			tempRect = renderGUITextureRight.pixelInset;
			tempRect.width = handler.borderSize;
			tempRect.height = renderGUITexture.pixelInset.height + handler.borderSize;
			tempRect.x = renderGUITexture.pixelInset.x + renderGUITexture.pixelInset.width;
			tempRect.y = renderGUITexture.pixelInset.y - handler.borderSize;
			renderGUITextureRight.pixelInset = tempRect;
			renderGUITextureRight.color = handler.borderColor;
			tempColor = renderGUITextureRight.color;
			tempColor.a = handler.borderColor.a*alpha;
			renderGUITextureRight.color = tempColor;
			renderGUITextureRight.gameObject.layer = renderGUITexture.gameObject.layer;
		}
	}

	//Borders and Alpha
	public virtual  void CreateRenderGUITexture(GameObject temporaryParent, float localZ){
		// Only missing textures are created, so repeated calls add no duplicates; without a render
		// camera nothing is made. SetLayer then pushes the stored layer onto all five.
		if (renderCamera){
			if (!renderGUITexture){
				renderGUITexture = CreateRenderGUITexture(renderCamera.name, "renderGUITexture", temporaryParent, localZ);
			}

			if (!renderGUITextureTop){
				renderGUITextureTop = CreateRenderGUITexture(renderCamera.name, "renderGUITextureTop", temporaryParent, localZ);
			}

			if (!renderGUITextureBottom){
				renderGUITextureBottom = CreateRenderGUITexture(renderCamera.name, "renderGUITextureBottom", temporaryParent, localZ);
			}

			if (!renderGUITextureLeft){
				renderGUITextureLeft = CreateRenderGUITexture(renderCamera.name, "renderGUITextureLeft", temporaryParent, localZ);
			}

			if (!renderGUITextureRight){
				renderGUITextureRight = CreateRenderGUITexture(renderCamera.name, "renderGUITextureRight", temporaryParent, localZ);
			}

			SetLayer();
		}
	}

	public virtual GUITexture CreateRenderGUITexture(string renderCameraName, string guiTextureName, GameObject temporaryParent, float localZ){

		if (!guiTextureParent){
			guiTextureParent = CreateRenderTextureParent(renderCameraName, temporaryParent);
		}

		// Zero x and y scale leaves the size to pixelInset alone; the texture starts disabled
		// until SetGUITextureVisible turns it on.
		GUITexture guiTexture = new GameObject(guiTextureName, typeof(GUITexture)).GetComponent<GUITexture>();
		guiTexture.transform.parent = guiTextureParent;
		guiTexture.transform.localPosition = new Vector3(0, 0, localZ);
		guiTexture.transform.rotation = Quaternion.identity;
		guiTexture.transform.localScale = new Vector3(0, 0, 1);
		guiTexture.enabled = false;

		//Fader texture
		guiTexture.texture = (Texture2D) Resources.Load("Textures/Camera Fader/Camera Fader Texture", typeof(Texture2D));

		// All five textures use the same texture loaded from Resources; borders get their look
		// only from the colour set in UpdateRenderGUITexture.
		return guiTexture;
	}

	/// <summary>
	/// The parent sits at the world origin and is nested under temporaryParent when one is given.
	/// </summary>
	public virtual Transform CreateRenderTextureParent(string renderCameraName, GameObject temporaryParent){
		GameObject newParent = new GameObject("CornerCameraHandler_"+renderCameraName);
		newParent.transform.position = Vector3.zero;
		if (temporaryParent){
			newParent.transform.parent = temporaryParent.transform;
		}
		return newParent.transform;
	}

	//Fader
	public virtual float GetAlpha(){
		return alpha;
	}

	/// <summary>
	/// fadeState is left alone, so a running fade overwrites this value on the next UpdateFade.
	/// </summary>
	public virtual void  SetAlpha ( float _alpha  ){
		SetGUITextureVisible(true);
		alpha = _alpha;
	}

	/// <summary>
	/// Jumps to full alpha and cancels any running fade.
	/// </summary>
	public virtual void Show(){
		if (enabled){
			fadeState = CornerCameraFadeState.None;
			SetGUITextureVisible(true);
			alpha = 1;
		}
	}

	public virtual void Hide(){
		fadeState = CornerCameraFadeState.None;
		SetGUITextureVisible(false);
		alpha = 0;
	}

	/// <summary>
	/// Starts from the current alpha, so a fade-in that interrupts a fade-out continues from where
	/// it was.
	/// </summary>
	public virtual void  FadeIn (){
		if (enabled){
			fadeState = CornerCameraFadeState.FadingIn;
			alphaFrom = alpha;
			alphaTo = 1;
			fadingTime = 0;
			SetGUITextureVisible(true);
		}
	}

	public virtual void  FadeOut (){
		fadeState = CornerCameraFadeState.FadingOut;
		alphaFrom = alpha;
		alphaTo = 0;
		fadingTime = 0;
		SetGUITextureVisible(true);
	}

	public virtual void  UpdateFade (){

		bool absoluteVisible = IsAbsoluteVisible();

		// Only a change in absolute visibility starts a fade, so a steady state starts no new fade
		// each frame.
		if (lastVisible != absoluteVisible){
			if (absoluteVisible){
				fadeIn = true;
			} else {
				fadeOut = true;
			}
			lastVisible = absoluteVisible;
		}

		if (fadeIn){
			FadeIn ();
			fadeIn = false;
		}

		if (fadeOut){
			FadeOut ();
			fadeOut = false;
		}


		if (fadeState == CornerCameraFadeState.FadingIn || fadeState == CornerCameraFadeState.FadingOut){

			// fadingTime advances by fadingSpeed per second; e.g. speed 2 gives a half-second
			// fade. Mathf.Lerp clamps t to 1, so the last step lands on alphaTo before EndFading.
			fadingTime += Time.deltaTime*handler.fadingSpeed;
			alpha = Mathf.Lerp (alphaFrom, alphaTo, fadingTime);
			if (fadingTime >= 1){
				EndFading ();
			}
		}

	}

	/// <summary>
	/// Update copies alpha to lastAlpha after each fade step, so the second clause holds only when
	/// alpha was changed between frames by SetAlpha or Show and is above 0; that frame then counts
	/// as visible.
	/// </summary>
	public virtual bool IsAbsoluteVisible(){
		return ((active && visible && enabled) || (alpha > 0 && ! (lastAlpha == alpha)));
	}

	/// <summary>
	/// visible follows the fade direction, so after a fade-out the flag is false and
	/// SetVisible(true) is needed before the view can show again.
	/// </summary>
	public virtual void  EndFading (){
		//Clear flag to visible
		if (fadeState == CornerCameraFadeState.FadingIn){
			visible = true;
		} else {
			visible = false;
		}
		fadeState = CornerCameraFadeState.None;
		alpha = alphaTo;
		SetGUITextureVisible(visible);

	}

	public virtual void SetGUITextureVisible(bool visible){
		if (renderGUITexture){
			SetGUITextureVisible(renderGUITexture, visible);
		}
		if (renderGUITextureTop){
			SetGUITextureVisible(renderGUITextureTop, visible);
		}
		if (renderGUITextureBottom){
			SetGUITextureVisible(renderGUITextureBottom, visible);
		}
		if (renderGUITextureLeft){
			SetGUITextureVisible(renderGUITextureLeft, visible);
		}
		if (renderGUITextureRight){
			SetGUITextureVisible(renderGUITextureRight, visible);
		}
	}

	/// <summary>
	/// A texture is enabled only when asked to be visible and k.service.UsingOnGUI() returns true.
	/// </summary>
	public virtual void SetGUITextureVisible(GUITexture renderGUITexture, bool visible){
		renderGUITexture.enabled = visible && k.service.UsingOnGUI();
	}


	public virtual void SetGUITextureActive(bool _active){
		if (renderGUITexture){
			SetGUITextureActive(renderGUITexture, _active);
		}
		if (renderGUITextureTop){
			SetGUITextureActive(renderGUITextureTop, _active);
		}
		if (renderGUITextureBottom){
			SetGUITextureActive(renderGUITextureBottom, _active);
		}
		if (renderGUITextureLeft){
			SetGUITextureActive(renderGUITextureLeft, _active);
		}
		if (renderGUITextureRight){
			SetGUITextureActive(renderGUITextureRight, _active);
		}
	}
	
	public virtual void SetGUITextureActive(GUITexture renderGUITexture, bool _active){
		_active = _active;
		// SetActive is called only when the state differs from activeSelf.
		if (renderGUITexture.gameObject.activeSelf != _active){
			renderGUITexture.gameObject.SetActive(_active);
		}
	}

}
