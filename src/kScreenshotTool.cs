/*
 * Runs the exercise screenshot cycle and plain screen captures. GetScreenshot with a callback
 * object restyles the current camera's texts and lines through SetScreenshotColors and arms a
 * two-frame countdown. When Update runs it out, it raises OnScreenshotModeEnabled; the handler of
 * that name starts Shot, which can switch to fullscreen and then captures through DoScreenshot.
 * DoScreenshot posts the Base64 PNG to the callback and arms a second countdown. When that
 * expires, DisableFullscreenMode undoes the fullscreen switch and calls SetOriginalColors. The
 * fields type, switchToFullScreen and hasScreenshotColors carry state between these steps.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/System/ScreenshotTool")]
public class kScreenshotTool : kAsset
{
	public int supersize = 1;
	private string stateData = "";
	private string questionMarkChar = "?";
	private float screenshotFontMultiplier = 2.5f;
	private float screenshotLineMultiplier = 3.0f;
	/// <summary>
	/// Frames left before OnScreenshotModeEnabled fires; -1 means idle. SetScreenshotColors sets it
	/// to 2.
	/// </summary>
	private int onScreenshotModeEnabledCountdown = -1;
	/// <summary>
	/// Frames left before DisableFullscreenMode runs; -1 means idle. Each DoScreenshot run sets it
	/// to 2.
	/// </summary>
	private int disableFullscreenModeCountdown = -1;
	private ExerciseExportType type;
	/// <summary>
	/// True only while Shot has put the app into fullscreen itself, so DisableFullscreenMode knows
	/// whether to leave it again.
	/// </summary>
	private bool switchToFullScreen;
	private bool screenshotInProgress;
	private GameObject screenshotObject;
	/// <summary>
	/// Holds the latest capture. Each DoScreenshot run replaces it, and the GetScreenshot overloads
	/// and the send methods read it.
	/// </summary>
	private Texture2D screenshotTexture;
	/// <summary>
	/// Receives the OnScreenshotCreated message with the Base64 PNG after an exercise capture.
	/// </summary>
	private GameObject callbackObject;
	/// <summary>
	/// Guard that lets SetScreenshotColors restyle only once until SetOriginalColors clears it, so
	/// styles are not stored or scaled twice.
	/// </summary>
	private bool hasScreenshotColors;

	/// <summary>
	/// Takes the panel that SetScreenshotMode shows and hides from the first TakeScreenshotButton
	/// in the scene. If there is none, the panel stays null and SetScreenshotMode only changes the
	/// time scale and the draw tool.
	/// </summary>
	public virtual void Awake()
	{
		TakeScreenshotButton screenshotButton = FindObjectOfType<TakeScreenshotButton>();
		if (screenshotButton != null)
		{
			screenshotObject = screenshotButton.screenshotPanel;
		}
	}

	/// <summary>
	/// Both countdowns fire on the third Update after being set to 2: 2 becomes 1, 1 becomes 0, and
	/// at 0 the action runs and the value drops to -1, which stops it.
	/// </summary>
	public virtual void Update()
	{
		if (onScreenshotModeEnabledCountdown >= 0)
		{
			if (onScreenshotModeEnabledCountdown == 0)
			{
				// Passes the export type chosen in GetScreenshot as the first argument of the
				// event, with a null second slot.
				object[] parameters = new object[]
				{
					type,
					null
				};
				k.events.DoCustomEvent("OnScreenshotModeEnabled", parameters);
			}
			onScreenshotModeEnabledCountdown--;
		}
		if (disableFullscreenModeCountdown >= 0)
		{
			if (disableFullscreenModeCountdown == 0)
			{
				DisableFullscreenMode();
			}
			disableFullscreenModeCountdown--;
		}
	}

	private void Shot()
	{
		StartCoroutine(Shot(false));
	}

	/// <summary>
	/// Enters fullscreen only when the app is not already in it, time is running and the service
	/// uses OnGUI. It then waits one second and one more frame end, so the new layout is drawn
	/// before the capture.
	/// </summary>
	private IEnumerator Shot(bool _exercise)
	{
		switchToFullScreen = ((!kGlobals.fullScreen) && (Time.timeScale > 0f) && k.service.UsingOnGUI());
		if (switchToFullScreen)
		{
			yield return new WaitForEndOfFrame();
			k.control.SetFullScreen(true);
			k.menuButtonBar.HideImmediate();
			// Time.timeScale is above zero here by the check that set switchToFullScreen, so this
			// scaled wait does run out.
			yield return new WaitForSeconds(1f);
			yield return new WaitForEndOfFrame();
		}
		if (_exercise)
		{
			yield return StartCoroutine(DoScreenshotExercise());
			yield break;
		}
		yield return StartCoroutine(DoScreenshot());
		yield break;
	}

	/// <summary>
	/// Entry point of the exercise cycle. It only stores its arguments and restyles texts; the
	/// capture happens later, driven by the countdown in Update.
	/// </summary>
	public virtual void GetScreenshot(GameObject _gameObject, ExerciseExportType _type)
	{
		type = _type;
		callbackObject = _gameObject;
		SetScreenshotColors(type);
	}

	/// <summary>
	/// Returns screenshotTexture as it is right now. The capture started here yields to the end of
	/// the frame first, so it only replaces the field after this call has returned.
	/// </summary>
	public virtual Texture2D GetScreenshot()
	{
		StartCoroutine(DoScreenshot());
		return screenshotTexture;
	}

	public virtual Texture2D GetScreenshot(Rect _rect)
	{
		StartCoroutine(DoScreenshot(_rect));
		return screenshotTexture;
	}

	public virtual bool IsScreenshotInProgress()
	{
		return screenshotInProgress;
	}

	/// <summary>
	/// Hides the open windows and lets a frame end so they are not drawn. It forces a time scale of
	/// 1, captures the whole screen, then passes the texture to SendPNG. screenshotInProgress stays
	/// true for that whole span.
	/// </summary>
	public virtual IEnumerator CreateAndSendScreenshot()
	{
		screenshotInProgress = true;
		k.windowManager.HideActiveWindowsForDrawing();
		yield return new WaitForEndOfFrame();
		Time.timeScale = 1f;
		yield return StartCoroutine(DoScreenshot());
		SendPNG(screenshotTexture);
		screenshotInProgress = false;
		yield break;
	}

	public virtual IEnumerator CreateAndSendScreenshot(Rect _rect)
	{
		screenshotInProgress = true;
		k.windowManager.HideActiveWindowsForDrawing();
		yield return new WaitForEndOfFrame();
		Time.timeScale = 1f;
		// Captures only _rect. The frame rect is the full screen, and it matters only for an
		// exercise render texture, which this call does not use.
		yield return StartCoroutine(DoScreenshot(new Rect(0f, 0f, (float)Screen.width, (float)Screen.height), _rect, false));
		SendPNG(screenshotTexture);
		screenshotInProgress = false;
		yield break;
	}

	public virtual IEnumerator DoScreenshotExercise()
	{
		// Exercise captures always render a fixed 980 by 610 frame and read it in full, whatever
		// the screen size.
		yield return StartCoroutine(DoScreenshot(new Rect(0f, 0f, 980f, 610f), new Rect(0f, 0f, 980f, 610f), true));
		yield break;
	}

	public virtual IEnumerator DoScreenshot()
	{
		yield return StartCoroutine(DoScreenshot(new Rect(0f, 0f, (float)Screen.width, (float)Screen.height), new Rect(0f, 0f, (float)Screen.width, (float)Screen.height), false));
		yield break;
	}

	public virtual IEnumerator DoScreenshot(Rect _frameRect)
	{
		yield return StartCoroutine(DoScreenshot(_frameRect, _frameRect, false));
		yield break;
	}

	/// <summary>
	/// Non-exercise captures read the screen after the frame has been drawn. Exercise captures
	/// render the current camera into an off-screen texture of the frame size and read from that.
	/// Either way the result is Base64-encoded, the fullscreen countdown is armed, and the exercise
	/// callback is notified.
	/// </summary>
	public virtual IEnumerator DoScreenshot(Rect _frameRect, Rect _cropRect, bool _isExercise)
	{
		// ReadPixels from the screen is only valid once rendering for the frame has finished.
		yield return new WaitForEndOfFrame();
		kCameraControl currentCamera = k.cameraManager.GetCurrentCamera();
		Camera cameraComponent = currentCamera.gameObject.GetComponent<Camera>();
		FogStruct fogStruct = new FogStruct();
		if (_isExercise)
		{
			// Off-screen target with a 24-bit depth buffer and 8x multisampling, sized by flooring
			// the frame rect.
			RenderTexture renderTexture = new RenderTexture(Mathf.FloorToInt(_frameRect.width), Mathf.FloorToInt(_frameRect.height), 24, RenderTextureFormat.ARGB32);
			renderTexture.antiAliasing = 8;
			// Saves the global fog so the camera's own fog can be applied for this render and then
			// put back.
			fogStruct.fog = RenderSettings.fog;
			fogStruct.fogColor = RenderSettings.fogColor;
			fogStruct.fogMode = RenderSettings.fogMode;
			fogStruct.fogDensity = RenderSettings.fogDensity;
			fogStruct.linearFogStart = RenderSettings.fogStartDistance;
			fogStruct.linearFogEnd = RenderSettings.fogEndDistance;
			if (currentCamera.fogSettings.overrideRenderSettings)
			{
				RenderSettings.fog = currentCamera.fogSettings.fog;
				RenderSettings.fogColor = currentCamera.fogSettings.fogColor;
				RenderSettings.fogMode = currentCamera.fogSettings.fogMode;
				RenderSettings.fogDensity = currentCamera.fogSettings.fogDensity;
				RenderSettings.fogStartDistance = currentCamera.fogSettings.linearFogStart;
				RenderSettings.fogEndDistance = currentCamera.fogSettings.linearFogEnd;
			}
			// The camera is disabled and rendered once by hand into the texture, so its normal
			// render does not also run. It is re-enabled and retargeted to the screen after the
			// read.
			cameraComponent.enabled = false;
			cameraComponent.targetTexture = renderTexture;
			RenderTexture.active = renderTexture;
			cameraComponent.Render();
		}
		// Sized by flooring the crop rect; a 980.6-wide rect gives 980 pixels.
		screenshotTexture = new Texture2D(Mathf.FloorToInt(_cropRect.width), Mathf.FloorToInt(_cropRect.height), TextureFormat.RGB24, true);
		screenshotTexture.ReadPixels(_cropRect, 0, 0, true);
		screenshotTexture.Apply();
		if (_isExercise)
		{
			cameraComponent.enabled = true;
			cameraComponent.targetTexture = null;
			RenderTexture.active = null;
			cameraComponent.ResetAspect();
		}
		Destroy(screenshotTexture);
		if (_isExercise && currentCamera.fogSettings.overrideRenderSettings)
		{
			RenderSettings.fog = fogStruct.fog;
			RenderSettings.fogColor = fogStruct.fogColor;
			RenderSettings.fogMode = fogStruct.fogMode;
			RenderSettings.fogDensity = fogStruct.fogDensity;
			RenderSettings.fogStartDistance = fogStruct.linearFogStart;
			RenderSettings.fogEndDistance = fogStruct.linearFogEnd;
		}
		string imageDataString = "";
		if (screenshotTexture != null)
		{
			imageDataString = Convert.ToBase64String(screenshotTexture.EncodeToPNG());
		}
		// Starts the two-frame countdown after which Update calls DisableFullscreenMode. Every
		// capture arms it, exercise or not.
		disableFullscreenModeCountdown = 2;
		k.events.DoExerciseShotTaken();
		// SendMessage is sent with the default options, which require a receiver, so the callback
		// object must have an OnScreenshotCreated method taking the object array.
		if (_isExercise && callbackObject != null)
		{
			callbackObject.SendMessage("OnScreenshotCreated", new object[]
			{
				imageDataString,
				null
			});
		}
		yield break;
	}

	/// <summary>
	/// Closing step of a capture. It leaves fullscreen and shows the menu bar only if Shot entered
	/// fullscreen, restores the text styles for the stored type, then resets the type to None.
	/// </summary>
	public virtual void DisableFullscreenMode()
	{
		if (switchToFullScreen)
		{
			k.control.SetFullScreen(false);
			k.menuButtonBar.Show();
		}
		switchToFullScreen = false;
		SetOriginalColors(type);
		type = ExerciseExportType.None;
		k.events.DoScreenshotTaken();
	}

	/// <summary>
	/// When the telrilia flag is set, the PNG is sent as Base64 together with the label of the
	/// current control button; otherwise it goes to CopyImageToClipboard.
	/// </summary>
	public virtual void SendPNG(Texture2D sshot)
	{
		if (kGlobals.telrilia)
		{
			byte[] pngBytes = sshot.EncodeToPNG();
			k.telriLiaJsonInspector.AddImageDropFunction(Convert.ToBase64String(pngBytes), k.controlButtons.GetCurrentButton().label.GetText());
			k.service.SendMsgToTelriLia();
		}
		else
		{
			CopyImageToClipboard(sshot);
		}
	}

	void CopyImageToClipboard(Texture2D _texture)
	{
	}

	/// <summary>
	/// True only between Shot deciding to switch to fullscreen and that switch being undone.
	/// </summary>
	public virtual bool IsTakingScreenshot()
	{
		return switchToFullScreen;
	}

	/// <summary>
	/// Pauses the game while screenshot mode is on and resumes it when off. The camera is frozen on
	/// enable. On disable it is unfrozen only if draw mode is off, so drawing keeps a still camera.
	/// </summary>
	public virtual void SetScreenshotMode(bool _enabled)
	{
		if (screenshotObject != null)
		{
			screenshotObject.SetActive(_enabled);
			kGlobals.screenshot = _enabled;
			if (_enabled || (!_enabled && !k.drawTool.GetDrawMode()))
			{
				k.cameraManager.GetCurrentCamera().freezed = _enabled;
			}
		}
		Time.timeScale = (float)(_enabled ? 0 : 1);
		// Leaving screenshot mode during draw mode makes the drawing visible again if it was
		// hidden.
		if (!_enabled && k.drawTool.GetDrawMode() && !k.drawTool.GetVisible())
		{
			k.drawTool.SetVisible(true);
		}
	}

	/// <summary>
	/// Sorts the current camera's text assets into 2D and 3D lists and restyles them for the export
	/// type. Assets of neither kind are ignored. It then arms the countdown that starts the
	/// capture. Types with no case here, such as None or Pair, change nothing but still arm the
	/// countdown.
	/// </summary>
	public virtual void SetScreenshotColors(ExerciseExportType type)
	{
		int i = 0;
		Vector3 position = default(Vector3);
		if (!hasScreenshotColors)
		{
			kAsset[] textsByCurrentCamera = k.windowExerciseExport.GetTextsByCurrentCamera();
			kText2D[] texts2D = new kText2D[0];
			kText3D[] texts3D = new kText3D[0];
			for (i = 0; i < textsByCurrentCamera.Length; i++)
			{
				if ((textsByCurrentCamera[i] as kText2D) != null)
				{
					texts2D = texts2D.Concat(new kText2D[]
					{
						(textsByCurrentCamera[i] as kText2D)
					}).ToArray<kText2D>();
				}
				if ((textsByCurrentCamera[i] as kText3D) != null)
				{
					texts3D = texts3D.Concat(new kText3D[]
					{
						(textsByCurrentCamera[i] as kText3D)
					}).ToArray<kText3D>();
				}
			}
			hasScreenshotColors = true;
			switch (type)
			{
			// Complete hides only the lines whose base sits on the text's own object. Each hidden
			// line first stores its visibility so SetOriginalColors can restore it.
			case ExerciseExportType.Complete:
			{
				foreach (kText2D text2D in texts2D)
				{
					foreach (kLine line in text2D.lines)
					{
						if ((bool)(UnityEngine.Object)line && line.lineBase.gameObject == text2D.gameObject)
						{
							line.StoreVisible();
							line.SetVisible(false);
						}
					}
				}
				foreach (kText3D text3D in texts3D)
				{
					foreach (kLine line in text3D.lines)
					{
						if ((bool)(UnityEngine.Object)line && line.lineBase.gameObject == text3D.gameObject)
						{
							line.StoreVisible();
							line.SetVisible(false);
						}
					}
				}
				break;
			}
			// Place hides every text. A text counts as visible when it is not fixed, its alpha is
			// above the fade threshold and its viewport position is inside 0..1 on both axes. For
			// such texts only the lines based on the text itself are hidden; for all other texts
			// every attached line is hidden.
			case ExerciseExportType.Place:
			{
				foreach (kText2D text2D in texts2D)
				{
					text2D.StoreVisible();
					text2D.visible = false;
					position = text2D.GetGUITextComponent().transform.position;
					if (!text2D.isFixed && text2D.GetGUITextComponent().material.color.a > kConstants.TEXT2D_SCREENSHOT_FADE_MINIMUM_ALPHA_THRESHOLD && position.x >= 0f && position.x <= 1f && position.y >= 0f && position.y <= 1f)
					{
						foreach (kLine line in text2D.lines)
						{
							if ((bool)(UnityEngine.Object)line && line.lineBase.gameObject == text2D.gameObject)
							{
								line.StoreVisible();
								line.SetVisible(false);
							}
						}
					}
					else
					{
						foreach (kLine line in text2D.lines)
						{
							if ((bool)(UnityEngine.Object)line)
							{
								line.StoreVisible();
								line.SetVisible(false);
							}
						}
					}
				}
				foreach (kText3D text3D in texts3D)
				{
					text3D.StoreVisible();
					text3D.visible = false;
					// For 3D texts, visible means alpha above 0.25 and IsVisibleForCamera.
					if (text3D.GetTextMesh().color.a > 0.25f && text3D.IsVisibleForCamera())
					{
						foreach (kLine line in text3D.lines)
						{
							if ((bool)(UnityEngine.Object)line && line.lineBase.gameObject == text3D.gameObject)
							{
								line.StoreVisible();
								line.SetVisible(false);
							}
						}
					}
					else
					{
						foreach (kLine line in text3D.lines)
						{
							if ((bool)(UnityEngine.Object)line)
							{
								line.StoreVisible();
								line.SetVisible(false);
							}
						}
					}
				}
				break;
			}
			// Choice replaces the correct answer with a question mark badge in fixed blue tones
			// and scales it up. Every other text is hidden by the same rules as Place.
			case ExerciseExportType.Choice:
			{
				kAsset selectedTextRight = k.windowExerciseExport.GetSelectedTextRight();
				k.windowExerciseExport.GetSelectedTextWrong();
				foreach (kText2D text2D in texts2D)
				{
					if (text2D == selectedTextRight as kText2D)
					{
						if (string.IsNullOrEmpty(questionMarkChar))
						{
							questionMarkChar = "?";
						}
						// The 2D badge pads the mark with &nbsp; markup. An empty localized mark
						// falls back to "?".
						text2D.SetText("&nbsp;" + questionMarkChar + "&nbsp;", false);
						text2D.SetUpdatePosition(false, 1);
						text2D.SetBackgroundTexture(k.textManager.text2DResources.backgroundColored);
						text2D.SetBackgroundAlphaModifier(false);
						text2D.textColor = new Color(0.361f, 0.451f, 0.608f, 1f);
						text2D.backgroundColor = new Color(0.949f, 0.973f, 1f, 1f);
						text2D.background = true;
						text2D.SetHint("");
						// The 2D font becomes original size × skin size × 2.5, floored; an
						// original of 12 at skin size 1 gives 30. SetOriginalColors sets it back
						// to original × skin size.
						text2D.SetFontSize(Mathf.FloorToInt((float)text2D.GetOriginalFontSize() * kGlobals.skinSize * screenshotFontMultiplier));
						text2D.SetNonTextComponentsVisible(false);
						text2D.SetSelectedState(TextSelectedState.None);
						for (i = 0; i < text2D.lines.Length; i++)
						{
							if (text2D.lines[i] != null)
							{
								// Line widths and symbol scales are tripled here;
								// SetOriginalColors multiplies them by 1/3, so this block and that
								// one must stay paired.
								text2D.lines[i].lineBase.lineWidth *= screenshotLineMultiplier;
								text2D.lines[i].linePeak.lineWidth *= screenshotLineMultiplier;
								text2D.lines[i].lineBase.symbolScale *= screenshotLineMultiplier;
								text2D.lines[i].linePeak.symbolScale *= screenshotLineMultiplier;
								text2D.lines[i].StoreVisible();
							}
						}
						// Moves the badge into world space; SetOriginalColors moves it back with
						// TransferToOverlay.
						text2D.TransferToWorldSpace();
					}
					else
					{
						text2D.StoreVisible();
						text2D.visible = false;
						position = text2D.GetGUITextComponent().transform.position;
						if (!text2D.isFixed && text2D.GetGUITextComponent().material.color.a > kConstants.TEXT2D_SCREENSHOT_FADE_MINIMUM_ALPHA_THRESHOLD && position.x >= 0f && position.x <= 1f && position.y >= 0f && position.y <= 1f)
						{
							foreach (kLine line in text2D.lines)
							{
								if ((bool)(UnityEngine.Object)line && line.lineBase.gameObject == text2D.gameObject)
								{
									line.StoreVisible();
									line.SetVisible(false);
								}
							}
						}
						else
						{
							foreach (kLine line in text2D.lines)
							{
								if ((bool)(UnityEngine.Object)line)
								{
									line.StoreVisible();
									line.SetVisible(false);
								}
							}
						}
					}
				}
				foreach (kText3D text3D in texts3D)
				{
					if (text3D == selectedTextRight as kText3D)
					{
						if (string.IsNullOrEmpty(questionMarkChar))
						{
							questionMarkChar = "?";
						}
						// The 3D badge pads the mark with thin spaces (U+2009) instead of markup.
						text3D.SetText("\u2009" + questionMarkChar + "\u2009", false);
						text3D.SetBackgroundTexture(k.textManager.text3DResources.backgroundColored);
						text3D.SetBackgroundAlphaModifier(false);
						text3D.textColor = new Color(0.361f, 0.451f, 0.608f, 1f);
						text3D.backgroundColor = new Color(0.949f, 0.973f, 1f, 1f);
						text3D.background = true;
						text3D.SetHint("");
						// Changes the stored original size itself, so 10 becomes 25;
						// SetOriginalColors divides by 2.5 and floors to get back to 10.
						text3D.SetOriginalFontSize(Mathf.FloorToInt(text3D.GetOriginalFontSize() * screenshotFontMultiplier));
						text3D.SetNonTextComponentsVisible(false);
						text3D.SetSelectedState(TextSelectedState.None);
						// Texts with 2D behaviour get an always-on-top shader so the badge draws
						// over scene geometry.
						if (text3D.Has2DBehavior())
						{
							text3D.SetShaderType(Text3DShaderType.NormalAlwaysOnTop);
						}
						text3D.UpdateCollider();
						for (i = 0; i < text3D.lines.Length; i++)
						{
							if (text3D.lines[i] != null)
							{
								text3D.lines[i].lineBase.lineWidth *= screenshotLineMultiplier;
								text3D.lines[i].linePeak.lineWidth *= screenshotLineMultiplier;
								text3D.lines[i].lineBase.symbolScale *= screenshotLineMultiplier;
								text3D.lines[i].linePeak.symbolScale *= screenshotLineMultiplier;
							}
						}
					}
					else
					{
						text3D.StoreVisible();
						text3D.visible = false;
						if (text3D.GetTextMesh().color.a > 0.25f && text3D.IsVisibleForCamera())
						{
							foreach (kLine line in text3D.lines)
							{
								if ((bool)(UnityEngine.Object)line && line.lineBase.gameObject == text3D.gameObject)
								{
									line.StoreVisible();
									line.SetVisible(false);
								}
							}
						}
						else
						{
							foreach (kLine line in text3D.lines)
							{
								if ((bool)(UnityEngine.Object)line)
								{
									line.StoreVisible();
									line.SetVisible(false);
								}
							}
						}
					}
				}
				break;
			}
			}
			// Set only when restyling happened. A second call before SetOriginalColors neither
			// restyles nor arms the countdown.
			onScreenshotModeEnabledCountdown = 2;
		}
	}

	/// <summary>
	/// Undoes SetScreenshotColors for the given type and then clears the restyle guard. For None
	/// and Pair it resets 2D text colors and backgrounds, and recolors every line renderer from its
	/// peak and base colors. For the other types it restores the stored line and text visibility
	/// using the same visibility tests as when hiding.
	/// </summary>
	public virtual void SetOriginalColors(ExerciseExportType type)
	{
		int i = 0;
		Vector3 position = default(Vector3);
		kAsset[] textsByCurrentCamera = k.windowExerciseExport.GetTextsByCurrentCamera();
		kText2D[] texts2D = new kText2D[0];
		kText3D[] texts3D = new kText3D[0];
		for (i = 0; i < textsByCurrentCamera.Length; i++)
		{
			if ((textsByCurrentCamera[i] as kText2D) != null)
			{
				texts2D = texts2D.Concat(new kText2D[]
				{
					(textsByCurrentCamera[i] as kText2D)
				}).ToArray<kText2D>();
			}
			if ((textsByCurrentCamera[i] as kText3D) != null)
			{
				texts3D = texts3D.Concat(new kText3D[]
				{
					(textsByCurrentCamera[i] as kText3D)
				}).ToArray<kText3D>();
			}
		}
		// None is the type DisableFullscreenMode leaves behind, so this branch also runs when no
		// export type was set.
		if (type == ExerciseExportType.None || type == ExerciseExportType.Pair)
		{
			foreach (kText2D text2D in texts2D)
			{
				text2D.textColor = text2D.GetOriginalTextColor();
				text2D.background = text2D.GetOriginalBackground();
			}
			foreach (kLine line in k.textManager.lines)
			{
				LineRenderer lineRenderer = line.GetComponent<LineRenderer>();
				lineRenderer.startColor = line.linePeak.color;
				lineRenderer.endColor = line.lineBase.color;
				line.SetSymbolsColor(line.linePeak.color, line.lineBase.color);
			}
		}
		else
		{
			if (type == ExerciseExportType.Complete)
			{
				foreach (kText2D text2D in texts2D)
				{
					foreach (kLine line in text2D.lines)
					{
						if ((bool)(UnityEngine.Object)line && line.lineBase.gameObject == text2D.gameObject)
						{
							line.SetVisible(line.GetStoredVisible());
						}
					}
				}
				foreach (kText3D text3D in texts3D)
				{
					foreach (kLine line in text3D.lines)
					{
						if ((bool)(UnityEngine.Object)line && line.lineBase.gameObject == text3D.gameObject)
						{
							line.SetVisible(line.GetStoredVisible());
						}
					}
				}
			}
			// The visibility test runs again on the current state, so a text whose position or
			// alpha changed since hiding may have a different set of lines restored.
			if (type == ExerciseExportType.Place)
			{
				foreach (kText2D text2D in texts2D)
				{
					text2D.visible = text2D.GetStoredVisible();
					position = text2D.GetGUITextComponent().transform.position;
					if (!text2D.isFixed && text2D.GetGUITextComponent().material.color.a > kConstants.TEXT2D_SCREENSHOT_FADE_MINIMUM_ALPHA_THRESHOLD && position.x >= 0f && position.x <= 1f && position.y >= 0f && position.y <= 1f)
					{
						foreach (kLine line in text2D.lines)
						{
							if ((bool)(UnityEngine.Object)line && line.lineBase.gameObject == text2D.gameObject)
							{
								line.SetVisible(line.GetStoredVisible());
							}
						}
					}
					else
					{
						foreach (kLine line in text2D.lines)
						{
							if ((bool)(UnityEngine.Object)line)
							{
								line.SetVisible(line.GetStoredVisible());
							}
						}
					}
				}
				foreach (kText3D text3D in texts3D)
				{
					text3D.visible = text3D.GetStoredVisible();
					if (text3D.GetTextMesh().color.a > 0.25f && text3D.IsVisibleForCamera())
					{
						foreach (kLine line in text3D.lines)
						{
							if ((bool)(UnityEngine.Object)line && line.lineBase.gameObject == text3D.gameObject)
							{
								line.SetVisible(line.GetStoredVisible());
							}
						}
					}
					else
					{
						foreach (kLine line in text3D.lines)
						{
							if ((bool)(UnityEngine.Object)line)
							{
								line.SetVisible(line.GetStoredVisible());
							}
						}
					}
				}
			}
			else if (type == ExerciseExportType.Choice)
			{
				// The correct answer gets a green tint and grey background. Texts among the
				// selected wrong answers get a red tint, and all other texts get their original
				// colors back.
				kAsset selectedTextRight = k.windowExerciseExport.GetSelectedTextRight();
				kAsset[] selectedTextWrong = k.windowExerciseExport.GetSelectedTextWrong();
				foreach (kText2D text2D in texts2D)
				{
					if (text2D == selectedTextRight as kText2D)
					{
						// Undoes the ×2.5 scaling by computing from the original size again,
						// rather than by dividing the current size.
						text2D.SetFontSize(Mathf.FloorToInt((float)text2D.GetOriginalFontSize() * kGlobals.skinSize));
						text2D.SetBackgroundTexture(k.textManager.text2DResources.backgroundGrey);
						text2D.SetBackgroundAlphaModifier(true);
						text2D.textColor = Color.white;
						text2D.backgroundColor = new Color(0.17f, 0.48f, 0.14f, 0.5f);
						text2D.background = true;
						text2D.SetNonTextComponentsVisible(true);
						text2D.SetUpdatePosition(true, 0);
						for (i = 0; i < text2D.lines.Length; i++)
						{
							if (text2D.lines[i] != null)
							{
								// Reverses the tripling of line width and symbol scale.
								text2D.lines[i].lineBase.lineWidth *= 1f / screenshotLineMultiplier;
								text2D.lines[i].linePeak.lineWidth *= 1f / screenshotLineMultiplier;
								text2D.lines[i].lineBase.symbolScale *= 1f / screenshotLineMultiplier;
								text2D.lines[i].linePeak.symbolScale *= 1f / screenshotLineMultiplier;
								text2D.lines[i].visible = text2D.lines[i].GetStoredVisible();
							}
						}
						text2D.TransferToOverlay();
					}
					else
					{
						if (Array.IndexOf(selectedTextWrong, text2D) < 0)
						{
							text2D.textColor = text2D.GetOriginalTextColor();
							text2D.backgroundColor = text2D.GetOriginalBackgroundColor();
							text2D.background = text2D.GetOriginalBackground();
						}
						else
						{
							text2D.textColor = Color.white;
							text2D.backgroundColor = new Color(0.48f, 0.14f, 0.14f, 0.5f);
							text2D.background = true;
						}
						text2D.visible = text2D.GetStoredVisible();
						text2D.RestoreVisible();
						position = text2D.GetGUITextComponent().transform.position;
						if (!text2D.isFixed && text2D.GetGUITextComponent().material.color.a > kConstants.TEXT2D_SCREENSHOT_FADE_MINIMUM_ALPHA_THRESHOLD && position.x >= 0f && position.x <= 1f && position.y >= 0f && position.y <= 1f)
						{
							foreach (kLine line in text2D.lines)
							{
								if ((bool)(UnityEngine.Object)line && line.lineBase.gameObject == text2D.gameObject)
								{
									line.SetVisible(line.GetStoredVisible());
								}
							}
						}
						else
						{
							foreach (kLine line in text2D.lines)
							{
								if ((bool)(UnityEngine.Object)line)
								{
									line.SetVisible(line.GetStoredVisible());
								}
							}
						}
					}
				}
				foreach (kText3D text3D in texts3D)
				{
					if (text3D == selectedTextRight as kText3D)
					{
						// The reverse of the 3D font change: 25 × 0.4 = 10, floored.
						text3D.SetOriginalFontSize(Mathf.FloorToInt((float)text3D.GetOriginalFontSize() * (1f / screenshotFontMultiplier)));
						text3D.SetBackgroundTexture(k.textManager.text3DResources.backgroundGrey);
						text3D.SetBackgroundAlphaModifier(true);
						text3D.textColor = Color.white;
						text3D.backgroundColor = new Color(0.14f, 0.48f, 0.14f, 0.5f);
						text3D.background = true;
						text3D.SetNonTextComponentsVisible(true);
						if (text3D.Has2DBehavior())
						{
							text3D.SetShadow(false);
						}
						text3D.UpdateCollider();
						for (i = 0; i < text3D.lines.Length; i++)
						{
							if (text3D.lines[i] != null)
							{
								text3D.lines[i].lineBase.lineWidth *= 1f / screenshotLineMultiplier;
								text3D.lines[i].linePeak.lineWidth *= 1f / screenshotLineMultiplier;
								text3D.lines[i].lineBase.symbolScale *= 1f / screenshotLineMultiplier;
								text3D.lines[i].linePeak.symbolScale *= 1f / screenshotLineMultiplier;
							}
						}
						// Skips the wrong-answer and visibility handling below, which apply only
						// to the other texts.
						continue;
					}
					if (Array.IndexOf(selectedTextWrong, text3D) < 0)
					{
						text3D.textColor = text3D.GetOriginalTextColor();
						text3D.backgroundColor = text3D.GetOriginalBackgroundColor();
						text3D.background = text3D.GetOriginalBackground();
					}
					else
					{
						text3D.textColor = Color.white;
						text3D.backgroundColor = new Color(0.48f, 0.14f, 0.14f, 0.5f);
						text3D.background = true;
					}
					text3D.visible = text3D.GetStoredVisible();
					if (text3D.GetTextMesh().color.a > 0.25f && text3D.IsVisibleForCamera())
					{
						foreach (kLine line in text3D.lines)
						{
							if ((bool)(UnityEngine.Object)line && line.lineBase.gameObject == text3D.gameObject)
							{
								line.SetVisible(line.GetStoredVisible());
							}
						}
					}
					else
					{
						foreach (kLine line in text3D.lines)
						{
							if ((bool)(UnityEngine.Object)line)
							{
								line.SetVisible(line.GetStoredVisible());
							}
						}
					}
				}
				// Refreshes all texts once after the Choice restyle so the restored sizes and
				// styles take effect.
				k.textManager.UpdateTexts();
			}
		}
		// Raised with a single null argument after every restore, whichever type was given.
		k.events.DoCustomEvent("OnScreenshotModeDisabled", new object[1]);
		hasScreenshotColors = false;
	}

	/// <summary>
	/// Keeps the current question mark when the language data has no entry at that path.
	/// </summary>
	public virtual void SetTexts()
	{
		if (kJson.JsonContainsKey(kData.language.service, "windows/exerciseExportItems/questionMark"))
		{
			questionMarkChar = kJson.JsonToString(kData.language.service["windows"]["exerciseExportItems"]["questionMark"]);
		}
	}

	/// <summary>
	/// Hides the virtual joystick, if one is attached, so it is not captured, then starts the
	/// exercise capture.
	/// </summary>
	public virtual void OnScreenshotModeEnabled(object[] _params)
	{
		if (k.virtualJoystick.IsAttached())
		{
			k.virtualJoystick.SetActive(false);
		}
		StartCoroutine(Shot(true));
	}

	/// <summary>
	/// Shows the joystick again and clears the fullscreen flag, so a later DisableFullscreenMode
	/// will not leave fullscreen.
	/// </summary>
	public virtual void OnScreenshotModeDisabled()
	{
		if (k.virtualJoystick.IsAttached())
		{
			k.virtualJoystick.SetActive(true);
		}
		switchToFullScreen = false;
	}

	/// <summary>
	/// Leaves screenshot mode through the control before the camera changes, so the frozen state
	/// does not stay on the old camera.
	/// </summary>
	public virtual void OnBeforeCameraChange()
	{
		if (kGlobals.screenshot)
		{
			k.control.SetScreenshot(false);
		}
	}

	public virtual void OnLanguageChanged()
	{
		SetTexts();
	}
}
