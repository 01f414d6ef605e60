/*
 * Extends a button so that its on/off state chooses between event lists for other buttons. Each
 * TemplateEventButtonToggleEvents entry names a target button, the events to run when this toggle
 * is on or off, and the tool buttons to apply. When started, the toggle finds the entry whose
 * button matches the current control button and runs its enable or disable path according to the
 * toggle's state. At play start, entries flagged overrideProgress hand their target button to this
 * toggle through OverrideButton. In the editor, Awake seeds entries from the manager's buttons,
 * Start migrates the legacy buttonClickOnDisable flag, and the edit block applies bulk changes
 * when its setup flag is ticked.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
[ExecuteInEditMode]
public class TemplateEventButtonToggle : TemplateEventButton
{
  public TemplateEventButtonToggleEvents[] buttonEvents = new TemplateEventButtonToggleEvents[0];

  public TemplateEventButtonToggleEventsEdit edit = new TemplateEventButtonToggleEventsEdit();

  public override void Awake()
  {
    int i = 0;
    base.Awake();
    if (!Application.isPlaying)
    {
      // Entries are seeded only in edit mode and only when the list is empty, so hand-made entries
      // are never replaced.
      if (buttonEvents.Length == 0) InitButtonEvents();
      for (i = 0; i < buttonEvents.Length; i ++)
      {
        // Each entry is labelled with its button's id for display.
        if (buttonEvents[i].button)
        {
          buttonEvents[i].name = buttonEvents[i].button.id;
        }
      }
    }

    color = new Color(0.75f, 0.75f, 1f, 1f);
  }

  public override void Start()
  {
    base.Start();
    if (Application.isPlaying)
    {
      OverrideButtons();
    }
    else
    {
      UpdateDeprecated();
    }
  }

  /// <summary>
  /// Turns the legacy buttonClickOnDisable flag into an explicit disable event. If the target
  /// button is not already in disableEvents, its object's TemplateEvent component is appended and
  /// the flag is cleared.
  /// </summary>
  public virtual void UpdateDeprecated()
  {
    int i;
    int j;
    for (i = 0; i < buttonEvents.Length; i++)
    {
      if (buttonEvents[i].buttonClickOnDisable)
      {
        bool add = false;
        for (j = 0; j < buttonEvents[i].disableEvents.Length; j++)
        {
          if (buttonEvents[i].disableEvents[j] == buttonEvents[i].button)
          {
            add = true;
            break;
          }
        }
        if (!add)
        {
          buttonEvents[i].disableEvents = buttonEvents[i].disableEvents.Concat(new TemplateEvent[] { buttonEvents[i].button.gameObject.GetComponent<TemplateEvent>() }).ToArray();
          buttonEvents[i].buttonClickOnDisable = false;
        }
      }
    }
  }

  /// <summary>
  /// Only entries that have both overrideProgress and a button are wired. A button holds a single
  /// overriding toggle, so the last toggle whose Start runs this wins.
  /// </summary>
  public virtual void OverrideButtons()
  {
    int i = 0;
    for (i = 0; i < buttonEvents.Length; i++)
    {
      if (buttonEvents[i].overrideProgress && buttonEvents[i].button)
      {
        buttonEvents[i].button.OverrideButton(this);
      }
    }
  }

  /// <summary>
  /// Applies the edit block to every entry when buttonEventIndexes is empty, otherwise only to the
  /// listed indexes; for example, [0, 2] touches entries 0 and 2. A non-empty enableEvents or
  /// disableEvents list replaces the entry's list, including any single event appended just before.
  /// All entries edited in one pass share the same toolButtons object.
  /// </summary>
  public virtual void SetupButtonEvents()
  {
    int i = 0;

    for (i = 0; i < buttonEvents.Length; i++)
    {
      if (edit.buttonEventIndexes.Length == 0 || IsIntInArray(i, edit.buttonEventIndexes))
      {
        if (edit.button) buttonEvents[i].button = edit.button;
        if (edit.addEnableEvent) buttonEvents[i].enableEvents = buttonEvents[i].enableEvents.Concat(new TemplateEvent[] { edit.addEnableEvent }).ToArray();
        if (edit.addDisableEvent) buttonEvents[i].disableEvents = buttonEvents[i].disableEvents.Concat(new TemplateEvent[] { edit.addDisableEvent }).ToArray();
        if (edit.enableEvents.Length > 0) buttonEvents[i].enableEvents = edit.enableEvents;
        if (edit.disableEvents.Length > 0) buttonEvents[i].disableEvents = edit.disableEvents;
        if (edit.setToolButtons) buttonEvents[i].toolButtons = edit.toolButtons;
        if (edit.setOverrideProgress) buttonEvents[i].overrideProgress = edit.overrideProgress;
      }
    }


    // The one-shot inputs are cleared after each pass. buttonEventIndexes, setOverrideProgress and
    // overrideProgress are kept for the next pass.
    edit.button = null;
    edit.setButtonClickOnDisable = false;
    edit.addEnableEvent = null;
    edit.addDisableEvent = null;
    edit.enableEvents = new TemplateEvent[0];
    edit.disableEvents = new TemplateEvent[0];
    edit.toolButtons = new TemplateEventButtonToolbuttonSettings();

    edit.setToolButtons = false;
  }
  public override void Update()
  {
    base.Update();
    // setup works like an Inspector button: ticking it runs one pass, and the flag is then
    // cleared.
    if (edit.setup)
    {
      SetupButtonEvents();
      edit.setup = false;
    }
  }
  public virtual bool IsIntInArray(int integer, int[] array)
  {
    int i = 0;
    for (i = 0; i < array.Length; i++)
    {
      if (array[i] == integer) return true;
    }
    return false;
  }
  /// <summary>
  /// Creates one entry per non-null manager button, in the manager's order, and skips buttons that
  /// are themselves toggles.
  /// </summary>
  public virtual void InitButtonEvents()
  {
    int i = 0;
    if (templateEventManager)
    {
      for (i = 0; i < templateEventManager.buttons.Length; i++)
      {
        if (templateEventManager.buttons[i])
        {
          if (templateEventManager.buttons[i].gameObject.GetComponent<TemplateEventButtonToggle>() == null)
          {
            TemplateEventButtonToggleEvents buttonEvent = new TemplateEventButtonToggleEvents();
            buttonEvent.button = templateEventManager.buttons[i];
            buttonEvent.name = templateEventManager.buttons[i].id;
            buttonEvents = buttonEvents.Concat(new TemplateEventButtonToggleEvents[] { buttonEvent }).ToArray();
          }
        }
      }
    }
  }

  /// <summary>
  /// Starts this toggle only when its id is a known control icon and equals the id of the
  /// ControlIconStruct in _params[0]. Any other argument leaves clickedIconId null, and nothing
  /// runs.
  /// </summary>
  public virtual void OnControlIconClick(object[] _params)
  {

    if (k.controlIcons.GetIcon(id) != null)
    {
      string clickedIconId = null;
      if (k.controlIcons.GetIcon(id) != null)
      {
        ControlIconStruct clickedIcon = _params[0] as ControlIconStruct;
        if (clickedIcon != null)
        {
          clickedIconId = clickedIcon.id;
        }
      }
      if (id == clickedIconId)
      {
        StartEvent(null);
      }
    }
  }
  public virtual void OnControlButtonClick(object[] _params)
  {
    if (k.controlButtons.GetButton(id) != null && k.controlButtons.GetButton(id) != null)
    {

      ControlButtonStruct clickedButton = _params[0] as ControlButtonStruct;
      string clickedButtonId = null;
      if (clickedButton != null)
      {
        clickedButtonId = clickedButton.id;
      }
    }
  }
  public override void SetLabel()
  {
    base.SetLabel();

    SetButtonsLabel();
  }
  /// <summary>
  /// Stacks one label per target button below the toggle's own label. Entry i is offset by (i + 2)
  /// lines of pixelSize * charY along negative local z, rotated with the object, so entries without
  /// a button leave a gap.
  /// </summary>
  public virtual void SetButtonsLabel()
  {
    int i = 0;
    if (gizmoLabel)
    {
      for (i = 0; i < buttonEvents.Length; i++)
      {
        if (buttonEvents[i].button)
        {
          if (buttonEvents[i].button) {
            float offX = 0f;
            float offY = (i + 2) * gizmoLabel.pixelSize * gizmoLabel.charY*-1f;

            gizmoLabel.SetLabel(gameObject, buttonEvents[i].button.id, color, transform.rotation * new Vector3(offX, 0f, offY));
          }
        }
      }
    }
  }
  public virtual void StartButtonEventOnDisable(int i)
  {
    int j = 0;
    // Legacy entries start the target button itself instead of running the disable list.
    if (buttonEvents[i].buttonClickOnDisable)
    {
      buttonEvents[i].button.StartEvent(null);
    }
    else
    {
      for (j = 0; j < buttonEvents[i].disableEvents.Length; j++)
      {
        buttonEvents[i].disableEvents[j].StartEvent(null);
      }
    }
  }
  public virtual void StartButtonEventOnEnable(int i)
  {
    int h = 0;
    // Tool buttons are set from the entry before any of its enable events start.
    templateEventManager.SetToolButtons(buttonEvents[i].toolButtons);
    for (h = 0; h < buttonEvents[i].enableEvents.Length; h++)
    {
      buttonEvents[i].enableEvents[h].StartEvent(null);

    }
  }
  public override void StartEventSpecific(object[] param)
  {
    int i = 0;
    RegisterEventStart();

    var currentButton = k.controlButtons.GetCurrentButton();
    string btnEventId = currentButton != null ? currentButton.id : null;
    // With no current button the loop body never runs, so only the start and end are registered.
    for (i = 0; currentButton != null && i < buttonEvents.Length; i++)
    {
      if (buttonEvents[i].button)
      {
        if (buttonEvents[i].button.id == btnEventId)
        {
          bool state = false;
          // The state comes from this toggle's own id: as a control button first, then as a
          // control icon, otherwise false, which leads to the disable path.
          if (k.controlButtons.GetButton(id)!=null)
          {
            state = k.controlButtons.GetState(id);
          }else if (k.controlIcons.GetIcon(id) != null) { 
            state = k.controlIcons.GetState(id);
          }
          if (state)
          {
            StartButtonEventOnEnable(i);
          }
          else
          {
            StartButtonEventOnDisable(i);
          }
          // The loop stops at the first match, so later entries for the same button never run.
          break;

        }
      }
    }
    RegisterEventEnd();
  }
}

/// <summary>
/// Editor-only input for SetupButtonEvents. Most of its fields are consumed and reset on each pass.
/// </summary>
[System.Serializable]
public class TemplateEventButtonToggleEventsEdit
{
  public TemplateEventButton button;
  public TemplateEvent addEnableEvent;
  public TemplateEvent addDisableEvent;
  public bool setToolButtons = false;
  public bool setOverrideProgress = false;
  public bool overrideProgress = false;
  public bool setup = false;

  [HideInInspector] public bool setButtonClickOnDisable = false;
  [HideInInspector] public bool buttonClickOnDisable = false;

  public TemplateEvent[] enableEvents = new TemplateEvent[0];
  public TemplateEvent[] disableEvents = new TemplateEvent[0];
  public TemplateEventButtonToolbuttonSettings toolButtons = new TemplateEventButtonToolbuttonSettings();
  public int[] buttonEventIndexes = new int[0];
}

/// <summary>
/// Maps one target button to the events run when this toggle is on (enableEvents) or off
/// (disableEvents).
/// </summary>
[System.Serializable]
public class TemplateEventButtonToggleEvents
{
  public TemplateEventButton button;
  public bool overrideProgress = false;
  [HideInInspector] public string name = "";

  /// <summary>
  /// Legacy flag. UpdateDeprecated moves it into disableEvents while in the editor.
  /// </summary>
  [HideInInspector] public bool buttonClickOnDisable = false;

  public TemplateEvent[] enableEvents = new TemplateEvent[0];
  public TemplateEvent[] disableEvents = new TemplateEvent[0];
  public TemplateEventButtonToolbuttonSettings toolButtons = new TemplateEventButtonToolbuttonSettings();
}
