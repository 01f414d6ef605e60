/*
 * Base for table windows: it registers itself with an optional control window on Awake, and it
 * forwards language changes and table index selections to a linked GUIHierarchyWindowTable once
 * one has been set, doing nothing for them until then.
 */
using System;
using UnityEngine;

[Serializable]
public class WindowTable : kWindow
{
	public kCustomWindow controlWindow;

	public GUIHierarchyTableManager guiHierarchyTableManager;

	protected GUIHierarchyWindowTable guiHierarchyWindowTable;

	public override void Awake()
	{
		base.Awake();
		if (controlWindow != null)
		{
			controlWindow.SetControlledWindow(this);
		}
	}

	public virtual void OnReady()
	{
	}

	public override void OnGUI()
	{
	}

	public override void Update()
	{
		base.Update();
	}

	public override void OnDisable()
	{
		base.OnDisable();
	}

	public override void OnEnable()
	{
		base.OnEnable();
	}

	public override void OnLanguageChanged(object[] _params)
	{
		if (guiHierarchyWindowTable != null)
		{
			guiHierarchyWindowTable.OnLanguageChanged(_params);
		}
	}

	public virtual void OnSkinChanged(object[] _params)
	{
	}

	public virtual void SetGUIHierarchyWindowTable(GUIHierarchyWindowTable _guiHierarchyWindow)
	{
		// Stores the GUIHierarchyWindowTable component found on the argument's game object, not
		// the argument reference itself.
		guiHierarchyWindowTable = _guiHierarchyWindow.gameObject.GetComponent<GUIHierarchyWindowTable>();
	}

	public override Type GetGUIHierarchyWindowType()
	{
		return typeof(GUIHierarchyWindowTable);
	}

	public virtual void SetTableIndex(object[] _params)
	{
		// Expects a boxed int in the first slot; an empty array or another type throws here.
		int tableIndex = (int)_params[0];
		if (guiHierarchyWindowTable != null)
		{
			guiHierarchyWindowTable.SetTableIndex(tableIndex);
		}
	}
}
