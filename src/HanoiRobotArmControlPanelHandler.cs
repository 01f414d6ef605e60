using System;
using UnityEngine;

/// <summary>
/// One panel button and the rod pair it moves between, plus the materials shown for each feedback
/// state.
/// </summary>
[System.Serializable]
public class HanoiRobotArmControlPanelHandlerFunctionStruct
{
	/// <summary>
	/// The button.
	/// </summary>
	public Renderer button;
	
	/// <summary>
	/// If true it will execute the function on button press.
	/// </summary>
	public bool active = false;
	
	/// <summary>
	/// The push animation.
	/// </summary>
	public Animation pushAnimation = null;
	
	/// <summary>
	/// The push sound.
	/// </summary>
	public AudioSource pushSound = null;
	
	/// <summary>
	/// The rod from.
	/// </summary>
	public HanoiRobotArmHandlerRod rodFrom = null;
	
	/// <summary>
	/// The rod to.
	/// </summary>
	public HanoiRobotArmHandlerRod rodTo = null;
	
	/// <summary>
	/// The active button material.
	/// </summary>
	public Material activeButton = null;
	
	/// <summary>
	/// The inactive button material.
	/// </summary>
	public Material inactiveButton = null;
	
	/// <summary>
	/// The right button material.
	/// </summary>
	public Material rightButton = null;
	
	/// <summary>
	/// The wrong button material.
	/// </summary>
	public Material wrongButton = null;
}

[ExecuteInEditMode]
[System.Serializable]
public class HanoiRobotArmControlPanelHandler : MonoBehaviour
{
	/// <summary>
	/// The handler.
	/// </summary>
	public HanoiRobotArmHandler handler = null;
	
	/// <summary>
	/// The functions this panel can fulfill.
	/// </summary>
	public HanoiRobotArmControlPanelHandlerFunctionStruct[] functions = new HanoiRobotArmControlPanelHandlerFunctionStruct[0];
	
	/// <summary>
	/// The beep sound.
	/// </summary>
	public AudioSource beepSound = null;
	
	/// <summary>
	/// The additional properties.
	/// </summary>
	[HideInInspector]
	public string additionalProperties = null;
	
	/// <summary>
	/// Handles a button push message.
	/// </summary>
	/// <param name='_params'>
	/// _params.
	/// </param>
	public virtual void ButtonPush(object[] _params)
	{
		if(_params.Length>0)
		{
			// A non-GameObject argument becomes null and then matches no function button.
			GameObject button = _params[0] as GameObject;
			for(int o=0; o<functions.Length; o++)
			{
				if(functions[o].button.gameObject==button)
				{
					// A push is accepted only when no transition runs, the mode is normal and the
					// arm is fully ready (exactly 1.0), so presses during animations are ignored.
					if(handler.TransitionInPorgress()==false && handler.handlerMode==HanoiRobotArmHandlerMode.normal && handler.animationControl.GetArmReady()==1.0f)
					{
						ButtonPush(functions[o]);
						Debug.Log("ButtonPush - function " + o);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public virtual void Start()
	{
		// Store the initial handler mode
		if(handler!=null)
			previousHandlerMode = handler.handlerMode;
	}
	
	/// <summary>
	/// The previous handler mode
	/// </summary>
	HanoiRobotArmHandlerMode previousHandlerMode = HanoiRobotArmHandlerMode.normal;
	
	/// <summary>
	/// The buttons active.
	/// </summary>
	bool buttonsActive = false;
	
	/// <summary>
	/// The last buttons active.
	/// </summary>
	bool lastButtonsActive = false;
	
	/// <summary>
	/// Delayeds the move.
	/// </summary>
	/// <returns>
	/// The move.
	/// </returns>
	/// <param name='functionStruct'>
	/// Function struct.
	/// </param>
	/// <param name='delay'>
	/// Delay.
	/// </param>
	public virtual System.Collections.IEnumerator DelayedMove(HanoiRobotArmControlPanelHandlerFunctionStruct functionStruct, float delay)
	{
		// The move waits this delay so the push animation and sound start before the arm reacts.
		yield return new WaitForSeconds(delay);
		// The last argument is true only in play mode, so edit-mode moves get the non-play path of
		// DoMove.
		handler.DoMove(functionStruct.rodFrom, functionStruct.rodTo, Application.isPlaying==true);
	}
	
	/// <summary>
	/// Sets the button material.
	/// </summary>
	/// <param name='button'>
	/// Button.
	/// </param>
	/// <param name='material'>
	/// Material.
	/// </param>
	public virtual void SetButtonMaterial(Renderer button, Material material)
	{
		Debug.Log(gameObject.name + " - SetButtonMaterial" ?? "");
		// In play mode material gives the renderer its own instance; in edit mode sharedMaterial
		// is set so the asset in the scene is changed without creating instances.
		if (Application.isPlaying == true)
			button.material = material;
		else
			button.sharedMaterial = material;
	}
	
	/// <summary>
	/// Sets the button material.
	/// </summary>
	/// <returns>
	/// The button material.
	/// </returns>
	/// <param name='functionStruct'>
	/// Function struct.
	/// </param>
	/// <param name='material'>
	/// Material.
	/// </param>
	public virtual System.Collections.IEnumerator SetButtonMaterial(HanoiRobotArmControlPanelHandlerFunctionStruct functionStruct, Material material)
	{
		SetButtonMaterial(functionStruct.button, material);
		
		// The feedback material stays for a quarter second, then the button shows the state
		// buttonsActive has at that moment, not at the press.
		yield return new WaitForSeconds(0.25f);
		
		SetButtonMaterial(functionStruct.button, buttonsActive==true?functionStruct.activeButton:functionStruct.inactiveButton);
	}
	
	/// <summary>
	/// Buttons the push.
	/// </summary>
	/// <param name='functionStruct'>
	/// Function struct.
	/// </param>
	public virtual void ButtonPush(HanoiRobotArmControlPanelHandlerFunctionStruct functionStruct)
	{
		Debug.Log(gameObject.name + " - ButtonPush" ?? "");
		
		if(handler!=null)
		{
			if(functionStruct.pushAnimation!=null)
				functionStruct.pushAnimation.Play();
			
			if(functionStruct.pushSound!=null)
				functionStruct.pushSound.Play();
			
			// active is refreshed every frame in Update from CanMove, so only legal moves run; an
			// illegal press beeps and flashes the wrong material.
			if(functionStruct.active==true)
			{
				StartCoroutine(DelayedMove(functionStruct, 0.25f));
				StartCoroutine(SetButtonMaterial(functionStruct, functionStruct.rightButton));
			}
			else
			{
				if(beepSound!=null)
					beepSound.Play();
				
				StartCoroutine(SetButtonMaterial(functionStruct, functionStruct.wrongButton));
			}
		}
	}
	
	/// <summary>
	/// Sets the functions button active.
	/// </summary>
	/// <param name='_active'>
	/// If set to <c>true</c> active.
	/// </param>
	public virtual void SetFunctionsButtonActive(bool _active)
	{
		for(int i=0; i<functions.Length; i++)
		{
			if(_active == true)
				StartCoroutine(SetButtonMaterial(functions[i], functions[i].activeButton));
			else
				StartCoroutine(SetButtonMaterial(functions[i], functions[i].inactiveButton));
		}
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	public virtual void Update()
	{
		// Enables or disables the functions of this button panel
		for(int i=0; i<functions.Length; i++)
		{
			if(handler!=null)
				functions[i].active = handler.CanMove(functions[i].rodFrom, functions[i].rodTo);
		}
		
		// handler is dereferenced here without the null check used above, so a panel needs a
		// handler assigned.
		buttonsActive = handler.handlerMode==HanoiRobotArmHandlerMode.normal && handler.handlerState==HanoiRobotArmHandlerState.normal && handler.TransitionInPorgress()==false;
		
		// Materials are only reset when the enabled state flips, avoiding restarting coroutines
		// every frame.
		if(lastButtonsActive!=buttonsActive)
		{
			SetFunctionsButtonActive(buttonsActive);
			
			lastButtonsActive = buttonsActive;
		}
	}
}
