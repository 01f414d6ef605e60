/*
 * Runs a survival round in which pooled meteors fall around the character while a score counts up.
 * While isPlaying, Update spawns one meteor per spawnTime seconds at a random z near the
 * character, adds three more if the character stays still too long, and shortens spawnTime as
 * survival-time stages are passed. StartGame, PauseGame, ResumeGame, RestartGame and
 * BackToTheScene switch isPlaying, the on-screen jump and movement controls and character leaning,
 * and send DoEventGUIHide or DoEventGUIShow to this GameObject. Start snapshots the tuning values
 * so ResetGame can undo the difficulty ramp, and texts, right-to-left mode and the GUI skin arrive
 * through SendMessage receivers.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TyrannoGameManager : MonoBehaviour {

    [HideInInspector] public String additionalProperties;




    /// <summary>
    /// Assigned in Awake, so other scripts reach the manager through this static; with several
    /// instances the last one to run Awake is the one stored.
    /// </summary>
    public static TyrannoGameManager current;
	
	///adjustments from outside classes
	#region Adjustments
	
	public TyrannoCharacterController character;
	public Camera camera;
	/// <summary>
	/// Starts true, so spawning and scoring run from the first frame unless something pauses first;
	/// while false, Update only checks for screen size changes.
	/// </summary>
	public bool isPlaying = true;
	/// <summary>
	/// Half-width of the random z window that Generate() uses around the character; each special
	/// stage adds 25 to it.
	/// </summary>
	public float distanceToSpawn;
	public float meteoriteCoolsAfter;
	public float meteoriteDiesAfter;
	public float animSpeedModifierMin;
	public float animSpeedModifierMax;
	/// <summary>
	/// Seconds between timed spawns; it shrinks as stages pass and ResetGame restores the Inspector
	/// value.
	/// </summary>
	public float spawnTime;
	public float explosionVolume;
    public float timeSurvived;
    public float roundedTimeSurvived;
    public float spawnTimerThreshold;
    public float timeSurvivedThreshold;
    public float firstSpawnAccelerator;
    public float secondSpawnAccelerator;
    /// <summary>
    /// Largest z movement that still counts as standing still for the idle penalty.
    /// </summary>
    public float deltaPositionThreshold;
    public float timeSpentIdleThreshold;
    public float penaltySpawnDistance;

    #endregion

    //only search tag should be "meteor" in GameObjectPooler Tag list. Other tags are for internal work.
    private const string METEORTAG = "meteor";

    private const string BOXCOLL = "boxcoll";
    private const string WALL = "wall";

    public Texture menuButtonIcon;
    public bool isGUIShowing;
    public bool isPlayerLeftHanded;
    public Button jumpButton;
    public Text jumpButtonText;
    public GameObject movementControlHelp;
    public Text movementControlHelpText;
    public string scoreText;

    /// <summary>
    /// When true, neither timed nor idle-penalty meteors are spawned, but score and stages still
    /// advance.
    /// </summary>
    public bool isTest;


    /// <summary>
    /// Seconds collected since the last timed spawn.
    /// </summary>
    private float spawnCD;

    /// <summary>
    /// Reference z for idle detection; moved to the character's z whenever the character moves
    /// farther than deltaPositionThreshold or the idle penalty fires.
    /// </summary>
    private float characterPosZ;
    private float timeSpentIdle;
    /// <summary>
    /// Stage counter starting at 1; the next stage begins when timeSurvived reaches
    /// timeSurvivedThreshold * multiplier.
    /// </summary>
    private int multiplier;
    /// <summary>
    /// Makes the boost at stages 5, 10 and 15 apply once per stage.
    /// </summary>
    private bool isChanged;
    /// <summary>
    /// Snapshots taken in Start and written back by ResetGame.
    /// </summary>
    private float originalDistanceToSpawn;
    private float originalSpawnTimer;
    private float originalDiesAfter;
    private float originalAnimSpeedModMin;
    private float originalAnimSpeedModMax;
    private Vector3 originalCharacterPosition;

    private bool isRTL;
    
    #region GUI GUI Styles

    private GUISkin guiSkin;
    private GUIStyle guiStyle;
    private GUIStyle buttonStyle;
    private Rect GUILabelRect;
    private Rect GUIButtonRect;

    #endregion

    private ScreenOrientation savedOrientation;

    private bool savedAutoRotateLeft;
    private bool savedAutoRotateRight;
    private bool savedAutoRotatePortrait;
    private bool savedAutoRotatePortraitDown;

    /// <summary>
    /// Last screen size seen; Update rebuilds the GUI rects only when this differs from the current
    /// size.
    /// </summary>
    private float savedScreenWidth;
    private float savedScreenHeight;


    private void Awake() {
		current = this;
	}
	
	// Use this for initialization
	void Start() {
        savedScreenWidth = Screen.width;
        savedScreenHeight = Screen.height;

        // The character is found at runtime and replaces any Inspector reference; Update and every
        // round method use it without a null check.
        character = FindObjectOfType<TyrannoCharacterController>();

        characterPosZ = character.transform.position.z;
		
        // Record the Inspector tuning before the first stage changes it, so ResetGame can return
        // to these values.
        multiplier = 1;
		originalDistanceToSpawn = distanceToSpawn;
		originalSpawnTimer = spawnTime;
        originalDiesAfter = meteoriteDiesAfter;
		originalCharacterPosition = character.transform.localPosition;
		originalAnimSpeedModMin = animSpeedModifierMin;
		originalAnimSpeedModMax = animSpeedModifierMax;
    }
    
    // Update is called once per frame
    void Update() {

        // Rects are fractions of the screen, so the score label and the pause button keep their
        // place after a resize or rotation; in right-to-left mode the label starts 85% across
        // instead of 1%, while the button stays at the top right.
        if (Screen.width != savedScreenWidth || Screen.height != savedScreenHeight) {
            savedScreenWidth = Screen.width;
            savedScreenHeight = Screen.height;

            if (!isRTL) {
                GUILabelRect = new Rect(savedScreenWidth * 0.01f, savedScreenHeight * 0.1f, savedScreenWidth * 0.1f, savedScreenHeight * 0.04f);
                GUIButtonRect = new Rect(savedScreenWidth * 0.945f, savedScreenHeight * 0.005f, savedScreenWidth * 0.05f, savedScreenHeight * 0.08f);
            } else {
                GUILabelRect = new Rect(savedScreenWidth * 0.85f, savedScreenHeight * 0.1f, savedScreenWidth * 0.1f, savedScreenHeight * 0.04f);
                GUIButtonRect = new Rect(savedScreenWidth * 0.945f, savedScreenHeight * 0.005f, savedScreenWidth * 0.05f, savedScreenHeight * 0.08f);
            }
        }

        if (isPlaying) {

            if (!isTest) {
                // Example: with spawnTime 2, one meteor spawns once 2 seconds have built up;
                // spawnCD is set back to 0 rather than reduced by spawnTime, so any overshoot is
                // dropped.
                spawnCD += Time.deltaTime;
                if (spawnCD >= spawnTime) {
                    Generate();
                    spawnCD = 0;
                }
            }

            if (!character.isDead) {

                timeSurvived += Time.deltaTime ;
                // The score is hundredths of a second survived, rounded to a whole number; 3.2
                // seconds shows as 320.
                roundedTimeSurvived = (float)Math.Round((timeSurvived * 100), 0);

                // Idle time builds up only while the character's z stays within
                // deltaPositionThreshold of the reference point; a larger move clears it and sets
                // a new reference.
                if (Mathf.Abs(characterPosZ - character.transform.position.z) <= deltaPositionThreshold) {
                    timeSpentIdle += Time.deltaTime;
                }
                else {
                    timeSpentIdle = 0;
                    characterPosZ = character.transform.position.z;
                }

                // After timeSpentIdleThreshold seconds without moving, three meteors land at the
                // character's z and at penaltySpawnDistance on each side; the timer is cleared, so
                // the penalty repeats for each further threshold spent still.
                if (timeSpentIdle >= timeSpentIdleThreshold) {

                    timeSpentIdle = 0;
                    characterPosZ = character.transform.position.z;
                    if (!isTest) {
                        Generate(character.transform.position.z - penaltySpawnDistance);
                        Generate(character.transform.position.z);
                        Generate(character.transform.position.z + penaltySpawnDistance);
                    }
                }
                
                // At most one stage is passed per frame. Example: spawnTime 3,
                // firstSpawnAccelerator 1, secondSpawnAccelerator 0.25 gives 3, 2, 1, then 0.75,
                // 0.5, 0.25, and it shrinks no further once it is not above either step.
                if (timeSurvived >= (timeSurvivedThreshold * multiplier)) {
                    ++multiplier;
                    //decrease time span between generations
                    if (spawnTime > firstSpawnAccelerator) {
                        spawnTime -= firstSpawnAccelerator;
                    }else if(spawnTime > secondSpawnAccelerator) {
                        spawnTime -= secondSpawnAccelerator;
                    }
                }
                //special meteor system
                if (multiplier == 5 || multiplier == 10 || multiplier == 15 ) {
                    if (!isChanged) {
                        meteoriteDiesAfter -= 5;
                        distanceToSpawn += 25;
                        animSpeedModifierMin += .5f;
                        animSpeedModifierMax += .5f;
                        isChanged = true;
                    }
                }
                if (multiplier == 6 || multiplier == 11 || multiplier == 16) {
                    isChanged = false;
                }
            }
        }
    }

    /// <summary>
    /// Takes a meteor from ObjectPooler; if that returns null, this spawn is skipped. The meteor is
    /// placed at x and y 0 with z random within distanceToSpawn of the character (character at 10,
    /// distance 20 gives 10 ± 20), rotation is reset, and it is activated and its first Animation,
    /// on it or its children, is played.
    /// </summary>
    void Generate() {
        
        GameObject meteor = ObjectPooler.current.GetPooledMeteor();
        if (meteor == null) {
            return;
        }
        //to customize meteor pattern
        Vector3 position = new Vector3(0f, 0f, UnityEngine.Random.Range(character.transform.position.z - distanceToSpawn, character.transform.position.z + distanceToSpawn));
        Quaternion rotation = Quaternion.identity;
        meteor.transform.position = position ;
        meteor.transform.rotation = rotation ;
        meteor.SetActive(true);
        meteor.GetComponentInChildren<Animation>().Play();
    }

    /// <summary>
    /// Same as Generate() but at the given z; used by the idle penalty.
    /// </summary>
    void Generate(float z) {
        GameObject meteor = ObjectPooler.current.GetPooledMeteor();
        if (meteor == null) {
            return;
        }
        //to customize meteor pattern
        Vector3 position = new Vector3(0f, 0f, z);
        Quaternion rotation = Quaternion.identity;
        meteor.transform.position = position ;
        meteor.transform.rotation = rotation ;
        meteor.SetActive(true);
        meteor.GetComponentInChildren<Animation>().Play();
    }

    public void StartGameLeftHanded() {
        StartGame(true);
    }

    public void StartGameRightHanded() {
        StartGame(false);
    }

    /// <summary>
    /// Rects are built here from the stored size because Update rebuilds them only on a size
    /// change. A fresh pool is generated and the score GUI turned on. Left-handed places the jump
    /// button on the right half (x 0.5 to 1) and the movement help on the left half; right-handed
    /// mirrors this. Both span up to 90% of the height.
    /// </summary>
    public void StartGame(bool b) {

        if (!isRTL) {
            GUILabelRect = new Rect(savedScreenWidth * 0.01f, savedScreenHeight * 0.1f, savedScreenWidth * 0.1f, savedScreenHeight * 0.04f);
            GUIButtonRect = new Rect(savedScreenWidth * 0.945f, savedScreenHeight * 0.005f, savedScreenWidth * 0.05f, savedScreenHeight * 0.08f);
        } else {
            GUILabelRect = new Rect(savedScreenWidth * 0.85f, savedScreenHeight * 0.1f, savedScreenWidth * 0.1f, savedScreenHeight * 0.04f);
            GUIButtonRect = new Rect(savedScreenWidth * 0.945f, savedScreenHeight * 0.005f, savedScreenWidth * 0.05f, savedScreenHeight * 0.08f);
        }

        ObjectPooler.current.GenerateNewPool();
        isGUIShowing = true;

        if (b) {
            isPlayerLeftHanded = true;

            jumpButton.GetComponent<RectTransform>().anchorMin = new Vector2(.5f, 0);
            jumpButton.GetComponent<RectTransform>().anchorMax = new Vector2((float)1 , .9f);

            movementControlHelp.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
            movementControlHelp.GetComponent<RectTransform>().anchorMax = new Vector2(.5f, .9f);

        } else {
            isPlayerLeftHanded = false;

            jumpButton.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
            jumpButton.GetComponent<RectTransform>().anchorMax = new Vector2(.5f, .9f);

            movementControlHelp.GetComponent<RectTransform>().anchorMin = new Vector2(.5f, 0);
            movementControlHelp.GetComponent<RectTransform>().anchorMax = new Vector2((float)1, .9f);
        }
        jumpButton.gameObject.SetActive(true);
        movementControlHelp.gameObject.SetActive(true);
        gameObject.SendMessage("DoEventGUIHide");
        isPlaying = true;
        character.AllowLean(true);
    }

    /// <summary>
    /// Does nothing while the character is dead, so a finished round continues only through
    /// RestartGame.
    /// </summary>
    public void ResumeGame() {
        if (!character.isDead) {
            gameObject.SendMessage("DoEventGUIHide");
            isPlaying = true;
            jumpButton.gameObject.SetActive(true);
            movementControlHelp.gameObject.SetActive(true);
            character.AllowLean(true);
        }
    }

    /// <summary>
    /// ResetGame runs first because it clears character.isDead, which ResumeGame checks before it
    /// restarts play.
    /// </summary>
    public void RestartGame() {
        ResetGame();
        jumpButton.gameObject.SetActive(true);
        movementControlHelp.gameObject.SetActive(true);
        jumpButton.GetComponent<Animation>().Play();
        movementControlHelp.GetComponent<Animation>().Play();
        ObjectPooler.current.GenerateNewPool();
        ResumeGame();
    }

    /// <summary>
    /// Only acts during a live round, so a repeat call or a call after death changes nothing.
    /// </summary>
    public void PauseGame() {
        if (isPlaying && !character.isDead) {
            isPlaying = false;
            gameObject.SendMessage("DoEventGUIShow", false);
            jumpButton.gameObject.SetActive(false);
            movementControlHelp.gameObject.SetActive(false);
            character.AllowLean(false);
        }
    }

    /// <summary>
    /// Leaves isPlaying unchanged and sends true with DoEventGUIShow, where PauseGame sends false.
    /// </summary>
    public void PauseGameWhenPlayerDead() {
        gameObject.SendMessage("DoEventGUIShow", true);
        jumpButton.gameObject.SetActive(false);
        movementControlHelp.gameObject.SetActive(false);
        character.AllowLean(false);
    }

    /// <summary>
    /// Stops the score GUI, clears the pool lists, resets the round and restores the orientation
    /// stored by SaveAndSetOrientation.
    /// </summary>
    public void BackToTheScene() {
        isGUIShowing = false;
        ObjectPooler.current.DeleteLists();
        ResetGame();
        SetOrientation(true);
    }

    //if we put the app to the background we have to be sure that our game is paused so that no crashes occurs
    void OnApplicationFocus(bool focus) {
        if (!focus) {
            PauseGame();
        }
    }

    /// <summary>
    /// Styles are rebuilt on every GUI event; guiSkin must have been set through SetGUISkin before
    /// isGUIShowing is true. In right-to-left mode the label reads "&lt;score&gt;
    /// :&lt;scoreText&gt;" instead of "&lt;scoreText&gt;: &lt;score&gt;", and pressing the X button
    /// pauses.
    /// </summary>
    void OnGUI() {
        if(isGUIShowing){
            guiStyle = new GUIStyle();
            guiStyle.fontSize = 40;
            guiStyle.normal.textColor = Color.white;

            if (guiSkin.GetStyle("Label") != null) {
                buttonStyle = new GUIStyle(guiSkin.GetStyle("Label"));
                buttonStyle.alignment = TextAnchor.MiddleCenter;
                buttonStyle.fontSize = 35;
                buttonStyle.normal.textColor = Color.white;
            }
            if (isRTL) {
                guiStyle.alignment = TextAnchor.MiddleRight;
                GUI.Label(GUILabelRect, roundedTimeSurvived + " :" + scoreText, guiStyle);
            } else {
                guiStyle.alignment = TextAnchor.MiddleLeft;
                GUI.Label(GUILabelRect, scoreText + ": " + roundedTimeSurvived, guiStyle);
            }

            if (GUI.Button(GUIButtonRect, "X", buttonStyle)) {
                PauseGame();
            }
            
        }
    }

    /// <summary>
    /// Stops play, clears counters, restores the tuning snapshot, moves the character back to its
    /// start position and calls its ClearBlockingLists and Reset; the pool and the on-screen
    /// controls are left to the callers.
    /// </summary>
    void ResetGame() {
        isPlaying = false;
        timeSurvived = 0;
        roundedTimeSurvived = 0;
        timeSpentIdle = 0;
        spawnCD = 0;

        distanceToSpawn = originalDistanceToSpawn;
        spawnTime = originalSpawnTimer;
        multiplier = 1;
        animSpeedModifierMin = originalAnimSpeedModMin;
        animSpeedModifierMax = originalAnimSpeedModMax;
        meteoriteDiesAfter = originalDiesAfter;
        isChanged = false;

        character.transform.localPosition = originalCharacterPosition;
        character.isDead = false;
        character.ClearBlockingLists();

        character.Reset();
    }


    /// <summary>
    /// Receivers for SendMessage calls carrying localized texts.
    /// </summary>
    void SetMovementHelpText(string newText) {
        movementControlHelpText.text = newText;
    }
    void SetJumpHelpText(string newText) {
        jumpButtonText.text = newText;
    }
    void SetScoreText(string newText) {
        scoreText = newText;
    }

    void SaveOrientation() {
        savedOrientation = Screen.orientation;
        savedAutoRotateLeft = Screen.autorotateToLandscapeLeft;
        savedAutoRotateRight = Screen.autorotateToLandscapeRight;
        savedAutoRotatePortrait = Screen.autorotateToPortrait;
        savedAutoRotatePortraitDown = Screen.autorotateToPortraitUpsideDown;
    }

    /// <summary>
    /// true restores the saved autorotate flags and ends in AutoRotation. false permits landscape
    /// only: a portrait screen is switched to LandscapeLeft first, then autorotation is limited to
    /// the two landscape sides.
    /// </summary>
    void SetOrientation(bool toSaved) {
        if (toSaved) {
            Screen.orientation = savedOrientation;
            Screen.autorotateToLandscapeLeft = savedAutoRotateLeft;
            Screen.autorotateToLandscapeRight = savedAutoRotateRight;
            Screen.autorotateToPortrait = savedAutoRotatePortrait;
            Screen.autorotateToPortraitUpsideDown = savedAutoRotatePortraitDown;
            Screen.orientation = ScreenOrientation.AutoRotation;
        } else {
            if ((Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)) {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
            }
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.orientation = ScreenOrientation.AutoRotation;
        }
    }

    /// <summary>
    /// Saving comes before the lock so that BackToTheScene can restore the previous settings.
    /// </summary>
    void SaveAndSetOrientation() {
        SaveOrientation();
        SetOrientation(false);
    }

    /// <summary>
    /// Read by Update, StartGame and OnGUI when placing and formatting the score label.
    /// </summary>
    void SetRTL(bool b) {
        isRTL = b;
    }


    void SetGUISkin(GUISkin gs) {
        guiSkin = gs;
    }
}
