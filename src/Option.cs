/*
 * Serializable binding of a named toggle to the option it sets.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Option
{
	public string name;
	public AppToggle toggle;
	public string optionToSet;

	public Option()
	{
		
	}
}
