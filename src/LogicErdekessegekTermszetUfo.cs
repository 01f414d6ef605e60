/*
 * Moves a UFO toward points clicked on a ground collider, as part of a quiz. On a click,
 * UpdateInput raycasts from the current camera, keeps the nearest hit and, if it is the ground,
 * stores the target point and rotation and plays the animation from the start. UpdateUfo then
 * eases the UFO's rotation toward that target every frame and replays the clip at deathRaySpeed
 * once it lines up. The snapped flag is shared between the two: a new click clears it.
 */
using UnityEngine;

[System.Serializable]
public class LogicErdekessegekTermszetUfo : LogicQuiz 
{
	public float rotationSpeed = 1f;
	public float deathRaySpeed = 1f;

	public Collider foldCollider;
	public Animation ufoAnim;
	/// <summary>
	/// Identity rotation means no target has been set yet.
	/// </summary>
	protected Vector3 ufoAnimTargetPosition = Vector3.zero;
	protected Quaternion ufoAnimTargetRotation = Quaternion.identity;
	private bool ufoAnimSnapped = false;

	protected CommonClickHandler commonClickHandler;

	public override void DoEnterLogic(bool needReset)
	{
		base.DoEnterLogic(needReset);
	}

	public override void DoExitLogic(bool needReset)
	{
		base.DoExitLogic(needReset);
	}

	public override void DoContinueLogic()
	{
		base.DoContinueLogic();
	}

	public override void DoGetCurrentQuestion()
	{
		base.DoGetCurrentQuestion();
	}

	public override void DoStartCurrentQuestion()
	{
		base.DoStartCurrentQuestion();
	}

	public override void Awake()
	{
		base.Awake();

		commonClickHandler = new CommonClickHandler(10f, 0.025f);
	}

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		base.Update();

		UpdateInput();
		UpdateUfo();
	}

	public virtual void UpdateInput()
	{
		int i = 0;
		kCameraControl cameraControl;
		RaycastHit[] hits = null;
		float minDistance;
		int minId;

		// Input is ignored while inactive or when the animation or ground collider is missing.
		if (isActive && ufoAnim && foldCollider)
		{
			commonClickHandler.Update();
			if (commonClickHandler.leftButton.click)
			{
				cameraControl = k.cameraManager.GetCurrentCamera();
				hits = Physics.RaycastAll(cameraControl.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), Mathf.Infinity, cameraControl.GetComponent<Camera>().cullingMask);
				// Picks the closest hit, since RaycastAll returns every collider along the ray.
				minDistance = Mathf.Infinity;
				minId = -1;
				for (i = 0; i < hits.Length; i++)
				{
					RaycastHit hit = hits[i];
					if (hit.collider)
					{
						if (hit.distance < minDistance)
						{
							minDistance = hit.distance;
							minId = i;
						}
					}
				}

				// Clicks only count when the nearest surface is the ground; something in front
				// blocks them.
				if (minId > -1 && hits[minId].collider == foldCollider)
				{
					ufoAnimTargetPosition = hits[minId].point;
					ufoAnimTargetRotation = Quaternion.LookRotation(ufoAnimTargetPosition - ufoAnim.transform.position);
					ufoAnimSnapped = false;
					// Restarts the clip from the beginning at normal speed.
					ufoAnim[ufoAnim.clip.name].time = 0;
					ufoAnim[ufoAnim.clip.name].speed = 1;
					ufoAnim.Play();
				}
			}
			// Click state is reset every frame after it has been read.
			commonClickHandler.Reset();
		}
	}

	public virtual void UpdateUfo()
	{
		float diffAngle;
		if (ufoAnim)
		{
			// Until the first valid click the UFO is not turned.
			if (ufoAnimTargetRotation != Quaternion.identity)
			{
				ufoAnim.transform.rotation = Quaternion.Lerp(ufoAnim.transform.rotation, ufoAnimTargetRotation, Time.deltaTime * rotationSpeed);
				diffAngle = Quaternion.Angle(ufoAnim.transform.rotation, ufoAnimTargetRotation);
				// Snaps once the gap is under 0.1 degrees and replays the clip at deathRaySpeed;
				// the snapped flag keeps it from replaying each frame after the snap.
				if (diffAngle < 0.1f && !ufoAnimSnapped)
				{
					ufoAnimSnapped = true;
					ufoAnim.transform.rotation = ufoAnimTargetRotation;
					ufoAnim[ufoAnim.clip.name].time = 0;
					ufoAnim[ufoAnim.clip.name].speed = deathRaySpeed;
					ufoAnim.Play();
				}
			}
		}
	}

	public override void ResetLogic()
	{
		base.ResetLogic();
	}

	public override void ResetData()
	{
		base.ResetData();
	}

	public override void ResetWindows()
	{
		base.ResetWindows();
	}

	public override void ResetWindowQuiz()
	{
		base.ResetWindowQuiz();
	}
}
