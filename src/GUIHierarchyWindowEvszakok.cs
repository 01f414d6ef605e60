/*
 * Shows a window with two centered labels, one for monthString and one for currentDate. The
 * strings can be set before or after the window is built: the setters store the value and update
 * the label only if it exists, and InitializeHierarchy creates any missing label and writes the
 * stored string into it. Awake sets the width reference to the window.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class GUIHierarchyWindowEvszakok : GUIHierarchyWindow
{
  public GUIHierarchyLabel            labelText;
  public GUIHierarchyLabel            labelDate;
  public string                       monthString;
  public string                       currentDate;

  public override void Awake()
  {
    base.Awake();

    // Set after base.Awake has run.
    widthReference = GUIHierarchyWindowSizeReference.Window;
  } // Awake

  public override void Start()
  {
    base.Start();
  } // Start

  public override void Update()
  {
    base.Update();
  } // Update

  public override bool InitializationRequirementsMet()
  {
    return initialized == false;
  } // InitializationRequirementsMet

  public override bool ReadyToInitialize()
  {
    return InitializationAllowed() && InitializationRequirementsMet();
  } // ReadyToInitialize

  public override void Initialize()
  {
    base.Initialize();

    // Both labels are registered as hierarchy elements after the base initialization.
    AddHierarchyElement(labelText);
    AddHierarchyElement(labelDate);
  } // Initialize

  public override void InitializeCustomWindow()
  {
    base.InitializeCustomWindow();
  } // InitializeCustomWindow

  public override void InitializeHierarchy()
  {
    base.InitializeHierarchy();

    // Labels assigned beforehand are reused; only missing ones are created under contentWrapper.
    if (labelText == null)
    {
      labelText = manager.CreateGUIHierarchyLabel("labelText", contentWrapper.transform, "label");
    } // if
    labelText.fontData.alignment = TextAnchor.MiddleCenter;
    // Shows whatever monthString holds at build time, including a value stored earlier by
    // SetMonthString.
    labelText.label.SetText(monthString, "");

    if (labelDate == null)
    {
      labelDate = manager.CreateGUIHierarchyLabel("labelDate", contentWrapper.transform, "label");
    } // if
    labelDate.fontData.alignment = TextAnchor.MiddleCenter;
    labelDate.label.SetText(currentDate, ""); 
  } // InitializeHierarchy

  public override void UpdateSprite()
  {
    base.UpdateSprite();
  } // UpdateSprite

  public virtual void SetMonthString(string _monthString)
  {
    monthString = _monthString;

    // Before InitializeHierarchy has built the label, the value is only stored and shown later.
    if (labelText != null)
    {
      labelText.label.SetText(monthString, "");
    }
  } // SetMonthString

  public virtual void SetCurrentDate(string _currentDate)
  {
    currentDate = _currentDate;

    // Same pattern as SetMonthString: stored now, displayed once labelDate exists.
    if (labelDate != null)
    {
      labelDate.label.SetText(currentDate, "");
    }
  } // SetCurrentDate

  public override void SetManager(GUIHierarchyManager _manager)
  {
    // Stores the manager before the parameterless overload calls the base.
    manager = _manager;
    SetManager();
  } // SetManager

  public override void SetManager()
  {
    base.SetManager();
  } // SetManager

  public override void SetupAutoLayout()
  {
    base.SetupAutoLayout();
  } // SetupAutoLayout

  public override void UpdateAutoLayout()
  {
    base.UpdateAutoLayout();
  } // UpdateAutoLayout

  public override void LateUpdateAutoLayout()
  {
    base.LateUpdateAutoLayout();
  } // LateUpdateAutoLayout

  public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
  {
    base.ForceUpdateAutoLayout(changeType);
  } // ForceUpdateAutoLayout

  public override void UpdateLayoutOrientation()
  {
    base.UpdateLayoutOrientation();
  } // UpdateLayoutOrientation

  public override void StartContentChange()
  {
    base.StartContentChange();
  } // StartContentChange

  public override void DoContentChange()
  {
    base.DoContentChange();
  } // DoContentChange

  public override void EndContentChange()
  {
    base.EndContentChange();
  } // EndContentChange
} // GUIHierarchyWindowEvszakok
