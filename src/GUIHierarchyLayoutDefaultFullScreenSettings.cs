/*
 * Holds serializable full-screen setting flags and detects when userSettings changes between
 * calls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


[System.Serializable]
public class GUIHierarchyLayoutDefaultFullScreenSettings {
  public bool                                 screenshotSettings;
  public bool                                 drawToolSettings;
  public bool                                 stereoViewSettings;
  public bool                                 animationPlayerSettings;
  public bool                                 preferUserSettingsAlways;
  public bool                                 preferUserSettings;
  public bool                                 userSettings;
  public bool                                 disableOnInitialization         = true;

  private bool                                lastUserSettings;
  private bool                                change;

  /// <summary>
  /// Compares userSettings with the value seen on the previous call, then stores the current one. A
  /// switch from false to true returns true, and the next call returns false. The first call
  /// returns true only if userSettings is true, since lastUserSettings starts false.
  /// </summary>
  public virtual bool UserSettingsChanged() {
    change            = (lastUserSettings != userSettings);
    lastUserSettings  = userSettings;
    return change;
  }
}
