/*
 * Groups a category's scenes into an ordered ring of segments: solo segments for neighbour
 * categories, segments shared by two chained neighbours, and "other" segments for scenes no
 * neighbour holds. Inspector flags checked in edit-mode Update run UpdateCategoryNeighbourData,
 * which builds categoryNeighbourSegments and segmentedSceneCount, and UpdateWall, which deals
 * those segments' scenes across the wall's rows; the wall step reads what the data step produced.
 * UpdateData refills scenes from the synthetic category data through the manager, and OnDrawGizmos
 * draws the segment ring around the category in the editor.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// One arc of the category ring: a solo segment when only the data is set, a shared segment when
/// the parent is set too, or an "other" segment of leftover scenes when both stay null, as the
/// parameterless constructor leaves them.
/// </summary>
[System.Serializable]
public class Menu3DCategoryNeighbourSegment
{
	public Menu3DCategoryNeighbourData segmentedCategoryNeighbourData;
	public Menu3DCategoryNeighbourData segmentedCategoryNeighbourDataParent;

	public string name = "";
	public Menu3DScene[] scenes = new Menu3DScene[]{};

	//Constructors
	public Menu3DCategoryNeighbourSegment ()
	{

	}

	/// <summary>
	/// Marks the given data as segmented and starts from that data's scenes array;
	/// UpdateCategoryNeighbourData later assigns trimmed arrays. A null parent makes a solo
	/// segment.
	/// </summary>
	public Menu3DCategoryNeighbourSegment (Menu3DCategoryNeighbourData _segmentedCategoryNeighbourData, Menu3DCategoryNeighbourData _segmentedCategoryNeighbourDataParent)
	{
		segmentedCategoryNeighbourData = _segmentedCategoryNeighbourData;
		segmentedCategoryNeighbourData.SetSegmented (true);
		segmentedCategoryNeighbourDataParent = _segmentedCategoryNeighbourDataParent;
		scenes = _segmentedCategoryNeighbourData.scenes;
		SetName ();
	}

	//Update data
	public virtual void SetName ()
	{
		// Builds the label, e.g. "B - [A] (3)" for a shared segment, "A - " plus " (5)" for a solo
		// one, and "[other] (2)" for leftovers; the count is the current scenes length, so it must
		// be called again after scenes change.
		if (segmentedCategoryNeighbourData != null) {
			name = segmentedCategoryNeighbourData.name + " - " + (segmentedCategoryNeighbourDataParent != null ? ("[" + segmentedCategoryNeighbourDataParent.name + "]") : "");
		} else {
			name = "[other]";
		}
		name += " (" + scenes.Length + ")";
	}
}


/// <summary>
/// Per-neighbour entry of a category: the neighbour category plus, in categoryNeighbourData, that
/// neighbour's own neighbours, which are the candidates for shared segments.
/// </summary>
[System.Serializable]
public class Menu3DCategoryNeighbourData
{
	public Menu3DCategory category;
	public int connectionCount;
	public int order;

	//Is segmented
	private bool segmented;

	/// <summary>
	/// Set by the segment constructor and cleared at the start of each UpdateCategoryNeighbourData;
	/// Menu3DCategory.IsSegmented reads it only from top-level entries.
	/// </summary>
	public virtual bool IsSegmented ()
	{
		return segmented;
	}

	public virtual void SetSegmented (bool _segmented)
	{
		segmented = _segmented;
	}

	//Data
	[HideInInspector]
	public string name = "";
	public Menu3DScene[] scenes = new Menu3DScene[]{};
	public Menu3DCategoryNeighbourData[] categoryNeighbourData = new Menu3DCategoryNeighbourData[]{};

	//Constructors
	public Menu3DCategoryNeighbourData (Menu3DCategory _category, int _connectionCount)
	{
		// The name is copied from the category once here and does not follow later renames.
		name = _category.name;
		category = _category;
		connectionCount = _connectionCount;
		// Without an explicit order the value is -1.
		order = -1;
	}

	public Menu3DCategoryNeighbourData (Menu3DCategory _category, int _connectionCount, int _order)
	{
		name = _category.name;
		category = _category;
		connectionCount = _connectionCount;
		order = _order;
	}
}

/// <summary>
/// Runs in edit mode so Update can service the inspector flags below without entering play mode.
/// </summary>
[System.Serializable]
[ExecuteInEditMode]
public class Menu3DCategory : Menu3DElement
{
	//Data
	public Menu3DScene[] scenes = new Menu3DScene[]{};
	public Menu3DCategoryType type;
	public Color color;
	/// <summary>
	/// Neighbours in priority order: UpdateCategoryNeighbourData takes the first unsegmented entry
	/// from the start whenever no chain is running.
	/// </summary>
	public Menu3DCategoryNeighbourData[] categoryNeighbourData = new Menu3DCategoryNeighbourData[]{};
	/// <summary>
	/// Output of UpdateCategoryNeighbourData and input of UpdateWall and OnDrawGizmos.
	/// </summary>
	public Menu3DCategoryNeighbourSegment[] categoryNeighbourSegments = new Menu3DCategoryNeighbourSegment[]{};
	/// <summary>
	/// Inspector checkbox; Update runs the matching method once in edit mode and then clears it.
	/// </summary>
	public bool updateCategoryNeighbourData;

	//Wall
	public Menu3DWall wall;
	/// <summary>
	/// Rows are created only when the wall has none, so changing this later does not add or remove
	/// rows.
	/// </summary>
	public int rowCount = 4;
	public bool updateWall;
	/// <summary>
	/// Sum of scene counts over all segments, set at the end of UpdateCategoryNeighbourData;
	/// UpdateWall and OnDrawGizmos loop by it.
	/// </summary>
	public int segmentedSceneCount;

	public RenderPlayerMenuSyntheticCategoryData syntheticCategoryData;

	/// <summary>
	/// Scratch results of UpdateCategoryNeighbourData: scenes found in no segment, and the segment
	/// indexes after which an other segment may go.
	/// </summary>
	private Menu3DScene[] leftoverScenes;
	private int[] insertOtherSceneIndexes;

	//Awake
	public override void Awake ()
	{
		base.Awake ();
	}

	//Start
	public override void Start ()
	{
		base.Start ();
	}

	//Update
	public override void Update ()
	{
		base.Update ();
		// The data update runs before the wall update so a wall rebuilt in the same frame sees
		// fresh segments.
		if (!Application.isPlaying) {
			if (updateCategoryNeighbourData == true) {
				UpdateCategoryNeighbourData ();
				updateCategoryNeighbourData = false;
			}
			if (updateWall == true) {
				UpdateWall ();
				updateWall = false;
			}
		}
	}

	//Update data
	public override void UpdateData ()
	{
		int i = 0;

		// Rebuilds scenes from scratch in project order; null projects and projects for which
		// FindScene gives no scene are skipped, so scenes may be shorter than projects.
		if (syntheticCategoryData) {
			id = syntheticCategoryData.id;
			Menu3DScene scene = null;
			scenes = new Menu3DScene[]{ };
			for (i = 0; i < syntheticCategoryData.projects.Length; i++) {
				if (syntheticCategoryData.projects [i]) {
					scene = manager.FindScene (syntheticCategoryData.projects [i]);
					if (scene) {
						scenes = scenes.Concat (new Menu3DScene[]{ scene }).ToArray ();
					}
				}
			}
		} else {
			Debug.Log ("!syntheticCategoryData - " + gameObject.name);
		}
	}

	public virtual void AddScene (Menu3DScene scene)
	{
		// Nothing is added when no manager is set or the scene is already present, so this never
		// adds a duplicate.
		if (manager && manager.IsSceneInArray (scene, scenes) == false) {
			scenes = scenes.Concat (new Menu3DScene[]{ scene }).ToArray ();
		}
	}

	//Get category's image
	public virtual string GetImagePath ()
	{
		// Builds a project asset path from the type name, e.g. type X gives the folder plus "GUI
		// Control Button Image X Disabled.png".
		string path = "Assets/Resources/GUI Images/Control Button Images/Flat300/";
		string file = "GUI Control Button Image " + type.ToString () + " Disabled";
		string extension = ".png";
		return path + file + extension;
	}

	/// <summary>
	/// Returns the flag of the first top-level neighbour entry for the category; nested entries are
	/// not searched, and an unknown category counts as not segmented.
	/// </summary>
	public virtual bool IsSegmented (Menu3DCategory category)
	{
		int i = 0;
		for (i = 0; i < categoryNeighbourData.Length; i++) {
			if (categoryNeighbourData [i].category == category) {
				return categoryNeighbourData [i].IsSegmented ();
			}
		}
		return false;
	}

	public virtual void UpdateWall ()
	{
		int i = 0;
		int j = 0;

		// Creates the wall on first use, named after the lowercased type and parented under the
		// manager's walls parent, so manager must be set.
		if (!wall) {
			GameObject newWallGameObject = new GameObject (type.ToString ().ToLower ());
			newWallGameObject.transform.parent = manager.data.settings.wallsParent.transform;
			newWallGameObject.transform.localPosition = Vector3.zero;
			wall = newWallGameObject.AddComponent <Menu3DWall> ();
		}

		if (wall.rows.Length == 0) {
			for (i = 0; i < rowCount; i++) {
				GameObject newRowGameObject = new GameObject ("row" + i);
				newRowGameObject.transform.parent = wall.transform;
				newRowGameObject.transform.localPosition = Vector3.zero;
				Menu3DRow newRow = newRowGameObject.AddComponent <Menu3DRow> ();
				newRow.manager = manager;
				newRow.wall = wall;
				wall.rows = wall.rows.Concat (new Menu3DRow[]{ newRow }).ToArray ();
			}
		}

		// Clears every row before refilling so repeated calls don't stack elements.
		for (i = 0; i < wall.rows.Length; i++) {
			wall.rows [i].elements = new Menu3DElement[]{ };
		}

		int segmentIndex = 0;
		int sceneIndex = 0;
		// Deals scenes in segment order across the rows in turn. Example: segments of 3 and 2
		// scenes over 4 rows put the first segment in rows 0-2, then the second in row 3 and row
		// 0; once segmentIndex passes the last segment the remaining iterations add nothing.
		for (i = 0; i < segmentedSceneCount; i++) {
			for (j = 0; j < wall.rows.Length; j++) {
				if (segmentIndex < categoryNeighbourSegments.Length) {
					// An empty segment adds nothing but still uses one row's turn, since
					// sceneIndex steps past its length and the segment advances.
					if (sceneIndex < categoryNeighbourSegments [segmentIndex].scenes.Length) {
						wall.rows [j].elements = wall.rows [j].elements.Concat (new Menu3DElement[] { 
							categoryNeighbourSegments [segmentIndex].scenes [sceneIndex] }).ToArray ();
					}
					sceneIndex++;
					if (sceneIndex >= categoryNeighbourSegments [segmentIndex].scenes.Length) {
						sceneIndex = 0;
						segmentIndex++;
					}
				}
			}
		}
	}

	//Sort data
	public virtual void UpdateCategoryNeighbourData ()
	{
		// Falls back to a scene search when no manager is set, since later steps call manager
		// methods.
		if (manager == null) {
			manager = FindObjectOfType<Menu3DManager> ();
		}

		int i = 0;
		int j = 0;

		// Clears all flags first so a rerun starts with every neighbour unsegmented.
		for (i = 0; i < categoryNeighbourData.Length; i++) {
			categoryNeighbourData [i].SetSegmented (false);
			for (j = 0; j < categoryNeighbourData[i].categoryNeighbourData.Length; j++) {
				categoryNeighbourData [i].categoryNeighbourData [j].SetSegmented (false);
			}
		}

		// Each round adds the solo segment for the first unsegmented neighbour, or for
		// nextCategory when set, then a shared segment with its first nested neighbour whose
		// top-level entry is unsegmented; that neighbour becomes nextCategory. Example: A nests B,
		// B nests C gives A, A-B, B, B-C, C over three rounds, and a fourth finds nothing and
		// ends.
		categoryNeighbourSegments = new Menu3DCategoryNeighbourSegment[]{ };
		int rev = 100;
		bool isDone = false;
		Menu3DCategory nextCategory = null;
		// If nextCategory is already segmented a round makes nothing and clears it, so the next
		// round restarts from the list; the loop stops after 100 rounds regardless.
		for (int rev_ = 0; rev_ < rev && !isDone; rev_++) {
			bool didSegement = false;
			isDone = true;
			for (i = 0; i < categoryNeighbourData.Length; i++) {
				if (!IsSegmented (categoryNeighbourData [i].category)) {
					isDone = false;
					if (!nextCategory || categoryNeighbourData [i].category == nextCategory) {
						didSegement = true;
						categoryNeighbourSegments = categoryNeighbourSegments.Concat (new Menu3DCategoryNeighbourSegment[]{ new Menu3DCategoryNeighbourSegment (categoryNeighbourData [i], null) }).ToArray ();
						for (j = 0; j < categoryNeighbourData[i].categoryNeighbourData.Length; j++) {
							// The shared segment's constructor marks only the nested entry, so
							// this neighbour's top-level entry stays eligible for its own solo
							// segment next round.
							if (!IsSegmented (categoryNeighbourData[i].categoryNeighbourData [j].category)) {
								categoryNeighbourSegments = categoryNeighbourSegments.Concat(new Menu3DCategoryNeighbourSegment[]{ new Menu3DCategoryNeighbourSegment (categoryNeighbourData[i].categoryNeighbourData[j], categoryNeighbourData[i]) }).ToArray ();
								nextCategory = categoryNeighbourData [i].categoryNeighbourData [j].category;
								break;
							}
						}
						break;
					}
				}
			}
			if (didSegement == false) {
				nextCategory = null;
			}
		}

		// Removes scenes held by a shared segment from both categories' own segments, so a shared
		// scene shows up once. The parent's own segment must exist; a second category without one is skipped.
		for (i = 0; i < categoryNeighbourSegments.Length; i++) {
			if (categoryNeighbourSegments [i].segmentedCategoryNeighbourDataParent != null) {
				Menu3DCategoryNeighbourSegment parentSegment = GetCategoryNeighbourSegmentParent (categoryNeighbourSegments [i].segmentedCategoryNeighbourDataParent.category);
				Menu3DScene[] newSceneArray = new Menu3DScene[]{ };
				for (j = 0; j < parentSegment.scenes.Length; j++) {
					if (!manager.IsSceneInArray (parentSegment.scenes [j], categoryNeighbourSegments [i].scenes)) {
						newSceneArray = newSceneArray.Concat (new Menu3DScene[]{ parentSegment.scenes [j] }).ToArray ();
					}
				}
				parentSegment.scenes = newSceneArray;
				Menu3DCategoryNeighbourSegment secondSegment = GetCategoryNeighbourSegmentParent (categoryNeighbourSegments [i].segmentedCategoryNeighbourData.category);
				newSceneArray = new Menu3DScene[]{ };
				for (j = 0; secondSegment != null && j < secondSegment.scenes.Length; j++) {
					if (!manager.IsSceneInArray (secondSegment.scenes [j], categoryNeighbourSegments [i].scenes)) {
						newSceneArray = newSceneArray.Concat (new Menu3DScene[]{ secondSegment.scenes [j] }).ToArray ();
					}
				}
				if (secondSegment != null) {
					secondSegment.scenes = newSceneArray;
				}
			}
		}

		// Collects this category's scenes that appear in no segment, compared by reference, in
		// scenes order.
		leftoverScenes = new Menu3DScene[]{};
		for (i = 0; i < scenes.Length; i++) {
			bool isFound = false;
			for (j = 0; j < categoryNeighbourSegments.Length; j++) {
				for (int k = 0; k < categoryNeighbourSegments[j].scenes.Length; k++) {
					if (categoryNeighbourSegments [j].scenes [k] == scenes [i]) {
						isFound = true;
						break;
					}
				}
				if (isFound == true) {
					break;
				}
			}
			if (isFound == false) {
				leftoverScenes = leftoverScenes.Concat (new Menu3DScene[]{ scenes [i] }).ToArray ();
			}
		}

		// A slot is a solo segment whose next segment, wrapping to the first, is also solo. In A,
		// A-B, B, B-C, C only index 4 qualifies (C then A); a lone segment wraps onto itself and
		// qualifies.
		insertOtherSceneIndexes = new int[]{};
		for (i = 0; i < categoryNeighbourSegments.Length; i++) {
			int newI = i + 1;
			if (newI >= categoryNeighbourSegments.Length) {
				newI = 0;
			}
			if (categoryNeighbourSegments [i].segmentedCategoryNeighbourDataParent == null && categoryNeighbourSegments [newI].segmentedCategoryNeighbourDataParent == null) {
				insertOtherSceneIndexes = insertOtherSceneIndexes.Concat (new int[]{ i }).ToArray ();
			}
		}

		// Spreads leftovers evenly and rounds up, with at least 1 per slot. For example, 7
		// leftovers over 3 slots gives 3, 3, 1. With no slots this divides by zero, and Ceil of
		// infinity makes an unusable count; the leftovers then go into one segment at the end.
		int insertAmount = Mathf.FloorToInt(Mathf.Max (Mathf.Ceil ((leftoverScenes.Length + 0f) / insertOtherSceneIndexes.Length), 1));
		// Copies every segment in order and, after each slot, adds a new other segment with up to
		// insertAmount leftovers; once leftovers run out the empty ones are dropped.
		Menu3DCategoryNeighbourSegment[] newSegmentArray = new Menu3DCategoryNeighbourSegment[]{};
		int leftoverIndex = 0;
		for (i = 0; i < categoryNeighbourSegments.Length; i++) {
			
			if (manager.IsIntInArray (i, insertOtherSceneIndexes) == false) {
				newSegmentArray = newSegmentArray.Concat (new Menu3DCategoryNeighbourSegment[]{ categoryNeighbourSegments [i] }).ToArray ();
				continue;
			}

			Menu3DCategoryNeighbourSegment newSegment = new Menu3DCategoryNeighbourSegment ();
			for (j = 0; j < insertAmount; j++) {
				if (leftoverIndex < leftoverScenes.Length) {
					newSegment.scenes = newSegment.scenes.Concat (new Menu3DScene[]{ leftoverScenes [leftoverIndex] }).ToArray ();
					leftoverIndex++;
				}
			}
			newSegmentArray = newSegmentArray.Concat (new Menu3DCategoryNeighbourSegment[]{ categoryNeighbourSegments [i] }).ToArray ();
			if (newSegment.scenes.Length != 0) {
				newSegmentArray = newSegmentArray.Concat (new Menu3DCategoryNeighbourSegment[]{ newSegment }).ToArray ();
			}
		}
		if (insertOtherSceneIndexes.Length == 0 && leftoverScenes.Length != 0) {
			Menu3DCategoryNeighbourSegment otherSegment = new Menu3DCategoryNeighbourSegment ();
			otherSegment.scenes = leftoverScenes;
			newSegmentArray = newSegmentArray.Concat (new Menu3DCategoryNeighbourSegment[]{ otherSegment }).ToArray ();
		}
		categoryNeighbourSegments = newSegmentArray;

		// Runs after the leftovers are inserted so all segments are checked together against
		// scenes.
		RemoveSegmentRedundancy ();

		// Recomputed after trimming, and names rebuilt here because SetName embeds the scene
		// count.
		segmentedSceneCount = 0;
		for (i = 0; i < categoryNeighbourSegments.Length; i++) {
			segmentedSceneCount += categoryNeighbourSegments [i].scenes.Length;
			categoryNeighbourSegments [i].SetName ();
		}
	}

	/// <summary>
	/// Keeps in each segment only scenes that belong to this category and were not kept by an
	/// earlier segment. It works on a copy of scenes and nulls each matched entry so it can't match
	/// twice; e.g. scene S in both A and A-B stays only in whichever comes first.
	/// </summary>
	public virtual void RemoveSegmentRedundancy ()
	{
		int i = 0;
		int j = 0;
		int k = 0;
		Menu3DScene[] categoryNeighbourSceneArray = new Menu3DScene[]{ };
		for (i = 0; i < scenes.Length; i++) {
			categoryNeighbourSceneArray = categoryNeighbourSceneArray.Concat (new Menu3DScene[]{ scenes [i] }).ToArray ();
		}
		for (i = 0; i < categoryNeighbourSegments.Length; i++) {
			Menu3DScene[] newSceneArray = new Menu3DScene[]{ };
			for (j = 0; j < categoryNeighbourSegments [i].scenes.Length; j++) {
				bool isFound = false;
				for (k = 0; k < categoryNeighbourSceneArray.Length; k++) {
					if (categoryNeighbourSceneArray [k] == categoryNeighbourSegments [i].scenes [j]) {
						categoryNeighbourSceneArray [k] = null;
						isFound = true;
						break;
					}
				}
				if (isFound == true) {
					newSceneArray = newSceneArray.Concat (new Menu3DScene[] { categoryNeighbourSegments [i].scenes [j] }).ToArray ();
				}
			}
			categoryNeighbourSegments [i].scenes = newSceneArray;
		}
	}

	/// <summary>
	/// Returns the solo segment for the category, or null if none; shared segments are never
	/// returned.
	/// </summary>
	public virtual Menu3DCategoryNeighbourSegment GetCategoryNeighbourSegmentParent (Menu3DCategory category)
	{
		int i = 0;
		for (i = 0; i < categoryNeighbourSegments.Length; i++) {
			if (categoryNeighbourSegments [i].segmentedCategoryNeighbourDataParent == null && categoryNeighbourSegments[i].segmentedCategoryNeighbourData.category == category) {
				return categoryNeighbourSegments [i];
			}
		}
		return null;
	}

	//Draw scene indicators
	public virtual void OnDrawGizmos ()
	{
		int i = 0;
		if (!manager) {
			manager = FindObjectOfType<Menu3DManager> ();
		}
		Gizmos.color = color;
		// Draws one sector per segmented scene starting at the local Y rotation: with 8 scenes
		// each spans 45 degrees. The radius is the scale magnitude times scenes.Length, and each
		// sector is a quad from 0.9 to 1.1 of it.
		if (segmentedSceneCount > 0) {
			float angle = 360f / (segmentedSceneCount);
			float startAngleY = transform.localEulerAngles.y;
			float angleY = 0;
			int segmentIndex = 0;
			bool isDone = false;
			int sceneIndex = 0;
			for (i = 0; i < segmentedSceneCount; i++) {
				Menu3DCategory neighbourCategory = null;
				// Other segments leave both neighbour and parent null and draw white.
				if (segmentIndex < categoryNeighbourSegments.Length && categoryNeighbourSegments[segmentIndex] != null && categoryNeighbourSegments[segmentIndex].segmentedCategoryNeighbourData != null && categoryNeighbourSegments[segmentIndex].segmentedCategoryNeighbourData.category) {
					neighbourCategory = categoryNeighbourSegments [segmentIndex].segmentedCategoryNeighbourData.category;
				}
				Menu3DCategory neighbourCategoryParent = null;
				if (segmentIndex < categoryNeighbourSegments.Length && categoryNeighbourSegments[segmentIndex] != null && categoryNeighbourSegments[segmentIndex].segmentedCategoryNeighbourDataParent != null && categoryNeighbourSegments[segmentIndex].segmentedCategoryNeighbourDataParent.category) {
					neighbourCategoryParent = categoryNeighbourSegments[segmentIndex].segmentedCategoryNeighbourDataParent.category;
				}
				angleY = startAngleY;
				startAngleY += angle;
				Vector3 localPoint1 = Quaternion.Euler (0, angleY, 0) * Vector3.forward * transform.localScale.magnitude * scenes.Length;
				Vector3 point1 = transform.position + localPoint1;
				Vector3 localPoint2 = Quaternion.Euler (0, startAngleY, 0) * Vector3.forward * transform.localScale.magnitude * scenes.Length;
				Vector3 point2 = transform.position + localPoint2;
				Vector3 localPointOffset1 = localPoint1 * 0.1f;
				Vector3 localPointOffset2 = localPoint2 * 0.1f;
				// Shared segments add an inner band from 0.85 to 0.9 of the radius in the parent's
				// color; the sector itself uses the neighbour's color.
				if (neighbourCategory) {
					if (neighbourCategoryParent) {
						Gizmos.color = neighbourCategoryParent.color;
						Gizmos.DrawLine (point1 - localPointOffset1, point1 - localPointOffset1 * 1.5f);
						Gizmos.DrawLine (point1 - localPointOffset1, point2 - localPointOffset2);
						Gizmos.DrawLine (point1 - localPointOffset1 * 1.5f, point2 - localPointOffset2 * 1.5f);
						Gizmos.DrawLine (point2 - localPointOffset2, point2 - localPointOffset2 * 1.5f);
					}
					Gizmos.color = neighbourCategory.color;
				} else {
					Gizmos.color = Color.white;
				}
				// Solo segments draw two lines to the neighbour's position once, at the first
				// scene past the middle or at the last scene: with 5 scenes 5/2 is 2, so at index
				// 3; with 1 scene at index 0.
				if (neighbourCategoryParent == null && neighbourCategory && isDone == false) {
					if (sceneIndex > categoryNeighbourSegments[segmentIndex].scenes.Length / 2 || sceneIndex == categoryNeighbourSegments[segmentIndex].scenes.Length - 1) {
						Gizmos.DrawLine (point1 + localPointOffset1, point1 + localPointOffset1 * 2);
						Gizmos.DrawLine (point1 + localPointOffset1 * 2, neighbourCategory.transform.position);
						Gizmos.DrawLine (point2 + localPointOffset2, point2 + localPointOffset2 * 2);
						Gizmos.DrawLine (point2 + localPointOffset2 * 2, neighbourCategory.transform.position);
						isDone = true;
					}
				}
				Gizmos.DrawLine (point1 + localPointOffset1, point1 - localPointOffset1);
				Gizmos.DrawLine (point1 + localPointOffset1, point2 + localPointOffset2);
				Gizmos.DrawLine (point1 - localPointOffset1, point2 - localPointOffset2);
				Gizmos.DrawLine (point2 + localPointOffset2, point2 - localPointOffset2);
				sceneIndex++;
				// isDone resets per segment so each solo segment draws its neighbour lines once.
				if (sceneIndex >= categoryNeighbourSegments[segmentIndex].scenes.Length) {
					sceneIndex = 0;
					segmentIndex++;
					isDone = false;
				}
			}
		}
	}
}
