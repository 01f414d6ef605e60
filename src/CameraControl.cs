/*
 * Groups camera settings into one serializable class per mode or concern, such as anaglyph,
 * walking, third person, free view, rotation, zoom, pan controls, click walking and surface
 * panning. CameraControl gathers one instance of each. Every group field on CameraControl is
 * created by its initializer, so a freshly added component has no null groups, and WalkingClass
 * likewise owns its own ClickSettingsClass. The component's Awake is empty, so these values matter
 * only to code that reads them.
 */
using System;
using UnityEngine;

[System.Serializable]
public class anaglyphClass
{
	public float eyeDistance = 0.035f;
	public float focalDistance = 6.5f;
	public bool focalDistanceEnabled = true;
}

[System.Serializable]
public class WalkingClass
{
	public bool keepLastPosition = false;
	public float dampening = 0.0f;
	public float gravity = 20.0f;
	public float jumpSpeed = 8.0f;
	public float minimumX = -360.0f;
	public float maximumX = 360.0f;
	public float minimumY = -60.0f;
	public float maximumY = 60.0f;
	public float sensitivityX = 10.0f;
	public float sensitivityY = 10.0f;
	public float turnSpeed = 5.0f;
	public float walkSpeed = 5.0f;
	/// <summary>
	/// ClickSettingsClass has its own turnSpeed and walkSpeed, distinct from the two fields above
	/// even though all default to 5.0. Setting one pair leaves the other unchanged.
	/// </summary>
	public ClickSettingsClass clickSettings = new ClickSettingsClass();
}

[System.Serializable]
public class AnimatedClass
{
	/// <summary>
	/// A new RotaionAxesClass has all three axis flags false and a zero value vector.
	/// </summary>
	public RotaionAxesClass fixAnimatedTargetAxis = new RotaionAxesClass();
	public bool lookAtTarget = true;
	public bool resetPosition = true;
}

[System.Serializable]
public class FixedClass
{
	public bool resetPosition = true;
}

[System.Serializable]
public class ThirdPersonClass
{
	public bool keepLastPosition = false;
	public Transform fixedViewTransform = null;
	public float altitude = 0.0f;
	public bool cameraFollow = true;
	public float gravity = 20.0f;
	public float jumpSpeed = 8.0f;
	public float minimumX = -360.0f;
	public float maximumX = 360.0f;
	public float minimumY = -60.0f;
	public float maximumY = 60.0f;
	/// <summary>
	/// The third-person defaults are 250 and 200, while ControlsClass uses 250 and 150 for xSpeed
	/// and ySpeed. The two groups are independent.
	/// </summary>
	public float speedX = 250.0f;
	public float speedY = 200.0f;
	public float turnSpeed = 5.0f;
	public float walkSpeed = 5.0f;
}

[System.Serializable]
public class FreeviewClass
{
	public float dampening = 0.0f;
	public GameObject holderObject = null;
	public bool reverseDirectionX = false;
	public bool reverseDirectionY = false;
	public float minimumX = -360.0f;
	public float maximumX = 360.0f;
	public float minimumY = -60.0f;
	public float maximumY = 60.0f;
	public float sensitivityX = 5.0f;
	public float sensitivityY = 5.0f;
	public bool resetPosition = true;
}

[System.Serializable]
public class RotatingClass
{
	public bool isRotating = false;
	public bool rotationGesture = false;
	public RotationDirections rotationDirection = RotationDirections.AntiClockwise;
	public int rotationSpeed = 10;
	public int rotationStartStrength = 65;
	public int rotationStopStrength = 30;
}

[System.Serializable]
public class ZoomClass
{
	public bool cameraLeanY = false;
	public float distance = 10.0f;
	public float minDistance = 1.0f;
	public float maxDistance = 100.0f;
	public float zoomRate = 40.0f;
	public float zoomDampening = 5.0f;
	public bool zoomBarVisible = true;
}

[System.Serializable]
public class PanAxesClass
{
	public bool X = true;
	public bool Y = true;
	public bool Z = true;
}

[System.Serializable]
public class RotaionAxesClass
{
	public bool X = false;
	public bool Y = false;
	public bool Z = false;
	public Vector3 value = new Vector3(0.0f, 0.0f, 0.0f);
}

[System.Serializable]
public class ControlsClass
{
	public bool animatedTarget = false;
	public bool panLeftButton = false;
	public float panSpeed = 0.0f;
	/// <summary>
	/// All four limits default to 0, so each min equals its max until set in the inspector.
	/// </summary>
	public float xMinLimit = 0.0f;
	public float xMaxLimit = 0.0f;
	public float yMinLimit = 0.0f;
	public float yMaxLimit = 0.0f;
	public float dampening = 5.0f;
	public float flyingTime = 10.0f;
	public float panDampening = 5.0f;
	public float panRadius = 25.0f;
	/// <summary>
	/// A new PanAxesClass has all three flags true, the opposite of RotaionAxesClass.
	/// </summary>
	public PanAxesClass panAxes = new PanAxesClass();
	public float xSpeed = 250.0f;
	public float ySpeed = 150.0f;
}

[System.Serializable]
public class ClickSettingsClass
{
	public ClickWalkArrow arrow = null;
	/// <summary>
	/// With no initializer, both masks start at value 0, which in Unity selects no layers.
	/// </summary>
	public LayerMask floorLayer;
	public LayerMask wallLayer;
	public bool velocityLog = false;
	public bool running = false;
	public bool enabled = true;
	public float clickDelay = 0.3f;
	public float clickDistance = 10.0f;
	public float floorDistance = -1.0f;
	public float wallDistance = -1.0f;
	public float triggerDistance = 5.0f;
	public bool triggerCheckY = true;
	public float velocityTimeout = 3.0f;
	/// <summary>
	/// The threshold is set per axis, 0.5 on each of x, y and z by default.
	/// </summary>
	public Vector3 velocityThreshold = new Vector3(0.5f, 0.5f, 0.5f);
	public float turnSpeed = 5.0f;
	public float walkSpeed = 5.0f;
}

[System.Serializable]
public class SurfaceClass
{
	/// <summary>
	/// controlObjects has no initializer, so a SurfaceClass built with new in code holds null here
	/// until an array is assigned.
	/// </summary>
	public GameObject[] controlObjects;
	public bool lookAtDirection = true;
	public float panningDampening = 5.0f;
	public Vector3 panningMultiplier = new Vector3(2.0f, 1.2f, 2.0f);
	public float panningSpeed = 2.0f;
}

[AddComponentMenu("Accessories/Dummy/CameraControl")]
[System.Serializable]
public class CameraControl : MonoBehaviour
{
	[HideInInspector] //removes the additional properties from the Inspector View
	public string additionalProperties;
	// Use this for initialization
	public virtual void Awake()
	{
	}

	public Texture2D BGTexture = null;
	public CameraModes cameraMode;
	public bool freeze = false;
	public bool reverseCullingMask = false;
	public bool screenSaver = false;
	public Transform target = null;
	public float shadowDistance = 300.0f;
	public bool lookAtTargetInEditor = true;
	// modeType Camera
	public anaglyphClass anaglyph = new anaglyphClass();
	public AnimatedClass animated = new AnimatedClass();
	public ControlsClass controls = new ControlsClass();
	public FixedClass isFixed = new FixedClass();
	public FreeviewClass freeview = new FreeviewClass();
	public RotatingClass rotating = new RotatingClass();
	public SurfaceClass surface = new SurfaceClass();
	public ThirdPersonClass thirdPerson = new ThirdPersonClass();
	public WalkingClass walking = new WalkingClass();
	public ZoomClass zoom = new ZoomClass();
}
