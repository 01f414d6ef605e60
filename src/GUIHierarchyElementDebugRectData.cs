/*
 * Groups a hierarchy element with its debug lines so they fade together. The constructor copies
 * the lines into its own array and records a start time when a lifetime is given. UpdateLines
 * writes the shared alpha into each line's color.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;


[System.Serializable]
public class GUIHierarchyElementDebugRectData {
  public GUIHierarchyElement                  hierarchyElement; 
  public GUIHierarchyElementDebugLineData[]   debugLines = new GUIHierarchyElementDebugLineData[0];
  public float                                timeToLive;
  public float                                startTime;
  public float                                alpha;
  public Color                                color;
  
  /// <summary>
  /// Lines are appended one at a time into a new array, so the caller's array reference is not
  /// stored. color ends up as the last line's color, or stays default for an empty array. startTime
  /// is set only for a positive timeToLive.
  /// </summary>
  public GUIHierarchyElementDebugRectData(GUIHierarchyElement _hierarchyElement, GUIHierarchyElementDebugLineData[] _debugLines, float _timeToLive) {
    hierarchyElement  = _hierarchyElement;
    debugLines        = new GUIHierarchyElementDebugLineData[0];
    timeToLive        = _timeToLive;
    alpha             = 1.0f;
    
    if (timeToLive > 0.0f) {
      startTime       = Time.time;
    }
    
    for (var index = 0; index < _debugLines.Length; index++) {
      color           = _debugLines[index].color;
      debugLines      = Enumerable.Concat(debugLines, new GUIHierarchyElementDebugLineData[] { _debugLines[index] } ).ToArray();
    }
  }

  public virtual void UpdateLines() {
    for (var index = 0; index < debugLines.Length; index++) {
      // Only the alpha channel changes, so each line keeps its own RGB.
      debugLines[index].color.a = alpha;
    }
  }
}
