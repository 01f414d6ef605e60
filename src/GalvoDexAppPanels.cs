/*
 * Manages the app's UI panels and back navigation. Panels listed up front (storedPanels) and
 * panels registered at runtime (tempPanels) are found by object name. activePanels records which
 * ones are shown, and historyStack records the order they were opened in. Name-based requests go
 * through the PanelTransitionByName overloads, which check isTransitioning and the loading state,
 * then run the PanelTransition coroutine. That coroutine applies panelBehaviour by animating other
 * active panels out first, then calls DoPanelTransition, which drives a GalvoDexAppAnimation fade
 * or float and updates activePanels and the history. isTransitioning is raised when a transition
 * starts and cleared later by TransitionFinishedCallback or by the LateUpdate poll. PanelHistory
 * walks back through the stack, and SetPanel shows or hides sandwich-menu buttons and resizes
 * their holder.
 */
using System;
using System.Linq;
using System.Xml.XPath;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Debug = RenderSharp.Debug;

[Serializable]
public class GalvoDexAppPanels : MonoBehaviour
{
    /// <summary>
    /// Panels configured in the scene. Awake fills in each one's id and starting position from its
    /// object.
    /// </summary>
    public _Panel[] storedPanels = new _Panel[] { };
    /// <summary>
    /// Panels added at runtime by AddPanelTransition. Name lookups search these after storedPanels,
    /// so a temp panel whose object has the same name as a stored one wins.
    /// </summary>
    public _Panel[] tempPanels = new _Panel[] { };
    /// <summary>
    /// Panels currently shown. DoPanelTransition appends to it when a panel goes in and removes
    /// from it when a panel goes out. An empty array also makes PanelTransition reset historyStack.
    /// </summary>
    public _Panel[] activePanels = new _Panel[] { };
    [Space(10)]
    public _Panel[] historyStack = new _Panel[] { };
    [HideInInspector]
    public string additionalProperties;

    /// <summary>
    /// When set, SetPanel logs the button counts and the new holder height.
    /// </summary>
    public bool logMenuSetResults;

    [Space(10)]
    public bool isTransitioning;
    /// <summary>
    /// Stays true while exclusive mode is closing other panels before showing the new one, so the
    /// parameterless IsPanelActive reports a panel even if activePanels is briefly empty.
    /// </summary>
    public bool panelPromise = false;
    /// <summary>
    /// Default animation and wait time, used for any panel whose animationTimeOverride is 0.
    /// </summary>
    public float globalAnimTime;
    /// <summary>
    /// Shortens the wait after each closing panel to 0.05 s and marks that panel fastChange, which
    /// shortens its own animation.
    /// </summary>
    public bool fastChangingTime;

    public PanelBehaviourType panelBehaviour;

    /// <summary>
    /// Wait time shared by the close loops in PanelTransitionAllOut and PanelTransition.
    /// </summary>
    private float waitTime;
    private GalvoDexAppAnimation anim;
    /// <summary>
    /// Time accumulated since the last poll, compared against _delay in LateUpdate.
    /// </summary>
    private float _timer = 0f;
    private float _delay = 1f;

    /// <summary>
    /// Appends p unless it is already on top. When the stack already has four or more entries, the
    /// oldest is dropped first. For example, pushing E onto [A,B,C,D] gives [B,C,D,E], while
    /// pushing D gives [B,C,D] because the trim happens before the duplicate check. CleanArray also
    /// drops entries whose object has been destroyed.
    /// </summary>
    public virtual void Push(_Panel p)
    {
        if (historyStack.Length < 4)
        {
            if (historyStack.Length == 0 || historyStack[historyStack.Length - 1] != p) // Be hívom ezt ha nincs Panel a stackbe vagy ugyanazt hívja meg kétszer
            {
                historyStack = historyStack.Concat<_Panel>(new _Panel[] { p }).ToArray();
            }
        }
        else
        {
            historyStack[0] = null;
            historyStack = CleanArray(historyStack);
            if (historyStack.Length == 0 || historyStack[historyStack.Length - 1] != p)
            {
                historyStack = historyStack.Concat<_Panel>(new _Panel[] { p }).ToArray();
            }
        }
    }

    /// <summary>
    /// Returns the entry below the top and removes both it and the top. PanelHistory then
    /// transitions the returned panel in, and DoPanelTransition pushes it back. For example,
    /// [A,B,C] returns B and leaves [A], and showing B makes it [A,B]. At least two entries are
    /// required, which PanelHistory checks before calling.
    /// </summary>
    public virtual _Panel Pop()
    {
        // Level 2 be hívom meg ha stackben van parent.
        // Szóval ha le akarok vonni a stackből akkor azt a stuációban vonok le amikor az utolsó pontos előtti elem a stackbe parent.
        // Ha tehát a parent van tehát alulról a 0ik pont amire le akarok vonni pop mindig a stack Lengt - 2ik szintet adom vissza.

        _Panel p = historyStack[historyStack.Length - 2];

        // Clear array
        historyStack[historyStack.Length - 1] = null;
        historyStack[historyStack.Length - 2] = null;
        historyStack = CleanArray(historyStack);

        return p;
    }

    public virtual void AddToHistoryStack(string name)
    {
        Push(GetPanelByName(name));
    }

    /// <summary>
    /// Inserts the named panel at the bottom of the stack, ahead of all existing entries, unless it
    /// is already there. No size limit is applied here, so the stack can briefly hold five entries
    /// until the next Push trims it.
    /// </summary>
    public virtual void AddToHistoryStackAsParent(string name)
    {
        _Panel[] newPanels = new _Panel[] { };
        newPanels = newPanels.Concat<_Panel>(new _Panel[] { GetPanelByName(name) }).ToArray();
        if (newPanels.Length != 0)
        {
            if (historyStack.Length == 0 || historyStack[0] != newPanels[0])
            { // Ha nincs még parent legyen akkor betoljuk, máshova biztos nem jó.
                for (int i = 0; i < historyStack.Length; i++)
                {
                    newPanels = newPanels.Concat<_Panel>(new _Panel[] { historyStack[i] }).ToArray();
                }
                historyStack = newPanels;
            }
        }
    }

    /// <summary>
    /// Searches from the top and removes only the most recent occurrence of the panel.
    /// </summary>
    void RemovePanelFromHistroy(_Panel panel)
    {
        for (int i = historyStack.Length - 1; i >= 0; i--)
        {
            if (historyStack[i] == panel)
            {
                historyStack[i] = null;
                break;
            }
        }
        historyStack = CleanArray(historyStack);
    }

    public virtual void Awake()
    {
        // A startingPosition of exactly zero counts as unset, so it is taken from the object's
        // current local position. The object name becomes the id used to build the Init, Close and
        // TransitionFinished message names.
        foreach (_Panel p in storedPanels)
        {
            if (p._obj)
            {
                if (p.startingPosition == new Vector3(0f, 0f, 0f))
                {
                    p.startingPosition = p._obj.transform.localPosition;
                }
                p.id = p._obj.name;
            }
            else
            {
                Debug.Log("Hiányzik a panel objectje");
            }
        }
    }

    /// <summary>
    /// While a transition is flagged, calls IsTransitioning once every _delay seconds so the flag
    /// clears even without a callback. Subtracting _delay instead of resetting keeps the cadence
    /// steady. For example, at 1.02 s the poll runs and 0.02 s carries over.
    /// </summary>
    public virtual void LateUpdate()
    {
        if (isTransitioning)
        {
            _timer += Time.deltaTime;
            if (_timer > _delay)
            {
                IsTransitioning();
                _timer -= _delay;
            }
        }
    }

    /// <summary>
    /// Returns null when no panel matches. The tempPanels search runs second, so a temp match
    /// replaces a stored one.
    /// </summary>
    public virtual _Panel GetPanelByName(string _s)
    {
        _Panel retVal = null;
        foreach (_Panel p in storedPanels)
        {
            if (p._obj.name == _s)
            {
                retVal = p;
                break;
            }
        }
        foreach (_Panel temp in tempPanels)
        {
            if (temp._obj.name == _s)
            {
                retVal = temp;
                break;
            }
        }
        return retVal;
    }
    // Hozzáadja az összes objectet a panels arrayhoz
    public virtual void AddPanelTransition(GameObject _object, AnimType _animType, AnimDirection _direction, float _animationTimeOverride, bool _ignorePanelBehaviour, bool _hasItsOwnAnim, int _priority)
    {
        AddPanelTransition(ActionType.Toggle, _object, _animType, _direction, _animationTimeOverride, _ignorePanelBehaviour, _hasItsOwnAnim, _priority);
    }

    /// <summary>
    /// Registers the object as a temp panel only if neither list already holds it, then starts a
    /// transition by its name. The transition is always a toggle. _action only decides whether the
    /// loading check applies, and ActionType.In is the one case where the request is refused while
    /// the manager is loading.
    /// </summary>
    public virtual void AddPanelTransition(ActionType _action, GameObject _object, AnimType _animType, AnimDirection _direction, float _animationTimeOverride, bool _ignorePanelBehaviour, bool _hasItsOwnAnim, int _priority)
    {
        bool _canAddPanel = true;
        foreach (_Panel temp in tempPanels)
        {
            if (temp._obj == _object)
            {
                _canAddPanel = false;
            }
        }
        foreach (_Panel panel in storedPanels)
        {
            if (panel._obj == _object)
            {
                _canAddPanel = false;
            }
        }
        if (_canAddPanel)
        {
            tempPanels = tempPanels.Concat<_Panel>(new _Panel[] { new _Panel(_object, _animType, _direction, _animationTimeOverride, _ignorePanelBehaviour, _hasItsOwnAnim, _priority) }).ToArray();
        }
        PanelTransitionByName(_object.name, _action != ActionType.In);
    }

    /// <summary>
    /// Entry point for user-triggered requests: these are refused while the manager is loading.
    /// </summary>
    public virtual void PanelTransitionByName(string _name)
    {
        PanelTransitionByName(_name, false);
    }

    /// <summary>
    /// A request that carries a reason is treated as coming from code, but this overload still
    /// refuses it while loading.
    /// </summary>
    public virtual void PanelTransitionByName(string _name, string reason)
    {
        if (!isTransitioning && !app.manager.IsLoading())
        {
            PanelTransitionByName(_name, true, reason);
        }
    }

    /// <summary>
    /// With _isCalledFromCode true the loading state is ignored. Only an ongoing transition blocks
    /// the request.
    /// </summary>
    public virtual void PanelTransitionByName(string _name, bool _isCalledFromCode)
    {
        if (!isTransitioning && (!app.manager.IsLoading() || _isCalledFromCode))
        {
            PanelTransitionByName(_name, _isCalledFromCode, string.Empty);
        }
    }

    public virtual void PanelTransitionByName(string _name, bool _isCalledFromCode, string reason)
    {
        if (!isTransitioning && (!app.manager.IsLoading() || _isCalledFromCode))
        {
            StartCoroutine(PanelTransitionByName(_name, ActionType.Toggle, reason));
        }
    }

    /// <summary>
    /// When offline, only panels that app.offline allows may open. Any other panel shows the
    /// offline dialog and stops. The lookup prefers a tempPanels match over a storedPanels one.
    /// </summary>
    public virtual IEnumerator PanelTransitionByName(string _name, ActionType _action, string reason)
    {
        if (!app.server.internet.online)
        {
            if (!app.offline.IsPanelAllowed(_name))
            {
                app.offline.ShowOfflineDialog();
                yield break;
            }
        }

        if (!isTransitioning)
        {
            _Panel panel = null;
            if (storedPanels != null || tempPanels != null)
            {
                if (storedPanels != null)
                {
                    foreach (_Panel p in storedPanels)
                    {
                        if (p._obj.name == _name)
                        {
                            panel = p;
                            break;
                        }
                    }
                }
                if (tempPanels != null)
                {
                    foreach (_Panel tempPanel in tempPanels)
                    {
                        if (tempPanel._obj.name == _name)
                        {
                            panel = tempPanel;
                            break;
                        }
                    }
                }
            }


            // Toggling a panel that is already shown acts as a back press through PanelHistory
            // rather than hiding just that panel.
            if (IsPanelActive(panel) && _action == ActionType.Toggle)
            {
                PanelHistory();
            }
            else
            {
                yield return StartCoroutine(PanelTransition(panel, _action, reason));
            }
        }
    }

    /// <summary>
    /// Hides every active panel one after another. Each one sends its Close callback and waits its
    /// own time (the override, or globalAnimTime when the override is 0). History is cleared only
    /// if something was active.
    /// </summary>
    public virtual IEnumerator PanelTransitionAllOut()
    {
        // suppose we always needs to hide panels
        if (!isTransitioning && activePanels.Length != 0)
        {
            foreach (_Panel panel in activePanels)
            {
                _Panel tempPanel = panel;
                if (tempPanel != null && tempPanel.animationTimeOverride == 0f)
                {
                    waitTime = globalAnimTime;
                }
                else
                {
                    waitTime = tempPanel.animationTimeOverride;
                }
                yield return StartCoroutine(DoPanelTransition(tempPanel, ActionType.Out));
                CallPanelClose(tempPanel);
                yield return new WaitForSeconds(waitTime);
            }
            historyStack = new _Panel[] { };
        }
        yield return null;
    }

    public virtual IEnumerator PanelTransition(_Panel _panel, ActionType _action, string reason)
    {
        float _waitTime = 0f;
        bool canProcessTransition = true;

        // An In request for a panel already shown, or an Out request for one already hidden, is
        // dropped unless the panel ignores panel behaviour.
        if (_action == ActionType.In && IsPanelActive(_panel) && (_panel.ignorePanelBehaviour == false))
        {
            canProcessTransition = false;
        }
        if (_action == ActionType.Out && !IsPanelActive(_panel) && (_panel.ignorePanelBehaviour == false))
        {
            canProcessTransition = false;
        }
        //If we're NOT transitioning at the moment
        if (_panel != null && !isTransitioning && canProcessTransition)
        {
            isTransitioning = true;
            if (!_panel.init)
            {
                // InitializePanel only sets the init flag, so this runs once per panel.
                InitializePanel(_panel);
            }
            if (_panel.setPanel)
            {
                // Panels with setPanel have their menu buttons and holder size refreshed on every
                // transition.
                SetPanel(_panel);
            }
            // Clean out if doesn't have any panel inacitve
            // But needed for other functions
            if (activePanels.Length == 0)
            {
                // History only makes sense while something is on screen, so an empty activePanels
                // discards it before the new panel is pushed.
                historyStack = new _Panel[] { };
            }
            // Panels that don't manage their own animation get a fresh animation component each
            // time.
            if (!_panel.hasItsOwnAnim)
            {
                yield return StartCoroutine(PrePanelTransition(_panel));
            }
            if (_panel.anim != null)
            {
                // If panel ignores it's own behaviour or if the panel behaviour is simply set to free, we animate or call method by jumping over this whole shit.
                if (_panel.ignorePanelBehaviour || panelBehaviour == PanelBehaviourType.Free)
                {
                    yield return StartCoroutine(DoPanelTransition(_panel, _action));
                }
                else
                    if (panelBehaviour == PanelBehaviourType.Exclusive || panelBehaviour == PanelBehaviourType.None)
                {
                    if (activePanels.Length != 0)
                    { // Check for active panels waiting for their turn to animate out
                        // Other active panels close one at a time, each followed by its Close
                        // callback and a wait. For example, with globalAnimTime 0.3 and no
                        // override, each waits 0.3 s. With fastChangingTime set, each waits 0.05
                        // s.
                        foreach (_Panel panel in activePanels)
                        {
                            _Panel tempPanel = panel;
                            if (tempPanel != _panel) // Ignore the panel we're trying to pass in
                            {
                                panelPromise = true;
                                if (tempPanel.animationTimeOverride == 0f && fastChangingTime == false)
                                    waitTime = globalAnimTime;
                                else if (fastChangingTime == true)
                                {
                                    tempPanel.fastChange = true;
                                    waitTime = 0.05f;
                                }
                                else
                                    waitTime = tempPanel.animationTimeOverride;
                                yield return StartCoroutine(DoPanelTransition(tempPanel, ActionType.Out));
                                CallPanelClose(tempPanel);
                                yield return new WaitForSeconds(waitTime);
                                tempPanel.fastChange = false;
                            }
                        }
                    }
                    // The Init callback is sent only in this branch, after the other panels have
                    // gone and before the requested panel animates.
                    CallPanelInit(_panel);
                    yield return StartCoroutine(DoPanelTransition(_panel, _action));
                    panelPromise = false;
                }
                else
                    if (panelBehaviour == PanelBehaviourType.Priority)
                {
                    // Priority mode closes only active panels with the same priority number, sends
                    // no Close callback, and leaves panelPromise untouched.
                    foreach (_Panel loopedPanel in activePanels)
                    {
                        if (loopedPanel != _panel && loopedPanel.priority == _panel.priority)
                        {
                            if (loopedPanel.animationTimeOverride == 0f && fastChangingTime == false)
                                _waitTime = globalAnimTime;
                            else if (fastChangingTime == true)
                            {
                                loopedPanel.fastChange = true;
                                _waitTime = 0.05f;
                            }
                            else
                                _waitTime = loopedPanel.animationTimeOverride;
                            yield return StartCoroutine(DoPanelTransition(loopedPanel, ActionType.Out));
                            yield return new WaitForSeconds(_waitTime);
                        }
                    }
                    yield return StartCoroutine(DoPanelTransition(_panel, _action));
                }
            }
            // A non-empty reason is logged with its translation and shown as a toast for 5 (the
            // second PopToast argument), even when the panel had no animation to run.
            if (!string.IsNullOrEmpty(reason))
            {
                Debug.Log("Reason: " + reason + " Trans " + app.language.GetLanguageItem(reason));
                app.utilities.PopToast(reason, 5);
            }
        }
    }

    /// <summary>
    /// Gives the panel a fresh GalvoDexAppAnimation on a new GameObject. It is skipped for a panel
    /// with no object.
    /// </summary>
    private IEnumerator PrePanelTransition(_Panel _panel)
    {
        if (_panel != null && _panel._obj)
        {
            // Each call creates a separate root GameObject, and the panel's previous anim
            // reference is replaced.
            GameObject g = new GameObject();
            g.name = "galvoDexAnim";
            _panel.anim = g.AddComponent<GalvoDexAppAnimation>();
        }
        yield return null;
    }

    /// <summary>
    /// Builds the message name from the panel id. For example, id "Settings" gives "InitSettings".
    /// It goes to callbackObject when one is set, otherwise it is broadcast to this object and its
    /// children. Missing receivers are ignored.
    /// </summary>
    private void CallPanelInit(_Panel panel)
    {
        if (panel.hasInit)
        {
            if (panel.callbackObject != null)
            {
                panel.callbackObject.SendMessage("Init" + panel.id, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                gameObject.BroadcastMessage("Init" + panel.id, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Same routing as CallPanelInit with a "Close" prefix. It is sent only when the panel's
    /// hasClose flag is set.
    /// </summary>
    private void CallPanelClose(_Panel panel)
    {
        if (panel.hasClose)
        {
            if (panel.callbackObject != null)
            {
                panel.callbackObject.SendMessage("Close" + panel.id, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                gameObject.BroadcastMessage("Close" + panel.id, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    private IEnumerator DoPanelTransition(_Panel _panel, ActionType _action)
    {
        // These cleanup steps run only when the panel is going out, either explicitly or by
        // toggling while active.
        if (_action == ActionType.Out || (_action == ActionType.Toggle && IsPanelActive(_panel)))
        {
            NativeEditBox[] inputFields = _panel._obj.GetComponentsInChildren<NativeEditBox>(true);
            if (_panel.inputFieldClearOnHide)
            {
                foreach (InputField field in _panel._obj.GetComponentsInChildren<InputField>(true))
                {
                    field.text = string.Empty;
                }
                if (RenderPlayer.renderPlayer.playerMode == RenderPlayerMode.GalvoDex_Android)
                {
                    foreach (NativeEditBox input in inputFields)
                    {
                        input.SetTextNative("");
                    }
                }
            }
            if (_panel.scrollResetOnHide)
            {
                foreach (ScrollRect scroll in _panel._obj.GetComponentsInChildren<ScrollRect>(true))
                {
                    // Horizontal-only scrolls go back to their start edge, which is 1 in
                    // right-to-left languages and 0 otherwise. Vertical-only scrolls go to 1,
                    // their top. Scrolls that move both ways are left alone.
                    if (scroll.horizontal && !scroll.vertical)
                    {
                        if (app.language.isRTL)
                        {
                            scroll.horizontalNormalizedPosition = 1f;
                        }
                        else
                        {
                            scroll.horizontalNormalizedPosition = 0f;
                        }
                    }
                    else
                    {
                        if (scroll.vertical && !scroll.horizontal)
                        {
                            scroll.verticalNormalizedPosition = 1f;
                        }
                    }
                }
            }
            if (_panel.disableInputFields)
            {
                // The native edit boxes disabled here are switched back on by
                // TransitionFinishedCallback when the panel ends up shown and enableInputFields is
                // set.
                NativeEditBox[] _t = inputFields;
                foreach (NativeEditBox c in _t)
                {
                    c.enabled = false;
                }
            }
        }
        // Chooses the duration. For example, with globalAnimTime 0.3 and override 0.5 the result
        // is 0.5, or 0.1 while fastChange is set. With override 0 it is always 0.3.
        float animTime = globalAnimTime;
        if (_panel.animationTimeOverride != 0f && !_panel.fastChange)
        {
            animTime = _panel.animationTimeOverride;
        }
        else
        {
            if (_panel.animationTimeOverride != 0f && _panel.fastChange)
            {
                animTime = 0.1f;
            }
        }
        if (!_panel.anim)
        {
            yield return StartCoroutine(PrePanelTransition(_panel));
        }
        if (_panel != null && _panel._obj && _panel.anim)
        {
            if (_panel.animType == AnimType.Fade)
            {
                if (_action == ActionType.In)
                {
                    Push(_panel);
                    _panel.anim.Fade(_panel._obj, animTime, 1f, true);
                    activePanels = activePanels.Concat<_Panel>(new _Panel[] { _panel }).ToArray();
                }
                else
                {
                    if (_action == ActionType.Out)
                    {
                        _panel.anim.Fade(_panel._obj, animTime, 0f, true);
                        RemovePanel(_panel);
                    }
                    else
                    {
                        if (_action == ActionType.Toggle)
                        {
                            // The target alpha is the opposite of the current one. Alpha 1 gives 0
                            // (hide and remove), alpha 0 gives 1 (show and push). A partial alpha
                            // such as 0.4 gives 0.6 and counts as showing.
                            float _t = Mathf.Abs(_panel._obj.GetComponent<CanvasGroup>().alpha - 1f);
                            _panel.anim.Fade(_panel._obj, animTime, _t, true);
                            if (_t == 0f)
                            {
                                RemovePanel(_panel);
                            }
                            else
                            {
                                Push(_panel);
                                activePanels = activePanels.Concat<_Panel>(new _Panel[] { _panel }).ToArray();
                            }
                        }
                    }
                }
            }
            else
            {
                if (_panel.animType == AnimType.Float)
                {
                    if (_action == ActionType.In)
                    {
                        Push(_panel);
                        _panel.anim.Float(_panel._obj, animTime, _panel.direction.ToString(), 0f, _panel.startingPosition.x, 0f, true);
                        activePanels = activePanels.Concat<_Panel>(new _Panel[] { _panel }).ToArray();
                    }
                    else
                    {
                        if (_action == ActionType.Out)
                        {
                            _panel.anim.Float(_panel._obj, animTime, _panel.direction.ToString(), 0f, 0f, _panel.startingPosition.x, true);
                            RemovePanel(_panel);
                        }
                        else
                        {
                            if (_action == ActionType.Toggle)
                            {
                                // Position 0 counts as on screen after rounding x to one decimal.
                                // For example, x 0.04 rounds to 0.0 and hides, while 0.06 rounds
                                // to 0.1 and shows. activePanels is updated as each animation
                                // starts, so TransitionFinishedCallback later sees the target
                                // state.
                                if (Mathf.Round(_panel._obj.transform.localPosition.x * 10f) / 10f == 0f)
                                {
                                    RemovePanel(_panel);
                                    _panel.anim.Float(_panel._obj, animTime, _panel.direction.ToString(), 0f, 0f, _panel.startingPosition.x, true);
                                }
                                else
                                {
                                    if (Mathf.Round(_panel._obj.transform.localPosition.x * 10f) / 10f != 0f)
                                    {
                                        Push(_panel);
                                        activePanels = activePanels.Concat<_Panel>(new _Panel[] { _panel }).ToArray();
                                        _panel.anim.Float(_panel._obj, animTime, _panel.direction.ToString(), 0f, _panel.startingPosition.x, 0f, true);
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }
        AfterPanelTransition();
    }

    private void AfterPanelTransition()
    {
    }

    /// <summary>
    /// Removes the panel from activePanels. CleanArray also drops entries whose objects are gone.
    /// </summary>
    private void RemovePanel(_Panel _panel)
    {
        int _t = 0;
        for (_t = 0; _t < activePanels.Length; _t++)
        {
            if (activePanels[_t] == _panel)
            {
                activePanels[_t] = null;
                activePanels = CleanArray(activePanels);
            }
        }
    }

    /// <summary>
    /// Returns a new array in the same order without null entries or entries whose _obj has been
    /// destroyed. Unity's equality treats a destroyed object as null.
    /// </summary>
    private _Panel[] CleanArray(_Panel[] panels)
    {
        _Panel[] newPanels = new _Panel[] { };
        foreach (_Panel panel in panels)
        {
            if ((panel != null) && (panel._obj != null))
            {
                newPanels = newPanels.Concat<_Panel>(new _Panel[] { panel }).ToArray();
            }
        }
        return newPanels;
    }

    /// <summary>
    /// Only storedPanels animations are checked. A running temp-panel animation does not keep the
    /// flag set here.
    /// </summary>
    public virtual bool IsTransitioning()
    {
        foreach (_Panel panel in storedPanels)
        {
            if (panel.anim)
            {
                if (panel.anim.GetIsFading() || panel.anim.GetIsFloating())
                {
                    isTransitioning = true;
                    return true;
                }
            }
        }
        isTransitioning = false;
        return false;
    }

    /// <summary>
    /// Clears isTransitioning only when no GalvoDexAppAnimation in the scene is still fading or
    /// floating. The message sent is TransitionInFinished or TransitionOutFinished plus the id,
    /// chosen by whether the panel is now in activePanels. Objects that don't match any panel by
    /// name are ignored.
    /// </summary>
    public virtual void TransitionFinishedCallback(GameObject _g)
    {
        _Panel panel = null;
        if (_g)
        {
            panel = GetPanelByName(_g.name);
        }
        if (panel != null)
        {
            tempPanels = CleanArray(tempPanels);
            GalvoDexAppAnimation[] _t = FindObjectsOfType<GalvoDexAppAnimation>();
            bool canExit = true;
            foreach (GalvoDexAppAnimation anim in _t)
            {
                if (anim.GetIsFading() || anim.GetIsFloating())
                {
                    canExit = false;
                    break;
                }
            }
            if (canExit)
            {
                isTransitioning = false;
            }
            if (IsPanelActive(panel) && panel.enableInputFields)
            {
                NativeEditBox[] _t2 = _g.GetComponentsInChildren<NativeEditBox>(true);
                foreach (NativeEditBox c in _t2)
                {
                    c.enabled = true;
                }
            }
            if (panel.hasTransitionFinishedCallback)
            {
                string _s = string.Empty;
                if (IsPanelActive(panel))
                {
                    _s = "TransitionInFinished" + panel.id;
                }
                else
                {
                    _s = "TransitionOutFinished" + panel.id;
                }
                if (panel.callbackObject != null)
                {
                    panel.callbackObject.SendMessage(_s, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    gameObject.BroadcastMessage(_s, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    /// <summary>
    /// True when any panel is shown or an exclusive swap is in progress.
    /// </summary>
    public virtual bool IsPanelActive()
    {
        bool isPanelActive = false;
        if (activePanels.Length != 0 || panelPromise)
        {
            isPanelActive = true;
        }
        return isPanelActive;
    }

    /// <summary>
    /// Matches by object name. A panel whose object is missing counts as inactive.
    /// </summary>
    public virtual bool IsPanelActive(_Panel _p)
    {
        return _p._obj && IsPanelActive(_p._obj.name);
    }

    public virtual bool IsPanelActive(string name)
    {
        bool _b = false;
        foreach (_Panel panel in activePanels)
        {
            if (panel._obj.name == name)
            {
                _b = true;
                break;
            }
        }
        return _b;
    }
    public virtual bool IsPanelActive(GameObject _g)
    {
        bool _b = false;
        foreach (_Panel panel in activePanels)
        {
            if (panel._obj == _g)
            {
                _b = true;
                break;
            }
        }
        return _b;
    }

    /// <summary>
    /// User-triggered back, ignored while the manager is loading.
    /// </summary>
    public virtual void PanelHistory()
    {
        if (!app.manager.IsLoading())
        {
            PanelHistory(false);
        }
    }

    /// <summary>
    /// With an empty stack, this hides everything. If the top panel sets overrideDefaultBehaviour,
    /// only its Close callback is sent and the receiver handles navigation. Otherwise the previous
    /// entry is shown if the subscription allows it, or dropped and the check retried. For example,
    /// [A,B,C] with B premium-only for a free user becomes [A,C], then A is tested. A single entry
    /// closes everything and empties the stack.
    /// </summary>
    public virtual void PanelHistory(bool fromCode)
    {
        if (historyStack.Length != 0)
        {
            if (!isTransitioning)
            {
                if (historyStack[historyStack.Length - 1].overrideDefaultBehaviour)
                {
                    CallPanelClose(historyStack[historyStack.Length - 1]);
                }
                else
                {
                    if (historyStack.Length > 1)
                    {
                        if (IsPanelAccesLevelEligible(historyStack[historyStack.Length - 2]))
                        {
                            // Shown with In, so how the current panel leaves depends on
                            // panelBehaviour in PanelTransition.
                            StartCoroutine(PanelTransition(Pop(), ActionType.In, string.Empty));
                        }
                        else
                        {
                            RemovePanelFromHistroy(historyStack[historyStack.Length - 2]);
                            PanelHistory(true);
                        }
                    }
                    else
                    {
                        if (historyStack.Length == 1)
                        {
                            CallPanelClose(historyStack[historyStack.Length - 1]);
                            StartCoroutine(PanelTransitionAllOut());
                            historyStack = new _Panel[] { };
                        }
                    }
                }
            }
        }
        else
        {
            StartCoroutine(PanelTransitionAllOut());
        }
    }

    /// <summary>
    /// Only when nothing is recorded as active, adopts every stored panel whose object is active in
    /// the hierarchy. Returns whether any were found. History is not touched.
    /// </summary>
    public virtual bool CheckForPanels()
    {
        bool hasPanel = false;
        if (activePanels.Length == 0)
        {
            foreach (_Panel panel in storedPanels)
            {
                if (panel._obj.activeInHierarchy)
                {
                    activePanels = activePanels.Concat<_Panel>(new _Panel[] { panel }).ToArray();
                    hasPanel = true;
                }
            }
        }
        return hasPanel;
    }

    /// <summary>
    /// FreeUser panels are refused only while the subscription is still authenticating. PremiumUser
    /// panels need premiumUser, Authenticating panels need the authenticating state, and Free or
    /// any other level is always allowed.
    /// </summary>
    private bool IsPanelAccesLevelEligible(_Panel panel)
    {
        bool _b = true;
        if (panel.accessLevel == PanelAccessLevel.FreeUser)
        {
            if (app.manager.galvodexLoginInfo.subscriptionType == SubscriptionType.authenticating)
            {
                _b = false;
            }
        }
        else
        {
            if (panel.accessLevel == PanelAccessLevel.PremiumUser)
            {
                if (app.manager.galvodexLoginInfo.subscriptionType != SubscriptionType.premiumUser)
                {
                    _b = false;
                }
            }
            else
            {
                if (panel.accessLevel == PanelAccessLevel.Authenticating)
                {
                    if (app.manager.galvodexLoginInfo.subscriptionType != SubscriptionType.authenticating)
                    {
                        _b = false;
                    }
                }
                else
                {
                    if (panel.accessLevel == PanelAccessLevel.Free)
                    {
                        _b = true;
                    }
                }
            }
        }
        return _b;
    }

    /// <summary>
    /// Polls every 0.1 s until the transition flag clears.
    /// </summary>
    public virtual IEnumerator WaitForPanelTransitions()
    {
        while (isTransitioning)
        {
            yield return new WaitForSeconds(0.1f);
        }
        yield return null;
    }

    /// <summary>
    /// Counts buttons that were active before the update (baseButton) and after SetButton
    /// (activeButtons). On the first call, buttonSize becomes holder height divided by baseButton.
    /// For example, a 400-high holder with 5 active buttons gives 80, and if 3 stay visible the
    /// holder is resized to 240.
    /// </summary>
    public virtual void SetPanel(_Panel panel)
    {
        if (panel != null && panel._obj)
        {
            GameObject buttonHolder = m3DStatic.FindObject(panel._obj, "Bottom");
            GalvoDexAppSandwichMenuButton[] buttons = panel._obj.GetComponentsInChildren<GalvoDexAppSandwichMenuButton>(true);
            if (buttonHolder != null)
            {
                RectTransform r = buttonHolder.GetComponent<RectTransform>();

                int activeButtons = 0;
                int baseButton = 0;



                foreach (GalvoDexAppSandwichMenuButton b in buttons)
                {

                    if (b.gameObject.activeSelf)
                    {
                        baseButton++;
                    }

                    activeButtons += SetButton(b);
                }
                if (panel.buttonSize == 0f)
                {
                    panel.buttonSize = r.rect.height / baseButton;
                }
                if (logMenuSetResults)
                {
                    Debug.Log(panel._obj.name 
                    + " beállítva. " 
                    + "Eredeti aktív gomb: " 
                    + baseButton + ". " 
                    + "Új aktív gomb : " 
                    + activeButtons 
                    + ". Panel új mérete: " 
                    + panel.buttonSize * activeButtons);
                }

                // A zero divider is treated as unset and becomes 1.
                if (panel.divider == 0f)
                {
                    panel.divider = 1f;
                }

                if (panel.buttonSize * activeButtons != panel.lastSetPanelSize)
                {
                    // Once a size has been recorded, a change sets divider to 1 minus old over
                    // new. For example, going from 240 to 320 gives 0.25.
                    if (panel.lastSetPanelSize != 0f)
                    {
                        panel.divider = 1f - panel.lastSetPanelSize / (panel.buttonSize * activeButtons);
                    }

                    // With the pivot at the top edge, height changes move only the bottom. The
                    // anchors are then fitted to the new corners.
                    r.pivot = new Vector2(0.5f, 1f);
                    r.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, panel.buttonSize * activeButtons);
                    m3DStatic.AnchorsToCorners(r);


                }
                // Stores the size times divider, which the next call compares against. For
                // example, 240 times 1 gives 240.
                panel.lastSetPanelSize = panel.buttonSize * activeButtons * panel.divider;
            }
            else
            {
                // Without a "Bottom" holder, visibility is still applied but nothing is resized.
                foreach (GalvoDexAppSandwichMenuButton b in buttons)
                {
                    SetButton(b);
                }
            }
        }
        else
        {
            Debug.LogError("Nincs panel objectReference");
        }
    }

    /// <summary>
    /// Each condition can only hide the button. A false free, user or premium flag hides it for
    /// authenticating, freeUser or premiumUser subscriptions respectively. The ios and android
    /// flags work the same way for the player mode, and hidden or a missing manager permission also
    /// hide it. A statusSetFromCode of True or False overrides all of these. Returns 1 when shown,
    /// for SetPanel's count.
    /// </summary>
    public virtual int SetButton(GalvoDexAppSandwichMenuButton b)
    {
        bool canShow = true;

        if (!b.buttonConditions.free)
        {
            if (app.manager.galvodexLoginInfo.subscriptionType == SubscriptionType.authenticating)
            {
                canShow = false;
            }
        }

        if (!b.buttonConditions.user)
        {
            if (app.manager.galvodexLoginInfo.subscriptionType == SubscriptionType.freeUser)
            {
                canShow = false;
            }
        }

        if (!b.buttonConditions.premium)
        {
            if (app.manager.galvodexLoginInfo.subscriptionType == SubscriptionType.premiumUser)
            {
                canShow = false;
            }
        }

        if (!b.buttonConditions.ios)
        {
            if (RenderPlayer.renderPlayer.playerMode == RenderPlayerMode.GalvoDex_Ios)
            {
                canShow = false;
            }
        }

        if (!b.buttonConditions.android)
        {
            if (RenderPlayer.renderPlayer.playerMode == RenderPlayerMode.GalvoDex_Android)
            {
                canShow = false;
            }
        }

        if (b.buttonConditions.hidden)
        {
            canShow = false;
        }

        if (b.buttonConditions.needAllowedSubscription)
        {
            if (!app.manager.isSubscriptionAllowed)
            {
                canShow = false;
            }
        }

        if (b.buttonConditions.needAllowedPlayStore)
        {
            if (!app.manager.isPlayStoreAllowed)
            {
                canShow = false;
            }
        }

        if (b.statusSetFromCode != TriBool.None)
        {
            if (b.statusSetFromCode == TriBool.True)
            {
                canShow = true;
            }
            else
            {
                canShow = false;
            }
        }

        b.gameObject.SetActive(canShow);
        if (b.gameObject.activeSelf)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Only marks the panel, so PanelTransition skips this on later transitions.
    /// </summary>
    private void InitializePanel(_Panel panel)
    {
        panel.init = true;
    }
}
