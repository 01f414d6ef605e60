/*
 * Each frame Update keeps the label's hint under its text button, advances a pulsing alpha, places
 * hotspot buttons at the screen projection of their world positions, and sets the label's canvas
 * group from the game mode and from whether any hotspot manager is active. Hotspot managers and
 * their buttons are built lazily through CreateHotSpotManager, which leaves its newest button and
 * manager in shared fields that Update then appends to the arrays. In HotSpot mode three extra
 * managers stand for the unset, correct and wrong states, and only the one that matches the
 * label's game state is switched on. Pointer down and up toggle dragging, and OnDrag forwards
 * pointer deltas to the label.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using ZXing;
using ZXing.Common;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine.Networking;
using UnityEngine.EventSystems;

/// <summary>
/// Sits on a SoldarelText2D label. It projects hotspot buttons to screen space, pulses their alpha,
/// switches raycast blocking and alpha by game mode, can open the info page, and runs the unset,
/// correct and wrong hotspot quiz display.
/// </summary>
[Serializable]
public class GUIHierarchySoldarelText2DExtension : MonoBehaviour, IDragHandler, IEventSystemHandler, IPointerUpHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{

    // assets

    public GUIHierarchyButton[] hotSpotButtons = new GUIHierarchyButton[0];

    public SoldarelHotSpotManager[] hotSpotManagers = new SoldarelHotSpotManager[0];

    [HideInInspector]
    public string additionalProperties;

    /// <summary>
    /// Scales Time.deltaTime in the pulse lerp; higher values fade faster.
    /// </summary>
    public float hotSpotPulseSpeed = 1.75f;

    /// <summary>
    /// Distance from 0 or 1 at which the pulse counts as having reached an end and changes
    /// direction.
    /// </summary>
    private float hotSpotAlphaEpsilon = 0.01f;

    /// <summary>
    /// Created once in HotSpot mode; Update activates at most one of these three buttons, depending
    /// on the game state.
    /// </summary>
    public SoldarelHotSpotManager unsetHotSpot;
    public SoldarelHotSpotManager correctHotSpot;
    public SoldarelHotSpotManager wrongHotSpot;

    [Range(0f, 1f)]
    public bool animateHotSpotAlpha = false;

    /// <summary>
    /// Current pulse value; while animation is off it is held at 1.
    /// </summary>
    public float hotSpotAlpha;

    public SoldarelText2D soldarelText2D;

    public bool dragging = false;

    public CanvasGroup canvasGroup;

    public GUIHierarchyText2D guiHierarchyText2D;

    public kCameraControl currentCamera;

    private GUIHierarchyLayoutDefault guiHierarchyLayoutDefault;

    private Vector3 hotSpotScreenPosition;

    /// <summary>
    /// Pulse target, 0 or 1; it flips when hotSpotAlpha comes within the epsilon of an end.
    /// </summary>
    private float desiredHotSpotAlpha = 0f;

    /// <summary>
    /// Set by CreateHotSpotManager to the button it just made, and read right after that call when
    /// the button is appended to hotSpotButtons.
    /// </summary>
    private GUIHierarchyButton hotSpotButton;
    private SoldarelHotSpotManager hotSpotManager;

    private InfoStruct textInfo = new InfoStruct();

    private GUIHierarchyManager manager;

    /// <summary>
    /// True while the label counts as shown; the info page is opened only when this changes from
    /// false to true.
    /// </summary>
    private bool isShown = false;
    private bool hotSpotsCreated = false;

    /// <summary>
    /// Game state and active flag recorded at the last switch, so button activation in HotSpot mode
    /// is recomputed only when one of them changes.
    /// </summary>
    private SoldarelText2DGameState lastGameState;
    private bool lastActive = false;

    /// <summary>
    /// Event data of the last forwarded pointer down, stored whether or not it was passed on to
    /// OnPointerDown.
    /// </summary>
    public PointerEventData pointerDownEventData = null;

    // init

    public virtual void Start()
    {



    }

    // update

    public virtual void UpdateHotSpotButtonPosition(GUIHierarchyButton hotSpotButton, Vector3 position)
    {

        // Projects a world position through the current camera and divides the screen pixels by
        // the manager's desiredSkinSize to get the button's local position; for example screen x
        // 800 with desiredSkinSize 2 gives local x 400. The existing z is kept, and without a
        // camera or a manager the position is left unchanged.
        if (manager == null)
        {

            manager = FindObjectOfType<GUIHierarchyManager>();

        }

        if (hotSpotButton != null)
        {

            currentCamera = k.cameraManager.GetCurrentCamera();

            Vector3 pos = hotSpotButton.rectTransform.localPosition;

            if (currentCamera != null && manager != null)
            {

                hotSpotScreenPosition = currentCamera.GetComponent<Camera>().WorldToScreenPoint(position);

                pos.x = hotSpotScreenPosition.x / manager.desiredSkinSize;
                pos.y = hotSpotScreenPosition.y / manager.desiredSkinSize;

            }

            hotSpotButton.rectTransform.localPosition = pos;

        }
    }

    public virtual void Update()
    {

        int i = 0;

        if (guiHierarchyText2D != null && guiHierarchyText2D.hint != null)
        {

            // Runs only while the hint sits under another parent, so the reparenting and its 20 by
            // 20 layout, which ignores the parent's layout group, are applied once per move.
            if (guiHierarchyText2D.hint.rectTransform.parent != guiHierarchyText2D.textButton.rectTransform)
            {

                guiHierarchyText2D.hint.SetParent(guiHierarchyText2D.textButton.rectTransform);
                guiHierarchyText2D.hint.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

                GUIHierarchyElementLayoutElementSettings layoutSettings = new GUIHierarchyElementLayoutElementSettings();
                layoutSettings.ignoreLayout = true;
                layoutSettings.preferredWidth = 20f;
                layoutSettings.preferredHeight = 20f;
                guiHierarchyText2D.hint.SetLayoutElement(layoutSettings);
                guiHierarchyText2D.hint.SetEmptyImage(true);
                guiHierarchyText2D.hint.imageData = null;
                guiHierarchyText2D.hint.image.sprite = null;

            }

        }

        // handle hotspot visibility (pulsing)

        if (animateHotSpotAlpha == true)
        {

            // Traced from hotSpotAlpha 0: a target of 0 snaps the alpha to 1 and sets the target
            // to 1, on the next frame the target becomes 0, and the lerp then fades downward; the
            // result is a sawtooth that jumps to 1 and eases toward 0.
            if (hotSpotAlpha < hotSpotAlphaEpsilon || 1f - hotSpotAlpha < hotSpotAlphaEpsilon)
            {

                if (desiredHotSpotAlpha == 0f)
                {

                    hotSpotAlpha = 1f;
                    desiredHotSpotAlpha = 1f;

                }
                else if (desiredHotSpotAlpha == 1f)
                {

                    desiredHotSpotAlpha = 0f;

                }

            }

            // Each frame closes Time.deltaTime times hotSpotPulseSpeed of the gap; at 60 fps and
            // 1.75 that is about 2.9 percent, so fading from 1 to below 0.01 takes roughly 155
            // frames, about 2.6 seconds.
            hotSpotAlpha = Mathf.Lerp(hotSpotAlpha, desiredHotSpotAlpha, Time.deltaTime * hotSpotPulseSpeed);

        }
        else
        {

            hotSpotAlpha = 1f;

        }

        // Hotspot buttons are positioned and faded only once the text button and its label exist.
        if (guiHierarchyText2D != null && guiHierarchyText2D.textButton != null && guiHierarchyText2D.textButton.label != null)
        {

            // update hotspots

            for (i = 0; i < hotSpotButtons.Length; i++)
            {

                if (hotSpotButtons[i] != null)
                {

                    if (i < soldarelText2D.hotSpots.Length)
                    {

                        UpdateHotSpotButtonPosition(hotSpotButtons[i], soldarelText2D.hotSpots[i].position);

                    }

                    if (guiHierarchyText2D != null)
                    {

                        // Capping at the label's visibility minus 0.001 keeps each button slightly
                        // below its label, so a fully visible label gives at most 0.999 and a
                        // hidden label gives a negative value.
                        hotSpotButtons[i].visibility = Mathf.Min(hotSpotAlpha, guiHierarchyText2D.textButton.label.visibility - 0.001f);

                    }

                }

            }

        }

        if (soldarelText2D != null)
        {

            if (dragging == true)
            {

                // While the pointer is held, a zero delta goes to the label every frame, in
                // addition to the real deltas from OnDrag.
                soldarelText2D.AddDragDelta(Vector3.zero);

            }

            // start

            if (guiHierarchyText2D == null)
            {

                // On the first frame with a label, its GUI element is fetched and given a
                // background padding of 22 left and right and 16 top and bottom, once.
                guiHierarchyText2D = soldarelText2D.GetGUIHierarchyText2D();

                guiHierarchyText2D.SetDefaultBackgroundPadding(new RectOffset(22, 22, 16, 16));

            }

            // update

            if (guiHierarchyText2D != null)
            {

                guiHierarchyText2D.enabled = true;

                if (guiHierarchyText2D.textButton != null && guiHierarchyText2D.textButton.label != null && guiHierarchyText2D.selection != null)
                {

                    if (soldarelText2D.gameMode == SoldarelText2DGameMode.Target)
                    {

                        guiHierarchyText2D.SetSelectedState(TextSelectedState.Normal);

                        // In Target mode the selection shows only while the label's target is free
                        // and the label has any visibility.
                        if (soldarelText2D.IsGameTargetFree() == true && guiHierarchyText2D.textButton.label.visibility > 0f)
                        {

                            guiHierarchyText2D.selection.visibility = 1f;

                        }
                        else
                        {

                            guiHierarchyText2D.selection.visibility = 0f;

                        }

                    }

                    if (soldarelText2D.gameMode == SoldarelText2DGameMode.HotSpot)
                    {

                        if (guiHierarchyText2D.textButton.horizontalLayoutGroup != null)
                        {

                            // HotSpot mode removes all padding from the text button's horizontal
                            // layout.
                            guiHierarchyText2D.textButton.horizontalLayoutGroup.padding = new RectOffset(0, 0, 0, 0);

                        }

                    }

                }

            }

        }

        // handle raycast blocking

        if (canvasGroup == null)
        {

            // The component is only looked up on this frame; the raycast and alpha handling waits
            // for the next frame.
            canvasGroup = gameObject.GetComponent<CanvasGroup>();

        }
        else
        {

            // raycast block
            if (soldarelText2D.gameMode == SoldarelText2DGameMode.Target)
            {

                // Target mode lets pointer events pass through the label.
                canvasGroup.interactable = false;
                canvasGroup.blocksRaycasts = false;

            }
            else
            {

                // With the info page in use, interaction is left to the alpha block below, which
                // turns it off.
                if (soldarelText2D.useInfoPage == false)
                {

                    canvasGroup.interactable = true;
                    canvasGroup.blocksRaycasts = true;

                }

            }

            // alpha

            bool hintsVisible = false;

            // Any hotspot manager that is not Inactive makes the label count as visible; with no
            // managers, the label's own active flag decides.
            if (hotSpotManagers.Length > 0)
            {

                for (i = 0; i < hotSpotManagers.Length; i++)
                {

                    if (hotSpotManagers[i] != null && hotSpotManagers[i].GetState() != SoldarelHotSpotManagerState.Inactive)
                    {

                        hintsVisible = true;

                        break;

                    }

                }

            }
            else
            {

                hintsVisible = guiHierarchyText2D.IsActive();

            }

            if (hintsVisible == true && guiHierarchyText2D.IsActive() == true)
            {

                if (soldarelText2D.useInfoPage == true)
                {

                    // The info page is filled and opened only on the first frame of a showing;
                    // later frames just keep the label itself invisible.
                    if (isShown == false)
                    {

                        textInfo.id = name;
                        textInfo.label.Set(soldarelText2D.label);

                        k.infoPage.SetInfo(textInfo);

                        kGlobals.pageId = "info";
                        k.control.SetPage("info", true);

                        Debug.Log("<color=white>" + guiHierarchyText2D.name + " k.control.SetPage('info', true);  </color>");

                    }

                    canvasGroup.interactable = false;
                    canvasGroup.blocksRaycasts = false;

                    // The label is hidden and ignores input while its content is on the info page.
                    canvasGroup.alpha = 0f;

                }
                else
                {

                    canvasGroup.alpha = 1f;

                }

                isShown = true;

            }
            else
            {

                // Hidden labels are always transparent; only with the info page are they also made
                // non-interactive.
                if (soldarelText2D.useInfoPage == true)
                {

                    canvasGroup.interactable = false;
                    canvasGroup.blocksRaycasts = false;

                    canvasGroup.alpha = 0f;

                }
                else
                {

                    canvasGroup.alpha = 0f;

                }

                isShown = false;

            }


        }

        if (guiHierarchyLayoutDefault == null)
        {

            guiHierarchyLayoutDefault = FindObjectOfType<GUIHierarchyLayoutDefault>();

        }

        // Hotspot managers are created once, when the label has hotspots and none exist yet.
        // Entries that fail the checks are skipped, which can shift indices against
        // soldarelText2D.hotSpots.
        if (soldarelText2D.hotSpots.Length > 0 && hotSpotButtons.Length == 0)
        {

            for (i = 0; i < soldarelText2D.hotSpots.Length; i++)
            {

                if (guiHierarchyLayoutDefault != null && guiHierarchyText2D != null && soldarelText2D != null && soldarelText2D.hotSpots[i] != null)
                {
                    // The index as text names the new button and manager, and the call leaves the
                    // new button in the hotSpotButton field, which is appended below alongside the
                    // manager.
                    hotSpotManager = CreateHotSpotManager(i + "");

                    hotSpotManagers = hotSpotManagers.Concat(new SoldarelHotSpotManager[] { hotSpotManager }).ToArray();
                    hotSpotButtons = hotSpotButtons.Concat(new GUIHierarchyButton[] { hotSpotButton }).ToArray();

                }

            }

        }

        for (i = 0; i < hotSpotManagers.Length; i++)
        {

            if (hotSpotManagers[i] != null && hotSpotManagers[i].canvasGroup != null && hotSpotManagers[i].hotSpotButton != null)
            {

                // Each manager takes the visibility of its own hotspot button.
                hotSpotManagers[i].canvasGroup.alpha = hotSpotManagers[i].hotSpotButton.visibility;

            }

        }
        
        // hot spot logic test

        if (soldarelText2D.gameMode == SoldarelText2DGameMode.HotSpot)
        {

            if (hotSpotsCreated == false)
            {

                // The three quiz managers are made once; forcing their button visibility to 1 and
                // deactivating their GameObjects means SetActive alone decides which one shows.
                unsetHotSpot = CreateHotSpotManager("unset");
                correctHotSpot = CreateHotSpotManager("correctHotSpot");
                correctHotSpot.SetColor(Color.green);
                wrongHotSpot = CreateHotSpotManager("wrongHotSpot");
                wrongHotSpot.SetColor(Color.red);

                unsetHotSpot.hotSpotButton.visibility = 1f;
                correctHotSpot.hotSpotButton.visibility = 1f;
                wrongHotSpot.hotSpotButton.visibility = 1f;

                unsetHotSpot.hotSpotButton.gameObject.SetActive(false);
                correctHotSpot.hotSpotButton.gameObject.SetActive(false);
                wrongHotSpot.hotSpotButton.gameObject.SetActive(false);

                hotSpotsCreated = true;

            }

            if (unsetHotSpot != null && correctHotSpot != null && wrongHotSpot != null)
            {

                // The quiz hotspots fade with the text element's canvas group.
                unsetHotSpot.canvasGroup.alpha = guiHierarchyText2D.canvasGroup.alpha;
                correctHotSpot.canvasGroup.alpha = guiHierarchyText2D.canvasGroup.alpha;
                wrongHotSpot.canvasGroup.alpha = guiHierarchyText2D.canvasGroup.alpha;

                // Activation changes only when the game state or the label's active flag differs
                // from the last switch, not every frame.
                if (soldarelText2D.gameState != lastGameState || lastActive != guiHierarchyText2D.IsActive())
                {

                    if (soldarelText2D.gameState == SoldarelText2DGameState.None || guiHierarchyText2D.IsActive() == false)
                    {

                        // everything hidden

                        guiHierarchyText2D.textButton.gameObject.SetActive(false);
                        unsetHotSpot.hotSpotButton.gameObject.SetActive(false);
                        correctHotSpot.hotSpotButton.gameObject.SetActive(false);
                        wrongHotSpot.hotSpotButton.gameObject.SetActive(false);

                    }
                    else if (soldarelText2D.gameState == SoldarelText2DGameState.Text)
                    {

                        // text button visible, hotspots hidden

                        guiHierarchyText2D.textButton.gameObject.SetActive(true);
                        unsetHotSpot.hotSpotButton.gameObject.SetActive(false);
                        correctHotSpot.hotSpotButton.gameObject.SetActive(false);
                        wrongHotSpot.hotSpotButton.gameObject.SetActive(false);

                    }
                    else if (soldarelText2D.gameState == SoldarelText2DGameState.UnsetHotSpot || soldarelText2D.gameState == SoldarelText2DGameState.PairedHotSpot)
                    {

                        // unset hotspot visible, text button hidden

                        guiHierarchyText2D.textButton.gameObject.SetActive(false);
                        unsetHotSpot.hotSpotButton.gameObject.SetActive(true);
                        if (soldarelText2D.gameState == SoldarelText2DGameState.PairedHotSpot)
                        {
                            // A paired hotspot still shows the unset button, but with its manager
                            // Inactive, whereas an unset one is Active.
                            unsetHotSpot.state = SoldarelHotSpotManagerState.Inactive;
                        }
                        else
                        {
                            unsetHotSpot.state = SoldarelHotSpotManagerState.Active;
                        }
                        correctHotSpot.hotSpotButton.gameObject.SetActive(false);
                        wrongHotSpot.hotSpotButton.gameObject.SetActive(false);

                    }
                    else if (soldarelText2D.gameState == SoldarelText2DGameState.CorrectHotSpot)
                    {

                        // correct hotspot visible, text button / unset hotspot hidden

                        guiHierarchyText2D.textButton.gameObject.SetActive(false);
                        unsetHotSpot.hotSpotButton.gameObject.SetActive(false);
                        correctHotSpot.hotSpotButton.gameObject.SetActive(true);
                        wrongHotSpot.hotSpotButton.gameObject.SetActive(false);

                    }
                    else if (soldarelText2D.gameState == SoldarelText2DGameState.WrongHotSpot)
                    {

                        // wrong hotspot visible, text button / unset hotspot hidden

                        guiHierarchyText2D.textButton.gameObject.SetActive(false);
                        unsetHotSpot.hotSpotButton.gameObject.SetActive(false);
                        correctHotSpot.hotSpotButton.gameObject.SetActive(false);
                        wrongHotSpot.hotSpotButton.gameObject.SetActive(true);

                    }

                    // Both values are recorded even when no branch above matched, so such a state
                    // counts as handled until it changes again.
                    lastGameState = soldarelText2D.gameState;
                    lastActive = guiHierarchyText2D.IsActive();

                }

                // All three quiz buttons follow the label's own world position, whichever one is
                // active.
                UpdateHotSpotButtonPosition(unsetHotSpot.hotSpotButton, soldarelText2D.transform.position);
                UpdateHotSpotButtonPosition(correctHotSpot.hotSpotButton, soldarelText2D.transform.position);
                UpdateHotSpotButtonPosition(wrongHotSpot.hotSpotButton, soldarelText2D.transform.position);

            }

        }

    }

    public bool HasHotSpotButton(GUIHierarchyButton _button)
    {

        int i = 0;

        // The three quiz buttons are checked only once all three exist; the per-hotspot buttons
        // are checked after them.
        if (unsetHotSpot != null && correctHotSpot != null && wrongHotSpot != null)
        {

            if (unsetHotSpot.hotSpotButton == _button)
            {

                return true;

            }

            if (correctHotSpot.hotSpotButton == _button)
            {

                return true;

            }

            if (wrongHotSpot.hotSpotButton == _button)
            {

                return true;

            }

        }

        for (i = 0; i < hotSpotButtons.Length; i++)
        {

            if (_button == hotSpotButtons[i])
            {

                return true;

            }

        }

        return false;

    }
    public SoldarelHotSpotManager CreateHotSpotManager(string postfix)
    {

        hotSpotButton = guiHierarchyText2D.GetManager().CreateGUIHierarchyButton("hotSpotButton_" + postfix, guiHierarchyLayoutDefault.text2DWrapper.rectTransform, "", "EMPTY");

        GUIHierarchyElementLayoutGroupSettings layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        hotSpotButton.iconPadding.SetHorizontalLayoutGroup(layoutGroupSettings);

        GUIHierarchyElementLayoutElementSettings layoutSettings = new GUIHierarchyElementLayoutElementSettings();
        layoutSettings.minWidth = 60f;
        layoutSettings.minHeight = 60f;
        hotSpotButton.icon.SetLayoutElement(layoutSettings);

        // The button starts invisible with an empty image; Update later sets its visibility from
        // the pulse.
        hotSpotButton.visibility = 0f;
        hotSpotButton.SetEmptyImage(true);

        // Clicks on the button are reported to the label's GameObject.
        hotSpotButton.SetClickCallbackObject(soldarelText2D.gameObject);

        // Without a prototype only the button is made; otherwise the manager is instantiated from
        // the prototype, starts transparent, and keeps a reference to its button.
        if (soldarelText2D != null && soldarelText2D.soldarelText2DManager != null && soldarelText2D.soldarelText2DManager.hotSpotPrototype != null)
        {

            hotSpotManager = Instantiate(soldarelText2D.soldarelText2DManager.hotSpotPrototype).GetComponent<SoldarelHotSpotManager>();
            hotSpotManager.name = "hotSpotManager_" + postfix;
            hotSpotManager.canvasGroup.alpha = 0f;
            hotSpotManager.hotSpotButton = hotSpotButton;

            RectTransform rt = hotSpotManager.gameObject.GetComponent<RectTransform>();

            if (rt != null)
            {

                rt.SetParent(hotSpotButton.icon.rectTransform);
                rt.localPosition = Vector3.zero;
                rt.localEulerAngles = Vector3.zero;
                rt.localScale = Vector3.one;

                // Anchors spanning 0 to 1 with a zero size delta stretch the manager over the
                // whole icon rect.
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = Vector2.one;

                rt.anchoredPosition = Vector2.zero;
                rt.sizeDelta = Vector2.zero;

                rt.pivot = new Vector2(0.5f, 0.5f);

            }

        }

        return hotSpotManager;

    }

    public virtual void SetSoldarelText2D(SoldarelText2D _soldarelText2D)
    {

        // set

        soldarelText2D = _soldarelText2D;

    }

    // drag

    public virtual void OnDrag(PointerEventData eventData)
    {

        if (soldarelText2D != null)
        {

            // The pointer delta in screen pixels, widened to a Vector3 with z 0.
            soldarelText2D.AddDragDelta((Vector3)eventData.delta);

        }

    }

    // passon

    public virtual void PassOnPointerDown(object[] _params)
    {

        // Expects the event data at index 0 and the sending button at index 1; other types make
        // the casts throw.
        PointerEventData eventData = (PointerEventData)_params[0];
        GUIHierarchyButton sender = (GUIHierarchyButton)_params[1];

        if (sender != this)
        {

            OnPointerDown(eventData);

        }

        // Stored for every forwarded down event, after any call to OnPointerDown.
        this.pointerDownEventData = eventData;

    }

    public virtual void PassOnPointerUp(object[] _params)
    {

        PointerEventData eventData = (PointerEventData)_params[0];
        GUIHierarchyButton sender = (GUIHierarchyButton)_params[1];

        if (sender != this)
        {

            OnPointerUp(eventData);

        }

    }

    // override

    public virtual void OnPointerClick(PointerEventData eventData)
    {

        // empty

    }
    public virtual void OnPointerEnter(PointerEventData eventData)
    {

        // empty

    }
    public virtual void OnPointerExit(PointerEventData eventData)
    {

        // empty

    }
    public virtual void OnPointerUp(PointerEventData eventData)
    {

        // Down and up bracket the period in which Update sends zero drag deltas to the label.
        dragging = false;

    }
    public virtual void OnPointerDown(PointerEventData eventData)
    {

        dragging = true;

    }

}
