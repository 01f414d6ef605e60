using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
[System.Serializable]
public class HanoiRobotArmHandler : MonoBehaviour
{
	// Extension Container
	[HideInInspector]
	public string additionalProperties;

	public HanoiRobotArmHandlerMode handlerMode = HanoiRobotArmHandlerMode.Manual; 			// operating 'mode'
	public HanoiRobotArmHandlerState handlerState = HanoiRobotArmHandlerState.StandBy;			// operating 'state'

	public HanoiRobotArmHandlerAnimationControl animationControl = new HanoiRobotArmHandlerAnimationControl();	// control for intro and outro animation
	public HanoiRobotArmHandlerGrabberControl grabberControl = new HanoiRobotArmHandlerGrabberControl();			// control for grabber animation
	public HanoiRobotArmHandlerMoveData move = new HanoiRobotArmHandlerMoveData();													// controlling rod load/unload triggers

	public HanoiRobotArmHandlerRod rodFrom = new HanoiRobotArmHandlerRod();															// rod moving the disk to the next one
	public HanoiRobotArmHandlerRod rodTemp = new HanoiRobotArmHandlerRod();															// temporary rod
	public HanoiRobotArmHandlerRod rodTo = new HanoiRobotArmHandlerRod();																// final destination rod

	public Animation robotAnimation;			// optional animation reutrned by pelvis upon isolation

	public AnimationClip offAnimationClip;		// off animation clip, needed to detach mechanic

	public HanoiRobotArmHandlerDisk[] diskPool = new HanoiRobotArmHandlerDisk[0];

	public Transform hand ;
	public Transform elbow ;
	public Transform shoulder ;
	public Transform hip ;

	public float handRotation = 0;
	public float elbowRotation = 0;
	public float shoulderRotation = 0;
	public float hipRotation = 0;

	public Transform grabberHead ;

	public Transform heightControlTransform ;
	public Transform depthControlTransform ;
	public Transform rotationControlTransform ;

	public Transform targetOffsetTransform ;
	public Transform targetTransform ;

	public bool applyRotation = false;

	public bool hipFollowsTarget = false;

	public HanoiRobotArmHandlerStateData[] stateData = new HanoiRobotArmHandlerStateData[0];
	public int stateIndex = -1;

	public AnimationAssembler animationAssembler;
	public bool createClip = false;

	public int diskCount = 13;
	public float diskSizeMax = 1;
	public float diskSizeMin = 1;

	public float diskSize = 1;
	public float diskHeight = 0.7f;
	public float grabDistance = 13.58406f;

	public HanoiRobotArmHandlerStepData[] stepQueue = new HanoiRobotArmHandlerStepData[0];
	public HanoiRobotArmHandlerStepQueueData[] solutions = new HanoiRobotArmHandlerStepQueueData[0];

	public HanoiRobotArmHandlerStepCurveData stepCurveData = new HanoiRobotArmHandlerStepCurveData();
	public HanoiRobotArmHandlerStepData stepData;

	[Range(0, 1)]
	public float stepQueueProgress = 0;
	public bool updateStepQueueProgress = false;

	[Range(0, 1)]
	public float overallProgress = 0;
	public bool updateOverallProgress = false;

	public int playQueueSpeed = 0;

	public kAnimationPlayer playQueuePlayer;
	public Animation playQueuePlayerDummy;
	public int playQueuePlayerIndex = 0;

	public int stepIndex = 0;
	public bool generateMoves = false;
	public int generateMovesCount = 3;
	public string generateMovesDebug = "";

	public HanoiRobotArmCounterPanelHub counterPanelHub;

	// demo mode stuff
	public HanoiRobotArmDemoTransition demoTransition;
	public HanoiRobotArmDemo demo;
	public float demoLerpSpeed = 1;
	float demoInterpolation = 0;

	int lastPlayQueueSpeed = 0;
	Vector3 grabEndPoint;

	float controlDistance;
	float targetDistance;

	bool introActive = false;
	bool outroActive = false;
	HanoiRobotArmHandlerMode desiredHandlerMode;

	int lastDiskCount = 13;

	float lastHipRotation;
	float lastHandRotation;
	float lastElbowRotation;
	float lastShoulderRotation;
	float lastGrabberControl;

	public bool endGame = false;
	public WindowQuiz windowQuiz;
	public int stepCount = 0;
	public HanoiRobotArmStartPanelHandler startPanelHandler;
	bool evaulationShown = false;
	float endGameCounter = 0;

	HanoiRobotArmHandlerStepData currentStepData = null;
	bool doStartIntro = false;
	bool doStartOutro = false;
	float stepProgressIndexFloorRaw;
	float stepProgressIndexFloor;
	float stepProgressIndexCeil;
	float stepProgressIndexMod;
	float lastStepQueueProgress;
	float minimumProgressDelta;
	float currentProgressDelta;
	int progressLerpIterationCount;
	float progressDirection;
	float lastProgress;
	Vector3 tempPos;

	// Use this for initialization
	public virtual void Start ()
	{
		// making all mesh collider to box, in case they aren't
		if (Application.isPlaying == true)
		{
			// Toggling convex on and back off, together with clearing isTrigger, is applied in
			// play mode only to all MeshColliders in the scene, including ones outside this arm.
			var list = GameObject.FindObjectsOfType<MeshCollider>();

			foreach (var c in list)
			{
				c.convex = true;
				c.isTrigger = false;
				c.convex = false;
			}
		}
	}
	
	public virtual void SetState(HanoiRobotArmHandlerState _handlerState)
	{
		UnityEngine.Debug.Log(this.gameObject.name + " - SetState " + _handlerState.ToString());

		switch(_handlerState)
		{
		case HanoiRobotArmHandlerState.In:
			// start indraw animation and reset the rods
			if(counterPanelHub != null)
			{
				counterPanelHub.mode = HanoiRobotArmCounterPanelHubMode.Progress;
			}

			// Leaving StandBy plays the intro; any other change into In plays the outro first, and
			// after the outro ends the rods are reset.
			if(handlerState != _handlerState)
			{
				if(handlerState == HanoiRobotArmHandlerState.StandBy)
				{
					StartIntro();
				}
				else
				{
					StartOutro();
				}
			}
			break;
		case HanoiRobotArmHandlerState.Out:
			// start outdraw animation and reset the rods
			if(counterPanelHub != null)
			{
				counterPanelHub.mode = HanoiRobotArmCounterPanelHubMode.Progress;
			}

			if(handlerState != _handlerState)
			{
				StartOutro();
			}
			break;
		case HanoiRobotArmHandlerState.StandBy:
			// disable animation and chill
			if(counterPanelHub != null)
			{
				counterPanelHub.mode = HanoiRobotArmCounterPanelHubMode.StandBy;
			}

			if(handlerState != _handlerState)
			{
				StartOutro();
			}
			break;
		}

		// Every state request clears the user move count, even when the state does not change.
		ResetStepCount();

		handlerState = _handlerState;
	}

	public virtual void ResetStepCount()
	{
		// resetting (user facing) move count and closing evaluation panel
		stepCount = 0;
		if(evaulationShown == true && windowQuiz != null)
		{
			windowQuiz.Hide();
		}
		// The evaluation window is held back for 5 seconds after any reset, so a solved layout
		// seen in that window does not trigger it.
		endGameCounter = Time.time + 5f;
		evaulationShown = false;
	}

	public virtual void SetMode(HanoiRobotArmHandlerMode _handlerMode)
	{
		// update the mode and reset user counter
		handlerMode = _handlerMode;
		ResetStepCount();
	}

	public virtual void SetDemo()
	{
		handlerMode = HanoiRobotArmHandlerMode.Demo;
		desiredHandlerMode = HanoiRobotArmHandlerMode.Demo;
		demoTransition = HanoiRobotArmDemoTransition.DemoIn;
		demoInterpolation = 0;

		// Captures the current pose as the starting point of the demo interpolation.
		lastHipRotation = hipRotation;
		lastHandRotation = handRotation;
		lastElbowRotation = elbowRotation;
		lastShoulderRotation = shoulderRotation;
		lastGrabberControl = grabberControl.grabberProgress;
	}

	public virtual void SetManual()
	{
		// reset user counter and assure the arm is FRONT, trigger transition if applyable
		ResetStepCount();

		animationControl.heightState = 1;

		if(handlerMode == HanoiRobotArmHandlerMode.Demo)
		{
			demoTransition = HanoiRobotArmDemoTransition.DemoOut;
			// Starts the interpolation from 1 so that DemoOut blends from the demo pose back to
			// the pose stored by SetDemo. The mode switches only when the blend ends.
			demoInterpolation = 1;
			desiredHandlerMode = HanoiRobotArmHandlerMode.Manual;
		}
		else
		{
			handlerMode = HanoiRobotArmHandlerMode.Manual;
		}
	}

	public virtual void SetAutomatic()
	{
		// assure the arm is FRONT, trigger transition if applyable
		if(handlerMode == HanoiRobotArmHandlerMode.Demo)
		{
			demoTransition = HanoiRobotArmDemoTransition.DemoOut;
			demoInterpolation = 1;
			desiredHandlerMode = HanoiRobotArmHandlerMode.Queue;
		}
		else
		{
			handlerMode = HanoiRobotArmHandlerMode.Queue;
		}
	}

	/// <summary>
	/// true, if move is possible
	/// </summary>
	public virtual bool CanMove(HanoiRobotArmHandlerRod _rodFrom, HanoiRobotArmHandlerRod _rodTo)
	{
		// A move is allowed onto an empty rod, or onto a larger top disk. The last element of the
		// disks array is the top of the stack. Equal sizes are refused.
		return (_rodTo.disks.Length == 0 && _rodFrom.disks.Length != 0) 
			|| (_rodFrom.disks.Length != 0 && _rodTo.disks.Length != 0 && _rodFrom.disks[_rodFrom.disks.Length - 1].size < _rodTo.disks[_rodTo.disks.Length - 1].size);
	}

	/// <summary>
	/// move the top disk from rod to rod
	/// </summary>
	public virtual void DoMove(HanoiRobotArmHandlerRod _rodFrom, HanoiRobotArmHandlerRod _rodTo)
	{
		DoMove(_rodFrom, _rodTo, false);
	}

	public virtual void DoMove(HanoiRobotArmHandlerRod _rodFrom, HanoiRobotArmHandlerRod _rodTo, bool animateStep)
	{
		int rodIndex = 0;

		stepCount++; // include this step in the user counter

		// handle for animation
		if(animateStep)
		{
			// check if no other is already working
			if(currentStepData == null || currentStepData.active == false)
			{
				// grab the global turn state of previous step, if there is a step!
				float newTurnStateOrigin = 0;
				// Carries over the previous step's end turn state, so a new animated move starts
				// where the arm currently is.
				if(currentStepData != null)
				{
					newTurnStateOrigin = currentStepData.turnStateTo;
				}

				// setup stepdata
				currentStepData = new HanoiRobotArmHandlerStepData();
				currentStepData.Setup(this, _rodFrom, _rodTo);

				// take over the global turn state offset
				currentStepData.turnStateOrigin = newTurnStateOrigin;

				// fire it up, right here, right now!
				currentStepData.active = true;
			}
		}
		// handle for instant change
		else
		{
			// check if can move
			if(_rodFrom.disks.Length == 0)
			{
				return;
			}

			// Rebuilds the source rod without its last (top) disk and appends that disk to the
			// target. Disks are moved only when CanMove allows it.
			HanoiRobotArmHandlerDisk[] shortenDisks = new HanoiRobotArmHandlerDisk[0];

			if (CanMove(_rodFrom, _rodTo) == true)
			{
				for(rodIndex = 0; rodIndex < _rodFrom.disks.Length; rodIndex++)
				{
					if(rodIndex < _rodFrom.disks.Length - 1)
					{
						// we keep this dsik after building new rod
						shortenDisks = shortenDisks.Concat(new HanoiRobotArmHandlerDisk[1]{_rodFrom.disks[rodIndex]}).ToArray();
					}
					else
					{
						// we move this one into new rod
						_rodTo.disks = _rodTo.disks.Concat(new HanoiRobotArmHandlerDisk[1]{_rodFrom.disks[rodIndex]}).ToArray();
					}
				}//rodfrom disks

				// new rod without the moved disk
				_rodFrom.disks = shortenDisks;
			}//is there a disk
		}
	}

	public virtual void AddDisk(HanoiRobotArmHandlerDisk disk, HanoiRobotArmHandlerRod rod)
	{
		int rodIndex = 0;

		// disk should always jump to rod
		if (rod != rodFrom)
		{
			RemoveDisk(disk, rodFrom);
		}
		if (rod != rodTemp)
		{
			RemoveDisk(disk, rodTemp);
		}
		if (rod != rodTo)
		{
			RemoveDisk(disk, rodTo);
		}

		bool isInRod = false;
		// already in rod, so don't put it in twice
		for(rodIndex = 0; rodIndex < rod.disks.Length; rodIndex++)
		{
			if(rod.disks[rodIndex] == disk)
			{
				isInRod = true;
				break;
			}
		}

		// put it in rod
		if (!isInRod)
		{
			rod.disks = rod.disks.Concat(new HanoiRobotArmHandlerDisk[1]{disk}).ToArray();
		}
	}

	// checking if a disk is attached to the grabber head
	public virtual bool DiskAttached()
	{
		int diskIndex = 0;

		// one is enough
		for(diskIndex = 0; diskIndex < diskPool.Length; diskIndex++)
		{
			if (diskPool[diskIndex].transform.parent == grabberHead)
			{
				return true;
			}
		}

		return false;
	}

	// attaching a disk to grabber head
	public virtual void AttachToHead(HanoiRobotArmHandlerDisk disk)
	{
		if (grabberHead != null)
		{
			disk.transform.parent = grabberHead;
			disk.transform.localPosition = Vector3.zero;
			disk.transform.localEulerAngles = Vector3.zero;
		}
	}

	public virtual void RemoveDisk(HanoiRobotArmHandlerDisk disk, HanoiRobotArmHandlerRod rod)
	{
		int rodIndex = 0;
		HanoiRobotArmHandlerDisk[] shortenDisks = new HanoiRobotArmHandlerDisk[0];

		// generating a new rod without this disk - C# magic
		for(rodIndex = 0; rodIndex < rod.disks.Length; rodIndex++)
		{
			if (rod.disks[rodIndex] != disk)
			{
				shortenDisks = shortenDisks.Concat(new HanoiRobotArmHandlerDisk[1]{rod.disks[rodIndex]}).ToArray();
			}
		}

		rod.disks = shortenDisks;
	}

	public virtual void AddStep(HanoiRobotArmHandlerStepData stepData)
	{
		stepQueue = stepQueue.Concat(new HanoiRobotArmHandlerStepData[1]{stepData}).ToArray();
	}

	/// <summary>
	/// Move the disk from origin rod to target rod, including a shohw animation time
	/// </summary>
	public virtual void Move(HanoiRobotArmHandlerRod _rodFrom, HanoiRobotArmHandlerRod _rodTo)
	{
		stepData = new HanoiRobotArmHandlerStepData();
		stepData.Setup(this, _rodFrom, _rodTo);

		AddStep(stepData);

		// performing the move
		if(_rodFrom.disks.Length != 0)
		{
			DoMove(_rodFrom, _rodTo);
		}
	}

	/// <summary>
	/// Creates new rod setup for new move count
	/// reset step index to zero
	/// </summary>
	public virtual void ResetRods()
	{
		bool isUp = false;

		UnityEngine.Debug.Log(this.gameObject.name + " - ResetRods" ?? "");

		if (handlerState != HanoiRobotArmHandlerState.StandBy)
		{
			// checking the direction of the reset
			if (animationControl.inAndOut < 1)
			{
				isUp = false;
			}
			else
			{
				isUp = true;
			}

			if(isUp)
			{
				StartOutro();
			}
			else
			{
				StartIntro();
			}
		}

		ResetStepCount();
	}

	public virtual void StartIntro()
	{
		UnityEngine.Debug.Log(this.gameObject.name + " - StartIntro" ?? "");

		// deferr 'intro' action if disk is attached (to wait for detach)
		if(!DiskAttached())
		{
			DoStartIntro();
		}
		else
		{
			doStartIntro = true;
		}
	}

	public virtual void DoStartIntro()
	{
		DoResetRods();

		// starting intro animation
		animationControl.inAndOut = 0;

		introActive = true;
		outroActive = false;
	}

	public virtual void StartOutro()
	{
		UnityEngine.Debug.Log(this.gameObject.name + " - StartOutro" ?? "");

		// deferr 'outro' action if disk is attached (to wait for detach)
		if(!DiskAttached())
		{
			DoStartOutro();
		}
		else
		{
			doStartOutro = true;
		}
	}

	public virtual void DoStartOutro()
	{
		playQueueSpeed = 0;

		animationControl.inAndOut = 1;

		introActive = false;
		outroActive = true;
	}

	public virtual bool TransitionInPorgress(){
		if (doStartIntro || doStartOutro || introActive || outroActive)
			return true;
		else
			return false;

	}

	public virtual void DoResetRods()
	{
		// rewinding queue
		if (playQueuePlayer)
		{
			playQueuePlayer.Rewind();
		}

		if (playQueuePlayerDummy)
		{
			playQueuePlayerDummy[playQueuePlayerDummy.clip.name].time = 0;
		}

		rodFrom.disks = new HanoiRobotArmHandlerDisk[0];
		rodTemp.disks = new HanoiRobotArmHandlerDisk[0];
		rodTo.disks = new HanoiRobotArmHandlerDisk[0];

		int diskIndex = 0;
		int rodCloneIndex = 0;

		// filling the from rod profit only with locatily active disks
		for(diskIndex = 0; diskIndex < diskPool.Length; diskIndex++)
		{
			// revert single disk order
			rodCloneIndex = diskPool.Length - diskIndex - 1;

			if(diskIndex < diskCount)
			{
				diskPool[rodCloneIndex].gameObject.SetActive(true);

				rodFrom.disks = rodFrom.disks.Concat(new HanoiRobotArmHandlerDisk[1]{diskPool[rodCloneIndex]}).ToArray();
			}
			else
			{
				diskPool[rodCloneIndex].gameObject.SetActive(false);
			}
		}//disks

		animationControl.heightState = 1;
		animationControl.SetTurnState(0, HanoiRobotArmHandlerAnimationControlSetSource.InAndOut);

		// animation need to be played from the beginning
		// and needs to be empty
		// first time is special
		if (UnityEngine.Application.isPlaying)
		{
			// When no stored solution exists for this count, one is generated and stored here, and
			// the disks that GenerateMoves moved are stacked again.
			GetSolution(diskCount);
		}

		// resetting the progress ratio
		if (updateOverallProgress == true)
		{
			overallProgress = 0;
		}
		else if (updateStepQueueProgress == true)
		{
			stepQueueProgress = 0;
		}

		currentStepData = null;
	}//rods

	public virtual void GetSolution(int _diskCount)
	{
		if (FindSolution(_diskCount) == null)
		{
			generateMovesCount = _diskCount;

			stepQueue = new HanoiRobotArmHandlerStepData[0];
			GenerateMoves(generateMovesCount - 1, rodFrom, rodTo, rodTemp);

			AddSolution();
			DoResetRods();
		}
	}

	// updating the whole animation?
	public virtual void UpdateStepQueueProgress()
	{
		int stepQueueIteration = 0;
		int progressLerpIteration = 0;
		float progressDelta = 0;

		if (UnityEngine.Application.isPlaying)
		{
			// progress ecternal current step

			if (currentStepData != null && currentStepData.active == true)
			{
				// Scales one step length to 8 progress units. This is the same 0..8 scale that
				// ExecuteProgressStep and SetProgressOnStep use, and 8 marks completion.
				progressDelta = (Time.deltaTime / stepCurveData.stepLength) * 8;

				// The arm first has to reach readiness 1 before the step itself starts advancing.
				// Until then the step progress is held at 0.
				if (animationControl.GetArmReady() < 1)
				{
					animationControl.SetArmReady(animationControl.GetArmReady() + progressDelta, HanoiRobotArmHandlerAnimationControlSetSource.Queue);
					currentStepData.progress = 0;// 1 = instant
				}
				else
				{
					currentStepData.progress = currentStepData.progress + progressDelta;
				}

				currentStepData.Update(this);

				if (currentStepData.progress > 8)
				{
					currentStepData.active = false;
				}
			}
	

			if ( (handlerState == HanoiRobotArmHandlerState.In && 
				  handlerMode == HanoiRobotArmHandlerMode.Queue) ||
				  doStartOutro)
			{
				// Reserves one slot of the overall progress at each end for the arm to come down
				// and go back up. For 7 steps that is 1/9, so overall 0..0.111 is kick-in,
				// 0.889..1 is kick-out and the middle maps onto the queue.
				float kickInRange = 1f / (GetQueueLength() + 2);

				if (updateOverallProgress)
				{
					// driving the overall progress (only dirven on 18-01-18)
					if ( overallProgress <= kickInRange)
					{
						// arm kick-in
						// arm down in
						animationControl.SetArmReady(overallProgress / kickInRange, HanoiRobotArmHandlerAnimationControlSetSource.Queue);

						if (GetQueueLength() > 0 && stepQueueProgress > 0 && stepQueueProgress < 1)
						{
							animationControl.SetTurnState(GetQueueItem(0).turnStateFrom, HanoiRobotArmHandlerAnimationControlSetSource.InAndOut);
						}

						animationControl.heightState = 1;
						stepQueueProgress = 0; // make sure the queue progress is zero
					}
					else if (overallProgress >= 1 - kickInRange)
					{
						// arm kick-out
						// arm down in
						animationControl.SetArmReady(1 - (overallProgress - (1 - kickInRange)) / kickInRange, HanoiRobotArmHandlerAnimationControlSetSource.Queue);

						if (GetQueueLength() > 0 && stepQueueProgress > 0 && stepQueueProgress < 1 )
						{
							animationControl.SetTurnState(GetQueueItem(GetQueueLength() - 1).turnStateTo, HanoiRobotArmHandlerAnimationControlSetSource.InAndOut);
						}

						animationControl.heightState = 1;						
						stepQueueProgress = 1; // make sure the queue progress is complete
					}
					else
					{
						// we are ok, execute queue progress
						animationControl.SetArmReady(1, HanoiRobotArmHandlerAnimationControlSetSource.Queue);// full power in case of queue
						// Rescales the middle band to 0..1. With 7 steps an overall value of 0.5
						// gives (0.5 - 1/9) / (1 - 2/9) = 0.5.
						stepQueueProgress = (overallProgress - kickInRange) / (1 - kickInRange * 2);
					}
				}//ovreall

				// player
				if (playQueueSpeed != 0)
				{
					if (playQueuePlayerDummy != null)
					{
						// playing animation
						if (updateOverallProgress)
						{
							overallProgress = playQueuePlayerDummy[playQueuePlayerDummy.clip.name].time;
						}
						else if (updateStepQueueProgress)
						{
							stepQueueProgress = playQueuePlayerDummy[playQueuePlayerDummy.clip.name].time;
						}
					}
					else
					{
						float animationTime = GetQueueLength() * stepCurveData.stepLength;// full animation time with zero kick-in and outro
						progressDelta = (Time.deltaTime / animationTime);

						if (updateOverallProgress)
						{
							overallProgress = overallProgress + playQueueSpeed * progressDelta;
							overallProgress = Mathf.Clamp(overallProgress, 0, 1);// repeat option retriggers here due to availability of player dummy objects
						}
						else if (updateStepQueueProgress)
						{
							stepQueueProgress = stepQueueProgress + playQueueSpeed * progressDelta;
							stepQueueProgress = Mathf.Clamp(stepQueueProgress, 0, 1);// repeat option retriggers here due to availability of player dummy objects
						}
					}
				}//playQueueSpeed

				// lerp the steps for frame rates higher than 15
				minimumProgressDelta = 1f / (16f * GetQueueLength()); // 16 is represent a minimum 15 per second execution rate
				currentProgressDelta = stepQueueProgress - lastStepQueueProgress;

				if (Mathf.Abs(currentProgressDelta) > minimumProgressDelta)
				{
					// With 10 steps the minimum delta is 1/160. A jump of 0.05 replays 8 evenly
					// spaced values, starting at the last progress and stopping short of the new
					// one.
					progressLerpIterationCount = Mathf.FloorToInt(Mathf.Abs(currentProgressDelta) / minimumProgressDelta);

					for (progressLerpIteration = 0; progressLerpIteration < progressLerpIterationCount; progressLerpIteration++)
					{
						// The final value itself is not executed in this loop. The loop stops at
						// an interpolation of (count-1)/count, and the queue update below renders
						// the remaining part.
						ExecuteProgressStep(Mathf.Lerp(lastStepQueueProgress, stepQueueProgress, (progressLerpIteration + 0f) / progressLerpIterationCount));
					}
				}
				else
				{
					ExecuteProgressStep(stepQueueProgress);
				}
				lastStepQueueProgress = stepQueueProgress;

				// Chains the turn states so that each step starts where the previous one ended.
				// The first step starts from its own turnStateFrom.
				for(stepQueueIteration = 0; stepQueueIteration < GetQueueLength(); stepQueueIteration++)
				{
					if (stepQueueIteration == 0)
					{
						GetQueueItem(stepQueueIteration).turnStateOrigin = GetQueueItem(stepQueueIteration).turnStateFrom;
					}
					else
					{
						GetQueueItem(stepQueueIteration).turnStateOrigin = GetQueueItem(stepQueueIteration - 1).turnStateTo;
					}

					GetQueueItem(stepQueueIteration).Update(this);
				}

				// count the steps
				UpdateStepIndex();
			}
		}//play mode
	}//update

	public virtual void UpdateStepIndex()
	{
		int stepIndexItter = 0;

		for (stepIndexItter = 0; stepIndexItter < GetQueueLength(); stepIndexItter++)
		{
			if (GetQueueItem(stepIndexItter).active)
			{
				stepIndex = stepIndexItter;

				return;
			}
		}//queue
	}

	public virtual void ExecuteProgressStep(float _stepQueueProgress)
	{
		int i = 0;
		int index = 0;

		// spot for all the positions of the surrounding disks to play queue animation properly
		stepProgressIndexFloorRaw = (_stepQueueProgress * GetQueueLength());
		stepProgressIndexFloor = Mathf.Floor(stepProgressIndexFloorRaw);
		stepProgressIndexCeil = stepProgressIndexFloor + 1;
		stepProgressIndexMod = _stepQueueProgress * GetQueueLength() - stepProgressIndexFloor;

		// setting the progress on all the steps.
		// active may be the 'current' one, but there are steps before and after that are
		// of higher progress then 0, depending whether they are 'done' or 'prepared'
		for (i = -10; i < 10; i++)
		{
			index = Mathf.FloorToInt(stepProgressIndexFloor) + i;

			if (index >= 0 && index < GetQueueLength())
			{
				if (index == stepProgressIndexFloor)
				{
					// current step
					GetQueueItem(index).SetStepActive(_stepQueueProgress > 0 && _stepQueueProgress < 1);

					// the disk on it's path from A to C
					SetProgressOnStep(index, stepProgressIndexMod * 8);
				}
				else
				{
					GetQueueItem(index).SetStepActive(false);

					if (index < stepProgressIndexFloor)
					{
						// behind the actual step, complete the disk and prepare the grabber
						SetProgressOnStep(index, 8);
					}
					else
					{
						// before the actual step, complete the disk and prepare the grabber
						SetProgressOnStep(index, 0);
					}
				}
			}
		}//for
	}

	public virtual void SetProgressOnStep(int stepIndex, float progress)
	{
		if (stepIndex < GetQueueLength() && stepIndex >= 0)
		{
			// The direction comes from this step's own last progress, so it does not depend on
			// the order in which steps are visited.
			if(GetQueueItem(stepIndex).progress < progress)
			{
				progressDirection = 1; // rod from
			}
			else
			{
				progressDirection = -1; // to rod
			}

			GetQueueItem(stepIndex).SetDirection(progressDirection);
			GetQueueItem(stepIndex).SetProgress(progress);
			GetQueueItem(stepIndex).Update(this);
		}

		lastProgress = progress;
	}

	public virtual void UpdateDiskPool()
	{
		int diskIndex = 0;
		int activeIndex = 0;

		// diskSize is the size increment per size unit. It divides the size range by the pool
		// length, so it is 0 when the maximum and minimum sizes are equal, and infinite with an
		// empty pool.
		diskSize = (diskSizeMax - diskSizeMin) / diskPool.Length;

		for(diskIndex = 0; diskIndex < diskPool.Length; diskIndex++)
		{
			diskPool[diskIndex].actualSize = diskSizeMin + diskPool[diskIndex].size * diskSize;

			// avoid overhead
			if((diskPool[diskIndex].GetLocalScale().x != diskPool[activeIndex].actualSize))
			{
				diskPool[diskIndex].SetLocalScale(new Vector3(
					diskPool[activeIndex].actualSize,
					diskPool[activeIndex].actualSize,
					1
				));
			}

			if (diskPool[diskIndex].gameObject.activeSelf)
			{
				activeIndex = activeIndex + 1;
			}
		}
	}

	public virtual void UpdateDemo()
	{
		bool lerp = false; // demo

		switch(demoTransition)
		{
		case HanoiRobotArmDemoTransition.None:
			ApplyDemo();
			lerp = false;
			break;
		case HanoiRobotArmDemoTransition.DemoIn:
			lerp = true;

			// The end is checked before the step, so interpolation overshoots by one frame. The
			// DemoOut branch below does the same on its side.
			if(demoInterpolation >= 1)
			{
				handlerMode = desiredHandlerMode;
				demoTransition = HanoiRobotArmDemoTransition.None;
			}
			demoInterpolation = demoInterpolation + Time.deltaTime * demoLerpSpeed;
			break;
		case HanoiRobotArmDemoTransition.DemoOut:
			lerp = true;

			if(demoInterpolation <= 0)
			{
				handlerMode = desiredHandlerMode;
				demoTransition = HanoiRobotArmDemoTransition.None;
			}
			demoInterpolation = demoInterpolation - Time.deltaTime * demoLerpSpeed;
			break;
		}//demoTransition

		if(lerp)
		{
			hipRotation = Mathf.Lerp(lastHipRotation, demo.hipRotation, demoInterpolation);
			handRotation = Mathf.Lerp(lastHandRotation, demo.handRotation, demoInterpolation);
			elbowRotation = Mathf.Lerp(lastElbowRotation, demo.elbowRotation, demoInterpolation);
			shoulderRotation = Mathf.Lerp(lastShoulderRotation, demo.shoulderRotation, demoInterpolation);
			grabberControl.grabberProgress = Mathf.Lerp(lastGrabberControl, demo.grabberProgress, demoInterpolation);
		}
	}

	public virtual void ApplyDemo()
	{
		if(handlerMode == HanoiRobotArmHandlerMode.Demo && demoTransition == HanoiRobotArmDemoTransition.None && demo != null)
		{
			hipRotation = demo.hipRotation;
			handRotation = demo.handRotation;
			elbowRotation = demo.elbowRotation;
			shoulderRotation = demo.shoulderRotation;
			grabberControl.grabberProgress = demo.grabberProgress;
		}
	}

	public virtual void UpdateStateData()
	{
		int stateDataIndex = 0;
		Vector3 lineStart;
		float addedHeight = diskHeight * 0.5f;

		for(stateDataIndex = 0; stateDataIndex < stateData.Length; stateDataIndex++)
		{
			// save vertical position
			stateData[stateDataIndex].height = addedHeight;

			// draw debug lines
			lineStart = rodTemp.rod.transform.position + Vector3.up * addedHeight;
			Debug.DrawLine(lineStart, lineStart + Vector3.right, Color.white);

			lineStart = rodFrom.rod.transform.position + Vector3.up * addedHeight;
			Debug.DrawLine(lineStart, lineStart + Vector3.right, Color.white);

			lineStart = rodTo.rod.transform.position + Vector3.up * addedHeight;
			Debug.DrawLine(lineStart, lineStart + Vector3.right, Color.white);

			addedHeight = addedHeight + diskHeight;

			// determine how far each disk is to the grabber end point
			stateData[stateDataIndex].endPointDistance = Vector3.Distance(lineStart, grabEndPoint);
		}

		if (stateIndex > -1 && stateIndex < stateData.Length)
		{
			hipRotation = stateData[stateIndex].hipRotation;
			shoulderRotation = stateData[stateIndex].shoulderRotation;
			elbowRotation = stateData[stateIndex].elbowRotation;
			handRotation = stateData[stateIndex].handRotation;
		}
	}//statedata update

	public virtual void UpdateMove()
	{
		// any step from rod to rod
		if(move.moveFromTemp)
		{
			Move(rodFrom, rodTemp);
			move.moveFromTemp = false;
		}
		if(move.moveFromTo)
		{
			Move(rodFrom, rodTo);
			move.moveFromTo = false;
		}
		if(move.moveTempFrom)
		{
			Move(rodTemp, rodFrom);
			move.moveTempFrom = false;
		}
		if(move.moveTempTo)
		{
			Move(rodTemp, rodTo);
			move.moveTempTo = false;
		}
		if(move.moveToFrom)
		{
			Move(rodTo, rodFrom);
			move.moveToFrom = false;
		}
		if(move.moveToTemp)
		{
			Move(rodTo, rodTemp);
			move.moveToTemp = false;
		}
		// A change of diskCount made in the inspector also triggers a full reset, and records the
		// new count as the size of the generated solution.
		if (move.reset || diskCount != lastDiskCount)
		{
			ResetRods();
			move.reset = false;
			generateMovesCount = diskCount;
			lastDiskCount = diskCount;
		}//full reset
	}

	// creates a clip for 0 - C taking turn state into consideration
	public virtual void CreateClip()
	{
		int stateDataIndex = 0;
		float key = 0;

		if (animationAssembler)
		{
			KeyframeStruct com = null;
			AnimationCurveStruct behindStepCamera = new AnimationCurveStruct("HanoiRobotArmHandler", "handRotation", "");
			AnimationCurveStruct gripperStepCamera = new AnimationCurveStruct("HanoiRobotArmHandler", "elbowRotation", "");
			AnimationCurveStruct overviewCamera = new AnimationCurveStruct("HanoiRobotArmHandler", "shoulderRotation", "");
			AnimationCurveStruct geo1Cycle = new AnimationCurveStruct("HanoiRobotArmHandler", "hipRotation", "");

			for(stateDataIndex = 0; stateDataIndex < stateData.Length; stateDataIndex++)
			{
				// Keys are spread evenly from 0 to 1. A single state entry divides by zero.
				key = (stateDataIndex + 0f) / (stateData.Length - 1);

				com = new KeyframeStruct(key, stateData[stateDataIndex].handRotation, KeyframeStructTangentTpye.BrokenLinear, KeyframeStructTangentTpye.BrokenLinear);
				behindStepCamera.keys = behindStepCamera.keys.Concat(new KeyframeStruct[1]{com}).ToArray();

				com = new KeyframeStruct(key, stateData[stateDataIndex].elbowRotation, KeyframeStructTangentTpye.BrokenLinear, KeyframeStructTangentTpye.BrokenLinear);
				gripperStepCamera.keys = gripperStepCamera.keys.Concat(new KeyframeStruct[1]{com}).ToArray();

				com = new KeyframeStruct(key, stateData[stateDataIndex].shoulderRotation, KeyframeStructTangentTpye.BrokenLinear, KeyframeStructTangentTpye.BrokenLinear);
				overviewCamera.keys = overviewCamera.keys.Concat(new KeyframeStruct[1]{com}).ToArray();

				com = new KeyframeStruct(key, stateData[stateDataIndex].hipRotation, KeyframeStructTangentTpye.BrokenLinear, KeyframeStructTangentTpye.BrokenLinear);
				geo1Cycle.keys = geo1Cycle.keys.Concat(new KeyframeStruct[1]{com}).ToArray();

			}//for

			// Only the hand, elbow and shoulder curves are added to the assembler; the hip curve
			// is built but not passed on.
			AddCurve(behindStepCamera);
			AddCurve(gripperStepCamera);
			AddCurve(overviewCamera);

			animationAssembler.SetTangents();
			animationAssembler.SmoothTangents();
			animationAssembler.CreateAnimation();

			animationAssembler.targetClip.wrapMode = WrapMode.ClampForever;
		}
	}

	public virtual void AddCurve(AnimationCurveStruct curve)
	{
		int i = 0;
		int j = 0;
		int cIndex = -1;

		// for edit first we need to add index numbers down at the line below brain!
		for(i = 0; i < animationAssembler.curves.Length; i++)
		{
			for(j = 0; j < animationAssembler.curves[i].keys.Length; j++)
			{
				// Keys that have no "#" get their index added in front, once per key.
				if(animationAssembler.curves[i].keys[j].name.IndexOf("#") == -1)
				{
					animationAssembler.curves[i].keys[j].name = "#" + j + " " + animationAssembler.curves[i].keys[j].name;
				}
			}

			if(animationAssembler.curves[i].type == curve.type &&
				animationAssembler.curves[i].propertyName == curve.propertyName &&
				animationAssembler.curves[i].path == curve.path)
			{
				cIndex = i;
				break;
			}
		}//curves
			
		if (cIndex > -1)
		{
			animationAssembler.curves[cIndex] = curve;
		}
		else
		{
			animationAssembler.curves = animationAssembler.curves.Concat(new AnimationCurveStruct[1]{curve}).ToArray();
		}
	}//addcurve

	/// <summary>
	///recursive function to create a list of steps for the arm to follow
	/// </summary>
	/// <param name="fromRod">Origin rod</param>
	/// <param name="toRod">Destiantion rod</param>
	/// <param name="tempRod">temp rod for building a path</param>
	public virtual void GenerateMoves(int count, HanoiRobotArmHandlerRod fromRod, HanoiRobotArmHandlerRod toRod, HanoiRobotArmHandlerRod tempRod)
	{
		// Base case for one disk. Calling with count = n - 1 produces 2^n - 1 moves, for example 7
		// moves for 3 disks. Passing a negative count never reaches 0 and recurses until the stack
		// overflows.
		if (count == 0)
		{
			generateMovesDebug = generateMovesDebug + fromRod.name + " -> " + toRod.name + "\n";

			// Move also applies each step to the live rods right away, so the rods finish in the
			// solved layout. Update calls DoResetRods before generating for that reason.
			Move(fromRod, toRod);
			return;
		}

		GenerateMoves(count - 1, fromRod, tempRod, toRod);

		generateMovesDebug = generateMovesDebug + fromRod.name + " -> " + toRod.name + "\n";
		Move(fromRod, toRod);

		GenerateMoves(count - 1, tempRod, toRod, fromRod);
	}

	public virtual bool IntroActive()
	{
		return introActive;
	}

	public virtual bool OutroActive()
	{
		return outroActive;
	}

	public virtual void UpdateAnimationControl()
	{
		// datagather, intel and startIntro
		animationControl.Update(this);

		if(animationControl.startOutro)
		{
			StartOutro();
			animationControl.startOutro = false;
		}
		if(animationControl.startIntro)
		{
			StartIntro();
			animationControl.startIntro = false;
		}

		if (introActive)
		{
			animationControl.inAndOut = animationControl.inAndOut + Time.deltaTime;

			if (animationControl.inAndOut >= 1)
			{
				animationControl.inAndOut = 1;
				introActive = false;

				// When the intro finishes, automatic playback starts at normal speed.
				playQueueSpeed = 1;
			}
		}

		if (outroActive)
		{
			animationControl.inAndOut = animationControl.inAndOut + (Time.deltaTime);

			// The outro runs 2.5 seconds at one unit per second, while the intro stops at 1.
			// inAndOut then wraps to 0, and the rods are reset only when the arm is not in
			// StandBy.
			if (animationControl.inAndOut >= 2.5f)
			{
				animationControl.inAndOut = 0;

				// dont redraw if StandBy (so all animations stay there)
				if (handlerState != HanoiRobotArmHandlerState.StandBy)
				{
					ResetRods();
				}

				outroActive = false;
			}
		}
	}

	public virtual void AddSolution()
	{
		int solutionIndex = 0;
		int stepQueueIndex = 0;
		bool solutionReplaced = false;

		for(solutionIndex = 0; solutionIndex < solutions.Length; solutionIndex++)
		{
			// Every solution whose diskCount matches is overwritten, not only the first one. A new
			// holder object is created only when none matches.
			if (solutions[solutionIndex].diskCount == generateMovesCount)
			{
				solutions[solutionIndex].stepQueue = new HanoiRobotArmHandlerStepData[0];
				for(stepQueueIndex = 0; stepQueueIndex < stepQueue.Length; stepQueueIndex++)
				{
					// copy to different array, otherwises is gets lost afterwards
					solutions[solutionIndex].stepQueue = solutions[solutionIndex].stepQueue.Concat(new HanoiRobotArmHandlerStepData[1]{stepQueue[stepQueueIndex]}).ToArray();
				}

				solutionReplaced = true;
			}
		}

		if (!solutionReplaced)
		{
			HanoiRobotArmHandlerStepQueueData newStepQueue = new GameObject("newSolution").AddComponent<HanoiRobotArmHandlerStepQueueData>();
			newStepQueue.gameObject.transform.parent = transform;
			newStepQueue.diskCount = generateMovesCount;
			newStepQueue.stepQueue = new HanoiRobotArmHandlerStepData[0];

			for(stepQueueIndex = 0; stepQueueIndex < stepQueue.Length; stepQueueIndex++)
			{
				// copy to different array, otherwises is gets lost afterwards
				newStepQueue.stepQueue = newStepQueue.stepQueue.Concat(new HanoiRobotArmHandlerStepData[1]{stepQueue[stepQueueIndex]}).ToArray();
			}

			solutions = solutions.Concat(new HanoiRobotArmHandlerStepQueueData[1]{newStepQueue}).ToArray();
		}
	}

	public virtual void EndGame()
	{
		if(Time.time > endGameCounter && windowQuiz != null && evaulationShown == false)
		{
			// Passes the optimal move count, the moves over that optimum (never negative), and the
			// user's move count both minus one and as is.
			windowQuiz.SetScores(GetQueueLength(), Mathf.Max(0, stepCount - GetQueueLength()), stepCount - 1, stepCount);
			windowQuiz.SetButtonState(QuizButtonState.Evaluate);
			windowQuiz.Show();
			evaulationShown = true;
		}
	}

	public virtual void Update()
	{
		// slight overhead - however
		if (handlerMode == HanoiRobotArmHandlerMode.Manual &&
			rodFrom.disks.Length == 0 &&
			rodTemp.disks.Length == 0 &&
			rodTo.disks.Length == diskCount)
		{
			endGame = true;
		}

		// do later? we don't need this in every frame
		if (endGame)
		{
			EndGame();
			endGame = false;
		}

		if (GetComponent<Animation>() != null)
		{
			// The object's own Animation is disabled in demo mode, so it does not overwrite the
			// demo pose.
			GetComponent<Animation>().enabled = (handlerMode != HanoiRobotArmHandlerMode.Demo);
		}

		if(doStartIntro && !DiskAttached())
		{
			DoStartIntro();
			doStartIntro = false;
		}

		// A deferred outro also waits until the arm is at heightState 1, which SetManual and
		// DoResetRods set, besides waiting for no disk to be attached.
		if(doStartOutro && !DiskAttached() && animationControl.heightState == 1)
		{
			DoStartOutro();
			doStartOutro = false;
		}

		if (generateMoves)
		{
			generateMovesDebug = "";

			DoResetRods();
			stepQueue = new HanoiRobotArmHandlerStepData[0];
			GenerateMoves(generateMovesCount - 1, rodFrom, rodTo, rodTemp);

			AddSolution();

			UnityEngine.Debug.Log(generateMovesDebug);

			generateMoves = false;
		}

		if(createClip)
		{
			CreateClip();
			createClip = false;
		}

		UpdateStepQueueProgress();

		UpdateDemo();

		if(handlerMode != HanoiRobotArmHandlerMode.Demo)
		{
			UpdateStateData();
			UpdateAnimationControl();
		}

		UpdateDiskPool();

		UpdateMove();

		// logic
		rodFrom.DoUpdate(this);
		rodTemp.DoUpdate(this);
		rodTo.DoUpdate(this);

		grabberControl.Update(this);

		// rotating the arm by rotation angle
		if (applyRotation)
		{
			tempPos = hip.eulerAngles;
			tempPos.y = hipRotation;
			hip.eulerAngles = tempPos;

			tempPos = shoulder.eulerAngles;
			tempPos.z = shoulderRotation;
			shoulder.eulerAngles = tempPos;

			tempPos = elbow.eulerAngles;
			tempPos.z = elbowRotation;
			elbow.eulerAngles = tempPos;

			tempPos = hand.eulerAngles;
			tempPos.z = handRotation;
			hand.eulerAngles = tempPos;
		}

		// control handle movement for hip
		if (rotationControlTransform != null && 
			depthControlTransform != null && 
			heightControlTransform != null && 
			targetOffsetTransform != null &&
			targetTransform != null)
		{

			tempPos = rotationControlTransform.localPosition;
			tempPos.x = 0;
			tempPos.y = 0;
			rotationControlTransform.localPosition = tempPos;

			tempPos = depthControlTransform.localPosition;
			tempPos.y = 0;
			tempPos.z = 0;
			depthControlTransform.localPosition = tempPos;

			tempPos = heightControlTransform.localPosition;
			tempPos.x = 0;
			tempPos.z = 0;
			heightControlTransform.localPosition = tempPos;

			// Scales the lateral target offset by the ratio of the hip-to-control distance to the
			// remaining distance. The atan below then turns it into a hip yaw in degrees
			// (0.017453292 is pi/180).
			controlDistance = Vector3.Distance(hip.position, rotationControlTransform.parent.position);
			targetDistance = controlDistance - targetTransform.localPosition.x;

			tempPos = rotationControlTransform.localPosition;
			tempPos.z = (targetTransform.localPosition.z - targetOffsetTransform.localPosition.z) *
				(controlDistance / targetDistance);
			rotationControlTransform.localPosition = tempPos;

			tempPos = depthControlTransform.localPosition;
			tempPos.x = targetTransform.localPosition.x;
			depthControlTransform.localPosition = tempPos;

			tempPos = heightControlTransform.localPosition;
			tempPos.y = targetTransform.localPosition.y;
			heightControlTransform.localPosition = tempPos;

			if (hipFollowsTarget)
			{
				hipRotation = Mathf.Atan(rotationControlTransform.localPosition.z / controlDistance) / 0.017453292f;
			}
		}

		// The grab point lies grabDistance units along the hand's negative up axis.
		grabEndPoint = hand.position + (grabDistance * (hand.up * -1));

		// grabber 
		if (grabberHead != null)
		{
			grabberHead.position = grabEndPoint;
		}

		Debug.DrawLine(hand.position, grabEndPoint);

		// updating player speed option
		if(playQueuePlayer != null && playQueueSpeed != lastPlayQueueSpeed)
		{
			// apply speed with player animation realtime speed option
			playQueuePlayer.animationList[playQueuePlayerIndex].speed = 1 / (GetQueueLength() * stepCurveData.stepLength);

			if(playQueueSpeed == 0 || handlerMode == HanoiRobotArmHandlerMode.Manual)
			{
				playQueuePlayer.Stop();
				playQueuePlayer.Rewind();
				playQueuePlayer.Hide();
			}
			else
			{
				playQueuePlayer.Show();
				playQueuePlayer.Play();
			}

			lastPlayQueueSpeed = playQueueSpeed;
		}
	}//update

	public virtual HanoiRobotArmHandlerStepData GetQueueItem(int index)
	{
		// Solutions are looked up by their diskCount field. A queue index below zero is not
		// guarded here.
		HanoiRobotArmHandlerStepQueueData solution = FindSolution(diskCount);
		if (solution != null && index < solution.stepQueue.Length)
		{
			return solution.stepQueue[index];
		}

		return null;
	}

	public virtual int GetQueueLength()
	{
		// Uses the same lookup as GetQueueItem and returns 0 when no solution holds diskCount
		// disks. Callers divide by this value, so 0 leads to infinite or NaN progress
		// values.
		HanoiRobotArmHandlerStepQueueData solution = FindSolution(diskCount);
		if (solution != null)
		{
			return solution.stepQueue.Length;
		}

		return 0;
	}

	public virtual HanoiRobotArmHandlerStepQueueData FindSolution(int _diskCount)
	{
		for (int i = 0; i < solutions.Length; i++)
		{
			if (solutions[i].diskCount == _diskCount)
			{
				return solutions[i];
			}
		}

		return null;
	}

	/// <summary>
	/// User clicks the start button on the evaluation panel.
	/// Must trigger continue repeat loop!
	/// Is bound in editor
	/// </summary>
	public virtual void OnEvaluateRestartClicked()
	{
		ResetStepCount();

		StartCoroutine(startPanelHandler.PushStartButton());
	}
}
