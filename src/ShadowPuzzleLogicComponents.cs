/*
 * Sets up a shadow puzzle scene in Unity. PuzzleFieldData turns its grid size into camera ortho
 * size, grid texture tiling and transform scale. In play mode it also places the game camera and
 * sets its orbit limits; in edit mode it builds a grid surface instead. PuzzleLayoutData collects
 * a PuzzleElement for each child renderer and groups them by object name. PuzzlePiecesData shows
 * one layout at a time, hands that layout's size to the field, and swaps the projection textures
 * and grid materials. The rest are serializable data holders, plus a color fade driven by
 * animation curves.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
[ExecuteInEditMode]
public class PuzzleFieldData : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	/// <summary>
	/// Walked in step with gridObjects by the same index, so gridObjects needs at least as many
	/// entries as cameras.
	/// </summary>
	public Camera[] cameras;

	public GameObject[] gridObjects;

	public PuzzleElement gridPuzzleElement;

	public int size = 10;

	public bool reduceGridSurface = true;

	public bool scaleField = true;

	public GameObject scatterPoint;

	public Vector3 rotateSolutionAxisVector = new Vector3(0f, 1f, 0f);

	public GameObject rotateSolutionOrigo;

	public GameObject trayLayoutParent;

	/// <summary>
	/// Rebuilt in Awake from trayLayoutParent's descendants, which replaces anything assigned in
	/// the inspector.
	/// </summary>
	public GameObject[] trayLayout = new GameObject[0];

	private ShadowPuzzleLogic logic;

	/// <summary>
	/// Starts equal to the default size of 10. A field that stays at 10 is therefore never
	/// reapplied by Update until size changes.
	/// </summary>
	private int lastSize = 10;

	private CameraControl gameCameraControl;

	private ShadowPuzzleElementSurface gridPuzzleElementSurface;

	public virtual void SetLogic(ShadowPuzzleLogic l)
	{
		logic = l;
	}

	public virtual void Awake()
	{
		if ((bool)trayLayoutParent)
		{
			// The result includes trayLayoutParent's own Transform, which the loop filters out.
			// Only active descendants are returned, in hierarchy order.
			Component[] components = trayLayoutParent.GetComponentsInChildren<Transform>();
			trayLayout = new GameObject[0];
			foreach (Transform child in components)
			{
				if (child != trayLayoutParent.transform)
				{
					trayLayout = trayLayout.Concat(new GameObject[1] { child.gameObject }).ToArray();
				}
			}
		}
	}

	/// <summary>
	/// Does its work only on frames where size differs from the last applied value, so each change
	/// of size is handled once.
	/// </summary>
	public virtual void Update()
	{
		int i = 0;
		int column = 0;
		// Clamping to 1 keeps the grid arrays and texture scale non-empty.
		if (size < 1)
		{
			size = 1;
		}
		if (lastSize == size)
		{
			return;
		}
		if (Application.isPlaying)
		{
			i = 0;
			while (i < cameras.Length)
			{
				if ((bool)cameras[i])
				{
					// orthographicSize is half the view height, so the view spans exactly size
					// units. For size 6 it is set to 3.
					cameras[i].orthographicSize = (float)size * 0.5f;
				}
				if ((bool)gridObjects[i])
				{
					// In play mode .material gives the renderer its own material copy. Edit mode
					// uses sharedMaterial below, which changes the asset itself.
					gridObjects[i].GetComponent<Renderer>().material.SetTextureScale("_MainTex", new Vector2(size, size));
				}
				i++;
			}
			if ((bool)logic && (bool)logic.gameCamera)
			{
				gameCameraControl = logic.gameCamera.GetComponent<CameraControl>();
				gameCameraControl.freeze = true;
				gameCameraControl.cameraMode = CameraModes.Animated;
				// The orbit target is the center of the size-sized cube above the field. For size
				// 10 it sits at position + (5,5,5).
				gameCameraControl.target.transform.position = base.transform.position + Vector3.one * (float)size * 0.5f;
				// For size 10 the camera starts at position + (40,20,40), looking at the target.
				gameCameraControl.transform.position = base.transform.position + new Vector3(1f, 0.5f, 1f) * (float)size * 4f;
				gameCameraControl.transform.rotation = Quaternion.LookRotation(gameCameraControl.target.transform.position - gameCameraControl.transform.position);
				gameCameraControl.controls.panRadius = (float)size * 0.3f;
				gameCameraControl.controls.panSpeed = (float)size * 0.05f;
				// Zoom and angle limits are zeroed and the camera is frozen and animated while
				// Awake runs. They are set again afterwards from the camera's real placement.
				gameCameraControl.zoom.minDistance = 0f;
				gameCameraControl.zoom.maxDistance = 0f;
				gameCameraControl.controls.xMinLimit = 0f;
				gameCameraControl.controls.xMaxLimit = 0f;
				gameCameraControl.controls.yMinLimit = 0f;
				gameCameraControl.controls.yMaxLimit = 0f;
				gameCameraControl.Awake();
				// For size 10 the offset from target to camera is (35,15,35), about 51.7 units
				// long. That gives a zoom range of about 12.9 to 103.4.
				gameCameraControl.zoom.minDistance = Vector3.Distance(gameCameraControl.target.transform.position, gameCameraControl.transform.position) * 0.25f;
				gameCameraControl.zoom.maxDistance = Vector3.Distance(gameCameraControl.target.transform.position, gameCameraControl.transform.position) * 2f;
				// Angle limits are relative to the camera's current yaw and pitch, offset by the
				// limits held on the logic.
				gameCameraControl.controls.xMinLimit = gameCameraControl.transform.eulerAngles.y + logic.gameCamXMinLimit;
				gameCameraControl.controls.xMaxLimit = gameCameraControl.transform.eulerAngles.y + logic.gameCamXMaxLimit;
				gameCameraControl.controls.yMinLimit = gameCameraControl.transform.eulerAngles.x + logic.gameCamYMinLimit;
				gameCameraControl.controls.yMaxLimit = gameCameraControl.transform.eulerAngles.x + logic.gameCamYMaxLimit;
				gameCameraControl.cameraMode = CameraModes.Controllable;
				gameCameraControl.freeze = false;
				gameCameraControl.target.transform.position = base.transform.position + Vector3.one * (float)size * 0.5f;
				k.cameraManager.Switch(logic.gameCamera.name);
			}
		}
		else
		{
			i = 0;
			while (i < cameras.Length)
			{
				if ((bool)cameras[i])
				{
					cameras[i].orthographicSize = (float)size * 0.5f;
				}
				if ((bool)gridObjects[i])
				{
					gridObjects[i].GetComponent<Renderer>().sharedMaterial.SetTextureScale("_MainTex", new Vector2(size, size));
				}
				i++;
			}
			if ((bool)logic)
			{
				// Only in edit mode, the grid element's upper surface is rebuilt as size*size
				// points in row-major order, with x changing fastest. Spacing is four times
				// puzzleElementStickDistance. With size 2 and a spacing of 1 the points are
				// (0,0,0), (1,0,0), (0,0,1), (1,0,1). Every upperIsUsed entry stays false.
				gridPuzzleElementSurface = new ShadowPuzzleElementSurface();
				gridPuzzleElementSurface.upper = new Vector3[size * size];
				gridPuzzleElementSurface.upperIsUsed = new bool[size * size];
				int cellIndex = 0;
				float cellX = 0f;
				float cellZ = 0f;
				i = 0;
				while (i < size)
				{
					cellX = 0f;
					column = 0;
					while (column < size)
					{
						gridPuzzleElementSurface.upper[cellIndex] = new Vector3(cellX, 0f, cellZ);
						cellX += logic.editor.puzzleElementStickDistance * 4f;
						cellIndex++;
						column++;
					}
					cellZ += logic.editor.puzzleElementStickDistance * 4f;
					i++;
				}
				gridPuzzleElement.surfaces = gridPuzzleElementSurface;
			}
		}
		// Recorded even when logic is missing, so that size is not applied again.
		lastSize = size;
		if (scaleField)
		{
			base.transform.localScale = Vector3.one * size;
		}
	}
}
/// <summary>
/// Groups puzzle elements whose GameObjects share the same name.
/// </summary>
[Serializable]
public class LayoutElementClass
{
	public string name;

	public PuzzleElement[] puzzleElements = new PuzzleElement[0];
}
[Serializable]
[ExecuteInEditMode]
public class PuzzleLayoutData : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public PuzzleElement[] puzzleElements = new PuzzleElement[0];

	public LayoutElementClass[] puzzleElementClasses = new LayoutElementClass[0];

	public int index = -1;

	public int size = 10;

	/// <summary>
	/// Set by SetLogic to ask the next Update for one full rebuild of the element lists.
	/// </summary>
	public bool update;

	public int difficulty;

	private ShadowPuzzleLogic logic;

	private Component[] renderers;

	private PuzzleElement compPuzzleElement;

	/// <summary>
	/// Passes logic on to the elements already listed, then flags a rebuild so new children get
	/// picked up.
	/// </summary>
	public virtual void SetLogic(ShadowPuzzleLogic l)
	{
		logic = l;
		for (int i = 0; i < puzzleElements.Length; i++)
		{
			if ((bool)puzzleElements[i])
			{
				puzzleElements[i].SetLogic(logic);
			}
		}
		update = true;
	}

	/// <summary>
	/// Nothing happens until update is set and a logic has been supplied.
	/// </summary>
	public virtual void Update()
	{
		bool classFound = false;
		if (!update || !logic)
		{
			return;
		}
		renderers = base.gameObject.GetComponentsInChildren<Renderer>();
		// One extra slot so the field's shared grid element always sits last in every layout's
		// list.
		puzzleElements = new PuzzleElement[renderers.Length + 1];
		int elementIndex = 0;
		foreach (Renderer renderer in renderers)
		{
			compPuzzleElement = renderer.gameObject.GetComponent<PuzzleElement>();
			if (!compPuzzleElement)
			{
				// Any child renderer without a PuzzleElement gets one added, so after Update every
				// renderer under this layout has one.
				compPuzzleElement = renderer.gameObject.AddComponent<PuzzleElement>();
			}
			compPuzzleElement.puzzleLayoutData = this;
			puzzleElements[elementIndex] = compPuzzleElement;
			elementIndex++;
		}
		puzzleElements[elementIndex] = logic.field.gridPuzzleElement;
		puzzleElementClasses = new LayoutElementClass[0];
		for (int j = 0; j < puzzleElements.Length; j++)
		{
			// Linear search by name. Children named "cube", "cube", "bar" give a "cube" class with
			// two elements, a "bar" class with one, and a class for the grid element's name.
			for (int k = 0; k < puzzleElementClasses.Length; k++)
			{
				classFound = false;
				if (puzzleElements[j].gameObject.name == puzzleElementClasses[k].name)
				{
					puzzleElementClasses[k].puzzleElements = puzzleElementClasses[k].puzzleElements.Concat(new PuzzleElement[1] { puzzleElements[j] }).ToArray();
					classFound = true;
					break;
				}
			}
			// A new class is added only after every existing class name has been checked without a
			// match.
			if (!classFound)
			{
				LayoutElementClass layoutElementClass = new LayoutElementClass();
				layoutElementClass.name = puzzleElements[j].gameObject.name;
				layoutElementClass.puzzleElements = new PuzzleElement[1];
				layoutElementClass.puzzleElements[0] = puzzleElements[j];
				puzzleElementClasses = puzzleElementClasses.Concat(new LayoutElementClass[1] { layoutElementClass }).ToArray();
			}
		}
		update = false;
	}
}
[Serializable]
public class LayoutProjection
{
	public string name = "";

	public Texture2D projectionX;

	public Texture2D projectionY;

	public Texture2D projectionZ;
}
[Serializable]
[ExecuteInEditMode]
public class PuzzlePiecesData : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public int currentLayoutIndex = -1;

	public GameObject projectionPlaneX;

	public GameObject projectionPlaneY;

	public GameObject projectionPlaneZ;

	public GameObject gridPlaneX;

	public GameObject gridPlaneY;

	public GameObject gridPlaneZ;

	public PuzzleElement[] puzzleElements = new PuzzleElement[0];

	/// <summary>
	/// SetLogic calls every entry without a null check, so each one must be assigned.
	/// </summary>
	public PuzzleLayoutData[] layoutParents = new PuzzleLayoutData[0];

	public LayoutProjection[] layoutProjections = new LayoutProjection[0];

	public Material[] gridMaterialsBySize = new Material[0];

	public float[] gameCameraFOVBySize = new float[0];

	private int lastLayoutIndex = -1;

	private ShadowPuzzleLogic logic;

	public virtual void SetLogic(ShadowPuzzleLogic l)
	{
		logic = l;
		for (int i = 0; i < layoutParents.Length; i++)
		{
			layoutParents[i].SetLogic(logic);
		}
		// Gathers every renderer under this object and makes sure each has a PuzzleElement wired
		// to logic.
		Component[] componentsInChildren = base.gameObject.GetComponentsInChildren<Renderer>();
		puzzleElements = new PuzzleElement[componentsInChildren.Length];
		int elementIndex = 0;
		foreach (Renderer renderer in componentsInChildren)
		{
			PuzzleElement puzzleElement = renderer.gameObject.GetComponent<PuzzleElement>();
			if (!puzzleElement)
			{
				puzzleElement = renderer.gameObject.AddComponent<PuzzleElement>();
			}
			puzzleElement.SetLogic(logic);
			// Cleared here; a PuzzleLayoutData whose Update collects this element later sets it
			// back to that layout.
			puzzleElement.puzzleLayoutData = null;
			// Adds a rotation suffix once. A piece named "piece" with rotated 2 becomes
			// "piece_r2", and any name already containing "_r" is left alone.
			if (puzzleElement.rotated > 0 && puzzleElement.gameObject.name.IndexOf("_r") == -1)
			{
				puzzleElement.gameObject.name = puzzleElement.gameObject.name + "_r" + puzzleElement.rotated;
			}
			puzzleElements[elementIndex] = puzzleElement;
			// The element components run only outside play mode.
			if (Application.isPlaying)
			{
				puzzleElement.enabled = false;
			}
			else
			{
				puzzleElement.enabled = true;
			}
			elementIndex++;
		}
	}

	/// <summary>
	/// Acts only when the chosen layout index changes.
	/// </summary>
	public virtual void Update()
	{
		int elementIndex = 0;
		int layoutIndex = 0;
		// Clamps the index to the layout range. With no layouts it ends at -1, which equals the
		// starting lastLayoutIndex, so Update returns at once.
		if (currentLayoutIndex < 0)
		{
			currentLayoutIndex = 0;
		}
		if (currentLayoutIndex >= layoutParents.Length)
		{
			currentLayoutIndex = layoutParents.Length - 1;
		}
		if (currentLayoutIndex == lastLayoutIndex)
		{
			return;
		}
		// The FOV table is indexed by layout size and is used only when it has an entry for that
		// size.
		if (gameCameraFOVBySize.Length > layoutParents[currentLayoutIndex].size)
		{
			logic.desiredGameCameraFOV = gameCameraFOVBySize[layoutParents[currentLayoutIndex].size];
		}
		layoutIndex = 0;
		while (layoutIndex < layoutParents.Length)
		{
			if (layoutIndex != currentLayoutIndex)
			{
				elementIndex = 0;
				while (elementIndex < layoutParents[layoutIndex].puzzleElements.Length)
				{
					// The grid element sits in every layout's list, so it is never hidden.
					if ((bool)layoutParents[layoutIndex].puzzleElements[elementIndex].GetComponent<Renderer>() && layoutParents[layoutIndex].puzzleElements[elementIndex] != logic.field.gridPuzzleElement)
					{
						layoutParents[layoutIndex].puzzleElements[elementIndex].GetComponent<Renderer>().enabled = false;
					}
					elementIndex++;
				}
			}
			else
			{
				elementIndex = 0;
				while (elementIndex < layoutParents[layoutIndex].puzzleElements.Length)
				{
					if ((bool)layoutParents[layoutIndex].puzzleElements[elementIndex].GetComponent<Renderer>())
					{
						layoutParents[layoutIndex].puzzleElements[elementIndex].GetComponent<Renderer>().enabled = true;
					}
					elementIndex++;
				}
			}
			layoutIndex++;
		}
		layoutParents[currentLayoutIndex].index = currentLayoutIndex;
		layoutParents[currentLayoutIndex].gameObject.name = "layout" + currentLayoutIndex;
		// The field picks up this size on its own next Update, which rescales the field and the
		// cameras.
		logic.field.size = layoutParents[currentLayoutIndex].size;
		logic.field.gridPuzzleElement.puzzleLayoutData = layoutParents[currentLayoutIndex];
		lastLayoutIndex = currentLayoutIndex;
		// Textures and materials change only when a projection slot exists for this index; a null
		// slot gets a new empty entry.
		if (layoutProjections.Length <= currentLayoutIndex)
		{
			return;
		}
		// The layout was renamed just above, so a layout of size 6 at index 2 gives
		// "6_layout2_render_cam_x.png".
		string xFileName = layoutParents[currentLayoutIndex].size + "_" + layoutParents[currentLayoutIndex].name + "_render_cam_x.png";
		string yFileName = layoutParents[currentLayoutIndex].size + "_" + layoutParents[currentLayoutIndex].name + "_render_cam_y.png";
		string zFileName = layoutParents[currentLayoutIndex].size + "_" + layoutParents[currentLayoutIndex].name + "_render_cam_z.png";
		if (layoutProjections[currentLayoutIndex] == null)
		{
			layoutProjections[currentLayoutIndex] = new LayoutProjection();
		}
		// Each axis is updated only when its projection plane, its grid plane and a grid material
		// for this size all exist.
		if ((bool)projectionPlaneX && (bool)gridPlaneX && gridMaterialsBySize.Length > layoutParents[currentLayoutIndex].size)
		{
			if (Application.isPlaying)
			{
				projectionPlaneX.GetComponent<Renderer>().material.mainTexture = layoutProjections[currentLayoutIndex].projectionX;
				gridPlaneX.GetComponent<Renderer>().material = gridMaterialsBySize[layoutParents[currentLayoutIndex].size];
			}
			else
			{
				projectionPlaneX.GetComponent<Renderer>().sharedMaterial.mainTexture = layoutProjections[currentLayoutIndex].projectionX;
				gridPlaneX.GetComponent<Renderer>().sharedMaterial = gridMaterialsBySize[layoutParents[currentLayoutIndex].size];
			}
		}
		if ((bool)projectionPlaneY && (bool)gridPlaneY && gridMaterialsBySize.Length > layoutParents[currentLayoutIndex].size)
		{
			if (Application.isPlaying)
			{
				projectionPlaneY.GetComponent<Renderer>().material.mainTexture = layoutProjections[currentLayoutIndex].projectionY;
				gridPlaneY.GetComponent<Renderer>().material = gridMaterialsBySize[layoutParents[currentLayoutIndex].size];
			}
			else
			{
				projectionPlaneY.GetComponent<Renderer>().sharedMaterial.mainTexture = layoutProjections[currentLayoutIndex].projectionY;
				gridPlaneY.GetComponent<Renderer>().sharedMaterial = gridMaterialsBySize[layoutParents[currentLayoutIndex].size];
			}
		}
		if ((bool)projectionPlaneZ && (bool)gridPlaneZ && gridMaterialsBySize.Length > layoutParents[currentLayoutIndex].size)
		{
			if (Application.isPlaying)
			{
				projectionPlaneZ.GetComponent<Renderer>().material.mainTexture = layoutProjections[currentLayoutIndex].projectionZ;
				gridPlaneZ.GetComponent<Renderer>().material = gridMaterialsBySize[layoutParents[currentLayoutIndex].size];
			}
			else
			{
				projectionPlaneZ.GetComponent<Renderer>().sharedMaterial.mainTexture = layoutProjections[currentLayoutIndex].projectionZ;
				gridPlaneZ.GetComponent<Renderer>().sharedMaterial = gridMaterialsBySize[layoutParents[currentLayoutIndex].size];
			}
		}
		// Only the three file names are stored, joined by spaces; no texture is loaded from them.
		layoutProjections[currentLayoutIndex].name = xFileName + " " + yFileName + " " + zFileName;
	}
}
[Serializable]
public class ShadowPuzzleGameSettings
{
	public int difficulty;

	public int environmentIndex;

	[HideInInspector]
	public int lastEnvironmentIndex;

	public GameObject[] environments;
}
[Serializable]
public class PuzzleLogicControl
{
	public bool play;

	public bool stop;

	public bool reset;

	public bool showSolution;

	public bool doNext;

	public bool isPlaying;
}
[Serializable]
public class ShadowPuzzleEditor
{
	/// <summary>
	/// PuzzleFieldData spaces its edit-mode grid points four times this distance apart.
	/// </summary>
	public float puzzleElementStickDistance;

	public float puzzleElementStickTimeInterval;

	public float puzzleElementSurfaceOffsetUnit;

	public Color upperSurfaceColor;

	public Color lowerSurfaceColor;

	public bool editableRotationValues;

	public bool gizmoGL;

	public bool drawSurfaceGizmos;
}
[Serializable]
public class ShadowPuzzleGameMaterial
{
	public Material material;

	public string name;

	public GameObject[] types;
}
[Serializable]
public class LerpColorData
{
	/// <summary>
	/// Keeps values saved under the old field name "object".
	/// </summary>
	[FormerlySerializedAs("object")]
	public GameObject gameObject;

	public Color targetColor;

	public bool select;

	public float startTime;

	public Color originalColor;

	/// <summary>
	/// startTime is taken at creation, so the fade is timed from when this entry was made.
	/// </summary>
	public LerpColorData(GameObject _object, Color _targetColor, bool _select)
	{
		gameObject = _object;
		targetColor = _targetColor;
		select = _select;
		startTime = Time.time;
		// When there is no renderer or material, originalColor keeps its default value.
		if ((bool)_object && (bool)_object.GetComponent<Renderer>() && (bool)_object.GetComponent<Renderer>().material)
		{
			originalColor = _object.GetComponent<Renderer>().material.color;
		}
	}
}
[Serializable]
public class SelectionSettingsData
{
	public Color selectedColor;

	public Color stableColor;

	public Color originalColor;

	public bool changeColorLightness;

	public bool changeColor = true;

	public AnimationCurve[] curves = new AnimationCurve[3];

	public float lightnessOffsetVolume = 0.5f;

	public AnimationCurve selectCurve;

	public AnimationCurve deselectCurve;

	public AudioSource selectSound;

	public AudioSource stableSound;

	[HideInInspector]
	public LerpColorData[] lerpColors = new LerpColorData[0];

	/// <summary>
	/// Called repeatedly to advance every pending color fade. An entry is dropped once its object
	/// or material is gone, or once its fade has finished.
	/// </summary>
	public virtual void LerpColor()
	{
		float fadeLength = 0f;
		int nonNullCount = 0;
		// nonNullCount counts entries that were not null at the start of the pass; the array is only
		// cleared when there were none.
		for (int i = 0; i < lerpColors.Length; i++)
		{
			if (lerpColors[i] == null)
			{
				continue;
			}
			nonNullCount++;
			if (lerpColors[i] != null && (bool)lerpColors[i].gameObject && (bool)lerpColors[i].gameObject.GetComponent<Renderer>() && (bool)lerpColors[i].gameObject.GetComponent<Renderer>().material)
			{
				// Clears older entries for the same object, so only the newest request animates
				// it.
				for (int j = i; j >= 0; j--)
				{
					if (j < i && lerpColors[j] != null && lerpColors[i].gameObject == lerpColors[j].gameObject)
					{
						lerpColors[j] = null;
					}
				}
				// The fade lasts until the time of the last key of the select or deselect curve.
				// An empty curve has no keys to read here.
				fadeLength = ((!lerpColors[i].select) ? deselectCurve.keys[deselectCurve.length - 1].time : selectCurve.keys[selectCurve.length - 1].time);
				// Within the window, the color moves from original to target by the curve value at
				// the elapsed seconds. With a select curve ending at 0.3 and a start at 10.0,
				// Time.time 10.1 evaluates the curve at 0.1. An entry made in the current frame
				// matches neither branch and waits until the next call.
				if (lerpColors[i].startTime + fadeLength > Time.time && lerpColors[i].startTime < Time.time)
				{
					float t = Time.time - lerpColors[i].startTime;
					lerpColors[i].gameObject.GetComponent<Renderer>().material.color = Color.Lerp(lerpColors[i].originalColor, lerpColors[i].targetColor, lerpColors[i].select ? selectCurve.Evaluate(t) : deselectCurve.Evaluate(t));
				}
				else if (lerpColors[i].startTime + fadeLength < Time.time)
				{
					lerpColors[i].gameObject.GetComponent<Renderer>().material.color = lerpColors[i].targetColor;
					lerpColors[i] = null;
				}
			}
			else
			{
				lerpColors[i] = null;
			}
		}
		if (nonNullCount == 0)
		{
			lerpColors = new LerpColorData[0];
		}
	}
}
/// <summary>
/// Holds pointer, drag and raycast selection state; it has no behavior of its own.
/// </summary>
[Serializable]
public class ShadowPuzzleClickHandler
{
	public bool buttonDown;

	public bool dragSelected;

	public bool pointerOnSelected;

	public GameObject selectedElement;

	[HideInInspector]
	public GameObject lastSelectedElement;

	public RaycastHit[] hits;

	public RaycastHit objectHit;

	public RaycastHit hitplaneHit;

	public int selectedElementClassIndex;

	public CommonClickHandler commonClickHandler;
}
