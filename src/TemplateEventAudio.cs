/*
 * Plays, stops or re-levels groups of AudioSources when a template event starts. Each
 * TemplateEventAudioSettings entry pairs a mode and an optional volume change with a list of
 * sources. StartEventSpecific registers the start, and SetSounds walks every entry and every
 * non-null source. Update and SetName only rebuild readable labels: the per-entry name and the
 * object's details string.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]

public class TemplateEventAudio : TemplateEvent
{
  public TemplateEventAudioSettings[] settings = new TemplateEventAudioSettings[0];
  public override void Awake()
  {
    base.Awake();
    color = new Color(1f, 0.5f, 0f, 1f);


  }
  public override void SetName()
  {
    int i = 0;
    int j = 0;
    gameObject.name = "[Audio] ";

    gameObject.name += id;

    details = "";
    for (i = 0; i < settings.Length; i++)
    {
      details += "|";
      if (settings[i].mode == TemplateEventAudioMode.Play)
      {
        details += "(play)";
      }
      else if (settings[i].mode == TemplateEventAudioMode.Stop)
      {
        details += "(stop)";
      }
      else if (settings[i].mode == TemplateEventAudioMode.Reset)
      {
        details += "(reset)";
      }
      if (settings[i].sounds.Length > 0)
      {
        details += "| ";
        for (j = 0; j < settings[i].sounds.Length; j++)
        {
          if (settings[i].sounds[j])
          {
            // A comma goes after every slot except the last, so names are comma-separated.
            if (j == settings[i].sounds.Length - 1)
            {
              details += settings[i].sounds[j].name;
            }
            else
            {
              details += settings[i].sounds[j].name + ", ";
            }
          }
        }
        // setVolume takes precedence. When both flags are set, only the absolute volume is shown
        // here and applied in SetSounds.
        if (settings[i].setVolume)
        {
          details += " set Volume: " + settings[i].volume;
        }
        else if (settings[i].setVolumePercent)
        {
          details += " set Volume: " + settings[i].volumePercent + " %";
        }
      }
    }

  }
  public override void Update()
  {
    int i = 0;
    int j = 0;
    base.Update();

    for (i = 0; i < settings.Length; i++)
    {
      // The name is rebuilt from scratch every frame from the non-null sound names followed by the
      // volume setting.
      settings[i].name = "";

      for (j = 0; j < settings[i].sounds.Length; j++)
      {
        if (settings[i].sounds[j])
        {
          settings[i].name += settings[i].sounds[j].name + " ";
        }
      }
      if (settings[i].setVolume)
      {
        settings[i].name += " set Volume: " + settings[i].volume;
      }
      else if (settings[i].setVolumePercent)
      {
        settings[i].name += " set Volume: " + settings[i].volumePercent+" %";
      }
    }
  }


  public virtual void SetVolume(AudioSource sound, float volume)
  {
    sound.volume = volume;
  }
  public virtual void SetVolumePercent(AudioSource sound, float percent)
  {
    // The percent is scaled by 0.01, so 50 is passed as 0.5, keyed by the source's name.
    k.sounds.SetRelativeVolume(sound.name, percent * 0.01f);
  }
  public virtual float GetVolumePercent(AudioSource sound)
  {
    // The value from GetRelativeVolume is returned as is, with no scaling back to a percent.
    return k.sounds.GetRelativeVolume(sound.name);
  }
  public virtual void SetSounds()
  {
    int i = 0;
    int j = 0;
    for (i = 0; i < settings.Length; i++)
    {
      for (j = 0; j < settings[i].sounds.Length; j++)
      {
        if (settings[i].sounds[j])
        {
          // Volume is applied before Play or Stop, so a played sound starts at the new level.
          if (settings[i].setVolume)
          {
            SetVolume(settings[i].sounds[j], settings[i].volume);
          }
          else if (settings[i].setVolumePercent)
          {
            SetVolumePercent(settings[i].sounds[j], settings[i].volumePercent);
          }
          // Reset has no branch here: reset entries still apply their volume change, but they
          // neither play nor stop.
          if (settings[i].mode == TemplateEventAudioMode.Play)
          {
            settings[i].sounds[j].Play();
          }
          else if (settings[i].mode == TemplateEventAudioMode.Stop)
          {
            settings[i].sounds[j].Stop();
          }
          // This is called inside the source loop, once for every non-null source.
          RegisterEventEnd();
        }
      }
    }
  }


  public override void StartEvent()
  {
    base.StartEvent();
  }
  public override void StartEvent(object[] _params)
  {
    base.StartEvent(_params);
  }
  public override void StartEventSpecific(object[] _params)
  {
    RegisterEventStart();
    SetSounds();
  }


}

[System.Serializable]
public class TemplateEventAudioSettings
{
  [HideInInspector]public string name;
  public TemplateEventAudioMode mode;
  public bool setVolume = false;
  public float volume = 0f;

  /// <summary>
  /// This field is hidden in the Inspector, so the percent path is set only from code or from
  /// existing serialized data.
  /// </summary>
  [HideInInspector] public bool setVolumePercent = false;
  [HideInInspector] public float volumePercent = 0f;

  public AudioSource[] sounds = new AudioSource[0];
}
