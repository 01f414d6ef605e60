/*
 * Two serializable data holders, each keyed by an id with paired visibility and state booleans,
 * all false by default; only the button version adds negateState.
 */
using UnityEngine;

[System.Serializable]
public class TemplateEventSetControlButton
{
	public string id;
	public bool setVisible = false;
	public bool visible = false;
	public bool setState = false;
	public bool state = false;
	public bool negateState = false;
}

[System.Serializable]
public class TemplateEventSetControlIcon
{
    public string id;
    public bool setVisible = false;
    public bool visible = false;
    public bool setState = false;
    public bool state = false;
}
