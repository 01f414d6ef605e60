/*
 * A pointer-driven button built on an image element, reporting Unity EventSystem pointer events to
 * the manager and to GameObjects registered as listeners. Listeners are messaged with SendMessage,
 * and each message carries an object array whose index 0 is the event data and index 1 is the
 * sending button. Initialize registers the icon, padding, border and label with the hierarchy.
 * Every Update then copies the button's active and hover state onto the icon. Active state can
 * also swap the label's font, and the reported width and height are built from the icon's
 * preferred size plus nested paddings.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;

[System.Serializable]
public class GUIHierarchyButton : GUIHierarchyImage, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
  public Button button;
  public GUIHierarchyImage icon;
  public GUIHierarchyElement iconPadding;
  public GUIHierarchyElement iconVisualBorder;
  public GUIHierarchyLabel label;
  public bool clickAnimation = false;

  /// <summary>
  /// Listener arrays start empty, so the dispatch loops run zero times until a Set*CallbackObject
  /// call appends an entry. Each append builds a new array and does not check for duplicates, so an
  /// object registered twice receives every message twice.
  /// </summary>
  protected GameObject[] clickCallbackObjects = new GameObject[0];
  protected GameObject[] pointerEnterCallbackObjects = new GameObject[0];
  protected GameObject[] pointerExitCallbackObjects = new GameObject[0];
  protected GameObject[] pointerDownCallbackObjects = new GameObject[0];
  protected GameObject[] pointerUpCallbackObjects = new GameObject[0];

  /// <summary>
  /// Null means SetActiveState leaves the label's font untouched; when set, it is applied while the
  /// button is active.
  /// </summary>
  protected GUIFontDatabaseItem activeStateFontData = null;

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
    // Unity's bool conversion on a component is false when it is unassigned or destroyed, so a
    // missing icon is skipped.
    if (icon)
    {
      icon.SetActiveState(activeState);
      icon.SetHoverState(hoverState);
    }
  }

  override public bool InitializationRequirementsMet()
  {
    // The only requirement is that initialized is still false, so once it is set ReadyToInitialize
    // returns false.
    return !initialized;
  }

  override public bool ReadyToInitialize()
  {
    return this.InitializationAllowed() && this.InitializationRequirementsMet();
  }

  override public void Initialize()
  {
    base.Initialize();

    // Padding and border are registered as hierarchy elements only, while icon and label are also
    // registered as graphics.
    this.AddHierarchyElement(icon);
    this.AddHierarchyElement(iconPadding);
    this.AddHierarchyElement(iconVisualBorder);
    this.AddHierarchyElement(label);

    this.AddHierarchyGraphic(icon);
    this.AddHierarchyGraphic(label);
  }

  override public void InitializeHierarchy()
  {
    base.InitializeHierarchy();
  }

  override public void UpdateSprite()
  {
    base.UpdateSprite();
  }

  override public void SetManager()
  {
    base.SetManager();
  }

  override public void SetupAutoLayout()
  {
    base.SetupAutoLayout();
  }

  virtual public void BeforeUpdateAutoLayout()
  {
  }

  override public void UpdateAutoLayout()
  {
    // The hook runs before the base layout pass, so an override can change sizes or children that
    // the base pass then lays out.
    BeforeUpdateAutoLayout();
    base.UpdateAutoLayout();
  }

  override public void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
  {
    base.ForceUpdateAutoLayout(changeType);
  }

  override public void UpdateLayoutOrientation()
  {
    base.UpdateLayoutOrientation();
  }

  virtual public void OnClick()
  {
  }

  /// <summary>
  /// These parameterless overloads change hover state without messaging listeners, unlike the
  /// PointerEventData overloads below.
  /// </summary>
  virtual public void OnPointerEnter()
  {
    this.SetHoverState(true);
  }

  virtual public void OnPointerExit()
  {
    this.SetHoverState(false);
  }

  override public void SetActiveState(bool _activeState)
  {
    if (this.testMode) Debug.Log(this.gameObject.name + " - SetActiveState " + _activeState.ToString());
    base.SetActiveState(_activeState);

    // The swap needs both font data and a label; deactivating calls ResetFontData rather than
    // restoring a stored font.
    if (activeStateFontData != null && this.label != null)
    {
      if (_activeState)
      {
        label.SetFontData(activeStateFontData);
      }
      else
      {
        label.ResetFontData();
      }
    }
  }

  /// <summary>
  /// Does nothing when manager or its font database is null, leaving any earlier font data in place.
  /// </summary>
  public virtual void SetActiveStateFontData(string _fontId)
  {
    if (manager != null && manager.guiFontDatabase != null)
    {
      // Stores a new item built from the database lookup for _fontId.
      activeStateFontData = new GUIFontDatabaseItem(manager.guiFontDatabase.GetFontData(_fontId));
    }
  }

  public virtual void SetActiveStateFontData(GUIFontDatabaseItem _activeStateFontData)
  {
    // Stores the reference as given; passing null turns the font swap in SetActiveState off.
    activeStateFontData = _activeStateFontData;
  }

  public virtual void SetClickCallbackObject(GameObject _callbackObject)
  {
    this.clickCallbackObjects = this.clickCallbackObjects.Concat(new GameObject[] { _callbackObject }).ToArray();
  }

  public virtual void SetPointerEnterCallbackObject(GameObject _callbackObject)
  {
    this.pointerEnterCallbackObjects = this.pointerEnterCallbackObjects.Concat(new GameObject[] { _callbackObject }).ToArray();
  }

  public virtual void SetPointerExitCallbackObject(GameObject _callbackObject)
  {
    this.pointerExitCallbackObjects = this.pointerExitCallbackObjects.Concat(new GameObject[] { _callbackObject }).ToArray();
  }

  public virtual void SetPointerDownCallbackObject(GameObject _callbackObject)
  {
    this.pointerDownCallbackObjects = this.pointerDownCallbackObjects.Concat(new GameObject[] { _callbackObject }).ToArray();
  }

  public virtual void SetPointerUpCallbackObject(GameObject _callbackObject)
  {
    this.pointerUpCallbackObjects = this.pointerUpCallbackObjects.Concat(new GameObject[] { _callbackObject }).ToArray();
  }

  /// <summary>
  /// Empty hook for subclasses.
  /// </summary>
  public virtual void SetCallbackFunction(string functionName, object[] _params, GameObject target)
  {
  }

  public virtual object[] GetClickCallbackParameters(PointerEventData eventData)
  {
    // Index 2 is always null here; an override can fill it or change the array, and receivers such
    // as the PassOn* methods read indexes 0 and 1.
    return new object[] { eventData, this, null };
  }

  override public float GetWidth()
  {
    // Sums the icon's preferred width with the left and right paddings of the border, the icon
    // padding and this button; the label is not counted. Example: icon 32, border 2+2, padding
    // 4+4, own 8+8 gives 60.
    float result = 0;
    if (icon != null)
    {
      result += icon.layoutElement.preferredWidth;
    }
    if (iconVisualBorder != null)
    {
      result += iconVisualBorder.GetHorizontalLayoutGroup().padding.left;
      result += iconVisualBorder.GetHorizontalLayoutGroup().padding.right;
    }
    if (iconPadding != null)
    {
      result += iconPadding.GetHorizontalLayoutGroup().padding.left;
      result += iconPadding.GetHorizontalLayoutGroup().padding.right;
    }
    result += this.GetHorizontalLayoutGroup().padding.left;
    result += this.GetHorizontalLayoutGroup().padding.right;
    return result;
  }

  override public float GetHeight()
  {
    // Uses the top and bottom paddings of the same horizontal layout groups. Example: icon 24,
    // border 2+2, padding 4+4, own 6+6 gives 48.
    float result = 0;
    if (icon != null)
    {
      result += icon.layoutElement.preferredHeight;
    }
    if (iconVisualBorder != null)
    {
      result += iconVisualBorder.GetHorizontalLayoutGroup().padding.top;
      result += iconVisualBorder.GetHorizontalLayoutGroup().padding.bottom;
    }
    if (iconPadding != null)
    {
      result += iconPadding.GetHorizontalLayoutGroup().padding.top;
      result += iconPadding.GetHorizontalLayoutGroup().padding.bottom;
    }
    result += this.GetHorizontalLayoutGroup().padding.top;
    result += this.GetHorizontalLayoutGroup().padding.bottom;
    return result;
  }

  virtual public void OnPointerClick(PointerEventData eventData)
  {
    // Clicks on hidden buttons (visibility 0 or less) reach neither listeners nor manager.
    if (this.visibility > 0)
    {
      int i = 0;
      // With null eventData, listeners and the animation are skipped, but the manager is still
      // called with null.
      if (eventData != null)
      {
        // you can't use void OnMouseUp() because it can start in a button and end in another invisible button
        RenderSharp.Debug.Log(this.gameObject.name + " OnClick - " + eventData.button + " eventData.pointerId:" + eventData.pointerId);

        // -1 Windows mouse
        // 0 mobile touch
        if (eventData.pointerId == -1 || eventData.pointerId == 0)
        {
          // Listeners and the animation fire only for pointer id -1 or 0; other touches still
          // reach manager below.
          for (i = 0; i < this.clickCallbackObjects.Length; i++)
          {
            // GetClickCallbackParameters builds a fresh array for each listener;
            // DontRequireReceiver lets objects without an OnButtonClick method be skipped
            // silently.
            this.clickCallbackObjects[i].SendMessage("OnButtonClick", GetClickCallbackParameters(eventData), SendMessageOptions.DontRequireReceiver);
          }

          if (this.clickAnimation == true)
          {
            // The animation plays on the label only, and only when the asset database supplies a
            // button-click clip.
            if (manager.assetDatabase.animationClips.buttonClick != null)
            {
              if (label != null)
              {
                label.PlayAnimationClip(manager.assetDatabase.animationClips.buttonClick);
              }
            }
          }
        }
      }

      // The manager is told after the listeners, whatever the pointer id.
      if (manager != null)
      {
        manager.RegisterPointerClick(this, eventData);
      }
    }
  }

  virtual public void OnPointerDown(PointerEventData eventData)
  {
    if (this.visibility > 0)
    {
      int i = 0;
      // manager is skipped when unset, as in OnPointerClick, so listeners still receive the press.
      if (this.manager != null)
      {
        // Here the manager is notified before the listeners, the reverse of the click order.
        this.manager.RegisterPointerDown(this, eventData);
      }
      for (i = 0; i < this.pointerDownCallbackObjects.Length; i++)
      {
        this.pointerDownCallbackObjects[i].SendMessage("PassOnPointerDown", new object[] { eventData, this, null }, SendMessageOptions.DontRequireReceiver);
      }
    }
  }

  virtual public void OnPointerUp(PointerEventData eventData)
  {
    if (this.visibility > 0)
    {
      int i = 0;
      // Release goes to listeners only; the manager is not told.
      for (i = 0; i < this.pointerUpCallbackObjects.Length; i++)
      {
        this.pointerUpCallbackObjects[i].SendMessage("PassOnPointerUp", new object[] { eventData, this, null }, SendMessageOptions.DontRequireReceiver);
      }
    }
  }

  virtual public void OnPointerEnter(PointerEventData eventData)
  {
    int i = 0;
    // Enter and exit ignore visibility, so a hidden button still changes hover state and messages
    // listeners.
    SetHoverState(true);
    for (i = 0; i < this.pointerEnterCallbackObjects.Length; i++)
    {
      this.pointerEnterCallbackObjects[i].SendMessage("PassOnPointerEnter", new object[] { eventData, this, null }, SendMessageOptions.DontRequireReceiver);
    }
  }

  virtual public void OnPointerExit(PointerEventData eventData)
  {
    int i = 0;
    SetHoverState(false);
    for (i = 0; i < this.pointerExitCallbackObjects.Length; i++)
    {
      this.pointerExitCallbackObjects[i].SendMessage("PassOnPointerExit", new object[] { eventData, this, null }, SendMessageOptions.DontRequireReceiver);
    }
  }

  virtual public void PassOnPointerDown(object[] _params)
  {
    // Receiving end of the Pass* messages: _params must hold a PointerEventData at index 0 and a
    // GUIHierarchyButton at index 1, the layout the senders above build, or the casts throw. A
    // message the button sent to itself returns at once.
    PointerEventData eventData = (PointerEventData)_params[0];
    GUIHierarchyButton sender = (GUIHierarchyButton)_params[1];

    if (sender == this)
    {
      return;
    }
  }

  virtual public void PassOnPointerUp(object[] _params)
  {
    PointerEventData eventData = (PointerEventData)_params[0];
    GUIHierarchyButton sender = (GUIHierarchyButton)_params[1];

    if (sender == this)
    {
      return;
    }
  }

  virtual public void PassOnPointerEnter(object[] _params)
  {
    PointerEventData eventData = (PointerEventData)_params[0];
    GUIHierarchyButton sender = (GUIHierarchyButton)_params[1];

    if (sender == this)
    {
      return;
    }
  }

  virtual public void PassOnPointerExit(object[] _params)
  {
    PointerEventData eventData = (PointerEventData)_params[0];
    GUIHierarchyButton sender = (GUIHierarchyButton)_params[1];

    if (sender == this)
    {
      return;
    }
  }

}
