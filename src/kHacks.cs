/*
 * Applies runtime workarounds. In play mode, Start resets every registered 3D text's line spacing
 * and background offset, and OnReady can spawn an invisible text object. In edit mode, Start makes
 * sure a CameraZoomSpeedManager sits on the same object. Update records button-press times for
 * CheckStuck and buffers Fire1 positions to adjust windowsTouchLeftClickCount on release.
 */
using UnityEngine;
using UnityEngine.UI;
using System; 
using System.Linq;

[AddComponentMenu("Teltatix Assets NG/Service/System/Hacks")]
[ExecuteInEditMode]
[Serializable]
public class kHacks:kAsset
{
	public bool fixDisappearingSpacesBug = true;

	private Vector2 tempMousePos;
	private float tempTime;
	public float stuckTime = 1.5f;


	/// <summary>
	/// Holds one position per frame while Fire1 is held, and is emptied on release.
	/// </summary>
	Vector2[] mouseClickPositions = new Vector2[0];

	void FixDisappearingSpacesBug()
	{
		// To avoid any disappearing spaces in any language.
		GameObject temp = new GameObject("Disappearing Spaces Hack (" + name +")");

		Text text = null;
		if(temp)
		{
			temp.transform.localPosition = new Vector3(-1, -1, 0);
			kService.temporary.Attach(temp);
			text = temp.AddComponent<Text>();
		}

		if(text)
		{
			// The one-character string is made fully transparent below, so the object shows
			// nothing.
			text.text = ".";
			// This changes the color on the Text itself, not on its shared material.
			tempColor = text.color;
			tempColor.a = 0;
			text.color = tempColor;
		}

		kCameraControl currentCamera = kService.cameraManager.GetCurrentCamera();
		if(currentCamera && temp && text)
		{
			int cullingLayer = currentCamera.GetFirstCullingLayer();
			// A result of -1 means no layer was found, so the object keeps its default layer.
			if(cullingLayer != -1)
			{
				temp.layer = cullingLayer;
			}
		}
	}

	private Color tempColor;

	private int windowsTouchLeftClickCount;
	private CameraZoomSpeedManager cameraZoomSpeedManager;

	public virtual void Start()
	{
		if(Application.isPlaying)
		{
			Initialize3DTexts();
		}
		else
		{
			if(cameraZoomSpeedManager == null)
			{
				cameraZoomSpeedManager = gameObject.GetComponent<CameraZoomSpeedManager>();
			}

			if(cameraZoomSpeedManager == null)
			{
				cameraZoomSpeedManager = gameObject.AddComponent<CameraZoomSpeedManager>();
				cameraZoomSpeedManager.Initialize();
			}
		}
	}

	public virtual void Update()
	{
		if(Application.isPlaying)
		{
			if(Input.GetMouseButtonDown(0) == true)
			{
				// Stores the press time when the button goes down; CheckStuck then runs every
				// frame either button stays held.
				tempTime = Time.time;
			}
			
			if(Input.GetMouseButtonDown(1) == true)
			{
				tempTime = Time.time;
			}

			if(Input.GetMouseButton(0) == true)
			{
				CheckStuck();
			}
			
			if(Input.GetMouseButton(1) == true)
			{
				CheckStuck();
			}

			tempMousePos = Input.mousePosition;
			if(Input.GetButton("Fire1") == true)
			{
				// Concat followed by ToArray builds a new array every held frame.
				mouseClickPositions = mouseClickPositions.Concat(new Vector2[]{new Vector2(Input.mousePosition.x, Input.mousePosition.y)}).ToArray();
			}
			else
			{
				// A hold of two or more identical samples lowers the count by one. For example,
				// three frames at (10,20) give -1, while any moved sample leaves the count
				// unchanged.
				if(mouseClickPositions.Length > 1)
				{
					bool samePosition = true;
					for(int i = 1; i < mouseClickPositions.Length; i++)
					{
						if(mouseClickPositions[i] != mouseClickPositions[i - 1]) {samePosition = false;break;}
					}

					if(samePosition)
					{
						windowsTouchLeftClickCount--;
					}
				}
				if(mouseClickPositions.Length != 0)
				{
					// A one-frame press raises the count by one.
					if(mouseClickPositions.Length == 1)
					{
						windowsTouchLeftClickCount++;
					}
					mouseClickPositions = new Vector2[0];
				}
			}
		}
	}

	public virtual void CheckStuck()
	{
	}

	public virtual void Initialize3DTexts()
	{
		foreach(kText3D text in k.textManager.text3Ds)
		{
			text.GetComponent<TextMesh>().lineSpacing = 1;
			text.backgroundSettings.offsetXY.y = 0;
		}
	}
	
	public virtual void OnReady()
	{
		if(fixDisappearingSpacesBug)
		{
			FixDisappearingSpacesBug();
		}
	}
}
