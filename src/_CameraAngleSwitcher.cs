/*
 * Holds the cameras of a switching group and moves a slider camera between them.
 * CameraAngleSwitcherGroupData keeps cameraData plus switchOrder, an array of indexes into
 * cameraData that sets the order cameras are visited in, read backwards when reverse is set.
 * UpdateSlider maps switchSlider, from 0 to 1, onto positions in that order and places
 * sliderCamera between the two neighbouring cameras. SetSlider and SetSliderAtOrderIndex move the
 * slider from outside.
 */
using UnityEngine;
using System.Linq;

[ExecuteInEditMode]
[System.Serializable]
internal class CameraAngleSwitcherCameraData
{
	[HideInInspector]
	public string name;
	public kCameraControl cameraControl;
	private float currentAngle;
	private float currentDistance;
	/// <summary>
	/// Angle, distance and the closest flag are only stored here; callers set and read them.
	/// </summary>
	private bool isTheClosest;

    public virtual void  SetTheClosest ( bool _isTheClosest  )
    {
		isTheClosest = _isTheClosest;
    }
    public virtual bool  IsTheClosest (  )
    {
		return isTheClosest;
    }

    public virtual void  SetCurrentAngle ( float _currentAngle  )
    {
		currentAngle = _currentAngle;
    }
    public virtual float  GetCurrentAngle (  )
    {
		return currentAngle;
    }

    public virtual void  SetCurrentDistance ( float _currentDistance  )
    {
		currentDistance = _currentDistance;
    }
    public virtual float  GetCurrentDistance (  )
    {
		return currentDistance;
    }

    public CameraAngleSwitcherCameraData ( kCameraControl _cameraControl  )
	{
		cameraControl = _cameraControl;
	}
}

[System.Serializable]
internal class CameraAngleSwitcherGroupData
{
	[HideInInspector]
	public string name;
	public CameraAngleSwitcherCameraData[] cameraData = new CameraAngleSwitcherCameraData[0];
	public int cameraIndex;
	int lastCameraIndex;
	public int switchOrderIndex;
	public int[] switchOrder = new int[0];
	int nextSwitchOrderIndex;
	int lastSwitchOrderIndex;
	public bool reverse;
	[HideInInspector]
	public float switchSlider;
	[HideInInspector]
	public float desiredSwitchSlider;
	float switchSliderLerpSpeed = 10;
	[HideInInspector]
	public Camera sliderCamera;
	kCameraControl sliderCameraFrom;
	kCameraControl sliderCameraTo;
	float switchSliderUnitSize;
	float switchSliderValue;
	float switchSliderMod;
	Vector3 sliderCameraTarget;
	bool updateIndexByDrag;

	public CameraAngleSwitcherGroupData ( kCameraControl _cameraControl  )
	{
		AddCamera(_cameraControl);
	}

    public virtual void  AddCamera ( kCameraControl cameraControl  )
    {
	    cameraData = Enumerable.ToArray(Enumerable.Concat(cameraData, new CameraAngleSwitcherCameraData[]{new CameraAngleSwitcherCameraData(cameraControl)}));
    }

    public virtual void  Update (  )
    {
	    for(int i=0; i<cameraData.Length; i++)
	    {
	    	// Copies the GameObject names for display, so every cameraControl must be non-null.
	    	cameraData[i].name = cameraData[i].cameraControl.name;
	    }
	    if(cameraData.Length > 0 && switchOrder.Length > 0)
	    {
	    	// The group takes the name of the first camera in switchOrder.
	    	name = cameraData[switchOrder[0]].name;
	    }
    }

    public virtual int  GetSwitchOrderIndex ( int _index  )
    {
	    // Reverse keeps position 0 and mirrors the rest: with 4 entries, 1 becomes 3, 2 stays 2,
	    // and 3 becomes 1.
	    if(reverse == true && _index > 0) { _index = Mathf.Abs(_index - switchOrder.Length); }
	    return _index;
    }
    public virtual int  GetCameraIndexInOrder ( int _index  )
    {
    	return switchOrder[GetSwitchOrderIndex(_index)];
    }

    public virtual void  UpdateSlider (  )
    {
	    // One unit is the slider distance between neighbouring positions, so the first position is
	    // at 0 and the last at 1. E.g. with 4 entries the unit is 1/3; switchSlider 0.5 gives
	    // value 1.5, index 1 while dragging, next index 2 and remainder 0.5, so the slider settles
	    // at 2/3.
	    switchSliderUnitSize = 1f/(switchOrder.Length-1);
	    switchSliderValue = switchSlider/switchSliderUnitSize;
	
	    if(updateIndexByDrag == true) { switchOrderIndex = Mathf.FloorToInt(switchSliderValue); }
	    if(switchOrderIndex >= switchOrder.Length) { switchOrderIndex = 0; }
	    nextSwitchOrderIndex = switchOrderIndex+1;
	
	    if(switchSliderValue >= switchOrder.Length) { switchSliderValue = 0; }
	    switchSliderMod = switchSliderValue-switchOrderIndex;
	    if(switchSliderMod < .5f) { desiredSwitchSlider = switchSliderUnitSize*switchOrderIndex; }
	    else { desiredSwitchSlider = switchSliderUnitSize*nextSwitchOrderIndex; }

	    if(nextSwitchOrderIndex >= switchOrder.Length) { nextSwitchOrderIndex = 0; }
	
	    // Eases toward the target only when it is within two units; a farther target is reached in
	    // one jump.
	    if(Mathf.Abs(switchSlider-desiredSwitchSlider) < switchSliderUnitSize*2) { switchSlider = Mathf.Lerp(switchSlider,desiredSwitchSlider,Time.deltaTime*switchSliderLerpSpeed); }
	    else { switchSlider = desiredSwitchSlider; }
	
	    if(switchOrderIndex >= 0 && switchOrderIndex < switchOrder.Length && GetCameraIndexInOrder(switchOrderIndex) >= 0 && GetCameraIndexInOrder(switchOrderIndex) < cameraData.Length) { sliderCameraFrom = cameraData[GetCameraIndexInOrder(switchOrderIndex)].cameraControl; }
	    if(nextSwitchOrderIndex >= 0 && nextSwitchOrderIndex < switchOrder.Length && GetCameraIndexInOrder(nextSwitchOrderIndex) >= 0 && GetCameraIndexInOrder(nextSwitchOrderIndex) < cameraData.Length) { sliderCameraTo = cameraData[GetCameraIndexInOrder(nextSwitchOrderIndex)].cameraControl; }
	    
	    UpdateSliderCamera();
    }
    /// <summary>
    /// Places the camera between the two cameras by the remainder and aims it at the matching point
    /// between their targets. It relies on UpdateSlider having set both endpoints.
    /// </summary>
    public virtual void  UpdateSliderCamera (  )
    {
		if(sliderCamera != null)
		{
		    sliderCamera.transform.position = Vector3.Lerp(sliderCameraFrom.transform.position,sliderCameraTo.transform.position,switchSliderMod);
		    sliderCameraTarget = Vector3.Lerp(sliderCameraFrom.target.position,sliderCameraTo.target.position,switchSliderMod);
		    sliderCamera.transform.rotation = Quaternion.LookRotation(sliderCameraTarget - sliderCamera.transform.position);
		}
    }

    public virtual void  SetSlider ( float _sliderValue  )
    {
		updateIndexByDrag = true;
		desiredSwitchSlider = _sliderValue;
		switchSlider = _sliderValue;
    }
    public virtual void  SetSliderAtOrderIndex ( int _index  )
    {
    	updateIndexByDrag = false;
		// Uses the unit size from the last UpdateSlider call, which is 0 before the first call.
		desiredSwitchSlider = switchSliderUnitSize*_index;
		switchSlider = desiredSwitchSlider;
		switchOrderIndex = _index;
    }
    /// <summary>
    /// Returns the slider position that shows the given camera index, taking reverse into account,
    /// or -1 if the index is not in switchOrder.
    /// </summary>
    public virtual int  GetSwitchOrderIndexByCameraIndex ( int _index  )
    {
    	int i = 0; i = 0;
    	while(i < switchOrder.Length)
    	{
    		if(switchOrder[GetSwitchOrderIndex(i)] == _index) { return i; }
    		i++;
    	}
    	return -1;
    }
}
