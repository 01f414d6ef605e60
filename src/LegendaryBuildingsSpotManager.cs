/*
 * Places a row of selectable spots on a globe and drives a book display for whichever spot is
 * chosen. Awake gathers the spots, sorts them by stored orbit yaw into spotOrder, and fills a
 * name-to-content table. Each frame Update builds an arc of points facing the spot under the
 * camera, turns clicks and step requests into a spot selection, and moves the orbit camera to the
 * chosen spot. UpdateDistance ranks spots by distance along that arc. It then runs the book's
 * shrink, page-turn and enlarge sequence and scales the spot markers. DoClick and
 * StepBack/StepForward only set flags or indices, which the next Update acts on.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

[Serializable]
[ExecuteInEditMode]
public class LegendaryBuildingsSpotManager : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	/// <summary>
	/// Filled from spotParent in Awake only when left empty in the inspector.
	/// </summary>
	public LegendaryBuildingsSpotData[] spots = new LegendaryBuildingsSpotData[0];
	public string spotName = "jelolo_plane";

	public Transform spotParent;

	public Transform axisReference;
	public float radius = 1.0f;
	public int segmentCount = 24;
	/// <summary>
	/// Half-circle of sample points, resized to segmentCount in Awake and recomputed each Update.
	/// </summary>
	public Vector3[] arcPoints = new Vector3[0];

	public Animation bookPageAnimation;

	public Animation bookObjectAnimation;

	public AnimationClip bookEnlarge;

	public AnimationClip bookShrink;

	public float minimumScale = 0.15f;
	public float maximumScale = 0.4f;

	public float cameraOrbitEulerAnglesX = 0;

	public float absOrbitMaximumY = 0;
	public float absOrbitMinimumY = 0;

	public Transform zoomTarget;

	public PathCurve zoomTargetCurve;

	public float zoomTargetInterpolation = 0;

	public AnimationCurve cameraZoomSpotScaleCurve = new AnimationCurve();

	public float spotScale = 1;

	public float spotScaleLerpSpeed = 10.0f;

	/// <summary>
	/// Stepping order: each entry is an index into spots, sorted by ascending orbit yaw; spotIndex
	/// is a position in this array, not a spots index.
	/// </summary>
	public int[] spotOrder = new int[0];

	protected int lastClosestSpotIndex = -1;
	protected int closestSpotIndex = -1;

	/// <summary>
	/// Spot whose book is currently shown; differs from selectedSpotIndex while a book transition
	/// is pending.
	/// </summary>
	protected int lastSelectedSpotIndex = -1;
	protected int selectedSpotIndex = -1;

	protected int closestArcPointIndex = -1;

	/// <summary>
	/// Starts at 0, so a spotIndex of 0 counts as already applied until ResetLastSpotIndex sets -1.
	/// </summary>
	protected int lastSpotIndex;

	protected float minimumDistance = 0.0f;
	protected float currentDistance = 0.0f;

	protected kCameraControl currentCamera;
	protected kCameraOrbit cameraOrbit;

	public SkinnedMeshRenderer fromPageA;
	public SkinnedMeshRenderer fromPageB;

	public SkinnedMeshRenderer toPageA;
	public SkinnedMeshRenderer toPageB;

	public kModifiedInput inputCamera;

	public Camera modifiedInputCamera;

	public Collider globeCollider;

	protected RaycastHit hit;
	protected RaycastHit[] hits;

	protected Vector3 surfacePoint;
	protected Vector3 surfaceClickPoint;

	/// <summary>
	/// Set by DoClick on a globe hit and consumed by the next Update, which raycasts from the mouse
	/// position.
	/// </summary>
	protected bool surfaceClick;

	public bool stepBack;
	public bool stepForward;

	/// <summary>
	/// Position in spotOrder; StepBack increments it and StepForward decrements it, and Update
	/// wraps it into range.
	/// </summary>
	public int spotIndex = 0;

	/// <summary>
	/// Once true, UpdateDistance takes the selection from spotOrder[spotIndex] instead of from the
	/// nearest spot.
	/// </summary>
	public bool selectSpotBySteps = false;

	/// <summary>
	/// True between starting the shrink clip and its reaching full length, so the page swap waits
	/// for it.
	/// </summary>
	protected bool waitingForShrinking = false;

	protected bool playPageAnim = false;

	protected bool pageTurning = false;

	public TemplateEventSetButtonCorner setButtonCorner;
	public TemplateEventSetButtonCorner setButtonCornerHide;
	public TemplateEventSetButtonCorner setButtonCornerShow;

	public TemplateEventSetVisibility setBookColliderShow;
	public TemplateEventSetVisibility setBookColliderHide;

	public kCameraControl globeCamera;
	public kCameraControl bookCamera;

	public TemplateEvent bookCameraTemplateEventIn;
	public TemplateEvent bookCameraTemplateEventOut;

    		/// <summary>
    		/// Maps a spot's bookObject name to the WindowData content index; every bookObject name
    		/// must be a key for GetWindowDataIndex to succeed.
    		/// </summary>
    		private Dictionary<string, int> windowDataIndexTable;
    		private WindowData windowData;

	public virtual void Awake()
	{
		int i = 0;
		int j = 0;

		arcPoints = new Vector3[segmentCount];

		if (spotParent != null && spots.Length == 0)
		{
			// The true argument includes inactive children, so hidden spots are collected as well.
			foreach (Transform child in spotParent.GetComponentsInChildren(typeof(Transform), true))
			{
				if (child.name == spotName)
				{
					spots = spots.Concat(new LegendaryBuildingsSpotData[] { new LegendaryBuildingsSpotData(child, spotParent, bookObjectAnimation, this) }).ToArray();
				}
			}
		}

		if (inputCamera != null && modifiedInputCamera != null)
		{
			inputCamera.SetInputCameras(inputCamera.GetComponent<Camera>(), modifiedInputCamera);
		}

		// Builds spotOrder only at play time and only when none was assigned, so an inspector
		// order is kept.
		if (Application.isPlaying && spotOrder.Length == 0 && spots.Length != 0)
		{
			spotOrder = new int[spots.Length];

			for (i = 0; i < spotOrder.Length; i++)
			{
				// -1 marks free slots that AddIndexToArray fills in order.
				spotOrder[i] = -1;
			}

			// Wraps each stored yaw into [-180, 180] so the sort below runs west to east across
			// the seam, e.g. 200 becomes -160.
			for (i = 0; i < spots.Length; i++)
			{
				while (spots[i].cameraOrbitControlStateData.desiredX > 180.0f)
				{
					spots[i].cameraOrbitControlStateData.desiredX = spots[i].cameraOrbitControlStateData.desiredX - 360.0f;
				}

				while (spots[i].cameraOrbitControlStateData.desiredX < -180.0f)
				{
					spots[i].cameraOrbitControlStateData.desiredX = spots[i].cameraOrbitControlStateData.desiredX + 360.0f;
				}
			}

			// Selection sort: each pass takes the smallest yaw not yet placed. Yaws 10, 200, -30
			// normalize to 10, -160, -30 and give spotOrder [1, 2, 0]; equal yaws keep the lower
			// index first.
			for (i = 0; i < spots.Length; i++)
			{
				float minimumDesiredX = float.PositiveInfinity;
				int minimumDesiredXIndex = -1;

				for (j = 0; j < spots.Length; j++)
				{
					if (minimumDesiredX > spots[j].cameraOrbitControlStateData.desiredX && (IndexFoundInArray(j, spotOrder) == false))
					{
						minimumDesiredX = spots[j].cameraOrbitControlStateData.desiredX;
						minimumDesiredXIndex = j;
					}
				}

				spotOrder = AddIndexToArray(minimumDesiredXIndex, spotOrder);
			}
		}

        windowDataIndexTable = new Dictionary<string, int>();

        windowDataIndexTable.Add("burj_al_arab", 15);
        windowDataIndexTable.Add("feher_haz", 1);
        windowDataIndexTable.Add("tower_of_london", 26);
        windowDataIndexTable.Add("goldengate", 3);
        windowDataIndexTable.Add("bayterek", 17);
        windowDataIndexTable.Add("chichen_itza", 4);
        windowDataIndexTable.Add("pisa", 24);
        windowDataIndexTable.Add("szabadsag_szobor", 2);
        windowDataIndexTable.Add("kaaba", 12);
        windowDataIndexTable.Add("knosszoszi_palota", 22);
        windowDataIndexTable.Add("salamon_temploma", 9);
        windowDataIndexTable.Add("vaszilij_blazsennij_szekesegyhaz", 30);
        windowDataIndexTable.Add("kinai_nagy_fal", 11);
        windowDataIndexTable.Add("eiffel_torony", 29);
        windowDataIndexTable.Add("sydney_operahaz", 18);
        windowDataIndexTable.Add("namdemun", 13);
        windowDataIndexTable.Add("taj_mahal", 16);
        windowDataIndexTable.Add("piramisok", 0);
        windowDataIndexTable.Add("stonehenge", 19);
        windowDataIndexTable.Add("sztupa", 10);
        windowDataIndexTable.Add("tenochtitlan", 5);
        windowDataIndexTable.Add("brandenburgi_kapu", 28);
        windowDataIndexTable.Add("colosseum", 21);
        windowDataIndexTable.Add("hagia_sophia", 25);
        windowDataIndexTable.Add("nagy_karoly_palotaja", 27);
        windowDataIndexTable.Add("macchu_picchu", 6);
        windowDataIndexTable.Add("mukene", 23);
        windowDataIndexTable.Add("babilon", 8);
        windowDataIndexTable.Add("himedji", 14);
        windowDataIndexTable.Add("acropolis", 20);
        windowDataIndexTable.Add("moai", 7);
	}

	/// <summary>
	/// Writes index into the first -1 slot in place and returns the same array; with no free slot
	/// the array is unchanged.
	/// </summary>
	public virtual int[] AddIndexToArray(int index, int[] array)
	{
		int i = 0;

		for (i = 0; i < array.Length; i++)
		{
			if (array[i] == -1)
			{
				array[i] = index;

				break;
			}
		}

		return array;
	}

	public virtual bool IndexFoundInArray(int index, int[] array)
	{
		int i = 0;

		for (i = 0; i < array.Length; i++)
		{
			if (index == array[i])
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the position of index in array, or -1 when absent.
	/// </summary>
	public virtual int FindIndexInArray(int index, int[] array)
	{
		int i = 0;

		for (i = 0; i < array.Length; i++)
		{
			if (index == array[i])
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Runs in edit mode too, but only the arc and the zoom target are updated outside play mode.
	/// </summary>
	public virtual void Update()
	{
		int i = 0;

		if (axisReference != null)
		{
			for (i = 0; i < arcPoints.Length; i++)
			{
				// Pitches forward from -90 to just under +90 degrees about axisReference. With 24
				// segments the step is 7.5 degrees, so point 12 lies straight ahead and point 23
				// sits at 82.5.
				arcPoints[i] = axisReference.position + axisReference.rotation * Quaternion.Euler(((float)i + 0.0f) / ((float)arcPoints.Length) * 180.0f - 90.0f, 0, 0) * Vector3.forward * radius;
			}

			for (i = 0; i < arcPoints.Length - 1; i++)
			{
				Debug.DrawLine(arcPoints[i], arcPoints[i + 1], Color.red);
			}
		}

		if (Application.isPlaying)
		{
			currentCamera = k.cameraManager.GetCurrentCamera();

			if (currentCamera != null && currentCamera.target != null)
			{
				// Falls back to the camera position when the view ray misses the globe.
				surfacePoint = currentCamera.transform.position;

				if (globeCollider != null)
				{
					hits = Physics.RaycastAll(currentCamera.transform.position, currentCamera.transform.forward, float.PositiveInfinity, currentCamera.GetComponent<Camera>().cullingMask);

					// If the globe collider appears more than once, the last matching entry in
					// hits is kept.
					for (i = 0; i < hits.Length; i++)
					{
						if (hits[i].collider == globeCollider)
						{
							surfacePoint = hits[i].point;
						}
					}
				}

				if (surfaceClick == true)
				{
					hits = Physics.RaycastAll(currentCamera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), float.PositiveInfinity, currentCamera.GetComponent<Camera>().cullingMask);

					for (i = 0; i < hits.Length; i++)
					{
						if (hits[i].collider == globeCollider)
						{
							surfaceClickPoint = hits[i].point;
						}
					}

					minimumDistance = float.PositiveInfinity;

					// Picks the spot anchor nearest the click, skipping spots on layers the
					// current camera does not render. If none qualify, selectedSpotIndex keeps its
					// old value.
					for (i = 0; i < spots.Length; i++)
					{
						currentDistance = Vector3.Distance(surfaceClickPoint, spots[i].anchor.position);

						if (currentDistance < minimumDistance && k.cameraManager.IsLayerOnLayerMask(spots[i].root.gameObject.layer, currentCamera.GetComponent<Camera>().cullingMask))
						{
							minimumDistance = currentDistance;

							selectedSpotIndex = i;
						}
					}

					// Keeps the stepping position in line with the clicked spot, so the later step
					// logic flies the camera there.
					spotIndex = FindIndexInArray(selectedSpotIndex, spotOrder);

					if (setButtonCorner != null)
					{
						setButtonCorner.StartEvent();
					}

					Debug.Log(gameObject.name + " - " + "selectedSpotIndex = " + selectedSpotIndex + ";");

					surfaceClick = false;
				}

                Debug.DrawLine(globeCollider.transform.position, surfaceClickPoint, Color.red);

				// Aims the arc toward the point under the camera, so UpdateDistance measures spots
				// relative to the current view.
				axisReference.rotation = Quaternion.LookRotation(surfacePoint - axisReference.position, axisReference.parent.up);

				cameraOrbit = currentCamera.gameObject.GetComponent<kCameraOrbit>();

				if (cameraOrbit != null)
				{
					// Normalizes the camera's zoom distance, e.g. min 2, max 10 and distance 6
					// give 0.5, then maps it through the curve. The value is not clamped.
					float cameraInterpolation = (Vector3.Distance(cameraOrbit.transform.position, cameraOrbit.target.position) - cameraOrbit.zoomPositionMinimum) / (cameraOrbit.zoomPositionMaximum - cameraOrbit.zoomPositionMinimum);

					spotScale = cameraZoomSpotScaleCurve.Evaluate(cameraInterpolation);
				}

				UpdateDistance();
			}
		}

		// cameraOrbit is the value cached by the play-mode block, so in edit mode it holds
		// whatever was last fetched.
		if (zoomTarget != null && zoomTargetCurve != null && cameraOrbit != null)
		{
			cameraOrbitEulerAnglesX = cameraOrbit.transform.localEulerAngles.x;

			// localEulerAngles.x is in [0, 360), so pitches above 180 are shifted to negative
			// values, e.g. 350 becomes -10.
			if (cameraOrbitEulerAnglesX > 180.0f)
			{
				cameraOrbitEulerAnglesX -= 360.0f;
			}

			if (cameraOrbitEulerAnglesX < -180.0f)
			{
				cameraOrbitEulerAnglesX += 180.0f;
			}

			absOrbitMinimumY = cameraOrbit.GetAbsOrbitMinimumY();
			absOrbitMaximumY = cameraOrbit.GetAbsOrbitMaximumY();

			// With min -10, max 50 and pitch 20 this gives 0.5. A zero range yields NaN or
			// infinity, which the range check below rejects.
			zoomTargetInterpolation = (cameraOrbitEulerAnglesX - absOrbitMinimumY) / (absOrbitMaximumY - absOrbitMinimumY);

			if (float.IsNaN(zoomTargetInterpolation) == false && zoomTargetInterpolation >= 0 && zoomTargetInterpolation <= 1)
			{
			zoomTarget.position = zoomTargetCurve.interpolation.GetPosition(zoomTargetInterpolation);
			}
		}

		if (cameraOrbit != null && cameraOrbit.transform == globeCamera.transform)
		{
			for (i = 0; i < spots.Length; i++)
			{
				// Captures the live orbit state into the spot once, then clears the request.
				if (spots[i].setCameraOrbitControlStateData == true)
				{
					spots[i].cameraOrbitControlStateData.Set(cameraOrbit);
					spots[i].setCameraOrbitControlStateData = false;
				}

				// Reapplies the stored state every frame while this flag stays set.
				if (spots[i].useCameraOrbitControlStateData == true)
				{
					cameraOrbit.UseCameraOrbitControlStateData(spots[i].cameraOrbitControlStateData);
				}
			}

			if (spotOrder.Length != 0)
			{
				if (stepBack == true)
				{
					spotIndex++;

					stepBack = false;
				}

				if (stepForward == true)
				{
					spotIndex--;

					stepForward = false;
				}

				// Direction is taken before wrapping, so the hidden-spot search keeps moving the
				// way the user stepped.
				int spotIterationDirection = 0;

				if (spotIndex != lastSpotIndex)
				{
					if (spotIndex > lastSpotIndex)
					{
						spotIterationDirection = 1;
					}
					else
					{
						spotIterationDirection = -1;
					}

					// Wraps into [0, Length), e.g. with 5 spots, -1 becomes 4 and 5 becomes 0.
					while (spotIndex < 0)
					{
						spotIndex += spotOrder.Length;
					}

					spotIndex %= spotOrder.Length;

					if (IsSpotOnIndexVisible(spotIndex) == false)
					{
						// Walks up to twice the spot count in the same direction looking for a
						// spot the camera renders. If none is found, spotIndex stays where the
						// walk ended.
						for (int x = 0; x < (float)spots.Length * 2.0f; x++)
						{
							if (spotIterationDirection > 0)
							{
								spotIndex++;
							}
							else
							{
								spotIndex--;
							}

							while (spotIndex < 0)
							{
								spotIndex += spotOrder.Length;
							}

							spotIndex %= spotOrder.Length;

							if (IsSpotOnIndexVisible(spotIndex) == true)
							{
								Debug.Log("*** " + spotIndex + " " + spots[spotOrder[spotIndex]].name);

								break;
							}
						}
					}

					spotIndex %= spotOrder.Length;

					if (lastSpotIndex != spotIndex)
					{
						if (cameraOrbit != null && cameraOrbit.transform == globeCamera.transform)
						{
							// Flies the globe camera to the newly reached spot's stored orbit
							// state.
							cameraOrbit.UseCameraOrbitControlStateData(spots[spotOrder[spotIndex]].cameraOrbitControlStateData, true, false);
						}

						lastSpotIndex = spotIndex;
					}

                    				// WindowData is looked up once and cached. Its content index
                    				// is pushed only when the step position changes.
                    				if (windowData == null)
                    				{
                    				    windowData = FindObjectOfType<WindowData>();
                    				}

                    				if (windowData != null)
                    				{
                    				    windowData.contentIndex = GetWindowDataIndex(spots[spotOrder[spotIndex]]);
                    				}
                }
			}
		}
	}

	public virtual int GetWindowDataIndex(LegendaryBuildingsSpotData spot)
	{
		// Returns -1 for spots without a book object.
		int contentIndex = -1;

		if (spot.bookObject != null)
		{
		    contentIndex = windowDataIndexTable[spot.bookObject.name];
		}

		return contentIndex;
	}

		/// <summary>
		/// Takes a position in spotOrder, checks its bounds, and tests whether that spot's layer is
		/// in the current camera's culling mask.
		/// </summary>
		public virtual bool IsSpotOnIndexVisible(int spotIndex)
		{
			return spotIndex > -1 && spotIndex < spotOrder.Length && k.cameraManager.IsLayerOnLayerMask(spots[spotOrder[spotIndex]].root.gameObject.layer, currentCamera.GetComponent<Camera>().cullingMask);
		}

public virtual void StepBack()
	{
		stepBack = true;
	}

	public virtual void StepForward()
	{
		stepForward = true;
	}

	/// <summary>
	/// Forces the next Update to treat the current spotIndex as new, so the camera and window data
	/// are applied again.
	/// </summary>
	public virtual void ResetLastSpotIndex()
	{
		lastSpotIndex = -1;
	}

	public virtual void UpdateDistance()
	{
		int i = 0;
		int j = 0;

		minimumDistance = float.PositiveInfinity;

		// Finds the arc point nearest the point under the camera.
		for (j = 0; j < arcPoints.Length; j++)
		{
			currentDistance = Vector3.Distance(surfacePoint, arcPoints[j]);

			if (currentDistance < minimumDistance)
			{
				minimumDistance = currentDistance;

				closestArcPointIndex = j;
			}
		}

		// Each spot's distance is the shortest route from its anchor to an arc point, then
		// straight to the closest arc point. This uses chord distances, not arc length.
		for (i = 0; i < spots.Length; i++)
		{
			minimumDistance = float.PositiveInfinity;

			for (j = 0; j < arcPoints.Length; j++)
			{
				currentDistance = Vector3.Distance(spots[i].anchor.position, arcPoints[j]);
				currentDistance += Vector3.Distance(arcPoints[closestArcPointIndex], arcPoints[j]);

				if (currentDistance < minimumDistance)
				{
					minimumDistance = currentDistance;
				}
			}

			spots[i].distance = minimumDistance;

			// Rebuilds the inspector label as root name, distance and book name. It adds " *" when
			// orbit state is stored and again when both page materials are set; this needs
			// bookObject to be non-null.
			spots[i].name = spots[i].root.name;

			spots[i].name = spots[i].name + " - ";

			spots[i].name += spots[i].distance;

			spots[i].name = spots[i].name + " - ";
			spots[i].name = spots[i].name + spots[i].bookObject.name;

			spots[i].name = spots[i].name + ((spots[i].cameraOrbitControlStateData.IsSet() == true) ? " *" : "");
			spots[i].name = spots[i].name + ((spots[i].materialA != null && spots[i].materialB != null) ? " *" : "");
		}

		if (closestSpotIndex > -1 && closestArcPointIndex > -1)
		{
			Debug.DrawLine(spotParent.transform.position, arcPoints[closestArcPointIndex], Color.green);

			Debug.DrawLine(arcPoints[closestArcPointIndex], spots[closestSpotIndex].anchor.position, Color.green);
		}

		// Step or click selection overrides proximity. Otherwise only the highlighted spot follows
		// distance, with ties going to the lower index, and selectedSpotIndex is left unchanged.
		if (selectSpotBySteps == true && spotIndex > -1)
		{
			closestSpotIndex = spotOrder[spotIndex];

			selectedSpotIndex = spotOrder[spotIndex];
		}
		else
		{
			minimumDistance = float.PositiveInfinity;

			for (i = 0; i < spots.Length; i++)
			{
				if (spots[i].distance < minimumDistance)
				{
					minimumDistance = spots[i].distance;
					closestSpotIndex = i;
				}
			}
		}

		// The page counts as turning only while its clip time lies strictly between zero and the
		// clip length.
		if (bookPageAnimation.isPlaying == true && bookPageAnimation[(bookPageAnimation.clip.name)].time > 0.0f)
		{
			if (bookPageAnimation[(bookPageAnimation.clip.name)].time >= bookPageAnimation[(bookPageAnimation.clip.name)].length)
			{
				pageTurning = false;
			}
			else
			{
				pageTurning = true;
			}
		}
		else
		{
			pageTurning = false;
		}

		// Book transition state machine: a change of selection first shrinks the current book,
		// then swaps pages and enlarges the new one. Nothing starts while a page is still turning.
		if ((lastSelectedSpotIndex != selectedSpotIndex || waitingForShrinking == true) && pageTurning == false)
		{
			// With no previous book shown, the page swap starts at once without a shrink.
			if (lastSelectedSpotIndex > -1)
			{
				if (waitingForShrinking == false)
				{
					waitingForShrinking = true;

					bookObjectAnimation[bookEnlarge.name].enabled = false;
					bookObjectAnimation[bookEnlarge.name].time = 0.0f;
					bookObjectAnimation[bookEnlarge.name].speed = 0.0f;
					bookObjectAnimation[bookEnlarge.name].weight = 0.0f;

					bookObjectAnimation.clip = bookShrink;

					bookObjectAnimation[bookShrink.name].enabled = true;
					bookObjectAnimation[bookShrink.name].time = 0.0f;
					// Shrink runs at triple speed from the start while enlarge is disabled and
					// weighted out.
					bookObjectAnimation[bookShrink.name].speed = 3.0f;
					bookObjectAnimation[bookShrink.name].weight = 1.0f;

					HideArrows();

					playPageAnim = false;
				}
			}
			else
			{
				playPageAnim = true;
			}

			// Only once the shrink clip has reached its length does the page swap proceed; until
			// then waitingForShrinking keeps re-entering this branch.
			if (waitingForShrinking == true && bookObjectAnimation[bookObjectAnimation.clip.name].time >= bookObjectAnimation[bookObjectAnimation.clip.name].length && bookObjectAnimation.clip == bookShrink)
			{
				playPageAnim = true;
				waitingForShrinking = false;
			}

			if (playPageAnim == true)
			{
				if (fromPageA != null && fromPageB != null)
				{
					// From-pages show the previously selected spot's materials and to-pages the
					// new one's, so the page turn shows the change.
					if (lastSelectedSpotIndex > -1)
					{
						fromPageA.material = spots[lastSelectedSpotIndex].materialA;
						fromPageB.material = spots[lastSelectedSpotIndex].materialB;
					}
				}

				if (toPageA != null && toPageB != null)
				{
					if (selectedSpotIndex > -1)
					{
						toPageA.material = spots[selectedSpotIndex].materialA;
						toPageB.material = spots[selectedSpotIndex].materialB;
					}
				}

				// Exactly the selected spot's book object and text are shown; all others are
				// hidden.
				for (i = 0; i < spots.Length; i++)
				{
					if (i != selectedSpotIndex)
					{
						spots[i].bookObject.SetActive(false);

						if (spots[i].text != null)
						{
							spots[i].text.SetVisible(false);
						}
					}
					else
					{
						spots[i].bookObject.SetActive(true);

						if (spots[i].text != null)
						{
							spots[i].text.SetVisible(true);
						}
					}
				}

				bookPageAnimation.Play();
				bookPageAnimation[bookPageAnimation.clip.name].time = 0.0f;

				bookObjectAnimation[bookShrink.name].enabled = false;
				bookObjectAnimation[bookShrink.name].time = 0.0f;
				bookObjectAnimation[bookShrink.name].speed = 0.0f;
				bookObjectAnimation[bookShrink.name].weight = 0.0f;

				bookObjectAnimation.clip = bookEnlarge;

				bookObjectAnimation[bookEnlarge.name].enabled = true;
				bookObjectAnimation[bookEnlarge.name].time = 0.0f;
				bookObjectAnimation[bookEnlarge.name].speed = 1.0f;
				bookObjectAnimation[bookEnlarge.name].weight = 1.0f;
				bookObjectAnimation.Play();

				// Recording the selection here ends the transition until selectedSpotIndex changes
				// again.
				lastSelectedSpotIndex = selectedSpotIndex;

				playPageAnim = false;
			}
		}

		// Fires once after enlarge completes: setting its speed to 0 stops the test from matching
		// again. Arrows appear only when more than one spot is visible, otherwise just the book
		// collider.
		if (bookObjectAnimation[bookObjectAnimation.clip.name].speed > 0.0f && bookObjectAnimation[bookObjectAnimation.clip.name].time >= bookObjectAnimation[bookObjectAnimation.clip.name].length && bookObjectAnimation.clip == bookEnlarge)
		{
            		if (MultipleSpotsVisible())
			{
				ShowArrows();
			}
			else
			{
				ShowBookCollider();
			}

			bookObjectAnimation[bookObjectAnimation.clip.name].speed = 0.0f;
		}

		for (i = 0; i < spots.Length; i++)
		{
			if (i != closestSpotIndex)
			{
					spots[i].scale = minimumScale;
			}
			else
			{
					spots[i].scale = maximumScale;
			}
		}

		for (i = 0; i < spots.Length; i++)
		{
			// Eases each marker toward its target. With deltaTime 0.016 and speed 10 the step
			// factor is 0.16, so 0.15 moves toward 0.4 to about 0.19. The zoom curve value then
			// scales the result.
			spots[i].lerpedScale = Mathf.Lerp(spots[i].lerpedScale, spots[i].scale, Time.deltaTime * spotScaleLerpSpeed);

			spots[i].root.localScale = Vector3.one * spots[i].lerpedScale * spotScale;
		}
	}

	public virtual bool MultipleSpotsVisible()
	{
		int i = 0;

		int spotCount = 0;

		// Iterates spotOrder positions, which covers each spot once when spotOrder holds every
		// spot index exactly once. Returns as soon as a second visible spot is counted.
		for (i = 0; i < spots.Length; i++)
		{
			if(IsSpotOnIndexVisible(i) == true)
			{
				spotCount++;
			}

			if(spotCount > 1)
			{
				return true;
			}
		}

		return false;
	}

	public virtual void HideArrows()
	{
		Debug.Log(gameObject.name + " - " + "HideArrows");

		if (setButtonCornerHide != null)
		{
			setButtonCornerHide.StartEvent();
		}

		// Hiding the arrows also hides the book collider; ShowArrows shows both again.
		HideBookCollider();
    }

	public virtual void ShowArrows()
	{
		Debug.Log(gameObject.name + " - " + "ShowArrows");

		if (setButtonCornerShow != null)
		{
			setButtonCornerShow.StartEvent();
		}

		ShowBookCollider();
	}

	public virtual void ShowBookCollider()
	{
		if (setBookColliderShow != null)
		{
			setBookColliderShow.StartEvent();
		}
	}

	public virtual void HideBookCollider()
	{
		if (setBookColliderHide != null)
		{
			setBookColliderHide.StartEvent();
		}
	}

	/// <summary>
	/// Toggles the book camera: fires the out event while it is enabled and the in event while it
	/// is disabled.
	/// </summary>
	public virtual void BookClick(object[] _params)
	{
		if (bookCamera != null)
		{
			if (bookCamera.enabled == true && bookCameraTemplateEventOut != null)
			{
				bookCameraTemplateEventOut.StartEvent();
			}

			if (bookCamera.enabled == false && bookCameraTemplateEventIn != null)
			{
				bookCameraTemplateEventIn.StartEvent();
			}
		}
	}

	public virtual void DoClick(object[] _params)
	{
		int i = 0;

		// Expects the clicked GameObject as the first parameter.
		GameObject uGUI = _params[0] as GameObject;

		if (uGUI == globeCollider.gameObject)
		{
			// Globe hits are only flagged here. Update resolves them with a mouse ray on its next
			// frame.
			surfaceClick = true;
		}
		else
		{
			for (i = 0; i < spots.Length; i++)
			{
				if (uGUI == spots[i].collider.gameObject)
				{
					selectedSpotIndex = i;

					// Besides flying the camera directly, this makes spotIndex differ from
					// lastSpotIndex. The next Update then reruns the step block and refreshes
					// WindowData.
					spotIndex = FindIndexInArray(i, spotOrder);

					if (setButtonCorner != null)
					{
						setButtonCorner.StartEvent();
					}

					selectSpotBySteps = true;

					if (cameraOrbit != null && cameraOrbit != null && cameraOrbit.transform == globeCamera.transform)
					{
						cameraOrbit.UseCameraOrbitControlStateData(spots[i].cameraOrbitControlStateData, true, false);
					}

					Debug.Log("DoClick " + spots[i].name);

					break;
				}
			}
		}
	}
}
