/*
 * Wraps the chem game window. When the hierarchy window is assigned, it casts that window to
 * GUIHierarchyWindowChemGame and hands it chemGame. Reset, right and wrong display, and evaluation
 * alpha calls are then forwarded to it and do nothing while none is set. Disabling also stops the
 * text-to-speech audio keyed by this type's name.
 */
using UnityEngine;
using System;

[System.Serializable]
public class WindowChemGame: kWindow {
	public ChemGame chemGame;
	private GUIHierarchyWindowChemGame guiHierarchyWindowChemGame;
	
	/// <summary>
	/// Exact-match linear search that returns true at the first equal string and false for an empty
	/// array.
	/// </summary>
	public virtual bool IsStringInArray(string s, string[] array)
	{
		int i = 0;
		for(i=0;i<array.Length;i++)
		{
			if(s == array[i])
			{
				return true;
			}
		}
		return false;
	}

	public override void Update ()
	{
		
		base.Update();
	}

	public override void Content(Rect rect, bool isRTL, Event eventReference)
	{
	}

	public void Start() {

	}
	
	public override void OnEnable()
	{
		base.OnEnable();
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		k.textToSpeech.StopAudio(this.GetType().ToString());
	}
	
	public override void OnLanguageChanged(object[] _params)
	{
	}
	
	public override void SetGUIHierarchyWindow(GUIHierarchyWindow _guiHierarchyWindow)
	{
		base.SetGUIHierarchyWindow(_guiHierarchyWindow);
		// The cast throws when a different hierarchy window type is passed;
		// GetGUIHierarchyWindowType names the expected type.
		guiHierarchyWindowChemGame = (GUIHierarchyWindowChemGame)_guiHierarchyWindow;
		guiHierarchyWindowChemGame.chemGame = chemGame;
	}
	
	public override Type GetGUIHierarchyWindowType()
	{
		return typeof(GUIHierarchyWindowChemGame);
	}
	
	public virtual void ResetGame()
	{
		if(guiHierarchyWindowChemGame)
		{
			guiHierarchyWindowChemGame.ResetGame();
		}
	}
	
	public void ShowRight()
	{
		if(guiHierarchyWindowChemGame)
		{
			guiHierarchyWindowChemGame.ShowRight();
		}
	}
	
	public void ShowWrong()
	{
		if(guiHierarchyWindowChemGame)
		{
			guiHierarchyWindowChemGame.ShowWrong();
		}
	}
	
	public void SetEvaluationAlpha(float _alpha)
	{
		if(guiHierarchyWindowChemGame)
		{
			guiHierarchyWindowChemGame.SetEvaluationAlpha(_alpha);
		}
	}
}
