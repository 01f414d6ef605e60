/*
 * Runs a timed car-wheel-change minigame: the car drives in, two levers lift it, each wheel goes
 * through a four-click unscrew/remove/refit/screw cycle, the levers lower it and are switched off,
 * and the car drives out. Update drives everything once per frame: it raycasts clicks into
 * clickHandler.clickedObject, advances the timer, applies control flags, then moves carState, each
 * lever's leverState and each wheel's wheelState through guarded transitions that start Animation
 * clips. Each transition clears an animationFinished flag, and later frames set it again once the
 * clip stops, so the next step waits for the previous animation. DoEndGame turns elapsed time into
 * a 0–5 score shown in windowEvaluate.
 */
using System;
using UnityEngine;

/// <summary>
/// A Logic subclass whose enter, exit and reset hooks start or reset the minigame; the overrides
/// that only call base add nothing of their own.
/// </summary>
[System.Serializable]
public class LogicCarGame : Logic
{
    /// <summary>
    /// Flags set from outside are polled in Update and cleared after one use, so each request acts
    /// once.
    /// </summary>
    public CarGameControlClass controls = new CarGameControlClass();
    /// <summary>
    /// Holds the object hit by the last click; it stays set until a transition uses it or Update
    /// clears it.
    /// </summary>
    public CarGameClickHandlerClass clickHandler = new CarGameClickHandlerClass();
    /// <summary>
    /// Seconds elapsed since startTime while the timer counts; it is what the timer text shows and
    /// what DoEndGame scores.
    /// </summary>
    public float gameTime = 0.0f;
	[HideInInspector]
	public bool gameRunning = false;
	/// <summary>
	/// Each entry pairs a wheel object, whose name picks its clip names, with a screw object;
	/// wheelState and the clickable flags track its step.
	/// </summary>
	public WheelClass[] wheels = new WheelClass[0];
	/// <summary>
	/// Update always indexes levers[0] and levers[1] while the game runs, so at least two entries
	/// are needed.
	/// </summary>
	public LeverClass[] levers = new LeverClass[0];
	public GameObject car;

	/// <summary>
	/// Car progress: Zero, then Down after the entry clip, Up when lifted, Ready when lowered, Go
	/// while driving out.
	/// </summary>
	public CarState carState = CarState.Zero;
	/// <summary>
	/// False while a car clip is playing; Update sets it back when the clip stops, or early for
	/// "bejon".
	/// </summary>
	public bool carAnimationFinished = true;

	/// <summary>
	/// Total seconds allowed; the default 540 gives nine minutes before DoTimeIsUp.
	/// </summary>
	public float timeToPlay = 540;

	public kText2D timerText;
	/// <summary>
	/// Once timeLeft is at or below this many seconds the timer text switches to
	/// timerTextWarningColor.
	/// </summary>
	public float timeWarning = 11;
	public Color timerTextNormalColor = new Color(1.1486486f, 1.1486486f, 1.1486486f);
	public Color timerTextWarningColor = new Color(1f, 0.0f, 0.0f);

	/// <summary>
	/// When set while the timer is not counting, Update slides the timer text toward the screen
	/// centre and scales it up.
	/// </summary>
	public bool timeToMiddle = false;

	public WindowQuiz windowEvaluate;

	/// <summary>
	/// Gates the countdown in Update; ResetTimer clears it and StartGame sets it.
	/// </summary>
	bool isTimerCounting = false;
	float timeLeft = 0;
	/// <summary>
	/// Time.time base for both timeLeft and gameTime; it is set again when the car starts entering.
	/// </summary>
	float startTime;
	/// <summary>
	/// Shared scratch for clip names chosen by wheel name in ResetGame and Update.
	/// </summary>
	string clipName;
	bool initialized = false;
	/// <summary>
	/// Target fixedOffset that centres the timer background, recomputed every frame in the centring
	/// branch.
	/// </summary>
	Vector2 timerMiddlePosOffset = new Vector2();
	private Color originalColor = new Color();
    private GameObject animatingObject;
    bool blinkingTo = false;

	protected CommonClickHandler commonClickHandler;

	/// <summary>
	/// Entering this logic starts a fresh round at once.
	/// </summary>
	public override void DoEnterLogic(bool needReset)
	{
		base.DoEnterLogic(needReset);
		StartGame();
	}

	/// <summary>
	/// Leaving this logic puts all animations and state back to the start pose.
	/// </summary>
	public override void DoExitLogic(bool needReset)
	{
		base.DoExitLogic(needReset);
		ResetGame();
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

    /// <summary>
    /// Adds a BoxCollider to each renderer that is a direct child of a screw and a SphereCollider
    /// to each direct child of a wheel, so raycasts can hit them. Update then matches a click by
    /// comparing the hit object's parent with the wheel or screw transform, so the colliders must
    /// sit on these direct children. Sound sources are captured once here for StopSound, then
    /// ResetGame sets the start pose.
    /// </summary>
    public override void Awake() {
		base.Awake();
		Renderer renderTemp = null;

		for (int i = 0; i < wheels.Length; i++) {
			foreach (Renderer r in wheels[i].screw.GetComponentsInChildren<Renderer>()) {
				renderTemp = r;
				if (renderTemp.transform.parent == wheels[i].screw.transform) {
					renderTemp.gameObject.AddComponent<BoxCollider>();
					continue;
				}
			}
			foreach (Renderer r in wheels[i].wheel.GetComponentsInChildren<Renderer>()) {
				renderTemp = r;
				if (renderTemp.transform.parent == wheels[i].wheel.transform) {
					renderTemp.gameObject.AddComponent<SphereCollider>();
					continue;
				}
			}
		}

		for (int i = 0; i < levers.Length; i++) {
			foreach (Renderer r in levers[i].lever.GetComponentsInChildren<Renderer>()) {
				renderTemp = r;
				if (renderTemp.transform.parent == levers[i].lever.transform) {
					break;
				}
			}
		}
        // Only AudioSources existing at Awake are found; StopSound cannot reach ones created
        // later.
        allSound = GameObject.FindObjectsOfType<AudioSource>();
		commonClickHandler = new CommonClickHandler(10, 0.025f);
		ResetGame();
	}

	public override void Start()
	{
		base.Start();
		initialized = false;
    }

	/// <summary>
	/// On a left click, casts a ray through the mouse position on the current camera's culling mask
	/// and keeps the nearest hit with a collider. With hits at 4.2 and 2.7 units the 2.7 one wins.
	/// If nothing is hit, the previous clickedObject is left as it is. commonClickHandler is reset
	/// afterwards so the same click is not read again next frame.
	/// </summary>
	public virtual void ClickHandler() {
		commonClickHandler.Update();
		if (commonClickHandler.leftButton.click) {
			kCameraControl cam = k.cameraManager.GetCurrentCamera();
			RaycastHit[] rayCastHits = Physics.RaycastAll(cam.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), Mathf.Infinity, cam.GetComponent<Camera>().cullingMask);
			float minDist = Mathf.Infinity;
			int selected = -1;
			for (int i = 0; i < rayCastHits.Length; i++) {
				RaycastHit hit = rayCastHits[i];
				if (hit.collider && hit.distance < minDist) {
					minDist = hit.distance;
					selected = i;
				}
			}
			if (selected > -1) clickHandler.clickedObject = rayCastHits[selected].collider.gameObject;
		}
		commonClickHandler.Reset();        
    }

    /// <summary>
    /// Stops play and the timer, then scores by elapsed time in ten-second bands: up to 25 s gives
    /// 5, up to 35 gives 4, down to 0 above 65. For gameTime 40 the score is 3 and mistakeCount is
    /// 5 − 3 = 2. Nothing is shown when windowEvaluate is not set. Clearing gameRunning stops the
    /// Go branch in Update from calling this again.
    /// </summary>
    public virtual void DoEndGame()
	{
		gameRunning = false;
		isTimerCounting = false;
        print("VEGE " + gameTime);
		if (windowEvaluate)
		{
			int resultScore = 0;
			if (gameTime <= 25)
			{
				resultScore = 5;
			}
			else if (gameTime <= 35)
			{
				resultScore = 4;
			}
			else if (gameTime <= 45)
			{
				resultScore = 3;
			}
			else if (gameTime <= 55)
			{
				resultScore = 2;
			}
			else if (gameTime <= 65)
			{
				resultScore = 1;
			}
			else
			{
				resultScore = 0;
			}

			int userScore = 0;
			int scoreMax = 5;
			int mistakeCount = scoreMax - resultScore;

			windowEvaluate.SetScores(resultScore, mistakeCount, userScore, scoreMax);
			windowEvaluate.SetButtonState(QuizButtonState.Evaluate);
            windowEvaluate.Show();
			
		}
    }

	/// <summary>
	/// Refills timeLeft and hides the timer text, but leaves counting off; StartGame turns it on
	/// after calling this through ResetGame.
	/// </summary>
	public virtual void ResetTimer()
	{
		timeToMiddle = false;
		timeLeft = timeToPlay;
		isTimerCounting = false;
		// timerText is used here without the null check that SetTimerText has.
		timerText.visible = false;
		startTime = Time.time;
	}

	public virtual void SetTimerText(string text, bool visible)
	{
		if (timerText)
		{
			timerText.SetText(text);
			timerText.visible = visible;
		}
	}

	public virtual void SetTimerTextColor(Color color)
	{
		if (timerText)
		{
			timerText.textColor = color;
		}
	}

	public virtual void DoTimeIsUp()
	{
		isTimerCounting = false;
		DoEndGame();
	}

	/// <summary>
	/// Formats seconds as m:ss using hundredths: 75.3 s gives tempTime 7530, minutes floor(1.255) =
	/// 1, seconds ceil(15.3) − 1 = 15, so "1:15". The ceil-minus-one step yields −1 on exact whole
	/// minutes, for example 60 s gives ceil(0) − 1, which is clamped to 0 to print "1:00".
	/// </summary>
	public virtual string FormatTime( float time)
	{
		float tempTime = time * 100;
		int minutes = Mathf.FloorToInt(tempTime / 6000f);
		int seconds = Mathf.CeilToInt((tempTime % 6000f) / 100f) - 1;

		if (seconds < 0)
			seconds = 0;

		return string.Format("{0:0}:{1:00}", minutes, seconds);
	}

	/// <summary>
	/// Puts every object back in its start pose without playing the game: each wheel gets its named
	/// "start" clip and becomes unclickable, each lever plays "start" and becomes Off and
	/// clickable, and the car is posed at the first frame of "bejon".
	/// </summary>
	public virtual void ResetGame()
    {
		ResetTimer();

        if (windowEvaluate)
        {
            windowEvaluate.Hide();
        }

        gameTime = 0.0f;

		for (int i = 0; i < wheels.Length; i++) {
			if (wheels[i].wheel.name == "balElsoKerekek") {
				clipName = "bEstart";
			} else if (wheels[i].wheel.name == "balHatsoKerekek") {
				clipName = "bHstart";
			} else if (wheels[i].wheel.name == "jobbElsoKerekek") {
				clipName = "jEstart";
			} else if (wheels[i].wheel.name == "jobbHatsoKerekek") {
				clipName = "jHstart";
			}
			// The clip is applied only when the wheel's Animation has a clip under the chosen
			// name.
			if (wheels[i].wheel.GetComponent<Animation>()[clipName]) {
				wheels [i].wheel.GetComponent<Animation> ().clip = wheels [i].wheel.GetComponent<Animation> () [clipName].clip;
				wheels [i].wheel.GetComponent<Animation> ().Play ();
				wheels [i].wheelState = WheelState.Zero;
				wheels [i].animationFinished = true;
				wheels [i].wheel1IsClickable = false;
				wheels [i].wheel2IsClickable = false;
				wheels [i].screwIsClickable = false;
			}
		}

		for (int i = 0; i < levers.Length; i++) {
			levers [i].lever.GetComponent<Animation> ().clip = levers [i].lever.GetComponent<Animation> () ["start"].clip;
			levers [i].lever.GetComponent<Animation> ().Play ();
			levers [i].leverState = LeverState.Off;
			levers [i].animationFinished = true;
			levers [i].leverIsClickable = true;
		}

		car.GetComponent<Animation> ().clip = car.GetComponent<Animation> () ["bejon"].clip;
		// Rewinding to time 0, sampling, then stopping poses the car at the start of its entry
		// clip without letting it play.
		car.GetComponent<Animation> () ["bejon"].time = 0;
		car.GetComponent<Animation> ().Sample ();
		car.GetComponent<Animation> ().Stop ();
		carState = CarState.Zero;
		carAnimationFinished = true;

	}
	/// <summary>
	/// Clears gameRunning before the reset, so Update's game branch stops at once and the timer
	/// stays off.
	/// </summary>
	public virtual void StopGame()
    {
		gameRunning = false;
		ResetGame();
	}
    /// <summary>
    /// The order matters: ResetGame, through ResetTimer, clears isTimerCounting, so the flags must
    /// be set after it.
    /// </summary>
    public virtual void StartGame() {
		ResetGame();
		gameRunning = true;
		isTimerCounting = true;
	}
	/// <summary>
	/// Per frame: read clicks, run and animate the timer, apply control flags, handle lever clicks,
	/// then, while the game runs, advance the car, lift and lower, handle wheel clicks, refresh
	/// animation-finished flags and click icons, and finally release the car's animation lock.
	/// </summary>
	public override void Update() {
		int i = 0;
		bool b = false;
		bool c = false;
		base.Update();
		if (Application.isPlaying && !initialized) {
			initialized = true;
        }
		if (Application.isPlaying && initialized) {
			ClickHandler();

            if (animatingObject && clickHandler.clickedObject) {
				animatingObject.GetComponent<Renderer>().material.color = originalColor;
                animatingObject = null;
			}

			GUIText textComponent = timerText.GetGUITextComponent();
			GUITexture backgroundComponent = timerText.GetGUIBackgroundComponent();

			if (isTimerCounting) {
				// Both values come from the same startTime, so timeLeft + gameTime always equals
				// timeToPlay while counting.
				timeLeft = timeToPlay - (Time.time - startTime);
				gameTime = Time.time - startTime;

				if (timeLeft <= timeWarning)
				{
					SetTimerTextColor(timerTextWarningColor);
				}
				else
				{
					SetTimerTextColor(timerTextNormalColor);
				}

				// Running out of time ends the round through DoTimeIsUp, which calls DoEndGame.
				if (timeLeft <= 0)
				{
					timeLeft = 0;
					isTimerCounting = false;
					DoTimeIsUp();
				}
				// The displayed text is elapsed time, not the remaining timeLeft.
				SetTimerText(FormatTime(gameTime), true);
				if (!timeToMiddle)
				{
					if (backgroundComponent && textComponent)
					{ 
						// Each frame moves the font size a deltaTime fraction toward 60 and floors
						// it, so when shrinking from 80 at deltaTime 0.016 it drops to 79.68,
						// stored as 79, losing at least one point per frame.
						textComponent.fontSize = Mathf.FloorToInt(Mathf.Lerp(textComponent.fontSize, 60, Time.deltaTime));
						tempOffset = textComponent.pixelOffset;
						tempOffset.y = Mathf.Lerp(textComponent.pixelOffset.y, 0.0f, Time.deltaTime);
						textComponent.pixelOffset = tempOffset;
						timerText.fixedOffset = Vector2.Lerp(timerText.fixedOffset, Vector2.zero, Time.deltaTime * 7.5f);
					}
				}
			}
			else if (timeToMiddle)
			{
				if (backgroundComponent && textComponent)
				{
					// Target size is 1.5 × the current fixedOffset.y, and the vertical text offset
					// follows fontSize × 6 / −40 in integer maths, for example 80 gives −12.
					textComponent.fontSize = Mathf.FloorToInt(Mathf.Lerp(textComponent.fontSize, timerText.fixedOffset.y * 1.5f, Time.deltaTime * 5));
					tempOffset = textComponent.pixelOffset;
					tempOffset.y = Mathf.Lerp(textComponent.pixelOffset.y, textComponent.fontSize * 6 / -40, Time.deltaTime * 5);
					textComponent.pixelOffset = tempOffset;
					// Centres the background: half the screen size minus half the background inset
					// size on each axis.
					timerMiddlePosOffset = new Vector2(Screen.width / 2 - backgroundComponent.pixelInset.width / 2, Screen.height / 2 - backgroundComponent.pixelInset.height / 2);
					timerText.fixedOffset = Vector2.Lerp(timerText.fixedOffset, timerMiddlePosOffset, Time.deltaTime * 2);
                }
			}
			else
			{
				if (backgroundComponent && textComponent)
				{
					textComponent.fontSize = Mathf.FloorToInt(Mathf.Lerp(textComponent.fontSize, 60, Time.deltaTime));
					tempOffset = textComponent.pixelOffset;
					tempOffset.y = Mathf.Lerp(textComponent.pixelOffset.y, 0.0f, Time.deltaTime);
					textComponent.pixelOffset = tempOffset;
					timerText.fixedOffset = Vector2.Lerp(timerText.fixedOffset, Vector2.zero, Time.deltaTime * 7.5f);
				}
			}

			// Each control flag is handled at most once and then cleared; the end request only
			// scores a round that is running.
			if (controls.reset) {
				ResetGame();
				controls.reset = false;
			}
			if (controls.play) {
				StartGame();
				controls.play = false;
			}
			if (controls.stop) {
				StopGame();
				controls.stop = false;
			}
			if (controls.end) {
				if (gameRunning) {
					DoEndGame();
				}
				controls.end = false;
			}
			
			// A lever counts as clicked when the hit collider's parent is the lever or is its
			// click icon "click_icon_lever" + (i + 1). Clicks are ignored while that lever or the
			// car is animating. Off while the car is Down switches it On with "odatol"; Down while
			// the car is Ready switches it Off with "elvesz". The click is consumed only when one
			// of these fires.
			if (clickHandler.clickedObject) {
				for (i = 0; i < levers.Length; i++) {
					if (clickHandler.clickedObject.transform.parent && (clickHandler.clickedObject.transform.parent == levers[i].lever.transform || clickHandler.clickedObject.transform.parent.gameObject.name == "click_icon_lever" + (i + 1))) {

						if (levers[i].animationFinished && carAnimationFinished) {
							if (levers[i].leverState == LeverState.Off && carState == CarState.Down) {
								levers[i].leverState = LeverState.On;
								levers[i].animationFinished = false;
								levers[i].lever.GetComponent<Animation>().clip = levers[i].lever.GetComponent<Animation>()["odatol"].clip;
								levers[i].lever.GetComponent<Animation>().Play();
								levers[i].leverIsClickable = false;
                                print(clickHandler.clickedObject.name + " Off - > On");
                                clickHandler.clickedObject = null;
								break;
							}
							else if (levers[i].leverState == LeverState.Down && carState == CarState.Ready) {
								levers[i].leverState = LeverState.Off;
								levers[i].animationFinished = false;
								levers[i].lever.GetComponent<Animation>().clip = levers[i].lever.GetComponent<Animation>()["elvesz"].clip;
								levers[i].lever.GetComponent<Animation>().Play();
								levers[i].leverIsClickable = false;
                                print(clickHandler.clickedObject.name + " On - > Off");
                                clickHandler.clickedObject = null;
								break;
							}
						}
					}
				}
			}

			if (gameRunning) {

				//CAR moves underneath
				if (carState == CarState.Zero) {
                    StopSound("cam07_pit_all");
					car.GetComponent<Animation>().clip = car.GetComponent<Animation>()["bejon"].clip;
                    car.GetComponent<Animation>().Play();
                    carAnimationFinished = false;

					levers[0].leverIsClickable = true;
					levers[1].leverIsClickable = true;

					carState = CarState.Down;
                    startTime = Time.time;
                } else if (carState == CarState.Ready && carAnimationFinished && levers[0].leverState == LeverState.Off && levers[0].animationFinished && levers[1].leverState == LeverState.Off && levers[1].animationFinished) {
                    StopSound("cam07_pit_all");
					car.GetComponent<Animation>().clip = car.GetComponent<Animation>()["kimegy"].clip;
                    car.GetComponent<Animation>().Play();
                    carAnimationFinished = false;

                    carState = CarState.Go;
				}
				// Ends the round once the exit clip has finished.
				if (carState == CarState.Go && carAnimationFinished) {
                    DoEndGame();
                }


				// Lifting and lowering wait until both lever clips and the car clip have finished.
				if (levers[0].animationFinished && levers[1].animationFinished && carAnimationFinished) {
					// With both levers On the wheels are still not all screwed on, so the car is
					// lifted: first Down goes to Up with the "felemel" and "kocsi_felemel" clips,
					// and on a later frame, after those finish, Up plays each wheel's "start 1"
					// clip, makes the screws clickable and sets both levers Up.
					if (levers[0].leverState == LeverState.On && levers[1].leverState == LeverState.On) {

						wheelsAreReady = true;

						for (i = 0; i < wheels.Length; i++) {
							if (wheels[i].wheelState != WheelState.FelCsavaroz || !wheels[i].animationFinished) {
								wheelsAreReady = false;
								break;
							}
						} 
						if (!wheelsAreReady) {
                            if (carState == CarState.Down) {
                                levers[0].lever.GetComponent<Animation>().clip = levers[0].lever.GetComponent<Animation>()["felemel"].clip;
                                levers[0].lever.GetComponent<Animation>().Play();
                                levers[0].animationFinished = false;

                                levers[1].lever.GetComponent<Animation>().clip = levers[1].lever.GetComponent<Animation>()["felemel"].clip;
                                levers[1].lever.GetComponent<Animation>().Play();
                                levers[1].animationFinished = false;

                                levers[0].leverIsClickable = false;
                                levers[1].leverIsClickable = false;

                                car.GetComponent<Animation>().clip = car.GetComponent<Animation>()["kocsi_felemel"].clip;
                                car.GetComponent<Animation>().Play();
                                carAnimationFinished = false;

                                carState = CarState.Up;
                            } else if (carState == CarState.Up) {
                                for (i = 0; i < wheels.Length; i++) {
                                    if (wheels[i].wheel.name == "balElsoKerekek") {
                                        clipName = "bEstart 1";
                                    } else if (wheels[i].wheel.name == "balHatsoKerekek") {
                                        clipName = "bHstart 1";
                                    } else if (wheels[i].wheel.name == "jobbElsoKerekek") {
                                        clipName = "jEstart 1";
                                    } else if (wheels[i].wheel.name == "jobbHatsoKerekek") {
                                        clipName = "jHstart 1";
                                    }
                                    if (wheels[i].wheel.GetComponent<Animation>()[clipName]) {
                                        wheels [i].wheel.GetComponent<Animation> ().clip = wheels [i].wheel.GetComponent<Animation> () [clipName].clip;
                                        wheels [i].wheel.GetComponent<Animation> ().Play ();
                                        wheels [i].screwIsClickable = true;

                                        wheels [i].wheel1IsClickable = false;
                                        wheels [i].wheel2IsClickable = false;
                                        wheels [i].animationFinished = false;
                                    }
                                }

                                car.GetComponent<Animation>().clip = car.GetComponent<Animation>()["kocsi_nincs_kerek"].clip;
                                car.GetComponent<Animation>().Play();
                                carAnimationFinished = false;

                                levers[0].leverState = LeverState.Up;
                                levers[1].leverState = LeverState.Up;
                            }
						}
					}
					else if (levers[0].leverState == LeverState.Up && levers[1].leverState == LeverState.Up) {
						wheelsAreReady = true;
						levers[0].leverIsClickable = true;
						levers[1].leverIsClickable = true;

						for (i = 0; i < wheels.Length; i++) {
							if (wheels[i].wheelState != WheelState.FelCsavaroz || !wheels[i].animationFinished) {
								wheelsAreReady = false;
								levers[0].leverIsClickable = false;
								levers[1].leverIsClickable = false;
								break;
							}
						}

						if (clickHandler.clickedObject) {
							if (clickHandler.clickedObject.transform.parent && (clickHandler.clickedObject.transform.parent == levers [0].lever.transform || clickHandler.clickedObject.transform.parent == levers [1].lever.transform || clickHandler.clickedObject.transform.parent.gameObject.name == "click_icon_lever1" || clickHandler.clickedObject.transform.parent.gameObject.name == "click_icon_lever2")) {
								if (wheelsAreReady) {
									for (i = 0; i < wheels.Length; i++) {
										if (wheels[i].wheel.name == "balElsoKerekek") {
											clipName = "bEfinish";
										} else if (wheels[i].wheel.name == "balHatsoKerekek") {
											clipName = "bHfinish";
										} else if (wheels[i].wheel.name == "jobbElsoKerekek") {
											clipName = "jEfinish";
										} else if (wheels[i].wheel.name == "jobbHatsoKerekek") {
											clipName = "jHfinish";
										}
										if (wheels[i].wheel.GetComponent<Animation>()[clipName]) {
											wheels [i].wheel.GetComponent<Animation> ().clip = wheels [i].wheel.GetComponent<Animation> () [clipName].clip;
											wheels [i].wheel.GetComponent<Animation> ().Play ();
											wheels [i].animationFinished = false;
										}
									}

									levers[0].lever.GetComponent<Animation>().clip = levers[0].lever.GetComponent<Animation>()["leereszt"].clip;
									levers[0].lever.GetComponent<Animation>().Play();
									levers[0].animationFinished = false;
									levers[0].leverState = LeverState.Down;

									levers[1].lever.GetComponent<Animation>().clip = levers[1].lever.GetComponent<Animation>()["leereszt"].clip;
									levers[1].lever.GetComponent<Animation>().Play();
									levers[1].animationFinished = false;
									levers[1].leverState = LeverState.Down;

									car.GetComponent<Animation>().clip = car.GetComponent<Animation>()["kocsi_letesz"].clip;
									car.GetComponent<Animation>().Play();

									carState = CarState.Ready;
									carAnimationFinished = false;
								}
							}

							// Each wheel steps Zero, LeCsavaroz, LeVesz, FelTesz, FelCsavaroz.
							// Screw clicks (c) drive the first and last steps and wheel clicks (b)
							// the middle two. A click on the wheel's icon "click_icon_wheel" + (i
							// + 1) counts as both. The second step skips objects named with
							// "yellow" and the third skips those named with "white". Only one
							// wheel advances per click, because the click is consumed and the loop
							// breaks.
							for (i = 0; i < wheels.Length; i++) {
								if (clickHandler.clickedObject.transform.parent) {
									// b and c are declared outside the loop and only reassigned
									// when the hit object has a parent.
									b = (clickHandler.clickedObject.transform.parent == wheels [i].wheel.transform) == true ? true : false;
									c = (clickHandler.clickedObject.transform.parent == wheels [i].screw.transform) == true ? true : false;
									if (clickHandler.clickedObject.transform.parent.gameObject.name == "click_icon_wheel" + (i + 1)) {
										b = true;
										c = true;
                                    }
								}

								if ((b || c) && wheels [i].animationFinished) {
									if (wheels [i].wheelState == WheelState.Zero && c) {
										wheels [i].screw.GetComponent<Animation> ().clip = wheels [i].screw.GetComponent<Animation> () ["furas"].clip;
										wheels [i].screw.GetComponent<Animation> ().Play ();
										wheels [i].wheelState = WheelState.LeCsavaroz;
										wheels [i].screw.GetComponent<ParticleAndSoundPlayer> ().DoSounds (0f);
										wheels [i].animationFinished = false;
										wheels [i].screwIsClickable = false;
										wheels [i].wheel1IsClickable = true;
										wheels [i].wheel2IsClickable = false;
                                        print(wheels[i].screw.name + " <- fur");
                                        clickHandler.clickedObject = null;
                                        break;
									}
									else if (wheels [i].wheelState == WheelState.LeCsavaroz && clickHandler.clickedObject.name.IndexOf ("yellow") == -1 && b) {
										if (wheels [i].wheel.name == "balElsoKerekek") {
											clipName = "bElevesz";
										} else if (wheels [i].wheel.name == "balHatsoKerekek") {
											clipName = "bHlevesz";
										} else if (wheels [i].wheel.name == "jobbElsoKerekek") {
											clipName = "jElevesz";
										} else if (wheels [i].wheel.name == "jobbHatsoKerekek") {
											clipName = "jHlevesz";
										}
										wheels [i].wheel.GetComponent<Animation> ().clip = wheels [i].wheel.GetComponent<Animation> () [clipName].clip;
										wheels [i].wheel.GetComponent<Animation> ().Play ();
										wheels [i].wheelState = WheelState.LeVesz;
										wheels [i].animationFinished = false;
										wheels [i].wheel1IsClickable = false;
										wheels [i].wheel2IsClickable = true;
										wheels [i].screwIsClickable = false;
                                        print(wheels[i].wheel.name + " <- levesz");
                                        clickHandler.clickedObject = null;
                                        break;
									}
									else if (wheels [i].wheelState == WheelState.LeVesz && clickHandler.clickedObject.name.IndexOf ("white") == -1 && b) {
										if (wheels [i].wheel.name == "balElsoKerekek") {
											clipName = "bEfeltesz";
										} else if (wheels [i].wheel.name == "balHatsoKerekek") {
											clipName = "bHfeltesz";
										} else if (wheels [i].wheel.name == "jobbElsoKerekek") {
											clipName = "jEfeltesz";
										} else if (wheels [i].wheel.name == "jobbHatsoKerekek") {
											clipName = "jHfeltesz";
										}
										wheels [i].wheel.GetComponent<Animation> ().clip = wheels [i].wheel.GetComponent<Animation> () [clipName].clip;
										wheels [i].wheel.GetComponent<Animation> ().Play ();
										wheels [i].wheelState = WheelState.FelTesz;
										wheels [i].animationFinished = false;
										wheels [i].wheel1IsClickable = false;
										wheels [i].wheel2IsClickable = false;
										wheels [i].screwIsClickable = true;
                                        print(wheels[i].wheel.name + " <- feltesz");
                                        clickHandler.clickedObject = null;
                                        break;
									}
									else if (wheels [i].wheelState == WheelState.FelTesz && c) {
										wheels [i].screw.GetComponent<Animation> ().clip = wheels [i].screw.GetComponent<Animation> () ["furas"].clip;
										wheels [i].screw.GetComponent<Animation> ().Play ();
										wheels [i].wheelState = WheelState.FelCsavaroz;
										wheels [i].screw.GetComponent<ParticleAndSoundPlayer> ().DoSounds (0f);
										wheels [i].animationFinished = false;
										wheels [i].screwIsClickable = false;
										wheels [i].wheel1IsClickable = false;
										wheels [i].wheel2IsClickable = false;
										print(wheels[i].screw.name + " <- fur");
                                        clickHandler.clickedObject = null;
                                        break;
									}
								}
							}
						}
					}
				}

				if (animatingObject) {

					if (blinkingTo) {
						animatingObject.GetComponent<Renderer>().material.color = Color.Lerp(animatingObject.GetComponent<Renderer>().material.color, new Color(1.0f, 0.0f, 0.0f, 1.0f), Time.deltaTime * 2.5f);
					} else {
						animatingObject.GetComponent<Renderer>().material.color = Color.Lerp(animatingObject.GetComponent<Renderer>().material.color, originalColor, Time.deltaTime * 2.5f);
                    }

					float dif = 0.1f;
					Color colorDif = animatingObject.GetComponent<Renderer>().material.color - new Color(1.0f, 0.0f, 0.0f, 1.0f);
					Vector3 colorDifVec = new Vector3(colorDif.r, colorDif.g, colorDif.b);
					if (blinkingTo && Vector3.Min(colorDifVec, new Vector3(dif, dif, dif)) == colorDifVec) {
						blinkingTo = false;
					}
                    colorDif = animatingObject.GetComponent<Renderer>().material.color - originalColor;
                    colorDifVec = new Vector3(colorDif.r, colorDif.g, colorDif.b);
					if (!blinkingTo && Vector3.Min(colorDifVec, new Vector3(dif, dif, dif)) == colorDifVec) {
						blinkingTo = true;
					}
				}


				// Records each lever's clip time and marks it finished once its Animation stops
				// playing.
				for (i = 0; i < levers.Length; i++) {

					levers [i].animationTime = levers[i].lever.GetComponent<Animation>()[levers[i].lever.GetComponent<Animation>().clip.name].time;
					if (!levers[i].animationFinished && !levers[i].lever.GetComponent<Animation>().isPlaying) {
						levers[i].animationFinished = true;
					}

				}

				for (i = 0; i < wheels.Length; i++) {

					wheels [i].animationTime = wheels [i].wheel.GetComponent<Animation> () [wheels [i].wheel.GetComponent<Animation> ().clip.name].time;
					// A wheel counts as finished only when both its wheel clip and its screw clip
					// have stopped.
					if (!wheels [i].animationFinished && !wheels [i].wheel.GetComponent<Animation> ().isPlaying && !wheels [i].screw.GetComponent<Animation> ().isPlaying) {
						wheels [i].animationFinished = true;
					}

				}

				// A clickable lever shows its icon at the "_pivot" object of the same index;
				// otherwise the icon is hidden. Each GameObject.Find searches the scene by name on
				// every frame.
				for (i = 0; i < levers.Length; i++) {
					
					if (levers[i].leverIsClickable) {

						if (GameObject.Find ("click_icon_lever" + (i + 1))) {
							GameObject.Find ("click_icon_lever" + (i + 1)).transform.position = GameObject.Find ("click_icon_lever" + (i + 1) + "_pivot").transform.position;
							GameObject.Find ("click_icon_lever" + (i + 1)).GetComponentInChildren<Renderer> ().enabled = true;
                        }

                    } else if (GameObject.Find("click_icon_lever" + (i + 1))) {
                        GameObject.Find ("click_icon_lever" + (i + 1)).GetComponentInChildren<Renderer>().enabled = false;
                    }
                }

				// For each wheel whose clip has finished, the icon goes to the first clickable
				// target in order: the screw's renderer, then wheel renderer 0, then wheel
				// renderer 1. If none is clickable the icon is hidden. This branch also clears
				// clickedObject, so a click that no transition used is dropped.
				for (i = 0; i < wheels.Length; i++) {
					if (wheels [i].animationFinished) {
						if (wheels [i].screwIsClickable) {
							GameObject.Find ("click_icon_wheel" + (i + 1)).transform.position = wheels [i].screw.GetComponentInChildren<Renderer> ().transform.position;
							GameObject.Find ("click_icon_wheel" + (i + 1)).GetComponentInChildren<Renderer>().enabled = true;
                        } else if (wheels [i].wheel1IsClickable) {
							GameObject.Find ("click_icon_wheel" + (i + 1)).transform.position = wheels [i].wheel.GetComponentsInChildren<Renderer> () [0].transform.position;
							GameObject.Find ("click_icon_wheel" + (i + 1)).GetComponentInChildren<Renderer>().enabled = true;
                        } else if (wheels [i].wheel2IsClickable) {
							GameObject.Find ("click_icon_wheel" + (i + 1)).transform.position = wheels [i].wheel.GetComponentsInChildren<Renderer> () [1].transform.position;
							GameObject.Find ("click_icon_wheel" + (i + 1)).GetComponentInChildren<Renderer>().enabled = true;
                        } else if (GameObject.Find("click_icon_wheel" + (i + 1))) {
                            GameObject.Find ("click_icon_wheel" + (i + 1)).GetComponentInChildren<Renderer>().enabled = false;
                        }
                        clickHandler.clickedObject = null;
                    } else if (GameObject.Find("click_icon_wheel" + (i + 1))) {
                        GameObject.Find("click_icon_wheel" + (i + 1)).GetComponentInChildren<Renderer>().enabled = false;
                    }
                }
				
				// The car is unlocked partway through "bejon", once its time passes 1 / 0.6 ≈ 1.67
				// s, so the levers accept clicks before the clip ends.
				if (!carAnimationFinished && car.GetComponent<Animation>().clip.name == "bejon" && car.GetComponent<Animation>() [car.GetComponent<Animation> ().clip.name].time > (1f / 0.6f)) {
					clickHandler.clickedObject = null;
                    carAnimationFinished = true;
				}

				// Releasing the car lock also clears clickedObject, so clicks made during a car
				// clip are discarded.
				if (!carAnimationFinished && !car.GetComponent<Animation>().isPlaying) {
					clickHandler.clickedObject = null;
                    carAnimationFinished = true;
				}
			}
		}
	}

    AudioSource[] allSound;
    /// <summary>
    /// Stops only the first captured source with a matching name; other sources with the same name
    /// keep playing.
    /// </summary>
    public virtual void StopSound(string name) {
        foreach (AudioSource snd in allSound) {
            if (snd.name == name) {
                snd.Stop();
                return;
            }
        }
        return;
    }

    /// <summary>
    /// Clicking the timer text starts a round when the timer is not counting; _params[0] must be
    /// the MonoBehaviour that was clicked.
    /// </summary>
    public virtual void OnTextClicked(object[] _params)
    {
        if (timerText.gameObject == (_params[0] as MonoBehaviour).gameObject && !isTimerCounting)
        {
            StartGame();
        }
    }

    /// <summary>
    /// Scratch vector for editing textComponent.pixelOffset, a struct that must be read, changed
    /// and assigned back.
    /// </summary>
    Vector2 tempOffset;
    /// <summary>
    /// Set in Update when every wheel is in FelCsavaroz with its clip finished; this decides
    /// whether the car is lifted and whether the levers can lower it.
    /// </summary>
    private bool wheelsAreReady = false;
}
