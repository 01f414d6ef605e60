/*
 * Drives one piece of a shadow puzzle, both in the editor and in play mode. In the editor, Update
 * limits the quarter-turn rotation, rounds surface offsets to the editor grid, pins palette pieces
 * in place and clones a piece into the active layout when it is lifted, then calls StatusUpdate.
 * In play mode, FixedUpdate runs StatusUpdate, which snaps lower surfaces onto other elements'
 * upper surfaces and decides stability. It then steers the rigidbody toward desiredPosition and
 * switches it between dynamic and kinematic setups on timers. Collision callbacks raise
 * collisionFactor, which bends the steering force sideways and then decays. Most paths need the
 * ShadowPuzzleLogic given through SetLogic.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode()]
public class PuzzleElement : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	private bool testMode;

	public PuzzleLayoutData puzzleLayoutData;

	public bool stable;
	public bool inPlace;
	public bool teleport;
	public bool readjustRotation;

	public Collision collidingData;

	public bool gameWorld = true;
	/// <summary>
	/// Number of quarter turns about Y, kept within 0 to 3 by the editor branch of Update, which
	/// sets the Y angle to 90 times this value.
	/// </summary>
	public int rotated;

	/// <summary>
	/// Local offsets of the upper surfaces (others may rest on them) and the lower surfaces (this
	/// element rests on them), plus per-surface flags. Awake sizes the flag arrays once from the
	/// offset arrays.
	/// </summary>
	public ShadowPuzzleElementSurface surfaces = new ShadowPuzzleElementSurface();
	/// <summary>
	/// Non-zero values add the inverse of this Euler rotation in GetRotatedVector before the
	/// element rotation is applied.
	/// </summary>
	public Vector3 meshRotationOffset = Vector3.zero;
	/// <summary>
	/// Subtracted from every position passed to SetDesiredPoistion.
	/// </summary>
	public Vector3 pivotPositionOffset = Vector3.zero;
	public Vector3 centerOfMassOffset = Vector3.zero;

	public GameObject[] meshObjects = new GameObject[0];
	public Color originalColor;
	private ShadowPuzzleLogic logic;

	/// <summary>
	/// Lets FixedUpdate notice when gameWorld changes, so the FollowObject is toggled once per
	/// change rather than every step.
	/// </summary>
	private bool lastGameWorld = true;

	/// <summary>
	/// Vector3.zero serves as "not set" here and for lerpedDesiredPosition, lastUpdatePosition and
	/// the targeted positions. FixedUpdate replaces a zero target with the current position.
	/// </summary>
	private Vector3 desiredPosition;
	private Vector3 lerpedDesiredPosition;
	private bool gotSurface;
	/// <summary>
	/// Set once this element has spawned its palette copy, so the lift-to-clone step in Update runs
	/// at most once per object.
	/// </summary>
	private bool cloned;

	private Quaternion originalRotation;
	private Vector3 originalRotationVector;
	private Vector3 originalPosition;
	private Quaternion randomRotation;
	private Vector3 randomPosition;
	/// <summary>
	/// Position at the last stick. StatusUpdate treats an unchanged position as still supported,
	/// and FixedUpdate plays the stable sound only after a move of more than a quarter of the stick
	/// distance.
	/// </summary>
	private Vector3 lastPosition;

	/// <summary>
	/// Filled with the renderer bounds corners only for a selected element outside play mode.
	/// </summary>
	private Vector3[] boundCorners = new Vector3[0];

	private static Material lineMaterial;

	private float lerpedEvadeForce;
	/// <summary>
	/// Time at which a pending dynamic-to-kinematic switch fires. Zero means no switch is pending.
	/// The dynamic timer below works the same way, and each timer clears the other when it starts.
	/// </summary>
	private float rigidbodyKinematicSwitchTime;
	private float rigidbodyDynamicSwitchTime;
	/// <summary>
	/// Sideways evade weight, raised in OnCollisionStay and decayed in FixedUpdate.
	/// </summary>
	private float collisionFactor;
	private int pivotLowerSuface;
	private int lastRotated;
	private float lastCollisionFactor;
	private float collisionWaitTime;
	private Vector3 lastUpdatePosition;
	/// <summary>
	/// Every 0.5 s, Update compares the position with the previous sample. A squared move under
	/// 0.01 (under 0.1 units) counts as still.
	/// </summary>
	private float stillnessCheckInterval = 0.5f;
	private float stillnessCheckTime;
	private float stillnessMaxMagnitude = 0.01f;
	private bool stickInPlace;
	private Vector3 targetedDesiredPosition;
	private Vector3 targetedTeleportPosition;

	/// <summary>
	/// Both flags are on by default and are read only by SnapPosition.
	/// </summary>
	private bool doSnap = true;
	private bool doClamp = true;
	private int closestSurface;
	private Vector3 rendererBoundsSize;
	private Vector3 tempVec;

	private Vector3 grabRootDelta;
	private Vector3 grabRootPosition;

	private Vector3 grabRootLeft;
	private Vector3 grabRootRight;
	private Vector3 grabRootBack;
	private Vector3 grabRootForward;

	private float minimumPositionX;
	private float minimumPositionZ;
	private bool usePhysics;

	/// <summary>
	/// This section is for dragging
	/// </summary>
	private Vector3 dragPointOffset;
	/// <summary>
	/// Lazily builds one shared line material for every PuzzleElement. The hide flags keep it out
	/// of the scene and stop it from being saved or unloaded with it.
	/// </summary>
	public static void CreateLineMaterial()
	{
		if (!lineMaterial)
		{
			lineMaterial = new Material(Shader.Find("Hidden/Lines/ColoredBlended"));
			lineMaterial.hideFlags = HideFlags.HideAndDontSave;
			lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
		}
	}

	public virtual void SetLogic(ShadowPuzzleLogic l)
	{
		logic = l;
	}

	/// <summary>
	/// Records the enabled pose as the random position and rotation, and clears desiredPosition to
	/// its "not set" value so the physics step can start again from the current position.
	/// </summary>
	public virtual void OnEnable()
	{
		randomPosition = transform.position;
		randomRotation = transform.rotation;
		desiredPosition = Vector3.zero;
		readjustRotation = false;
	}

	/// <summary>
	/// Needs logic and its editor settings. With gizmoGL on it draws through immediate-mode GL
	/// using the shared material and the current gizmo colour, otherwise through Gizmos.DrawLine.
	/// </summary>
	public virtual void DrawGizmoLine(Vector3 from, Vector3 to)
	{
		CreateLineMaterial();
		if (logic.editor.gizmoGL)
		{
			GL.Color(Gizmos.color);
			GL.PushMatrix();
			lineMaterial.SetPass(0);
			GL.Begin(GL.LINES);

			GL.Vertex3(from.x, from.y, from.z);
			GL.Vertex3(to.x, to.y, to.z);

			GL.End();
			GL.PopMatrix();
		}
		else
		{
			Gizmos.DrawLine(from, to);
		}
	}

	/// <summary>
	/// The surface flag arrays are created here from the current offset arrays. Any later change to
	/// surfaces.upper or surfaces.lower length leaves them out of step, and loops indexing the
	/// flags by upper or lower index would then overrun.
	/// </summary>
	public virtual void Awake()
	{
		surfaces.upperIsUsed = new bool[surfaces.upper.Length];
		surfaces.lowerIsConnected = new bool[surfaces.lower.Length];

		originalRotation = transform.localRotation;
		originalRotationVector = transform.eulerAngles;
		originalPosition = transform.position;
		desiredPosition = transform.position;
		lastPosition = Vector3.zero;

		// Only runs when logic was assigned before Awake. The FollowObject turns the piece about Y
		// only, inverted, to follow the game camera, and stays disabled while gameWorld is true.
		if (Application.isPlaying && logic)
		{
			FollowObject follow = gameObject.GetComponent<FollowObject>();
			if (!follow)
			{
				gameObject.AddComponent<FollowObject>();
				follow = gameObject.GetComponent<FollowObject>();
			}
			follow.setRotation.offset = transform.localRotation.eulerAngles;
			follow.setRotation.gameObject = logic.gameCamera.gameObject;
			follow.setRotation.rotateX = false;
			follow.setRotation.rotateY = true;
			follow.setRotation.rotateZ = false;
			follow.setRotation.inverseX = false;
			follow.setRotation.inverseY = true;
			follow.setRotation.inverseZ = false;

			follow.enabled = !gameWorld;
		}

		lastRotated = rotated;

		if (GetComponent<Renderer>() != null)
		{
			rendererBoundsSize = GetComponent<Renderer>().bounds.size;
		}
	}

	public virtual void SetOriginalColor(Color color)
	{
		originalColor = color;
	}

	/// <summary>
	/// Builds a visible copy that shares this element's mesh and material under the same parent and
	/// pose, then hides this renderer. Outside the game layer the array still gets one slot, left
	/// null.
	/// </summary>
	public virtual void CreateMeshObject()
	{
		meshObjects = new GameObject[1];

		if (gameObject.layer == logic.gameLayer)
		{
			meshObjects[0] = new GameObject();
			meshObjects[0].name = gameObject.name + "_mesh";
			meshObjects[0].transform.parent = gameObject.transform.parent;
			meshObjects[0].transform.localRotation = gameObject.transform.localRotation;
			meshObjects[0].transform.localPosition = gameObject.transform.localPosition;
			meshObjects[0].AddComponent<MeshFilter>();
			meshObjects[0].GetComponent<MeshFilter>().mesh = gameObject.GetComponent<MeshFilter>().mesh;
			meshObjects[0].AddComponent<MeshRenderer>();
			meshObjects[0].GetComponent<Renderer>().material = GetComponent<Renderer>().material;
			meshObjects[0].GetComponent<Renderer>().enabled = true;

			GetComponent<Renderer>().enabled = false;
		}
	}

	public virtual void SetClosestSurface(int _closestSurface)
	{
		closestSurface = _closestSurface;
	}

	/// <summary>
	/// Turns a local surface offset into world space using either the live rotation or the rotation
	/// captured in Awake. For example, with the element at 90° about Y and no mesh offset, (1,0,0)
	/// becomes roughly (0,0,-1). The element argument is not read; the rotation always comes from
	/// this object.
	/// </summary>
	public virtual Vector3 GetRotatedVector(PuzzleElement element, Vector3 vector, bool ignoreElementRotation)
	{
		Quaternion rotation = new Quaternion();
		
		if(ignoreElementRotation)
		{
			rotation = originalRotation;
		}
		else
		{
			rotation = this.transform.rotation;
		}
		if(meshRotationOffset != Vector3.zero)
		{
			return rotation * Quaternion.Euler(meshRotationOffset * -1f) * vector;
		}
		else
		{
			return rotation * vector;
		}

	}

	public virtual Vector3 GetRotatedVector(PuzzleElement element, Vector3 vector)
	{
		return GetRotatedVector(element, vector, false);
	}

	public virtual Vector3 GetRotatedVector(Vector3 vector)
	{
		return GetRotatedVector(this, vector);
	}
	public virtual Vector3 GetRotatedVector(Vector3 vector, bool ignoreElementRotation)
	{
		return GetRotatedVector(this, vector, ignoreElementRotation);
	}

	public virtual void Update()
	{
		//Draw the drag point
		Debug.DrawLine(transform.position, this.transform.position + dragPointOffset, Color.white);

		// Editor-only path: it ends with StatusUpdate and returns, so the play-mode code below is
		// never reached in edit mode.
		if (Application.isPlaying == false)
		{
			if (!logic)
			{
				return;
			}
			// A changed rotation value is first clamped (for example 5 becomes 3). It is then
			// accepted into lastRotated, or reverted to lastRotated when the editor does not allow
			// rotation edits.
			if (lastRotated != rotated)
			{
				if (rotated < 0)
				{
					rotated = 0;
				}
				if (rotated > 3)
				{
					rotated = 3;
				}

				//Editable test mode
				if (logic.editor.editableRotationValues == false)
				{
					rotated = lastRotated;
				}
				else
				{
					lastRotated = rotated;
				}
			}
			if (rotated > 0)
			{
				tempVec = transform.eulerAngles;
				tempVec.y = 90 * rotated;
				transform.eulerAngles = tempVec;
			}
			else
			{
				tempVec = transform.eulerAngles;
				tempVec.y = 0f;
				transform.eulerAngles = tempVec;
			}


			// With a limit of 1 and a positive unit, the remainder test passes for ordinary
			// values, so each coordinate is rounded to the nearest unit multiple. For example,
			// with unit 0.25, x = 0.3 gives 0.3/0.25 = 1.2, which rounds to 1, so x becomes 0.25.
			float snappingUpperLimit = 1f;

			int i;

			for(i = 0; i < surfaces.upper.Length; i ++)
			{
				if(surfaces.upper[i].x % logic.editor.puzzleElementSurfaceOffsetUnit < logic.editor.puzzleElementSurfaceOffsetUnit * snappingUpperLimit)
				{
					surfaces.upper[i].x = (logic.editor.puzzleElementSurfaceOffsetUnit * Mathf.Round(surfaces.upper[i].x / logic.editor.puzzleElementSurfaceOffsetUnit));
				}
				if(surfaces.upper[i].y % logic.editor.puzzleElementSurfaceOffsetUnit < logic.editor.puzzleElementSurfaceOffsetUnit * snappingUpperLimit)
				{
					surfaces.upper[i].y = (logic.editor.puzzleElementSurfaceOffsetUnit * Mathf.Round(surfaces.upper[i].y / logic.editor.puzzleElementSurfaceOffsetUnit));
				}
				if(surfaces.upper[i].z % logic.editor.puzzleElementSurfaceOffsetUnit < logic.editor.puzzleElementSurfaceOffsetUnit * snappingUpperLimit)
				{
					surfaces.upper[i].z = (logic.editor.puzzleElementSurfaceOffsetUnit * Mathf.Round(surfaces.upper[i].z / logic.editor.puzzleElementSurfaceOffsetUnit));
				}
			}

			for(i = 0; i < surfaces.lower.Length; i ++)
			{
				if(surfaces.lower[i].x % logic.editor.puzzleElementSurfaceOffsetUnit < logic.editor.puzzleElementSurfaceOffsetUnit * snappingUpperLimit)
				{
					surfaces.lower[i].x = (logic.editor.puzzleElementSurfaceOffsetUnit * Mathf.Round(surfaces.lower[i].x / logic.editor.puzzleElementSurfaceOffsetUnit));
				}
				if(surfaces.lower[i].y % logic.editor.puzzleElementSurfaceOffsetUnit < logic.editor.puzzleElementSurfaceOffsetUnit * snappingUpperLimit)
				{
					surfaces.lower[i].y = (logic.editor.puzzleElementSurfaceOffsetUnit * Mathf.Round(surfaces.lower[i].y / logic.editor.puzzleElementSurfaceOffsetUnit));
				}
				if(surfaces.lower[i].z % logic.editor.puzzleElementSurfaceOffsetUnit < logic.editor.puzzleElementSurfaceOffsetUnit * snappingUpperLimit)
				{
					surfaces.lower[i].z = (logic.editor.puzzleElementSurfaceOffsetUnit * Mathf.Round(surfaces.lower[i].z / logic.editor.puzzleElementSurfaceOffsetUnit));
				}
			}

			// Only uncloned palette pieces, not yet in a layout and not the field's grid element,
			// reach this part.
			if (!cloned && puzzleLayoutData == null && logic && logic.field)
			{
				if (logic.field.gridPuzzleElement != this)
				{
					if (gameObject.layer == logic.piecesLayer)
					{
						// Palette pieces may only move vertically. X and Z are pinned to the
						// original spot, and Y cannot drop below the pieces root.
						tempVec = transform.position;
						tempVec.x = originalPosition.x;
						tempVec.z = originalPosition.z;
						transform.position = tempVec;

						if (transform.position.y < logic.pieces.transform.position.y)
						{
							tempVec = transform.position;
							tempVec.y = logic.pieces.transform.position.y;
							transform.position = tempVec;
						}

						// Lifting a piece more than one unit above the pieces root, while a valid
						// layout is active, moves this object into that layout as a shadow-layer
						// element. A fresh copy is left at the original palette spot.
						if (transform.position.y > logic.pieces.transform.position.y + 1f && logic.pieces.currentLayoutIndex > -1 && logic.pieces.currentLayoutIndex < logic.pieces.layoutParents.Length)
						{
							// Instantiate runs before cloned and puzzleLayoutData are set, so the
							// copy starts with neither and can itself be lifted out later.
							GameObject cloneObj = GameObject.Instantiate(gameObject);
							puzzleLayoutData = logic.pieces.layoutParents[logic.pieces.currentLayoutIndex];
							cloneObj.transform.parent = transform.parent;
							transform.parent = puzzleLayoutData.transform;
							cloned = true;

							gameObject.layer = logic.shadowLayer;
							if(logic.changeMaterial)
							{
								gameObject.GetComponent<Renderer>().material = logic.shadowMaterial;
							}

							cloneObj.transform.position = new Vector3(originalPosition.x, logic.pieces.transform.position.y, originalPosition.z);
							cloneObj.GetComponent<PuzzleElement>().SetOriginalPosition(cloneObj.transform.position);
							cloneObj.GetComponent<PuzzleElement>().SetLogic(logic);
							cloneObj.name = gameObject.name;
							// Tells the layout to rebuild its element list, which now includes
							// this object.
							puzzleLayoutData.update = true;
						}
					}
				}
			}

			desiredPosition = transform.position;
			StatusUpdate();
			return;
		}
		else
		{
			if (Time.time > stillnessCheckTime)
			{
				// Only a dynamic body with gravity, and only after a first position sample exists,
				// is checked. If it is nearly still, it is reset to the dynamic reference setup.
				if (logic && GetComponent<Rigidbody>() && lastUpdatePosition != Vector3.zero && !GetComponent<Rigidbody>().isKinematic && GetComponent<Rigidbody>().useGravity)
				{
					if (Mathf.Abs((transform.position - lastUpdatePosition).sqrMagnitude) < stillnessMaxMagnitude)
					{
						logic.SetupRigidbody(GetComponent<Rigidbody>(), logic.referenceDynamicRigidBody);
					}
				}

				stillnessCheckTime = Time.time + stillnessCheckInterval;
				lastUpdatePosition = transform.position;
			}
		}

		// Debug line from target to teleport point: red while stickInPlace is set, white
		// otherwise.
		if (targetedTeleportPosition != Vector3.zero && targetedDesiredPosition != Vector3.zero)
		{
			if (stickInPlace == true)
			{
				Debug.DrawLine(targetedDesiredPosition, targetedTeleportPosition, Color.red);
			}
			else
			{
				Debug.DrawLine(targetedDesiredPosition, targetedTeleportPosition, Color.white);
			}
		}

		// Caches the grab point: the world position of the chosen lower surface and its horizontal
		// distances to the renderer's left, right, back and front bounds. An index outside the
		// lower array leaves the previous values.
		if (closestSurface >= 0 && closestSurface < surfaces.lower.Length)
		{
			grabRootDelta = GetRotatedVector(surfaces.lower[closestSurface]);
			grabRootPosition = transform.position + grabRootDelta;
			grabRootLeft = new Vector3(rendererBoundsSize.x * -0.5f - grabRootDelta.x, 0, 0);
			grabRootRight = new Vector3(rendererBoundsSize.x * 0.5f - grabRootDelta.x, 0, 0);
			grabRootBack = new Vector3(0, 0, rendererBoundsSize.z * -0.5f - grabRootDelta.z);
			grabRootForward = new Vector3(0, 0, rendererBoundsSize.z * 0.5f - grabRootDelta.z);
		}

		UpdateUpperSurfaces();
	}

	/// <summary>
	/// Reads the flags written by UpdateUpperSurfaces or StatusUpdate. It loops over the upper
	/// length, so the flag array must be at least that long.
	/// </summary>
	public virtual bool AnyUpperSurfaceUsed()
	{
		for (int i = 0; i < surfaces.upper.Length; i++)
		{
			if (surfaces.upperIsUsed[i] == true)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Casts one ray per upper surface, starting 0.25 below the surface point and pointing straight
	/// up, against the game layer only. Any hit marks that surface used. StatusUpdate's four-point
	/// test writes the same flags, and the last writer wins.
	/// </summary>
	public virtual void UpdateUpperSurfaces()
	{
		RaycastHit hit = new RaycastHit();
		Ray ray = new Ray();
		int used = 0;

		if (logic)
		{
			for (int i = 0; i < surfaces.upper.Length; i++)
			{
				ray.origin = transform.position + GetRotatedVector(this, surfaces.upper[i]) - Vector3.up * 0.25f;
				ray.direction = Vector3.up;
				if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << logic.gameLayer))
				{
					surfaces.upperIsUsed[i] = true;
				}
				else
				{
					surfaces.upperIsUsed[i] = false;
					used++;
				}
			}
		}
	}

	public virtual void FixedUpdate()
	{
		Rigidbody rb = gameObject.GetComponent<Rigidbody>();

		// All play-mode steering applies only to enabled game-layer elements while logic is set.
		if (Application.isPlaying && enabled && logic && gameObject.layer == logic.gameLayer)
		{
			StatusUpdate();

			//Setup gameWorld parameter
			if (lastGameWorld != gameWorld)
			{
				FollowObject follow = gameObject.GetComponent<FollowObject>();
				if (follow)
				{
					if (gameWorld)
					{
						follow.enabled = false;
						transform.rotation = originalRotation;
					}
					else
					{
						follow.enabled = true;
					}
				}
				lastGameWorld = gameWorld;
			}

			if (usePhysics)
			{
				// Steering needs a layout that is the current one, a rigidbody, and gameWorld on.
				if (puzzleLayoutData && gameWorld && ((Application.isPlaying && gameObject.layer == logic.gameLayer) || (!Application.isPlaying && gameObject.layer == logic.piecesLayer)) && logic.pieces.currentLayoutIndex == puzzleLayoutData.index && rb)
				{
					// Because && binds tighter than ||, rotation eases back to the original when
					// the element rests on a surface in the game layer, or when it is selected, or
					// when it is teleporting. The factor of 5 per second sets the easing speed.
					if (enabled && gameObject.layer == logic.gameLayer && gotSurface || gameObject == logic.clickHandler.selectedElement || teleport)
					{
						rb.transform.rotation = Quaternion.Lerp(rb.transform.rotation, this.originalRotation, Time.deltaTime * 5f);
					}

					if (gameObject == logic.clickHandler.selectedElement || teleport)
					{
						lerpedDesiredPosition = Vector3.Lerp(lerpedDesiredPosition, desiredPosition, Time.deltaTime * logic.puzzleElementSpeed);

						//Stick
						if (gotSurface && logic.puzzleElementForce < logic.puzzleElementForceMin)
						{
							bool canStick = true;

							if (teleport && Vector3.Distance(transform.position, desiredPosition) >= logic.editor.puzzleElementStickDistance)
							{
								canStick = false;
							}

							// Two-step timer. The first qualifying step arms
							// rigidbodyKinematicSwitchTime, and the switch happens once that time
							// has passed. For example, with a 0.3 s interval armed at t = 10, the
							// body turns kinematic on the first step after t = 10.3.
							if (canStick && logic.clickHandler.buttonDown == false && rb.isKinematic == false)
							{
								if (rigidbodyKinematicSwitchTime == 0f)
								{
									//Start waiting for the condition to be true
									rigidbodyKinematicSwitchTime = Time.time + logic.editor.puzzleElementStickTimeInterval;
									rigidbodyDynamicSwitchTime = 0f;
								}
								else if (rigidbodyKinematicSwitchTime < Time.time)
								{
									//Time to stick
									if (Vector3.Distance(desiredPosition, lastPosition) > logic.editor.puzzleElementStickDistance * 0.25f || teleport)
									{
										if (logic.selectionSettings.stableSound != null)
										{
											logic.selectionSettings.stableSound.transform.position = transform.position;
											logic.selectionSettings.stableSound.Play();
										}
										logic.clickHandler.selectedElement = null;
										teleport = !canStick;
										lastPosition = desiredPosition;

										inPlace = false;

										logic.CheckInPlace();
									}

									logic.SetupRigidbody(rb, logic.referenceKinematicRigidBody);
									rigidbodyKinematicSwitchTime = 0f;
									Debug.Log("dynamic -> kinematic");

									collidingData = null;
									collisionFactor = 0f;
								}
							}
						}
						else if (rb.isKinematic)
						{
							if (rigidbodyDynamicSwitchTime == 0f)
							{
								//Start waiting for the condition to be true
								rigidbodyDynamicSwitchTime = Time.time + logic.editor.puzzleElementStickTimeInterval;
								rigidbodyKinematicSwitchTime = 0f;
							}
							else if (rigidbodyDynamicSwitchTime < Time.time)
							{
								//Time to reset
								lerpedEvadeForce = 0f;
								logic.SetupRigidbody(rb, logic.referenceDynamicRigidBody);

								rigidbodyDynamicSwitchTime = 0f;
								Debug.Log("kinematic -> dynamic");
							}
						}

						if (desiredPosition == Vector3.zero)
						{
							desiredPosition = transform.position;
							lerpedDesiredPosition = transform.position;
						}

						if (lerpedDesiredPosition == Vector3.zero)
						{
							lerpedDesiredPosition = transform.position;
						}

						if (rb && desiredPosition != transform.position)
						{
							if (rb.isKinematic == false)
							{
								// True when the body moved more than the stillness threshold since
								// the last stillness sample. A still, undragged body gets the free
								// setup instead of the dynamic one.
								bool magnitude = Mathf.Abs((transform.position - lastUpdatePosition).sqrMagnitude) > stillnessMaxMagnitude;

								if (logic.clickHandler.dragSelected || teleport)
								{
									logic.SetupRigidbody(GetComponent<Rigidbody>(), logic.referenceDynamicRigidBody);
								}
								else if (magnitude == false)
								{
									logic.SetupRigidbody(GetComponent<Rigidbody>(), logic.referenceFreeRigidBody);
								}

								if (stable)
								{
									GetComponent<Rigidbody>().useGravity = false;
								}
								else
								{
									GetComponent<Rigidbody>().useGravity = true;
								}

								// Steering direction: straight toward the target plus a sideways
								// part. LookRotation aligns puzzleElementEvadeDirection with that
								// direction, and collisionFactor scales it.
								Vector3 evadeForce = desiredPosition - transform.position;
								Debug.DrawLine(transform.position + Vector3.up * rendererBoundsSize.y * 0.5f, transform.position + Vector3.up * rendererBoundsSize.y * 0.5f + evadeForce, Color.black);
								evadeForce = evadeForce + ((Quaternion.LookRotation(evadeForce) * logic.puzzleElementEvadeDirection) * collisionFactor);
								Debug.DrawLine(transform.position + Vector3.up * rendererBoundsSize.y * 0.5f, transform.position + Vector3.up * rendererBoundsSize.y * 0.5f + evadeForce, Color.black);

								if (collidingData != null)
								{
									Debug.DrawLine(transform.position + Vector3.up * rendererBoundsSize.y * 0.55f, transform.position + Vector3.up * rendererBoundsSize.y * 0.55f + evadeForce, Color.green);
								}

								// Decay: if no collision raised the factor since the previous
								// step, a wait window is armed. Within that window the factor
								// eases toward 0 while above the minimum. After the window, or
								// once at or below the minimum, it resets to 0.
								if (collisionFactor == lastCollisionFactor && collisionWaitTime == 0f)
								{
									collisionWaitTime = Time.time + logic.puzzleElementCollisionFactorDecreaseTime;
								}

								if (collisionWaitTime > 0f)
								{
									if (collisionFactor > logic.puzzleElementCollisionFactorMin && Time.time < collisionWaitTime)
									{
										collisionFactor = Mathf.Lerp(collisionFactor, 0f, Time.deltaTime * logic.puzzleElementCollisionFactorDecreaseSpeed);
									}
									else
									{
										collisionFactor = 0f;
										collisionWaitTime = 0f;
									}
								}

								lastCollisionFactor = collisionFactor;

								if (evadeForce != Vector3.zero && logic.puzzleElementForce > 0f)
								{
									// VelocityChange ignores mass, and the direction is
									// normalised, so each step adds the same speed,
									// puzzleElementForce, whatever the distance.
									rb.AddForce(evadeForce.normalized * logic.puzzleElementForce, ForceMode.VelocityChange);
								}

								// With zero force the target follows the body, so the element
								// stops seeking.
								if (logic.puzzleElementForce == 0)
								{
									desiredPosition = transform.position;
								}
							}
							else
							{
								// A kinematic body is placed directly on the smoothed target
								// instead of being pushed.
								transform.position = lerpedDesiredPosition;
							}
						}
					}
				}
			}
			else
			{
				Debug.DrawLine(transform.position, desiredPosition, Color.green);
				GetComponent<Rigidbody>().useGravity = false;

				if (desiredPosition == Vector3.zero)
				{
					desiredPosition = transform.position;
					lerpedDesiredPosition = transform.position;
				}

				desiredPosition = SnapPosition(desiredPosition, 0.5f);
				transform.position = desiredPosition;
				transform.rotation = Quaternion.Lerp(transform.rotation, originalRotation, Time.deltaTime * 5f);
			}

			if (GetComponent<Renderer>() && gameObject == logic.clickHandler.selectedElement && Application.isPlaying == false)
			{
				Vector3 min = GetComponent<Renderer>().bounds.min;
				Vector3 max = GetComponent<Renderer>().bounds.max;

				boundCorners = new Vector3[]{
				new Vector3(min.x, min.y, min.z), //0
				new Vector3(min.x, min.y + rendererBoundsSize.y, min.z), //1=
				new Vector3(min.x + rendererBoundsSize.x, min.y, min.z),
				new Vector3(min.x, min.y, min.z + rendererBoundsSize.z),

				new Vector3(max.x, max.y, max.z), //4
				new Vector3(max.x, max.y - rendererBoundsSize.y, max.z), //5=
				new Vector3(max.x - rendererBoundsSize.x, max.y, max.z),
				new Vector3(max.x, max.y, max.z - rendererBoundsSize.z)
				};
			}
		}

	}
	public virtual Vector3 GetDragPointOffset()
	{
		return this.dragPointOffset;
	}
	/// <summary>
	/// The vertical part is dropped, so the drag offset always lies in the horizontal plane.
	/// </summary>
	public virtual void SetDragPointOffset(Vector3 _dragPoint)
	{
		dragPointOffset = _dragPoint;
		dragPointOffset.y = 0;
	}

	/// <summary>
	/// Rounds X and Z to the nearest multiple of size, with ties going to the upper value, then
	/// keeps both at least half the renderer width or depth from zero. For example, with size 0.5
	/// and x = 1.3, lower is 1.0 and upper is 1.5, and 0.3 &lt; 0.2 is false, so x becomes 1.5.
	/// With bounds x = 3, the clamp keeps x at or above 1.5.
	/// </summary>
	public virtual Vector3 SnapPosition(Vector3 position, float size)
	{
		float lowerLimit = 0;
		float lower = 0;
		float upper = 0;

		//Snap to grid
		if (doSnap)
		{
			lowerLimit = Mathf.Floor(position.x / size);
			lower = size * lowerLimit;
			upper = lower + size;
			if ((position.x - lower) < (upper - position.x))
			{
				//Snap to lower
				position.x = lower;
			}
			else
			{
				//Snap to upper
				position.x = upper;
			}
			lowerLimit = Mathf.Floor(position.z / size);
			lower = size * lowerLimit;
			upper = lower + size;
			if ((position.z - lower) < (upper - position.z))
			{
				//Snap to lower
				position.z = lower;
			}
			else
			{
				//Snap to upper
				position.z = upper;
			}
		}

		if (doClamp)
		{
			minimumPositionX = Mathf.Max(size, Mathf.Abs(rendererBoundsSize.x * 0.5f));
			position.x = Mathf.Max(position.x, minimumPositionX);
			minimumPositionZ = Mathf.Max(size, Mathf.Abs(rendererBoundsSize.z * 0.5f));
			position.z = Mathf.Max(position.z, minimumPositionZ);
		}

		return position;
	}

	public virtual void SetPivotLowerSurface(int to)
	{
		pivotLowerSuface = to;
	}

	public virtual int GetPivotLowerSurface()
	{
		return pivotLowerSuface;
	}

	/// <summary>
	/// Decides whether this element rests on another and which of its upper surfaces carry
	/// something. It needs logic and the current layout, and reads other elements' positions and
	/// surfaces.
	/// </summary>
	public virtual void StatusUpdate()
	{
		int i = 0;

		Ray ray = new Ray();
		RaycastHit hit = new RaycastHit();

		if (puzzleLayoutData && gameWorld && gameObject.layer != logic.piecesLayer && logic.pieces.currentLayoutIndex == puzzleLayoutData.index)
		{
			int l = 0;

			// The selected element, or any shadow-layer element in the editor, searches for
			// support. All other elements instead refresh their upper-surface usage in the branch
			// below.
			if (gameObject == logic.clickHandler.selectedElement || (Application.isPlaying == false && gameObject.layer == logic.shadowLayer))
			{
				bool highPower = gameObject == logic.clickHandler.selectedElement;

				// An unmoved element keeps counting as supported without searching again.
				if (lastPosition != transform.position)
				{
					gotSurface = false;
					if (highPower)
					{
						for (i = 0; i < surfaces.lower.Length; i++)
						{
							surfaces.lowerIsConnected[i] = false;
						}
					}
					int j = 0;

					// Compares every lower surface of this element with every upper surface of
					// each other element in the layout. A pair closer than the stick distance
					// snaps this element so that the two points meet: the transform in the editor,
					// or the target while the button is up in play mode. A null entry asks the
					// layout to refresh.
					for (j = 0; (j < puzzleLayoutData.puzzleElements.Length); j++)
					{
						if (puzzleLayoutData.puzzleElements[j] == null)
						{
							puzzleLayoutData.update = true;
						}
						else
						{
							Vector3 pPosition = puzzleLayoutData.puzzleElements[j].transform.position;

							for (l = 0; l < puzzleLayoutData.puzzleElements[j].surfaces.upper.Length; l++)
							{
								if (puzzleLayoutData.puzzleElements[j] != this)
								{
									Vector3 pUpperShadow = puzzleLayoutData.puzzleElements[j].surfaces.upper[l];
									Vector3 pUpper = pPosition + puzzleLayoutData.puzzleElements[j].GetRotatedVector(pUpperShadow);
									Vector3 position = Application.isPlaying ? desiredPosition : transform.position;

									float limit = 1;

									for (i = 0; i < surfaces.lower.Length; i++)
									{
										if (Vector3.Distance(position + GetRotatedVector(surfaces.lower[i]), pUpper) < logic.editor.puzzleElementStickDistance * limit)
										{
											if (Vector3.Distance(position + GetRotatedVector(surfaces.lower[i]), pUpper) >= 0)
											{
												if (!Application.isPlaying)
												{
													transform.position = (pUpper - GetRotatedVector(surfaces.lower[i]));
												}
												else
												{
													if (!logic.clickHandler.buttonDown)
													{
														desiredPosition = (pUpper - GetRotatedVector(surfaces.lower[i]));
														lerpedDesiredPosition = (pUpper - GetRotatedVector(surfaces.lower[i]));
													}
												}
											}
											if (puzzleLayoutData.puzzleElements[j].stable)
											{
												gotSurface = true;
											}

											if (highPower)
											{
												surfaces.lowerIsConnected[i] = true;
											}
										}
										// Unselected elements stop at the first stable support.
										// The selected one keeps scanning to mark every connected
										// lower surface.
										if (gotSurface && !highPower)
										{
											break;
										}
									}
									if (gotSurface && !highPower)
									{
										break;
									}
								}
							}
							if (gotSurface && !highPower)
							{
								break;
							}
						}
					}
				}
				else
				{
					gotSurface = true;
				}

				if (Application.isPlaying == false && this != logic.field.gridPuzzleElement && logic.selectionSettings.changeColor)
				{
					if (gotSurface)
					{
						GetComponent<Renderer>().sharedMaterial.color = new Color(0.2f, 0.2f, 0.2f, 1);
					}
					else
					{
						GetComponent<Renderer>().sharedMaterial.color = Color.red;
					}
				}

				if (highPower)
				{
					// The element is stable when the connected lower offsets cancel out in X and
					// Z. For example, lower surfaces at (-0.5,0,0) and (0.5,0,0) both connected
					// sum to zero and count as stable, while only one connected does not.
					Vector3 sum = Vector3.zero;
					for (i = 0; i < surfaces.lowerIsConnected.Length; i++)
					{
						if (surfaces.lowerIsConnected[i])
						{
							sum += surfaces.lower[i];
						}
					}
					if (sum.x == 0 && sum.z == 0 && gotSurface)
					{
						stable = true;

						if (logic.selectionSettings.changeColor)
						{
							if (gameObject == logic.clickHandler.selectedElement)
							{
								GetComponent<Renderer>().material.color = logic.selectionSettings.stableColor;
							}
							else
							{
								GetComponent<Renderer>().material.color = logic.selectionSettings.originalColor;
							}
						}
					}
					else
					{
						stable = false;

						if (logic.selectionSettings.changeColor)
						{
							if (gameObject == logic.clickHandler.selectedElement)
							{
								GetComponent<Renderer>().material.color = logic.selectionSettings.selectedColor;
							}
							else
							{
								GetComponent<Renderer>().material.color = logic.selectionSettings.originalColor;
							}
						}

					}
				}
			}
			else
			{
				// Four rays per upper surface, at ±0.2 around the point, start 0.25 below it and
				// point up. A point counts as free if its ray misses or hits only the selected
				// element. The surface is marked used unless all four are free.
				float size = 0.2f;
				int k = 0;
				Vector3[] checkPoints = new Vector3[] {
					new Vector3(size * -1, 0, size * -1),
					new Vector3(size, 0, size * -1),
					new Vector3(size * -1, 0, size),
					new Vector3(size, 0, size)
				};

				for (l = 0; l < surfaces.upper.Length; l++)
				{
					int checks = 0;
					for (i = 0; i < 4; i++)
					{
						ray.origin = checkPoints[i] + transform.position + GetRotatedVector(surfaces.upper[l]) - Vector3.up * 0.25f;
						ray.direction = Vector3.up;
						if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << logic.gameLayer))
						{
							if (logic.clickHandler.selectedElement != null && hit.collider.gameObject == logic.clickHandler.selectedElement)
							{
								checks += 1;
							}
						}
						else
						{
							checks += 1;
						}
					}
					if (l < surfaces.upperIsUsed.Length)
					{
						if (checks >= checkPoints.Length)
						{
							surfaces.upperIsUsed[l] = false;
						}
						else
						{
							surfaces.upperIsUsed[l] = true;
							k += 1;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// With true, returns the world position of the pivot lower surface at the target, using the
	/// index set by SetPivotLowerSurface. That index must be valid for surfaces.lower.
	/// </summary>
	public virtual Vector3 GetDesiredPosition(bool returnPivotLowerSurface)
	{
		if (returnPivotLowerSurface)
		{
			return (desiredPosition + GetRotatedVector(surfaces.lower[pivotLowerSuface]));
		}
		else
		{
			return desiredPosition;
		}
	}

	public virtual Vector3 GetDesiredPosition()
	{
		return GetDesiredPosition(false);
	}

	public virtual Vector3 GetRandomPosition()
	{
		return randomPosition;
	}

	public virtual void SetRandomPosition()
	{
		randomPosition = transform.position;
	}

	public virtual void SetDesiredPoistion(Vector3 vector)
	{
		float snapUnit = 0f;
		if (snapUnit > 0)
		{
			vector.x = Mathf.Round(vector.x * snapUnit);
			vector.y = Mathf.Round(vector.y * snapUnit);
			vector.z = Mathf.Round(vector.z * snapUnit);
			desiredPosition = vector / snapUnit;
		}
		else
		{
			desiredPosition = vector;
		}
		desiredPosition = desiredPosition - pivotPositionOffset;
	}

	public virtual void ResetTeleportPosition()
	{
		targetedTeleportPosition = Vector3.zero;
	}

	public virtual void SetOriginalPosition(Vector3 vector)
	{
		originalPosition = vector;
	}
	public virtual void SetMeshRotationOffset(Vector3 vector)
	{
		meshRotationOffset = vector;
	}

	public virtual void OnCollisionExit(Collision collision)
	{
	}
	/// <summary>
	/// Only contact with another PuzzleElement whose body is kinematic raises collisionFactor. For
	/// example, with min 0.5, acc 1.5 and max 1, the factor goes 0.5, then 0.75, then 1.125, then
	/// grows by 0.1 per call.
	/// </summary>
	public virtual void OnCollisionStay(Collision collision)
	{
		if ((collision.collider.gameObject.GetComponent<PuzzleElement>() != null) && logic != null && collision.collider.gameObject.GetComponent<Rigidbody>().isKinematic)
		{
			if (gameObject == logic.clickHandler.selectedElement)
			{
				collidingData = collision;
				Debug.DrawLine(transform.position, transform.position + (collision.relativeVelocity * 10f), new Color(1f, 1, 1, 1));
			}
			else
			{
				Debug.DrawLine(transform.position, transform.position + (collision.relativeVelocity * 10f), new Color(1f, 1, 1, 0.5f));
			}

			if (collisionFactor == 0)
			{
				collisionFactor = logic.puzzleElementCollisionFactorMin;
			}
			else if (collisionFactor < logic.puzzleElementCollisionFactorMax)
			{
				collisionFactor = collisionFactor * logic.puzzleElementCollisionFactorAcc;
			}
			else
			{
				collisionFactor += 0.1f;
			}
		}
	}
	public virtual Color GetOriginalColor()
	{
		return originalColor;
	}

	public virtual Vector3 GetTeleportPosition()
	{
		return targetedTeleportPosition;
	}

	public virtual bool IsStickingInPlace()
	{
		return stickInPlace;
	}

	public virtual void SetStickingInPlace(bool _stick)
	{
		stickInPlace = _stick;
	}

	public virtual void TeleportPuzzleElement(Vector3 vector)
	{
		TeleportPuzzleElement(vector, true);
	}

	/// <summary>
	/// Resets the body to the dynamic setup and picks the lower surface closest to the element's
	/// vertical axis in X and Z. For example, between (0.5,0,0) and (0,0,0.2) it picks the second.
	/// With useSurfacePosition, the target is offset so that surface lands on the given point; with
	/// no lower surfaces, index 0 is still used.
	/// </summary>
	public virtual void TeleportPuzzleElement(Vector3 vector, bool useSurfacePosition)
	{
		lerpedEvadeForce = 0f;
		logic.SetupRigidbody(gameObject.GetComponent<Rigidbody>(), logic.referenceDynamicRigidBody);
		rigidbodyDynamicSwitchTime = 0f;

		int closestLowerSurface = 0;
		float closestLowerSurfaceDistance = Mathf.Infinity;

		for (int i = 0; i < surfaces.lower.Length; i++)
		{
			float distance = Vector3.Distance(Vector3.zero, new Vector3(surfaces.lower[i].x, 0, surfaces.lower[i].z));

			if (distance < closestLowerSurfaceDistance)
			{
				closestLowerSurface = i;
				closestLowerSurfaceDistance = distance;
			}
		}

		teleport = true;
		if (useSurfacePosition)
		{
			targetedTeleportPosition = (vector - GetRotatedVector(surfaces.lower[closestLowerSurface]));
		}
		else
		{
			targetedTeleportPosition = vector;
		}
	}
}
