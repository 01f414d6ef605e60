/*
 * Keeps secondary "parallel" and "view fade" cameras, plus extra animation clips, in step with a
 * main animated camera and its Animation, and prepares the data for cross-fading between camera
 * views. At play start it centres the fade GUITexture and sizes it to the screen. It also gives
 * each parallel camera a screen-sized render texture, which the fade texture then displays. Each
 * frame, while the animated camera is the current camera, it copies the main clip's speed and time
 * onto the parallel clips and then configures the secondary cameras; otherwise it switches them
 * off. Other methods create those cameras, manage transition segments and build time-smoothing
 * curves from camera travel distance. Those curve builders read the shared from/to fields that
 * UpdateInterpolationValues fills just before, and GetReferences lazily finds or creates the
 * linked objects that SetupCamera and camera creation rely on.
 */
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Because of ExecuteInEditMode, Start and Update also run in the editor, which is why both return
/// early or skip their work unless Application.isPlaying is true.
/// </summary>
[Serializable]
[ExecuteInEditMode]
public class AnimationCrossFadeManager : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	/// <summary>
	/// The Animation whose default clip (anim.clip) supplies the time and speed that every parallel
	/// clip is forced to follow in Update; GetReferences fills it from the AnimationLayerChange
	/// when left empty.
	/// </summary>
	public Animation anim = null;
	/// <summary>
	/// Update only synchronises clips and cameras while this camera is the one k.cameraManager
	/// reports as current; when it is not, all secondary cameras are disabled.
	/// </summary>
	public Camera animatedCamera = null;
	/// <summary>
	/// Parent for generated cameras, targets and the fade texture; CreateCamera creates it on first
	/// use under the animated camera's parent.
	/// </summary>
	public GameObject parallelParentObject = null;
	/// <summary>
	/// These three fields are the fallbacks used when there are no transition segments, or when a
	/// segment index is out of range or its segment is missing (see GetParallelCamera,
	/// GetViewFadeCamera and GetFadeTexture).
	/// </summary>
	public Camera viewFadeCamera = null;
	public Camera parallelCamera = null;
	public bool copyAnimatedCameraTransform = true;
	public GUITexture fadeTexture = null;

	/// <summary>
	/// Clips kept enabled on anim at the same time and speed as anim.clip, so they play layered on
	/// top of it; entries are matched by clip name when indexing anim.
	/// </summary>
	public AnimationClip[] parallelClips = new AnimationClip[0];

	public float fadeLength = 1;
	public AnimationCrossFadeByTransitionStruct transitionData = new AnimationCrossFadeByTransitionStruct();
	public AnimationCrossFadeByLayerChangeStruct layerChangeData = new AnimationCrossFadeByLayerChangeStruct();

	public AnimationAssembler animationAssembler = null;
	public GroupRenderSwitcher groupRenderSwitcher = null;

	/// <summary>
	/// Names given to objects generated by CreateCamera and CreateParallelCamera; the two postfixes
	/// are appended to the animated camera's name.
	/// </summary>
	private string parallelParentObjectName = "cameraViewFade";
	private string fadeTextureName = "view_fade_screen";
	private string parallelNamePostfix = "_parallel";
	private string viewFadeNamePostfix = "_viewFade";

	/// <summary>
	/// Holds only the most recently created render texture, because SetupRenderTexture overwrites
	/// it once per segment.
	/// </summary>
	private RenderTexture renderTexture = null;

	public AnimatedCameraFollowMethod animatedCameraFollowMethod;

	public static string version = "1.0.1";

	private int baseFrameRate = 60;

	private string DIALOG_TITLE = "Hátugye";
	private string DIALOG_MESSAGE = "Izti-bizti?";
	private string DIALOG_YES = "yupp";
	private string DIALOG_NO = "...naaaw";

	private bool addUpdateCullingMaskKeys = true;
	private bool animateCullingMaskByIndex = true;

	/// <summary>
	/// Camera controls cached by GetReferences, which fetches each one only while it is still unset
	/// and its camera exists.
	/// </summary>
	private kCameraControl animatedCameraControl = null;
	private kCameraControl viewFadeCameraControl = null;
	private kCameraControl parallelCameraControl = null;

	/// <summary>
	/// The fields from here down to the up vectors are the endpoints of two camera paths, "view"
	/// and "parallel", written by UpdateInterpolationValues and read by UpdateTransitionSmoothCurve
	/// right after each call.
	/// </summary>
	private int viewCameraCullingMask;
	/// <summary>
	/// viewCameraCullingMask is the from-camera's mask plus the fade texture's layer bit;
	/// fadeCameraCullingMask is the to-camera's mask unchanged.
	/// </summary>
	private int fadeCameraCullingMask;

	private Vector3 viewCameraPositionFrom = Vector3.zero;
	private Vector3 viewCameraPositionTo = Vector3.zero;
	private Vector3 viewTargetPositionFrom = Vector3.zero;
	private Vector3 viewTargetPositionTo = Vector3.zero;

	private Vector3 parallelCameraPositionFrom = Vector3.zero;
	private Vector3 parallelCameraPositionTo = Vector3.zero;
	private Vector3 parallelTargetPositionFrom = Vector3.zero;
	private Vector3 parallelTargetPositionTo = Vector3.zero;

	private float viewCameraNearClipPlaneFrom;
	private float viewCameraNearClipPlaneTo;

	private float parallelCameraNearClipPlaneFrom;
	private float parallelCameraNearClipPlaneTo;

	private float viewCameraFarClipPlaneFrom;
	private float viewCameraFarClipPlaneTo;

	private float parallelCameraFarClipPlaneFrom;
	private float parallelCameraFarClipPlaneTo;

	private float viewCameraFieldOfViewFrom;
	private float viewCameraFieldOfViewTo;

	private float parallelCameraFieldOfViewFrom;
	private float parallelCameraFieldOfViewTo;

	private Quaternion viewCameraRotationFrom;
	private Quaternion viewCameraRotationTo;

	private Quaternion parallelCameraRotationFrom;
	private Quaternion parallelCameraRotationTo;

	private Vector3 viewCameraFromDirectionUp;
	private Vector3 viewCameraToDirectionUp;
	private Vector3 parallelCameraFromDirectionUp;
	private Vector3 parallelCameraToDirectionUp;

	/// <summary>
	/// Scratch values reused by SetFaderPosition and AlignFaderToScreen, so they avoid allocating
	/// on each call.
	/// </summary>
	private Vector3 tempPos;

	private bool usingTranscendentalPaths;

	/// <summary>
	/// The from/to camera controls of the transition most recently passed to
	/// UpdateInterpolationValues.
	/// </summary>
	private kCameraControl currentFromCamera;
	private kCameraControl currentToCamera;

	/// <summary>
	/// Cached by UpdateTransformDebugger; the debug helpers do nothing while no TransformDebugger
	/// exists in the scene.
	/// </summary>
	private TransformDebugger transformDebugger;

	private Rect tempRect;

	private AnimationCurveStruct[] originalCurves = new AnimationCurveStruct[0];

	public virtual void Start()
	{
		// The order matters: the fader is centred and sized before SetupRenderTexture assigns the
		// new render textures to the same fade textures.
		if (Application.isPlaying)
		{
			SetFaderPosition();
			AlignFaderToScreen();
			SetupRenderTexture();
			if (layerChangeData.animLayerChange)
			{
				// The gate is a plain string comparison against "1.0.3"; only when it passes is
				// this manager's game object handed to the layer change object.
				if (AnimationLayerChange.version.CompareTo("1.0.3") >= 0)
				{
					layerChangeData.animLayerChange.crossfadeManager = gameObject;
				}
				else
				{
					Debug.LogWarning("AnimationLayerChange version 1.0.3 is needed!");
				}
			}
			if (k.events)
			{
				// Registers this game object with k.events as a broadcast receiver; the shown code
				// passes false as the third argument.
				k.events.AddToReceivers(gameObject, MessageSendingMethod.Broadcast, false);
			}
		}
	}

	public virtual void SetupRenderTexture()
	{
		// With no segments, index -1 makes the lookups fall back to this manager's own
		// parallelCamera and fadeTexture; otherwise each segment gets its own texture and the
		// fallbacks are not set up.
		if (transitionData.transitionSegments.Length == 0)
		{
			SetupRenderTexture(-1);
		}
		else
		{
			for (int i = 0; i < transitionData.transitionSegments.Length; i++)
			{
				SetupRenderTexture(i);
			}
		}
	}

	/// <summary>
	/// Builds a new screen-sized render texture with a 24-bit depth buffer for the chosen parallel
	/// camera and shows it through the matching fade texture. Nothing happens when that camera is
	/// missing; a missing fade texture still leaves the camera rendering into the texture.
	/// </summary>
	public virtual void SetupRenderTexture(int index)
	{
		Camera parallelCamera = GetParallelCamera(index);
		GUITexture fadeTexture = GetFadeTexture(index);
		if (parallelCamera)
		{
			RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.Default);
			parallelCamera.targetTexture = renderTexture;
			this.renderTexture = renderTexture;
			// QualitySettings.antiAliasing can be 0, which is why it is raised to at least 1, the
			// lowest sample count a RenderTexture accepts.
			renderTexture.antiAliasing = Mathf.Max(1, QualitySettings.antiAliasing);
			if (fadeTexture && renderTexture)
			{
				fadeTexture.texture = renderTexture;
			}
		}
	}

	public virtual void OnCreateClipDone()
	{
		// Seeds parallelClips with the assembler's clip only when the list is empty, so an
		// existing list is never extended here and the result is a one-element array.
		if (animationAssembler && parallelClips.Length == 0)
		{
			// The new AnimationClip[0].Concat(...).ToArray() pattern used throughout this class
			// appends to an array by building a new one.
			parallelClips = new AnimationClip[0].Concat(parallelClips).Concat(new AnimationClip[1] { animationAssembler.clip }).ToArray();
		}
	}

	/// <summary>
	/// Turns on the named state of anim and sets its speed, time and full weight; clipName must
	/// name a state that exists in that Animation.
	/// </summary>
	public virtual void ApplyAnimationState(Animation anim, string clipName, float speed, float time)
	{
		anim[clipName].enabled = true;
		anim[clipName].speed = speed;
		anim[clipName].time = time;
		anim[clipName].weight = 1;
	}

	public virtual void DisableCameras()
	{
		// The casts to bool use Unity's object truthiness, so a destroyed camera is skipped just
		// like a null reference.
		if ((bool)animatedCamera)
		{
			animatedCamera.enabled = false;
		}
		if ((bool)parallelCamera)
		{
			parallelCamera.enabled = false;
		}
		if ((bool)viewFadeCamera)
		{
			viewFadeCamera.enabled = false;
		}
		// Besides the three fallback cameras, every segment's view fade and parallel cameras are
		// switched off; each segment must still reference both of its cameras.
		SetViewFadeCamerasEnabled(false);
		SetParallelCamerasEnabled(false);
	}

	public virtual void Update()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		// Both conditions are needed: without anim the else branch runs, and it also runs whenever
		// another camera is current.
		if ((bool)anim && animatedCamera == k.cameraManager.GetCurrentCamera().GetComponent<Camera>())
		{
			// The main clip is forced on at full weight each frame, and its speed and time become
			// the reference that the group switcher and parallel clips copy below.
			anim[anim.clip.name].weight = 1f;
			anim[anim.clip.name].enabled = true;
			// The group switcher's Animation is synced only when its GameObject has an Animation
			// with a default clip.
			if ((bool)groupRenderSwitcher && (bool)groupRenderSwitcher.GetComponent<Animation>() && (bool)groupRenderSwitcher.GetComponent<Animation>().clip)
			{
				ApplyAnimationState(groupRenderSwitcher.GetComponent<Animation>(), groupRenderSwitcher.GetComponent<Animation>().clip.name, anim[anim.clip.name].speed, anim[anim.clip.name].time);
			}
			for (int i = 0; i < parallelClips.Length; i++)
			{
				ApplyAnimationState(anim, parallelClips[i].name, anim[anim.clip.name].speed, anim[anim.clip.name].time);
			}
			// Camera setup follows clip syncing, so that any culling mask SetupCamera derives
			// reads the same animation time the clips were just set to.
			SetupCamera(parallelCamera);
			SetupCamera(viewFadeCamera);
			UpdateFadeTexture();
		}
		else
		{
			DisableCameras();
			// The anim check sits in the loop condition, so the parallel clips are disabled only
			// when anim exists; with no anim the loop does not run at all.
			for (int j = 0; (bool)anim && j < parallelClips.Length; j++)
			{
				anim[parallelClips[j].name].enabled = false;
			}
		}
	}

	public virtual void AddTransitionSegment()
	{
		// Each new segment is a child of this object placed at local zero and named by its
		// position in the array, for example "2_segment" when two segments already exist;
		// UpdateTransitionSegments later renames it.
		GameObject segmentObject = new GameObject(transitionData.transitionSegments.Length + "_segment")
		{
			transform =
			{
				parent = base.transform,
				localPosition = Vector3.zero
			}
		};
		AnimationCrossFadeTransitionSegment segment = segmentObject.AddComponent<AnimationCrossFadeTransitionSegment>();
		transitionData.transitionSegments = new AnimationCrossFadeTransitionSegment[0].Concat(transitionData.transitionSegments).Concat(new AnimationCrossFadeTransitionSegment[1] { segment }).ToArray();
	}

	/// <summary>
	/// Rebuilds the segment array. Null or destroyed entries are dropped, and when the same segment
	/// instance sits in more than one slot, each later slot gets a clone instead. Example: [A,
	/// null, A] with A.transitionIndex 0 becomes [A, A'], where A' is a copy of A with
	/// transitionIndex 1, and they are renamed "#0 segment" and "#1 segment".
	/// </summary>
	public virtual void UpdateTransitionSegments()
	{
		AnimationCrossFadeTransitionSegment[] validSegments = new AnimationCrossFadeTransitionSegment[0];
		for (int i = 0; i < transitionData.transitionSegments.Length; i++)
		{
			if (!(transitionData.transitionSegments[i] == null))
			{
				validSegments = new AnimationCrossFadeTransitionSegment[0].Concat(validSegments).Concat(new AnimationCrossFadeTransitionSegment[1] { transitionData.transitionSegments[i] }).ToArray();
				// The inner loop replaces slot j before the outer loop reaches it, so the clone is
				// later kept as its own entry rather than counted again as A.
				for (int j = i; j < transitionData.transitionSegments.Length; j++)
				{
					if (i != j && transitionData.transitionSegments[i] == transitionData.transitionSegments[j])
					{
						// Instantiate on a component copies its whole GameObject and returns the
						// copied component; the copy is then placed under the same parent as the
						// original.
						transitionData.transitionSegments[j] = Object.Instantiate(transitionData.transitionSegments[i]);
						transitionData.transitionSegments[j].transitionIndex++;
						transitionData.transitionSegments[j].transform.parent = transitionData.transitionSegments[i].transform.parent;
					}
				}
			}
		}
		transitionData.transitionSegments = validSegments;
		for (int k = 0; k < transitionData.transitionSegments.Length; k++)
		{
			transitionData.transitionSegments[k].name = "#" + transitionData.transitionSegments[k].transitionIndex + " segment";
		}
	}

	/// <summary>
	/// Returns the time of anim's default clip state, or 0 when no anim is assigned.
	/// </summary>
	public virtual float GetAnimationTime()
	{
		if ((bool)anim)
		{
			return anim[anim.clip.name].time;
		}
		return 0f;
	}

	/// <summary>
	/// Returns the mask of the phase whose [startTime, endTime) range contains the current
	/// animation time. Example: phases [0,2) and [2,5) at time 3 give phase 1. When no phase
	/// matches, phaseIndex stays 0, so the first phase's mask is used.
	/// </summary>
	public virtual LayerMask GetCurrentLayerMask()
	{
		int i = 0;
		int phaseIndex = 0;
		float animationTime = GetAnimationTime();
		for (; i < layerChangeData.animLayerChange.phases.Length; i++)
		{
			if (animationTime >= layerChangeData.animLayerChange.phases[i].startTime && animationTime < layerChangeData.animLayerChange.phases[i].endTime)
			{
				phaseIndex = i;
				break;
			}
		}
		return layerChangeData.animLayerChange.phases[phaseIndex].layerMask;
	}

	/// <summary>
	/// Scans the 32 layer indices in order and returns the first that kUtils.IsLayerInLayerMask
	/// reports as set. Since 0 is also returned when none is set, an empty mask cannot be told
	/// apart from one containing only layer 0.
	/// </summary>
	public virtual int GetFirstVisibleLayer(int mask)
	{
		for (int i = 0; i < 32; i++)
		{
			if (kUtils.IsLayerInLayerMask(i, mask))
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Delegates to the AnimationAssembler, using anim's transform as the root the path is measured
	/// from; both animationAssembler and anim must be set.
	/// </summary>
	public virtual string GetRelativePath(GameObject go)
	{
		return animationAssembler.GetRelativePath(go, anim.transform);
	}

	public virtual void SetViewFadeCamerasEnabled(bool _enabled)
	{
		for (int i = 0; i < transitionData.transitionSegments.Length; i++)
		{
			transitionData.transitionSegments[i].viewFadeCamera.enabled = _enabled;
		}
	}

	public virtual void SetParallelCamerasEnabled(bool _enabled)
	{
		for (int i = 0; i < transitionData.transitionSegments.Length; i++)
		{
			transitionData.transitionSegments[i].parallelCamera.enabled = _enabled;
		}
	}

	/// <summary>
	/// Falls back to the manager's own viewFadeCamera when index is past the end of the segment
	/// array or that segment is missing.
	/// </summary>
	public virtual Camera GetViewFadeCamera(int index)
	{
		if (index < transitionData.transitionSegments.Length && (bool)transitionData.transitionSegments[index])
		{
			return transitionData.transitionSegments[index].viewFadeCamera;
		}
		return viewFadeCamera;
	}

	/// <summary>
	/// The index &gt; -1 check lets -1 stand for "no segment" and return the fallback
	/// parallelCamera; GetFadeTexture below follows the same rule.
	/// </summary>
	public virtual Camera GetParallelCamera(int index)
	{
		if (index < transitionData.transitionSegments.Length && index > -1 && (bool)transitionData.transitionSegments[index])
		{
			return transitionData.transitionSegments[index].parallelCamera;
		}
		return parallelCamera;
	}

	public virtual GUITexture GetFadeTexture(int index)
	{
		if (index < transitionData.transitionSegments.Length && index > -1 && (bool)transitionData.transitionSegments[index])
		{
			return transitionData.transitionSegments[index].fadeTexture;
		}
		return fadeTexture;
	}

	/// <summary>
	/// Returns the target of the camera's kCameraControl, or null when the camera is missing or has
	/// no such control.
	/// </summary>
	public virtual Transform GetCameraTarget(Camera camera)
	{
		if ((bool)camera)
		{
			kCameraControl cameraControl = camera.gameObject.GetComponent<kCameraControl>();
			if ((bool)cameraControl)
			{
				return cameraControl.target;
			}
		}
		return null;
	}

	public virtual void UpdateSegmentSmoothCurves()
	{
		// At least two keys are needed to form one span. When segments abut, each segment's start
		// key in UpdateTransitionSmoothCurve falls at the same time as the previous end key, and
		// AnimationCurve.AddKey does not add a second key at an existing time. As a result, key
		// pair i lines up with segment i.
		if (transitionData.transitionSmoothCurve == null || transitionData.transitionSmoothCurve.keys.Length <= 1)
		{
			return;
		}
		// UpdateSegmentSmoothCurves resamples each rising span of transitionSmoothCurve into 50
		// points and normalises both axes to 0..1, so a segment's timeSmoothCurve maps its local
		// progress to its share of the distance covered. Example: keys (2s, 10) and (4s, 30) give
		// valueSpan = 20 and timeSpan = 2; at local time 1s the sample is (0.5, (value - 10) / 20).
		int sampleCount = 50;
		for (int i = 0; i < transitionData.transitionSmoothCurve.keys.Length - 1; i++)
		{
			Keyframe startKey = transitionData.transitionSmoothCurve.keys[i];
			Keyframe endKey = transitionData.transitionSmoothCurve.keys[i + 1];
			// Spans whose value does not rise are skipped, which also keeps valueSpan above zero in the
			// division below. Key pair i feeds segment i, so pairs past the segment count are
			// ignored.
			if (!(startKey.value < endKey.value) || i >= transitionData.transitionSegments.Length)
			{
				continue;
			}
			float valueSpan = endKey.value - startKey.value;
			float timeSpan = endKey.time - startKey.time;
			AnimationCurve animationCurve = new AnimationCurve();
			// With 50 samples and a 2 s span, timeStep is 0.04 s, and the last sampled local time
			// is 1.96 s.
			float timeStep = timeSpan / (float)sampleCount;
			float sampleTime = 0f;
			for (int j = 0; j < sampleCount; j++)
			{
				float value = transitionData.transitionSmoothCurve.Evaluate(startKey.time + sampleTime);
				animationCurve.AddKey(sampleTime / timeSpan, (value - startKey.value) / valueSpan);
				sampleTime += timeStep;
			}
			// The sampling loop stops one step short of timeSpan, so the end point (1, 1) is added
			// here to pin the curve's end.
			animationCurve.AddKey(1f, 1f);
			transitionData.transitionSegments[i].timeSmoothCurve = animationCurve;
		}
	}

	public virtual void UpdateTransitionSmoothCurve()
	{
		// UpdateTransitionSmoothCurve rebuilds the curve from scratch on each call. Time runs
		// along the segments in order, and the value is the accumulated camera travel distance of
		// the view path. startTime is the running start time and travelledDistance is the running distance.
		transitionData.transitionSmoothCurve = new AnimationCurve();
		float travelledDistance = 0f;
		float startTime = 0f;
		for (int i = 0; i < transitionData.transitionSegments.Length; i++)
		{
			// Each segment looks up its transition in cameraManagerSample by its own
			// transitionIndex, so that index must be valid for the transitions array.
			TransitionStruct transitionStruct = transitionData.cameraManagerSample.transitions[transitionData.transitionSegments[i].transitionIndex];
			float segmentLength = transitionData.transitionSegments[i].length;
			// An attach key's time overrides the running start time, and a detach key's time fixes
			// the length as detach time minus that start. Example: attach at 3 s and detach at 7 s
			// give a segment from 3 to 7 with a length of 4.
			if ((bool)transitionData.transitionSegments[i].attachPoint)
			{
				AnimationAvatarCameraKey attachKey = transitionData.transitionSegments[i].attachPoint.GetComponent<AnimationAvatarCameraKey>();
				if ((bool)attachKey)
				{
					startTime = attachKey.time;
				}
			}
			if ((bool)transitionData.transitionSegments[i].detachPoint)
			{
				AnimationAvatarCameraKey detachKey = transitionData.transitionSegments[i].detachPoint.GetComponent<AnimationAvatarCameraKey>();
				if ((bool)detachKey)
				{
					segmentLength = detachKey.time - startTime;
				}
			}
			// This call overwrites the shared view and parallel endpoint fields, and the distances
			// below are read from them straight afterwards.
			UpdateInterpolationValues(transitionStruct, i);
			float viewDistance = Vector3.Distance(viewCameraPositionFrom, viewCameraPositionTo);
			// The speeds only feed the log line; the curve itself uses the view distance alone.
			// Example: lengths 2 and 3 with view distances 10 and 6 give keys (0,0), (2,10) and
			// (5,16).
			float viewSpeed = viewDistance / segmentLength;
			float parallelDistance = Vector3.Distance(parallelCameraPositionFrom, parallelCameraPositionTo);
			float parallelSpeed = parallelDistance / segmentLength;
			transitionData.transitionSmoothCurve.AddKey(new Keyframe(startTime, travelledDistance));
			transitionData.transitionSmoothCurve.AddKey(new Keyframe(startTime + segmentLength, travelledDistance + viewDistance));
			travelledDistance += viewDistance;
			Debug.Log(i + "# transition - distance: " + viewDistance + " (" + viewSpeed + ") / " + parallelDistance + " (" + parallelSpeed + ")");
			startTime += segmentLength;
		}
	}

	public virtual void CreateViewFadeClipFromTransition()
	{
	}

	/// <summary>
	/// Scales the whole vector so that its y component becomes 1; for example (0.2, 0.5, 0) becomes
	/// (0.4, 1, 0). A y of zero gives infinite or NaN components under float division.
	/// </summary>
	public virtual Vector3 NormalizeDirectionUp(Vector3 directionUp)
	{
		directionUp *= 1f / directionUp.y;
		return directionUp;
	}

	/// <summary>
	/// Looks the debugger up with FindObjectOfType only while none is cached, so a scene without
	/// one is searched again on every debug call.
	/// </summary>
	public virtual void UpdateTransformDebugger()
	{
		if (!transformDebugger)
		{
			transformDebugger = Object.FindObjectOfType<TransformDebugger>();
		}
	}

	public virtual void ClearDebugLines()
	{
		UpdateTransformDebugger();
		if ((bool)transformDebugger)
		{
			transformDebugger.Clear();
		}
	}

	public virtual void AddDebugLine(Vector3 positionFrom, Vector3 positionTo, Color color)
	{
		UpdateTransformDebugger();
		if ((bool)transformDebugger)
		{
			transformDebugger.AddLine(positionFrom, positionTo, color);
		}
	}

	public virtual void AddDebugArrow(Vector3 positionFrom, Vector3 positionTo, Color color)
	{
		UpdateTransformDebugger();
		if ((bool)transformDebugger)
		{
			transformDebugger.AddArrow(positionFrom, positionTo, color);
		}
	}

	/// <summary>
	/// Fills the shared endpoints from path-curve data. The view path runs from the from-camera to
	/// the from-virtual camera, and the parallel path from the to-camera to the to-virtual camera.
	/// The from and to cameras must both have Camera components, and fadeTexture must be set for
	/// the culling mask.
	/// </summary>
	public virtual void UpdateInterpolationValues(PathCurveTransformManagerData pathCurveTransformManagerData, int transitionSegmentIndex)
	{
		float parallelNearClipPlaneFrom = 0f;
		float viewNearClipPlaneTo = 0f;
		float viewFarClipPlaneTo = 0f;
		float parallelFarClipPlaneFrom = 0f;
		currentFromCamera = pathCurveTransformManagerData.fromCamera;
		currentToCamera = pathCurveTransformManagerData.toCamera;
		viewCameraPositionFrom = pathCurveTransformManagerData.FromCameraTransform().position;
		viewCameraPositionTo = pathCurveTransformManagerData.FromVirtualCameraTransform().position;
		viewTargetPositionFrom = pathCurveTransformManagerData.FromCameraTarget().position;
		viewTargetPositionTo = pathCurveTransformManagerData.FromVirtualCameraTargetTransform().position;
		parallelCameraPositionFrom = pathCurveTransformManagerData.ToCameraTransform().position;
		parallelCameraPositionTo = pathCurveTransformManagerData.ToVirtualCameraTransform().position;
		parallelTargetPositionFrom = pathCurveTransformManagerData.ToCameraTarget().position;
		parallelTargetPositionTo = pathCurveTransformManagerData.ToVirtualCameraTargetTransform().position;
		viewCameraRotationFrom = pathCurveTransformManagerData.FromCameraTransform().rotation;
		viewCameraRotationTo = pathCurveTransformManagerData.FromVirtualCameraTransform().rotation;
		parallelCameraRotationFrom = pathCurveTransformManagerData.ToCameraTransform().rotation;
		parallelCameraRotationTo = pathCurveTransformManagerData.ToVirtualCameraTransform().rotation;
		viewCameraFromDirectionUp = pathCurveTransformManagerData.FromCameraTransform().up.normalized;
		// Any tilt of the from-camera's up vector is only logged; the value is then forced to
		// world up, and the parallel path's end up vector is treated the same way below.
		if (viewCameraFromDirectionUp != Vector3.up)
		{
			Debug.Log("viewCameraFromDirectionUp != Vector3.up Vector3(" + viewCameraFromDirectionUp.x + ", " + viewCameraFromDirectionUp.y + ", " + viewCameraFromDirectionUp.z + ")");
		}
		viewCameraFromDirectionUp = Vector3.up;
		viewCameraToDirectionUp = pathCurveTransformManagerData.FromVirtualCameraTransform().up.normalized;
		parallelCameraFromDirectionUp = pathCurveTransformManagerData.ToVirtualCameraTransform().up.normalized;
		parallelCameraToDirectionUp = pathCurveTransformManagerData.ToCameraTransform().up.normalized;
		if (parallelCameraToDirectionUp != Vector3.up)
		{
			Debug.Log("parallelCameraToDirectionUp != Vector3.up Vector3(" + parallelCameraToDirectionUp.x + ", " + parallelCameraToDirectionUp.y + ", " + parallelCameraToDirectionUp.z + ")");
		}
		parallelCameraToDirectionUp = Vector3.up;
		// Adds the fade texture's layer bit to the view camera's mask so that the fader stays
		// visible; for a fade texture on layer 8 this ORs in 256.
		viewCameraCullingMask = currentFromCamera.GetComponent<Camera>().cullingMask | (1 << fadeTexture.gameObject.layer);
		fadeCameraCullingMask = currentToCamera.GetComponent<Camera>().cullingMask;
		// The parallel far plane is the to-camera's far plane scaled by virtual target distance
		// over real target distance. Example: far 1000, real distance 10 and virtual distance 25
		// give a ratio of 100 and a far plane of 2500. The near plane then scales the
		// from-camera's near plane by the same far-plane ratio: 0.3 × (2500 / 1000) = 0.75.
		// Without a target, both values stay 0.
		if ((bool)currentToCamera.target)
		{
			float toTargetDistance = Vector3.Distance(currentToCamera.transform.position, currentToCamera.target.position);
			float toFarPlaneRatio = currentToCamera.GetComponent<Camera>().farClipPlane / toTargetDistance;
			float toVirtualTargetDistance = Vector3.Distance(pathCurveTransformManagerData.ToVirtualCameraTransform().position, pathCurveTransformManagerData.ToVirtualCameraTargetTransform().position);
			parallelFarClipPlaneFrom = toFarPlaneRatio * toVirtualTargetDistance;
			parallelNearClipPlaneFrom = currentFromCamera.GetComponent<Camera>().nearClipPlane * (parallelFarClipPlaneFrom / currentFromCamera.GetComponent<Camera>().farClipPlane);
		}
		// The same scaling is mirrored for the view path's end, using the from-camera's ratio and
		// the to-camera's near and far planes.
		if ((bool)currentFromCamera.target)
		{
			float fromTargetDistance = Vector3.Distance(currentFromCamera.transform.position, currentFromCamera.target.position);
			float fromFarPlaneRatio = currentFromCamera.GetComponent<Camera>().farClipPlane / fromTargetDistance;
			float fromVirtualTargetDistance = Vector3.Distance(pathCurveTransformManagerData.FromVirtualCameraTransform().position, pathCurveTransformManagerData.FromVirtualCameraTargetTransform().position);
			viewFarClipPlaneTo = fromFarPlaneRatio * fromVirtualTargetDistance;
			viewNearClipPlaneTo = currentToCamera.GetComponent<Camera>().nearClipPlane * (viewFarClipPlaneTo / currentToCamera.GetComponent<Camera>().farClipPlane);
		}
		viewCameraNearClipPlaneFrom = currentFromCamera.GetComponent<Camera>().nearClipPlane;
		viewCameraNearClipPlaneTo = viewNearClipPlaneTo;
		parallelCameraNearClipPlaneFrom = parallelNearClipPlaneFrom;
		parallelCameraNearClipPlaneTo = currentToCamera.GetComponent<Camera>().nearClipPlane;
		viewCameraFarClipPlaneFrom = currentFromCamera.GetComponent<Camera>().farClipPlane;
		viewCameraFarClipPlaneTo = viewFarClipPlaneTo;
		parallelCameraFarClipPlaneFrom = parallelFarClipPlaneFrom;
		parallelCameraFarClipPlaneTo = currentToCamera.GetComponent<Camera>().farClipPlane;
		viewCameraFieldOfViewFrom = currentFromCamera.GetComponent<Camera>().fieldOfView;
		viewCameraFieldOfViewTo = currentToCamera.GetComponent<Camera>().fieldOfView;
		parallelCameraFieldOfViewFrom = currentFromCamera.GetComponent<Camera>().fieldOfView;
		parallelCameraFieldOfViewTo = currentToCamera.GetComponent<Camera>().fieldOfView;
	}

	public virtual void UpdateInterpolationValues(TransitionStruct usedTransition, int transitionSegmentIndex)
	{
		currentFromCamera = usedTransition.flyingStruct.fromCamera;
		currentToCamera = usedTransition.flyingStruct.toCamera;
		// With exactly two flying structs, entry 0 drives the view path and entry 1 drives the
		// parallel path, and the method returns without applying segment attach or detach
		// overrides.
		if (usedTransition.flyingStructBundle.Length == 2)
		{
			FlyingStruct parallelFlyingStruct = usedTransition.flyingStructBundle[1];
			FlyingStruct viewFlyingStruct = usedTransition.flyingStructBundle[0];
			viewCameraPositionFrom = viewFlyingStruct.fromCameraPosition;
			viewCameraPositionTo = viewFlyingStruct.toCameraPosition;
			viewTargetPositionFrom = viewFlyingStruct.fromTargetPosition;
			viewTargetPositionTo = viewFlyingStruct.toTargetPosition;
			parallelCameraPositionFrom = parallelFlyingStruct.fromCameraPosition;
			parallelCameraPositionTo = parallelFlyingStruct.toCameraPosition;
			parallelTargetPositionFrom = parallelFlyingStruct.fromTargetPosition;
			parallelTargetPositionTo = parallelFlyingStruct.toTargetPosition;
			viewCameraRotationFrom = viewFlyingStruct.fromCameraRotation;
			viewCameraRotationTo = viewFlyingStruct.toCameraRotation;
			parallelCameraRotationFrom = parallelFlyingStruct.fromCameraRotation;
			parallelCameraRotationTo = parallelFlyingStruct.toCameraRotation;
			viewCameraFromDirectionUp = viewFlyingStruct.fromDirectionUp;
			parallelCameraFromDirectionUp = parallelFlyingStruct.fromDirectionUp;
			viewCameraToDirectionUp = viewFlyingStruct.toDirectionUp;
			parallelCameraToDirectionUp = parallelFlyingStruct.toDirectionUp;
			viewCameraCullingMask = usedTransition.flyingStruct.fromCamera.GetComponent<Camera>().cullingMask | (1 << fadeTexture.gameObject.layer);
			fadeCameraCullingMask = usedTransition.flyingStruct.toCamera.GetComponent<Camera>().cullingMask;
			viewCameraNearClipPlaneFrom = viewFlyingStruct.fromNearClipPlane;
			viewCameraNearClipPlaneTo = viewFlyingStruct.toNearClipPlane;
			parallelCameraNearClipPlaneFrom = parallelFlyingStruct.fromNearClipPlane;
			parallelCameraNearClipPlaneTo = parallelFlyingStruct.toNearClipPlane;
			viewCameraFarClipPlaneFrom = viewFlyingStruct.fromFarClipPlane;
			viewCameraFarClipPlaneTo = viewFlyingStruct.toFarClipPlane;
			parallelCameraFarClipPlaneFrom = parallelFlyingStruct.fromFarClipPlane;
			parallelCameraFarClipPlaneTo = parallelFlyingStruct.toFarClipPlane;
			viewCameraFieldOfViewFrom = viewFlyingStruct.fromFieldOfView;
			viewCameraFieldOfViewTo = viewFlyingStruct.toFieldOfView;
			parallelCameraFieldOfViewFrom = parallelFlyingStruct.fromFieldOfView;
			parallelCameraFieldOfViewTo = parallelFlyingStruct.toFieldOfView;
			return;
		}
		// Otherwise both paths share the single flyingStruct, and the segment's attach and detach
		// points then replace its start and end poses.
		viewCameraPositionFrom = usedTransition.flyingStruct.fromCameraPosition;
		viewCameraPositionTo = usedTransition.flyingStruct.toCameraPosition;
		viewTargetPositionFrom = usedTransition.flyingStruct.fromTargetPosition;
		viewTargetPositionTo = usedTransition.flyingStruct.toTargetPosition;
		parallelCameraPositionFrom = usedTransition.flyingStruct.fromCameraPosition;
		parallelCameraPositionTo = usedTransition.flyingStruct.toCameraPosition;
		parallelTargetPositionFrom = usedTransition.flyingStruct.fromTargetPosition;
		parallelTargetPositionTo = usedTransition.flyingStruct.toTargetPosition;
		viewCameraRotationFrom = usedTransition.flyingStruct.fromCameraRotation;
		viewCameraRotationTo = usedTransition.flyingStruct.toCameraRotation;
		parallelCameraRotationFrom = usedTransition.flyingStruct.fromCameraRotation;
		parallelCameraRotationTo = usedTransition.flyingStruct.toCameraRotation;
		viewCameraFromDirectionUp = usedTransition.flyingStruct.fromDirectionUp;
		parallelCameraFromDirectionUp = usedTransition.flyingStruct.fromDirectionUp;
		viewCameraToDirectionUp = usedTransition.flyingStruct.toDirectionUp;
		parallelCameraToDirectionUp = usedTransition.flyingStruct.toDirectionUp;
		// transitionSegmentIndex must be a valid index into the segment array here.
		AnimationCrossFadeTransitionSegment animationCrossFadeTransitionSegment = transitionData.transitionSegments[transitionSegmentIndex];
		if ((bool)animationCrossFadeTransitionSegment.attachPoint)
		{
			AnimationAvatarCameraKey attachKey = animationCrossFadeTransitionSegment.attachPoint.GetComponent<AnimationAvatarCameraKey>();
			viewCameraPositionFrom = animationCrossFadeTransitionSegment.attachPoint.transform.position;
			parallelCameraPositionFrom = animationCrossFadeTransitionSegment.attachPoint.transform.position;
			// A key's target position is used only when the key component and its target both
			// exist; otherwise the flying struct's target position stays in place.
			if ((bool)attachKey && (bool)attachKey.target)
			{
				viewTargetPositionFrom = attachKey.target.transform.position;
				parallelTargetPositionFrom = attachKey.target.transform.position;
			}
			viewCameraRotationFrom = animationCrossFadeTransitionSegment.attachPoint.transform.rotation;
			parallelCameraRotationFrom = animationCrossFadeTransitionSegment.attachPoint.transform.rotation;
			viewCameraFromDirectionUp = animationCrossFadeTransitionSegment.attachPoint.transform.up;
			parallelCameraFromDirectionUp = animationCrossFadeTransitionSegment.attachPoint.transform.up;
		}
		if ((bool)animationCrossFadeTransitionSegment.detachPoint)
		{
			AnimationAvatarCameraKey detachKey = animationCrossFadeTransitionSegment.detachPoint.GetComponent<AnimationAvatarCameraKey>();
			viewCameraPositionTo = animationCrossFadeTransitionSegment.detachPoint.transform.position;
			parallelCameraPositionTo = animationCrossFadeTransitionSegment.detachPoint.transform.position;
			if ((bool)detachKey && (bool)detachKey.target)
			{
				viewTargetPositionTo = detachKey.target.transform.position;
				parallelTargetPositionTo = detachKey.target.transform.position;
			}
			viewCameraRotationTo = animationCrossFadeTransitionSegment.detachPoint.transform.rotation;
			parallelCameraRotationTo = animationCrossFadeTransitionSegment.detachPoint.transform.rotation;
			viewCameraToDirectionUp = animationCrossFadeTransitionSegment.detachPoint.transform.up;
			parallelCameraToDirectionUp = animationCrossFadeTransitionSegment.detachPoint.transform.up;
		}
		viewCameraCullingMask = usedTransition.flyingStruct.fromCamera.GetComponent<Camera>().cullingMask | (1 << fadeTexture.gameObject.layer);
		fadeCameraCullingMask = usedTransition.flyingStruct.toCamera.GetComponent<Camera>().cullingMask;
		viewCameraNearClipPlaneFrom = usedTransition.flyingStruct.fromNearClipPlane;
		viewCameraNearClipPlaneTo = usedTransition.flyingStruct.toNearClipPlane;
		parallelCameraNearClipPlaneFrom = usedTransition.flyingStruct.fromNearClipPlane;
		parallelCameraNearClipPlaneTo = usedTransition.flyingStruct.toNearClipPlane;
		viewCameraFarClipPlaneFrom = usedTransition.flyingStruct.fromFarClipPlane;
		viewCameraFarClipPlaneTo = usedTransition.flyingStruct.toFarClipPlane;
		parallelCameraFarClipPlaneFrom = usedTransition.flyingStruct.fromFarClipPlane;
		parallelCameraFarClipPlaneTo = usedTransition.flyingStruct.toFarClipPlane;
		viewCameraFieldOfViewFrom = usedTransition.flyingStruct.fromFieldOfView;
		viewCameraFieldOfViewTo = usedTransition.flyingStruct.toFieldOfView;
		parallelCameraFieldOfViewFrom = usedTransition.flyingStruct.fromFieldOfView;
		parallelCameraFieldOfViewTo = usedTransition.flyingStruct.toFieldOfView;
	}

	/// <summary>
	/// Sets inTangentType on every element in place and returns the same array that was passed in.
	/// </summary>
	public virtual KeyframeStruct[] SetKeyframeLeftTangent(KeyframeStruct[] keys, KeyframeStructTangentTpye type)
	{
		for (int i = 0; i < keys.Length; i++)
		{
			keys[i].inTangentType = type;
		}
		return keys;
	}

	/// <summary>
	/// Index -1 selects no segment curve, so the result is SmoothStep when useSmoothTime is on and
	/// otherwise the time itself.
	/// </summary>
	public virtual float GetSmoothTime(float time)
	{
		return GetSmoothTime(time, -1);
	}

	public virtual float GetSmoothTime(float time, AnimationCurve smoothCurve)
	{
		// A curve with fewer than two keys is treated as the identity, returning the time
		// unchanged.
		if (smoothCurve.keys.Length >= 2)
		{
			return smoothCurve.Evaluate(time);
		}
		return time;
	}

	public virtual float GetSmoothTime(float time, int transitionDataIndex)
	{
		// A segment's own curve with at least two keys takes priority over the global setting.
		// Without one, Mathf.SmoothStep eases the value, so 0.25 becomes 3(0.25)² − 2(0.25)³ =
		// 0.15625.
		if (transitionDataIndex > -1 && transitionDataIndex < transitionData.transitionSegments.Length && transitionData.transitionSegments[transitionDataIndex].timeSmoothCurve.keys.Length > 1)
		{
			return transitionData.transitionSegments[transitionDataIndex].timeSmoothCurve.Evaluate(time);
		}
		if (transitionData.useSmoothTime)
		{
			return Mathf.SmoothStep(0f, 1f, time);
		}
		return time;
	}

	/// <summary>
	/// Splits the rotation into four linear keys at the same time, in the order x, y, z, w, so that
	/// callers can add one to each of four component curves.
	/// </summary>
	public virtual KeyframeStruct[] GetKeyQuaternion(float time, Quaternion value)
	{
		float x = value.x;
		float y = value.y;
		float z = value.z;
		float w = value.w;
		KeyframeStruct xKey = new KeyframeStruct(time, x);
		xKey.inTangentType = KeyframeStructTangentTpye.Linear;
		xKey.outTangentType = KeyframeStructTangentTpye.Linear;
		KeyframeStruct yKey = new KeyframeStruct(time, y);
		yKey.inTangentType = KeyframeStructTangentTpye.Linear;
		yKey.outTangentType = KeyframeStructTangentTpye.Linear;
		KeyframeStruct zKey = new KeyframeStruct(time, z);
		zKey.inTangentType = KeyframeStructTangentTpye.Linear;
		zKey.outTangentType = KeyframeStructTangentTpye.Linear;
		KeyframeStruct wKey = new KeyframeStruct(time, w);
		wKey.inTangentType = KeyframeStructTangentTpye.Linear;
		wKey.outTangentType = KeyframeStructTangentTpye.Linear;
		return new KeyframeStruct[4] { xKey, yKey, zKey, wKey };
	}

	/// <summary>
	/// The Vector3 counterpart returns three linear keys in the order x, y, z.
	/// </summary>
	public virtual KeyframeStruct[] GetKeyVector3(float time, Vector3 value)
	{
		KeyframeStruct xKey = new KeyframeStruct(time, value.x);
		xKey.inTangentType = KeyframeStructTangentTpye.Linear;
		xKey.outTangentType = KeyframeStructTangentTpye.Linear;
		KeyframeStruct yKey = new KeyframeStruct(time, value.y);
		yKey.inTangentType = KeyframeStructTangentTpye.Linear;
		yKey.outTangentType = KeyframeStructTangentTpye.Linear;
		KeyframeStruct zKey = new KeyframeStruct(time, value.z);
		zKey.inTangentType = KeyframeStructTangentTpye.Linear;
		zKey.outTangentType = KeyframeStructTangentTpye.Linear;
		return new KeyframeStruct[3] { xKey, yKey, zKey };
	}

	public virtual void CreateCameras()
	{
		// The parallel camera is created first because CreateParallelCamera also makes the fade
		// texture; only missing cameras are created.
		if (!parallelCamera)
		{
			CreateParallelCamera();
		}
		if (!viewFadeCamera)
		{
			CreateViewFadeCamera();
		}
	}

	public virtual void UpdateLayerChangeSegments()
	{
		for (int i = 0; i < layerChangeData.layerChangeSegments.Length; i++)
		{
			// getMasks acts as a one-shot request: masks are read once and the flag is cleared, so
			// they are not read again until it is set again.
			if (layerChangeData.layerChangeSegments[i].getMasks)
			{
				GetMasks(layerChangeData.layerChangeSegments[i]);
				layerChangeData.layerChangeSegments[i].getMasks = false;
			}
		}
	}

	public virtual void GetMasks(AnimationCrossFadeLayerChangeSegment layerChangeSegment)
	{
		if (!layerChangeData.animLayerChange)
		{
			layerChangeData.animLayerChange = Object.FindObjectOfType(typeof(AnimationLayerChange)) as AnimationLayerChange;
		}
		if ((bool)layerChangeData.animLayerChange)
		{
			for (int i = 0; i < layerChangeData.animLayerChange.phases.Length; i++)
			{
				// Matches a phase whose start time equals the segment position exactly, taking the
				// previous phase's mask as "from". Example: phases starting at 0, 4 and 9 with
				// position 4 give from = phase 0 and to = phase 1. A position of 0 never matches,
				// because i > 0 is required, and when several phases match the last one wins.
				if (layerChangeData.animLayerChange.phases[i].startTime == layerChangeSegment.position && i > 0)
				{
					layerChangeSegment.layerMaskFrom = layerChangeData.animLayerChange.phases[i - 1].layerMask;
					layerChangeSegment.layerMaskTo = layerChangeData.animLayerChange.phases[i].layerMask;
				}
			}
		}
	}

	/// <summary>
	/// Builds a key with constant tangents on both sides, so the value steps rather than blends.
	/// </summary>
	public virtual KeyframeStruct GetConstantKey(float time, float value)
	{
		return new KeyframeStruct(time, value, KeyframeStructTangentTpye.Constant, KeyframeStructTangentTpye.Constant);
	}

	public virtual KeyframeStruct GetFlatKey(float time, float value)
	{
		return new KeyframeStruct(time, value, KeyframeStructTangentTpye.Flat, KeyframeStructTangentTpye.Flat);
	}

	public virtual void CreateViewFadeClipFromLayerChange()
	{
	}

	/// <summary>
	/// Uses Unity's == operator, so comparison is by object identity and a destroyed clip compares
	/// equal to null.
	/// </summary>
	public virtual bool IsAnimationClipInArray(AnimationClip clip, AnimationClip[] array)
	{
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i] == clip)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Rebuilds parallelClips without null entries or repeated instances, swaps in targetClip
	/// wherever a clip has the same name, and appends targetClip if no name matched. Example: [A,
	/// null, B, A] with a target named "B" becomes [A, B'].
	/// </summary>
	public virtual void AddParallelClip(AnimationClip targetClip)
	{
		bool targetReplaced = false;
		AnimationClip[] updatedClips = new AnimationClip[0];
		for (int i = 0; i < parallelClips.Length; i++)
		{
			if (!(parallelClips[i] == null) && !IsAnimationClipInArray(parallelClips[i], updatedClips))
			{
				if (parallelClips[i].name == targetClip.name)
				{
					targetReplaced = true;
					updatedClips = new AnimationClip[0].Concat(updatedClips).Concat(new AnimationClip[1] { targetClip }).ToArray();
				}
				else
				{
					updatedClips = new AnimationClip[0].Concat(updatedClips).Concat(new AnimationClip[1] { parallelClips[i] }).ToArray();
				}
			}
		}
		if (!targetReplaced)
		{
			updatedClips = new AnimationClip[0].Concat(updatedClips).Concat(new AnimationClip[1] { targetClip }).ToArray();
		}
		parallelClips = updatedClips;
	}

	public virtual void UpdateFadeTexture()
	{
	}

	public virtual void SetupCamera(Camera camera)
	{
		// References are refreshed first, because the layer change object and the animated camera
		// may be found here on first use.
		GetReferences();
		if (!(bool)animatedCamera || !(bool)camera)
		{
			return;
		}
		if (animatedCamera.enabled)
		{
			// With the cameraAttributes follow method, the secondary camera copies field of view
			// and both clip planes from the animated camera.
			if (animatedCameraFollowMethod == AnimatedCameraFollowMethod.cameraAttributes)
			{
				camera.fieldOfView = animatedCamera.fieldOfView;
				camera.nearClipPlane = animatedCamera.nearClipPlane;
				camera.farClipPlane = animatedCamera.farClipPlane;
			}
			// The phase-based culling mask is applied only to a secondary camera that is currently
			// disabled and only when the layer change object's animatedCamera compares equal to
			// this manager's animated camera.
			if ((bool)layerChangeData.animLayerChange && !camera.enabled && (Object)layerChangeData.animLayerChange.animatedCamera == animatedCamera)
			{
				camera.cullingMask = GetCurrentLayerMask();
				return;
			}
		}
		else
		{
			// While the animated camera is disabled, the secondary camera is disabled too.
			camera.enabled = false;
		}
	}

	/// <summary>
	/// animatedCamera must be set, since both the new parent and the new camera copy its transform.
	/// </summary>
	public virtual Camera CreateCamera(string cameraName)
	{
		if (!parallelParentObject)
		{
			parallelParentObject = new GameObject(parallelParentObjectName);
			parallelParentObject.transform.parent = animatedCamera.transform.parent;
			parallelParentObject.transform.localPosition = Vector3.zero;
			parallelParentObject.transform.localRotation = Quaternion.identity;
		}
		GameObject cameraObject = new GameObject(cameraName);
		GameObject targetObject = new GameObject(cameraName + "_target");
		Camera result = cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<GUILayer>();
		kCameraAnimated animated = cameraObject.AddComponent<kCameraAnimated>();
		result.enabled = false;
		// The camera starts disabled and clears only depth, so when enabled it draws over whatever
		// earlier cameras rendered.
		result.clearFlags = CameraClearFlags.Depth;
		cameraObject.transform.parent = parallelParentObject.transform;
		cameraObject.transform.position = animatedCamera.transform.position;
		cameraObject.transform.rotation = animatedCamera.transform.rotation;
		targetObject.transform.parent = parallelParentObject.transform;
		GetReferences();
		// The generated target copies the animated camera's target pose when one exists and
		// otherwise stays at the parent's origin.
		if ((bool)animatedCameraControl && (bool)animatedCameraControl.target)
		{
			targetObject.transform.position = animatedCameraControl.target.position;
			targetObject.transform.rotation = animatedCameraControl.target.rotation;
		}
		if ((bool)animatedCameraControl)
		{
			animated.backgroundTexture = animatedCameraControl.backgroundTexture;
		}
		animated.target = targetObject.transform;
		animated.looksAtTargetInPlayMode = true;
		SetupCamera(result);
		return result;
	}

	public virtual void CreateViewFadeCamera()
	{
		if ((bool)animatedCamera && !viewFadeCamera)
		{
			viewFadeCamera = CreateCamera(animatedCamera.name + viewFadeNamePostfix);
		}
		GetReferences();
	}

	public virtual void CreateParallelCamera()
	{
		if ((bool)animatedCamera && !parallelCamera)
		{
			parallelCamera = CreateCamera(animatedCamera.name + parallelNamePostfix);
		}
		// The fade texture is parented under parallelParentObject, which CreateCamera has created
		// on this path when an animated camera was available.
		if (!fadeTexture)
		{
			GameObject fadeTextureObject = new GameObject(fadeTextureName);
			fadeTextureObject.transform.parent = parallelParentObject.transform;
			// Zero x/y scale makes the GUITexture take its size from pixelInset alone, which
			// AlignFaderToScreen sets to the full screen.
			fadeTextureObject.transform.localScale = new Vector3(0f, 0f, 1f);
			fadeTexture = fadeTextureObject.AddComponent<GUITexture>();
			fadeTexture.enabled = false;
			SetFaderPosition();
		}
		GetReferences();
	}

	/// <summary>
	/// Each lookup runs only while its field is empty. If the scene has no AnimationAssembler, one
	/// is added to this object and loaded from the layer change object's animations. All found
	/// camera controls get SetClearAlpha(true) on every call.
	/// </summary>
	public virtual void GetReferences()
	{
		if (!layerChangeData.animLayerChange)
		{
			layerChangeData.animLayerChange = Object.FindObjectOfType(typeof(AnimationLayerChange)) as AnimationLayerChange;
		}
		if ((bool)layerChangeData.animLayerChange)
		{
			if (!anim)
			{
				anim = layerChangeData.animLayerChange.animations;
			}
			if (!animatedCamera)
			{
				animatedCamera = layerChangeData.animLayerChange.animatedCamera.GetComponent<Camera>();
			}
		}
		if (!animationAssembler)
		{
			animationAssembler = Object.FindObjectOfType(typeof(AnimationAssembler)) as AnimationAssembler;
			if (!animationAssembler)
			{
				animationAssembler = base.gameObject.AddComponent<AnimationAssembler>();
				if ((bool)layerChangeData.animLayerChange)
				{
					animationAssembler.anim = layerChangeData.animLayerChange.animations;
					animationAssembler.clip = layerChangeData.animLayerChange.animations.clip;
					animationAssembler.ReadAnimation();
				}
			}
		}
		if ((bool)parallelCamera && !parallelCameraControl)
		{
			parallelCameraControl = parallelCamera.GetComponent<kCameraControl>();
		}
		if ((bool)animatedCamera && !animatedCameraControl)
		{
			animatedCameraControl = animatedCamera.GetComponent<kCameraControl>();
		}
		if ((bool)viewFadeCamera && !viewFadeCameraControl)
		{
			viewFadeCameraControl = viewFadeCamera.GetComponent<kCameraControl>();
		}
		if ((bool)parallelCameraControl)
		{
			parallelCameraControl.SetClearAlpha(true);
		}
		if ((bool)animatedCameraControl)
		{
			animatedCameraControl.SetClearAlpha(true);
		}
		if ((bool)viewFadeCameraControl)
		{
			viewFadeCameraControl.SetClearAlpha(true);
		}
	}

	public virtual void OnScreenResize(object[] _params)
	{
		// _params must hold at least four entries; Convert.ToBoolean turns a null fourth entry
		// into false, so nothing is rebuilt in that case.
		if (Convert.ToBoolean(_params[3]))
		{
			// New render textures are built at the new screen size before the fader's pixel inset
			// is realigned to it.
			SetupRenderTexture();
			AlignFaderToScreen();
		}
	}

	private void SetFaderPosition()
	{
		if ((bool)fadeTexture)
		{
			tempPos = fadeTexture.transform.position;
			// Places the GUITexture at the screen centre in viewport coordinates and raises z to
			// 1000 when its local z is below that, so it draws above GUI elements with lower z.
			tempPos.x = 0.5f;
			tempPos.y = 0.5f;
			if (fadeTexture.transform.localPosition.z < 1000f)
			{
				tempPos.z = 1000f;
			}
			fadeTexture.transform.position = tempPos;
		}
	}

	private void AlignFaderToScreen()
	{
		// Uses the same -1 fallback rule as SetupRenderTexture: with no segments, the manager's
		// own fade texture is aligned; otherwise each segment's texture is.
		if (transitionData.transitionSegments.Length == 0)
		{
			AlignFaderToScreen(-1);
		}
		else
		{
			for (int i = 0; i < transitionData.transitionSegments.Length; i++)
			{
				AlignFaderToScreen(i);
			}
		}
	}

	private void AlignFaderToScreen(int index)
	{
		GUITexture fadeTexture = GetFadeTexture(index);
		if ((bool)fadeTexture)
		{
			tempRect = fadeTexture.pixelInset;
			// The inset is centred on the texture's position; for a 1920×1080 screen it becomes
			// (-960, -540, 1920, 1080), covering the whole screen.
			tempRect.x = (float)(-Screen.width) / 2f;
			tempRect.y = (float)(-Screen.height) / 2f;
			tempRect.width = Screen.width;
			tempRect.height = Screen.height;
			fadeTexture.pixelInset = tempRect;
		}
	}

	public virtual void OnCreateAnimation(object[] _params)
	{
		// Fills each empty parallel slot with the assembler's target clip and makes the
		// assembler's clip the default clip of anim; anim must be set when an assembler with a
		// target clip exists.
		if ((bool)animationAssembler && (bool)animationAssembler.targetClip)
		{
			for (int i = 0; i < parallelClips.Length; i++)
			{
				if (parallelClips[i] == null)
				{
					parallelClips[i] = animationAssembler.targetClip;
				}
			}
			anim.clip = animationAssembler.clip;
		}
	}
}
