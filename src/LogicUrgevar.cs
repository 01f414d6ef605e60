/*
 * Runs a timed click-to-catch game in which critter objects rise, idle and sink through one
 * animation clip, and the player catches a critter by clicking one of its colliders before it
 * sinks. Entering, continuing or exiting the logic all call ResetCritterGame, and Update drives
 * UpdateGame each frame only while playing and active. Within a frame UpdateGame advances every
 * critter's flag-driven state machine, handles the click, picks a difficulty level, eases the
 * spawn ranges toward that level and may spawn one critter. Caught and missed counts feed the quiz
 * window during play and the evaluation window when gameLength seconds have passed.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class LogicUrgevar : Logic
{
    public CritterEditorClass editor = new CritterEditorClass();
    public CritterGameSettingsClass settings = new CritterGameSettingsClass();
    /// <summary>
    /// Each entry's flags (startAnim, animationUp, animationIdle, animationDown, stopAnim, catched)
    /// form its state, and an index into this array is also used for critterObjects and
    /// crittersCurrentCycle, so those must hold at least as many entries.
    /// </summary>
    public CritterDataClass [] critters = new CritterDataClass[0];
    /// <summary>
    /// Eased copies of the current level's ranges; UpdateGame moves them toward their targets each
    /// frame and ResetCritterGame snaps them to level 0, so these initial values only last until
    /// the first reset.
    /// </summary>
    private float waitTimeMinLerp = 1.0f;
    private float waitTimeMaxLerp = 5.0f;
    private int stayCycleMinLerp = 5;
    private int stayCycleMaxLerp = 10;
    private float moveSpeedUpMinLerp = 1.0f;
    private float moveSpeedUpMaxLerp = 1.0f;
    private float moveSpeedIdleMinLerp = 1.0f;
    private float moveSpeedIdleMaxLerp = 1.0f;
    private float moveSpeedDownMinLerp = 1.0f;
    private float moveSpeedDownMaxLerp = 2.0f;
    private float colliderSizeLerp = 1.0f;
    public bool testMode;

    public GameObject [] critterObjects;
    public AudioSource critterSound;

    public kText2D critterText;

    public WindowEvaluate windowEvaluate;
    public WindowQuiz windowQuiz;

    /// <summary>
    /// Each critter that finishes sinking adds to exactly one of these two counts, which the flag
    /// cleared at the end of the down phase guarantees.
    /// </summary>
    private int catchedCritterCount = 0;
    private int missedCritterCount = 0;

    /// <summary>
    /// startTime is the base for settings.gameTime; nextTime is the earliest time the next critter
    /// may be spawned.
    /// </summary>
    private float startTime;
    private float nextTime;

    /// <summary>
    /// Smoothed copy of settings.currentDifficulty; it is rounded to choose the level when
    /// difficulty follows the score.
    /// </summary>
    private float currentDifficultyLerp = 0.0f;

    private float stayTimeMinLerp = 0.0f;
    private float stayTimeMaxLerp = 0.0f;

	/// <summary>
	/// Idle loops completed by each critter; it is sized once in Awake from critters.Length and
	/// zeroed whenever a critter starts rising.
	/// </summary>
	private int [] crittersCurrentCycle;

    private CommonClickHandler commonClickHandler;
    private Vector3 tempPos;

    /// <summary>
    /// Resets before showing the quiz window so the countdown and scores start from zero.
    /// </summary>
    public override void DoEnterLogic(bool needReset)
    {
        base.DoEnterLogic(needReset);
        ResetCritterGame();
        if (windowQuiz) windowQuiz.Show();
    }

    public override void DoExitLogic(bool needReset)
    {
        base.DoExitLogic(needReset);
        ResetCritterGame();
    }

    public override void DoContinueLogic()
    {
        base.DoContinueLogic();
        ResetCritterGame();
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

        // The click handler is polled and reset once per UpdateGame.
        commonClickHandler = new CommonClickHandler(10.0f,0.025f);

		crittersCurrentCycle = new int[critters.Length];
    }

    public override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// The class also runs in edit mode, so the isPlaying check keeps the game from advancing in
    /// the editor.
    /// </summary>
    public override void Update()
    {
        base.Update();

        if (Application.isPlaying && isActive)
        {
            UpdateGame();
        }
    }

    public virtual void UpdateGame()
    {
        int a = 0;
        int b = 0;

        float currentWaitTimeMin = 0.0f;
        float currentWaitTimeMax = 0.0f;

        settings.gameTime = Time.time - startTime;

        // Shows the whole seconds left, e.g. gameLength 60 and gameTime 12.4 give 48.
        if (windowQuiz) windowQuiz.SetQuestion(""+Mathf.Round(settings.gameLength - settings.gameTime), true);

        if (settings.gameTime >= settings.gameLength)
        {
            DoEndGame();
        }

        // While updateSettings is set, every collider's parent is scaled uniformly by
        // settings.colliderSize on every frame.
        if (settings.updateSettings)
        {
            for (a = 0; a < critters.Length; a++)
            {
                for (b = 0; b < critters[a].colliders.Length; b++)
                {
                    critters[a].colliders[b].transform.parent.localScale = new Vector3(1.0f * settings.colliderSize,1.0f * settings.colliderSize,1.0f * settings.colliderSize);
                }
            }
        }

        for (a=0;a<critters.Length;a++)
        {
            // startAnim is set by the spawner below: the clip restarts from its beginning, the
            // object turns to the camera's yaw plus 90 degrees, the stay timer starts and the
            // critter enters the up phase at moveSpeedUp.
            if (critters[a].startAnim)
            {
                if (a < critters.Length)
                {
                    critters[a].animation.Rewind();
                    critters[a].animation.Play();
                }
                tempPos = critterObjects[a].transform.eulerAngles;
                tempPos.y = k.cameraManager.GetCurrentCamera().transform.eulerAngles.y + 90.0f;
                critterObjects[a].transform.eulerAngles = tempPos;

                critters[a].stayBeginTime = Time.time;
                critters[a].catched = false;
                critters[a].startAnim = false;
                critters[a].stopAnim = false;
                critters[a].animationUp = true;
				crittersCurrentCycle[a] = 0;

                critters[a].animation[critters[a].animation.clip.name].speed = critters[a].moveSpeedUp;
            }
            // stopAnim acts only during idle, so a click during the rise stays pending and sends
            // the critter down as soon as it reaches idle; the jump to animationIdleEndTime skips
            // whatever idle remains.
            if (critters[a].stopAnim && critters[a].animationIdle)
            {
                critters[a].animationIdle = false;
                critters[a].animationDown = true;

                critters[a].animation[critters[a].animation.clip.name].speed = critters[a].moveSpeedDown;
                critters[a].animation[critters[a].animation.clip.name].time = settings.animationIdleEndTime;
                critters[a].stopAnim = false;
            }

            // The rise ends when clip time reaches animationUpEndTime; from there the clip plays
            // the idle segment at moveSpeedIdle.
            if (critters[a].animationUp && critters[a].animation[critters[a].animation.clip.name].time >= settings.animationUpEndTime)
            {
                critters[a].animationUp = false;
                critters[a].animationIdle = true;

                critters[a].animation[critters[a].animation.clip.name].speed = critters[a].moveSpeedIdle;
            }

            // With stayTime 0 the critter stays for stayCycle idle loops, rewinding to
            // animationUpEndTime after each; for example stayCycle 3 rewinds after loops one and
            // two and sinks after the third. Otherwise it stays until stayTime seconds after
            // stayBeginTime, which includes the rise, looping the idle segment meanwhile.
            if (critters[a].animationIdle)
            {
                if (critters[a].stayTime == 0.0f)
                {
					if (critters[a].animation[critters[a].animation.clip.name].time >= settings.animationIdleEndTime) 
					{
						crittersCurrentCycle[a] ++;
						if(crittersCurrentCycle[a] >= critters[a].stayCycle)
						{
	                        critters[a].animationIdle = false;
		                    critters[a].animationDown = true;

			                critters[a].animation[critters[a].animation.clip.name].speed = critters[a].moveSpeedDown;
						}
						else
						{
	                        critters[a].animation[critters[a].animation.clip.name].time = settings.animationUpEndTime;
						}
					}

                    // A stayCycle of 0 raises stopAnim, which the stop check sends down on the
                    // next frame.
                    if (critters[a].stayCycle == 0)
                    {
                        critters[a].stopAnim = true;
                    }
                }
                else if (Time.time > critters[a].stayBeginTime + critters[a].stayTime)
                {
                    critters[a].stopAnim = true;
                }
                else if (critters[a].animation[critters[a].animation.clip.name].time >= settings.animationIdleEndTime)
                {
                    critters[a].animation[critters[a].animation.clip.name].time = settings.animationUpEndTime;
                }
            }
            

            // The down phase ends when clip time reaches animationDownEndTime or the clip stops
            // playing; clearing animationDown first makes sure each critter is counted once.
            if (critters[a].animationDown)
            {
                if (critters[a].animation[critters[a].animation.clip.name].time >= settings.animationDownEndTime || !critters[a].animation.isPlaying)
                {
                    critters[a].animationDown = false;
                    if (critters[a].catched)
                    {
                        catchedCritterCount++;
                    }
                    else
                    {
                        missedCritterCount++;
                    }
                    
                    if (windowQuiz) windowQuiz.SetScores(catchedCritterCount,missedCritterCount,0,catchedCritterCount + missedCritterCount);
                }
            }
        }

        commonClickHandler.Update();
        if (commonClickHandler.leftButton.click)
        {
            Collider renderedCollider = null;
            kCameraControl currentCamera = k.cameraManager.GetCurrentCamera();
            RaycastHit [] hits = null;
            // All hits along the mouse ray on the camera's culling mask are gathered and the
            // nearest collider is kept.
            hits = Physics.RaycastAll(currentCamera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), Mathf.Infinity, currentCamera.GetComponent<Camera>().cullingMask);
            float closestDistance = Mathf.Infinity;
            for (a = 0; a < hits.Length; a ++)
            {
                RaycastHit hit = hits[a];
                
                if (hit.collider && hit.distance < closestDistance)
                {
                    closestDistance = hit.distance;
                    renderedCollider = hit.collider;
                }
            }

            // Finds the first critter owning the hit collider; the double break stops both loops
            // at the first match.
            int index = -1;

            for (a = 0; a < critters.Length; a++)
            {
                for (b = 0; b < critters[a].colliders.Length; b++)
                {
                    if (renderedCollider && renderedCollider.GetComponent<Collider>() == critters[a].colliders[b])
                    {
                        index = a;
                    }
                    if (index > -1) break;
                }
                if (index > -1) break;
            }

            if (index > -1)
            {
                // The sound plays only for the first click on a critter, starting 2.4 seconds into
                // its clip.
                if (critterSound && !critters[index].catched)
                {
                    critterSound.time = 2.4f;
                    critterSound.Play();
                }

                critters[index].catched = true;
                critters[index].stopAnim = true;

                // Setting nextTime to now lets the spawner below add a critter in this same frame
                // if the level's maximum allows.
                nextTime = Time.time;
            }
        }
        commonClickHandler.Reset();

        int currentDifficulty = 0;

        // Level follows the score: caught at least 1.5 times missed gives 2, caught at least
        // missed gives 1, else 0. For example 6 caught and 4 missed give 2, while 0 and 0 also
        // give 2. The eased value is rounded, so 0.4 selects 0 and 0.6 selects 1.
        if (!settings.setDifficultyByTime)
        {
            if (catchedCritterCount >= missedCritterCount * 1.5f)
            {
                settings.currentDifficulty = 2;
            }
            else if (catchedCritterCount >= missedCritterCount)
            {
                settings.currentDifficulty = 1;
            }
            else
            {
                settings.currentDifficulty = 0;
            }

            currentDifficultyLerp = Mathf.Lerp(currentDifficultyLerp,settings.currentDifficulty,Time.deltaTime * settings.difficultyChangeLerpSpeed);

            currentDifficulty = Mathf.RoundToInt(currentDifficultyLerp);
        }
        else
        {
            // Level follows elapsed time in thirds; with gameLength 90 it is 0 below 29.97 s, 1
            // below 59.94 s and 2 afterwards.
            if (settings.gameTime < settings.gameLength * 0.333f)
            {
                settings.currentDifficulty = 0;
                currentDifficulty = 0;
            }
            else if (settings.gameTime < settings.gameLength * 0.666f)
            {
                settings.currentDifficulty = 1;
                currentDifficulty = 1;
            }
            else
            {
                settings.currentDifficulty = 2;
                currentDifficulty = 2;
            }
        }

        // Each eased value moves toward the level's target by a factor of deltaTime times
        // difficultySettingsLerpSpeed per frame.
        stayTimeMinLerp = Mathf.Lerp(stayTimeMinLerp,settings.difficulty[currentDifficulty].stayTimeMin,Time.deltaTime * settings.difficultySettingsLerpSpeed);
        stayTimeMaxLerp = Mathf.Lerp(stayTimeMaxLerp,settings.difficulty[currentDifficulty].stayTimeMax,Time.deltaTime * settings.difficultySettingsLerpSpeed);
        waitTimeMinLerp = Mathf.Lerp(waitTimeMinLerp,settings.difficulty[currentDifficulty].waitTimeMin,Time.deltaTime * settings.difficultySettingsLerpSpeed);
        waitTimeMaxLerp = Mathf.Lerp(waitTimeMaxLerp,settings.difficulty[currentDifficulty].waitTimeMax,Time.deltaTime * settings.difficultySettingsLerpSpeed);
        // Flooring when falling and ceiling when rising moves the value toward its target each
        // frame; for example 5 toward 6 gives 5.x, which ceils to 6.
        stayCycleMinLerp = settings.difficulty[currentDifficulty].stayCycleMin > stayCycleMinLerp ? Mathf.CeilToInt(Mathf.Lerp(stayCycleMinLerp,settings.difficulty[currentDifficulty].stayCycleMin,Time.deltaTime * settings.difficultySettingsLerpSpeed)) : Mathf.FloorToInt(Mathf.Lerp(stayCycleMinLerp,settings.difficulty[currentDifficulty].stayCycleMin,Time.deltaTime * settings.difficultySettingsLerpSpeed));
        stayCycleMaxLerp = settings.difficulty[currentDifficulty].stayCycleMax > stayCycleMaxLerp ? Mathf.CeilToInt(Mathf.Lerp(stayCycleMaxLerp,settings.difficulty[currentDifficulty].stayCycleMax,Time.deltaTime * settings.difficultySettingsLerpSpeed)) : Mathf.FloorToInt(Mathf.Lerp(stayCycleMaxLerp,settings.difficulty[currentDifficulty].stayCycleMax,Time.deltaTime * settings.difficultySettingsLerpSpeed));
        moveSpeedUpMinLerp = Mathf.Lerp(moveSpeedUpMinLerp,settings.difficulty[currentDifficulty].moveSpeedUpMin,Time.deltaTime * settings.difficultySettingsLerpSpeed);
        moveSpeedUpMaxLerp = Mathf.Lerp(moveSpeedUpMaxLerp,settings.difficulty[currentDifficulty].moveSpeedUpMax,Time.deltaTime * settings.difficultySettingsLerpSpeed);
        moveSpeedIdleMinLerp = Mathf.Lerp(moveSpeedIdleMinLerp,settings.difficulty[currentDifficulty].moveSpeedIdleMin,Time.deltaTime * settings.difficultySettingsLerpSpeed);
        moveSpeedIdleMaxLerp = Mathf.Lerp(moveSpeedIdleMaxLerp,settings.difficulty[currentDifficulty].moveSpeedIdleMax,Time.deltaTime * settings.difficultySettingsLerpSpeed);
        moveSpeedDownMinLerp = Mathf.Lerp(moveSpeedDownMinLerp,settings.difficulty[currentDifficulty].moveSpeedDownMin,Time.deltaTime * settings.difficultySettingsLerpSpeed);
        moveSpeedDownMaxLerp = Mathf.Lerp(moveSpeedDownMaxLerp,settings.difficulty[currentDifficulty].moveSpeedDownMax,Time.deltaTime * settings.difficultySettingsLerpSpeed);
        colliderSizeLerp = Mathf.Lerp(colliderSizeLerp,settings.difficulty[currentDifficulty].colliderSize,Time.deltaTime * settings.difficultySettingsLerpSpeed);

        // The wait between spawns takes the level's raw waitTimeMin and waitTimeMax rather than
        // the eased values.
        if (currentDifficulty < settings.difficulty.Length)
        {
            currentWaitTimeMin = settings.difficulty[currentDifficulty].waitTimeMin;
            currentWaitTimeMax = settings.difficulty[currentDifficulty].waitTimeMax;

            // Spawns happen only while fewer critters are active than the level's
            // maximumCritterCount, and at most one per frame.
            if (Time.time >= nextTime)
            {
                bool isWaiting = false;
                int b2 = 0;
                int currentCritters = 0;

                for (a = 0; a < critters.Length; a++)
                {
                    if (critters[a].animationUp || critters[a].animationIdle || critters[a].animationDown)
                    {
                        currentCritters ++;
                    }
                }

                if (settings.difficulty[currentDifficulty].maximumCritterCount > currentCritters)
                {
                    // Picks random critters until an inactive one is found, giving up after 1000
                    // tries so the frame cannot stall when picks keep landing on busy critters.
                    while (!isWaiting && b2 < 1000)
                    {
                        int index = Random.Range(0, critters.Length);

                        if (!critters[index].animationDown && !critters[index].animationUp && !critters[index].animationIdle)
                        {
                            // The integer Random.Range excludes its upper bound, so a range of 5
                            // to 10 yields 5 to 9; stayTime is a float and may be nonzero, which
                            // switches the idle phase to timed mode.
                            critters[index].stayCycle = Random.Range(stayCycleMinLerp,stayCycleMaxLerp);
                            critters[index].moveSpeedUp = Random.Range(moveSpeedUpMinLerp,moveSpeedUpMaxLerp);
                            critters[index].moveSpeedIdle = Random.Range(moveSpeedIdleMinLerp,moveSpeedIdleMaxLerp);
                            critters[index].moveSpeedDown = Random.Range(moveSpeedDownMinLerp,moveSpeedDownMaxLerp);
                            critters[index].startAnim = true;
                            critters[index].stayTime = Random.Range(stayTimeMinLerp,stayTimeMaxLerp);
                            // The wait is added to nextTime rather than to now, so after a long
                            // pause nextTime can stay in the past and spawns follow on consecutive
                            // frames until it catches up.
                            nextTime += Random.Range(currentWaitTimeMin,currentWaitTimeMax);

                            isWaiting = true;
                        }

                        b2++;
                    }
                }
            }
        }

        // Shows caught divided by missed, with 0.001 added to both to avoid dividing by zero; 3
        // caught and 0 missed show 3001, while 0 and 0 show 1.
        if (critterText) critterText.SetText(""+((catchedCritterCount + 0.001f)/(missedCritterCount + 0.001f)));
    }

    /// <summary>
    /// Scores are passed to the evaluation window before DoExitLogic, whose ResetCritterGame zeroes
    /// the counts.
    /// </summary>
    public virtual void DoEndGame()
    {
        if (windowQuiz) windowQuiz.Hide();
        if (windowEvaluate)
        {
            windowEvaluate.Show();
            windowEvaluate.SetScores(catchedCritterCount,missedCritterCount,0,catchedCritterCount + missedCritterCount);
        }
        DoExitLogic(false);
    }

    public override void ResetLogic()
    {
        base.ResetLogic();
    }

    public override void ResetData()
    {
        base.ResetData();
    }

    /// <summary>
    /// Hides both windows and clears the quiz window's scores.
    /// </summary>
    public override void ResetWindows()
    {
        base.ResetWindows();

        if (windowQuiz)
        {
            windowQuiz.Hide();
            windowQuiz.SetScores(0,0,0,0);
        }

        if (windowEvaluate)
        {
            windowEvaluate.Hide();
        }
    }

    public virtual void ResetWindowQuiz()
    {

    }

    /// <summary>
    /// Restores a fresh game: zero counts, hidden text, level 0, eased values snapped to level 0
    /// targets so the settings.difficulty array must hold at least one entry, clocks restarted so
    /// the first spawn can happen at once, and every critter flag cleared so all critters count as
    /// inactive.
    /// </summary>
    public virtual void ResetCritterGame()
    {
        catchedCritterCount = 0;
        missedCritterCount = 0;

        if (critterText)
        {
            critterText.SetText("");
            critterText.visible = false;
        }

        settings.currentDifficulty = 0;
        currentDifficultyLerp = 0.0f;

        stayTimeMinLerp = settings.difficulty[settings.currentDifficulty].stayTimeMin;
        stayTimeMaxLerp = settings.difficulty[settings.currentDifficulty].stayTimeMax;
        waitTimeMinLerp = settings.difficulty[settings.currentDifficulty].waitTimeMin;
        waitTimeMaxLerp = settings.difficulty[settings.currentDifficulty].waitTimeMax;
        stayCycleMinLerp = settings.difficulty[settings.currentDifficulty].stayCycleMin;
        stayCycleMaxLerp = settings.difficulty[settings.currentDifficulty].stayCycleMax;
        moveSpeedUpMinLerp = settings.difficulty[settings.currentDifficulty].moveSpeedUpMin;
        moveSpeedUpMaxLerp = settings.difficulty[settings.currentDifficulty].moveSpeedUpMax;
        moveSpeedIdleMinLerp = settings.difficulty[settings.currentDifficulty].moveSpeedIdleMin;
        moveSpeedIdleMaxLerp = settings.difficulty[settings.currentDifficulty].moveSpeedIdleMax;
        moveSpeedDownMinLerp = settings.difficulty[settings.currentDifficulty].moveSpeedDownMin;
        moveSpeedDownMaxLerp = settings.difficulty[settings.currentDifficulty].moveSpeedDownMax;
        colliderSizeLerp = settings.difficulty[settings.currentDifficulty].colliderSize;

        startTime = Time.time;
        nextTime = Time.time;

        for (int a = 0; a < critters.Length; a++)
        {
            critters[a].catched = false;
            critters[a].startAnim = false;
            critters[a].stopAnim = false;
            critters[a].animationUp = false;
            critters[a].animationIdle = false;
            critters[a].animationDown = false;
        }
    }
}
