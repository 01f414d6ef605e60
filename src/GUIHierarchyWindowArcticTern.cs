/*
 * Shows two centered labels under contentWrapper, the first for a month string and the second for
 * a date string. The two strings can be set before or after the hierarchy is built.
 * InitializeHierarchy writes the stored values into the labels, and SetMonthString and
 * SetCurrentDate store their value and push it at once when the matching label already exists.
 * SetManager has to come first, because the labels are created through manager.
 */
using UnityEngine;

[System.Serializable]
public class GUIHierarchyWindowArcticTern : GUIHierarchyWindow
{

	/// <summary>
	/// Displays monthString.
	/// </summary>
	public GUIHierarchyLabel labelText;
	/// <summary>
	/// Displays currentDate.
	/// </summary>
	public GUIHierarchyLabel labelDate;

	public string monthString;
	public string currentDate;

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
	}
	public override bool InitializationRequirementsMet()
	{
		// Initialization is allowed only once; after that this returns false.
		return !initialized;
	}

	public override bool ReadyToInitialize()
	{
		return InitializationAllowed() && InitializationRequirementsMet();
	}

	public override void Initialize()
	{
		base.Initialize();

		AddHierarchyElement(labelText);
		AddHierarchyElement(labelDate);
	}

	public override void InitializeCustomWindow()
	{
		base.InitializeCustomWindow();
	}
	public override void InitializeHierarchy()
	{
		base.InitializeHierarchy();

			// A label that is already assigned is reused, but its alignment and text are applied
			// again on every call.
			if (labelText == null)
		{
			labelText = manager.CreateGUIHierarchyLabel("labelText", contentWrapper.transform, "label");
		}
		labelText.fontData.alignment = TextAnchor.MiddleCenter;
		labelText.label.SetText(monthString, "");
			if (labelDate == null)
		{
			labelDate = manager.CreateGUIHierarchyLabel("labelDate", contentWrapper.transform, "label");
		}
		labelDate.fontData.alignment = TextAnchor.MiddleCenter;
		labelDate.label.SetText(currentDate, "");
	}

	public override void UpdateSprite()
	{
		base.UpdateSprite();
	}

	/// <summary>
	/// The value is stored first, so a later InitializeHierarchy uses it. The null check lets this
	/// be called before the labels exist.
	/// </summary>
	public virtual void SetMonthString(string _monthString)
	{
		monthString = _monthString;
		if (labelText != null)
		{
			labelText.label.SetText(monthString, "");
		}
	}
	/// <summary>
	/// Same pattern as SetMonthString, for the date label.
	/// </summary>
	public virtual void SetCurrentDate(string _currentDate)
	{
		currentDate = _currentDate;
		if (labelDate != null)
		{
			labelDate.label.SetText(currentDate, "");
		}
	}


	/// <summary>
	/// The manager is stored in manager before the base setup, and InitializeHierarchy later uses manager to
	/// create the labels.
	/// </summary>
	public override void SetManager(GUIHierarchyManager _manager)
	{
		manager = _manager;
		SetManager();
	}
	public override void SetManager()
	{
		base.SetManager();
	}

	public override void SetupAutoLayout()
	{
		base.SetupAutoLayout();
	}
	public override void UpdateAutoLayout()
	{
		base.UpdateAutoLayout();
	}
	public override void LateUpdateAutoLayout()
	{
		base.LateUpdateAutoLayout();
	}
	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout(changeType);
	}
	public override void UpdateLayoutOrientation()
	{
		base.UpdateLayoutOrientation();
	}

	public override void StartContentChange()
	{
		base.StartContentChange();
	}

	public override void DoContentChange()
	{
		base.DoContentChange();
	}
	public override void EndContentChange()
	{
		base.EndContentChange();
	}
}
