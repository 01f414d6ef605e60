/*
 * Holds two serializable sets of boolean flags for the default layout. One says whether the zoom
 * bar, contrast bar and popup menu button appear. The other says which bars, pages, popup menu and
 * side bars to show. Neither has any behaviour beyond its fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;



[System.Serializable]
public class GUIHierarchyLayoutDefaultAppearanceSettings {
  public bool                                 zoomBar;
  public bool                                 contrastBar;
  public bool                                 popupMenuButton;
}

[System.Serializable]
public class GUIHierarchyLayoutDefaultShowItemData {
  public bool                                 controlBar;
  public bool                                 toolBar;
  public bool                                 settingsPage;
  public bool                                 relatedPage;
  public bool                                 infoPage;
  public bool                                 helpPage;
  public bool                                 popupMenu;
  public bool                                 sideBarLeft;
  public bool                                 sideBarRight;
}
