using UnityEngine;
using System;
using LitJson;
using EasyAR;
/// <summary>
/// Pending logic .
/// </summary>
[System.Serializable]
public class PendingLogicCameraSwitchStruct{
	/// <summary>
	/// The name of the camera.
	/// </summary>
	public string cameraName;
	/// <summary>
	/// The delay.
	/// </summary>
	public float delay;
	/// <summary>
	/// Initializes a new instance of the <see cref="PendingLogicCameraSwitchStruct"/> class.
	/// </summary>
	/// <param name="_cameraName">Camera name.</param>
	/// <param name="_delay">Delay.</param>
	public PendingLogicCameraSwitchStruct(string _cameraName,float _delay){
		// The empty string is overwritten on the next line; a null camera name is still stored as
		// null.
		cameraName="";
		cameraName=_cameraName;
		delay=_delay;
	}
}
