/*
 * Moves the shapes of the subject construct toward the layout of the target construct as one
 * progress value runs from 0 to 1. UpdateStageProgress splits that value into equal, consecutive
 * slices, one per constructionData entry. UpdateCurveProgress moves each shape along its own
 * cloned path curve and blends its rotation, then writes animatedPosition and animatedRotation.
 * CreateAnimation samples this pose over the clip length into seven curves per shape and hands
 * them to animationAssembler. Inspector booleans act as one-shot triggers that Update runs and
 * clears, in edit mode too.
 */
using System;
using System.Linq;
using UnityEngine;
/// <summary>
/// Die Klasse ist dafür zuständig Shapes auf gewünschte Poisitionen zu bringen,
/// sowohl Ziel-Positionen ( als auch Ursprungs-Positionen) und Zeitpunkt ist frei wählbar.
/// Diese Klasse erstellt die nötigen Daten für die Animationsdatein.
/// </summary>
[Serializable]
[ExecuteInEditMode]
public class SomaConstructionManager : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	/// <summary>
	/// Both flags are one-shot triggers: Update runs the matching method once and then sets the
	/// flag back to false.
	/// </summary>
	public bool setNextAnimation;
	public bool createAnimation;

	/// <summary>
	/// Overall construction progress, split into equal slices per constructionData entry;
	/// CreateAnimation overwrites it while sampling and leaves it at 1.
	/// </summary>
	[Range(0f, 1f)]
	public float progress;
	/// <summary>
	/// Progress value last passed to UpdateStageProgress; the slices are recomputed only when
	/// progress differs from it.
	/// </summary>
	private float lastProgress;

	/// <summary>
	/// One-shot trigger that copies meshes and cube data from subject to every other construct in
	/// allConstructData.
	/// </summary>
	public bool updateAllConstructData;

	/// <summary>
	/// Target supplies the end positions and rotations, and its order is used to pick subject
	/// shapes; subject is the construct whose shapes are moved.
	/// </summary>
	public SomaConstructData target;
	public SomaConstructData subject;

	/// <summary>
	/// Receives the sampled curves and builds the clip from them at the end of CreateAnimation.
	/// </summary>
	public AnimationAssembler animationAssembler;

	/// <summary>
	/// Without a testCube, UpdateCurveProgress only prepares the curve and writes no
	/// animatedPosition or animatedRotation.
	/// </summary>
	public GameObject testCube;
	public MeshFilter testCubeMeshFilter;

	/// <summary>
	/// Template curve, cloned once for each constructionData entry that has no curve yet.
	/// </summary>
	public PathCurve pathCurve;

	// To smoothen the rotation
	public AnimationCurve rotationSmoothCurve;

	// this number will be incremented to determine constructdata index for the next animation
	public int allConstructDataIndex = 0;

	// rotation interpolation between begin and end
	private Quaternion startRotation;
	/// <summary>
	/// End rotation is the target shape's world rotation; start rotation is the matching subject
	/// shape's world rotation.
	/// </summary>
	private Quaternion endRotation;
	/// <summary>
	/// Slice progress reshaped by rotationSmoothCurve when that curve has more than one key;
	/// otherwise the raw slice progress.
	/// </summary>
	private float rotationProgress;

	// keyframe and curves used while creating the animation
	private KeyframeStruct newKey;
	/// <summary>
	/// Reused for each shape in CreateAnimation: three local position components and four
	/// quaternion components.
	/// </summary>
	private AnimationCurveStruct curvePositionX;
	private AnimationCurveStruct curvePositionY;
	private AnimationCurveStruct curvePositionZ;
	private AnimationCurveStruct curveRotationX;
	private AnimationCurveStruct curveRotationY;
	private AnimationCurveStruct curveRotationZ;
	private AnimationCurveStruct curveRotationW;

	// Animation
	public float clipLength  = 60f;
	/// <summary>
	/// Number of intervals, so keyCount + 1 keys are written; with 60 and 100, keys fall every 0.6
	/// s and the last key is forced to progress 1.
	/// </summary>
	public int keyCount = 100;
	// like clonking on a table, only difference is that a cloncking is over in a second
	public float curveHeight = 10f;
	// how fast the curve will fall
	public float curveFallRate = 0.8f;
	/// <summary>
	/// One entry per subject shape, grown by UpdateReferences; entry i pairs slice i with shape i
	/// of both constructs.
	/// </summary>
	public SomaConstructionData[] constructionData = new SomaConstructionData[0];
	/// <summary>
	/// Filled by FindObjectsOfType only while empty, so constructs added later are picked up only
	/// after the array is cleared.
	/// </summary>
	public SomaConstructData[] allConstructData = new SomaConstructData[0];
	/// <summary>
	/// Binding path of the current target shape below the target root, used for all seven curves of
	/// that shape.
	/// </summary>
	private string animatedGameObjectPath = "";
	/// <summary>
	/// Passed to GetRelativePosition and GetRelativeRotation when CreateAnimation samples keys.
	/// </summary>
	private bool useAnimationRoot = true;


	#region Process

	// Update is called once per frame
	public virtual void Update()
	{
		// Runs first so constructionData has an entry for every subject shape before
		// UpdateConstruction indexes it.
		UpdateReferences();
		UpdateConstruction ();
		// Triggers run in a fixed order: copy construct data, build the animation, then pick the
		// next target.
		if (updateAllConstructData)
		{
			UpdateAllConstructData();
			updateAllConstructData = false;
		}
		if (createAnimation)
		{
			CreateAnimation();
			createAnimation = false;
		}

		if (setNextAnimation)
		{
			SetNextAnimation();
			setNextAnimation = false;
		}
	}

	public virtual void OnDrawGizmos ()
	{
	}

	#endregion

	#region Methods

	/// <summary>
	/// Offset of the shape's animated position from its construct's pivot. For example, animated
	/// (5,2,0) and pivot (3,0,0) give (2,2,0); with the root option and target pivot localPosition
	/// (1,0,0), the result is (3,2,0).
	/// </summary>
	public virtual Vector3 GetRelativePosition (SomaConstructData constructData, int index, bool useAnimationRoot)
	{
		if (useAnimationRoot) {
			return constructData.shapes[index].animatedPosition - constructData.pivot.transform.position + target.pivot.transform.localPosition;
		}
		return constructData.shapes[index].animatedPosition - constructData.pivot.transform.position;
	}

	/// <summary>
	/// Subtracts Euler angles component by component. For example, animated (0,90,0) minus pivot
	/// (0,30,0) gives (0,60,0); with the root option, adding the same pivot's localRotation
	/// (0,10,0) gives (0,70,0).
	/// </summary>
	public virtual Quaternion GetRelativeRotation (SomaConstructData constructData, int index, bool useAnimationRoot)
	{
		if (useAnimationRoot) {
			return Quaternion.Euler (constructData.shapes[index].animatedRotation.eulerAngles - constructData.pivot.transform.rotation.eulerAngles + constructData.pivot.transform.localRotation.eulerAngles);
		}
		return Quaternion.Euler (constructData.shapes[index].animatedRotation.eulerAngles - constructData.pivot.transform.rotation.eulerAngles);
	}

	/// <summary>
	/// Does nothing unless an assembler is set and this object has an Animation component.
	/// </summary>
	public virtual void CreateAnimation ()
	{

		int i = 0;
		int j = 0;
		// Time step between keys, for example 60 / 100 = 0.6 s.
		float frameOffset = clipLength / keyCount;
		float time = 0f;
		if (animationAssembler != null) {
			if (GetComponent<Animation>() != null) {
				animationAssembler.anim = GetComponent<Animation>();
				animationAssembler.targetAnim = target.GetComponent<Animation>();
				// Takes the first animation state whose clip name equals the target GameObject's
				// name; if none matches, the assembler's clip is left as it was.
				foreach (AnimationState state in GetComponent<Animation>()) {
					if (state.clip.name == target.name) {
						animationAssembler.clip = state.clip;
						animationAssembler.targetClip = state.clip;
						break;
					}
				}
				animationAssembler.targetClip = null;

				// Cleared before rebuilding, so each run replaces the curves from the previous
				// run.
				animationAssembler.curves = new AnimationCurveStruct[0];
				for (i = 0; i < target.shapes.Length; i++) {
					// The curves bind to target shape i, but their values are sampled from subject
					// shape i.
					animatedGameObjectPath = animationAssembler.GetRelativePath (target.shapes [i].gameObject, target.gameObject.transform);
					curvePositionX = new AnimationCurveStruct ("Transform", "m_LocalPosition.x", animatedGameObjectPath);
					curvePositionY = new AnimationCurveStruct ("Transform", "m_LocalPosition.y", animatedGameObjectPath);
					curvePositionZ = new AnimationCurveStruct ("Transform", "m_LocalPosition.z", animatedGameObjectPath);

					curveRotationX = new AnimationCurveStruct ("Transform", "m_LocalRotation.x", animatedGameObjectPath);
					curveRotationY = new AnimationCurveStruct ("Transform", "m_LocalRotation.y", animatedGameObjectPath);
					curveRotationZ = new AnimationCurveStruct ("Transform", "m_LocalRotation.z", animatedGameObjectPath);
					curveRotationW = new AnimationCurveStruct ("Transform", "m_LocalRotation.w", animatedGameObjectPath);

					time = 0f;
					// At j == keyCount progress is set to exactly 1, so the last key shows the
					// finished pose regardless of rounding in the summed time.
					for (j = 0; j <= keyCount; j++) {
						if (j == keyCount) {
							progress = 1f;
						} else {
							progress = time / clipLength;
						}
						// Recomputes the slices and the animated pose for the new progress before
						// that pose is read into keys.
						UpdateConstruction ();

						// Each key uses linear tangents; Concat builds a new array for every
						// appended key.
						newKey = new KeyframeStruct (time, GetRelativePosition (subject, i, useAnimationRoot).x, KeyframeStructTangentTpye.Linear, KeyframeStructTangentTpye.Linear);
						curvePositionX.keys = curvePositionX.keys.Concat (new KeyframeStruct[] { newKey }).ToArray ();

						newKey = new KeyframeStruct (time, GetRelativePosition (subject, i, useAnimationRoot).y, KeyframeStructTangentTpye.Linear, KeyframeStructTangentTpye.Linear);
						curvePositionY.keys = curvePositionY.keys.Concat (new KeyframeStruct[] { newKey }).ToArray ();

						newKey = new KeyframeStruct (time, GetRelativePosition (subject, i, useAnimationRoot).z, KeyframeStructTangentTpye.Linear, KeyframeStructTangentTpye.Linear);
						curvePositionZ.keys = curvePositionZ.keys.Concat (new KeyframeStruct[] { newKey }).ToArray ();



						// Quaternion components are keyed separately into m_LocalRotation x, y, z
						// and w.
						newKey = new KeyframeStruct (time, GetRelativeRotation (subject, i, useAnimationRoot).x, KeyframeStructTangentTpye.Linear, KeyframeStructTangentTpye.Linear);
						curveRotationX.keys = curveRotationX.keys.Concat (new KeyframeStruct[] { newKey }).ToArray ();

						newKey = new KeyframeStruct (time, GetRelativeRotation (subject, i, useAnimationRoot).y, KeyframeStructTangentTpye.Linear, KeyframeStructTangentTpye.Linear);
						curveRotationY.keys = curveRotationY.keys.Concat (new KeyframeStruct[] { newKey }).ToArray ();

						newKey = new KeyframeStruct (time, GetRelativeRotation (subject, i, useAnimationRoot).z, KeyframeStructTangentTpye.Linear, KeyframeStructTangentTpye.Linear);
						curveRotationZ.keys = curveRotationZ.keys.Concat (new KeyframeStruct[] { newKey }).ToArray ();

						newKey = new KeyframeStruct (time, GetRelativeRotation (subject, i, useAnimationRoot).w, KeyframeStructTangentTpye.Linear, KeyframeStructTangentTpye.Linear);
						curveRotationW.keys = curveRotationW.keys.Concat (new KeyframeStruct[] { newKey }).ToArray ();

						time += frameOffset;
					}
					// Appends seven curves per shape in a fixed order, so N shapes give 7N curves.
					animationAssembler.curves = animationAssembler.curves.Concat (new AnimationCurveStruct[] { curvePositionX }).ToArray ();
					animationAssembler.curves = animationAssembler.curves.Concat (new AnimationCurveStruct[] { curvePositionY }).ToArray ();
					animationAssembler.curves = animationAssembler.curves.Concat (new AnimationCurveStruct[] { curvePositionZ }).ToArray ();

					animationAssembler.curves = animationAssembler.curves.Concat (new AnimationCurveStruct[] { curveRotationX }).ToArray ();
					animationAssembler.curves = animationAssembler.curves.Concat (new AnimationCurveStruct[] { curveRotationY }).ToArray ();
					animationAssembler.curves = animationAssembler.curves.Concat (new AnimationCurveStruct[] { curveRotationZ }).ToArray ();
					animationAssembler.curves = animationAssembler.curves.Concat (new AnimationCurveStruct[] { curveRotationW }).ToArray ();
				}
			animationAssembler.CreateAnimation();
			}
		}
	}

	/// <summary>
	/// Matches shapes by index: shape j of each other construct gets the mesh and cubeData of
	/// subject shape j, so other constructs need no more shapes than subject.
	/// </summary>
	public virtual void UpdateAllConstructData ()
	{
		int i = 0;
		int j = 0;
		if (allConstructData.Length == 0) {
			allConstructData = FindObjectsOfType <SomaConstructData> ();
		}
		for (i = 0; i < allConstructData.Length; i++) {
			if (allConstructData [i] != subject) {
				for (j = 0; j < allConstructData [i].shapes.Length; j++) {
					allConstructData [i].shapes [j].GetComponent <MeshFilter> ().sharedMesh = subject.shapes [j].GetComponent <MeshFilter> ().sharedMesh;
					allConstructData [i].shapes [j].mesh = subject.shapes [j].GetComponent <MeshFilter> ().sharedMesh;
					allConstructData [i].shapes [j].cubeData = subject.shapes [j].cubeData;
				}
			}
		}
	}

	/// <summary>
	/// Sets the next animation to animate the shape
	/// </summary>
	public virtual void SetNextAnimation ()
	{
		if (allConstructData.Length == 0) {
			allConstructData = FindObjectsOfType<SomaConstructData>();
		}
		// Steps through the constructs and wraps around, for example 3 constructs: 2 becomes 3,
		// which wraps to 0; if the entry at the new index is subject, target stays unchanged.
		allConstructDataIndex++;
		if (allConstructDataIndex >= allConstructData.Length) {
			allConstructDataIndex = 0;
		}
		if (allConstructData [allConstructDataIndex] != subject) {
			target = allConstructData [allConstructDataIndex];
		}
	}
		
	public virtual void UpdateConstruction ()
	{
		int i = 0;
		// Slice values are redistributed only when the overall progress has changed.
		if (progress != lastProgress) {
			UpdateStageProgress();
			lastProgress = progress;
		}
		for (i = 0; i < constructionData.Length; i++) {
			// Only slices whose progress changed since their last update get their curve and pose
			// recomputed.
			if (constructionData[i].progress != constructionData [i].GetLastProgress()) {
				UpdateCurveProgress(i);
				constructionData [i].UpdateLastProgress ();
			}
		}
	}

	/// <summary>
	/// Splits progress into equal shares. With 4 entries and progress 0.6, slices 0 and 1 become 1,
	/// slice 2 becomes (0.6 - 0.5) / 0.25 = 0.4, and slice 3 becomes 0.
	/// </summary>
	public virtual void UpdateStageProgress ()
	{
		int i = 0;
		float anteil = 1f / constructionData.Length;

		// last length
		float lastLength = 0f;
		float currentLength = 0f;
		for (i = 0; i < constructionData.Length; i++) {
			currentLength += anteil;
			// Strict comparison: progress exactly at a boundary falls into the partial branch and
			// still gives 1, for example (0.5 - 0.25) / 0.25.
			if (progress > currentLength) {	// animation progress overs up
				// Slices whose target shape is inactive keep their previous value above the
				// threshold, but below the threshold they are reset regardless.
				if (target.GetShape(i).gameObject.activeSelf) {
					constructionData[i].progress = 1f;
				}
			}
			else if (progress > lastLength) {	// progress be inside this threshold
				// finds out progress percentage value
				if (target.GetShape(i).gameObject.activeSelf) {
					constructionData[i].progress = (progress - lastLength) / anteil;
				}
			}
			else {
				// progress under threshold'
				constructionData[i].progress = 0f;
			}
			lastLength = currentLength;
		}
	}



	/// <summary>
	/// Index is a slice index; the subject shape is looked up through target.order, while the
	/// target shape uses the index directly.
	/// </summary>
	public virtual void UpdateCurveProgress (int index)
	{
		if (subject != null && target != null) {


			startRotation = subject.GetShape(index, target.order).transform.rotation;
			endRotation = target.GetShape(index).transform.rotation;


			// Each slice gets its own clone of the template curve, named after the subject shape
			// and placed under the template's parent.
			if (constructionData [index].pathCurve == null && pathCurve != null) {
				// Erstellt für das spezifische Shape einen clone der Kurve
				constructionData [index].pathCurve = Instantiate (pathCurve);
				constructionData [index].pathCurve.gameObject.name = "curve_" + subject.GetShape (index).name;
				constructionData [index].pathCurve.transform.parent = pathCurve.transform.parent;

			}
				
			if (constructionData [index].pathCurve != null) {

				//check for old constructdata with only three control points for pathcurve
				if (constructionData [index].pathCurve.points.Length == 3) {

					// Start point: the subject shape's current world position.
					constructionData [index].pathCurve.points [0].transform.position =
						subject.GetShape (index, target.order).transform.position;
				
					// End point: the target shape's offset from the target pivot, moved onto the
					// subject pivot.
					constructionData [index].pathCurve.points [2].transform.position =
						target.GetShape (index).transform.position - target.pivot.transform.position + subject.pivot.transform.position;

					// Control point: for example, start (0,0,0), end (10,0,0), fall rate 0.8,
					// height 10 and relative target y 2 give (8,12,0).
					constructionData [index].pathCurve.points [1].transform.position =
					Vector3.Lerp (constructionData [index].pathCurve.points [0].transform.position,
						constructionData [index].pathCurve.points [2].transform.position, curveFallRate)
					+ Vector3.up * curveHeight + Vector3.up * GetRelativePosition (target, index, false).y;
				}

				if (testCube != null) {

					if (testCubeMeshFilter != null) {
						testCubeMeshFilter.sharedMesh = subject.GetShape (index, target.order).mesh;
					}

					// The clone is only created on the first call; its name, mesh, placement and
					// active state are set from the next call onward.
					if (constructionData [index].testCubeClone == null) { //initialisiert es falls es noch nicht vorhanden ist
						constructionData [index].testCubeClone = Instantiate (testCube);
						constructionData [index].testCubeClone.transform.parent = this.transform;
					} else {
						constructionData [index].testCubeClone.name = target.GetShape (index).name + "_clone";
						if (constructionData [index].testCubeCloneMeshFilter == null) {
							constructionData [index].testCubeCloneMeshFilter = constructionData [index].testCubeClone.GetComponent<MeshFilter>();
						}
						constructionData [index].testCubeCloneMeshFilter.sharedMesh = target.GetShape (index).mesh;
						// The clone marks the end pose and is shown only when the slice progress
						// is exactly 1.
						constructionData [index].testCubeClone.transform.position = constructionData [index].pathCurve.points [2].transform.position;
						constructionData [index].testCubeClone.transform.rotation = endRotation;

						if (constructionData [index].testCubeClone.activeSelf && constructionData [index].progress < 1f) { //deaktiviert den clone solange der Aufbau nicht vollständig ist
							constructionData [index].testCubeClone.SetActive (false);
						}
						if (!constructionData [index].testCubeClone.activeSelf && constructionData [index].progress == 1f) { //aktiviert den clone bei einem vollständigen Aufbau
							constructionData [index].testCubeClone.SetActive (true);
						}
					}

					// Rotation smoothen
					if (rotationSmoothCurve != null && rotationSmoothCurve.keys.Length > 1) {
						rotationProgress = rotationSmoothCurve.Evaluate (constructionData [index].progress);
					} else {
						rotationProgress = constructionData [index].progress;
					}

					// Rebuilt after the control points move, so the interpolation matches the new
					// points.
					constructionData [index].pathCurve.UpdateCurveData ();
					// For progress above 0 up to 1, the shape follows the curve and its rotation
					// blends; otherwise it falls back to its own local transform.
					if (constructionData [index].progress > 0f && constructionData [index].progress <= 1f) {
						subject.GetShape (index, target.order).animatedPosition = constructionData [index].pathCurve.interpolation.GetPosition (constructionData [index].progress);
						subject.GetShape (index, target.order).animatedRotation = Quaternion.Lerp (startRotation, endRotation, rotationProgress);
					} else if (constructionData [index].progress == 1f) {
						subject.GetShape (index, target.order).animatedPosition = constructionData [index].testCubeClone.transform.position;
						subject.GetShape (index, target.order).animatedRotation = constructionData [index].testCubeClone.transform.rotation;
					} else {
						subject.GetShape (index, target.order).animatedPosition = subject.GetShape (index, target.order).transform.localPosition;
						subject.GetShape (index, target.order).animatedRotation = subject.GetShape (index, target.order).transform.localRotation;
					}

					// The preview cube follows whichever slice was updated last.
					testCube.transform.position = constructionData [index].pathCurve.interpolation.GetPosition (constructionData [index].progress);
					testCube.transform.rotation = Quaternion.Lerp (startRotation, endRotation, rotationProgress);
				}
			}
		}
	}

	/// <summary>
	/// Grows constructionData one entry at a time until it matches the subject's shape count and
	/// never shrinks it; it also caches the testCube MeshFilter once.
	/// </summary>
	public virtual void UpdateReferences ()
	{
		if (subject != null) {
			while (constructionData.Length < subject.shapes.Length) {
				constructionData = constructionData.Concat (new SomaConstructionData[] {new SomaConstructionData()}).ToArray ();
			}
		}
		if (testCube != null && testCubeMeshFilter == null) {
			testCubeMeshFilter = testCube.GetComponent <MeshFilter> ();
		}
	}

	#endregion
}
