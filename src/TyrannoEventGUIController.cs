/*
 * Drives a menu object only through messages sent by name. Showing it sends Show, then
 * OnGUIMenuChange, then SetMenuIndex with a one-element object array holding 0 when alive, 1 when
 * dead or 2 at the start.
 */
using System;
using UnityEngine;

[Serializable]
public class TyrannoEventGUIController : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    public GameObject eventGUI;

    public virtual void DoEventGUIHide()
    {
        eventGUI.SendMessage("Hide");
    }

    public virtual void DoEventGUIShow(bool isDead)
    {
        eventGUI.SendMessage("Show");
        object[] index = new object[1];
        if (isDead)
        {
            index[0] = 1;
        }
        else
        {
            index[0] = 0;
        }
        eventGUI.SendMessage("OnGUIMenuChange");
        eventGUI.SendMessage("SetMenuIndex", index);
    }

    public virtual void ShowStartingGUI()
    {
        eventGUI.SendMessage("Show");
        object[] index = new object[1];
        index[0] = 2;
        eventGUI.SendMessage("OnGUIMenuChange");
        eventGUI.SendMessage("SetMenuIndex", index);
    }
}
