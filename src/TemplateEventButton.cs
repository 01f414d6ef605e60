/*
 * Represents one numbered button in the sequence held by templateEventManager, together with the
 * tool-button settings it applies when started. Each Update clamps and syncs its index with the
 * manager and lays the button out along local z behind the previous one. When started, it defers
 * to an overriding TemplateEventButtonToggle if that toggle is on, running the toggle's matching
 * enable entry. Otherwise it makes itself the current control button, can show or hide the info
 * page, and pushes toolButtons to the manager. The settings classes are flag holders; only the
 * sound settings poll external audio loading.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class TemplateEventButton : TemplateEvent
{
  public bool visible = true;
  public bool resetOnClick = true;
  public int index;
  /// <summary>
  /// This holds the last index reported to the manager. Each Update compares against it, so
  /// SetButtonIndex is called only when the index changes.
  /// </summary>
  private int lastIndex = 0;

  public TemplateEventButtonToolbuttonSettings toolButtons = new TemplateEventButtonToolbuttonSettings();

  /// <summary>
  /// A toggle sets this through OverrideButton. While it is non-null, StartEventSpecific checks the
  /// toggle's state first.
  /// </summary>
  private TemplateEventButtonToggle overriddenBy = null;
  private bool forceSettings;

  public override void Awake()
  {
    base.Awake();
    color = new Color(0.5f, 0.5f, 1f, 1f);
  }


  public override void SetName()
  {
    gameObject.name = "[Button] #" + index + " " + id;
    details = "";
  }
  public override void Start()
  {
    base.Start();
  }
  private Vector3 tempPos;
  public override void Update()
  {
    base.Update();
    if (templateEventManager)
    {
      // Keeps index between 0 and the last slot of the manager's buttons array.
      index = Mathf.Clamp(index, 0, templateEventManager.buttons.Length - 1);

      if (lastIndex != index)
      {
        templateEventManager.SetButtonIndex(this, index);
        lastIndex = index;
      }

      tempPos = transform.localPosition;
      //Position
      if (index > 0 && templateEventManager.buttons[index - 1])
      {
        // This keeps at least a 0.5 gap behind the previous button. Example: previous button at z
        // 0 with both z scales at 1 gives a limit of 0 - (0.5 + 0.5 + 0.5) = -1.5. Min keeps the
        // current z if it is already further back.
        tempPos.z = Mathf.Min(templateEventManager.buttons[index - 1].transform.localPosition.z - (templateEventManager.buttons[index - 1].transform.localScale.z * 0.5f + transform.localScale.z * 0.5f + 0.5f), transform.localPosition.z);
      }
      else
      {
        // The first button, or one with an empty previous slot, is kept at z 0 or below.
        tempPos.z = Mathf.Min(transform.localPosition.z, 0f);
      }
      // x is always derived from the x scale, so any manual x offset is overwritten every Update.
      tempPos.x = transform.localScale.x * 0.5f;
      localPosition = tempPos;
      transform.localPosition = tempPos;

    }

    // External audio is polled only in play mode, only when dependencies exist, and only while
    // this button's state from k.controlButtons.GetState is true.
    if (Application.isPlaying) if (toolButtons.sound.dependence.Length > 0) if (k.controlButtons.GetState(id)) toolButtons.sound.UpdateExternalAudioDependence();
  }
  public override void StartEventSpecific(object[] param)
  {
    int i = 0;

    bool state = false;
    // The toggle's state is looked up as a control button first, then as a control icon. If
    // neither knows its id, the state stays false.
    if (overriddenBy)
    {
      if (k.controlButtons.GetButton(overriddenBy.id) != null)
      {
        state = k.controlButtons.GetState(overriddenBy.id);
      }
      else if (k.controlIcons.GetIcon(overriddenBy.id) != null)
      {
        state = k.controlIcons.GetState(overriddenBy.id);
      }
    }
    // When the overriding toggle is on, its entry for this button runs instead and this button's
    // own handling is skipped. If no entry points back to this button, nothing runs at all.
    if (overriddenBy && state)
    {
      for (i = 0; i < overriddenBy.buttonEvents.Length; i++)
      {
        if (overriddenBy.buttonEvents[i].button == this)
        {
          overriddenBy.StartButtonEventOnEnable(i);
          return;
        }

      }
    }
    else
    {
      ControlButtonStruct btn = kService.controlButtons.GetButton(id);
      // Only non-toggle buttons become the current button and drive the info page.
      if (btn != null && !btn.toggle)
      {
        kService.controlButtons.SetCurrentButton(btn);
        //Hide/Show Info button
        if (k.control.automated.changeInfo)
        {
          if (!btn.toggle)
          {
            InfoStruct info = k.infos.GetInfo(btn.infoId);
            // Info is shown only when it exists and has text. Otherwise the info page is hidden if
            // it is the current page, and the info control is hidden.
            if (info != null && info.HasText())
            {
              k.infoPage.SetInfo(info);
              k.control.SetInfoVisible(true);
            }
            else
            {
              if (k.pageManager.GetCurrentPage() == k.infoPage) k.infoPage.Hide();
              k.control.SetInfoVisible(false);
            }
          }
        }
      }

      // Start and end are registered back to back around pushing toolButtons to the manager.
      RegisterEventStart();
      templateEventManager.SetToolButtons(toolButtons);
      RegisterEventEnd();
    }
  }
  public override void ResetDelay()//for toggle
  {
    base.ResetDelay();
  }

  public virtual void OverrideButton(TemplateEventButtonToggle _overriddenBy)
  {
    overriddenBy = _overriddenBy;
  }
  /// <summary>
  /// The empty body means a button never records a parent event through this call.
  /// </summary>
  public override void AddParentEvent(TemplateEvent _parentEvent)
  {

  }
}


/// <summary>
/// Groups the per-tool settings that SetToolButtons receives together. Each member is created up
/// front, so reading one never finds null on a new instance.
/// </summary>
[System.Serializable]
public class TemplateEventButtonToolbuttonSettings
{
  public TemplateEventButtonToolbuttonSettingsInfo info = new TemplateEventButtonToolbuttonSettingsInfo();
  public TemplateEventButtonToolbuttonSettingsAnaglyph anaglyph = new TemplateEventButtonToolbuttonSettingsAnaglyph();
  public TemplateEventButtonToolbuttonSettingsSound sound = new TemplateEventButtonToolbuttonSettingsSound();
  public TemplateEventButtonToolbuttonSettingsPanning panning = new TemplateEventButtonToolbuttonSettingsPanning();
  public TemplateEventButtonToolbuttonSettingsRotating rotating = new TemplateEventButtonToolbuttonSettingsRotating();
  public TemplateEventButtonToolbuttonSettingsRotationGesture rotationGesture = new TemplateEventButtonToolbuttonSettingsRotationGesture();
  public TemplateEventButtonToolbuttonSettingsTitles titles = new TemplateEventButtonToolbuttonSettingsTitles();
  public TemplateEventButtonToolbuttonSettingsTextGame textGame = new TemplateEventButtonToolbuttonSettingsTextGame();
  public TemplateEventButtonToolbuttonSettingsTextMode textMode = new TemplateEventButtonToolbuttonSettingsTextMode();
}

[System.Serializable]
public class TemplateEventButtonToolbuttonSettingsInfo
{
  public string id;
  public bool setVisibility;
  public bool visible;
  public bool setState;
  public bool state;
}

[System.Serializable]
public class TemplateEventButtonToolbuttonSettingsAnaglyph
{
  public bool setVisibility;
  public bool visible;
  public bool setState;
  public bool state;
}

[System.Serializable]
public class TemplateEventButtonToolbuttonSettingsSound
{
  public bool setVisibility;
  public bool visible;
  public bool setVolume;
  public ExternalAudio[] dependence = new ExternalAudio[0];
  public float volume = 0.5f;

  /// <summary>
  /// This starts false, so the first poll that finds every dependency loaded makes the volume
  /// control visible.
  /// </summary>
  private bool lastExternalAudioAvailable = false;
  public virtual void UpdateExternalAudioDependence()
  {
    int i = 0;
    bool available = true;
    for (i = 0; i < dependence.Length; i++)
    {
      // A single unloaded dependency is enough to mark external audio unavailable.
      if (!dependence[i].IsLoaded())
      {
        available = false;
        break;
      }
    }

    // SetVolumeVisible is called only when availability changes, not every frame.
    if (available != lastExternalAudioAvailable)
    {
      k.control.SetVolumeVisible(available);
      lastExternalAudioAvailable = available;
    }
  }
}

[System.Serializable]
public class TemplateEventButtonToolbuttonSettingsPanning
{
  public bool setVisibility;
  public bool visible;
  public bool setState;
  public bool state;
}

[System.Serializable]
public class TemplateEventButtonToolbuttonSettingsRotating
{
  public bool setVisibility;
  public bool visible;
  public bool setState;
  public bool state;
}

[System.Serializable]
public class TemplateEventButtonToolbuttonSettingsRotationGesture
{
  public bool setState;
  public bool state;
}

[System.Serializable]
public class TemplateEventButtonToolbuttonSettingsTitles
{
  public bool setVisibility;
  public bool visible;
  public bool setState;
  public bool state;
}

[System.Serializable]
public class TemplateEventButtonToolbuttonSettingsTextGame
{
  public bool setVisibility;
  public bool visible;
}

[System.Serializable]
public class TemplateEventButtonToolbuttonSettingsTextMode
{
  public bool setVisibility;
  public bool visible;
  public bool setState;
  public TextMode state;
}
