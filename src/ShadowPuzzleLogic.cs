/*
 * Runs a shadow puzzle in a Unity scene. A layout of pieces is cloned into a play pool and
 * scattered onto tray slots or around a scatter point. The player selects, drags and snaps pieces
 * onto layout targets with the mouse, and the code checks whether the pieces match the targets.
 * StartGame launches the CreateGamePool and ScatterGamePool coroutines in the same frame, and the
 * scatter waits on gamePoolReady, which pool creation sets at its very end. Update does the
 * per-frame work: it handles control flags, input, drag forces and selection colours, and once
 * play stops with solution pairs set, it flies pool pieces onto their layout targets one at a
 * time. Upper and lower surface offsets on each piece act as stacking points, backed by hit-plane
 * colliders that raycasts use to raise the drag point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A shadow puzzle whose pieces must be placed into a predefined layout
/// </summary>

[Serializable]
[ExecuteInEditMode]
public class ShadowPuzzleLogic : Logic 
{
	/// <summary>
	/// Update reads the showSolution, doNext, play, stop and reset flags as one-shot requests and
	/// clears each after handling it. isPlaying chooses between the input branch and the solution
	/// animation branch.
	/// </summary>
	public PuzzleLogicControl control = new PuzzleLogicControl();
	public ShadowPuzzleEditor editor = new ShadowPuzzleEditor();
	public ShadowPuzzleGameSettings gameSettings = new ShadowPuzzleGameSettings();

	/// <summary>
	/// Scales the snap radius in PutInPlaceInRange, which is the smaller of the selected piece's x
	/// and z bounds times this value. For example, a piece 2 wide and 1 deep at 1.0 snaps within 1
	/// unit of a target.
	/// </summary>
	public float putInPlaceRangeModifier = 1.0f;
	
	public Camera gameCamera;
	public Camera endGameCamera;
	public AudioSource endGameSound;
	public Camera piecesCamera;
	public GUISkin skin;
	public Texture2D textureNextButton;
	[HideInInspector]
	public float desiredGameCameraFOV = 25;

	public int shadowLayer = 8;
	/// <summary>
	/// Pool pieces are moved to this layer, and DoRaycast treats hits on it as piece hits.
	/// StartGame also turns off collisions between objects on this layer.
	/// </summary>
	public int gameLayer = 9;
	/// <summary>
	/// When a ray hits this layer, DoRaycast casts a second ray straight down from the nearest such
	/// hit.
	/// </summary>
	int redirectLayer = 14;
	public int piecesLayer = 10;
	/// <summary>
	/// Surface colliders spawned by CreateGamePool go on this layer. Drag raycasts use them to find
	/// the height to rest a piece on.
	/// </summary>
	public int hitplaneLayer = 11;
	
	/// <summary>
	/// While playing, Update copies this into Physics.gravity whenever the two differ.
	/// </summary>
	public Vector3 gravity = new Vector3(0, -9.8f, 0);

	public bool changeMaterial = true;
	/// <summary>
	/// When changeMaterial is set, a pool piece whose name equals a type's name gets that entry's
	/// material, and that material's colour becomes its original colour. The first matching entry
	/// wins.
	/// </summary>
	public ShadowPuzzleGameMaterial[] gameMaterials = new ShadowPuzzleGameMaterial[0];
	
	public PuzzleFieldData field;
	public PuzzlePiecesData pieces;

	/// <summary>
	/// Recomputed by Update while a piece is dragged or teleporting, then clamped. Values above the
	/// max are cut to the max, and values under the min become 0.
	/// </summary>
	public float puzzleElementForce = 10.0f;
	public float puzzleElementForceMin = 10.0f;
	public float puzzleElementForceMax = 100.0f;
	/// <summary>
	/// Multiplies the teleport force. With max 100, a distance of 0.3 and scale 1, the force is 30.
	/// </summary>
	public float puzzleElementTeleportForceScale = 1.0f;
	public Vector3 puzzleElementEvadeDirection = Vector3.up;
	public float puzzleElementCollisionFactorMin = 0.0001f;
	public float puzzleElementCollisionFactorMax = 1.0e+12f;
	public float puzzleElementCollisionFactorAcc = 1.1f;
	public float puzzleElementCollisionFactorDecreaseSpeed = 0.1f;
	public float puzzleElementCollisionFactorDecreaseTime = 1.0f;
	public SelectionSettingsData selectionSettings = new SelectionSettingsData();
	public Material shadowMaterial;
	public PhysicMaterial physicMaterial;
	public Rigidbody referenceKinematicRigidBody;
	public Rigidbody referenceDynamicRigidBody;
	public Rigidbody referenceFreeRigidBody;
	public Collider surfaceCollider;
	/// <summary>
	/// When set, a teleport position stored on the selected piece becomes its desired position and
	/// triggers CheckInPlace.
	/// </summary>
	bool teleportPuzzleElement = true;
	/// <summary>
	/// When set, dragging raises the hit point to the highest hit-plane surface found under the
	/// piece's lower surfaces.
	/// </summary>
	bool raiseHitPoint = true;
	public float puzzleElementSpeed = 1.0f;
	/// <summary>
	/// Index into the selected piece's lower surfaces that lies nearest the clicked point. -1 means
	/// it is not yet chosen, and Update resets it to -1 whenever the piece is neither dragged nor
	/// teleporting.
	/// </summary>
	int puzzleElementClosestSurface = -1;
	public bool checkInPlace = false;
	public bool createGamePool = false;
	public bool scatterGamePool = false;
	/// <summary>
	/// One row per layout index: [j,0] is the layout target piece and [j,1] is the pool piece flown
	/// onto it during the solution animation.
	/// </summary>
	PuzzleElement[,] poolShadowObjectPairs = new PuzzleElement[0, 0];
	/// <summary>
	/// Row indexes of poolShadowObjectPairs in animation order, lowest weighted distance first.
	/// </summary>
	int[] poolShadowObjectPairsOrder = new int[0];
	/// <summary>
	/// Per pair, two control points of the flight curve. A zero vector marks a point that has not
	/// been set yet.
	/// </summary>
	Vector3[,] poolShadowObjectCurveControlPoints = new Vector3[0, 0];
	Vector3[] poolShadowObjectCurveStartPoints = new Vector3[0];
	/// <summary>
	/// Rate at which solution curve progress advances per second. ShowSolution overwrites it with
	/// the speed it is given.
	/// </summary>
	float poolShadowObjectPairLerpSpeed = 6.0f;
	public GameObject gamePoolsParent;
	public GameObject gamePool;
	/// <summary>
	/// Pool pieces in play. CreateGamePool fills this array, and ScatterGamePool shuffles it in
	/// place.
	/// </summary>
	public PuzzleElement[] gamePoolItems;
	public ShadowPuzzleClickHandler clickHandler = new ShadowPuzzleClickHandler();
	
	[HideInInspector]
	public float gameCamXMinLimit;
	[HideInInspector]
	public float gameCamXMaxLimit;
	[HideInInspector]
	public float gameCamYMinLimit;
	[HideInInspector]
	public float gameCamYMaxLimit;
	
	/// <summary>
	/// Stays false until the first StartGame, so only later starts pick a random environment.
	/// </summary>
	bool isStarted = false;
	/// <summary>
	/// False from the start of CreateGamePool until its final step. ScatterGamePool(true) polls it
	/// before placing pieces.
	/// </summary>
	bool gamePoolReady = false;

	public string puzzleWindowType = "";
	public string puzzleEvaluateWindowType = "";

	object puzzleWindow;
	object puzzleEvaluateWindow;

	public GameObject dynaimcHitPlane;

	/// <summary>
	/// Every ShadowPuzzleLogic in the scene, found in Start. StartGame stops all of them except
	/// this one, so Start must run before StartGame.
	/// </summary>
	ShadowPuzzleLogic[] puzzleLogics;

	/// <summary>
	/// Layout indexes already played, oldest first. GetNewlayout uses it to avoid repeats.
	/// </summary>
	int[] seenLayouts = new int[0];

	/// <summary>
	/// _params[1] carries the name of the camera being switched to, so the array needs at least two
	/// entries. The pieces camera is enabled only when that name equals gameCamera's name.
	/// </summary>
	public virtual void OnCameraChange(object[] _params)
	{
		if (Convert.ToString(_params[1]) == gameCamera.name)
		{
			if (piecesCamera)
			{
				piecesCamera.enabled = true;
			}
		}
		else
		{
			if (piecesCamera)
			{
				piecesCamera.enabled = false;
			}
		}
	}

	/// <summary>
	/// Entering this logic starts a fresh game.
	/// </summary>
	public override void DoEnterLogic(bool needReset) 
	{
		base.DoEnterLogic(needReset);

		StartGame();
	}
	
	/// <summary>
	/// Leaving this logic resets the game and then stops it, which clears isPlaying.
	/// </summary>
	public override void DoExitLogic(bool needReset) 
	{
		base.DoExitLogic(needReset);

		ResetGame();
		StopGame();
	}
	
	public override void DoGetQuestions()
	{
	}
	
	public override void DoContinueLogic() 
	{
		base.DoContinueLogic();
	}
	
	/// <summary>
	/// In play mode, sets up the click handler, seeds the target field of view, hides the pieces
	/// camera and disables the PuzzleElement component on every layout template piece. In edit
	/// mode, it fills empty selection curves and links the pieces and field data to this logic.
	/// </summary>
	public override void Awake()
	{
		if (Application.isPlaying)
		{
			// The two constructor arguments are passed through to CommonClickHandler unchanged.
			clickHandler.commonClickHandler = new CommonClickHandler(10.0f, 0.025f);

			if (gameCamera)
			{
				desiredGameCameraFOV = gameCamera.fieldOfView;
			}

			if (piecesCamera)
			{
				piecesCamera.enabled = false;
			}

			if (pieces)
			{
				pieces.SetLogic(this);
				// Only the templates are disabled here. The pool copies are cloned from them and
				// set up in CreateGamePool.
				for (int i = 0; i < pieces.layoutParents.Length; i++)
				{
					for (int j = 0; j < pieces.layoutParents[i].puzzleElements.Length; j++)
					{
						if(pieces.layoutParents[i].puzzleElements[j])
						{
							pieces.layoutParents[i].puzzleElements[j].enabled = false;
						}
					}
				}
			}
		}
		else
		{
			// A curve with fewer than two keys gets a default ease: select goes 0 to 1 and
			// deselect goes 1 to 0, with both end keys smoothed.
			if(selectionSettings.selectCurve.length < 2)
			{
				selectionSettings.selectCurve = AnimationCurve.Linear(0, 0, 1, 1);
				selectionSettings.selectCurve.SmoothTangents(0, 0);
				selectionSettings.selectCurve.SmoothTangents(0, 1);
			}
			
			if(selectionSettings.deselectCurve.length < 2)
			{
				selectionSettings.deselectCurve = AnimationCurve.Linear(0, 1, 1, 0);
				selectionSettings.deselectCurve.SmoothTangents(0, 0);
				selectionSettings.deselectCurve.SmoothTangents(0, 1);
			}

			if (pieces)
			{
				pieces.SetLogic(this);
			}
			if (field)
			{
				field.SetLogic(this);
			}
		}
		print(gameObject.name + ": drawSurfaceGizmos: " + editor.drawSurfaceGizmos.ToString());
	}

	/// <summary>
	/// In play mode, gameCamera must carry a kCameraOrbit, whose orbit limits are copied into the
	/// hidden gameCam fields. Start also clears the layout history, so repeat avoidance begins
	/// fresh each run.
	/// </summary>
	public override void Start()
	{
		if(Application.isPlaying)
		{
			kCameraOrbit cameraOrbit = gameCamera.gameObject.GetComponent<kCameraOrbit>();
			gameCamXMinLimit = cameraOrbit.orbitMinimumX;
			gameCamXMaxLimit = cameraOrbit.orbitMaximumX;
			gameCamYMinLimit = cameraOrbit.orbitMinimumY;
			gameCamYMaxLimit = cameraOrbit.orbitMaximumY;
			
			if (piecesCamera)
			{
				piecesCamera.enabled = true;
			}
		}

		puzzleLogics = FindObjectsOfType<ShadowPuzzleLogic>();

		seenLayouts = new int[0];
	}
	
	/// <summary>
	/// Colours the template pieces of the current layout, which serve as the shadow targets, and
	/// skips empty slots and pieces without a Renderer. Reading Renderer.material gives each
	/// renderer its own material instance, so only these objects change.
	/// </summary>
	public virtual void SetShadowElementsColor(Color color)
	{
		for (int i = 0; i < pieces.layoutParents[pieces.currentLayoutIndex].puzzleElements.Length; i++)
		{
			if(pieces.layoutParents[pieces.currentLayoutIndex].puzzleElements[i] && pieces.layoutParents[pieces.currentLayoutIndex].puzzleElements[i].gameObject.GetComponent<Renderer>())
			{
				pieces.layoutParents[pieces.currentLayoutIndex].puzzleElements[i].gameObject.GetComponent<Renderer>().material.color = color;
			}
		}
	}

	/// <summary>
	/// Linear scan; an empty array returns false.
	/// </summary>
	public override bool IsIntInArray(int num, int[] array)
	{
		for(int i = 0; i < array.Length; i++)
		{
			if(array[i] == num)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// In-place Fisher–Yates shuffle that returns the same array. Random.Range with int bounds
	/// excludes the top, so with length 3 the first pass swaps index 2 with a pick from 0 to 2,
	/// which may be itself.
	/// </summary>
	public override int[] Randomize(int[] array)
	{
		int rndIndex = 0;
		int tempValue = 0;
		int maxIndex = array.Length;
		while(maxIndex > 0)
		{
			rndIndex = Convert.ToInt32(UnityEngine.Random.Range(0, maxIndex));
			--maxIndex;
			tempValue = array[maxIndex];
			array[maxIndex] = array[rndIndex];
			array[rndIndex] = tempValue;
		}
		return array;
	}

	/// <summary>
	/// The same in-place shuffle as the int version, applied to pieces.
	/// </summary>
	public virtual PuzzleElement[] Randomize(PuzzleElement[] array)
	{
		int rndIndex = 0;
		PuzzleElement tempValue = null;
		int maxIndex = array.Length;
		while(maxIndex > 0)
		{
			rndIndex = Convert.ToInt32(UnityEngine.Random.Range(0, maxIndex));
			--maxIndex;
			tempValue = array[maxIndex];
			array[maxIndex] = array[rndIndex];
			array[rndIndex] = tempValue;
		}
		return array;
	}

	/// <summary>
	/// Only a change of difficulty restarts the game; setting the current value again does nothing.
	/// </summary>
	public virtual void SetDifficulty(int[] _params)
	{
		if(_params[0] !=  gameSettings.difficulty)
		{
			gameSettings.difficulty = _params[0];
			StartGame();
		}
	}

	/// <summary>
	/// Shuffles all layout indexes and takes the first one whose difficulty matches and that is not
	/// in seenLayouts. If none qualifies, it trims the history and calls itself again. Because each
	/// retry shortens the history, the recursion ends even when no layout has this difficulty,
	/// leaving currentLayoutIndex unchanged.
	/// </summary>
	public virtual void GetNewlayout()
	{
		int[] layoutSetNumbers = new int[pieces.layoutParents.Length];
		int i = 0;
		for (i = 0; i < layoutSetNumbers.Length; ++i)
		{
			layoutSetNumbers[i] = i;
		}
		layoutSetNumbers = Randomize(layoutSetNumbers);
		
		bool gotNew = false;
		
		string debuginfo = "";
		
		// Because the candidates are shuffled first, the chosen layout is random among the unseen
		// ones of this difficulty. For example, with matches {1, 3} and seenLayouts [1], index 3
		// is chosen.
		for (i = 0; i < layoutSetNumbers.Length; ++i)
		{
			if(pieces.layoutParents[layoutSetNumbers[i]].difficulty == gameSettings.difficulty)
			{
				if(IsIntInArray(layoutSetNumbers[i], seenLayouts))
				{
					debuginfo += layoutSetNumbers[i] + ", ";
				}
				else
				{
					gotNew = true;

					pieces.currentLayoutIndex = layoutSetNumbers[i];
					debuginfo += "(" + layoutSetNumbers[i] + ")";
					break;
				}
			}
		}


		
		// All layouts of this difficulty have been seen. The history is cut down to the most
		// recent one, so the retry can pick any layout except the one just played; a history of
		// only one entry is cleared instead, so that layout can be played again.
		if(!gotNew && seenLayouts.Length > 0)
		{
			debuginfo += "all seen ...";

			int lastSeenNumber = seenLayouts[seenLayouts.Length - 1];
			bool keepLastSeen = seenLayouts.Length > 1;
			
			seenLayouts = new int[0];
			
			if(keepLastSeen)
			{
				seenLayouts = Enumerable.Concat(seenLayouts, new int[] {lastSeenNumber}).ToArray();
			}

			GetNewlayout();
		}
		
		// The log lists skipped seen indexes, then the chosen index in parentheses, or "all seen
		// ..." when a retry happened.
		Debug.Log(debuginfo);
	}

	/// <summary>
	/// Starts a pool build that also chooses a new layout.
	/// </summary>
	public virtual void CreateGamePool()
	{
		base.StartCoroutine(CreateGamePool(true));
	}
	
	/// <summary>
	/// Builds the play pool as a clone of the current layout. It destroys the old pool, optionally
	/// picks a new layout, records it in seenLayouts and sets up physics and materials on each
	/// clone. It then spawns hit-plane colliders on upper surfaces, optionally reduces the grid's
	/// surfaces to those under ground-level pieces, and rebuilds the grid's colliders after a short
	/// wait. gamePoolReady turns true only at the end.
	/// </summary>
	public virtual IEnumerator CreateGamePool(bool newLayout)
	{
		gamePoolReady = false;

		if (gamePool)
		{
			Destroy(gamePool);
		}
		
		if (newLayout)
		{
			GetNewlayout();
		}

		// The layout is recorded even when newLayout is false, so the same index can appear more
		// than once in the history.
		seenLayouts = Enumerable.Concat(seenLayouts, new int[] {pieces.currentLayoutIndex}).ToArray();
		
		GameObject newGamePool = Instantiate(pieces.layoutParents[pieces.currentLayoutIndex].gameObject);
		// Refilled piece by piece below in the order GetComponentsInChildren returns them.
		gamePoolItems = new PuzzleElement[0];
		
		newGamePool.name = "gamePool" + pieces.currentLayoutIndex;
		newGamePool.transform.parent = gamePoolsParent.transform;
		newGamePool.transform.position = Vector3.zero;
		newGamePool.transform.rotation = Quaternion.identity;
		
		int i;
		Vector3[] allUpperSurfaces;

		Component[] gamePoolpuzzleElements;
		gamePoolpuzzleElements = newGamePool.GetComponentsInChildren<PuzzleElement>();
		
		foreach (PuzzleElement puzzleElement in gamePoolpuzzleElements)
		{
			puzzleElement.gameObject.layer = gameLayer;
			
			puzzleElement.SetLogic(this);
			
			if(!puzzleElement.gameObject.GetComponent<MeshCollider>())
			{
				puzzleElement.gameObject.AddComponent<MeshCollider>();
			}
			
			MeshCollider meshCollider = puzzleElement.gameObject.GetComponent<MeshCollider>();
			meshCollider.sharedMaterial = physicMaterial;
			// Convex is set on every clone's MeshCollider, whether it already existed or was just
			// added.
			meshCollider.convex = true;
			
			if(!puzzleElement.gameObject.GetComponent<Rigidbody>())
			{
				puzzleElement.gameObject.AddComponent<Rigidbody>();
			}
			
			// Pieces start kinematic by copying the kinematic reference body. ScatterGamePool
			// later switches them to the free reference.
			SetupRigidbody(puzzleElement.gameObject.GetComponent<Rigidbody>(), referenceKinematicRigidBody);
			
			if(changeMaterial)
			{
				bool gotMaterial = false;
				for(i = 0; i < gameMaterials.Length; i++)
				{
					for (int j = 0; j < gameMaterials[i].types.Length; ++j)
					{
						if(puzzleElement && gameMaterials[i].types[j] && puzzleElement.name == gameMaterials[i].types[j].name)
						{
							puzzleElement.GetComponent<Renderer>().material = gameMaterials[i].material;
							puzzleElement.SetOriginalColor(gameMaterials[i].material.color);
							gotMaterial = true;
							break;
						}
					}
					if(gotMaterial)
					{
						break;
					}
				}
			}

			// Hidden until ScatterGamePool places each piece and shows it.
			puzzleElement.GetComponent<Renderer>().enabled = false;

			// Called directly, so the piece runs its enable logic after its logic, collider and
			// material have been set.
			puzzleElement.OnEnable();
			gamePoolItems = Enumerable.Concat(gamePoolItems, new PuzzleElement[] {puzzleElement}).ToArray();
		}

		allUpperSurfaces = new Vector3[0];
		
		foreach (PuzzleElement puzzleElement in gamePoolItems)
		{
			for (i = 0; i < puzzleElement.surfaces.upper.Length; ++i)
			{
				GameObject newSurfaceCollider = Instantiate(surfaceCollider.gameObject);
				newSurfaceCollider.name = surfaceCollider.gameObject.name + "_" + i;
				newSurfaceCollider.transform.localRotation = Quaternion.identity;
				// The localPosition is set before the parent, so it is effectively a world
				// position: the piece position plus its rotated upper-surface offset.
				newSurfaceCollider.transform.localPosition = puzzleElement.transform.position + puzzleElement.GetRotatedVector(puzzleElement, puzzleElement.surfaces.upper[i]);
				newSurfaceCollider.gameObject.layer = hitplaneLayer;
				newSurfaceCollider.transform.localScale = surfaceCollider.gameObject.transform.localScale;
				newSurfaceCollider.transform.parent = puzzleElement.transform;
			}

			// Only pieces resting within stick distance of the grid's height count as ground
			// pieces whose lower surfaces mark usable grid spots.
			if (Mathf.Abs(puzzleElement.transform.position.y - field.gridPuzzleElement.transform.position.y) < editor.puzzleElementStickDistance)
			{
				for (i = 0; i < puzzleElement.surfaces.lower.Length; ++i)
				{
					// Lower surfaces are converted to offsets relative to the grid, matching how
					// grid surfaces are read later.
					allUpperSurfaces = Enumerable.Concat(allUpperSurfaces, new Vector3[] {puzzleElement.transform.position + puzzleElement.GetRotatedVector(puzzleElement.surfaces.lower[i]) - field.gridPuzzleElement.transform.position}).ToArray();
				}
			}
		}
		
		if(field.reduceGridSurface)
		{
			// With reduceGridSurface set, the grid offers only spots under ground-level layout
			// pieces. If none qualify, its upper-surface list ends up empty.
			field.gridPuzzleElement.surfaces.upper = allUpperSurfaces;
		}

		gamePool = newGamePool;
		
		Component[] gridPuzzleElements;
		
		// GetComponentsInChildren includes the root's own Transform, so the check below keeps the
		// grid object itself and removes every child, including colliders from an earlier pool.
		gridPuzzleElements = field.gridPuzzleElement.GetComponentsInChildren<Transform>();
		foreach (Transform transform in gridPuzzleElements)
		{
			if(transform != field.gridPuzzleElement.transform)
			{
				Destroy(transform.gameObject);
			}
		}

		SetShadowElementsColor(Color.black);

		// Destroy takes effect at the end of the frame, and the new grid colliders are created
		// only after this wait.
		yield return new WaitForSeconds(0.25f);

		for (int j = 0; j < field.gridPuzzleElement.surfaces.upper.Length; ++j)
		{
			GameObject newSurfaceCollider = Instantiate(surfaceCollider.gameObject);
			newSurfaceCollider.name = surfaceCollider.gameObject.name + "_" + j;
			newSurfaceCollider.transform.localRotation = Quaternion.identity;
			// A nearly flat scale turns each grid collider into a thin plane at the surface point.
			newSurfaceCollider.transform.localScale = new Vector3(1, 0.00001f, 1);
			newSurfaceCollider.transform.localPosition = field.gridPuzzleElement.transform.position + field.gridPuzzleElement.GetRotatedVector(field.gridPuzzleElement, field.gridPuzzleElement.surfaces.upper[j]);
			newSurfaceCollider.gameObject.layer = hitplaneLayer;
			newSurfaceCollider.transform.parent = field.gridPuzzleElement.transform;
		}
		
		gamePoolReady = true;

	}

	/// <summary>
	/// For each piece of the given layout, keeps only the upper surfaces that lie within half the
	/// stick distance of some lower surface of a piece at the same height or higher. Upper surfaces
	/// are replaced, not appended. A surface matched by several lower surfaces is kept once per
	/// match. Afterwards, the upper surfaces are unified within each class.
	/// </summary>
	public virtual void TrimSurfaces(int index)
	{
		int upperIndex = 0;
		int lowerIndex = 0;
		Vector3 checkSurface = new Vector3();
		PuzzleLayoutData puzzleLayout = pieces.layoutParents[index];
		for (int i = 0; i < puzzleLayout.puzzleElements.Length; ++i)
		{
			Vector3[] removedUpperSurfaces = new Vector3[0];
			Vector3[] removedLowerSurfaces = new Vector3[0];
			PuzzleElement puzzleElement = puzzleLayout.puzzleElements[i];
			
			
			for (int j = 0; j < puzzleLayout.puzzleElements.Length; ++j)
			{
				PuzzleElement toCheckPuzzleElement = puzzleLayout.puzzleElements[j];
				// The inner loop also visits the piece itself, since its own height passes this
				// test.
				if(puzzleElement.transform.position.y <= toCheckPuzzleElement.transform.position.y)
				{
					for (lowerIndex = 0; lowerIndex < toCheckPuzzleElement.surfaces.lower.Length; lowerIndex++)
					{
						checkSurface = toCheckPuzzleElement.transform.position + toCheckPuzzleElement.GetRotatedVector(toCheckPuzzleElement.surfaces.lower[lowerIndex]);
						for (upperIndex = 0; upperIndex < puzzleElement.surfaces.upper.Length; upperIndex++)
						{
							// Positions are compared in world space. For example, a piece at y 0
							// with an upper offset of (0,1,0) matches a piece at y 1 with a lower
							// offset of (0,0,0).
							if(Vector3.Distance(puzzleElement.transform.position + puzzleElement.GetRotatedVector(puzzleElement.surfaces.upper[upperIndex]), checkSurface) < editor.puzzleElementStickDistance * 0.5f)
							{
								removedUpperSurfaces = Enumerable.Concat(removedUpperSurfaces, new Vector3[] {puzzleElement.surfaces.upper[upperIndex]}).ToArray();
								removedLowerSurfaces = Enumerable.Concat(removedLowerSurfaces, new Vector3[] {toCheckPuzzleElement.surfaces.lower[lowerIndex]}).ToArray();
							}
						}
					}
				}
			}
			puzzleElement.surfaces.upper = removedUpperSurfaces;
		}

		ShareUpperSurfacesWithinClasses(index);
	}


	/// <summary>
	/// Merges the upper surfaces of all pieces in a class into one list without duplicates (using
	/// Vector3 ==). Every member then gets that same array instance, so changing one member's list
	/// affects the whole class.
	/// </summary>
	public virtual void ShareUpperSurfacesWithinClasses(int index)
	{
		PuzzleLayoutData puzzleLayout = pieces.layoutParents[index];
		for (int i = 0; i < puzzleLayout.puzzleElementClasses.Length; ++i)
		{
			LayoutElementClass layoutElementClass = puzzleLayout.puzzleElementClasses[i];
			Vector3[] unifiedSurfaces = new Vector3[0];
			for (int j = 0; j < layoutElementClass.puzzleElements.Length; ++j)
			{
				for (int k = 0; k < layoutElementClass.puzzleElements[j].surfaces.upper.Length; ++k)
				{
					if(!IsVector3InArray(layoutElementClass.puzzleElements[j].surfaces.upper[k], unifiedSurfaces))
					{
						unifiedSurfaces = Enumerable.Concat(unifiedSurfaces, new Vector3[] {layoutElementClass.puzzleElements[j].surfaces.upper[k]}).ToArray();
					}
				}
			}

			for (int j = 0; j < layoutElementClass.puzzleElements.Length; ++j)
			{
				layoutElementClass.puzzleElements[j].surfaces.upper = unifiedSurfaces;
			}
		}
	}
	
	public virtual bool IsVector3InArray(Vector3 v, Vector3[] array)
	{
		for (int i = 0; i < array.Length; ++i)
		{
			if(array[i] == v)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Copies the physics settings of a reference body. The centre of mass comes from the
	/// PuzzleElement on the same object, which must exist.
	/// </summary>
	public virtual void SetupRigidbody(Rigidbody compRigidbody, Rigidbody reference)
	{
		compRigidbody.mass = reference.mass;
		compRigidbody.drag = reference.drag;
		compRigidbody.angularDrag = reference.angularDrag;
		compRigidbody.useGravity = reference.useGravity;
		compRigidbody.isKinematic = reference.isKinematic;
		compRigidbody.interpolation = reference.interpolation;
		compRigidbody.collisionDetectionMode = reference.collisionDetectionMode;
		compRigidbody.constraints = reference.constraints;
		compRigidbody.centerOfMass = compRigidbody.gameObject.GetComponent<PuzzleElement>().centerOfMassOffset;
	}
	
	/// <summary>
	/// Starts a reshuffle of the existing pool rather than a fresh one.
	/// </summary>
	public virtual void ScatterGamePool()
	{
		base.StartCoroutine(ScatterGamePool(false));
	}
	
	/// <summary>
	/// With newGamePool set, waits up to about 2 seconds (20 polls, 0.1 s apart) for gamePoolReady
	/// and gives up if it stays false. Otherwise it parks the current pieces far away and
	/// re-enables their pairwise collisions. Both paths then clear the selection, shuffle the
	/// pieces and place them one per 0.01 s, either in tray slots or around the scatter point.
	/// </summary>
	public virtual IEnumerator ScatterGamePool(bool newGamePool)
	{
		int i = 0;
		int j = 0;
		Component[] gamePoolpuzzleElements = null;
		PuzzleElement puzzleElement = null;
		if(newGamePool)
		{
			float scatterTimeout = 2.0f;
			float scatterStartTime = Time.time;
			int tryCount = 20;
			for(j = 0; j < tryCount; ++j)
			{
				if(gamePoolReady)
				{
					break;
				}
				// 2.0 / 20 gives a 0.1 second interval between polls.
				yield return new WaitForSeconds(scatterTimeout/tryCount);
			}
			if(!gamePoolReady)
			{
				yield break;
			}

		}
		else
		{
			control.isPlaying = true;
			gamePoolpuzzleElements = gamePoolsParent.GetComponentsInChildren<PuzzleElement>();
			
			int currentIndex = 0;
			foreach (PuzzleElement item in gamePoolItems)
			{
				puzzleElement = item;

				clickHandler.selectedElement = null;
				puzzleElement.GetComponent<Renderer>().enabled = false;
				puzzleElement.inPlace = false;
				puzzleElement.stable = false;
				// Parked pieces are stacked vertically, two piece heights apart, well away from
				// the scene so they do not touch each other while being reset.
				puzzleElement.transform.position = new Vector3(9999, 9999 - currentIndex * puzzleElement.GetComponent<Renderer>().bounds.size.y * 2.0f, 9999);
				++currentIndex;
			}


			for (i = 0; i < gamePoolItems.Length; ++i)
			{
				for (j = 0; j < gamePoolItems.Length; ++j)
				{
					if(i != j)
					{
						// Re-enables collisions between every pair of distinct pool pieces that
						// earlier code may have turned off.
						Physics.IgnoreCollision(gamePoolItems[i].GetComponent<Collider>(), gamePoolItems[j].GetComponent<Collider>(), false);
					}
				}
			}
			yield return new WaitForSeconds(0.1f);
		}
		
		if(clickHandler.selectedElement && clickHandler.selectedElement.GetComponent<Renderer>())
		{
			if(selectionSettings.changeColor)
			{
				clickHandler.selectedElement.GetComponent<Renderer>().material.color = selectionSettings.originalColor;
			}
			clickHandler.selectedElement = null;
			clickHandler.lastSelectedElement = null;
		}
		
		gamePoolpuzzleElements = gamePoolsParent.GetComponentsInChildren<PuzzleElement>();

		int pieceIndex = 0;
		// Counts every PuzzleElement under gamePoolsParent, and this count sets the two scatter
		// lines below.
		int poolElementCount = gamePoolpuzzleElements.Length;

		gamePoolItems = Randomize(gamePoolItems);

		foreach (PuzzleElement item in gamePoolItems)
		{
			puzzleElement = item;
			puzzleElement.GetComponent<Renderer>().enabled = false;
			puzzleElement.inPlace = false;
		}

		// Filled from the front with used tray slot indexes. -1 marks the first free entry.
		int[] usedTrayLayoutItemIndexes = new int[field.trayLayout.Length];
		for (j = 0; j < usedTrayLayoutItemIndexes.Length; ++j)
		{
			usedTrayLayoutItemIndexes[j] = -1;
		}
		
		foreach (PuzzleElement item in gamePoolItems)
		{
			puzzleElement = item;
			if(puzzleElement)
			{
				puzzleElement.enabled = false;

				Rigidbody compRigidbody = puzzleElement.gameObject.GetComponent<Rigidbody>();
				if(compRigidbody)
				{
					// Moves each piece from the kinematic setup to the free reference body before
					// placing it.
					SetupRigidbody(compRigidbody, referenceFreeRigidBody);
				}
				
				// Tray placement is used only when there are at least as many tray slots as
				// pieces; otherwise pieces are scattered.
				if(field.trayLayout.Length >= gamePoolItems.Length)
				{
					for (i = 0; i < field.trayLayout.Length; ++i)
					{
						if(field.trayLayout[i].name == puzzleElement.name)
						{
							bool alreadyUsed = false;
							// The scan stops at the first -1, which leaves j on the next free
							// entry. The write below then records the slot there. A piece with no
							// unused slot of its own name keeps its current position.
							for (j = 0; j < usedTrayLayoutItemIndexes.Length; ++j)
							{
								if(usedTrayLayoutItemIndexes[j] == -1)
								{
									break;
								}
								if(usedTrayLayoutItemIndexes[j] == i)
								{
									alreadyUsed = true;
									break;
								}
							}

							if(!alreadyUsed)
							{
								usedTrayLayoutItemIndexes[j] = i;
								puzzleElement.transform.position = field.trayLayout[i].transform.position;
								break;
							}
						}
					}
				}
				else
				{
					// The scatter point's z scale sets the extent. With 4 pieces, size 2 and the
					// point at the origin, pieces 0 and 1 land at z 1 and 0 with random x, and
					// pieces 2 and 3 land at x -1 and 0 with random z.
					float size = field.scatterPoint.transform.localScale.z;
					float tempValueX = UnityEngine.Random.Range(size * -1, size);
					float tempValueZ = UnityEngine.Random.Range(size * -1, size);
					if(pieceIndex < poolElementCount / 2)
					{
						puzzleElement.transform.position = new Vector3(field.scatterPoint.transform.position.x + tempValueX, field.scatterPoint.transform.position.y, Mathf.Lerp(field.scatterPoint.transform.position.z + size / 2, field.scatterPoint.transform.position.z - size / 2, (pieceIndex + 0.0f)/((poolElementCount * 0.5f))));
					}
					else
					{
						puzzleElement.transform.position = new Vector3(Mathf.Lerp(field.scatterPoint.transform.position.x - size / 2, field.scatterPoint.transform.position.x + size / 2, (pieceIndex - poolElementCount/2 + 0.0f)/((poolElementCount * 0.5f))), field.scatterPoint.transform.position.y, field.scatterPoint.transform.position.z + tempValueZ);
					}
				}

				puzzleElement.GetComponent<Renderer>().enabled = true;
				puzzleElement.enabled = true;
				// Each piece records its placed position as its random position. The solution
				// animation eases waiting pieces back toward it.
				puzzleElement.SetRandomPosition();
				++pieceIndex;
				yield return new WaitForSeconds(0.01f);
			}
		}
	}

	/// <summary>
	/// Each value is followed by a space, including the last; an empty array gives "".
	/// </summary>
	public virtual string IntArrayToString(int[] array)
	{
		string result = "";
		foreach (int i in array)
		{
			result += i + " ";
		}
		
		return result;
	}
	/// <summary>
	/// Compares pool pieces with layout targets of the same class name. With rotateSolutionOrigo
	/// set, each piece position is also tested rotated by 0, 90, 180 and 270 degrees about that
	/// origin. The game ends when some rotation matches as many pairs as there are pieces. Without
	/// it, the game ends when the count of matching pairs equals the number of pieces.
	/// </summary>
	public virtual void CheckInPlace()
	{
		int i = 0;
		int j = 0;
		
		int[] inPlaceCount = new int[4];
		int m = 0;
		
		for (m = 0; m < gamePoolItems.Length; ++m)
		{
			for (int n = 0; n < pieces.layoutParents[pieces.currentLayoutIndex].puzzleElementClasses.Length; ++n)
			{
				if(pieces.layoutParents[pieces.currentLayoutIndex].puzzleElementClasses[n].name == gamePoolItems[m].gameObject.name)
				{
					for (int o = 0; o < pieces.layoutParents[pieces.currentLayoutIndex].puzzleElementClasses[n].puzzleElements.Length; ++o)
					{
						if(field.rotateSolutionOrigo)
						{
							// A temporary object is rotated around the origin to get each rotated
							// position, and it is destroyed after the four tests.
							GameObject tmp = new GameObject();
							for (i = 0; i < 4; ++i)
							{
								tmp.transform.position = gamePoolItems[m].transform.position;
								tmp.transform.RotateAround(field.rotateSolutionOrigo.transform.position, field.rotateSolutionAxisVector, 90 * i);
								if(Vector3.Distance(tmp.transform.position, pieces.layoutParents[pieces.currentLayoutIndex].puzzleElementClasses[n].puzzleElements[o].transform.position) < editor.puzzleElementStickDistance)
								{
									// Counts per rotation, one for each piece and target pair
									// within stick distance. For example, 3 pieces all matching at
									// 90 degrees give [1,3,0,0] when one also matches unrotated.
									inPlaceCount[i]++;
								}
							}
							Destroy(tmp);
						}
						else if (Vector3.Distance(gamePoolItems[m].transform.position, pieces.layoutParents[pieces.currentLayoutIndex].puzzleElementClasses[n].puzzleElements[o].transform.position) < editor.puzzleElementStickDistance)
						{
							// In this mode, each target compared overwrites the inPlace flag, so
							// the result depends on the last target checked for the class.
							gamePoolItems[m].inPlace = true;
							j++;
						}
						else
						{
							gamePoolItems[m].inPlace = false;
						}
					}
				}
			}
		}
		
		string s = "";
		if(field.rotateSolutionOrigo)
		{
			// Every piece gets the same inPlace value, decided by whether the best rotation
			// matched them all.
			if(Mathf.Max(inPlaceCount) == gamePoolItems.Length)
			{
				for (m = 0; m < gamePoolItems.Length; ++m)
				{
					gamePoolItems[m].inPlace = true;
				}
				base.StartCoroutine(DoEndGame());
			}
			else
			{
				for (m = 0; m < gamePoolItems.Length; ++m)
				{
					gamePoolItems[m].inPlace = false;
				}
			}
			s = "In place : ";
			for (i = 0; i < 4; ++i)
			{
				s += "(" + inPlaceCount[i] + ")";
			}
			s += " / " + gamePoolItems.Length;
		}
		else
		{
			if(j == gamePoolItems.Length)
			{
				base.StartCoroutine(DoEndGame());
			}
			s = "In place : " + j + " / " + gamePoolItems.Length;
		}
		
		print (s);
	}

	/// <summary>
	/// Moving on simply starts a new game, which picks a new layout.
	/// </summary>
	public virtual void DoNext()
	{
		StartGame();
	}

	public virtual void ShowSolution()
	{
		ShowSolution(false);
	}
	
	/// <summary>
	/// Uses the current flight speed.
	/// </summary>
	public virtual void ShowSolution(bool isDone)
	{
		ShowSolution(isDone, poolShadowObjectPairLerpSpeed);
	}

	public virtual void OnReady()
	{
		LoadButtonTextures();
	}

	public override void OnLanguageChanged()
	{
		base.OnLanguageChanged();

		LoadButtonTextures();
	}

	/// <summary>
	/// Loads the next-button texture whose name is the skin prefix plus "GUI Button Next", with "
	/// RTL" or " LTR" appended to match the current text direction.
	/// </summary>
	protected virtual void LoadButtonTextures()
	{
		string buttonTexturePrefix = kSkinManager.skin.prefix + "GUI Button Next";

		if (kService.data.IsRightToLeft())
		{
			this.textureNextButton = k.skinManager.LoadAsset(buttonTexturePrefix + " RTL", typeof(Texture2D)) as Texture2D;
		}
		else
		{
			this.textureNextButton = k.skinManager.LoadAsset(buttonTexturePrefix + " LTR", typeof(Texture2D)) as Texture2D;
		}
	}
	
	/// <summary>
	/// With isDone, only matches the end camera. Otherwise, while playing, it orders the layout
	/// targets by weighted distance and pairs each pool piece with the first unclaimed target of
	/// the same name. Each paired piece is frozen and has its start point recorded. Making any pair
	/// clears isPlaying, which switches Update into the flight animation.
	/// </summary>
	public virtual void ShowSolution(bool isDone, float objectMoveSpeed)
	{
		int i = 0;
		
		poolShadowObjectPairLerpSpeed = objectMoveSpeed;
		if(isDone)
		{
			if(endGameCamera)
			{
				k.cameraManager.Match(endGameCamera.name);
			}
		}
		else
		{
			if(!control.isPlaying)
			{
				return;
			}

			bool[] addedPuzzleElementClasses = new bool[pieces.layoutParents[pieces.currentLayoutIndex].puzzleElements.Length];
			
			poolShadowObjectPairs = new PuzzleElement[gamePoolItems.Length, 2];
			poolShadowObjectInPlace = new bool[gamePoolItems.Length];
			poolShadowObjectCurveControlPoints = new Vector3[gamePoolItems.Length, 2];
			poolShadowObjectPairsOrder = new int[gamePoolItems.Length];
			
			float[] totalObjectPairDistance = new float[gamePoolItems.Length];
			
			// This is the field position plus half its x and z scale, so it is the centre of the
			// field's footprint.
			Vector3 gridCenter = Vector3.Lerp(field.transform.position, field.transform.position + new Vector3(field.transform.localScale.x, 0.0f, field.transform.localScale.z), 0.5f);
			for (i = 0; i < gamePoolItems.Length; ++i)
			{
				poolShadowObjectPairsOrder[i] = -1;
				
				// Indexed by pool count, so the layout needs at least as many pieces as the pool.
				totalObjectPairDistance[i] = Vector3.Distance(pieces.layoutParents[pieces.currentLayoutIndex].puzzleElements[i].transform.position, field.rotateSolutionOrigo ? field.rotateSolutionOrigo.transform.position : gridCenter);
				// Weighting by height plus 0.1 puts low pieces first. For example, a distance of 2
				// at y 0 gives 0.2, while a distance of 1 at y 1 gives 1.1.
				totalObjectPairDistance[i] = totalObjectPairDistance[i] * (pieces.layoutParents[pieces.currentLayoutIndex].puzzleElements[i].transform.position.y + 0.1f);
			}
			
			int l = 0;
			
			// Selection sort: each pass appends the smallest unused distance. The order array
			// starts filled with -1, which matches no index.
			for (i = 0; i < gamePoolItems.Length; ++i)
			{
				float smallestPairDistance = Mathf.Infinity;
				int smallestPairDistanceIndex = -1;
				for (int j = 0; j < gamePoolItems.Length; ++j)
				{
					if(!IsIntInArray(j, poolShadowObjectPairsOrder) && smallestPairDistance > totalObjectPairDistance[j])
					{
						smallestPairDistance = totalObjectPairDistance[j];
						smallestPairDistanceIndex = j;
					}
				}
				
				if(smallestPairDistanceIndex > -1)
				{
					poolShadowObjectPairsOrder[l] = smallestPairDistanceIndex;
					l++;
				}
			}
			
			poolShadowObjectCurveStartPoints = new Vector3[gamePoolItems.Length];
			for (i = 0; i < gamePoolItems.Length; ++i)
			{
				for (int j = 0; j < pieces.layoutParents[pieces.currentLayoutIndex].puzzleElements.Length; ++j)
				{
					if(!addedPuzzleElementClasses[j] && gamePoolItems[i].name == pieces.layoutParents[pieces.currentLayoutIndex].puzzleElements[j].name)
					{
						addedPuzzleElementClasses[j] = true;
						gamePoolItems[i].enabled = false;
						// Gravity is turned off so the piece stays put until Update flies it to
						// its target.
						gamePoolItems[i].GetComponent<Rigidbody>().useGravity = false;
						poolShadowObjectCurveStartPoints[j] = gamePoolItems[i].transform.position;

						poolShadowObjectPairs[j, 0] = pieces.layoutParents[pieces.currentLayoutIndex].puzzleElements[j];
						poolShadowObjectPairs[j, 1] = gamePoolItems[i];
						control.isPlaying = false;
						break;
					}
				}
				
			}
			
			// Progress is shared by all pairs and restarts from 0 for each piece.
			poolShadowObjectCurveProgress = 0.0f;
		}
	}

	/// <summary>
	/// Restarts only a game in progress.
	/// </summary>
	public virtual void RestartGame()
	{
		if(control.isPlaying)
		{
			StartGame();
		}
	}
	
	/// <summary>
	/// Picks a random environment after the first start and stops every other puzzle logic. It then
	/// starts the pool build and the scatter together, relying on the scatter's wait for
	/// gamePoolReady. It moves the view to the game camera and starts play. Collisions between
	/// pieces on the game layer stay off until a solution animation finishes.
	/// </summary>
	public virtual void StartGame()
	{
		if (isStarted)
		{
			gameSettings.environmentIndex = UnityEngine.Random.Range(0, gameSettings.environments.Length);
		}

		for (int i = 0; i < puzzleLogics.Length; i++)
		{
			if (puzzleLogics[i] != this)
			{
				puzzleLogics[i].StopGame();
			}
		}

		base.StartCoroutine(CreateGamePool(true));
		
		base.StartCoroutine(ScatterGamePool(true));
		
		// Coming from the end screen matches back to the game camera; otherwise it switches only
		// when no transition is running and the game camera is already current.
		if(endGameCamera && k.cameraManager.GetCurrentCamera().GetComponent<Camera>() == endGameCamera)
		{
			if(gameCamera)
			{
				k.cameraManager.Match(gameCamera.name);
			}
		}
		else
		{
			TransitionStruct currentTransition = k.cameraManager.GetCurrentTransition();
			if (gameCamera && currentTransition == null && k.cameraManager.GetCurrentCamera().GetComponent<Camera>() == gameCamera)
			{
				k.cameraManager.Switch(gameCamera.name);
			}
		}

		control.isPlaying = true;
		
		HideNextButton();
		
		poolShadowObjectPairs = new PuzzleElement[0, 0];
		
		Physics.IgnoreLayerCollision(gameLayer, gameLayer, true);

		isStarted = true;
	}
	
	public virtual void StopGame()
	{
		control.isPlaying = false;
	}
	
	public virtual void ResetGame()
	{
	}
	
	/// <summary>
	/// Stops play and moves to the end camera. After one second it plays the end sound, shows the
	/// next button and fades the selected piece back to its original colour.
	/// </summary>
	public virtual IEnumerator DoEndGame()
	{
		StopGame();
		
		ShowSolution(true);
		
		yield return new WaitForSeconds(1.0f);
		
		if(endGameSound)
		{
			endGameSound.Play();
		}
		
		ShowNextButton();
		
		selectionSettings.lerpColors = Enumerable.Concat(selectionSettings.lerpColors, new LerpColorData[]{new LerpColorData(clickHandler.selectedElement, selectionSettings.originalColor, false)}).ToArray();

		clickHandler.selectedElement = null;
	}
	
	public virtual void DoRestartGame()
	{
		StartGame();
	}
	
	public virtual void CheckRigidBody()
	{
		// Does nothing until CreateGamePool has finished.
		if(!gamePoolReady)
		{
			return;
		}
		
		foreach (PuzzleElement toDraw in gamePoolItems)
		{
			if(toDraw.GetComponent<Rigidbody>().isKinematic)
			{
			}
		}
	}
	
	/// <summary>
	/// In play mode, handles the one-shot control flags, colour fades and the pool triggers. While
	/// playing, it runs input, snapping, force and selection logic. When not playing but solution
	/// pairs exist, it steps the flight animation. Environment switching runs outside the play-mode
	/// check, so it also works in edit mode.
	/// </summary>
	public override void Update()
	{
		int i = 0;
		int j = 0;
		int n = 0;

		hitPoint = new Vector3();
		
		if(Application.isPlaying)
		{
			if(gameCamera)
			{
				if(gameCamera.fieldOfView != desiredGameCameraFOV)
				{
					// Lerp with deltaTime as t closes a fraction of the gap each frame. At 60 fps,
					// a move from 25 to 35 covers about 0.17 degrees on the first frame. The
					// camera needs a kCameraControl component.
					gameCamera.fieldOfView = Mathf.Lerp(gameCamera.fieldOfView, desiredGameCameraFOV, Time.deltaTime);
					gameCamera.GetComponent<kCameraControl>().UpdateCameraOriginals();
				}
			}

			if(control.showSolution)
			{
				ShowSolution(false);
				control.showSolution = false;
			}

			if(control.doNext)
			{
				DoNext();
				control.doNext = false;
			}

			if(control.play)
			{
				if(!control.isPlaying)
				{
					StartGame();
				}
				control.play = false;
			}
			
			if(control.stop)
			{
				if(control.isPlaying)
				{
					StopGame();
				}
				control.stop = false;
			}
			
			if(control.reset)
			{
				if(control.isPlaying)
				{
					ResetGame();
				}
				control.reset = false;
			}

			if (selectionSettings.lerpColors.Length != 0)
			{
				selectionSettings.LerpColor();
			}

			if(createGamePool)
			{
				CreateGamePool();
				createGamePool = false;
			}

			if (scatterGamePool)
			{
				ScatterGamePool();
				scatterGamePool = false;
			}

			if(control.isPlaying)
			{
				if(Physics.gravity != gravity)
				{
					Physics.gravity = gravity;
				}

				if (checkInPlace)
				{
					CheckInPlace();
					checkInPlace = false;
				}
				
				CheckRigidBody();

				// Runs first, so that the selection, hits and drag state read below are current
				// for this frame.
				ClickHandler();
				
				activeCamera = k.cameraManager.GetCurrentCamera().GetComponent<Camera>();

				compSelectedPuzzleElement = null;
				if(clickHandler.selectedElement)
				{
					compSelectedPuzzleElement = clickHandler.selectedElement.GetComponent<PuzzleElement>();
				}
			
				compLastSelectedPuzzleElement = null;
				if(clickHandler.lastSelectedElement)
				{
					compLastSelectedPuzzleElement = clickHandler.lastSelectedElement.GetComponent<PuzzleElement>();
				}
				
				if(compSelectedPuzzleElement && activeCamera)
				{
					if(!clickHandler.dragSelected)
					{
						// Snapping is tried only when the piece is not being dragged.
						PutInPlaceInRange();
					}
					
					if(teleportPuzzleElement && !clickHandler.dragSelected)
					{
						// A zero teleport position means none is pending.
						if(compSelectedPuzzleElement.GetTeleportPosition() != Vector3.zero)
						{
							compSelectedPuzzleElement.SetDesiredPoistion(compSelectedPuzzleElement.GetTeleportPosition());
							
							compSelectedPuzzleElement.ResetTeleportPosition();
						
							CheckInPlace();
						}
					}
					
					if(clickHandler.dragSelected || compSelectedPuzzleElement.teleport)
					{
						// The nearest lower surface is chosen once per drag or teleport and reused
						// until the else branch resets it.
						if(puzzleElementClosestSurface == -1)
						{
							float distance = Mathf.Infinity;
							for (i = 0; i < compSelectedPuzzleElement.surfaces.lower.Length; ++i)
							{
								float currentDistance = Vector3.Distance(clickHandler.objectHit.point, compSelectedPuzzleElement.transform.position + compSelectedPuzzleElement.GetRotatedVector(compSelectedPuzzleElement.surfaces.lower[i]));
								if(currentDistance < distance)
								{
									puzzleElementClosestSurface = i;
									distance = currentDistance;
								}
							}
						}
						
						if(clickHandler.selectedElement != null && compSelectedPuzzleElement != null)
						{
							compSelectedPuzzleElement.SetClosestSurface(puzzleElementClosestSurface);
							if(puzzleElementClosestSurface > -1 && clickHandler.objectHit.point != Vector3.zero && compSelectedPuzzleElement.surfaces.lower.Length > puzzleElementClosestSurface)
							{
								Debug.DrawLine(clickHandler.objectHit.point, clickHandler.selectedElement.transform.position + compSelectedPuzzleElement.GetRotatedVector(compSelectedPuzzleElement.surfaces.lower[puzzleElementClosestSurface]), Color.yellow);
							}
						}
						if(compSelectedPuzzleElement.surfaces.lower.Length > puzzleElementClosestSurface)
						{
							closestSurfaceOffset = puzzleElementClosestSurface > -1 ? compSelectedPuzzleElement.GetRotatedVector(compSelectedPuzzleElement.surfaces.lower[puzzleElementClosestSurface]) : Vector3.zero;
						}
						
						if(compSelectedPuzzleElement.teleport)
						{
							// Force grows with the remaining distance to the desired position.
							// Reaching exactly zero distance ends the teleport.
							puzzleElementForce = puzzleElementForceMax * Vector3.Distance(compSelectedPuzzleElement.GetDesiredPosition(), compSelectedPuzzleElement.transform.position) * puzzleElementTeleportForceScale;
							
							if(puzzleElementForce == 0)
							{
								compSelectedPuzzleElement.teleport = false;
							}
						}
						else if(compLastSelectedPuzzleElement != null)
						{
							// For a dragged piece, force grows with the last-selected piece's
							// distance from the drag point minus the surface offset.
							puzzleElementForce = Vector3.Distance(compLastSelectedPuzzleElement.transform.position, puzzleElementPosition - closestSurfaceOffset) * puzzleElementForceMax;
						}
						
						if(puzzleElementForce > puzzleElementForceMax)
						{
							puzzleElementForce = puzzleElementForceMax;
						}
						// Forces under the minimum become 0 rather than being raised. With min 10,
						// a force of 7 becomes 0.
						if(puzzleElementForce < puzzleElementForceMin)
						{
							puzzleElementForce = 0;
						}
					}
					else
					{
						puzzleElementClosestSurface = -1;
						puzzleElementForce = 0.0f;
					}
				}
				
				// Runs once per change of selection. It plays the select sound, fades the old
				// piece back to its original colour and fades the new piece to the highlight
				// colour or a lightened colour. It then updates physics for all pool pieces.
				if(clickHandler.lastSelectedElement != clickHandler.selectedElement)
				{
					if(selectionSettings.selectSound)
					{
						if(clickHandler.selectedElement)
						{
							selectionSettings.selectSound.transform.position = clickHandler.selectedElement.transform.position;
						}
						else if(clickHandler.lastSelectedElement)
						{
							selectionSettings.selectSound.transform.position = clickHandler.lastSelectedElement.transform.position;
						}
						selectionSettings.selectSound.Play();
					}
					
					if(compLastSelectedPuzzleElement)
					{
						compLastSelectedPuzzleElement.teleport = false;
						selectionSettings.lerpColors = Enumerable.Concat(selectionSettings.lerpColors, new LerpColorData[]{new LerpColorData(clickHandler.lastSelectedElement, selectionSettings.originalColor, false)}).ToArray();
					}
					
					if(compSelectedPuzzleElement)
					{
						// The new piece's original colour is stored here, so the later fade back
						// uses it.
						selectionSettings.originalColor = compSelectedPuzzleElement.GetOriginalColor();
						if(selectionSettings.changeColor)
						{
							selectionSettings.lerpColors = Enumerable.Concat(selectionSettings.lerpColors, new LerpColorData[]{new LerpColorData(clickHandler.selectedElement, selectionSettings.selectedColor, true)}).ToArray();
						}
						else
						{
							origColor = compSelectedPuzzleElement.GetOriginalColor();
							float origColorMax = Mathf.Max(Mathf.Max(origColor.r, origColor.g), origColor.b);
							// Each channel is raised in proportion to its share of the brightest
							// channel. For example, (0.5, 0.25, 0) with an offset of 0.2 becomes
							// (0.7, 0.35, 0).
							newColor = new Color(origColor.r + selectionSettings.lightnessOffsetVolume * (origColor.r / origColorMax), origColor.g + selectionSettings.lightnessOffsetVolume * (origColor.g / origColorMax), origColor.b + selectionSettings.lightnessOffsetVolume * (origColor.b / origColorMax), origColor.a);
							selectionSettings.lerpColors = Enumerable.Concat(selectionSettings.lerpColors, new LerpColorData[]{new LerpColorData(clickHandler.selectedElement, newColor, true)}).ToArray();
						}

						if(!compSelectedPuzzleElement.enabled)
						{
							compSelectedPuzzleElement.enabled = true;
						}
						puzzleElementPosition = clickHandler.selectedElement.transform.position;
					}
					else
					{
						selectionSettings.lerpColors = Enumerable.Concat(selectionSettings.lerpColors, new LerpColorData[]{new LerpColorData(clickHandler.selectedElement, selectionSettings.originalColor, false)}).ToArray();
						puzzleElementPosition = Vector3.zero;
					}
					
					
					// The selected piece becomes non-kinematic with its box colliders off. The
					// others turn kinematic unless they use gravity, and their box colliders are
					// turned back on.
					for (i = 0; i < gamePoolItems.Length; ++i)
					{
						thisRigidBody = gamePoolItems[i].gameObject.GetComponent<Rigidbody>();
						boxColliderChildren = gamePoolItems[i].GetComponentsInChildren<BoxCollider>();
						boxColliders = new BoxCollider[0];
						
						foreach (BoxCollider boxCollider in boxColliderChildren)
						{
							boxColliders = Enumerable.Concat(boxColliders, new BoxCollider[] {boxCollider}).ToArray();
						}
	 
						if(gamePoolItems[i].gameObject == clickHandler.selectedElement)
						{
							if(thisRigidBody)
							{
								thisRigidBody.isKinematic = false;
								for (j = 0; j < boxColliders.Length; ++j)
								{
									boxColliders[j].enabled = false;
								}
							}
							
							if(selectionSettings.changeColor)
							{
								gamePoolItems[i].gameObject.GetComponent<Renderer>().material.color = selectionSettings.selectedColor;
							}
						}
						else
						{
							if(thisRigidBody)
							{
								if(!thisRigidBody.useGravity)
								{
									thisRigidBody.isKinematic = true;
								}
								for (j = 0; j < boxColliders.Length; ++j)
								{
									boxColliders[j].enabled = true;
								}
							}
							
							if(selectionSettings.changeColor)
							{
								gamePoolItems[i].gameObject.GetComponent<Renderer>().material.color = selectionSettings.originalColor;
							}
						}
					}
					
					clickHandler.lastSelectedElement = clickHandler.selectedElement;
				}
				
				Debug.DrawLine(clickHandler.hitplaneHit.point, clickHandler.hitplaneHit.point + clickHandler.hitplaneHit.normal, new Color(0.0f, 0.0f, 0.0f, 0.5f));

				if(clickHandler.dragSelected)
				{
					// Orbiting is frozen during a drag so that mouse movement moves the piece, not
					// the camera.
					gameCamera.GetComponent<kCameraOrbit>().freezed = true;
				}
				else
				{
					gameCamera.GetComponent<kCameraOrbit>().freezed = false;
				}
				
				if(clickHandler.hitplaneHit.collider && compSelectedPuzzleElement != null && clickHandler.dragSelected)
				{
					if(clickHandler.pointerOnSelected)
					{
						Debug.DrawLine(clickHandler.hitplaneHit.point, clickHandler.hitplaneHit.point - clickHandler.hitplaneHit.normal, Color.yellow);
					}
					else
					{
						Debug.DrawLine(clickHandler.hitplaneHit.point, clickHandler.hitplaneHit.point - clickHandler.hitplaneHit.normal, Color.white);
					}
					
					
					// -1 marks that no hit plane was found below the piece.
					highestY = -1.0f;
					bool gotPuzzleElement = false;
					
					if(raiseHitPoint)
					{
						for (n = 0; n < compSelectedPuzzleElement.surfaces.lower.Length; ++n)
						{
							// The ray starts 9999 units above each lower surface and points
							// straight down, so it finds the topmost surfaces below it.
							colliderRay.origin = compSelectedPuzzleElement.transform.position + compSelectedPuzzleElement.GetRotatedVector(compSelectedPuzzleElement.surfaces.lower[n], true) + Vector3.up * 9999;
							colliderRay.direction = new Vector3(0.0f, -1.0f, 0.0f);
							gotCollider = Physics.Raycast(colliderRay, out colliderHit, Mathf.Infinity, 1 << hitplaneLayer);
							if(gotCollider)
							{
								if(colliderHit.point.y > highestY)
								{
									highestY = colliderHit.point.y;
								}
								Debug.DrawLine(colliderRay.origin, colliderHit.point, Color.blue);
							}
							
							// A higher piece under a surface counts as blocking, unless it is the
							// dragged piece itself. The flag from the last lower surface tested
							// decides whether the drag moves the piece.
							gotPuzzleElement = Physics.Raycast(colliderRay, out colliderHit, Mathf.Infinity, 1 << gameLayer);
							if(gotPuzzleElement)
							{
								if(colliderHit.point.y <= highestY || colliderHit.collider.gameObject == clickHandler.selectedElement)
								{
									gotPuzzleElement = false;
								}
							}
						}
					}

					hitPoint = clickHandler.hitplaneHit.point;
					if(highestY > -1.0f)
					{
						// The hit point is lifted onto the highest stacking surface. For example,
						// a hit plane at y 0.5 with a piece top at y 1.2 gives y 1.2.
						hitPoint.y = highestY;
					}
		
					puzzleElementPosition = hitPoint;

					if(clickHandler.selectedElement && compSelectedPuzzleElement && !gotPuzzleElement)
					{
						compSelectedPuzzleElement.SetPivotLowerSurface(puzzleElementClosestSurface);
						surfaceOffsetVector = compSelectedPuzzleElement.surfaces.lower.Length > puzzleElementClosestSurface && puzzleElementClosestSurface > -1 ? compSelectedPuzzleElement.GetRotatedVector(compSelectedPuzzleElement.surfaces.lower[puzzleElementClosestSurface]) : Vector3.zero;					
						// Subtracts the offset from the grab point to the piece origin, so the
						// piece keeps the spot where it was grabbed under the pointer.
						compSelectedPuzzleElement.SetDesiredPoistion(puzzleElementPosition - clickHandler.selectedElement.GetComponent<PuzzleElement>().GetDragPointOffset());
					}
					
					Debug.DrawLine(colliderRay.origin, colliderRay.origin + colliderRay.direction, Color.red);
					Debug.DrawLine(puzzleElementPosition, puzzleElementPosition + new Vector3(0.25f, 0.0f, 0.0f), Color.green);
					Debug.DrawLine(puzzleElementPosition, puzzleElementPosition + new Vector3(0.0f, 0.25f, 0.0f), Color.green);
					Debug.DrawLine(puzzleElementPosition, puzzleElementPosition + new Vector3(0.0f, 0.0f, 0.25f), Color.green);
				}
			}
			else if(poolShadowObjectPairs.GetLength(1) > 0)
			{
				// Counts pairs still in flight this frame. Only the first unfinished pair in order
				// moves toward its target; the others wait.
				int yetToComplete = 0;
				for (i = 0; i < poolShadowObjectPairs.GetLength(0); ++i)
				{
					j = poolShadowObjectPairsOrder[i];
					usedReferencePosition = Vector3.Lerp(poolShadowObjectPairs[j, 0].transform.position, poolShadowObjectPairs[j, 1].transform.position, 0.5f);
					curveControlPoint = usedReferencePosition + Vector3.up * (4.0f + ((poolShadowObjectPairs[j, 1].transform.position.y - usedReferencePosition.y) / 2));
					if(!poolShadowObjectInPlace[j] && yetToComplete == 0)
					{
						if(poolShadowObjectCurveProgress < 1)
						{
							// At speed 6 and 60 fps, progress gains 0.1 per frame, so each piece
							// lands in about ten frames.
							poolShadowObjectCurveProgress += Time.deltaTime * poolShadowObjectPairLerpSpeed;
							
							if(poolShadowObjectCurveControlPoints[j, 0] == Vector3.zero)
							{
								poolShadowObjectCurveControlPoints[j, 0] = poolShadowObjectPairs[j, 1].transform.position;
							}
							else
							{
								poolShadowObjectCurveControlPoints[j, 0] = Vector3.Lerp(poolShadowObjectCurveStartPoints[j], curveControlPoint, poolShadowObjectCurveProgress);
							}
							if(poolShadowObjectCurveControlPoints[j, 1] == Vector3.zero)
							{
								poolShadowObjectCurveControlPoints[j, 1] = curveControlPoint;
							}
							else
							{
								poolShadowObjectCurveControlPoints[j, 1] = Vector3.Lerp(curveControlPoint, poolShadowObjectPairs[j, 0].transform.position, poolShadowObjectCurveProgress);
							}
							
							if(!poolShadowObjectInPlace[j])
							{
								// Lerping start-to-apex and apex-to-target by the same t, and then
								// between those two points, traces a quadratic Bézier curve. The
								// apex sits above the midpoint, raised by 4 plus half the height
								// difference.
								poolShadowObjectPairs[j, 1].transform.position = Vector3.Lerp(poolShadowObjectCurveControlPoints[j, 0], poolShadowObjectCurveControlPoints[j, 1], poolShadowObjectCurveProgress);
								poolShadowObjectPairs[j, 1].transform.rotation = Quaternion.Lerp(poolShadowObjectPairs[j, 1].transform.rotation, poolShadowObjectPairs[j, 0].transform.rotation, poolShadowObjectCurveProgress);
							}
							
							++yetToComplete;
						}
						else
						{
							poolShadowObjectCurveProgress = 0.0f;
							poolShadowObjectInPlace[j] = true;
							for (n = j + 1; n < poolShadowObjectPairs.GetLength(0); ++n)
							{
								// A landed piece ignores collisions with the pieces later in the
								// pair array.
								Physics.IgnoreCollision(poolShadowObjectPairs[j, 1].GetComponent<Collider>(), poolShadowObjectPairs[n, 1].GetComponent<Collider>());
							}
							
							SetupRigidbody(poolShadowObjectPairs[j, 1].GetComponent<Rigidbody>(), referenceKinematicRigidBody);
						}
					}
					else if(!poolShadowObjectInPlace[j])
					{
						// Waiting pieces keep their start point current and ease back toward the
						// random position recorded during scatter, stopping within 5% of the stick
						// distance.
						poolShadowObjectCurveStartPoints[j] = poolShadowObjectPairs[j, 1].transform.position;
						if(Vector3.Distance(poolShadowObjectPairs[j, 1].transform.position, poolShadowObjectPairs[j, 1].GetRandomPosition()) > editor.puzzleElementStickDistance * 0.05f)
						{
							poolShadowObjectPairs[j, 1].transform.position = Vector3.Lerp(poolShadowObjectPairs[j, 1].transform.position, poolShadowObjectPairs[j, 1].GetRandomPosition(), Time.deltaTime * poolShadowObjectPairLerpSpeed);
						}
					}
				}
				
				// When nothing is left in flight, the pairs are cleared and collisions between
				// game-layer pieces resume.
				if(yetToComplete == 0)
				{
					poolShadowObjectPairs = new PuzzleElement[0, 0];
					Physics.IgnoreLayerCollision(gameLayer, gameLayer, false);
				}
			}
		}

		if (gameSettings.lastEnvironmentIndex != gameSettings.environmentIndex)
		{
			// Clamped so that an out-of-range index shows the last environment; only the chosen
			// environment's renderer stays on.
			gameSettings.environmentIndex = Mathf.Clamp(gameSettings.environmentIndex, 0, gameSettings.environments.Length - 1);
			for (j = 0; j < gameSettings.environments.Length; j++)
			{
				if (j == gameSettings.environmentIndex)
				{
					gameSettings.environments[j].GetComponent<Renderer>().enabled = true;
				}
				else
				{
					gameSettings.environments[j].GetComponent<Renderer>().enabled = false;
				}
			}

			gameSettings.lastEnvironmentIndex = gameSettings.environmentIndex;
		}
	}
	
	public virtual void HideNextButton()
	{
		// With a quiz window available, it handles the next step; otherwise OnGUI draws a button.
		if (logicControl != null && logicControl.windowQuiz != null)
		{
			logicControl.windowQuiz.Hide();
		}
		else
		{
			buttonNextVisible = false;
		}
	}

	public virtual void ShowNextButton()
	{
		if (logicControl != null && logicControl.windowQuiz != null)
		{
			// These values are passed to the quiz window unchanged.
			logicControl.windowQuiz.SetScores(1, 0, 0, 1);
			logicControl.windowQuiz.SetButtonState(QuizButtonState.Evaluate);
			logicControl.windowQuiz.Show();
		}
		else
		{
			buttonNextVisible = true;
		}
	}
	
	bool buttonNextVisible = false;
	bool buttonNextMouseDown = false;
	public virtual void OnGUI()
	{
		if(buttonNextVisible)
		{
			if(textureNextButton)
			{
				// The y position equals kScreen.rect.bottom minus 1.125 texture heights. For
				// example, with a bottom of 700 and a texture 64 high, the button is drawn at y
				// 628, centred horizontally.
				Rect rect = new Rect((Screen.width / 2) - (textureNextButton.width / 2), Screen.height - textureNextButton.height * 1.125f - (Screen.height - kScreen.rect.bottom), textureNextButton.width, textureNextButton.height);
				GUI.DrawTexture(rect, textureNextButton);
				
				
				// A click counts only when the mouse is pressed and released inside the rect.
				// Moving out of the rect cancels a pending press.
				if(Event.current.type == EventType.MouseDown && rect.Contains(Event.current.mousePosition))
				{
					buttonNextMouseDown = true;
				}
				
				if(Event.current.type == EventType.MouseUp && buttonNextMouseDown && rect.Contains(Event.current.mousePosition))
				{
					buttonNextMouseDown = false;
					DoNext();						
					Event.current.Use();
				}
				
				if(!rect.Contains(Event.current.mousePosition))
				{
					buttonNextMouseDown = false;
				}
			}
			else
			{
				if(GUI.Button(new Rect(Screen.width - 150, Screen.height - 35, 140, 25), ">>>"))
				{
					DoNext();
				}
			}
		}
	}

	/// <summary>
	/// Looks up the selected piece's class by name once per selection, since ClickHandler resets
	/// the index to -1. For each target of that class, it tests whether the piece is close enough
	/// and at a similar height. When the button is up and the piece is not stable, it snaps the
	/// piece by teleporting it onto a matching target.
	/// </summary>
	public virtual void PutInPlaceInRange()
	{
		int i = 0;
		PuzzleElement comp_selectedPuzzleElement = null;
		
		if(clickHandler.selectedElement)
		{
			comp_selectedPuzzleElement = clickHandler.selectedElement.GetComponent<PuzzleElement>();
				
			if(comp_selectedPuzzleElement)
			{
				PuzzleLayoutData puzzleLayout = pieces.layoutParents[pieces.currentLayoutIndex];
				if(clickHandler.selectedElementClassIndex == -1)
				{
					for (i = 0; i < puzzleLayout.puzzleElementClasses.Length; ++i)
					{
						if(puzzleLayout.puzzleElementClasses[i].name == clickHandler.selectedElement.name)
						{
							clickHandler.selectedElementClassIndex = i;
							break;
						}
					}
				}
				
				
				if(clickHandler.selectedElementClassIndex > -1 && clickHandler.selectedElementClassIndex < puzzleLayout.puzzleElementClasses.Length)
				{
					for (i = 0; i < puzzleLayout.puzzleElementClasses[clickHandler.selectedElementClassIndex].puzzleElements.Length; ++i)
					{
						PuzzleElement currentCheckedPuzzleElement = puzzleLayout.puzzleElementClasses[clickHandler.selectedElementClassIndex].puzzleElements[i];
						
						float currentDistance = Vector3.Distance(comp_selectedPuzzleElement.GetDesiredPosition(), currentCheckedPuzzleElement.transform.position);
						float meshMinimalSize = Mathf.Min(clickHandler.selectedElement.GetComponent<Renderer>().bounds.size.x, clickHandler.selectedElement.GetComponent<Renderer>().bounds.size.z);
						// The range uses the desired position rather than the current one, so a
						// drag snaps as soon as its target point is near.
						bool checkInRange = currentDistance < (meshMinimalSize) * putInPlaceRangeModifier;
						
						bool checkInHeight = Mathf.Abs(currentCheckedPuzzleElement.transform.position.y - clickHandler.selectedElement.transform.position.y) < editor.puzzleElementStickDistance;
						
						// Debug colours: red means in range but at the wrong height, blue means
						// the right height but out of range, and green means both match.
						if(!checkInRange || !checkInHeight)
						{
							if(checkInRange)
							{
								Debug.DrawLine(clickHandler.selectedElement.transform.position, currentCheckedPuzzleElement.transform.position, Color.red);
							}
							if(checkInHeight)
							{
								Debug.DrawLine(clickHandler.selectedElement.transform.position, currentCheckedPuzzleElement.transform.position, Color.blue);
							}
							comp_selectedPuzzleElement.SetStickingInPlace(false);
						}
						else
						{
							Debug.DrawLine(clickHandler.selectedElement.transform.position, currentCheckedPuzzleElement.transform.position, Color.green);
							if(!clickHandler.buttonDown && !comp_selectedPuzzleElement.stable)
							{
								comp_selectedPuzzleElement.SetStickingInPlace(true);
								comp_selectedPuzzleElement.TeleportPuzzleElement(currentCheckedPuzzleElement.transform.position, false);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Accepts the half-open area from 0 to width and from 0 to height; a pixel at x equal to
	/// Screen.width is off-screen.
	/// </summary>
	public virtual bool IsPositionOnScreen(Vector2 position)
	{
		if(position.x < 0)
		{
			return false;
		}
		if(position.y < 0)
		{
			return false;
		}
		if(position.x >= Screen.width)
		{
			return false;
		}
		if(position.y >= Screen.height)
		{
			return false;
		}
		
		return true;
	}

	public virtual void DoRaycast(Ray ray)
	{
		DoRaycast(ray, false);
	}

	/// <summary>
	/// Keeps the nearest hit per layer, measured from the camera. Game-layer hits go to objectHit
	/// and hit-plane hits go to hitplaneHit; these fields are written only when such a hit exists.
	/// The nearest redirect hit sends one extra ray straight down from its point. The redirected
	/// flag stops further recursion, and the hits of that second pass replace the first ones.
	/// </summary>
	public virtual void DoRaycast(Ray ray, bool redirected)
	{
		RaycastHit hit = new RaycastHit();
		Vector3 hitPoint = new Vector3();
		
		Camera activeCamera = k.cameraManager.GetCurrentCamera().GetComponent<Camera>();

		clickHandler.hits = Physics.RaycastAll(ray);
		clickHandler.pointerOnSelected = false;
		
		bool gotHit = false;
		
		if (clickHandler.hits.Length != 0)
		{
			float distanceObjectHit = Mathf.Infinity;
			float distanceHitplaneHit = Mathf.Infinity;
			float distanceRedirectHit = Mathf.Infinity;
			
			for (int i = 0; i < clickHandler.hits.Length; i++)
			{
				RaycastHit finalHit = clickHandler.hits[i];
				
				float currentDistance = Vector3.Distance(finalHit.point, activeCamera.transform.position);
				
				if (finalHit.collider.gameObject.layer == gameLayer)
				{
					if (distanceObjectHit > currentDistance)
					{
						distanceObjectHit = currentDistance;
						clickHandler.objectHit = finalHit;
					}
				}
				else if (finalHit.collider.gameObject.layer == hitplaneLayer)
				{
					if (distanceHitplaneHit > currentDistance)
					{
						distanceHitplaneHit = currentDistance;
						clickHandler.hitplaneHit = finalHit;
					}
				}
				else if (finalHit.collider.gameObject.layer == redirectLayer)
				{
					if (distanceRedirectHit > currentDistance)
					{
						distanceRedirectHit = currentDistance;
						gotHit = true;
						hit = finalHit;
						hitPoint = hit.point;
					}
				}
			}
		}
		
		if(gotHit && hit.collider != null && !redirected)
		{
			DoRaycast(new Ray(hitPoint, Vector3.up * -1), true);
		}
	}

	/// <summary>
	/// Updates click state and raycasts from the mouse. A click either teleports the selected piece
	/// onto the nearest free upper surface of a clicked stable piece, or changes the selection.
	/// Starting a drag selects or grabs a piece, and releasing after a drag runs CheckInPlace. The
	/// common handler is reset at the end.
	/// </summary>
	public virtual void ClickHandler()
	{
		clickHandler.commonClickHandler.Update();
		
		Camera activeCamera = k.cameraManager.GetCurrentCamera().GetComponent<Camera>();

		bool doTeleport = false;
		Vector3 teleportPosition = Vector3.zero;
		// Cleared every frame, so missing hits read as empty.
		clickHandler.objectHit = new RaycastHit();
		clickHandler.hitplaneHit = new RaycastHit();
		
		if(activeCamera)
		{
			if(IsPositionOnScreen(Input.mousePosition))
			{
				Ray ray = activeCamera.ScreenPointToRay(Input.mousePosition);
				DoRaycast(ray);
				
				if(clickHandler.selectedElement && clickHandler.objectHit.collider && clickHandler.objectHit.collider == clickHandler.selectedElement.GetComponent<Collider>())
				{
					clickHandler.pointerOnSelected = true;
				}
			}
		}
		
		if(clickHandler.commonClickHandler.leftButton.click)
		{
			if(clickHandler.selectedElement)
			{
				PuzzleElement selectedElementCompPuzzleElement = clickHandler.selectedElement.GetComponent<PuzzleElement>();
			}
			
			if(clickHandler.hitplaneHit.collider && clickHandler.hitplaneHit.collider.transform.parent)
			{
				PuzzleElement comp = clickHandler.hitplaneHit.collider.transform.parent.gameObject.GetComponent<PuzzleElement>();

				if(comp)
				{
					if(comp.stable && comp.surfaces.upper.Length != 0)
					{
						float distance = Mathf.Infinity;
						for (int i = 0; i < comp.surfaces.upper.Length; ++i)
						{
							float currentDistance = Vector3.Distance(clickHandler.hitplaneHit.point, clickHandler.hitplaneHit.collider.transform.parent.position + comp.GetRotatedVector(comp.surfaces.upper[i]));
							
							// Only free upper surfaces with a matching upperIsUsed entry are
							// candidates; the nearest one to the click becomes the teleport
							// target.
							if(i < comp.surfaces.upperIsUsed.Length && currentDistance < distance && !comp.surfaces.upperIsUsed[i])
							{
								distance = currentDistance;
								Vector3 v = comp.GetRotatedVector(comp.surfaces.upper[i]);
								teleportPosition = clickHandler.hitplaneHit.collider.transform.parent.position + v;
								doTeleport = true;
							}
						}
					}
					
					// A piece nearer to the camera than the hit plane cancels the teleport.
					if(clickHandler.objectHit.collider && clickHandler.hitplaneHit.collider && Vector3.Distance(clickHandler.objectHit.point, activeCamera.transform.position) < Vector3.Distance(clickHandler.hitplaneHit.point, activeCamera.transform.position))
					{
						doTeleport = false;
					}
				}
			}
		}

		if(clickHandler.commonClickHandler.leftButton.click)
		{
			if(clickHandler.selectedElement && doTeleport && !clickHandler.pointerOnSelected)
			{
				clickHandler.selectedElement.SendMessage("TeleportPuzzleElement", teleportPosition);
			}
			else if(clickHandler.objectHit.collider)
			{
				// Clicking the selected piece, or a piece with something resting on it, clears the
				// selection instead.
				if(!clickHandler.pointerOnSelected && !HasUsedUpperSurface(clickHandler.objectHit.collider.gameObject))
				{
					clickHandler.selectedElement = clickHandler.objectHit.collider.gameObject;
				}
				else
				{
					clickHandler.selectedElement = null;
				}
				clickHandler.selectedElementClassIndex = -1;
			}
			
			clickHandler.dragSelected = false;
		}
		else if(clickHandler.commonClickHandler.leftButton.drag)
		{
			if(clickHandler.commonClickHandler.leftButton.currentDistance > 0)
			{
				if(!lastLeftButtonDrag)
				{
					if(clickHandler.pointerOnSelected)
					{
						clickHandler.dragSelected = true;
					}
					else if(clickHandler.commonClickHandler.leftButton.currentDistance < 20)
					{
						if(clickHandler.objectHit.collider && !HasUsedUpperSurface(clickHandler.objectHit.collider.gameObject))
						{
							clickHandler.selectedElement = clickHandler.objectHit.collider.gameObject;
							clickHandler.selectedElementClassIndex = -1;
							clickHandler.dragSelected = true;
						}
					}
				}
				
				// The grab offset is recorded once per drag, while it is still zero, and cleared
				// on release.
				if((clickHandler.objectHit.collider != null) && (clickHandler.selectedElement != null) && clickHandler.selectedElement.GetComponent<PuzzleElement>().GetDragPointOffset() == Vector3.zero)
				{
					clickHandler.selectedElement.GetComponent<PuzzleElement>().SetDragPointOffset(clickHandler.hitplaneHit.point - clickHandler.objectHit.collider.transform.position);
				}
				
				lastLeftButtonDrag = clickHandler.commonClickHandler.leftButton.drag;
			}
		}
		else
		{
			clickHandler.dragSelected = false;
			if(clickHandler.selectedElement != null)
			{
				clickHandler.selectedElement.GetComponent<PuzzleElement>().SetDragPointOffset(Vector3.zero);
			}
			
			// Release after a drag is the moment the puzzle is checked for completion.
			if(lastLeftButtonDrag)
			{
				CheckInPlace();
			}
			
			lastLeftButtonDrag = false;
		}
		
		clickHandler.commonClickHandler.Reset();
	}

	/// <summary>
	/// Refreshes the piece's upper-surface flags first, so the piece must have a PuzzleElement. It
	/// returns true when any upper surface is marked used, which means another piece rests on it.
	/// </summary>
	public virtual bool HasUsedUpperSurface(GameObject go)
	{
		int i = 0;
		PuzzleElement comp_puzzleElement = go.GetComponent<PuzzleElement>();
		comp_puzzleElement.UpdateUpperSurfaces();
		int usedCount = 0;
		int unusedCount = 0;
		if(comp_puzzleElement != null)
		{
			for(i = 0; i < comp_puzzleElement.surfaces.upperIsUsed.Length; i++)
			{
				if(comp_puzzleElement.surfaces.upperIsUsed[i])
				{
					usedCount++;
				}
				else
				{
					unusedCount++;
				}
			}
		}
		
		if(usedCount > 0)
		{
			return true;
		}
		return false;
	}

	private RaycastHit colliderHit;
	/// <summary>
	/// Rotated offset of the lower surface in use, or zero when none is chosen.
	/// </summary>
	Vector3 closestSurfaceOffset = new Vector3();
	Ray colliderRay = new Ray();

	private UnityEngine.RaycastHit[] colliderHits = new RaycastHit[0];
	private bool gotCollider = false;
	/// <summary>
	/// Highest hit-plane y found under the dragged piece in this frame, or -1 if none.
	/// </summary>
	private float highestY = 0;
	/// <summary>
	/// Target point for the selected piece: where it was picked, then the raised drag hit point.
	/// </summary>
	private Vector3 puzzleElementPosition = new Vector3();
	/// <summary>
	/// Shared flight progress from 0 to 1 for the pair currently moving.
	/// </summary>
	private float poolShadowObjectCurveProgress = 0.0f;
	/// <summary>
	/// Per pair row, true once that pool piece has landed on its target.
	/// </summary>
	private bool[] poolShadowObjectInPlace = new bool[0];
	
	/// <summary>
	/// Drag state from the previous frame, used to detect the first frame of a drag and the
	/// release.
	/// </summary>
	private bool lastLeftButtonDrag;
	
	private Vector3 hitPoint = new Vector3();

	private Camera activeCamera;
	/// <summary>
	/// PuzzleElement of the current selection, refreshed every frame while playing.
	/// </summary>
	PuzzleElement compSelectedPuzzleElement;
	/// <summary>
	/// PuzzleElement of the previous selection, used to end its teleport and fade its colour.
	/// </summary>
	PuzzleElement compLastSelectedPuzzleElement;
	Color origColor;
	Color newColor;
	Rigidbody thisRigidBody;
	Component[] boxColliderChildren;
	BoxCollider[] boxColliders;
	Vector3 surfaceOffsetVector = Vector3.zero;
	Vector3 usedReferencePosition = Vector3.zero;
	Vector3 curveControlPoint = Vector3.zero;
}
