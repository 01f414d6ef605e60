/*
 * Toggle event that starts the enable or disable event bound to the current control button when a
 * corner-button call carrying this event's id arrives.
 */
using UnityEngine;


#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

[System.Serializable]
[ExecuteInEditMode]
public class TemplateEventButtonCorner : TemplateEventButtonToggle {

	public override void Awake(){
		base.Awake();	
		gameObject.name = "[Corner Button] ";
		gameObject.name += " "+id;
		details = "";
		color = new Color(((float)150)/((float)255),((float)215)/((float)255),((float)255)/((float)255),0.5f);
	}

	public override void Start(){
		base.Start();
	}

	public override void Update(){
		base.Update();
	}

	public override void StartEventSpecific(object[] _params){
	}

	public virtual void SetOn(){
		OnCornerButtonClick(new object[]{null,id,true});
	}

	public virtual void SetOff(){
		OnCornerButtonClick(new object[]{null,id,false});
	}

	/// <summary>
	/// _params holds a CornerButton, an id and a state. When a current control button exists and
	/// the id equals this event's id, the first buttonEvents entry bound to that control button
	/// starts its enable event for true or its disable event for false. SetOn and SetOff call this
	/// with a null button and this event's own id.
	/// </summary>
	public virtual void OnCornerButtonClick(object[] _params){
		int i = 0;
		CornerButton dummy = _params[0]as CornerButton;
		string __id = System.Convert.ToString(_params[1]);

		if(k.controlButtons.GetCurrentButton()!=null){
			string ___id = k.controlButtons.GetCurrentButton().id;

			string tempId = k.controlButtons.GetCurrentButton().id;

			bool state = System.Convert.ToBoolean(_params[2]);
			if(__id==id){
				for(i=0; i<buttonEvents.Length; i++){
					if(buttonEvents[i].button!=null){
						if(buttonEvents[i].button.id==___id){
								if(state){
									StartButtonEventOnEnable(i);
								} else {
									StartButtonEventOnDisable(i);
								}
							return;
						}
					}
				}
			}
		}
	}



}
