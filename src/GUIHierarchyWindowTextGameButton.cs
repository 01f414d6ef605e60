/*
 * Runs a draggable text-game window button that works through a floating clone of itself. An
 * original button asks for a clone in Initialize and creates it in a later Update, once the window
 * reference is set; the clone and the original then point to each other through clone and source.
 * While idle, the clone follows the source's world rect. While dragged, it either moves freely or,
 * when the content overflows and the clone lies between header and footer, scrolls the window
 * content. On release after movement, the clone's rect goes to the window's text intersection
 * check.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[System.Serializable]
public class GUIHierarchyWindowTextGameButton : GUIHierarchyButton, IDragHandler
{
    public TextGameButton textGameButton;
    /// <summary>
    /// Update keeps the clone fully visible while this is Selected.
    /// </summary>
    public TextGameButtonState textGameButtonState = TextGameButtonState.None;

    public bool done = false;
    public bool used = false;
    public GUIHierarchyElement buttonWrapper;
    public GUIHierarchyElement buttonContentWrapper;
    public GUIHierarchyImage separator;

    /// <summary>
    /// Set by Initialize on an original that has no clone, and cleared in Update once DoClone has
    /// run.
    /// </summary>
    public bool doClone = false;
    public bool isClone = false;

    /// <summary>
    /// An original holds its clone here; the clone links back through source, and DoClone sets
    /// both.
    /// </summary>
    public GUIHierarchyWindowTextGameButton clone = null;
    public GUIHierarchyWindowTextGameButton source = null;

    /// <summary>
    /// Clone's local position at pointer down; the accumulated drag offset, in canvas units
    /// (pointer delta divided by the scale factor), is added to it.
    /// </summary>
    protected Vector2 dragOriginPosition = Vector2.zero;
    protected Vector2 dragDeltaPosition = Vector2.zero;
    protected bool dragging = false;
    protected GUIHierarchyWindowTextGame guiHierarchyWindowTextGame;
    /// <summary>
    /// Raw scroll position during a drag; the clamped copy is what gets applied to the content.
    /// </summary>
    protected float scrollPositionY = 0;
    protected float clampedScrollPositionY = 0;
    /// <summary>
    /// True while vertical drag also scrolls the content. It is set at pointer down only if the
    /// content is taller than the viewport, and once cleared it stays off for the rest of that
    /// drag.
    /// </summary>
    protected bool emulateScroll = false;
    protected bool betweenHeaderAndFooter = false;

    protected Rect headerRect = new Rect();
    protected Rect footerRect = new Rect();
    protected Rect buttonRect = new Rect();
    public Vector3 currentPosition = Vector3.zero;
    /// <summary>
    /// Scratch vector for editing struct-valued RectTransform properties.
    /// </summary>
    private Vector2 tmpV2;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();

        // DoClone needs the window reference, so clone creation waits until
        // SetGUIHierarchyWindowTextGame has run.
        if (doClone && guiHierarchyWindowTextGame != null)
        {
            DoClone();
            doClone = false;
        }

        // Original side: the clone fades opposite to the original unless selected, e.g. original
        // at 0.3 gives clone 0.7; the original is shown while the clone is inactive.
        if (clone != null)
        {
            if (!clone.gameObject.activeSelf)
            {
                SetVisibility(1.0f);
            }
            if (textGameButtonState == TextGameButtonState.Selected)
            {
                clone.SetVisibility(1.0f);
            } else
            {
                clone.SetVisibility(1.0f - visibility);
            }

            if (clone.visibility == 0)
            {
                clone.image.enabled = true;
            }

            // The original refreshes the clone's header/footer test each frame, because the
            // clone's OnDrag reads it.
            clone.UpdateBetweenHeaderAndFooter();
        }

        // Clone side: when idle it snaps to the source's world position and shows the source;
        // while dragging it hides the source so only the clone is seen.
        if (source != null)
        {
            if (!dragging)
            {
                worldRect = GetWorldRect(source);
                SetElementPosition(new Vector2(worldRect.x, worldRect.y));

                source.SetVisibility(1.0f);
            }
            else
            {
                source.SetVisibility(0.0f);
            }

            // Horizontal size, scale and rotation are copied from the source every frame, because
            // the clone's layout element ignores layout.
            tmpV2 = rectTransform.offsetMax;
            tmpV2.x = source.rectTransform.offsetMax.x;
            rectTransform.offsetMax = tmpV2;

            tmpV2 = rectTransform.sizeDelta;
            tmpV2.x = source.rectTransform.sizeDelta.x;
            rectTransform.sizeDelta = tmpV2;

            rectTransform.localScale = source.rectTransform.localScale;
            rectTransform.localRotation = source.rectTransform.localRotation;
        }

        // While dragging, the shared clone wrapper goes under buttonCloneWrapperParent if scroll
        // is emulated, and otherwise out to the window canvas; the parent checks keep it from
        // being reparented every frame.
        if (guiHierarchyWindowTextGame.buttonCloneWrapperParent != null && guiHierarchyWindowTextGame.buttonCloneWrapper != null)
        {
            if (dragging)
            {
                if (emulateScroll)
                {
                    if (guiHierarchyWindowTextGame.buttonCloneWrapper.transform.parent != guiHierarchyWindowTextGame.buttonCloneWrapperParent.transform)
                    {
                        guiHierarchyWindowTextGame.buttonCloneWrapper.transform.SetParent(guiHierarchyWindowTextGame.buttonCloneWrapperParent.transform);
                        guiHierarchyWindowTextGame.buttonCloneWrapperImage.enabled = true;
                        guiHierarchyWindowTextGame.buttonCloneWrapperMask.enabled = true;
                    }
                } else
                {
                    if (guiHierarchyWindowTextGame.buttonCloneWrapper.transform.parent == guiHierarchyWindowTextGame.buttonCloneWrapperParent.transform)
                    {
                        guiHierarchyWindowTextGame.buttonCloneWrapper.transform.SetParent(guiHierarchyWindowTextGame.GetWindowCanvas().transform);
                        guiHierarchyWindowTextGame.buttonCloneWrapperImage.enabled = true;
                        guiHierarchyWindowTextGame.buttonCloneWrapperMask.enabled = true;
                    }
                }
            }
        }
    }

    public virtual void UpdateBetweenHeaderAndFooter()
    {
        headerRect = GetWorldRect(guiHierarchyWindowTextGame.header);
        footerRect = GetWorldRect(guiHierarchyWindowTextGame.footer);
        buttonRect = GetWorldRect(source);

        // Measures the source, so it is meant for a clone. The button must lie fully below the
        // header and fully above the footer, with y up: with header y=500 and footer y=100, height
        // 50, a button at y=200, height 80, passes, since 280<500 and 200>150.
        betweenHeaderAndFooter = (buttonRect.y + buttonRect.height * 1.0f < headerRect.y) && (buttonRect.y > footerRect.y + footerRect.height * 1.0f);
    }

    public virtual void SetTextGameButtonState(TextGameButtonState _textGameButtonState)
    {
        if (textGameButtonState != _textGameButtonState)
        {
            textGameButtonState = _textGameButtonState;
        }

    }

    public virtual TextGameButtonState GetTextGameButtonState()
    {
        return textGameButtonState;
    }

    /// <summary>
    /// When a clone goes from hidden to visible, it registers a pointer enter with the manager
    /// without event data.
    /// </summary>
    public override void SetVisibility(float _visibility)
    {
        if (visibility == 0 && _visibility > 0)
        {
            if (isClone)
            {
                manager.RegisterPointerEnter(this, null);
            }
        }

        base.SetVisibility(_visibility);
    }

    public virtual bool IsClone()
    {
        return isClone;
    }

    /// <summary>
    /// The clone gets the highlight image and selected font. Its layout element ignores layout so
    /// no layout group positions it, and its minWidth copies this button's current width. It is put
    /// under the clone wrapper only when click callbacks exist.
    /// </summary>
    public virtual void DoClone()
    {
        clone = guiHierarchyWindowTextGame.CreateButton(textGameButton, true);
        clone.name = gameObject.name + "_clone";
        clone.isClone = true;
        clone.source = this;
        clone.SetImageData(manager.GetImageData("GUI Window Button Highlight"));

        clone.SetEmptyImage(false);

        clone.label.SetFontData(new GUIFontDatabaseItem(manager.guiFontDatabase.GetFontData("Text Game Button Selected")));

        guiHierarchyWindowTextGame.UpdateButton(clone);

        clone.layoutElementSettings = clone.GetBaseLayoutElement();
        clone.layoutElementSettings.minWidth = rectTransform.rect.width;
        clone.layoutElementSettings.ignoreLayout = true;
        clone.SetLayoutElement(clone.layoutElementSettings);

        if (clickCallbackObjects.Length > 0)
        {
            clone.rectTransform.SetParent(guiHierarchyWindowTextGame.buttonCloneWrapper.rectTransform);
        }
    }

    //Override
    public override bool InitializationRequirementsMet()
    {
        // The only requirement is not being initialized yet.
        return !initialized;
    }

    //Override
    public override bool ReadyToInitialize()
    {
        return InitializationAllowed() && InitializationRequirementsMet();
    }

    //Override
    public override void Initialize()
    {
        base.Initialize();

        AddHierarchyElement(buttonWrapper);
        AddHierarchyElement(separator);

        // Only originals schedule a clone, so a clone never spawns its own clone.
        if (!isClone && clone == null)
        {
            doClone = true;
        }
    }

    //Override
    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();
        label.name = gameObject.name + "_label";
    }

    //Override
    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

    /// <summary>
    /// Text flows from original to clone; the isClone check stops the call from bouncing back.
    /// </summary>
    public virtual void SetLabelText(string _labelText)
    {
        label.label.SetNewText(_labelText);

        if (clone != null)
        {
            if (!isClone)
            {
                clone.SetLabelText(_labelText);
            }
        }
    }

    public virtual void SetGUIHierarchyWindowTextGame(GUIHierarchyWindowTextGame _guiHierarchyWindowTextGame)
    {
        guiHierarchyWindowTextGame = _guiHierarchyWindowTextGame;
    }

    //Override
    public override void SetManager()
    {
        base.SetManager();
    }

    //Override
    public override void SetActive(bool _active)
    {
        // An original resets its clone before base applies the change: the clone is hidden, given
        // the same active state, and has its drag cleared.
        if (clone != null)
        {
            if (!isClone)
            {
                clone.SetVisibility(0.0f);
                clone.SetActive(_active);
                clone.ResetDragging();
            }
        }
        
        base.SetActive(_active);
    }

    //Override
    public override void SetupAutoLayout()
    {
        base.SetupAutoLayout();
    }

    //Override
    public override void BeforeUpdateAutoLayout()
    {
    }

    //Override
    public override void UpdateAutoLayout()
    {
        BeforeUpdateAutoLayout();
        base.UpdateAutoLayout();
    }

    //Override
    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
    {
        base.ForceUpdateAutoLayout(changeType);
    }

    //Override
    public override void UpdateLayoutOrientation()
    {
        base.UpdateLayoutOrientation();
    }

    /// <summary>
    /// Right-button presses are ignored, and drags start only in Full window mode. Scroll emulation
    /// is possible only when the content is taller than the viewport. On a clone, the press selects
    /// the source if it is not already selected, then clears the text manager's selection.
    /// </summary>
    public override void OnPointerDown(PointerEventData eventData)
    {
        if (manager.RightMouseButtonDown())
        {
            return;
        }

        if (guiHierarchyWindowTextGame.windowMode == TextGameWindowMode.Full)
        {
            if (testMode)
            {
                Debug.Log(gameObject.name + " - OnPointerDown");
            }

            dragging = true;

            dragDeltaPosition = Vector2.zero;
            dragOriginPosition = (Vector2) rectTransform.localPosition;
            scrollPositionY = guiHierarchyWindowTextGame.scrollContentWrapper.rectTransform.anchoredPosition.y;
            emulateScroll = (guiHierarchyWindowTextGame.scrollContentWrapper.rectTransform.rect.height - guiHierarchyWindowTextGame.windowScrollRect.rectTransform.rect.height) > 0;

            if (source != null)
            {
                if (source.textGameButtonState != TextGameButtonState.Selected) {
                    source.OnPointerClick(eventData);
                }
                kService.textManager.ClearSelected();
            }
        }
    }

    /// <summary>
    /// Also clears the mouse-over flag that the window's default layout keeps for this button.
    /// </summary>
    public virtual void ResetDragging()
    {
        dragging = false;
        guiHierarchyWindowTextGame.GetLayoutDefault().SetMouseOver(this, false);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (guiHierarchyWindowTextGame != null)
        {
            if (guiHierarchyWindowTextGame.textGameWindow != null)
            {
                if (dragging)
                {
                    // Only a drag with nonzero accumulated movement counts as a drop; a plain
                    // press and release changes nothing but dragging.
                    if (dragDeltaPosition != Vector2.zero)
                    {
                        GetRect();

                        guiHierarchyWindowTextGame.textGameWindow.CheckTextIntersection(GetRect());

                        source.textGameButton.state = TextGameButtonState.None;
                    }
                }
            }
        }

        dragging = false;
    }

    /// <summary>
    /// Only left-button drags with no middle or right button held act. On an original without a
    /// clone, a drag creates the clone.
    /// </summary>
    public virtual void OnDrag(PointerEventData eventData)
    {
        if (eventData != null)
        {
            if (manager.LeftMouseButtonDown() && !manager.MiddleMouseButtonDown() && !manager.RightMouseButtonDown())
            {
                if (isClone)
                {
                    if (testMode)
                    {
                        Debug.Log(gameObject.name + " - OnDrag");
                    }

                    currentPosition = rectTransform.localPosition;
                    dragDeltaPosition.x += (eventData.delta.x / manager.GetScaleFactor());

                    // Scrolling continues while the horizontal offset is under half the button
                    // width: for width 200, a 90-unit sideways drag keeps scrolling and x stays
                    // pinned, while 110 switches to free movement for the rest of the drag.
                    if ((Mathf.Abs(dragDeltaPosition.x) < rectTransform.rect.width * 0.5f) && emulateScroll && betweenHeaderAndFooter)
                    {
                        scrollPositionY += (eventData.delta.y / manager.GetScaleFactor());

                        clampedScrollPositionY = Mathf.Clamp(scrollPositionY, 0f, guiHierarchyWindowTextGame.scrollContentWrapper.rectTransform.rect.height - guiHierarchyWindowTextGame.windowScrollRect.rectTransform.rect.height);

                        currentPosition.x = dragOriginPosition.x;
                    } else
                    {
                        emulateScroll = false;
                        currentPosition.x = dragOriginPosition.x + dragDeltaPosition.x;
                    }

                    if (emulateScroll)
                    {
                        tmpV2 = guiHierarchyWindowTextGame.scrollContentWrapper.rectTransform.anchoredPosition;
                        tmpV2.y = clampedScrollPositionY;
                        guiHierarchyWindowTextGame.scrollContentWrapper.rectTransform.anchoredPosition = tmpV2;
                    }

                    dragDeltaPosition.y += (eventData.delta.y / manager.GetScaleFactor());

                    // A mismatch means the scroll hit 0 or its maximum, so emulation ends;
                    // otherwise y follows the accumulated vertical offset.
                    if (clampedScrollPositionY == scrollPositionY)
                    {
                        currentPosition.y = dragOriginPosition.y + dragDeltaPosition.y;
                    } else
                    {
                        emulateScroll = false;
                    }

                    // Storing the clamped value keeps overshoot past a limit from building up.
                    scrollPositionY = clampedScrollPositionY;

                    rectTransform.localPosition = currentPosition;

                    source.SetVisibility(0.0f);
                }
                else
                {
                    if (clone == null)
                    {
                        DoClone();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Overridden with no body, so a click does nothing here beyond the pointer handlers.
    /// </summary>
    public override void OnClick()
    {
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);

        // Only clones report enter and exit to the manager.
        if (isClone)
        {
            manager.RegisterPointerEnter(this, eventData);
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);

        if (isClone)
        {
            manager.RegisterPointerExit(this, eventData);
        }
    }
}
