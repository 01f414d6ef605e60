/*
 * This component registers the kText2D and kText3D components found under this object and records
 * which cameras show them. In play mode, Start gives every registered text a reference back to
 * this layer. In the editor, if no cameras are set, Start picks the first camera whose culling
 * mask includes this object's layer.
 */
using System;
using System.Linq;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Type = System.Type;
using Random = UnityEngine.Random;

[ExecuteInEditMode]
public class TextLayer : MonoBehaviour
{
	public kCameraControl[] cameras = new kCameraControl[0];
	
    public kText2D[] text2Ds = new kText2D[0];
    public kText3D[] text3Ds = new kText3D[0];

    public virtual void Start()
	{
		int i = 0;
		
		foreach(kText2D _text2D in GetComponentsInChildren<kText2D>())
		{
			AddText2D(_text2D);
		}
		
		foreach(kText3D _text3D in GetComponentsInChildren<kText3D>())
		{
			AddText3D(_text3D);
		}
		
		if(Application.isPlaying)
		{
			for(i = 0; i < text2Ds.Length; i++)
			{
				text2Ds[i].SetTextLayer(this);
			}
			for(i = 0; i < text3Ds.Length; i++)
			{
				text3Ds[i].SetTextLayer(this);
			}
		}
		else
		{
			if(cameras.Length == 0)
			{
				cameras = new kCameraControl[1]{GetCameraControlByLayer(gameObject.layer)};
			}
		}
	}
	
	public kCameraControl GetCameraControlByLayer(int _layer)
	{
		// Requires a kCameraManager in the scene and returns null when no camera's culling mask
		// contains the layer.
		kCameraManager _cameraManager = FindObjectOfType<kCameraManager>();
		int i = 0;
		for(i = 0; i < _cameraManager.cameras.Length; i++)
		{
			if(_cameraManager.IsLayerOnLayerMask(_layer, _cameraManager.cameras[i].GetComponent<Camera>().cullingMask))
			{
				return _cameraManager.cameras[i];
			}
		}
		return null;
	}
	
	public bool IsVisibleOnCamera(kCameraControl _cameraControl)
	{
		int i = 0;
		for(i = 0; i < cameras.Length; i++)
		{
			// Membership is an equality check against each listed camera; an empty list reports
			// false.
			if(_cameraControl == cameras[i])
			{
				return true;
			}
		}
		return false;
	}
    
    public void AddText2D(kText2D _text2D)
    {
        int i = 0;
        bool alreadyExists = false;
        // A linear duplicate check means calling this again with the same text leaves the array
        // unchanged.
        for(i = 0; i < text2Ds.Length; i++)
        {
            if(text2Ds[i] == _text2D)
            {
                alreadyExists = true;
                break;
            }
        }
        if(!alreadyExists)
        {
            text2Ds = text2Ds.Concat(new kText2D[1]{_text2D}).ToArray();
        }
    }
    
    public void AddText3D(kText3D _text3D)
    {
        int i = 0;
        bool alreadyExists = false;
        // Uses the same duplicate rule as AddText2D, so each 3D text appears at most once.
        for(i = 0; i < text3Ds.Length; i++)
        {
            if(text3Ds[i] == _text3D)
            {
                alreadyExists = true;
                break;
            }
        }
        if(!alreadyExists)
        {
            text3Ds = text3Ds.Concat(new kText3D[1]{_text3D}).ToArray();
        }
    }
	
	public virtual void Update()
	{
	}
}
