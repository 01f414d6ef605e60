/*
 * A Logic that drives the text game through k.textGame. It starts or continues the game only when
 * the camera manager's current camera is this logic's mainCamera and no transition is running;
 * otherwise it sets wait flags that Update retries. Each play call briefly replaces
 * k.textGame.maxQuestion with this logic's own value. Exiting is deferred: DoExitLogic schedules
 * isActive to go false a few Update calls later, and entering again cancels that.
 */
using UnityEngine;
using System;

[Serializable]
public class LogicTextGame : Logic
{
	/// <summary>
	/// Question limit applied to k.textGame only while this logic's Play or PlayNext call runs.
	/// </summary>
	public int maxQuestion = 10;
	
	private bool waitForCameraChange;
	private bool waitForCameraPlayNext;
	private bool waitForPlayTime;
	private float playTimeDelay = 0.5f;
	
	/// <summary>
	/// Holds k.textGame's own limit so it can be restored after each call.
	/// </summary>
	private int originalMaxQuestion;
	
	/// <summary>
	/// Play and PlayNext proceed only once Time.time has passed this; otherwise they set
	/// waitForPlayTime.
	/// </summary>
	private float playTime;
	
	/// <summary>
	/// Update calls left before isActive takes setActiveValue; -1 means nothing is pending.
	/// </summary>
	private int setActiveDelay = -1;
	private bool setActiveValue;
	
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Start()
	{
		base.Start();
	}
		
	public override void ResetLogic()
	{
		base.ResetLogic();
	}
	
	public override void ResetFeedback()
	{
		base.ResetFeedback();
	}
	
	public override void ResetData()
	{
		base.ResetData();
	}
	
	public override void ResetWindows()
	{
		base.ResetWindows();
	}

	/// <summary>
	/// Registers this GameObject as the text game's play-next handler. When mainCamera is already
	/// current, it continues an active logic or starts a new one; otherwise it defers and records
	/// whether the logic was already active to pick PlayNext later.
	/// </summary>
	public override void DoEnterLogic(bool needReset = true)
	{
		if (k.textGame != null)
		{
			k.textGame.SetPlayNextHandler(gameObject);
		}
		
		Debug.Log(this.gameObject.name + " - DoEnterLogic" ?? "");
		
		// Read before base.DoEnterLogic, which sets isActive.
		bool wasActive = isActive;
		base.DoEnterLogic(needReset);
		
		if (k.cameraManager.GetCurrentCamera() == mainCamera)
		{
			if (isActive)
			{
				PlayNext();

				Debug.Log(this.gameObject.name + " - PlayNext();" ?? "");
			}
			else
			{
				Play();
				
				Debug.Log(this.gameObject.name + " - Play();" ?? "");
			}
		}
		else
		{
			waitForCameraChange = true;
			waitForCameraPlayNext = wasActive;
		}
		
		// Cancels any deactivation still pending from DoExitLogic.
		setActiveDelay = -1;
	}
	
	public virtual void Play()
	{
		if (playTime < Time.time)
		{
			Debug.Log(this.gameObject.name + " - Play" ?? "");
		
			if (!kGlobals.texts)
			{
				k.control.SetTexts(true);
			}
			
			// If k.textGame.maxQuestion is 20 and this logic's is 10, Play runs with 10 and the
			// value is then set back to 20.
			originalMaxQuestion = k.textGame.maxQuestion;
		
			k.textGame.maxQuestion = maxQuestion;
			k.textGame.Play();
			k.textGame.maxQuestion = originalMaxQuestion;
			
			waitForPlayTime = false;
		}
		else
		{
			waitForPlayTime = true;
			
			Debug.Log(this.gameObject.name + " - waitForPlayTime = true;" ?? "");
		}
	}
	
	/// <summary>
	/// The parameters are ignored.
	/// </summary>
	public virtual void HandlePlayNext(object[] _params)
	{
		PlayNext();
	}
	
	public virtual void PlayNext()
	{
		if (playTime < Time.time)
		{
			Debug.Log(this.gameObject.name + " - PlayNext" ?? "");
		
			if (!kGlobals.texts)
			{
				k.control.SetTexts(true);
			}
		
			originalMaxQuestion = k.textGame.maxQuestion;
		
			k.textGame.maxQuestion = maxQuestion;
			k.textGame.PlayNext(true);
			k.textGame.maxQuestion = originalMaxQuestion;
			
			waitForPlayTime = false;
		}
		else
		{
			waitForPlayTime = true;
			
			Debug.Log(this.gameObject.name + " - waitForPlayTime = true;" ?? "");
		}
	}
	
	public override void DoBreakLogic() // !!! ontop of the existing DoBreakLogic
	{
		base.DoBreakLogic();
	}
	
	public override void DoContinueLogic() // !!! ontop of the existing DoContinueLogic
	{
		base.DoContinueLogic();
	}
	
	/// <summary>
	/// Does not call the base exit; it only schedules deactivation.
	/// </summary>
	public override void DoExitLogic(bool needReset = true)
	{
		Debug.Log(this.gameObject.name + " - DoExitLogic" ?? "");
	
		setActiveDelay = 2;
		setActiveValue = false;
	}
	
	public override void Update()
	{
		base.Update();
		
		// Deferred play and camera waits are handled only while no camera transition is running.
		if (!(k.cameraManager.GetCurrentTransition() != null))
		{
			// A deferred call is always retried as Play, even when PlayNext deferred it.
			if (waitForPlayTime)
			{
				Play();
			}
			
			if (waitForCameraChange)
			{
				if (k.cameraManager.GetCurrentCamera() == mainCamera)
				{
					if (waitForCameraPlayNext)
					{
						PlayNext();
					}
					else
					{
						Play();
					}
					
					waitForCameraChange = false;
				}
			}
		}
		
		// With a delay of 2, the first two Update calls count down to 0 and the third applies the
		// value and stops the text game, leaving the delay at -1.
		if (setActiveDelay > -1)
		{
			if (setActiveDelay == 0)
			{
				isActive = setActiveValue;
				
				if (!isActive)
				{
					if (feedback != null)
					{
						feedback.OnExitLogic();
					}
			
					k.textGame.Stop();
				}
		
				Debug.Log(this.gameObject.name + " - isActive = setActiveValue; *****");
			}
			
			setActiveDelay--;
		}
	}
	
	public override void DoRight()
	{
		base.DoRight();
	}
	
	public override void DoWrong()
	{
		base.DoWrong();
	}
	
	public override void DoWhatNext()
	{
		base.DoWhatNext();
	}
	
	
	public override void DoGetCurrentQuestion()
	{
		base.DoGetCurrentQuestion();
	}
	
	public override void DoStartCurrentQuestion()
	{
		base.DoStartCurrentQuestion();
	}

	public override void OnLanguageChanged() // !!! ontop of the existing OnLanguageChanged
	{
		base.OnLanguageChanged();
	}
	
}
