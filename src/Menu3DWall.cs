/*
 * Builds and drives a wall of image objects laid out in rows along a curve for a 3D menu. One-shot
 * flags on sceneData, polled in Update, trigger a rebuild. CreateWall resets the rows and deals
 * sceneData.dataRow across them column by column. CreateWallObjects then instantiates preview,
 * category or dummy objects from the manager's prototypes, each under its own base object. In play
 * mode, each frame also finds the category image nearest the camera's rail position and moves the
 * transform field onto it, reveals queued base positions a few at a time after SetReady, and eases
 * the view depth scale back up. UpdateRows stacks the rows centred vertically and shifts odd rows
 * sideways.
 */
using System;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
[Serializable]
public class Menu3DWall : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	/// <summary>
	/// Its createWall, emptyReferences and create flags are polled and cleared by Update; Start
	/// hands it this wall through SetWall.
	/// </summary>
	public Menu3DWallSceneData sceneData = new Menu3DWallSceneData();

	private Menu3DWallDataStruct data = new Menu3DWallDataStruct();

	/// <summary>
	/// Gates UpdateRows entirely; set through SetActive.
	/// </summary>
	public bool isActive = false;
	public Menu3DCamera menu3DCamera = null;
	public PathCurve curve = null;
	public Transform curveHead = null;
	/// <summary>
	/// When true, UpdateCurveSize runs on every Update, in edit mode as well as play mode.
	/// </summary>
	public bool updateCurveSize = true;
	public Transform curveParent = null;
	/// <summary>
	/// Zero means adopt curveParent's x scale on the next UpdateCurveSize; any other value is
	/// pushed back onto curveParent as a uniform scale.
	/// </summary>
	public float curveSize = 0f;
	public Menu3DCameraTransformField transformField = null;
	public Menu3DManager manager = null;
	public Menu3DRow[] rows = new Menu3DRow[0];
	public bool useViewDepthModifier = true;
	public float viewDepthModifierScale = 5f;
	public float viewDepthModifierDamping = 0.25f;
	/// <summary>
	/// Only the x component is read here, multiplied by the preview prototype's x scale to give the
	/// gap unit.
	/// </summary>
	public Vector2 imageGapScale = new Vector2(-0.1f, -0.035f * 1f);
	public Menu3DImageCategory[] categoryImageObjects = new Menu3DImageCategory[0];

	protected float currentViewDepthModifier = 0f;
	protected float desiredViewDepthModifier = 0f;
	protected Vector3 curveHeadPosition = Vector3.zero;

	protected kCameraControl activeCamera = null;
	protected Menu3DCamera activeMenu3DCamera = null;

	protected int dummyImageIndex = 0;

	protected Menu3DImageCategory closestCategoryImage = null;
	/// <summary>
	/// Holds the inspector value of viewDepthModifierScale in play mode, so Update can ease the
	/// zeroed scale back toward it.
	/// </summary>
	protected float originalViewDepthModifierScale = 0f;

	private bool titlesInitialized = false;
	private float minimumDistance = 0f;
	private int minimumDistanceIndex = 0;
	/// <summary>
	/// Resized to match categoryImageObjects in GetCategoryImageObjects; GetClosestCategoryId
	/// writes into it by the same index.
	/// </summary>
	private float[] categoryElementsIndexDistances = new float[0];

	/// <summary>
	/// Filled by SetReady; Update activates imageObjectBasePositionsIndexStep entries per frame
	/// from imageObjectBasePositionsIndex, and -1 means revealing has not started.
	/// </summary>
	Menu3DImageBasePosition[] imageObjectBasePositionsReadyQueue = new Menu3DImageBasePosition[0];
	int imageObjectBasePositionsIndex = -1;
	int imageObjectBasePositionsIndexStep = 1;

	/// <summary>
	/// Shared scratch slot: overwritten by CreateWallObjects for each row item and by
	/// GetClosestCategoryId.
	/// </summary>
	private RenderPlayerMenuSyntheticCategoryData syntheticCategory;

	Menu3DWallProjectExceptionSettings projectExceptionSettings = null;

	// METHODS

	public virtual void Awake()
	{
		// Rebuilds the category list from images already under the rows, so lookups work before
		// any new CreateWall.
		GetCategoryImageObjects();

		// In play mode the depth effect starts at zero strength and Update fades it back in.
		if (Application.isPlaying)
		{
			originalViewDepthModifierScale = viewDepthModifierScale;
			viewDepthModifierScale = 0f;
		}

		if (projectExceptionSettings == null)
		{
			projectExceptionSettings = gameObject.GetComponent<Menu3DWallProjectExceptionSettings>();
		}
	}

	public virtual void Start()
	{
		sceneData.SetWall(this);

		if (!manager)
		{
			manager = GameObject.FindObjectOfType<Menu3DManager>();
		}

		// The camera moves along the same curve the wall uses, so the rail segment indices
		// compared in UpdateClosestCategoryImage share one scale.
		if (menu3DCamera && curve)
		{
			menu3DCamera.railCurve = curve;
		}
	}

	public virtual void Update()
	{
		if (Application.isPlaying)
		{
			UpdateClosestCategoryImage();
			UpdateImageObjectBasePositionsReadyQueue();

			// Lerp by Time.deltaTime; with an original of 5 and a 0.02 s frame, the first step
			// goes 0 to 0.1, and easing stops once the rounded value reaches 5, leaving the scale
			// between about 4.5 and 5.
			if (Mathf.Round(viewDepthModifierScale) < originalViewDepthModifierScale)
			{
				viewDepthModifierScale = Mathf.Lerp(viewDepthModifierScale, originalViewDepthModifierScale, Time.deltaTime);
			}
		}

		// CreateWall runs before EmptyReferences, so when both flags are set in one frame the data
		// is used before it is cleared.
		if (sceneData.createWall)
		{
			CreateWall(sceneData);
			sceneData.createWall = false;
		}

		if (sceneData.emptyReferences)
		{
			EmptyReferences();
			sceneData.emptyReferences = false;
		}

		if (sceneData.create)
		{
			sceneData.Create();
			sceneData.create = false;
		}

		if (updateCurveSize)
		{
			UpdateCurveSize();
		}

		UpdateRows();
		UpdateCamera();
	}

	public virtual Menu3DWallProjectExceptionSettings GetProjectExceptionSettings()
	{
		return projectExceptionSettings;
	}

	/// <summary>
	/// Empty arrays make CreateWall skip distributing data, so a following rebuild produces rows
	/// without image objects.
	/// </summary>
	public virtual void EmptyReferences()
	{
		sceneData.categoryPriorityData = new Menu3DWallCategoryPriorityData[0];
		sceneData.dataRow = new RenderPlayerMenuData[0];
	}

	/// <summary>
	/// Appends every row's base positions to whatever is still queued and restarts revealing from
	/// index 0.
	/// </summary>
	public virtual void SetReady()
	{
		int i = 0;

		enabled = true;

		for (i = 0; i < rows.Length; i++)
		{
			imageObjectBasePositionsReadyQueue = imageObjectBasePositionsReadyQueue.Concat(rows[i].imageObjectBasePositions).ToArray();
		}

		imageObjectBasePositionsIndex = 0;
	}

	/// <summary>
	/// Runs once only, after the skin manager is initialized; if it is not ready yet, nothing is
	/// marked and a later call retries. Only synthetic category images with a text3D are touched.
	/// </summary>
	public virtual void InitTitles()
	{
		int i = 0;

		if (titlesInitialized == false && k.skinManager && k.skinManager.IsInitialized())
		{
			for (i = 0; i < categoryImageObjects.Length; i++)
			{
				if (categoryImageObjects[i].data && ((categoryImageObjects[i].data as RenderPlayerMenuSyntheticCategoryData) && categoryImageObjects[i].text3D))
				{
					categoryImageObjects[i].InitTitles();
				}
			}

			titlesInitialized = true;
		}
	}
		
	/// <summary>
	/// For every synthetic category image with a text3D, switches the data's title to the given
	/// language and pushes the resulting text to the image.
	/// </summary>
	public virtual void UpdateTitles(string toLanguageId)
	{
		int i = 0;
		RenderPlayerMenuSyntheticCategoryData data = null;

		for (i = 0; i < categoryImageObjects.Length; i++)
		{
			data = categoryImageObjects[i].data as RenderPlayerMenuSyntheticCategoryData;

			if (data && categoryImageObjects[i].text3D)
			{
				data.SetTitle(toLanguageId);

				categoryImageObjects[i].SetText(data.title.GetText());
			}
		}
	}

	/// <summary>
	/// With 5 queued entries and a step of 2, calls activate entries 0–1, then 2–3, then 4. On the
	/// third call index 5 is past the end, so the queue is emptied and later calls do nothing.
	/// </summary>
	public virtual void UpdateImageObjectBasePositionsReadyQueue()
	{
		int i = 0;
		int imageObjectBasePositionsResultingIndex = 0;

		if (imageObjectBasePositionsReadyQueue.Length > 0)
		{
			if (imageObjectBasePositionsIndex > -1)
			{
				for (i = 0; i < imageObjectBasePositionsIndexStep; i++)
				{
					imageObjectBasePositionsResultingIndex = imageObjectBasePositionsIndex + i;

					if (imageObjectBasePositionsResultingIndex < imageObjectBasePositionsReadyQueue.Length)
					{
						// READY
						imageObjectBasePositionsReadyQueue[imageObjectBasePositionsResultingIndex].gameObject.SetActive(true);
					}
					else
					{
						imageObjectBasePositionsReadyQueue = new Menu3DImageBasePosition[0];

						break;
					}
				}
			}

			imageObjectBasePositionsIndex += imageObjectBasePositionsIndexStep;
		}
	}

	/// <summary>
	/// Picks the category image whose base position rail segment index is nearest the camera's
	/// centre index; on a tie the earliest image wins. The transform field is only moved when the
	/// nearest image changes.
	/// </summary>
	public virtual void UpdateClosestCategoryImage()
	{
		int i = 0;

		float activeIndex = 0f;
		float imageIndex = 0f;

		minimumDistance = Mathf.Infinity;
		minimumDistanceIndex = -1;

		if (menu3DCamera)
		{
			activeIndex = menu3DCamera.GetCenterRailSegmentIndex();

			for (i = 0; i < categoryImageObjects.Length; i++)
			{
				imageIndex = Mathf.Abs(categoryImageObjects[i].imageBasePosition.GetRailSegmentIndex() - activeIndex);

				if (imageIndex < minimumDistance)
				{
					minimumDistance = imageIndex;
					minimumDistanceIndex = i;
				}
			}

			if (minimumDistanceIndex > -1)
			{
				if (closestCategoryImage != categoryImageObjects[minimumDistanceIndex])
				{
					closestCategoryImage = categoryImageObjects[minimumDistanceIndex];
					PlaceTransformField(closestCategoryImage);
				}
			}
			else
			{
				Debug.Log("minimumDistanceIndex == -1");
			}
		}
		else
		{
			Debug.Log("!menu3DCamera");
		}
	}

	/// <summary>
	/// Does nothing unless the field carries a category or synthetic category; otherwise snaps it
	/// to the image's origin with identity rotation and unit scale.
	/// </summary>
	public virtual void PlaceTransformField(Menu3DImageCategory categoryImageObject)
	{
		if (transformField && (transformField.category || transformField.syntheticCategory) && categoryImageObject)
		{
			transformField.transform.parent = categoryImageObject.transform;
			transformField.transform.localPosition = Vector3.zero;
			transformField.transform.localRotation = Quaternion.identity;
			transformField.transform.localScale = Vector3.one;
		}
	}

	public virtual void UpdateCurveSize()
	{
		int i = 0;
		int ii = 0;

		Vector3 imagePreviewPrototypeScale = Vector3.zero;

		Color debugColor = new Color();

		Vector3 debugLeft = Vector3.zero;
		Vector3 debugRight = Vector3.zero;

		Vector2 imagePreviewSize = Vector2.zero;
		float imagePreviewGapScaleX = 0f;

		float spacing = 0f;
		float spacingSum = 0f;

		if (curveParent)
		{
			// Zero acts as "unset": the first pass reads the scale instead of writing it, and the
			// curve data is only refreshed after a scale is applied.
			if (curveSize == 0f)
			{
				curveSize = curveParent.localScale.x;
			}
			else
			{
				curveParent.localScale = Vector3.one * curveSize;
				curve.UpdateCurveData();
			}
		}

		// Calculate curve lenght
		spacingSum = 0f;

		// The next index wraps to 0 after the last point, so the closing segment back to the start
		// is included; four corners of a unit square sum to 4.
		for (ii = 0; ii < curve.data.curveSegmentPoints.Length; ii++)
		{
			i = ii + 1;

			if (i >= curve.data.curveSegmentPoints.Length)
			{
				i -= curve.data.curveSegmentPoints.Length;
			}

			spacing = Vector3.Distance(curve.data.curveSegmentPoints[ii], curve.data.curveSegmentPoints[i]);

			spacingSum += spacing;
		}


		// Draw debug for wall length

		imagePreviewPrototypeScale = manager.data.settings.imagePreviewPrototype.transform.localScale;
		imagePreviewGapScaleX = imageGapScale.x * imagePreviewPrototypeScale.x;

		imagePreviewSize = Vector2.zero;
		// Displayed image size is the product of the prototype's scale, the image plane's scale
		// and the plane parent's scale on each axis.
		imagePreviewSize.x = imagePreviewPrototypeScale.x * manager.data.settings.imagePreviewPrototype.imagePlane.transform.localScale.x * manager.data.settings.imagePreviewPrototype.imagePlane.transform.parent.localScale.x;
		imagePreviewSize.y = imagePreviewPrototypeScale.y * manager.data.settings.imagePreviewPrototype.imagePlane.transform.localScale.y * manager.data.settings.imagePreviewPrototype.imagePlane.transform.parent.localScale.y;

		// Required width minus curve length. For example, 10 columns of width 1 with a gap of -0.1
		// need 9, so a curve of 8 gives +1, drawn as a red line; a negative result is drawn green.
		float wallSizeDifference = (sceneData.fullColumnCount * (imagePreviewSize.x + imagePreviewGapScaleX)) - spacingSum;

		if (wallSizeDifference > 0f)
		{
			debugColor = Color.red;
		}
		else
		{
			debugColor = Color.green;
		}

		float zoffset = imagePreviewPrototypeScale.y * 2f;

		// The debug line is centred on the wall's position, lifted by twice the prototype's y
		// scale, and as long as the size difference.
		debugLeft = transform.position + (Vector3.up * zoffset) - (Vector3.right * wallSizeDifference * 0.5f);
		debugRight = transform.position + (Vector3.up * zoffset) + (Vector3.right * wallSizeDifference * 0.5f);

		Debug.DrawLine(debugLeft, debugRight, debugColor);
	}

	public virtual void UpdateCamera()
	{
	}

	public virtual void CalculateCameraPosition()
	{
		int i = 0;

		for (i = 0; i < rows.Length; i++)
		{
			rows[i].CalculateCameraPosition();
		}
	}

	/// <summary>
	/// Rows and category resets follow the flag in both modes; the GameObject itself is only
	/// toggled in play mode, so in the editor the wall stays visible.
	/// </summary>
	public virtual void SetActive(bool _isActive)
	{
		int i = 0;

		isActive = _isActive;

		for (i = 0; i < rows.Length; i++)
		{
			rows[i].SetEnabled(isActive);
		}

		for (i = 0; i < categoryImageObjects.Length; i++)
		{
			categoryImageObjects[i].ResetCategory();
		}

		if (Application.isPlaying)
		{
			gameObject.SetActive(_isActive);
		}
	}
	
	public virtual void SetManager()
	{
		SetManager(manager);
	}

	/// <summary>
	/// Pushes the manager to every row, so rows and wall share one manager.
	/// </summary>
	public virtual void SetManager(Menu3DManager _manager)
	{
		int i = 0;

		manager = _manager;

		for (i = 0; i < rows.Length; i++)
		{
			rows[i].SetManager(manager);
		}
	}

	public virtual Menu3DManager GetManager()
	{
		return manager;
	}

	/// <summary>
	/// Data is read in columns: with 3 rows and 2 columns, items 0–2 go to rows 0–2 of column 0 and
	/// items 3–5 to column 1. A non-empty dataRow therefore needs at least fullColumnCount ×
	/// rows.Length entries.
	/// </summary>
	public virtual void CreateWall(Menu3DWallSceneData sceneData)
	{
		int ci = 0;
		int ri = 0;

		ResetRows();

		// Cleared here and not refilled by the rebuild; GetCategoryImageObjectById refills it
		// lazily when found empty.
		categoryImageObjects = new Menu3DImageCategory[0];

		int dataRowIndex = 0;

		if (sceneData.dataRow.Length > 0)
		{
			for (ci = 0; ci < sceneData.fullColumnCount; ci++)
			{
				for (ri = 0; ri < rows.Length; ri++)
				{
					AddData(sceneData.dataRow[dataRowIndex], ri);
					dataRowIndex++;
				}
			}
		}

		for (ri = 0; ri < rows.Length; ri++)
		{
			rows[ri].UpdateImageObjects();
		}

		CreateWallObjects();
		SetWallObjectsLayer();
	}

	/// <summary>
	/// Checks types in order: project data becomes a preview, synthetic category data becomes a
	/// category, and any other non-null data becomes a dummy.
	/// </summary>
	public virtual void CreateWallObjects(Menu3DRow row)
	{
		int i = 0;
		string prefix = null;

		dummyImageIndex = 0;

		for (i = 0; i < row.datas.Length; i++)
		{
			RenderPlayerMenuProjectData _scene = row.datas[i] as RenderPlayerMenuProjectData;
			syntheticCategory = row.datas[i] as RenderPlayerMenuSyntheticCategoryData;
			RenderPlayerMenuData _dummy = row.datas[i];

			// Single-digit indices are zero-padded so names sort: 7 gives "07_", 12 gives "12_".
			prefix = i+"_";

			if (prefix.Length == 2)
			{
				prefix = "0" + prefix;
			}

			if (_scene)
			{
				row.AddImageObject(CreatePreview(_scene, row.gameObject, prefix));
				continue;
			}

			if (syntheticCategory)
			{
				row.AddImageObject(CreateCategory(syntheticCategory, row.gameObject, prefix));
				continue;
			}

			if (_dummy)
			{
				row.AddImageObject(CreateDummy(_dummy, row.gameObject, prefix));
			}
		}

		row.UpdateImageObjects();
	}

	/// <summary>
	/// Covers this object and every descendant, including objects just instantiated under the rows.
	/// </summary>
	public virtual void SetWallObjectsLayer()
	{
		Transform[] children = gameObject.GetComponentsInChildren<Transform>();

		foreach (Transform child in children)
		{
			child.gameObject.layer = gameObject.layer;
		}
	}

	/// <summary>
	/// Returns null when the manager has no preview prototype; otherwise the clone gets this wall's
	/// layer and a texture instance.
	/// </summary>
	public virtual Menu3DImagePreview CreatePreview(RenderPlayerMenuProjectData scene, GameObject parent, string prefix)
	{
		if (manager.data.settings.imagePreviewPrototype)
		{
			GameObject newImagePreviewObject = GameObject.Instantiate(manager.data.settings.imagePreviewPrototype.gameObject) as GameObject;
			newImagePreviewObject.layer = gameObject.layer;

			Menu3DImagePreview newImageObject = newImagePreviewObject.GetComponent<Menu3DImagePreview>();
			newImageObject.createTextureInstance = true;
			newImageObject.data = scene;
			newImagePreviewObject.name = scene.id + "_preview";

			SetBase(newImageObject, parent, prefix);

			return newImageObject;
		}

		return null;
	}

	public virtual Menu3DImageCategory CreateCategory(RenderPlayerMenuSyntheticCategoryData category, GameObject parent, string prefix)
	{
		if (manager.data.settings.imageCategoryPrototype)
		{
			GameObject newImageCategoryObject = GameObject.Instantiate(manager.data.settings.imageCategoryPrototype.gameObject) as GameObject;
			newImageCategoryObject.layer = gameObject.layer;

			Menu3DImageCategory newImageObject = newImageCategoryObject.GetComponent<Menu3DImageCategory>();

			// With more than one synthetic category in the wall's sceneData, the main category
			// background is used; otherwise the sub category background.
			if (sceneData.syntheticCategories.Length > 1)
			{
				newImageObject.backgroundPlane.sharedMaterial = manager.data.settings.mainCategoryBackground;
			}
			else
			{
				newImageObject.backgroundPlane.sharedMaterial = manager.data.settings.subCategoryBackground;
			}

			newImageObject.createTextureInstance = true;
			newImageObject.data = category;

			newImageCategoryObject.name = category.type.ToString() + "_category";

			SetBase(newImageObject, parent, prefix);

			return newImageObject;
		}

		return null;
	}

	/// <summary>
	/// Built from the preview prototype, sized with UpdateImagePlane, and given the manager's
	/// missingImage texture.
	/// </summary>
	public virtual Menu3DImagePreview CreateDummy(RenderPlayerMenuData scene, GameObject parent, string prefix)
	{
		if (manager.data.settings.imagePreviewPrototype)
		{
			GameObject newImagePreviewObject = GameObject.Instantiate(manager.data.settings.imagePreviewPrototype.gameObject) as GameObject;
			newImagePreviewObject.layer = gameObject.layer;

			Menu3DImagePreview newImageObject = newImagePreviewObject.GetComponent<Menu3DImagePreview>();
			newImageObject.createTextureInstance = true;
			newImageObject.data = scene;
			newImagePreviewObject.name = "dummy";

			SetBase(newImageObject, parent, prefix);

			newImageObject.UpdateImagePlane();
			newImageObject.SetTexture(manager.data.settings.missingImage);

			return newImageObject;
		}

		return null;
	}

	/// <summary>
	/// Each image sits under its own empty base object under the row. The base's
	/// Menu3DImageBasePosition is stored on the image, and these bases are what SetReady queues for
	/// revealing.
	/// </summary>
	public virtual void SetBase(Menu3DImageBase newImageObject, GameObject parent, string name)
	{
		GameObject newImageObjectBase = new GameObject(name + "base");

		Menu3DImageBasePosition basePosition = newImageObjectBase.AddComponent<Menu3DImageBasePosition>();
		newImageObject.imageBasePosition = basePosition;

		newImageObjectBase.transform.parent = parent.transform;

		newImageObject.transform.parent = newImageObjectBase.transform;
		newImageObject.transform.localPosition = Vector3.zero;
		newImageObject.transform.localRotation = Quaternion.identity;
	}

	public virtual void CreateWallObjects()
	{
		int i = 0;

		// Existing objects are destroyed first, so repeated rebuilds don't stack duplicates.
		DestroyWallObjects();

		for (i = 0; i < rows.Length; i++)
		{
			CreateWallObjects(rows[i]);
		}

		// Only the main wall links field match data, for each other wall with exactly one
		// synthetic category; every other wall, including the main wall itself, is logged with
		// ":(".
		if (this == manager.mainWall)
		{
			for (i = 0; i < manager.walls.Length; i++)
			{
				if (manager.walls[i] != manager.mainWall && manager.walls[i].sceneData.syntheticCategories.Length == 1)
				{
					manager.SetupFieldMatchData(manager.walls[i], manager.mainWall, manager.walls[i].sceneData.syntheticCategories[0], manager.walls[i].transformField);
					Debug.Log(manager.walls[i].name + " ok");
				}
				else
				{
					Debug.Log(manager.walls[i].name + " :(");
				}
			}
		}
	}

	public virtual void DestroyWallObjects()
	{
		int i = 0;

		for (i = 0; i < rows.Length; i++)
		{
			// The row's list is cleared before its children are destroyed, so it never holds
			// destroyed objects.
			rows[i].imageObjects = new Menu3DImageBase[0];
			manager.DestroyChildren(rows[i].gameObject);
		}
	}

	/// <summary>
	/// Row indices at or past the row count, and null rows, are skipped without error.
	/// </summary>
	public virtual void AddElement(Menu3DElement element, int rowIndex)
	{
		if (rowIndex < rows.Length && rows[rowIndex])
		{
			rows[rowIndex].AddElement(element);
		}
	}

	public virtual void AddData(RenderPlayerMenuData data, int rowIndex)
	{
		if (rowIndex < rows.Length && rows[rowIndex])
		{
			rows[rowIndex].AddData(data);
		}
	}

	public virtual void UpdateRows()
	{
		int i = 0;

		float currentXOffset = 0f;
		float verticalGapHalf = 0f;
		Vector2 imagePreviewSize = Vector2.zero;
		Vector3 imagePreviewPrototypeScale = Vector3.zero;
		float yDrag = 0f;

		// Inactive walls skip both the depth modifier and the row layout.
		if (isActive)
		{
			if (Application.isPlaying && useViewDepthModifier)
			{
				activeCamera = k.cameraManager.GetCurrentCamera();

				if (activeCamera)
				{
					activeMenu3DCamera = activeCamera.GetComponent<Menu3DCamera>();
				}

				if (activeMenu3DCamera)
				{
					for (i = 0; i < rows.Length; i++)
					{
						// Pointer drag is normalised by the curve's segment count, then scaled and
						// smoothed. The Lerp sits inside the row loop, so with 3 rows it advances
						// three times per frame and each row receives a slightly different value.
						yDrag = activeMenu3DCamera.GetPointerDrag() / activeMenu3DCamera.railCurve.segmentCount;

						desiredViewDepthModifier = yDrag * viewDepthModifierScale;
						currentViewDepthModifier = Mathf.Lerp(currentViewDepthModifier, desiredViewDepthModifier, Time.deltaTime * viewDepthModifierDamping);

						rows[i].SetViewDepthModifier(currentViewDepthModifier);
					}
				}
			}

			if (manager)
			{
				imagePreviewPrototypeScale = manager.data.settings.imagePreviewPrototype.transform.localScale;
				float unitSize = GetGapUnitSize();

				imagePreviewSize = Vector2.zero;
				imagePreviewSize.x = imagePreviewPrototypeScale.x * manager.data.settings.imagePreviewPrototype.imagePlane.transform.localScale.x * manager.data.settings.imagePreviewPrototype.imagePlane.transform.parent.localScale.x;
				imagePreviewSize.y = imagePreviewPrototypeScale.y * manager.data.settings.imagePreviewPrototype.imagePlane.transform.localScale.y * manager.data.settings.imagePreviewPrototype.imagePlane.transform.parent.localScale.y;

				float completeRowHeight = ((rows.Length-1) * imagePreviewSize.y);
				float completeWallGapHeight = (rows.Length-1) * unitSize;
				// Centres the stack: 3 rows of height 1 with a gap of -0.1 start at (2 - 0.2) / 2
				// = 0.9.
				float startHeightOffset = (completeRowHeight + completeWallGapHeight) * 0.5f;

				for (i = 0; i < rows.Length; i++)
				{
					if (i % 2 == 0)
					{
						currentXOffset = 0f;
					}
					else
					{
						// Odd rows shift by half an image plus half a gap, giving 0.45 for width 1
						// and gap -0.1, so rows interleave.
						currentXOffset = (imagePreviewSize.x * 0.5f) + (unitSize * 0.5f);
					}

					rows[i].SetPositionOffset(new Vector2(currentXOffset, startHeightOffset));

					// The step uses the prototype's y scale alone, which matches
					// imagePreviewSize.y only when the image plane and its parent have a y scale
					// of 1; in that case the rows above sit at 0.9, 0 and -0.9.
					startHeightOffset -= imagePreviewPrototypeScale.y + unitSize;
				}
			}
		}
	}

	/// <summary>
	/// Zero without a manager; for example, a gap scale of -0.1 on a prototype of x scale 2 gives
	/// -0.2.
	/// </summary>
	public virtual float GetGapUnitSize()
	{
		float gapUnitSize = 0f;

		if (manager)
		{
			Vector3 imagePreviewPrototypeScale = manager.data.settings.imagePreviewPrototype.transform.localScale;

			gapUnitSize = imageGapScale.x * imagePreviewPrototypeScale.x;
		}

		return gapUnitSize;
	}

	/// <summary>
	/// Rebinds wall and manager on each row before it resets, so the following AddData calls reach
	/// a prepared row.
	/// </summary>
	public virtual void ResetRows()
	{
		int i = 0;

		for (i = 0; i < rows.Length; i++)
		{
			rows[i].SetWall(this);
			rows[i].SetManager(manager);
			rows[i].Reset();
		}
	}

	/// <summary>
	/// Must run whenever the rows' image objects change, because GetClosestCategoryId indexes the
	/// distance array in step with this list.
	/// </summary>
	public virtual void GetCategoryImageObjects()
	{
		int i = 0;
		int ii = 0;

		categoryImageObjects = new Menu3DImageCategory[0];

		for (i = 0; i < rows.Length; i++)
		{
			for (ii = 0; ii < rows[i].imageObjects.Length; ii++)
			{
				Menu3DImageCategory _categoryImageObject = rows[i].imageObjects[ii] as Menu3DImageCategory;

				if (_categoryImageObject)
				{
					categoryImageObjects = categoryImageObjects.Concat(new Menu3DImageCategory[]{_categoryImageObject}).ToArray();
				}
			}
		}

		categoryElementsIndexDistances = new float[categoryImageObjects.Length];
	}

	public virtual Menu3DCategory GetCategoryById(string id)
	{
		Menu3DCategory category = null;
		Menu3DImageCategory imageCategory = GetCategoryImageObjectById(id);

		if (imageCategory)
		{
			category = imageCategory.element as Menu3DCategory;
		}

		return category;
	}
		
	/// <summary>
	/// Rebuilds the list lazily when empty. An image matches either through its element's category
	/// type or through its synthetic data's type, compared as strings; the first match wins, and
	/// null is returned otherwise.
	/// </summary>
	public virtual Menu3DImageCategory GetCategoryImageObjectById(string id)
	{
		int i = 0;

		if (categoryImageObjects.Length == 0)
		{
			GetCategoryImageObjects();
		}

		for (i = 0; i < categoryImageObjects.Length; i++)
		{
			Menu3DCategory _category = categoryImageObjects[i].element as Menu3DCategory;

			if (_category && _category.type.ToString() == id)
			{
				return categoryImageObjects[i];
			}

			RenderPlayerMenuSyntheticCategoryData _syntheticCategory = categoryImageObjects[i].data as RenderPlayerMenuSyntheticCategoryData;

			if (_syntheticCategory && _syntheticCategory.type.ToString() == id)
			{
				return categoryImageObjects[i];
			}
		}

		return null;
	}

	public virtual RenderPlayerMenuSyntheticCategoryData GetSyntheticCategoryById(string id)
	{
		RenderPlayerMenuSyntheticCategoryData syntheticCategory = null;
		Menu3DImageCategory imageCategory = GetCategoryImageObjectById(id);

		if (imageCategory)
		{
			syntheticCategory = imageCategory.data as RenderPlayerMenuSyntheticCategoryData;
		}

		return syntheticCategory;
	}
		
	/// <summary>
	/// Unlike GetCategoryImageObjectById, this neither refreshes an empty list nor checks elements,
	/// only synthetic category data.
	/// </summary>
	public virtual Menu3DImageCategory GetSyntheticCategoryImageObjectById(string id)
	{
		int i = 0;

		for (i = 0; i < categoryImageObjects.Length; i++)
		{
			RenderPlayerMenuSyntheticCategoryData syntheticCategory = categoryImageObjects[i].data as RenderPlayerMenuSyntheticCategoryData;

			if (syntheticCategory && syntheticCategory.type.ToString() == id)
			{
				return categoryImageObjects[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Measures with the camera's rail segment index rather than its centre index used in
	/// UpdateClosestCategoryImage. It returns "" when there is no camera, no categories, or the
	/// nearest image holds no synthetic category.
	/// </summary>
	public virtual string GetClosestCategoryId()
	{
		int i = 0;

		// Without a camera manager the camera found on an earlier call is reused.
		if (k.cameraManager)
		{
			activeCamera = k.cameraManager.GetCurrentCamera();

			if (activeCamera)
			{
				activeMenu3DCamera = activeCamera.GetComponent<Menu3DCamera>();
			}
		}

		if (activeMenu3DCamera)
		{
			for (i = 0; i < categoryImageObjects.Length; i++)
			{
				categoryElementsIndexDistances[i] = Mathf.Abs(activeMenu3DCamera.GetRailSegmentIndex() - categoryImageObjects[i].GetRailSegmentIndex());
			}

			minimumDistance = Mathf.Infinity;
			minimumDistanceIndex = -1;

			for (i = 0; i < categoryElementsIndexDistances.Length; i++)
			{
				if (categoryElementsIndexDistances[i] < minimumDistance)
				{
					minimumDistance = categoryElementsIndexDistances[i];
					minimumDistanceIndex = i;
				}
			}

			if (minimumDistanceIndex > -1 && categoryImageObjects[minimumDistanceIndex].data)
			{
				syntheticCategory = categoryImageObjects[minimumDistanceIndex].data as RenderPlayerMenuSyntheticCategoryData;

				if (syntheticCategory)
				{
					return syntheticCategory.id;
				}
			}
		}

		return "";
	}
}
