/*
 * Switches which group renderers are active as a referenced AnimationLayerChange's clip moves
 * through its time phases. In play mode, Update reads the reference clip's time and maps it to a
 * phase with the reference's GetPhaseIndex. It calls GroupRenderSwitch with that phase's camera
 * names whenever the phase changes or the reference camera has just become enabled again. In edit
 * mode it seeds phases from the reference's start and end times when the list is empty, and
 * otherwise refreshes each phase's label. Because the reference's index is used on this phases
 * array, the two lists must line up index by index.
 */
using System;
using UnityEngine;
using System.Linq;

[Serializable]
public class GroupRenderPhaseStruct
{
	[HideInInspector]
	public string name = "";
	
	public float startTime;
	
	public float endTime;
	
	public kCameraControl[] cameras = new kCameraControl[0];
}

[Serializable]
[ExecuteInEditMode]
public class AnimationGroupRenderChange : MonoBehaviour
{
	public static string version = "1.0.1";
	
	[HideInInspector]
	public string additionalProperties;
	
	public GroupRenderPhaseStruct[] phases = new GroupRenderPhaseStruct[0];
	
	public AnimationLayerChange reference;
	
	public GroupRenderSwitcher groupRenderSwitcher;
	
	/// <summary>
	/// -1 means no phase has been applied yet, so the first valid phase always triggers a switch.
	/// </summary>
	private int currentPhase = -1;
	
	/// <summary>
	/// Cleared whenever the reference camera is missing or disabled, so re-enabling it forces a
	/// switch even if the phase has not changed.
	/// </summary>
	private bool cameraEnabled;
	
	private GroupRenderPhaseStruct thisPhase;
	
	/// <summary>
	/// Formats seconds as minutes and zero-padded seconds, for example 75.4 gives "1:15" and 65
	/// gives "1:05".
	/// </summary>
	public virtual string ConvertToMinutes( float seconds )
	{
		int roundedSeconds = Mathf.FloorToInt( seconds % 60 );
		
		string roundedSecondsString;
		
		if( roundedSeconds < 10 )
		{
			roundedSecondsString = "0" + roundedSeconds;
		}
		else
		{
			roundedSecondsString = "" + roundedSeconds;
		}
		
		return Mathf.Floor( seconds / 60 ) + ":" + roundedSecondsString;
	}
	
	public virtual void GroupRenderSwitch( int index )
	{
		if( groupRenderSwitcher )
		{
			string[] kCameraControlNames = new string[0];
			
			foreach( kCameraControl k in phases[index].cameras )
			{
				kCameraControlNames = kCameraControlNames.Concat( new string[]{ k.name } ).ToArray();
			}
			
			groupRenderSwitcher.SwitchRenderer( kCameraControlNames, true, true );
		}
	}
	
	public virtual void Update()
	{
		if( Application.isPlaying )
		{
		    if( reference && reference.animatedCamera && reference.animatedCamera.enabled ) // for playmode
			{
				float currentTime = reference.animations[ reference.animations.clip.name ].time;
				
				int newPhase = reference.GetPhaseIndex( currentTime );
				
				if( newPhase > -1 && ( newPhase != currentPhase || !cameraEnabled ) )
				{
					GroupRenderSwitch( newPhase );

					currentPhase = newPhase;

					cameraEnabled = true;
				}
			}
			else
			{
				cameraEnabled = false;
			}
		}
		else
		{		
			if( reference ) // for edit mode
			{
				// Seeding happens only while the list is empty; after that, later edits to the
				// reference's phases are not copied over.
				if( phases.Length == 0 )
				{
					phases = new GroupRenderPhaseStruct[0];
					
					for( int i = 0; i < reference.phases.Length; i++ )
					{
						thisPhase = new GroupRenderPhaseStruct();
						
						thisPhase.startTime = reference.phases[ i ].startTime;
						
						thisPhase.endTime = reference.phases[ i ].endTime;
						
						phases = phases.Concat( new GroupRenderPhaseStruct[]{ thisPhase } ).ToArray();
					}
				}
				else
				{
					for( int i = 0; i < phases.Length; i++ )
					{
						string name = "";
						
						for( int j = 0; j < phases[i].cameras.Length; j++ )
						{
							// Builds a label such as "0:00 - 1:15 A B" for a phase running from 0
							// to 75 seconds with cameras named A and B.
							name += " " + phases[i].cameras[j].name;
						}
						
						phases[ i ].name = ConvertToMinutes( phases[ i ].startTime ) + " - " + ConvertToMinutes( phases[ i ].endTime ) + name;
					}
				}
			}
		}
	}
}
