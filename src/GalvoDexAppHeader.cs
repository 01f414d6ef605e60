/*
 * Moves a header between shown (anchored y 0) and hidden (anchored y equal to its height) as the
 * page scroll moves. Each Update first handles a content resize, a running scroll-to-top and a
 * snap animation in progress, and each of these ends the frame. Otherwise it snaps a partly shown
 * header to the nearer end once dragging stops, or moves it by the pixels scrolled since the last
 * frame. When the content does not overflow the viewport, the header stays visible. If the header
 * or scroll is missing, Awake disables all of this.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class GalvoDexAppHeader : MonoBehaviour
{
	[HideInInspector]
	public new string additionalProperties;
	
	//components
	public RectTransform header;
	private CanvasGroup _headerCanvas;
	/// <summary>
	/// Main scrollview which controll search elements beneath
	/// </summary>
	public ScrollRect scroll;

	/// <summary>
	/// Used for determine condition of showing header when scroll view is with small amount of elements
	/// </summary>
	private RectTransform _scrollRect;
	private float _headerUpperConstrain;
	private float HeaderLowerConstrain = 0f;

	private float _autoSpeed = 10;
	private bool _scrollToTopRunning = false;
	
	/// <summary>
	/// Additional stabilisation flags:
	/// _lastScrollHeight = use for controll adding new search items, possible resizing
	/// _lastScrollChildCount = controll possible layout changes behind (not resize but adding new elements)
	/// _lastScrollPosition = for control scrolling, if moving down, maximum scrolling distance is negative translated by header height
	/// _lastContentHeight = defines ratio scrolling in relation to amount of elements in search resutls
	/// </summary>
	private float _lastScrollHeight;
	private int _lastScrollChildCount;
	private float _lastScrollPosition;
	private float _lastContentHeight;

	private bool _mUpdateLock;
	private bool _mForceHeader;

	public virtual void Awake()
	{
		if (header == null || scroll == null)
		{
			_mUpdateLock = true;
			return;
		}

		// The header's height is the bound for the hidden position; ResizeHeader updates it.
		_headerUpperConstrain = header.sizeDelta.y;
	}

	public virtual void Start()
	{
		if (_mUpdateLock)
		{
			return;
		}

		_lastScrollHeight = scroll.GetComponent<RectTransform>().rect.height;
		_lastScrollChildCount = scroll.GetComponent<ScrollRect>().content.childCount;
		_scrollRect = scroll.GetComponent<RectTransform>();
		_headerCanvas = header.GetComponent<CanvasGroup>();
		// _lastContentHeight is still 0 here, so _autoSpeed stays 0 until Update first reads the
		// content height.
		_autoSpeed = _lastContentHeight * 0.001f;
	}

	private HeaderRequiredState _requiredState = HeaderRequiredState.None;
	public virtual void Update()
	{
		float tempRatio = 0f;
		if (!_mUpdateLock)
		{
			if (_lastScrollPosition == 0)
			{
					_lastScrollPosition = scroll.verticalNormalizedPosition;
			}

			// The header becomes fully opaque whenever the list is at its top.
			if (Math.Abs(scroll.verticalNormalizedPosition - 1f)<0.01f)
				_headerCanvas.alpha = 1f;

			// A change in content height rescales the snap speed to 0.1% of the height and resyncs
			// the last position. This frame is skipped so the jump in normalised position is not
			// read as a scroll.
			if (Math.Abs(_lastContentHeight - scroll.content.rect.height)>0.01f)
			{
				_lastContentHeight = scroll.content.rect.height;
				_autoSpeed = _lastContentHeight * 0.001f;
				_lastScrollPosition = scroll.verticalNormalizedPosition;
				return;
			}

			if (_scrollToTopRunning)
			{
				// Moves up by 0.2 per frame, so from 0.1 it passes the top after five steps. The
				// next frame pins both the scroll and the header.
				if (scroll.verticalNormalizedPosition < 0.999f)
					scroll.verticalNormalizedPosition += 0.2f;
				else
				{
					_scrollToTopRunning = false;
					scroll.verticalNormalizedPosition = 1f;
					header.anchoredPosition = new Vector2(header.anchoredPosition.x, 0f);
				}
				return;
			}

			//headers active animation
			if (_requiredState != HeaderRequiredState.None)
			{
				// Vertical velocity is set to zero on every snap frame so scroll inertia cannot
				// work against the header animation.
				tempPos = scroll.velocity;
				tempPos.y = 0;
				scroll.velocity = tempPos;

				anchoredPosition = header.anchoredPosition;
				switch (_requiredState)
				{
					case HeaderRequiredState.Visible:
						if (anchoredPosition.y > HeaderLowerConstrain)
						{
							if (anchoredPosition.y - _autoSpeed > HeaderLowerConstrain)
							{
								anchoredPosition = new Vector2(anchoredPosition.x, anchoredPosition.y - _autoSpeed);
								header.anchoredPosition = anchoredPosition;
								break;
							}
							else
							{
								anchoredPosition = new Vector2(anchoredPosition.x, 0f);
								header.anchoredPosition = anchoredPosition;
								_requiredState = HeaderRequiredState.None;
							}
						}
						else
						{
							_requiredState = HeaderRequiredState.None;
						}
						break;
					case HeaderRequiredState.Hidden:
						// Hiding only goes ahead once the list is scrolled past the header's share
						// of the content. A header of 100 and content of 2000 give a threshold of
						// 0.95; nearer the top, the snap is cancelled.
						if (scroll.verticalNormalizedPosition < (1f - header.sizeDelta.y / _lastContentHeight))
						{
							if (anchoredPosition.y < _headerUpperConstrain)
							{
								if (anchoredPosition.y + _autoSpeed < _headerUpperConstrain)
								{
									anchoredPosition = new Vector2(anchoredPosition.x, anchoredPosition.y + _autoSpeed);
								}
								else
								{
									anchoredPosition = new Vector2(anchoredPosition.x, header.sizeDelta.y);
									_requiredState = HeaderRequiredState.None;
								}
								header.anchoredPosition = anchoredPosition;
								break;
							}
							_requiredState = HeaderRequiredState.None;
						}
						else
						{
							_requiredState = HeaderRequiredState.None;
						}
						break;
					default:
						_requiredState = HeaderRequiredState.None;
						break;
				}
				
				return;
			}

			// _mForceHeader is recomputed when the viewport height or child count differs from the
			// cached values, and on every frame while it is false.
			if (Math.Abs(_scrollRect.rect.height - _lastScrollHeight) > 0.01f || _lastScrollChildCount != scroll.content.childCount || !_mForceHeader)
			{
				_lastScrollHeight = _scrollRect.rect.height;
				_mForceHeader = !IsEnoughContentForScroll();
			}

			// A header resting between 0 and its height while nothing is being dragged is sent to
			// the nearer end. With a height of 120, y 70 is past 60, so the header hides.
			if (Math.Abs(header.anchoredPosition.y) > 0.01f && Math.Abs( header.anchoredPosition.y                                             - header.sizeDelta.y) > 0.01f && !app.scroll.IsDragging() && !app.scroll.IsPotentialDragging())
			{
				if (header.anchoredPosition.y > header.sizeDelta.y / 2)
				{
					_requiredState = HeaderRequiredState.Hidden;
				}
				else
				{
					_requiredState = HeaderRequiredState.Visible;
				}
				return;
			}

			_requiredState = HeaderRequiredState.None;

			if (!_mForceHeader)
			{
				if (Mathf.Approximately(_lastScrollPosition, scroll.verticalNormalizedPosition))
				{
					return;
				}
				anchoredPosition = header.anchoredPosition;

				if (_lastScrollPosition > scroll.verticalNormalizedPosition)
				{
					// tempRatio is the scroll distance in content pixels: content of 2000 moving
					// from 0.50 to 0.48 gives 40.
					tempRatio = scroll.content.sizeDelta.y * (_lastScrollPosition - scroll.verticalNormalizedPosition);
				}
				else
				{
					tempRatio = scroll.content.sizeDelta.y * (scroll.verticalNormalizedPosition - _lastScrollPosition);
				}

				// A falling normalised position means scrolling down, which pushes the header up
				// towards its height. A rising one pulls it down towards 0. Each direction is
				// clamped at its bound.
				if (_lastScrollPosition>scroll.verticalNormalizedPosition && header.anchoredPosition.y + tempRatio < _headerUpperConstrain)
				{
					anchoredPosition.y += tempRatio;
				}
				else if(_lastScrollPosition>scroll.verticalNormalizedPosition)
				{
					anchoredPosition.y = header.sizeDelta.y;
				}
				else if (_lastScrollPosition < scroll.verticalNormalizedPosition && header.anchoredPosition.y - tempRatio > HeaderLowerConstrain)
				{
					anchoredPosition.y -= tempRatio;
				}
				else if (_lastScrollPosition < scroll.verticalNormalizedPosition)
				{
					anchoredPosition.y = 0;
				}
				
				header.anchoredPosition = anchoredPosition;
				_lastScrollPosition = scroll.verticalNormalizedPosition;
			}
			else
			{
				header.anchoredPosition = new Vector2(header.anchoredPosition.x, 0f);
			}
			_lastScrollPosition = scroll.verticalNormalizedPosition;
		}
		else
		{
			RenderSharp.Debug.LogError("Missing scroll or header");
		}
	}

	private bool IsEnoughContentForScroll()
	{
		return _scrollRect.rect.height < scroll.content.rect.height;
	}

	public virtual void ScrollToTop()
	{
		// Only sets the flag; Update does the movement.
		if (!_scrollToTopRunning)
		{
			_scrollToTopRunning = true;
		}
	}

	public virtual IEnumerator ResizeHeader(float size)
	{
		tempPos = header.sizeDelta;
		tempPos.y = size;
		header.sizeDelta = tempPos;
		
		_headerUpperConstrain = size;
		app.views.SetScrollBasedOnHeader();

		// Waiting for the end of the frame lets the new size pass through layout before the header
		// texts are fitted.
		yield return new WaitForEndOfFrame();

		Text[] headerTexts = header.GetComponentsInChildren<Text>();
		foreach (Text onethousendestext in headerTexts)
		{
			m3DStatic.FitTextToRectWithSize(onethousendestext.text, onethousendestext);
		}
	}

	public virtual void OnHeaderPress()
	{
		// At the top, or with a negative content height, and when not offline, the reset also
		// unloads unused assets and skips the scroll. Otherwise the page is reset and scrolled to
		// the top.
		if (Mathf.Approximately(scroll.verticalNormalizedPosition, 1f) || scroll.content.GetComponent<RectTransform>().sizeDelta.y < 0f)
		{
			if(!app.offline.IsOfflineModeActivated())
			{
				app.controller.ResetAll();
				Resources.UnloadUnusedAssets();
				return;
			}
		}

		app.controller.ResetAll();
		ScrollToTop();
	}

	private Vector3 tempPos;
	private Vector2 anchoredPosition;
}
