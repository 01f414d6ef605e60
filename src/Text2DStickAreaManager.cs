/*
 * Outside VR headset mode, this component refreshes the blocking-rectangle data for stuck 2D texts
 * every frame and draws those rectangles as debug lines. Start creates a collider parent when none
 * is assigned and hands it to the rect data. Update then feeds the current window rectangles into
 * rectData, rebuilds the corner regions, runs the text raycasts and draws the debug segments, in
 * that order. Drawing projects each screen rect onto a plane at the distance between the current
 * camera and its target.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Type = System.Type;
using Random = UnityEngine.Random;

[Serializable]
public class Text2DStickAreaManager : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	public Text2DStickAreaManagerRectData rectData = new Text2DStickAreaManagerRectData();
	public Text2DStickAreaManagerColliderData colliderData = new Text2DStickAreaManagerColliderData();
	public Transform colliderParent;
	
	float currentTargetDistance;
	
	kCameraControl currentCamera;
	Vector3 screenPoint1;
	Vector3 screenPoint2;
	Vector3 screenPoint3;
	Vector3 screenPoint4;
	Vector3 worldPoint1;
	Vector3 worldPoint2;
	Vector3 worldPoint3;
	Vector3 worldPoint4;
	
	public virtual void Start()
	{
		if(!kGlobals.vrHeadsetMode)
		{
			if (colliderParent == null)
			{
				// The parent sits far below the scene with its x and y scale negated, so a local
				// position given in screen pixels lands at a mirrored world point; the rect data
				// reverses this by subtracting the parent's position and negating x and y.
				colliderParent = new GameObject("text2DStickAreaManagerColliderParent").transform;
				colliderParent.transform.localPosition = new Vector3(0, -10000, 0);
				colliderParent.transform.localEulerAngles = Vector3.zero;
				colliderParent.transform.localScale = new Vector3(-1, -1, 1);
				
				k.temporary.Attach(colliderParent);
			}
			
			// Both links must be made before Update runs, since the rect data's raycasts take
			// their layer mask and helper transforms from colliderParent.
			rectData.SetColliderParent(colliderParent);
			colliderData.SetText2DStickAreaManager(this);
		}
	}
	
	public virtual void UpdateWindowRects()
	{
		// The array is replaced, not appended to, so closed windows drop out on the next frame.
		rectData.blockingRects = k.windowManager.GetWindowRects();
	}
	
	public virtual void Update()
	{
		int i = 0;
		
		if(!kGlobals.vrHeadsetMode)
		{
			// UpdateRects needs the fresh blockingRects, and UpdateRaycast clears the debug arrays
			// before UpdateDebugLines draws them, so each frame draws only its own segments.
			colliderData.Update();
			
			UpdateWindowRects();
			
			rectData.UpdateRects();
			rectData.UpdateRaycast();
			rectData.UpdateDebugLines();
			
			// draw rects of all the UI windows currently open
			for(i = 0; i < rectData.blockingRects.Length; i++)
			{
				DrawVirtualScreenRect(rectData.blockingRects[i], Color.yellow);
			}
			
			// draw rects blocking the left side of the screen
			DrawVirtualScreenRect(rectData.leftTopRect, Color.red);
			DrawVirtualScreenRect(rectData.leftBottomRect, Color.red);
			
			// draw rects blocking the right side of the screen
			DrawVirtualScreenRect(rectData.rightTopRect, Color.red);
			DrawVirtualScreenRect(rectData.rightBottomRect, Color.red);
		}
	}
	
	public virtual void DrawVirtualScreenRect(Rect rect, Color color)
	{
		currentCamera = k.cameraManager.GetCurrentCamera();
		
		if(currentCamera != null)
		{
			if(currentCamera.target != null)
			{
				// The camera-to-target distance is used as the screen z, so ScreenToWorldPoint
				// places all four corners on a plane at the target's depth.
				currentTargetDistance = Vector3.Distance(currentCamera.transform.position, currentCamera.target.position);
				
				// Rect y counts down from the top while screen points count up from the bottom, so
				// y is flipped; with Screen.height 1080, y 100 and height 200, the top edge is at
				// 980 and the bottom at 780.
				screenPoint1 = new Vector3(rect.x, Screen.height - rect.y, currentTargetDistance);
				screenPoint2 = new Vector3(rect.x + rect.width, Screen.height - rect.y, currentTargetDistance);
				screenPoint3 = new Vector3(rect.x + rect.width, Screen.height - (rect.y + rect.height), currentTargetDistance);
				screenPoint4 = new Vector3(rect.x, Screen.height - (rect.y + rect.height), currentTargetDistance);
				
				worldPoint1 = currentCamera.GetComponent<Camera>().ScreenToWorldPoint(screenPoint1);
				worldPoint2 = currentCamera.GetComponent<Camera>().ScreenToWorldPoint(screenPoint2);
				worldPoint3 = currentCamera.GetComponent<Camera>().ScreenToWorldPoint(screenPoint3);
				worldPoint4 = currentCamera.GetComponent<Camera>().ScreenToWorldPoint(screenPoint4);
				
				Debug.DrawLine(worldPoint1, worldPoint2, color);
				Debug.DrawLine(worldPoint2, worldPoint3, color);
				Debug.DrawLine(worldPoint3, worldPoint4, color);
				Debug.DrawLine(worldPoint4, worldPoint1, color);
			}
		}
	}
	
	/// <summary>
	/// Edges become a position and size: left 10, right 110, top 20, bottom 70 give Rect(10, 20,
	/// 100, 50).
	/// </summary>
	public virtual void DrawVirtualScreenRect(VirtualScreenRect virtualScreenRect, Color color)
	{
		Rect rect = new Rect(0,0,0,0);
		
		rect.x = 0 + virtualScreenRect.left;
		rect.width = virtualScreenRect.right - virtualScreenRect.left;
		rect.y = 0 + virtualScreenRect.top;
		rect.height = virtualScreenRect.bottom - virtualScreenRect.top;
		
		DrawVirtualScreenRect(rect, color);
	}
}
