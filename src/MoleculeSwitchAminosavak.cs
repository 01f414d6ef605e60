/*
 * Shows exactly one child of this object at a time, choosing the first view from the children
 * present and switching views when control buttons send known ids. Awake passes the "jelenet"
 * scene object to k.events.AddToReceivers with broadcast sending and scans the children to set
 * isIonType. Start then uses isIonType to show "kis_ion" or "Kis". ShowView is the single place
 * where visibility changes.
 */
using System;
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode()]
public class MoleculeSwitchAminosavak : MonoBehaviour
{

    public bool isIonType = true;

    [HideInInspector()]
    public string additionalProperties;


    public virtual void Awake()
    {
      GameObject sceneRoot = GameObject.Find("jelenet");
      if ((bool) sceneRoot)
      {
        k.events.AddToReceivers(sceneRoot, MessageSendingMethod.Broadcast, false);
      }
      // If both "Kis" and "kis_ion" exist, the one later in child order wins. For example, a "Kis"
      // child followed by a "kis_ion" child ends with isIonType true.
      foreach (Transform item in transform)
      {
        if (item.name == "Kis")
        {
          isIonType = false;
          continue;
        }
        if (!(item.name == "kis_ion"))
        {
          continue;
        }
        isIonType = true;
      }
    }

    public virtual void Start()
    {
      if (isIonType)
      {
        ShowView("kis_ion");
      }
      else
      {
        ShowView("Kis");
      }
    }

    public virtual void ShowView(string name)
    {
      foreach (Transform item in transform)
      {
        // The name match is exact and case-sensitive. If no child matches, every child is
        // deactivated.
        item.gameObject.SetActive(item.name.Equals(name));
      }
    }

    public virtual void OnControlButtonClick(object[] _params)
    {
      if (_params != null && !(_params[0] == null))
      {
        // A first argument of any other type fails the cast and is ignored.
        ControlButtonStruct controlButtonStruct = _params[0] as ControlButtonStruct;
        if (!(controlButtonStruct == null))
        {
          // An id not in this chain leaves the current view unchanged.
          if (controlButtonStruct.id == "Ion")
          {
            ShowView("kis_ion");
          }
          else if (controlButtonStruct.id == "Ionter")
          {
            ShowView("nagy_ion");
          }
          else if (controlButtonStruct.id == "Molekula")
          {
            ShowView("kis_molekula");
          }
          else if (controlButtonStruct.id == "Molekulater")
          {
            ShowView("nagy_molekula");
          }
          else if (controlButtonStruct.id == "Golyo")
          {
            ShowView("Kis");
          }
          else if (controlButtonStruct.id == "Terkitoltes")
          {
            ShowView("Nagy");
          }
        }
      }
    }

}
