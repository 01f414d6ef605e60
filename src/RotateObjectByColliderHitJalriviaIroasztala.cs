/*
 * Drives several interactive Unity scene behaviours. RotateObjectByColliderHitJalriviaIroasztala
 * turns an object's parent while a left-button drag stays on the object's collider; at other times
 * it eases the object toward the camera-relative axis nearest its current down direction.
 * RotateSpeedManager folds its own single minimum and maximum speeds into per-camera groups on
 * Awake, then each frame scales the current orbit camera's speeds by zoom distance.
 * ScalePositionHandler holds up to five weights on a support and nudges resting ones apart, while
 * ScaleWeightHandler moves each weight along queued waypoints, steers it around evade colliders,
 * records and replays its drag path, and fades its colour. SakkEvaluate draws a result window with
 * a restart button, and SceneDemoManagerCameraData captures an orbit camera's rotation speed.
 */
using System;
using UnityEngine.Serialization;
using System.Linq;
using UnityEngine;

#region Development/RotateObjectByColliderHitJalriviaIroasztala/Scripts/RotateObjectByColliderHit.cs
[Serializable]
public class RotateObjectByColliderHitJalriviaIroasztala : MonoBehaviour
{
	[HideInInspector	] public string additionalProperties;
    /// <summary>
    /// FormerlySerializedAs lets data saved under the field name "object" load into this field.
    /// </summary>
    [FormerlySerializedAs("object")] public GameObject objectReference;
    public Collider objectCollider;
    public MainClickHandlerJalriviaIroasztala mainClickHandler;
    public float rotationSpeed = 1;

	/// <summary>
	/// World rotation captured in Start and restored by ResetRotation; it stays at its default if
	/// the object had no parent at Start.
	/// </summary>
	private Quaternion startRotation;
	/// <summary>
	/// Drag state seen on the previous frame, compared each frame to catch the press and release
	/// edges.
	/// </summary>
	private bool lastLeftDrag = false;
	private Vector3 startHitLocation;
	private Quaternion startHitRotation;
	/// <summary>
	/// Vector3.zero means no pending axis choice; a non-zero value is the press position, kept
	/// until the mouse has moved far enough to pick an axis.
	/// </summary>
	private Vector3 lastMousePosition = Vector3.zero;
	/// <summary>
	/// Selects which single Euler axis of the parent follows the cursor during a drag.
	/// </summary>
	private bool horizontalDrag = false;
	private bool dragging = false;
	/// <summary>
	/// Direct parent of the object; Update re-aims and rotates it during a drag, so Start must have
	/// found it before any drag.
	/// </summary>
	private GameObject objectParent;
	private GameObject objectParentRotateAround;
	private RaycastHit hit;
	private Quaternion rotationUpdate;
	private Camera activeCamera;
	private Ray ray;
	private Vector3 mousePositionDelta;
	private Quaternion rotationUpdateRaw;
	private Vector3[] directions;
	private Quaternion towardsCamera;
	private Vector3 forwardPoint;
	private Vector3 point;

	/// <summary>
	/// Caches the parent and grandparent only when they exist, and records the start rotation only
	/// when the object has a parent.
	/// </summary>
	public virtual void Start()
	{
		if(objectReference && objectReference.transform.parent)
		{
			objectParent = objectReference.transform.parent.gameObject;
			if(objectParent && objectParent.transform.parent)
			{
				objectParentRotateAround = objectParent.transform.parent.gameObject;
			}
			startRotation = objectReference.transform.rotation;
		}
	}

	public virtual void ResetRotation()
	{
		objectReference.transform.rotation = startRotation;
	}

	public virtual void Update()
	{
		// Cleared every frame so that a missed raycast leaves hit.collider null, and every
		// collider comparison below then fails.
		hit = new RaycastHit();
		rotationUpdate = new Quaternion();
		if(mainClickHandler)
		{
			// The camera is fetched each frame from k.cameraManager, so a camera switch is picked
			// up on the next frame.
			activeCamera = k.cameraManager.GetCurrentCamera().GetComponent<Camera>();
			ray = activeCamera.ScreenPointToRay(Input.mousePosition);
			var rayTrace = Physics.Raycast(ray, out hit);

			// Runs only on the frame the drag state flips, that is on press or on release.
			if(lastLeftDrag != mainClickHandler.commonClickHandler.leftButton.drag)
			{
				if(rayTrace && hit.collider)
				{
					startHitLocation = hit.point;
					startHitRotation = objectReference.transform.parent.rotation;
					// A drag only starts if the press began over objectCollider; a press elsewhere
					// records the hit but leaves dragging false.
					if(mainClickHandler.commonClickHandler.leftButton.drag && objectCollider == hit.collider)
					{
						dragging = true;
					}
				}
				lastLeftDrag = mainClickHandler.commonClickHandler.leftButton.drag;
				if(mainClickHandler.commonClickHandler.leftButton.drag)
				{
					// Stores the press position so that the first movement can be measured against
					// it; on release the value is cleared back to the sentinel.
					lastMousePosition = Input.mousePosition;
				}
				else
				{
					lastMousePosition = Vector3.zero;
				}
			}
			// Releasing the button ends the drag even when the cursor is no longer over the
			// collider.
			if(!mainClickHandler.commonClickHandler.leftButton.drag)
			{
				dragging = false;
			}
			// Rotation is applied only while the ray still hits the object's collider; moving off
			// pauses the rotation but keeps the drag alive.
			if(objectCollider == hit.collider)
			{
				if(dragging)
				{
					Debug.DrawLine(hit.point, startHitLocation, Color.red);

					if(lastMousePosition != Vector3.zero)
					{
						mousePositionDelta = Input.mousePosition - lastMousePosition;
						// Once the cursor is more than 10 pixels from the press point, the
						// dominant component picks the axis: a delta of (30, 5) gives
						// horizontalDrag false, which makes the parent follow yaw below.
						if(mousePositionDelta.magnitude > 10)
						{
							if(Mathf.Abs(mousePositionDelta.x) > Mathf.Abs(mousePositionDelta.y))
							{
								horizontalDrag = false;
							}
							else
							{
								horizontalDrag = true;
							}
							lastMousePosition = Vector3.zero;
							// Detaching the object first keeps its world pose while the parent is
							// re-aimed at the hit point; after reattaching, later parent rotations
							// start from that aim without an initial jump.
							objectReference.transform.parent = null;
							objectParent.transform.rotation = Quaternion.LookRotation(hit.point - objectParent.transform.position);
							objectReference.transform.parent = objectParent.transform;
							startHitRotation = objectParent.transform.rotation;
						}
					}
					else
					{
						// Each frame the parent's whole rotation is replaced by one Euler angle of
						// the direction to the hit point, times rotationSpeed: a yaw of 40 with
						// speed 1 gives (0, 40, 0).
						rotationUpdateRaw = Quaternion.LookRotation(hit.point - objectParent.transform.position);
						if(horizontalDrag)
						{
							rotationUpdate = Quaternion.Euler(rotationUpdateRaw.eulerAngles.x * rotationSpeed, 0, 0);
						}
						else
						{
							rotationUpdate = Quaternion.Euler(0, rotationUpdateRaw.eulerAngles.y * rotationSpeed, 0);
						}
						objectReference.transform.parent.rotation = rotationUpdate;
					}
				}
			}
			// When not dragging, the object is eased toward an axis-aligned pose relative to the
			// camera.
			if(!dragging)
			{
				directions = new Vector3[] { Vector3.up, -Vector3.up, Vector3.right, -Vector3.right, Vector3.forward, -Vector3.forward };
				int closestDirectionIndex = -1;
				float closestDistance = Mathf.Infinity;
				// Forward points from the object to the camera, with the camera's up as up, so the
				// six directions below are camera-relative.
				towardsCamera = Quaternion.LookRotation(activeCamera.transform.position - objectReference.transform.position, activeCamera.transform.up);
				// A point one unit along the object's local down; the candidate axis nearest to it
				// is the one most aligned with that down direction.
				forwardPoint = objectReference.transform.position - objectReference.transform.up;
				if(objectCollider == hit.collider)
				{
					DrawCross(forwardPoint, Color.red, 0.1f);
				}
				for(int i = 0; i < directions.Length; i++)
				{
					point = objectReference.transform.position + towardsCamera * directions[i];
					var distance = Vector3.Distance(forwardPoint, point);
					if(distance < closestDistance)
					{
						closestDistance = distance;
						closestDirectionIndex = i;
					}
					if(objectCollider == hit.collider)
					{
						DrawCross(point, Color.green, 0.05f);
					}
				}
				if(closestDirectionIndex > -1)
				{
					// Euler(-90, 0, 0) turns local down onto LookRotation's forward, so the
					// object's down settles along the chosen axis; with Time.deltaTime near 0.016,
					// each frame closes about 1.6% of the remaining angle.
					objectReference.transform.rotation = Quaternion.Lerp(objectReference.transform.rotation, towardsCamera * Quaternion.LookRotation(directions[closestDirectionIndex]) * Quaternion.Euler(-90, 0, 0), Time.deltaTime);
				}
			}
		}
	}

	/// <summary>
	/// Scene-view debug marker: six lines of length size from point, along the world axes turned 45
	/// degrees about each axis.
	/// </summary>
	public virtual void DrawCross(Vector3 point, Color color, float size)
	{
		var directions = new Vector3[] { Vector3.up, -Vector3.up, Vector3.right, -Vector3.right, Vector3.forward, -Vector3.forward };
		foreach(var v in directions)
		{
			Debug.DrawLine(point, point + Quaternion.Euler(45, 45, 45) * v * size, color);
		}
	}
}
#endregion

[Serializable]
#region Development/PRoperlyAlignHelicopter/Scripts/RotateSpeedManager.cs

public class RotateSpeedManagerData
{
	public float minimumSpeed = 25;
	public float maximumSpeed = 250;
	public kCameraOrbit[] cameras = new kCameraOrbit[0];
}
#endregion
[Serializable]
#region Development/PRoperlyAlignHelicopter/Scripts/RotateSpeedManager.cs

[ExecuteInEditMode]
public class RotateSpeedManager : MonoBehaviour
{
	[HideInInspector	] public string additionalProperties;
    /// <summary>
    /// -1 means unset; Awake converts any other value into a group for unclaimed cameras and then
    /// resets both to -1.
    /// </summary>
    [HideInInspector] public float minimumSpeed = -1;
    [HideInInspector] public float maximumSpeed = -1;
    public RotateSpeedManagerData[] rotateSpeedDatas = new RotateSpeedManagerData[0];
    
    private kCameraOrbit cameraOrbit;
    private float zoomProgress;

    /// <summary>
    /// ExecuteInEditMode makes this run in the editor too, so the conversion is stored into
    /// rotateSpeedDatas before play.
    /// </summary>
    public virtual void Awake()
    {
		int i = 0;
		int j = 0;

		// If either speed is set, a kCameraManager must exist in the scene, because its cameras
		// list is read right away.
		var cameraManager = FindObjectOfType<kCameraManager>();
		if(minimumSpeed != -1 || maximumSpeed != -1)
        {
			var newCameraOrbits = new kCameraOrbit[0];
			foreach(var v in cameraManager.cameras)
			{
				kCameraOrbit other = null;
				other = v.GetComponent<kCameraOrbit>();
				if(other)
				{
					var found = false;
					// The break leaves only the inner loop; later groups are still scanned, but
					// found stays true once set.
					for(i = 0; i < rotateSpeedDatas.Length; i++)
					{
						for(j = 0; j < rotateSpeedDatas[i].cameras.Length; j++)
						{
							if(other == rotateSpeedDatas[i].cameras[j])
							{
								found = true;
								break;
							}
						}
					}
					if(!found)
					{
						newCameraOrbits = newCameraOrbits.Concat(new kCameraOrbit[] { other }).ToArray();
					}
				}
			}
			// A group is appended only when some cameras are unclaimed; the speeds are reset
			// either way, so the conversion happens only once.
			if(newCameraOrbits.Length > 0)
			{
				var newRotateSpeedManagerData = new RotateSpeedManagerData();
				newRotateSpeedManagerData.minimumSpeed = minimumSpeed;
				newRotateSpeedManagerData.maximumSpeed = maximumSpeed;
				newRotateSpeedManagerData.cameras = newRotateSpeedManagerData.cameras.Concat(newCameraOrbits).ToArray();
				rotateSpeedDatas = rotateSpeedDatas.Concat(new RotateSpeedManagerData[] { newRotateSpeedManagerData }).ToArray();
			}
			minimumSpeed = -1;
			maximumSpeed = -1;
		}
	}

    public virtual void Update()
    {
        int i = 0;
        int j = 0;

        // Does nothing until OnReady or OnCameraChanged has cached an orbit camera.
        if(Application.isPlaying && cameraOrbit)
        {
			// Falls back to this component's own speeds, which Awake leaves at -1, so a camera in
			// no group is skipped by the check below.
			var minimum = minimumSpeed;
			var maximum = maximumSpeed;

			var v = Vector3.Distance(cameraOrbit.transform.position, this.cameraOrbit.target.position);
			// The break exits only the inner loop, so a camera listed in several groups takes the
			// speeds of the last group.
			for(i = 0; i < rotateSpeedDatas.Length; i++)
			{
				for(j = 0; j < rotateSpeedDatas[i].cameras.Length; j++)
				{
					if(cameraOrbit == rotateSpeedDatas[i].cameras[j])
					{
						minimum = rotateSpeedDatas[i].minimumSpeed;
						maximum = rotateSpeedDatas[i].maximumSpeed;
						break;
					}
				}
			}

			if(minimum > -1 && maximum > -1)
			{
				// Zoom distance mapped to 0 at zoomPositionMinimum and 1 at zoomPositionMaximum,
				// without clamping; with 25 and 250, halfway gives a Y speed of 137.5.
				zoomProgress = (v - cameraOrbit.zoomPositionMinimum) / (cameraOrbit.zoomPositionMaximum - cameraOrbit.zoomPositionMinimum);

				var sw = UnityEngine.Screen.width;
				var sh = UnityEngine.Screen.height;
				cameraOrbit.orbitSpeedY = minimum + (maximum - minimum) * zoomProgress;
				// The horizontal speed is scaled by the aspect ratio; the float cast avoids
				// integer division, so 1920x1080 turns 137.5 into about 244.4.
				cameraOrbit.orbitSpeedX = cameraOrbit.orbitSpeedY * ((float)sw/sh);
			}

		}
	}

	public virtual void OnReady()
	{
		cameraOrbit = k.cameraManager.GetCurrentCamera().GetComponent<kCameraOrbit>();
	}

    public virtual void OnCameraChanged()
    {
		cameraOrbit = k.cameraManager.GetCurrentCamera().GetComponent<kCameraOrbit>();
	}
}
#endregion


[Serializable]
public class SakkEvaluate : WindowEvaluate
{
	public LogicChess logicChess;

	public override void Content(Rect rect, bool isRTL, Event eventReference)
	{
		// The title and texts are fetched and the evaluation text is sent to k.textToSpeech once,
		// guarded by textsUpdated, rather than on every GUI pass.
		if(!this.textsUpdated)
		{
			this.GetWindowTitle();
			this.GetWindowTexts();
			k.textToSpeech.GetSpeechByType(GetRawEvaluationText(GetScorePercent(scoreCorrect, scoreWrong)), "WindowEvaluate");
			this.textsUpdated = true;
		}


		GetScorePercent(scoreCorrect, scoreWrong);
		GUILayout.BeginVertical();
		GUILayout.Space(8 * kGlobals.skinSize);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();

		GUILayout.Label(this.texts["done"]);

		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(8 * kGlobals.skinSize);




		GUILayout.Box("", "Evaluate Separator");

		if(GUILayout.Button(this.texts["restartButton"], "Evaluate Button Restart"))
		{
			this.DoRestartClick();
		}

		GUILayout.EndVertical();


	}

	/// <summary>
	/// Exits the chess logic before entering it again, so a restart runs through the normal enter
	/// path.
	/// </summary>
	public override void DoRestartClick()
	{
		this.logicChess.DoExitLogic(true);
		this.logicChess.DoEnterLogic(true);
	}
}
#region Development/Scene_ScalePositionHandler/Scripts/ScalePositionHandler.cs
[Serializable]
public class ScalePositionHandler : MonoBehaviour
{
	[HideInInspector	] public string additionalProperties;
	/// <summary>
	/// AddWeight keeps this at five entries or fewer.
	/// </summary>
	public ScaleWeightHandler[] placedWeights = new ScaleWeightHandler[0];
    public float supportPlaneRadius = 1;
    public Transform supportPlaneTransform;
    public Collider supportPlane;
    public Collider clickPlane;
	public LogicScale logic;
	private ScaleWeightHandler[] stillWeights;
	private Vector3 deltaVector;
	private Vector3 randomVector;
	private Vector3 otherWeightNewPosition;

	public virtual void Update()
	{
		int i = 0;
		int j = 0;

		// Rebuilt each frame: a weight whose desiredPosition is Vector3.zero has no move target
		// and counts as resting.
		stillWeights = new ScaleWeightHandler[0];
		for(i = 0; i < this.placedWeights.Length; i++)
		{
			if(this.placedWeights[i].desiredPosition == Vector3.zero)
			{
				stillWeights = stillWeights.Concat(new ScaleWeightHandler[] { this.placedWeights[i] }).ToArray();
			}
		}
		if(supportPlane)
		{
			for(i = 0; i < stillWeights.Length; i++)
			{
				// Every ordered pair is visited, so each pair of weights is pushed twice per
				// frame.
				for(j = 0; j < stillWeights.Length; j++)
				{
					if(i != j)
					{
						deltaVector = stillWeights[i].transform.position - stillWeights[j].transform.position;
						deltaVector.y = 0;

						// Small jitter in [0, 1) on x and z, scaled to 2% of weightSize (up to
						// 0.02 for size 1), which separates weights at the same spot where
						// deltaVector is zero.
						randomVector = new Vector3(UnityEngine.Random.Range(0, 1f), 0, UnityEngine.Random.Range(0, 1f)) * this.logic.weightSize * 0.02f;

						// Pushes only when the two weights overlap horizontally and weight i lies
						// within supportPlaneRadius of the support's centre.
						if(deltaVector.magnitude < this.logic.weightSize && Vector3.Distance(stillWeights[i].transform.position, supportPlane.transform.position) < supportPlaneRadius)
						{
							stillWeights[i].transform.position = stillWeights[i].transform.position + (deltaVector * this.logic.weightPushSpeed + randomVector);
							
							// The partner moves the opposite way, and only if its new position
							// stays inside the radius, so it is not pushed off the support.
							otherWeightNewPosition = stillWeights[j].transform.position - deltaVector * this.logic.weightPushSpeed + randomVector;
							if(Vector3.Distance(otherWeightNewPosition, supportPlane.transform.position) < supportPlaneRadius)
							{
								stillWeights[j].transform.position = otherWeightNewPosition;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The radius cross is drawn around this object's transform, not around the support collider.
	/// </summary>
	public virtual void OnDrawGizmos()
	{
		if(supportPlane)
		{
			Gizmos.DrawLine(transform.position, transform.position + Vector3.right * supportPlaneRadius);
			Gizmos.DrawLine(transform.position, transform.position - Vector3.right * supportPlaneRadius);
			Gizmos.DrawLine(transform.position, transform.position + Vector3.forward * supportPlaneRadius);
			Gizmos.DrawLine(transform.position, transform.position - Vector3.forward * supportPlaneRadius);
		}
	}

	/// <summary>
	/// First removes the weight from every position in logic, so a weight is held by only one
	/// handler; when full, the weight is sent back to its fixPosition instead.
	/// </summary>
	public virtual void AddWeight(ScaleWeightHandler weight)
	{
		int i = 0;
		bool found = false;

		if(logic)
		{
			for(i = 0; i < this.logic.positions.Length; i++)
			{
				this.logic.positions[i].RemoveWeight(weight);
			}
		}
		for(i = 0; i < this.placedWeights.Length; i++)
		{
			if(this.placedWeights[i] == weight)
			{
				found = true;
				break;
			}
		}
		if(!found)
		{
			if(this.placedWeights.Length < 5)
			{
				this.placedWeights = this.placedWeights.Concat(new ScaleWeightHandler[] { weight }).ToArray();
				// New parent in order of preference: supportPlaneTransform, then the
				// supportPlane's transform, then the weight's original parent.
				if(supportPlaneTransform)
				{
					weight.transform.parent = supportPlaneTransform;
				}
				else if(supportPlane)
				{
					weight.transform.parent = supportPlane.transform;
				}
				else
				{
					weight.transform.parent = weight.startParent;
				}
			}
			else
			{
				weight.ResetPosition();
			}
		}
	}

	/// <summary>
	/// Drops every occurrence of weight; if it is absent, the array is rebuilt unchanged.
	/// </summary>
	public virtual void RemoveWeight(ScaleWeightHandler weight)
	{
		int i = 0;
		ScaleWeightHandler[] newArray = new ScaleWeightHandler[0];
		for(i = 0; i < this.placedWeights.Length; i++)
		{
			if(this.placedWeights[i] != weight)
			{
				newArray = newArray.Concat(new ScaleWeightHandler[] { placedWeights[i] }).ToArray();
			}
		}
		this.placedWeights = newArray;
	}

	public virtual void Reset()
	{
		this.placedWeights = new ScaleWeightHandler[0];
	}

	public virtual void SetLogic(LogicScale _logic)
	{
		this.logic = _logic;
	}

	/// <summary>
	/// A handler with a supportPlane never reports occupied; without one, a single placed weight
	/// makes it occupied.
	/// </summary>
	public virtual bool IsOccupied()
	{
		if(supportPlane)
		{
			return false;
		}
		else
		{
			if(placedWeights.Length > 0)
			{
				return true;
			}
		}
		return false;
	}
}
#endregion
#region Development/Scene_ScalePositionHandler/Scripts/ScaleWeightHandler.cs
[Serializable]
public class ScaleWeightHandler : MonoBehaviour
{
	[HideInInspector	] public string additionalProperties;
	public bool selected = false;
	public LogicScaleWeightType weightType;
    public Color originalColor;
    public Color currentColor;
    public Color desiredColor;
    public float colorLerpSpeed = 1;
    public bool colorLerp = false;
    public float colorLerpProgress;
    /// <summary>
    /// Initial position, kept for Reset; fixPosition is the resting spot the weight returns to when
    /// moved back.
    /// </summary>
    public Vector3 startPosition;
    public Vector3 fixPosition;
    /// <summary>
    /// Vector3.zero means no target, so a weight can never be sent to the world origin.
    /// </summary>
    public Vector3 desiredPosition;
    public Vector3[] desiredPositions;
	public float moveSpeed = 1;
	public Transform startParent;
	public LogicScale logic;
	/// <summary>
	/// While true, Update replays moveHistory backwards from moveHistoryIndex and then snaps to
	/// fixPosition.
	/// </summary>
	public bool resetPosition = false;
	public int moveHistoryIndex;
	public Vector3[] moveHistory = new Vector3[0];

	private Vector3 flatVectorCollider;
	private Vector3 flatVector;
	private Vector3 difference;
	private Vector3 newDirection;

	public virtual void Awake()
	{
		if(GetComponent<Renderer>() && GetComponent<Renderer>().material)
		{
			this.originalColor = GetComponent<Renderer>().material.color;
		}
		this.startPosition = transform.position;
		this.fixPosition = transform.position;
		startParent = transform.parent;
	}

	/// <summary>
	/// Acts only on a change; selecting starts a fresh history at the current spot, and only with a
	/// renderer does it also move fixPosition here and fade toward red.
	/// </summary>
	public virtual void SetSelection(bool _selected)
	{
		if(this.selected != _selected)
		{
			if(_selected == true)
			{
				moveHistory = new Vector3[0];
				moveHistory = moveHistory.Concat(new Vector3[] { transform.position }).ToArray();
			}
			
			if(GetComponent<Renderer>() && GetComponent<Renderer>().material)
			{
				if(_selected == true)
				{
					this.fixPosition = transform.position;
					this.desiredColor = Color.red;
				}
				else
				{
					this.desiredColor = this.originalColor;
				}
				this.currentColor = GetComponent<Renderer>().material.color;
				this.colorLerpProgress = 0f;
				this.colorLerp = true;
			}
			this.selected = _selected;
		}
	}

	/// <summary>
	/// toArray must hold at least one point; the first becomes the target, and Update moves through
	/// the rest in order.
	/// </summary>
	public virtual void Move(Vector3[] toArray)
	{
		desiredPositions = toArray;
		Move(desiredPositions[0]);
	}

	public virtual void Move(Vector3 to)
	{		
		this.desiredPosition = to;
	}

	public virtual void ResetPosition()
	{
		this.transform.position = this.fixPosition;
		this.ResetDesiredPosition();
	}

	public virtual void ResetDesiredPosition()
	{
		this.desiredPosition = Vector3.zero;
		this.desiredPositions = new Vector3[0];
	}

	/// <summary>
	/// Deselects first, then sets fixPosition back to startPosition before ResetPosition, so the
	/// weight jumps to where it was at Awake.
	/// </summary>
	public virtual void Reset()
	{
		this.SetSelection(false);
		this.weightType = LogicScaleWeightType.Normal;
		this.fixPosition = this.startPosition;
		this.ResetPosition();
	}

	public virtual void OnDrawGizmos()
	{
		int i = 0;

		Gizmos.color = Color.green;
		if(this.desiredPositions.Length > 1)
		{
			for(i = 0; i < desiredPositions.Length - 1; i++)
			{
				Gizmos.DrawLine(desiredPositions[i], desiredPositions[i + 1]);
			}
		}
		Gizmos.color = Color.yellow;
		// Yellow line down for Heavy weights and up for Light ones.
		if(this.weightType == LogicScaleWeightType.Heavy)
		{
			Gizmos.DrawLine(this.transform.position, this.transform.position - new Vector3(0, 1, 0));
		}
		else if(this.weightType == LogicScaleWeightType.Light)
		{
			Gizmos.DrawLine(this.transform.position, this.transform.position + new Vector3(0, 1, 0));
		}
	}

	public virtual void Update()
	{
		int i = 0;

		if(logic)
		{
			if(this.resetPosition)
			{
				// Index steps down each time the weight gets within minimumMoveDistance; with
				// three entries and index 2 it visits [2], [1], [0], then the else branch ends the
				// replay.
				if(this.moveHistoryIndex > -1 && this.moveHistoryIndex < this.moveHistory.Length)
				{
					
					this.transform.position = Vector3.Lerp(this.transform.position, this.moveHistory[this.moveHistoryIndex], Time.deltaTime * this.moveSpeed * 10);
					if(Vector3.Distance(this.transform.position, this.moveHistory[this.moveHistoryIndex]) < this.logic.minimumMoveDistance)
					{
						this.moveHistoryIndex--;
					}
				}
				else
				{
					this.resetPosition = false;
					this.desiredPosition = Vector3.zero;
					this.transform.position = this.fixPosition;
					this.moveHistory = new Vector3[0];
				}
			}
			// Evasion is measured only on the horizontal plane; inside a collider's radius, a
			// moving weight is pushed along its move direction plus the away direction, scaled by
			// distance and evadeSpeed.
			for(i = 0; i < this.logic.evadeColliders.Length; i++)
			{
				flatVectorCollider = new Vector3(this.logic.evadeColliders[i].transform.position.x, 0, this.logic.evadeColliders[i].transform.position.z);
				flatVector = new Vector3(this.transform.position.x, 0, this.transform.position.z);
				difference = flatVector - flatVectorCollider;
				newDirection = (this.desiredPosition - this.transform.position).normalized + difference.normalized;
				if(difference.magnitude < this.logic.evadeColliders[i].radius && desiredPosition != Vector3.zero)
				{
					Debug.DrawLine(this.transform.position, this.transform.position + newDirection * difference.magnitude * this.logic.evadeSpeed, Color.red);
					// On a waypoint path the position is nudged directly so the path stays intact;
					// a single target is replaced by the nudged point.
					if(this.desiredPositions.Length > 0)
					{
						this.transform.position = this.transform.position + newDirection * difference.magnitude * this.logic.evadeSpeed;
					}
					else
					{
						this.desiredPosition = this.transform.position + newDirection * difference.magnitude * this.logic.evadeSpeed;
					}
				}
			}
			if(this.selected)
			{
				// The sample clock is shared on logic, and it advances by one interval rather than
				// to the current time, so after a pause it catches up one sample per frame.
				if(Time.time > logic.moveHistorySampleTime)
				{
					if(this.moveHistory.Length == 0 || this.transform.position != this.moveHistory[this.moveHistory.Length - 1])
					{
						this.moveHistory = this.moveHistory.Concat(new Vector3[] { this.transform.position }).ToArray();
					}
					logic.moveHistorySampleTime += logic.moveHistorySampleInterval;
				}
			}
			if(this.moveHistory.Length > 1)
			{
				for(i = 1; i < this.moveHistory.Length; i++)
				{
					Debug.DrawLine(this.moveHistory[i - 1], this.moveHistory[i], Color.green);
				}
			}
			if(this.desiredPosition != Vector3.zero)
			{
				Debug.DrawLine(this.transform.position, this.desiredPosition, Color.red);
				this.transform.position = Vector3.Lerp(this.transform.position, this.desiredPosition, Time.deltaTime * this.moveSpeed);
				// Waypoints are matched by exact equality, so if a point appears twice the first
				// match wins; return ends this frame's Update before the colour fade.
				if(Vector3.Distance(transform.position, desiredPosition) < this.logic.minimumMoveDistance)
				{
					for(i = 0; i < this.desiredPositions.Length; i++)
					{
						if(this.desiredPosition == this.desiredPositions[i] && i < this.desiredPositions.Length - 1)
						{
							this.desiredPosition = this.desiredPositions[i + 1];
							return;
						}
					}
					// Only the last waypoint clears the target; a target set by Move(Vector3)
					// alone, not on the path, stays until ResetDesiredPosition.
					if(this.desiredPositions.Length > 0)
					{
						if(this.desiredPosition == this.desiredPositions[this.desiredPositions.Length - 1])
						{
							this.ResetDesiredPosition();
						}
					}
				}
			}

			if(this.colorLerp)
			{
				// Color.Lerp clamps progress above 1, so the final colour is held until the flag
				// clears.
				this.colorLerpProgress += Time.deltaTime * this.colorLerpSpeed;
				GetComponent<Renderer>().material.color = Color.Lerp(this.currentColor, this.desiredColor, this.colorLerpProgress);
				if(this.colorLerpProgress > 1)
				{
					this.colorLerp = false;
					this.colorLerpProgress = 0f;
				}
			}
		}
	}
}
#endregion



[Serializable]
#region Development/SceneDemoManager/Scripts/SceneDemoManager2_0.cs

public class SceneDemoManagerCameraData
{
	public kCameraOrbit orbitCamera;
	public float rotationSpeed;

	/// <summary>
	/// _orbitCamera must not be null, because its rotationSpeed is read right away.
	/// </summary>
	public SceneDemoManagerCameraData(kCameraOrbit _orbitCamera)
	{
		this.orbitCamera = _orbitCamera;
		this.rotationSpeed = this.orbitCamera.rotationSpeed;
	}
}
#endregion
