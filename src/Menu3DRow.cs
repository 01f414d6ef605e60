/*
 * Lays a row of image objects out along a wall's closed curve and, during play, reacts to where
 * the active menu camera sits on its rail. UpdateImageObjects turns the curve into evenly spaced
 * fractional segment indexes and hands them out outward from the slot nearest the camera.
 * GetImageObjectPosition, GetImageObjectRotation and GetVectorByFloatIndex turn such an index into
 * a pose. Each frame, UpdateViewDepth pushes alternate base positions forward and back and
 * measures each one's circular rail distance to the camera. It also attaches filter displays,
 * toggles 2D text and calls SwitchDatas to swap objects next to dummy projects. imageObjects and
 * imageObjectBasePositions are indexed together, so their order has to match.
 */
using UnityEngine;
using System.Linq;

[ExecuteInEditMode]
[System.Serializable]
public class Menu3DRow : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	public bool update;
	public bool switchImagesOnDummies;

	public Menu3DElement[] elements = new Menu3DElement[0];
	public RenderPlayerMenuData[] datas = new RenderPlayerMenuData[0];
	public Menu3DImageBase[] imageObjects = new Menu3DImageBase[0];
	public Menu3DImageBasePosition[] imageObjectBasePositions = new Menu3DImageBasePosition[0];
	public Menu3DManager manager;
	public Menu3DWall wall;
	public float hiddenImageZOffset = 50.0f;
	public float transitionLength = 1.0f;
	/// <summary>
	/// x is added to the starting length of the layout, so the first image sits at the spacing
	/// minus x along the curve. y and z shift the pose along the base position's up and forward
	/// axes.
	/// </summary>
	public Vector3 positionOffset;
	public float facingCenterStrength = 0.0f;

	/// <summary>
	/// Used as a fixed depth when the minimum and maximum do not form a valid range. Otherwise each
	/// random pick overwrites it.
	/// </summary>
	public float viewDepth = 0.0f;
	public float viewDepthMinimum = 0.0f;
	public float viewDepthMaximum = 0.5f;
	public bool viewDepthFollowCamera = false;
	public float viewSizeRatio = 0.3f;
	protected kCameraControl activeCamera;
	protected Menu3DCamera activeMenu3DCamera;
	/// <summary>
	/// Multiplies the follow-camera depth strength. This class only stores it, through
	/// SetViewDepthModifier.
	/// </summary>
	protected float viewDepthModifier;

	/// <summary>
	/// Fractional curve positions, one per image object, filled by UpdateImageObjects and searched
	/// by GetRootIndex.
	/// </summary>
	protected float[] segmentIndexes = new float[0];

	/// <summary>
	/// For each slot, the imageObjects index of the visible object placed there, or -1 when there
	/// is none.
	/// </summary>
	public int[] usedSegmentIndexes = new int[0];
	public Menu3DImageBase[] usedSegmentElements = new Menu3DImageBase[0];

	protected float[] segmentLengths = new float[0];

	/// <summary>
	/// Scratch values shared by UpdateViewDepth and ImageObjectInIndexRange. A range still at 0
	/// makes UpdateViewDepth ask a disabled camera to compute its rail indexes.
	/// </summary>
	private float railIndexDifference = 0;
	private float cameraRailSegmentIndexRange = 0;
	private TransitionStruct currentTransition;

	public virtual void Awake()
	{
		if (Application.isPlaying)
		{
			update = false;
		}

		// Runs in Awake so every image object and base position has its row before Start and
		// Update run.
		SetRow();
	}
	
	public virtual void Start()
	{
		if (Application.isPlaying)
		{
			update = false;
		}
	}
	
	public virtual void SetEnabled(bool _enabled)
	{
		int i = 0;

		enabled = _enabled;

		for (i = 0; i < imageObjects.Length; i++)
		{
			imageObjects[i].SetEnabled(_enabled);

			// Disabling also detaches the filter display, which ImageObjectInIndexRange otherwise
			// attaches or detaches each frame.
			if (!_enabled)
			{
				imageObjects[i].DeatchFilterDisplay();
			}
		}
	}

	public virtual void Update()
	{
		if (Application.isPlaying)
		{
			// The camera is looked up every frame, so a camera switch takes effect on the next
			// Update.
			activeCamera = k.cameraManager.GetCurrentCamera();
			if (activeCamera)
			{
				activeMenu3DCamera = activeCamera.GetComponent<Menu3DCamera>();
			}

			if (update)
			{
				UpdateImageObjects();
			}

			if (wall && wall.isActive)
			{
				// The update flag doubles as forceCalculation, so a frame that rebuilt the layout
				// resets view depths instead of animating them.
				UpdateViewDepth(update);
			}
		}
		else if (update)
		{
			UpdateImageObjects();
		}
	}

	public virtual void CalculateCameraPosition()
	{
		int i = 0;

		for (i = 0; i < imageObjectBasePositions.Length; i++)
		{
			imageObjectBasePositions[i].CalculateCameraPosition();
		}
	}
	
	public virtual float GetViewDepthModifier()
	{
		return viewDepthModifier;
	}

	public virtual void SetViewDepthModifier(float _viewDepthModifier)
	{
		viewDepthModifier = _viewDepthModifier;
	}
	
	public virtual void SetRow()
	{
		int i = 0;

		for (i = 0; i < imageObjects.Length; i++)
		{
			imageObjects[i].SetRow(this);
		}

		for (i = 0; i < imageObjectBasePositions.Length; i++)
		{
			imageObjectBasePositions[i].SetRow(this);
		}
	}
	
	public virtual void SetManager()
	{
		SetManager(manager);
	}

	public virtual void SetManager(Menu3DManager _manager)
	{
		int i = 0;

		manager = _manager;

		if (manager)
		{
			for (i = 0; i < imageObjects.Length; i++)
			{
				imageObjects[i].SetManager(manager);
			}

			for (i = 0; i < imageObjectBasePositions.Length; i++)
			{
				imageObjectBasePositions[i].SetManager(manager);
			}
		}
	}

	// We are also moving the imagePreviews based on the camera position
	public virtual void UpdateViewDepth(bool forceCalculation)
	{
		int i =  0;
		currentTransition = k.cameraManager.GetCurrentTransition();
		// While the camera flies between views, distances are measured against the destination
		// camera of the transition.
		if (activeMenu3DCamera && activeMenu3DCamera.IsFlying() && currentTransition != null)
		{
			activeMenu3DCamera = currentTransition.toCamera.gameObject.GetComponent<Menu3DCamera>();
		}

		if (activeMenu3DCamera)
		{
			for (i = 0; i < imageObjectBasePositions.Length; i++)
			{
				// Even indexes get -1 and odd ones +1, so neighbours move in opposite depth
				// directions, and size takes the sign opposite to depth. Example: viewDepth 0.4
				// and viewSizeRatio 0.3 give i=0 depth -0.4 and size 0.12, and i=1 depth 0.4 and
				// size -0.12.
				int indexMult = 1;
				if (i % 2 == 0)
				{
					indexMult = -1;
				}

				if (forceCalculation)
				{
					// Zeroing depth here also makes the random branch below pick a fresh value on
					// the next normal pass. The second loop is skipped on forced passes.
					imageObjectBasePositions[i].SetViewDepth(0);
					imageObjectBasePositions[i].SetViewSize(0);
					imageObjectBasePositions[i].UpdateViewDepth(forceCalculation);
				}
				else
				{
					if (viewDepthMinimum >= 0.0f && viewDepthMaximum > 0.0f && viewDepthMinimum < viewDepthMaximum)
					{
						// A depth of 0 marks a base position not yet given its random depth, so
						// each one keeps its pick until reset.
						if (imageObjectBasePositions[i].GetViewDepth() == 0)
						{
							viewDepth = Random.Range(viewDepthMinimum, viewDepthMaximum);
							imageObjectBasePositions[i].SetViewDepth(viewDepth * indexMult);
							imageObjectBasePositions[i].SetViewSize(viewDepth * viewSizeRatio * indexMult * -1.0f);
						}
					}
					else
					{
						imageObjectBasePositions[i].SetViewDepth(viewDepth * indexMult);
						imageObjectBasePositions[i].SetViewSize(viewDepth * viewSizeRatio * indexMult * -1.0f);
					}

					if (!activeMenu3DCamera.enabled && cameraRailSegmentIndexRange == 0)
					{
						activeMenu3DCamera.UpdateRailSegmentIndexes();
					}

					cameraRailSegmentIndexRange = activeMenu3DCamera.GetRailSegmentIndexRange();
					// Circular distance on the camera's closed rail: a difference over half the
					// point count is measured the other way round. Example: 100 points, base at 95
					// and camera at 3 give 92, then |92-100| = 8.
					railIndexDifference = Mathf.Abs(imageObjectBasePositions[i].GetRailSegmentIndex() - activeMenu3DCamera.GetRailSegmentIndex());
					if (railIndexDifference > activeMenu3DCamera.railCurve.data.curveSegmentPoints.Length * 0.5f)
					{
						railIndexDifference = Mathf.Abs(railIndexDifference - activeMenu3DCamera.railCurve.data.curveSegmentPoints.Length);
					}

					// We are also moving the viewDepth here via the Menu3DCamera
					if (viewDepthFollowCamera)
					{
						// Strength rises linearly from almost 0 at the camera to 1 at half the
						// range and beyond, then scales by viewDepthModifier. Example: range 10
						// and distance 2.5 give 0.5.
						imageObjectBasePositions[i].SetViewDepthStrength(Mathf.Clamp(railIndexDifference / (cameraRailSegmentIndexRange * 0.5f), 0.0001f, 1) * viewDepthModifier);
					}

					if (railIndexDifference < cameraRailSegmentIndexRange && datas.Length > 0)
					{
						SwitchDatas(i);
					}

					// 2D text is shown within two thirds of the range and removed outside it, but
					// left untouched while a camera transition runs.
					if (currentTransition == null)
					{
						if (railIndexDifference < cameraRailSegmentIndexRange * 0.66f)
						{
							imageObjects[i].AddText2D();
						}
						else
						{
							imageObjects[i].RemoveText2D();
						}
					}
				}
			}

			// Only objects within range get their base position's depth updated.
			for (i = 0; i < imageObjectBasePositions.Length; i++)
			{
				if (!forceCalculation)
				{
					if (ImageObjectInIndexRange(i))
					{
						imageObjectBasePositions[i].UpdateViewDepth();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Uses the image object's own rail index rather than its base position's, with the same
	/// circular distance as UpdateViewDepth. Returns false when there is no active camera.
	/// </summary>
	public virtual bool ImageObjectInIndexRange(int i)
	{
		bool addedToRender = false;
		if (activeMenu3DCamera)
		{
			cameraRailSegmentIndexRange = activeMenu3DCamera.GetRailSegmentIndexRange();
			railIndexDifference = Mathf.Abs(imageObjects[i].GetRailSegmentIndex() - activeMenu3DCamera.GetRailSegmentIndex());
			if (railIndexDifference > activeMenu3DCamera.railCurve.data.curveSegmentPoints.Length * 0.5f)
			{
				railIndexDifference = Mathf.Abs(railIndexDifference - activeMenu3DCamera.railCurve.data.curveSegmentPoints.Length);
			}

			if (railIndexDifference < cameraRailSegmentIndexRange)
			{
				imageObjects[i].AttachFilterDisplay();
				// Objects that are not a Menu3DImagePreview reach the manager as null through the
				// as cast.
				manager.UpdateProjectRailIndexDifference(imageObjects[i] as Menu3DImagePreview, imageObjects[i].GetRailSegmentIndex(), activeMenu3DCamera.GetRailSegmentIndex());

				addedToRender = true;
			}
			else
			{
				imageObjects[i].DeatchFilterDisplay();
				addedToRender = false;
			}
		}
		return addedToRender;
	}

	public virtual bool SwitchDatas(int i)
	{
		// Acts only on an object showing the wall manager's project dummy whose wrapped neighbours
		// differ. A dummy behind and a project ahead searches forward, and the reverse searches
		// backward. If both or neither neighbour is a dummy it returns false, and true means a
		// search ran, not that a swap happened.
		if(wall && wall.GetManager() && imageObjects[i].data == wall.GetManager().data.settings.projectDummy)
		{
			int prevDummy = GetModIndex (i-1, imageObjects.Length);
			int nextDummy = GetModIndex (i+1, imageObjects.Length);

			bool prevDummyFlag = imageObjects[prevDummy].data == wall.GetManager().data.settings.projectDummy;
			bool nextDummyFlag = imageObjects[nextDummy].data == wall.GetManager().data.settings.projectDummy;

			if(prevDummyFlag && !nextDummyFlag)
			{
				// Go to the right
				SwitchDatas(i, 1);
				Debug.DrawLine(imageObjects[i].transform.position, activeMenu3DCamera.transform.position, Color.green);
				return true;
			}
			else if(!prevDummyFlag && nextDummyFlag)
			{
				// Go to the left
				SwitchDatas(i, -1);
				Debug.DrawLine(imageObjects[i].transform.position, activeMenu3DCamera.transform.position, Color.yellow);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Walks away from i over up to length-1 wrapped neighbours, remembering the last non-dummy,
	/// and at the first dummy swaps i with that one. It stops without a swap if the first neighbour
	/// is already a dummy. Example: [D, D, A, B, D] with i=1 and direction 1 passes A and B, meets
	/// D at 4, and swaps 1 with 3, giving [D, B, A, D, D].
	/// </summary>
	public virtual void SwitchDatas(int i, int direction)
	{
		int j = 0;
		int index = 0;
		int startIndex = 0;

		startIndex = -1;
		for (j = 1; j < imageObjects.Length; j++)
		{
			index = GetModIndex(i + j * direction, imageObjects.Length);
			Debug.DrawLine(imageObjects[index].transform.position, imageObjects[i].transform.position, new Color(1, 1, 1, 0.1f));
			if (imageObjects[index].data == wall.GetManager().data.settings.projectDummy)
			{
				if (startIndex <= -1)
				{
					break;
				}
				else
				{
					SwitchDatas(i, startIndex, imageObjects);
					break;
				}
			}
			else
			{
				startIndex = index;
			}
		}
	}
	
	/// <summary>
	/// Callers pass the field that this parameter shadows, so the swap reorders the row's own
	/// array. The two objects also trade base positions and are reparented onto them.
	/// </summary>
	public virtual void SwitchDatas(int i, int previousOffsetIndex, Menu3DImageBase[] imageObjects)
	{
		int offsetIndex = 0;
		int dummyIndex = 0;
		Debug.DrawLine(imageObjects[i].transform.position, imageObjects[previousOffsetIndex].transform.position, Color.red);
		Menu3DImageBasePosition imageBasePosition = imageObjects[i].imageBasePosition;
		imageObjects[i].SetImageBasePosition(imageObjects[previousOffsetIndex].imageBasePosition);
		imageObjects[previousOffsetIndex].SetImageBasePosition(imageBasePosition);
		Menu3DImageBase imageObject = imageObjects[i];
		imageObjects[i] = imageObjects[previousOffsetIndex];
		imageObjects[previousOffsetIndex] = imageObject;
		SetToBase(imageObjects[i]);
		SetToBase(imageObjects[previousOffsetIndex]);

		if(wall && wall.GetManager() && switchImagesOnDummies)
		{

			// Whichever of the two shows the dummy becomes dummyIndex and the other becomes
			// offsetIndex. If both show it, the second check wins.
			if(imageObjects[i].data == wall.GetManager().data.settings.projectDummy)
			{
				offsetIndex = previousOffsetIndex;
				dummyIndex = i;
			}
			if(imageObjects[previousOffsetIndex].data == wall.GetManager().data.settings.projectDummy)
			{
				offsetIndex = i;
				dummyIndex = previousOffsetIndex;
			}

			// Next to a synthetic category, a dummy still showing the missing image gets a random
			// project image from a random category. Next to a project, the dummy takes that
			// project's image.
			if(imageObjects[offsetIndex].data is RenderPlayerMenuSyntheticCategoryData)
			{	
				if (imageObjects[dummyIndex].GetTexture() == wall.GetManager().data.settings.missingImage)
				{
					RenderPlayerMenuSyntheticCategoryData syntheticCategory = GetRandomSyntheticCategory();
					if (syntheticCategory)
					{
						imageObjects[dummyIndex].SetTexture(syntheticCategory.projects[UnityEngine.Random.Range(0, syntheticCategory.projects.Length)].image);
					}
				}
			}
			else
			{
				RenderPlayerMenuProjectData projectData = imageObjects[offsetIndex].data as RenderPlayerMenuProjectData;
				if (projectData)
				{
					imageObjects[dummyIndex].SetTexture(projectData.image);
				}
			}
		}
	}

	public virtual RenderPlayerMenuSyntheticCategoryData GetRandomSyntheticCategory()
	{
		if(wall)
		{
			// Random.Range with int arguments excludes the maximum, so any category can be picked.
			// The array must not be empty.
			return wall.sceneData.syntheticCategories[UnityEngine.Random.Range(0, wall.sceneData.syntheticCategories.Length)];
		}

		return null;
	}
	
	public virtual void SetToBase(Menu3DImageBase imageObject)
	{
		// Places the object at its base position's origin with no local rotation and a fixed local
		// scale of 3.
		imageObject.transform.parent = imageObject.imageBasePosition.transform;
		imageObject.transform.localPosition = Vector3.zero;
		imageObject.transform.localRotation =  Quaternion.identity;
		imageObject.transform.localScale =  Vector3.one * 3;
	}

	/// <summary>
	/// Wraps only once, so it holds for indexes in [-length, 2*length), which covers every call
	/// SwitchDatas makes. Example: with length 5, -1 gives 4 and 5 gives 0.
	/// </summary>
	public virtual int GetModIndex(int index, int length)
	{
		// Index modulo, adds length to wrap up the negatives and subtract length to wrap up the overflow.  
		if(index < 0)
		{
			index += length;
		}
		else if(index >= length)
		{
			index -= length;
		}
		return index;
	}

	public virtual void SetWall(Menu3DWall _wall)
	{
		wall = _wall;
	}
	
	public virtual void AddElement(Menu3DElement element)
	{
		// Ignored until a manager is set, and for a null element.
		if (manager && element)
		{
			elements = elements.Concat(new Menu3DElement[] { element }).ToArray();
		}
	}

	public virtual void AddData(RenderPlayerMenuData data)
	{
		if (manager && data)
		{
			datas = datas.Concat(new RenderPlayerMenuData[] { data }).ToArray();
		}
	}

	public virtual void AddImageObject(Menu3DImageBase imageObject)
	{
		if (manager && imageObject)
		{
			imageObject.SetRow(this);
			imageObjects = imageObjects.Concat(new Menu3DImageBase[] { imageObject }).ToArray();

			// A base position is appended only when the object has one.
			if (imageObject.imageBasePosition)
			{
				imageObjectBasePositions = imageObjectBasePositions.Concat(new Menu3DImageBasePosition[] { imageObject.imageBasePosition }).ToArray();
			}
		}
	}

	public virtual void Reset()
	{
		int i = 0;

		elements = new Menu3DElement[0];
		datas = new RenderPlayerMenuData[0];
		// DestroyImmediate removes objects at once, which also works in edit mode where this
		// component runs. Entries that are already null are skipped.
		for (i = 0; i < imageObjects.Length; i++)
		{
			if (imageObjects[i])
			{
				DestroyImmediate(imageObjects[i].gameObject);
			}
		}
		for (i = 0; i < imageObjectBasePositions.Length; i++)
		{
			if (imageObjectBasePositions[i])
			{
				DestroyImmediate(imageObjectBasePositions[i].gameObject);
			}
		}
		imageObjects = new Menu3DImageBase[0];
		imageObjectBasePositions = new Menu3DImageBasePosition[0];
	}
	
	/// <summary>
	/// Returns the slot closest to the camera by plain absolute difference, -1 when there are no
	/// slots, or 0 when there is no active camera.
	/// </summary>
	public virtual int GetRootIndex()
	{
		int i = 0;

		if (activeMenu3DCamera)
		{
			int returnIndex = -1;
			float smallestRailDifference = Mathf.Infinity;
			float cameraLocation = manager.GetModuloIndex(activeMenu3DCamera.railSegmentIndex, activeMenu3DCamera.railCurve.data.curveSegmentPoints.Length);

			for (i = 0; i < segmentIndexes.Length; i++)
			{
				float testResult = Mathf.Abs(cameraLocation - segmentIndexes[i]);
				if (testResult < smallestRailDifference)
				{
					returnIndex = i;
					smallestRailDifference = testResult;
				}
			}

			return returnIndex;
		}
		return 0;
	}
	
	public virtual void UpdateImageObjects()
	{
		int i = 0;
		float totalLength = 0;
		// Prepare segments if the wall exists etc.
		
		if (wall && wall.curve)
		{
			// One length per curve segment, with the last one closing back to the first point.
			segmentLengths = new float[0];

			for (i = 0; i < wall.curve.data.curveSegmentPoints.Length; i++)
			{
				int nextIndex = i + 1;
				if (nextIndex >= wall.curve.data.curveSegmentPoints.Length)
				{
					nextIndex = 0;
				}

				float tmpLength = (wall.curve.data.curveSegmentPoints[nextIndex] - wall.curve.data.curveSegmentPoints[i]).magnitude;
				segmentLengths = segmentLengths.Concat(new float[] { tmpLength }).ToArray();
				totalLength += tmpLength;
			}

			float nextStartingLength = positionOffset.x;
			segmentIndexes = new float[0];

			// Spacing between images is the product of the prototype's three x scales plus the
			// wall's gap.
			float imagePreviewWidth = manager.data.settings.imagePreviewPrototype.transform.localScale.x * manager.data.settings.imagePreviewPrototype.imagePlane.transform.localScale.x * manager.data.settings.imagePreviewPrototype.imagePlane.transform.parent.localScale.x + wall.GetGapUnitSize();
			int startIndex = 0;
			float currentLength = 0;
			// Walks the curve adding segment lengths and records a fractional index each time a
			// full spacing has been covered. It wraps past the last segment while images remain.
			// Example: segments of 4, spacing 3 and offset 0 give 0.75, 1.5 and 2.25, that is 3, 6
			// and 9 units along.
			while (segmentIndexes.Length < imageObjects.Length)
			{
				if (startIndex >= segmentLengths.Length)
				{
					startIndex = 0;
				}
				int endIndex = startIndex - 1;
				if (endIndex < 0)
				{
					endIndex = segmentLengths.Length - 1;
				}

				if (nextStartingLength >= imagePreviewWidth)
				{
					// endIndex is the segment just added, so the fraction is how far into it the
					// spacing ends. Both running lengths are then measured from the new image.
					float fractionalLength = (imagePreviewWidth - currentLength) / segmentLengths[endIndex];
					float interpolatedLength = endIndex + fractionalLength;
					segmentIndexes = segmentIndexes.Concat(new float[] { interpolatedLength }).ToArray();
					nextStartingLength -= imagePreviewWidth;
					currentLength -= imagePreviewWidth;
				}
				else
				{
					currentLength = nextStartingLength;
					nextStartingLength += segmentLengths[startIndex];
					startIndex += 1;
				}
			}
	
			usedSegmentIndexes = new int[segmentIndexes.Length];
			usedSegmentElements = new Menu3DImageBase[segmentIndexes.Length];
			for (i = 0; i < usedSegmentIndexes.Length; i++)
			{
				usedSegmentIndexes[i] = -1; // Originally, these sections are set to default 0, however it is guessing that the imagePreview in question has the number zero, so they are reset to -1, this is the parameter for filtering the display, so when the direction changes the previews will be removed
			}

			int rootIndex = GetRootIndex();
			// Set the new rail positions
			int j = 0;
			int rightSearchIndex = rootIndex;
			int leftSearchIndex = rootIndex - 1;
			int rightReverseSearchIndex = rootIndex;
			int leftReverseSearchIndex = rootIndex - 1;

			// Hands out slots alternately to the right and left of rootIndex, so objects near the
			// camera keep nearby slots. Example: with 5 objects and root 2, the order is 2, 1, 3,
			// 0, 4. A hidden object is still positioned but does not advance its side's slot, so
			// the next visible one takes the same slot.
			while (j < imageObjects.Length)
			{
				if (rightSearchIndex >= segmentIndexes.Length)
				{
					rightSearchIndex = 0;
				}
				if (rightReverseSearchIndex >= segmentIndexes.Length)
				{
					rightReverseSearchIndex = 0;
				}
				if (leftSearchIndex < 0)
				{
					leftSearchIndex = segmentIndexes.Length - 1;
				}

				if (leftReverseSearchIndex < 0)
				{
					leftReverseSearchIndex = segmentIndexes.Length - 1;
				}
				// During play, moves animate over transitionLength; in edit mode they jump at
				// once.
				imageObjects[rightSearchIndex].SetCurveSegmentIndex(segmentIndexes[rightReverseSearchIndex], Application.isPlaying ? transitionLength : 0);
				if (!imageObjects[rightSearchIndex].hidden)
				{
					usedSegmentIndexes[rightReverseSearchIndex] = rightSearchIndex;
					usedSegmentElements[rightReverseSearchIndex] = imageObjects[rightSearchIndex];
					rightReverseSearchIndex += 1;
				}
				rightSearchIndex += 1;

				j += 1;
				if (j >= imageObjects.Length)
				{
					break;
				}
				imageObjects[leftSearchIndex].SetCurveSegmentIndex(segmentIndexes[leftReverseSearchIndex], Application.isPlaying ? transitionLength : 0);
				if (!imageObjects[leftSearchIndex].hidden)
				{
					usedSegmentIndexes[leftReverseSearchIndex] = leftSearchIndex;
					usedSegmentElements[leftReverseSearchIndex] = imageObjects[leftSearchIndex];
					leftReverseSearchIndex -= 1;
				}
				leftSearchIndex -= 1;
				
				j += 1;
				if (j >= imageObjects.Length)
				{
					break;
				}
			}
		}
	}

	public virtual Vector3 GetImageObjectPosition(Menu3DImageBasePosition imageObjectPosition, float segmentIndex)
	{
		return GetVectorByFloatIndex(wall.curve.data.curveSegmentPoints, segmentIndex) + imageObjectPosition.transform.up * positionOffset.y + imageObjectPosition.transform.forward * positionOffset.z;
	}

	public virtual Quaternion GetImageObjectRotation(Menu3DImageBasePosition imageObjectPosition, float segmentIndex)
	{
		Vector3 tmpTangent = new Vector3();
		// A central difference of half a segment each way estimates the tangent. Below 0.5, a
		// forward difference keeps the index non-negative, since GetVectorByFloatIndex only wraps
		// indexes at or above the length.
		if (segmentIndex >= 0.5f)
		{
			tmpTangent = GetVectorByFloatIndex(wall.curve.data.curveSegmentPoints, segmentIndex + 0.5f)
					   - GetVectorByFloatIndex(wall.curve.data.curveSegmentPoints, segmentIndex - 0.5f);
		}
		else
		{
			tmpTangent = GetVectorByFloatIndex(wall.curve.data.curveSegmentPoints, segmentIndex + 0.5f)
					   - GetVectorByFloatIndex(wall.curve.data.curveSegmentPoints, segmentIndex);
		}

		// With facingCenterStrength 0, the curve normal is used alone; otherwise the up axis
		// scaled by positionOffset.y and that strength tilts it.
		Vector3 normal = GetVectorByFloatIndex(wall.curve.data.curveSegmentNormals, segmentIndex) + imageObjectPosition.transform.up * positionOffset.y * facingCenterStrength;
		Vector3 upVector = Vector3.Cross(tmpTangent, normal) * -1;
		// A zero normal gives no look direction, so identity is returned.
		if (normal != Vector3.zero)
		{
			Debug.DrawLine(imageObjectPosition.transform.position, imageObjectPosition.transform.position + normal.normalized * tmpTangent.magnitude, Color.red);
			return Quaternion.LookRotation(normal, upVector);
		}

		return Quaternion.identity;
	}

	public virtual void SetPositionOffset(Vector2 _positionOffset)
	{
		// z is left unchanged.
		positionOffset.x = _positionOffset.x;
		positionOffset.y = _positionOffset.y;
	}

	/// <summary>
	/// Blends the two points around a fractional index, wrapping the index and its successor on the
	/// closed point list. Example: with four points, 3.25 blends points 3 and 0 at 0.25, and 4.5
	/// becomes 0.5. Negative indexes are not wrapped.
	/// </summary>
	public virtual Vector3 GetVectorByFloatIndex(Vector3[] vectors, float index)
	{
		while (index >= vectors.Length)
		{
			index -= vectors.Length;
		}

		float integerIndex = Mathf.Floor(index);
		int otherIntegerIndex = Mathf.FloorToInt(integerIndex + 1);

		while (otherIntegerIndex >= vectors.Length)
		{
			otherIntegerIndex -= vectors.Length;
		}

		float inBetweenIndex = index - integerIndex;
		Vector3 b = vectors[otherIntegerIndex];
		Vector3 a = vectors[Mathf.FloorToInt(integerIndex)];

		return Vector3.Lerp(a, b, inBetweenIndex);
	}
}
