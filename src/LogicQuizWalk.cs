/*
 * Runs a first-person walking quiz in which each game item pairs a clickable icon with a trigger
 * zone. Clicking an icon calls AutoMove, which loads moveStruct, freezes the camera and sets the
 * Flying state. Update then calls StartFlying once to detach the camera and place the character
 * controller near the icon, DoFly on each later frame to ease the camera toward it, and EndFly
 * once the move ends. EndFly reparents the camera and calls EnterZone, which a zone trigger can
 * also call directly; it fades the icon, shows the question and sets Answering. ResetCamera
 * returns to Walking; currentGameItem, flying and moveStruct carry the state between these calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class LogicQuizWalk : LogicQuiz
{
	/// <summary>
	/// AutoMove acts only in Walking. AutoMove sets Flying, EnterZone sets Answering, and
	/// ResetCamera sets Walking again.
	/// </summary>
	public enum QuizWalkState { Walking, Flying, Answering};
	public QuizWalkState quizWalkState = QuizWalkState.Walking;
	/// <summary>
	/// Amount of flight progress added per second in DoFly. At 0.5, progress reaches 1 after about
	/// 2 seconds, and the flight then ends.
	/// </summary>
	public float autoMoveSpeed = 0.5f;
	/// <summary>
	/// Found in Awake by searching the camera's ancestors. The camera is parented back to it after
	/// every flight.
	/// </summary>
	private CharacterController characterController;
	public WalkQuizGameItem[] gameItems = new WalkQuizGameItem[0];
	private WalkQuizGameItem currentGameItem = null;
	/// <summary>
	/// Separates the first frame of a move, which calls StartFlying, from later frames, which call
	/// DoFly. EndFly clears it.
	/// </summary>
	private bool flying = false;

    public override void Awake()
    {
		if(mainCamera != null)
		{
			// GetParentComponent starts at the camera's parent, so a controller on the camera
			// object itself is not found.
			characterController = GetParentComponent(mainCamera.transform, typeof(CharacterController)) as CharacterController;
		}
	}
    public override void DoEnterLogic(bool needReset)
    {
        base.DoEnterLogic( needReset);
		
		// A camera that is already flying is left in place rather than reset.
		if(!mainCamera.IsFlying())
		{
			mainCamera.ResetCamera();
		}
		
		InitGameItems();
		ResetCamera();
	}
	public override void DoContinueLogic()
	{
		base.DoContinueLogic();
		
		ResetWindows();
		ResetCamera();
	}
	public override void DoGetCurrentQuestion()
    {
        base.DoGetCurrentQuestion();
    }
	public override void DoStartCurrentQuestion()
    {
        if (allNodes != null)
        {
            if (currentNode != null)
            {
            }
        }
    }
	
	/// <summary>
	/// IsMoving is raised by Move and cleared by DoFly when the ease completes. Update sees the
	/// cleared flag on the next frame and calls EndFly.
	/// </summary>
	private WalkQuizMoveStruct moveStruct = new WalkQuizMoveStruct();

    public virtual void AutoMove(WalkQuizIconHandler icon)
    {
		if (!mainCamera.IsFlying() && quizWalkState == QuizWalkState.Walking)
		{
			currentGameItem = GetGameItemByIcon(icon);
			
			// Turning occlusion off stops the icon taking more clicks during the flight. Facing
			// the camera makes the icon slow its spin to a stop as it turns toward the player.
			currentGameItem.icon.SetOcclusion(false);
			currentGameItem.icon.SetFacing(mainCamera.transform);
			
			((kCameraFirstPerson)mainCamera).StopWalking();
			((kCameraFirstPerson)mainCamera).clickSettings.enabled = false;
			Vector3 _sP = mainCamera.transform.position;
			Quaternion _sR = mainCamera.transform.rotation;
			Vector3 _eP = icon.transform.position;
			// End pose looks from the camera toward the icon. DoFly aims at the controller's
			// position, which StartFlying sets, rather than at endPosition.
			Quaternion _eR = Quaternion.LookRotation(_eP - _sP);
			Vector3 clickPosition = currentGameItem.icon.GetClickPosition();
			
			// Move raises isMoving, so the next Update starts the flight.
			moveStruct.Move(_sP, _sR, _eP, _eR);
			SetCameraFreeze(true);
			quizWalkState = QuizWalkState.Flying;
		}
	}
    public virtual void EnterZone(WalkQuizZoneHandler zone)
    {
		// Reached from the zone's trigger or from EndFly.
		currentGameItem = GetGameItemByZone(zone);
		
		currentGameItem.icon.SetFacing(mainCamera.transform);
		currentGameItem.icon.SetOcclusion(false);
		currentGameItem.icon.FadeOut();
		// Turning triggering off stops the zone from calling this method again while the question
		// is open.
		currentGameItem.zone.SetTriggering(false);
		// Reparents the camera to the controller and clears any pending move.
		ResetAutoMove();
		
		SetCameraFreeze(true);
		DoShowQuestion();
		quizWalkState = QuizWalkState.Answering;
	}

    public override void Update()
    {
        base.Update();
		
		// A frame with a move pending runs StartFlying first and then DoFly on later frames. The
		// first frame after the move clears with flying still set runs EndFly.
		if(moveStruct.IsMoving())
		{
			if(!flying)
			{
				StartFlying();
			}
			else
			{
				DoFly();
			}
			Debug.DrawLine(moveStruct.startPosition, moveStruct.endPosition, Color.red);
		}
		else
		{
			if(flying)
			{
				EndFly();
			}
		}
		
		// Outside play mode only, draws a line from each icon to its zone.
		if(!Application.isPlaying)
		{
			for(int i = 0; i < gameItems.Length; i++)
			{
				Debug.DrawLine(gameItems[i].icon.transform.position, gameItems[i].zone.transform.position);
			}
		}
    }
	
	public virtual void StartFlying()
	{
		// Camera height above the ground below it. If the downward ray hits nothing, the height
		// stays 0.
		float currentZoneToPlayerHeight = 0f;
		
		RaycastHit _hit = new RaycastHit();
        if (Physics.Raycast(mainCamera.transform.position, -Vector3.up, out _hit))
        {
			currentZoneToPlayerHeight = (mainCamera.transform.position - _hit.point).magnitude;
        }
		
		// Detached so that moving the controller below does not drag the camera along; DoFly then
		// moves the camera in world space.
		mainCamera.transform.parent = null;
		
		// Stops short of the icon by half the zone's scale length. For a scale of (2,2,2) the
		// magnitude is about 3.46, so the point lands about 1.73 units from the icon, on the
		// camera's side.
		float offset = currentGameItem.zone.transform.lossyScale.magnitude * .5f;
		Vector3 modifiedEndPosition = Vector3.zero;
		Vector3 pullBackDirection = (mainCamera.transform.position - currentGameItem.icon.transform.position).normalized;
		modifiedEndPosition = currentGameItem.icon.transform.position + (offset * pullBackDirection);
		
		// The controller is placed on the ground under that point at the same height the camera
		// had. If nothing is below the point, the controller does not move.
		if(Physics.Raycast(modifiedEndPosition, -Vector3.up, out _hit))
		{
			modifiedEndPosition.y = _hit.point.y + currentZoneToPlayerHeight;
			characterController.transform.position = modifiedEndPosition;
		}
		
		flying = true;
	}
	public virtual void DoFly()
	{
		// SmoothStep eases the start and end of the flight; it returns 1 once progress reaches 1.
		float lerpValue = Mathf.SmoothStep(0f, 1f, moveStruct.progress);
		
		if(lerpValue < 1f)
		{
			mainCamera.transform.position = Vector3.Lerp(moveStruct.startPosition, characterController.transform.position , lerpValue);
			// The target rotation is recomputed from the camera's current position each frame, so
			// the camera stays aimed at the icon as it moves.
			mainCamera.transform.rotation = Quaternion.Lerp(moveStruct.startRotation, Quaternion.LookRotation(currentGameItem.icon.transform.position - mainCamera.transform.position) , lerpValue);
		}
		else
		{  
			// Ends the move. ResetData leaves progress as it is; the next Move sets it back to 0.
			moveStruct.ResetData();
		}
		
		moveStruct.progress += Time.deltaTime * autoMoveSpeed;
	}
	public virtual void EndFly()
	{
		// The controller already sits at the measured height, so a zero local offset puts the
		// camera at the flight's end point.
		mainCamera.transform.parent = characterController.transform;
		mainCamera.transform.localPosition = Vector3.zero;
		
		// Opens the question at the end of the flight without waiting for the zone's trigger.
		EnterZone(currentGameItem.zone);
		
		flying = false;
	}

    /// <summary>
    /// Walks up from the parent and returns the first component of the given type. Returns null
    /// when no ancestor has one or the reference is null.
    /// </summary>
    public virtual System.Object GetParentComponent(Transform objectReference, System.Type type)
    {
        System.Object target = null;
        if (objectReference != null)
        {
            Transform transform = objectReference.transform.parent;
            while (transform != null)
            {
                target = transform.GetComponent(type);
                if (target != null)
                {
                    return target;
                }
                transform = transform.parent;
            }
        }
        return null;
    }
	
	public override void ResetLogic()
	{
		base.ResetLogic();
		// Turns every item off: inactive, disabled, hidden and not rotating.
		ResetGameItems();
	}
	
	
	public override void ResetData()
    {
        base.ResetData();
		currentGameItem = null;
    }
	
	public override void ResetWindows()
    {
		base.ResetWindows();
    }
    public override void ResetWindowQuiz()
    {
		base.ResetWindowQuiz();
    }
	/// <summary>
	/// Re-syncs the first-person angles, re-enables click-to-walk and unfreezes the camera. The
	/// state returns to Walking even when the camera or controller is missing.
	/// </summary>
	public virtual void ResetCamera()
	{
		if(characterController != null && mainCamera != null)
		{
			((kCameraFirstPerson)mainCamera).UpdateLocalEulerAngles();
			((kCameraFirstPerson)mainCamera).clickSettings.enabled = true;
			mainCamera.freezed = false;
		}
		quizWalkState = QuizWalkState.Walking;
	}
	public virtual void ResetAutoMove()
	{
		// Puts the camera back under the controller at zero offset and clears the move.
		mainCamera.transform.parent = characterController.transform;
		mainCamera.transform.localPosition = Vector3.zero;
		moveStruct.ResetData();
	}
	
	/// <summary>
	/// Hands this logic to every icon and zone, which their click and trigger handlers need, and
	/// then turns every item fully on with its alpha restored.
	/// </summary>
	public virtual void InitGameItems()
	{
		for(int i = 0; i < gameItems.Length; i++)
		{
			if(gameItems[i].icon != null)
			{
				gameItems[i].icon.SetLogic(this);
				gameItems[i].icon.ResetClickPosition();
			}
			if(gameItems[i].zone != null)
			{
				gameItems[i].zone.SetLogic(this);
			}
			
			gameItems[i].SetActive(true);
			gameItems[i].SetEnabled(true);
			gameItems[i].SetVisible(true);
			gameItems[i].SetRotating(true);
			gameItems[i].icon.SetFacing(null);
			gameItems[i].ResetAlpha();
		}
	}
	public virtual void ResetGameItems()
	{
		for(int i = 0; i < gameItems.Length; i++)
		{
			gameItems[i].SetActive(false);
			gameItems[i].SetEnabled(false);
			gameItems[i].SetVisible(false);
			gameItems[i].SetRotating(false);
			gameItems[i].icon.SetFacing(null);
			gameItems[i].ResetAlpha();
		}
	}
	
	public virtual void SetCameraFreeze(bool freeze)
	{
		// With a delay of 0 the coroutine never yields, so StartCoroutine runs it to the end
		// before returning and the freeze applies at once.
		StartCoroutine(SetCameraFreeze(freeze, 0f));
	}
	public virtual IEnumerator SetCameraFreeze(bool freeze, float delay)
	{
		if(mainCamera != null)
		{
			if(delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}
			mainCamera.freezed = freeze;
			// Freezing also stops any walk in progress and hides the click arrow.
			if(freeze)
			{
				((kCameraFirstPerson)mainCamera).StopWalking();
				k.fpsClickArrow.Hide();
			}
		}
	}
	
	public virtual void SetGameItemsActive(bool _active)
	{
		for(int i = 0; i < gameItems.Length; i++)
		{
			gameItems[i].SetActive(_active);
		}
	}
	public virtual void SetGameItemsEnabled(bool _enabled)
	{
		for(int i = 0; i < gameItems.Length; i++)
		{
			gameItems[i].SetEnabled(_enabled);
		}
	}
	public virtual void SetGameItemsVisible(bool _visible)
	{
		for(int i = 0; i < gameItems.Length; i++)
		{
			gameItems[i].SetVisible(_visible);
		}
	}
	public virtual void SetGameItemsRotating(bool _rotating)
	{
		for(int i = 0; i < gameItems.Length; i++)
		{
			gameItems[i].SetRotating(_rotating);
		}
	}
	
	/// <summary>
	/// Linear search that returns the first item whose icon matches, or null if none does.
	/// </summary>
	public virtual WalkQuizGameItem GetGameItemByIcon(WalkQuizIconHandler icon)
	{
		WalkQuizGameItem returnValue = null;
		for(int i = 0; i < gameItems.Length; i++)
		{
			if(gameItems[i].icon == icon)
			{
				returnValue = gameItems[i];
				break;
			}
		}
		return returnValue;
	}
	public virtual WalkQuizGameItem GetGameItemByZone(WalkQuizZoneHandler zone)
	{
		WalkQuizGameItem returnValue = null;
		for(int i = 0; i < gameItems.Length; i++)
		{
			if(gameItems[i].zone == zone)
			{
				returnValue = gameItems[i];
				break;
			}
		}
		return returnValue;
	}
}
