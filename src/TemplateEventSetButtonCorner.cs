/*
 * Event that, when started, finds every CornerButton in the scene and applies configured
 * visibility and state changes to those whose id matches an entry.
 */
using UnityEngine;

#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

/// <summary>
/// One entry per target id; setVisible and setState decide whether visible and state are applied at
/// all.
/// </summary>
[System.Serializable]
public class TemplateEventSetCornerButton : System.Object {
	public string id;
	public bool setVisible;
	public bool visible;
	public bool setState;
	public bool state;
}

[System.Serializable]
[ExecuteInEditMode]
public class TemplateEventSetButtonCorner : TemplateEvent {
	public TemplateEventSetCornerButton[] cornerButtons = new TemplateEventSetCornerButton[0];

	public override void Awake(){
		base.Awake();
		SetName();
		color = new Color(((float)150)/((float)255),((float)215)/((float)255),((float)255)/((float)255),0.5f);
	}

	/// <summary>
	/// Builds a readable summary in details, with one segment per entry that lists only the changes
	/// it applies.
	/// </summary>
	public override void SetName(){
		int i = 0;
		gameObject.name = "[Set Button Corner] ";
		gameObject.name += " "+id;
		details = "";
		for(i = 0; i < cornerButtons.Length; i++) {
			details += "|" + cornerButtons[i].id + " ";
			if(cornerButtons[i].setVisible)
				details += "|  set Visible <- " + cornerButtons[i].visible + " ";
			if(cornerButtons[i].setState)
				details += "|  set State <- " + cornerButtons[i].state + " ";
		}
	}

	public override void Start(){
		base.Start();
	}

	public override void Update(){
		base.Update();
	}

	public override void StartEventSpecific(object[] _params){
		int i = 0;
		int j = 0;
		RegisterEventStart();

		// Every CornerButton sharing an entry's id is changed, so duplicate ids are all affected,
		// and entries with an empty id are skipped. The work sits between RegisterEventStart and
		// RegisterEventEnd.
		CornerButton[] cornerButtonList = (CornerButton[]) FindObjectsOfType(typeof(CornerButton));

		for(i = 0; i < cornerButtons.Length; i++) {
			if (cornerButtons[i].id != "") {
				for(j = 0; j < cornerButtonList.Length; j++) {
					if(cornerButtons[i].id == cornerButtonList[j].id) {
						if(cornerButtons[i].setVisible)
							cornerButtonList[j].SetVisible(new object[]{cornerButtons[i].visible,null});
						if(cornerButtons[i].setState)
							cornerButtonList[j].SetState(new object[]{cornerButtons[i].state,null});
					}
				}
			}
		}

		RegisterEventEnd();
	}
}
