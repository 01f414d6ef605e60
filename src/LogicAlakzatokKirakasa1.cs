/*
 * Runs a 3D building puzzle in which the player rebuilds a target arrangement of three kinds of
 * cubes on a 3x3 grid of floor positions, stacked up to three levels, working through eleven fixed
 * layouts in shuffled order. Awake collects the scene's cubes and positions once into two
 * Hashtables that map each GameObject to its logic record. Click handlers then pick cubes, drop
 * them on positions or on other cubes, or send them back, and each move writes the cube's kind
 * name into gameArray. After every move gameArray is compared with the target under four quarter
 * turns, and a match runs the success flow: message, flying symbol, then a timed or clicked
 * advance to the next layout.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class LogicAlakzatokKirakasa1: LogicAlakzatokKirakasa  
{	
	/// <summary>
	/// Optional success symbol; when set, Update moves it toward the current camera, and when unset
	/// Update returns at its first check.
	/// </summary>
	public GameObject rightSymbol;
	public GUISkin skin;
	public Texture2D textureNextButton;
	public bool doStartGame;
	/// <summary>
	/// Seconds Update waits after the next button appears before advancing on its own; with the
	/// default 2, a button shown at Time.time 10 advances at 12 or later.
	/// </summary>
	public float autoContinueTime = 2;
	/// <summary>
	/// Distance to the camera at which the flying symbol stops and the flow moves on to DoWhatNext.
	/// </summary>
	public float symbolFadeDistance = 1;
	
	/// <summary>
	/// Maps each cube GameObject to its CubeLogicAlakzatokKirakasa record (built flag, grid index,
	/// original colour and position); filled once by CreateReferences.
	/// </summary>
	private Hashtable cubes = new Hashtable();
	/// <summary>
	/// Maps each position GameObject to its PositionLogicAlakzatokKirakasa record, holding its grid
	/// index and whether its bottom cell is taken.
	/// </summary>
	private Hashtable positions = new Hashtable();
	private float startTimeContinue;
	private bool autoContinue;
	/// <summary>
	/// The player's current build, indexed [x, y, level]; each cell holds a cube kind name or ""
	/// for empty, the same form as the CUBE_n targets.
	/// </summary>
	private string[,,] gameArray = new string[3, 3, 3];
	/// <summary>
	/// Replaced in DoStartGame by the queue length; DoWhatNext and DoCurrentQuestionDone compare
	/// current with maxQuestion - 1 to detect the last puzzle.
	/// </summary>
	private int maxQuestion = 5;
	private GameObject floor;
	/// <summary>
	/// The one cube currently picked, or null; Select and Deselect keep its tint in step with this
	/// field.
	/// </summary>
	private GameObject selected;
	/// <summary>
	/// Target layout for the open puzzle, one of CUBE_1 to CUBE_11, or null after SetTempArray gets
	/// a number outside 1 to 11.
	/// </summary>
	private object tempArray;
	/// <summary>
	/// Index into CUBE_QUEUE of the open puzzle.
	/// </summary>
	private int current;
	private bool buttonNextVisible;
	private bool buttonNextMouseDown;
	private bool IsRightSymbolAnimating;
	private Color tempColor;
	private Vector3 rightSymbolOrigPos = new Vector3(0, 0, 0);
	
	/// <summary>
	/// Cube kind names as stored in gameArray and the CUBE_n layouts; scene cubes carry these names
	/// plus "_" and a number, which RemoveNumFromName strips.
	/// </summary>
	private string OBJECT_BLUE = "kocka_kek";
	private string OBJECT_RED = "kocka_piros";
	private string OBJECT_YELLOW = "kocka_sarga";
	private string OBJECT_POSITION = "p";
	private string OBJECT_FLOOR = "vissza";
	
	private string PARENT_ROOT = "alakzatok_kirakasa_egyszinu_ROOT";
	private string PARENT_CUBE = "kockak";
	private string PARENT_POSITION = "positions";
	private string PARENT_SOUND = "hangok";
	private string OBJECT_CLICK = "/click";
	private string OBJECT_TAPS = "/taps";
	private string OBJECT_FELRAK = "/felrak";
    
	private string TAG_CUBE = "cube";
	private string TAG_POSITION = "positions";
	private string TAG_FLOOR = "floor";
	
	private Color COLOR_SELECTED = new Color(0.6f, 0.6f, 0.6f);
	
	private int NUM_BLUE = 9;
	private int NUM_RED = 9;
	private int NUM_YELLOW = 9;
    /// <summary>
    /// Highest position suffix CreateReferences looks up, so it tries p_0 through p_9.
    /// </summary>
    private int NUM_POS = 9;

	/// <summary>
	/// Bounds for every loop over the 3x3x3 arrays; the arrays themselves are allocated with
	/// literal 3s, so these have to stay at 3.
	/// </summary>
	private int DIM_X = 3;
	private int DIM_Y = 3;
	private int DIM_Z = 3;
	
	/// <summary>
	/// Images looked up by asset name in LoadResourceImage; DoShowCurrentQuestion and ResetWindow
	/// ask for image_&lt;puzzle number&gt;_e, image_&lt;puzzle number&gt;_h and image_empty.
	/// </summary>
	public Texture2D[] images = new Texture2D[0];
	private string IMAGE_EMPTY = "image_empty";
	private string IMAGE_PREFIX = "image_";
	private string IMAGE_ELOL_POSTFIX = "_e";
	private string IMAGE_HATUL_POSTFIX = "_h";
	
	/// <summary>
	/// World Y step between stack levels: stacking adds one step over the lower cube, and
	/// BuildFromArray lifts level k by k steps.
	/// </summary>
	private float ZOFFSET = 0.1f;
	/// <summary>
	/// Grid (x, y, z) triples handed out in order to the position objects CreateReferences finds:
	/// the first found gets (0,0,0), the second (1,0,0), the fourth (0,1,0). Every z is 0, so
	/// positions stand only for the bottom level.
	/// </summary>
	private int[] POSITION_INDEXES = new int[] { 0, 0, 0, 1, 0, 0, 2, 0, 0, 0, 1, 0, 1, 1, 0, 2, 1, 0, 0, 2, 0, 1, 2, 0, 2, 2, 0 };
	
	/// <summary>
	/// Target layouts indexed [x, y, level], filled in InitCubeArrays and chosen by number in
	/// SetTempArray.
	/// </summary>
	private string[,,] CUBE_1 = new string[3, 3, 3];
	private string[,,] CUBE_2 = new string[3, 3, 3];
	private string[,,] CUBE_3 = new string[3, 3, 3];
	private string[,,] CUBE_4 = new string[3, 3, 3];
	private string[,,] CUBE_5 = new string[3, 3, 3];
	private string[,,] CUBE_6 = new string[3, 3, 3];
	private string[,,] CUBE_7 = new string[3, 3, 3];
	private string[,,] CUBE_8 = new string[3, 3, 3];
	private string[,,] CUBE_9 = new string[3, 3, 3];
	private string[,,] CUBE_10 = new string[3, 3, 3];
	private string[,,] CUBE_11 = new string[3, 3, 3];
	
	private int CUBE_NUM = 11;
	/// <summary>
	/// Puzzle order; DoStartGame shuffles this array in place, so each start reshuffles whatever
	/// order the last run left.
	/// </summary>
	private int[] CUBE_QUEUE = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };

	public WindowQuizAlakzatokKirakasa windowFeladat;
	public AudioSource clickSound;
	public AudioSource putSound;
	public AudioSource cheerSound;
	
    /// <summary>
    /// Each entry into this logic starts a fresh game with a reshuffled queue after the base entry
    /// handling.
    /// </summary>
    public override void DoEnterLogic(bool needReset)
    {
		base.DoEnterLogic(needReset);
		DoStartGame();
    }
	
	public override void DoExitLogic(bool needReset)
    {
		base.DoExitLogic(needReset);
    }
		
	public override void DoContinueLogic()
    {
		base.DoContinueLogic();
	}

	/// <summary>
	/// Captures the symbol's start position and the scene references before play moves anything,
	/// since ResetSymbol and ResetCubes restore those captured values.
	/// </summary>
	public override void Awake()
	{
		if (rightSymbol)
		{
			rightSymbolOrigPos = rightSymbol.transform.localPosition;
		}
		CreateReferences();
		InitCubeArrays();
	}

	/// <summary>
	/// Puts the scene into its idle state with no target; a game begins only through DoEnterLogic
	/// or the doStartGame toggle.
	/// </summary>
	public override void Start()
	{
		DoBeforeStart();
	}

	/// <summary>
	/// Every cell is set explicitly, empty ones to "", because ArrayEquals compares strings with
	/// gameArray, whose empty cells are "" rather than null. Placement only ever puts a cube on
	/// level 0 of a column or directly above another cube, so a level can be filled only where the
	/// level below is.
	/// </summary>
	public virtual void InitCubeArrays()
	{
		// Reading example: CUBE_1[1, 1, 2] is a kocka_sarga at level 2 of the centre column,
		// resting on kocka_piros at [1, 1, 1] and kocka_kek at [1, 1, 0].
		CUBE_1[0, 0, 0] = "kocka_kek";
		CUBE_1[0, 0, 1] = "";
		CUBE_1[0, 0, 2] = "";
		
		CUBE_1[0, 1, 0] = "kocka_kek";
		CUBE_1[0, 1, 1] = "kocka_piros";
		CUBE_1[0, 1, 2] = "";
		
		CUBE_1[0, 2, 0] = "kocka_kek";
		CUBE_1[0, 2, 1] = "";
		CUBE_1[0, 2, 2] = "";
		
		CUBE_1[1, 0, 0] = "kocka_kek";
		CUBE_1[1, 0, 1] = "kocka_piros";
		CUBE_1[1, 0, 2] = "";
		
		CUBE_1[1, 1, 0] = "kocka_kek";
		CUBE_1[1, 1, 1] = "kocka_piros";
		CUBE_1[1, 1, 2] = "kocka_sarga";
		
		CUBE_1[1, 2, 0] = "kocka_kek";
		CUBE_1[1, 2, 1] = "kocka_piros";
		CUBE_1[1, 2, 2] = "";
		
		CUBE_1[2, 0, 0] = "kocka_kek";
		CUBE_1[2, 0, 1] = "";
		CUBE_1[2, 0, 2] = "";
		
		CUBE_1[2, 1, 0] = "kocka_kek";
		CUBE_1[2, 1, 1] = "kocka_piros";
		CUBE_1[2, 1, 2] = "";
		
		CUBE_1[2, 2, 0] = "kocka_kek";
		CUBE_1[2, 2, 1] = "";
		CUBE_1[2, 2, 2] = "";



		
		CUBE_2[0, 0, 0] = "kocka_piros";
		CUBE_2[0, 0, 1] = "kocka_kek";
		CUBE_2[0, 0, 2] = "";
		
		CUBE_2[0, 1, 0] = "kocka_sarga";
		CUBE_2[0, 1, 1] = "";
		CUBE_2[0, 1, 2] = "";
		
		CUBE_2[0, 2, 0] = "";
		CUBE_2[0, 2, 1] = "";
		CUBE_2[0, 2, 2] = "";
		
		CUBE_2[1, 0, 0] = "kocka_sarga";
		CUBE_2[1, 0, 1] = "kocka_piros";
		CUBE_2[1, 0, 2] = "";
		
		CUBE_2[1, 1, 0] = "kocka_piros";
		CUBE_2[1, 1, 1] = "kocka_kek";
		CUBE_2[1, 1, 2] = "";
		
		CUBE_2[1, 2, 0] = "kocka_sarga";
		CUBE_2[1, 2, 1] = "";
		CUBE_2[1, 2, 2] = "";
		
		CUBE_2[2, 0, 0] = "kocka_piros";
		CUBE_2[2, 0, 1] = "kocka_sarga";
		CUBE_2[2, 0, 2] = "kocka_piros";
		
		CUBE_2[2, 1, 0] = "kocka_kek";
		CUBE_2[2, 1, 1] = "kocka_sarga";
		CUBE_2[2, 1, 2] = "";
		
		CUBE_2[2, 2, 0] = "kocka_kek";
		CUBE_2[2, 2, 1] = "";
		CUBE_2[2, 2, 2] = "";
		



		
		CUBE_3[0, 0, 0] = "";
		CUBE_3[0, 0, 1] = "";
		CUBE_3[0, 0, 2] = "";
		
		CUBE_3[0, 1, 0] = "kocka_sarga";
		CUBE_3[0, 1, 1] = "kocka_kek";
		CUBE_3[0, 1, 2] = "kocka_sarga";
		
		CUBE_3[0, 2, 0] = "";
		CUBE_3[0, 2, 1] = "";
		CUBE_3[0, 2, 2] = "";

		CUBE_3[1, 0, 0] = "kocka_piros";
		CUBE_3[1, 0, 1] = "";
		CUBE_3[1, 0, 2] = "";
		
		CUBE_3[1, 1, 0] = "kocka_sarga";
		CUBE_3[1, 1, 1] = "kocka_piros";
		CUBE_3[1, 1, 2] = "";
		
		CUBE_3[1, 2, 0] = "kocka_sarga";
		CUBE_3[1, 2, 1] = "";
		CUBE_3[1, 2, 2] = "";

		CUBE_3[2, 0, 0] = "kocka_sarga";
		CUBE_3[2, 0, 1] = "kocka_kek";
		CUBE_3[2, 0, 2] = "kocka_kek";
		
		CUBE_3[2, 1, 0] = "kocka_piros";
		CUBE_3[2, 1, 1] = "kocka_kek";
		CUBE_3[2, 1, 2] = "";
		
		CUBE_3[2, 2, 0] = "kocka_piros";
		CUBE_3[2, 2, 1] = "kocka_kek";
		CUBE_3[2, 2, 2] = "kocka_sarga";



		
		CUBE_4[0, 0, 0] = "kocka_sarga";
		CUBE_4[0, 0, 1] = "kocka_kek";
		CUBE_4[0, 0, 2] = "kocka_piros";
		
		CUBE_4[0, 1, 0] = "kocka_sarga";
		CUBE_4[0, 1, 1] = "kocka_kek";
		CUBE_4[0, 1, 2] = "kocka_piros";
		
		CUBE_4[0, 2, 0] = "";
		CUBE_4[0, 2, 1] = "";
		CUBE_4[0, 2, 2] = "";

		CUBE_4[1, 0, 0] = "";
		CUBE_4[1, 0, 1] = "";
		CUBE_4[1, 0, 2] = "";
		
		CUBE_4[1, 1, 0] = "kocka_sarga";
		CUBE_4[1, 1, 1] = "kocka_kek";
		CUBE_4[1, 1, 2] = "kocka_piros";
		
		CUBE_4[1, 2, 0] = "kocka_sarga";
		CUBE_4[1, 2, 1] = "kocka_kek";
		CUBE_4[1, 2, 2] = "kocka_piros";

		CUBE_4[2, 0, 0] = "";
		CUBE_4[2, 0, 1] = "";
		CUBE_4[2, 0, 2] = "";
		
		CUBE_4[2, 1, 0] = "";
		CUBE_4[2, 1, 1] = "";
		CUBE_4[2, 1, 2] = "";
		
		CUBE_4[2, 2, 0] = "kocka_sarga";
		CUBE_4[2, 2, 1] = "kocka_kek";
		CUBE_4[2, 2, 2] = "kocka_piros";



		
		CUBE_5[0, 0, 0] = "kocka_sarga";
		CUBE_5[0, 0, 1] = "";
		CUBE_5[0, 0, 2] = "";
		
		CUBE_5[0, 1, 0] = "kocka_piros";
		CUBE_5[0, 1, 1] = "";
		CUBE_5[0, 1, 2] = "";
		
		CUBE_5[0, 2, 0] = "kocka_sarga";
		CUBE_5[0, 2, 1] = "";
		CUBE_5[0, 2, 2] = "";

		CUBE_5[1, 0, 0] = "kocka_piros";
		CUBE_5[1, 0, 1] = "";
		CUBE_5[1, 0, 2] = "";
		
		CUBE_5[1, 1, 0] = "kocka_piros";
		CUBE_5[1, 1, 1] = "";
		CUBE_5[1, 1, 2] = "";
		
		CUBE_5[1, 2, 0] = "kocka_piros";
		CUBE_5[1, 2, 1] = "";
		CUBE_5[1, 2, 2] = "";

		CUBE_5[2, 0, 0] = "kocka_sarga";
		CUBE_5[2, 0, 1] = "kocka_kek";
		CUBE_5[2, 0, 2] = "kocka_piros";
		
		CUBE_5[2, 1, 0] = "kocka_piros";
		CUBE_5[2, 1, 1] = "kocka_piros";
		CUBE_5[2, 1, 2] = "kocka_kek";
		
		CUBE_5[2, 2, 0] = "kocka_sarga";
		CUBE_5[2, 2, 1] = "kocka_kek";
		CUBE_5[2, 2, 2] = "kocka_piros";



		
		CUBE_6[0, 0, 0] = "kocka_kek";
		CUBE_6[0, 0, 1] = "kocka_piros";
		CUBE_6[0, 0, 2] = "kocka_kek";
		
		CUBE_6[0, 1, 0] = "kocka_sarga";
		CUBE_6[0, 1, 1] = "kocka_sarga";
		CUBE_6[0, 1, 2] = "";
		
		CUBE_6[0, 2, 0] = "kocka_kek";
		CUBE_6[0, 2, 1] = "";
		CUBE_6[0, 2, 2] = "";

		CUBE_6[1, 0, 0] = "kocka_sarga";
		CUBE_6[1, 0, 1] = "kocka_piros";
		CUBE_6[1, 0, 2] = "kocka_kek";
		
		CUBE_6[1, 1, 0] = "kocka_sarga";
		CUBE_6[1, 1, 1] = "";
		CUBE_6[1, 1, 2] = "";
		
		CUBE_6[1, 2, 0] = "kocka_sarga";
		CUBE_6[1, 2, 1] = "";
		CUBE_6[1, 2, 2] = "";

		CUBE_6[2, 0, 0] = "kocka_kek";
		CUBE_6[2, 0, 1] = "kocka_piros";
		CUBE_6[2, 0, 2] = "kocka_kek";
		
		CUBE_6[2, 1, 0] = "kocka_sarga";
		CUBE_6[2, 1, 1] = "kocka_sarga";
		CUBE_6[2, 1, 2] = "";
		
		CUBE_6[2, 2, 0] = "kocka_kek";
		CUBE_6[2, 2, 1] = "";
		CUBE_6[2, 2, 2] = "";



		
		CUBE_7[0, 0, 0] = "kocka_piros";
		CUBE_7[0, 0, 1] = "kocka_sarga";
		CUBE_7[0, 0, 2] = "kocka_kek";
		
		CUBE_7[0, 1, 0] = "kocka_sarga";
		CUBE_7[0, 1, 1] = "";
		CUBE_7[0, 1, 2] = "";
		
		CUBE_7[0, 2, 0] = "kocka_piros";
		CUBE_7[0, 2, 1] = "kocka_sarga";
		CUBE_7[0, 2, 2] = "kocka_kek";

		CUBE_7[1, 0, 0] = "kocka_piros";
		CUBE_7[1, 0, 1] = "";
		CUBE_7[1, 0, 2] = "";
		
		CUBE_7[1, 1, 0] = "kocka_sarga";
		CUBE_7[1, 1, 1] = "";
		CUBE_7[1, 1, 2] = "";
		
		CUBE_7[1, 2, 0] = "kocka_piros";
		CUBE_7[1, 2, 1] = "";
		CUBE_7[1, 2, 2] = "";

		CUBE_7[2, 0, 0] = "kocka_piros";
		CUBE_7[2, 0, 1] = "kocka_sarga";
		CUBE_7[2, 0, 2] = "kocka_kek";
		
		CUBE_7[2, 1, 0] = "kocka_sarga";
		CUBE_7[2, 1, 1] = "";
		CUBE_7[2, 1, 2] = "";
		
		CUBE_7[2, 2, 0] = "kocka_piros";
		CUBE_7[2, 2, 1] = "kocka_sarga";
		CUBE_7[2, 2, 2] = "kocka_kek";



		
		CUBE_8[0, 0, 0] = "kocka_sarga";
		CUBE_8[0, 0, 1] = "kocka_kek";
		CUBE_8[0, 0, 2] = "kocka_sarga";
		
		CUBE_8[0, 1, 0] = "";
		CUBE_8[0, 1, 1] = "";
		CUBE_8[0, 1, 2] = "";
		
		CUBE_8[0, 2, 0] = "kocka_piros";
		CUBE_8[0, 2, 1] = "kocka_sarga";
		CUBE_8[0, 2, 2] = "kocka_piros";

		CUBE_8[1, 0, 0] = "";
		CUBE_8[1, 0, 1] = "";
		CUBE_8[1, 0, 2] = "";
		
		CUBE_8[1, 1, 0] = "kocka_piros";
		CUBE_8[1, 1, 1] = "kocka_sarga";
		CUBE_8[1, 1, 2] = "kocka_kek";
		
		CUBE_8[1, 2, 0] = "";
		CUBE_8[1, 2, 1] = "";
		CUBE_8[1, 2, 2] = "";

		CUBE_8[2, 0, 0] = "kocka_sarga";
		CUBE_8[2, 0, 1] = "kocka_piros";
		CUBE_8[2, 0, 2] = "kocka_sarga";
		
		CUBE_8[2, 1, 0] = "";
		CUBE_8[2, 1, 1] = "";
		CUBE_8[2, 1, 2] = "";
		
		CUBE_8[2, 2, 0] = "kocka_kek";
		CUBE_8[2, 2, 1] = "kocka_sarga";
		CUBE_8[2, 2, 2] = "kocka_kek";



		
		CUBE_9[0, 0, 0] = "";
		CUBE_9[0, 0, 1] = "";
		CUBE_9[0, 0, 2] = "";
		
		CUBE_9[0, 1, 0] = "kocka_kek";
		CUBE_9[0, 1, 1] = "kocka_piros";
		CUBE_9[0, 1, 2] = "kocka_piros";
		
		CUBE_9[0, 2, 0] = "";
		CUBE_9[0, 2, 1] = "";
		CUBE_9[0, 2, 2] = "";

		CUBE_9[1, 0, 0] = "kocka_kek";
		CUBE_9[1, 0, 1] = "kocka_sarga";
		CUBE_9[1, 0, 2] = "kocka_sarga";
		
		CUBE_9[1, 1, 0] = "";
		CUBE_9[1, 1, 1] = "";
		CUBE_9[1, 1, 2] = "";
		
		CUBE_9[1, 2, 0] = "kocka_sarga";
		CUBE_9[1, 2, 1] = "kocka_kek";
		CUBE_9[1, 2, 2] = "kocka_kek";

		CUBE_9[2, 0, 0] = "";
		CUBE_9[2, 0, 1] = "";
		CUBE_9[2, 0, 2] = "";
		
		CUBE_9[2, 1, 0] = "kocka_piros";
		CUBE_9[2, 1, 1] = "kocka_kek";
		CUBE_9[2, 1, 2] = "kocka_kek";
		
		CUBE_9[2, 2, 0] = "";
		CUBE_9[2, 2, 1] = "";
		CUBE_9[2, 2, 2] = "";



		
		CUBE_10[0, 0, 0] = "kocka_piros";
		CUBE_10[0, 0, 1] = "";
		CUBE_10[0, 0, 2] = "";
		
		CUBE_10[0, 1, 0] = "kocka_kek";
		CUBE_10[0, 1, 1] = "kocka_sarga";
		CUBE_10[0, 1, 2] = "kocka_kek";
		
		CUBE_10[0, 2, 0] = "kocka_kek";
		CUBE_10[0, 2, 1] = "";
		CUBE_10[0, 2, 2] = "";

		CUBE_10[1, 0, 0] = "";
		CUBE_10[1, 0, 1] = "";
		CUBE_10[1, 0, 2] = "";
		
		CUBE_10[1, 1, 0] = "kocka_sarga";
		CUBE_10[1, 1, 1] = "kocka_sarga";
		CUBE_10[1, 1, 2] = "kocka_sarga";
		
		CUBE_10[1, 2, 0] = "kocka_kek";
		CUBE_10[1, 2, 1] = "";
		CUBE_10[1, 2, 2] = "";

		CUBE_10[2, 0, 0] = "kocka_piros";
		CUBE_10[2, 0, 1] = "";
		CUBE_10[2, 0, 2] = "";
		
		CUBE_10[2, 1, 0] = "kocka_kek";
		CUBE_10[2, 1, 1] = "kocka_sarga";
		CUBE_10[2, 1, 2] = "kocka_kek";
		
		CUBE_10[2, 2, 0] = "kocka_kek";
		CUBE_10[2, 2, 1] = "";
		CUBE_10[2, 2, 2] = "";



		
		CUBE_11[0, 0, 0] = "kocka_sarga";
		CUBE_11[0, 0, 1] = "kocka_sarga";
		CUBE_11[0, 0, 2] = "";
		
		CUBE_11[0, 1, 0] = "kocka_kek";
		CUBE_11[0, 1, 1] = "";
		CUBE_11[0, 1, 2] = "";
		
		CUBE_11[0, 2, 0] = "kocka_piros";
		CUBE_11[0, 2, 1] = "kocka_piros";
		CUBE_11[0, 2, 2] = "kocka_piros";

		CUBE_11[1, 0, 0] = "kocka_kek";
		CUBE_11[1, 0, 1] = "";
		CUBE_11[1, 0, 2] = "";
		
		CUBE_11[1, 1, 0] = "";
		CUBE_11[1, 1, 1] = "";
		CUBE_11[1, 1, 2] = "";
		
		CUBE_11[1, 2, 0] = "kocka_kek";
		CUBE_11[1, 2, 1] = "";
		CUBE_11[1, 2, 2] = "";

		CUBE_11[2, 0, 0] = "kocka_piros";
		CUBE_11[2, 0, 1] = "kocka_piros";
		CUBE_11[2, 0, 2] = "";
		
		CUBE_11[2, 1, 0] = "kocka_kek";
		CUBE_11[2, 1, 1] = "";
		CUBE_11[2, 1, 2] = "";
		
		CUBE_11[2, 2, 0] = "kocka_sarga";
		CUBE_11[2, 2, 1] = "kocka_sarga";
		CUBE_11[2, 2, 2] = "kocka_sarga";
	}

	/// <summary>
	/// Finds every cube in the scene through its CubeHandlerAlakzatokKirakasa and saves its
	/// renderer colour and world position, so ResetCubes and Deselect can restore them. Adding the
	/// same GameObject twice to a Hashtable throws, so this runs once, from Awake.
	/// </summary>
	public virtual void CreateReferences()
	{
		int i = 0;
		CubeHandlerAlakzatokKirakasa[] objectCubes = GameObject.FindObjectsOfType<CubeHandlerAlakzatokKirakasa>();
		
		for (i = 0; i < objectCubes.Length; i++)
		{
			CubeLogicAlakzatokKirakasa cube = new CubeLogicAlakzatokKirakasa();
			cube.gameObject = objectCubes[i].gameObject;
			cube.built = false;
			cube.index.ResetIndex();
			cube.origColor = objectCubes[i].gameObject.GetComponent<Renderer>().material.color;
			cube.origPosition = objectCubes[i].gameObject.transform.position;
			cubes.Add(objectCubes[i].gameObject, cube);
		}

		// pos walks POSITION_INDEXES three at a time and advances only when a p_<i> object exists,
		// so a missing name leaves no gap in the triples handed out.
		int pos = 0;
		for (i = 0; i <= NUM_POS; i++)
		{
			GameObject positionObject;
			// Looked up by path, such as positions/p_3; i runs from 0 through NUM_POS inclusive.
			positionObject = GameObject.Find(PARENT_POSITION + '/' + OBJECT_POSITION + '_' + i);
			if (positionObject)
			{
				PositionLogicAlakzatokKirakasa position = new PositionLogicAlakzatokKirakasa();
				position.gameObject = positionObject;
				position.empty = true;
				position.index.x = Convert.ToInt32(POSITION_INDEXES[pos]);
				position.index.y = Convert.ToInt32(POSITION_INDEXES[pos + 1]);
				position.index.z = Convert.ToInt32(POSITION_INDEXES[pos + 2]);
				positions.Add(positionObject, position);
				pos += 3;
			}
		}
		floor = GameObject.Find(OBJECT_FLOOR);
	}

	/// <summary>
	/// Returns every cube to its captured colour and place and clears its grid index; positions and
	/// gameArray are not touched here, so callers reset those alongside.
	/// </summary>
	public virtual void ResetCubes()
	{
        foreach (GameObject cubeObject in cubes.Keys)
        {
            ((CubeLogicAlakzatokKirakasa)cubes[cubeObject]).built = false;
            ((CubeLogicAlakzatokKirakasa)cubes[cubeObject]).index.ResetIndex();
            cubeObject.GetComponent<Renderer>().material.color = ((CubeLogicAlakzatokKirakasa)cubes[cubeObject]).origColor;
            cubeObject.transform.position = ((CubeLogicAlakzatokKirakasa)cubes[cubeObject]).origPosition;
		}
	}
	
	/// <summary>
	/// Marks every position free; cubes stay where they are.
	/// </summary>
	public virtual void ResetPositions()
	{
        foreach (GameObject positionObject in positions.Keys)
        {
            ((PositionLogicAlakzatokKirakasa)positions[positionObject]).empty = true;
		}
	}

	/// <summary>
	/// Clears the window text and fills both of its image slots with image_empty before hiding it.
	/// </summary>
	public virtual void ResetWindow()
	{
		if (windowFeladat)
		{
			windowFeladat.SetQuestion("");
			windowFeladat.SetImages(new Texture2D[]{LoadResourceImage(IMAGE_EMPTY), LoadResourceImage(IMAGE_EMPTY)});
			windowFeladat.Hide();
		}
	}

	/// <summary>
	/// Hides the next button and re-arms automatic advance; autoContinue is set true on every
	/// reset, so once the button shows, Update's timer advances after autoContinueTime.
	/// </summary>
	public virtual void ResetButton()
	{
		buttonNextVisible = false;
		buttonNextMouseDown = false;
		startTimeContinue = 0;
		autoContinue = true;
	}
	
	/// <summary>
	/// Hides the symbol, restores full alpha and puts it back at the local position captured in
	/// Awake, ready for the next fly-in.
	/// </summary>
	public virtual void ResetSymbol()
	{
		if (rightSymbol)
		{
			rightSymbol.GetComponent<Renderer>().enabled = false;
			tempColor = rightSymbol.GetComponent<Renderer>().material.color;
			tempColor.a = 1;
			rightSymbol.GetComponent<Renderer>().material.color = tempColor;
			rightSymbol.transform.localPosition = rightSymbolOrigPos;
		}
		IsRightSymbolAnimating = false;
	}
	
	public virtual void ResetSounds()
	{
	}

	/// <summary>
	/// Pushes the flag to every cube handler; it is true while a puzzle is open and false before
	/// start, on success and while a solution is shown.
	/// </summary>
	public virtual void SetCubesOcclusion(bool occlusion)
	{
        foreach (GameObject cubeObject in cubes.Keys)
        {
			CubeHandlerAlakzatokKirakasa cubeHandler = cubeObject.GetComponent<CubeHandlerAlakzatokKirakasa>();
			if (cubeHandler)
			{
				cubeHandler.occlusion = occlusion;
			}
		}
	}

	/// <summary>
	/// With unbuiltOnly set, only cubes whose built flag is false change visibility;
	/// DoShowCurrentSolution uses this to hide the cubes left over after building the answer.
	/// </summary>
	public virtual void SetCubesVisible(bool visible, bool unbuiltOnly)
	{
        foreach (GameObject cubeObject in cubes.Keys)
        {
			if (cubeObject.GetComponent<Renderer>())
			{
				if (!unbuiltOnly || (unbuiltOnly && !((CubeLogicAlakzatokKirakasa)(cubes[cubeObject])).built))
				{
					cubeObject.GetComponent<Renderer>().enabled = visible;
				}
			}
		}
	}
	
	public virtual void SetPositionsOcclusion(bool occlusion)
	{
        foreach (GameObject positionObject in positions.Keys)
        {
			PositionHandlerAlakzatokKirakasa positionHandler = positionObject.GetComponent<PositionHandlerAlakzatokKirakasa>();
			if (positionHandler)
			{
				positionHandler.occlusion = occlusion;
			}
		}
	}

	public virtual void SetFloorOcclusion(bool occlusion)
	{
		if (floor)
		{
			FloorHandlerAlakzatokKirakasa floorHandler = floor.GetComponent<FloorHandlerAlakzatokKirakasa>();
			if (floorHandler)
			{
				floorHandler.occlusion = occlusion;
			}
		}
	}

	/// <summary>
	/// Overwrites every cell of the passed-in array with "" so its empty cells compare equal to the
	/// empty cells of the targets.
	/// </summary>
	public virtual void InitArray(object array)
	{
		string[,,] _array = new string[3, 3, 3];
		_array = array as string[,,];
		for (int i = 0; i < DIM_X; i++)
		{
			for (int j = 0; j < DIM_Y; j++)
			{
				for (int k = 0; k < DIM_Z; k++)
				{
					_array[i, j, k] = "";
				}
			}
		}
	}
	
	/// <summary>
	/// Copies cell by cell into an existing destination, so gameArray keeps its identity while
	/// taking on the target's contents.
	/// </summary>
	public virtual void CopyArray(object source, object destination)
	{
		string[,,] src = new string[3, 3, 3];
		string[,,] dst = new string[3, 3, 3];
		src = source as string[,,];
		dst = destination as string[,,];
		InitArray(dst);
		for (int i = 0; i < DIM_X; i++)
		{
			for (int j = 0; j < DIM_Y; j++)
			{
				for (int k = 0; k < DIM_Z; k++)
				{
					dst[i, j, k] = src[i, j, k];
				}
			}
		}
	}
	
	/// <summary>
	/// Turns each level a quarter turn about the vertical axis, writing into a separate destination
	/// so no cell is overwritten before it is read: source [i, j, k] lands at [2 - j, i, k]. For
	/// example [0, 0, k] goes to [2, 0, k], [2, 0, k] to [2, 2, k] and [1, 2, k] to [0, 1, k]; the
	/// level k never changes.
	/// </summary>
	public virtual void RotateArray90(object source, object destination)
	{
		string[,,] src = new string[3, 3, 3];
		string[,,] dst = new string[3, 3, 3];
		src = source as string[,,];
		dst = destination as string[,,];
		InitArray(dst);
		for (int i = 0; i < DIM_X; i++)
		{
			for (int j = 0; j < DIM_Y; j++)
			{
				for (int k = 0; k < DIM_Z; k++)
				{
					dst[DIM_X - 1 - j, i, k] = src[i, j, k];
				}
			}
		}
	}
	
	/// <summary>
	/// break leaves only the innermost loop, but once equal is false nothing sets it back, so the
	/// result is false on any differing cell and true only when all 27 cells match.
	/// </summary>
	public virtual bool ArrayEquals(object array1, object array2)
	{
		string[,,] arr1 = new string[3, 3, 3];
		string[,,] arr2 = new string[3, 3, 3];
		arr1 = array1 as string[,,];
		arr2 = array2 as string[,,];
		bool equal = true;
		
		for (int i = 0; i < DIM_X; i++)
        {
			for (int j = 0; j < DIM_Y; j++)
			{
				for (int k = 0; k < DIM_Z; k++)
				{
					if (arr1[i, j, k] != arr2[i, j, k])
					{
						equal = false;
						break;
					}
				}
			}
		}
		return equal;
	}
	
	/// <summary>
	/// Accepts the build if it matches the target as is or after one, two or three quarter turns,
	/// so the shape may be built facing any of four ways; each turn starts from the previous
	/// temporary array. Mirror images are not tried.
	/// </summary>
	public virtual bool ArrayEqualsWithRotate(object array1, object array2)
	{
		string[,,] arr1 = new string[3, 3, 3];
		string[,,] arr2 = new string[3, 3, 3];
		arr1 = array1 as string[,,];
		arr2 = array2 as string[,,];

		string[,,] tempArr1 = new string[3, 3, 3];
		string[,,] tempArr2 = new string[3, 3, 3];
		string[,,] tempArr3 = new string[3, 3, 3];
		
		bool equal = false;
		equal = ArrayEquals(arr1, arr2);
		if (!equal)
		{
			RotateArray90(arr1, tempArr1);
			equal = ArrayEquals(tempArr1, arr2);
		}
		if (!equal)
		{
			RotateArray90(tempArr1, tempArr2);
			equal = ArrayEquals(tempArr2, arr2);
		}
		if (!equal)
		{
			RotateArray90(tempArr2, tempArr3);
			equal = ArrayEquals(tempArr3, arr2);
		}
		return equal;
	}
	
	/// <summary>
	/// Shuffles in place with count random pair swaps; a draw where i1 equals i2 uses up a swap
	/// without changing anything. DoStartGame uses 50 swaps over the 11 entries.
	/// </summary>
	public virtual void BlendArray(int[] array, int count)
	{
		int temp = 0;
		for (int i = 0; i < count; i++)
		{
			int i1 = UnityEngine.Random.Range(0, array.Length);
			int i2 = UnityEngine.Random.Range(0, array.Length);
			if (i1 != i2)
			{
				temp = array[i1];
				array[i1] = array[i2];
				array[i2] = temp;
			}
		}
	}
	
	/// <summary>
	/// Picks the target by puzzle number 1 to 11; any other number, such as the -1 from
	/// DoBeforeStart, leaves tempArray null, which DoShowCurrentSolution checks for.
	/// </summary>
	public virtual void SetTempArray(int cubeNumber)
	{
		switch (cubeNumber)
		{
		case 1:
			tempArray = CUBE_1;
			break;
		case 2:
			tempArray = CUBE_2;
			break;
		case 3:
			tempArray = CUBE_3;
			break;
		case 4:
			tempArray = CUBE_4;
			break;
		case 5:
			tempArray = CUBE_5;
			break;
		case 6:
			tempArray = CUBE_6;
			break;
		case 7:
			tempArray = CUBE_7;
			break;
		case 8:
			tempArray = CUBE_8;
			break;
		case 9:
			tempArray = CUBE_9;
			break;
		case 10:
			tempArray = CUBE_10;
			break;
		case 11:
			tempArray = CUBE_11;
			break;
		default:
			tempArray = null;
			break;
		}
	}
	
	/// <summary>
	/// Linear scan over the cube keys; AddTo uses it to tell a cube target from a position target.
	/// </summary>
	public virtual bool IsCube(GameObject _object)
	{
		bool result = false;
        foreach (GameObject cubeObject in cubes.Keys)
        {
			if (_object == cubeObject)
			{
				result = true;
				break;
			}
		}
		return result;
	}
	
	public virtual bool IsPosition(GameObject _object)
	{
		bool result = false;
        foreach (GameObject positionObject in positions.Keys)
        {
			if (_object == positionObject)
			{
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// A cube on level 0 is the one occupying a position, so only such a cube frees that position
	/// when it moves.
	/// </summary>
	public virtual bool FirstOnPosition(GameObject cube)
	{
		return ((CubeLogicAlakzatokKirakasa)(cubes[cube])).index.z == 0;
	}

	/// <summary>
	/// A cube on level 2 can have nothing above it; otherwise any cube sharing its x and y at a
	/// higher level counts. CubeClick uses this to refuse stacking on, or lifting, a cube with
	/// another one above it.
	/// </summary>
	public virtual bool HasCubeOnTop(GameObject cube)
	{
		bool result = false;
		if (((CubeLogicAlakzatokKirakasa)(cubes[cube])).index.z == 2)
		{
			result = false;
		}
		else 
		{
	        foreach (GameObject cubeObject in cubes.Keys)
	        {
				if (((CubeLogicAlakzatokKirakasa)(cubes[cubeObject])).index.x == ((CubeLogicAlakzatokKirakasa)(cubes[cube])).index.x
					&& ((CubeLogicAlakzatokKirakasa)(cubes[cubeObject])).index.y == ((CubeLogicAlakzatokKirakasa)(cubes[cube])).index.y
					&& ((CubeLogicAlakzatokKirakasa)(cubes[cubeObject])).index.z > ((CubeLogicAlakzatokKirakasa)(cubes[cube])).index.z)
				{
					result = true;
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Finds the position whose x and y match the cube's index, ignoring level, so every cube in a
	/// column maps to that column's position.
	/// </summary>
	public virtual GameObject GetPositionOfCube(GameObject cube)
	{
		GameObject result = null;
        foreach (GameObject positionObject in positions.Keys)
        {
			if (((PositionLogicAlakzatokKirakasa)(positions[positionObject])).index.x == ((CubeLogicAlakzatokKirakasa)(cubes[cube])).index.x
				&& ((PositionLogicAlakzatokKirakasa)(positions[positionObject])).index.y == ((CubeLogicAlakzatokKirakasa)(cubes[cube])).index.y)
			{
				result = positionObject;
				break;
			}
		}
		return result;
	}

	public virtual GameObject GetPositionByIndex(IndexLogicAlakzatokKirakasa index)
	{
		return GetPositionByIndex(index.x, index.y, index.z);
	}

	/// <summary>
	/// Matches on x and y only, as every position index has z 0; the z argument takes no part in
	/// the match. Returns null when no position has that x and y.
	/// </summary>
	public virtual GameObject GetPositionByIndex(int x, int y, int z)
	{
		GameObject result = null;
        foreach (GameObject positionObject in positions.Keys)
        {
			if (((PositionLogicAlakzatokKirakasa)(positions[positionObject])).index.x == x && ((PositionLogicAlakzatokKirakasa)(positions[positionObject])).index.y == y)
			{
				result = positionObject;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Restores the original colour only if this cube is the selected one; any other cube is left
	/// as it is.
	/// </summary>
	public virtual void Deselect(GameObject cube)
	{
		if (cube == selected)
		{
			cube.GetComponent<Renderer>().material.color = ((CubeLogicAlakzatokKirakasa)(cubes[cube])).origColor;
			selected = null;
		}
	}
	
	/// <summary>
	/// Clears the earlier pick first, so at most one cube shows COLOR_SELECTED at a time.
	/// </summary>
	public virtual void Select(GameObject cube)
	{
		if (selected)
		{
			Deselect(selected);
		}
		selected = cube;
		selected.GetComponent<Renderer>().material.color = COLOR_SELECTED;
	}

	/// <summary>
	/// Places the cube either on a position (taking that position's index, level 0) or on top of
	/// another cube (that cube's level plus one). A cube that was already built first clears its
	/// old cell in gameArray and, if it sat on level 0, frees its position, so moving a cube leaves
	/// no stale entry. Each placement writes the kind name into gameArray and then tests for a
	/// solved puzzle.
	/// </summary>
	public virtual void AddTo(GameObject cube, GameObject whereTo)
	{
		GameObject actPos;
		IndexLogicAlakzatokKirakasa actIndex;
		if (IsPosition(whereTo))
		{
			if (((CubeLogicAlakzatokKirakasa)(cubes[cube])).built)
			{
				actIndex = ((CubeLogicAlakzatokKirakasa)(cubes[cube])).index;
				gameArray[actIndex.x, actIndex.y, actIndex.z] = "";
				
				if (FirstOnPosition(cube))
				{
					actPos = GetPositionOfCube(cube);
					if (actPos)
					{
						((PositionLogicAlakzatokKirakasa)(positions[actPos])).empty = true;
					}
				}
			}
			
			((CubeLogicAlakzatokKirakasa)(cubes[cube])).built = true;
			((PositionLogicAlakzatokKirakasa)(positions[whereTo])).empty = false;
			
			((CubeLogicAlakzatokKirakasa)(cubes[cube])).index.CopyValueFrom(((PositionLogicAlakzatokKirakasa)(positions[whereTo])).index);
			
			actIndex = ((CubeLogicAlakzatokKirakasa)(cubes[cube])).index;
			// The scene name without its number suffix, for example kocka_kek_4 becoming
			// kocka_kek, is the form the target arrays hold.
			gameArray[actIndex.x, actIndex.y, actIndex.z] = RemoveNumFromName(cube.name);

			cube.transform.position = whereTo.transform.position;
			Deselect(cube);
			
			// Checked after every move; a match runs the success flow at once.
			if (ArrayEqualsWithRotate(gameArray, tempArray))
			{
				DoCurrentQuestionDone();
			}
		}
        else if (IsCube(whereTo))
        {
			if (((CubeLogicAlakzatokKirakasa)(cubes[cube])).built)
			{
				actIndex = ((CubeLogicAlakzatokKirakasa)(cubes[cube])).index;
				gameArray[actIndex.x, actIndex.y, actIndex.z] = "";
				
				if (FirstOnPosition(cube))
				{
					actPos = GetPositionOfCube(cube);
					if (actPos)
					{
						((PositionLogicAlakzatokKirakasa)(positions[actPos])).empty = true;
					}
				}
			}
			
			((CubeLogicAlakzatokKirakasa)(cubes[cube])).built = true;
			
			((CubeLogicAlakzatokKirakasa)(cubes[cube])).index.CopyValueFrom(((CubeLogicAlakzatokKirakasa)(cubes[whereTo])).index);
			((CubeLogicAlakzatokKirakasa)(cubes[cube])).index.z = ((CubeLogicAlakzatokKirakasa)(cubes[cube])).index.z + 1;
			
			// Example: stacking on a cube at [2, 1, 0] gives [2, 1, 1]; CubeClick calls this only
			// when the lower cube is below level 2, so the level stays within 0 to 2.
			actIndex = ((CubeLogicAlakzatokKirakasa)(cubes[cube])).index;
			gameArray[actIndex.x, actIndex.y, actIndex.z] = RemoveNumFromName(cube.name);

			// The world height is one ZOFFSET above the clicked cube, matching the level step
			// BuildFromArray uses.
			cube.transform.position = whereTo.transform.position + new Vector3(0, ZOFFSET, 0);
			Deselect(cube);
			
			if (ArrayEqualsWithRotate(gameArray, tempArray))
			{
				DoCurrentQuestionDone();
			}
		}
	}

	/// <summary>
	/// Sends the cube back to its starting place. The position lookup and the gameArray clear both
	/// read the cube's index, so they have to run before ResetIndex wipes it. The goal check
	/// afterwards covers a target that the smaller build now matches.
	/// </summary>
	public virtual void Remove(GameObject cube)
	{
		cube.transform.position = ((CubeLogicAlakzatokKirakasa)(cubes[cube])).origPosition;
		if (FirstOnPosition(cube))
		{
			GameObject actPos = GetPositionOfCube(cube);
			if (actPos)
			{
				((PositionLogicAlakzatokKirakasa)(positions[actPos])).empty = true;
			}
		}
		((CubeLogicAlakzatokKirakasa)(cubes[cube])).built = false;
		IndexLogicAlakzatokKirakasa actIndex = ((CubeLogicAlakzatokKirakasa)(cubes[cube])).index;
		gameArray[actIndex.x, actIndex.y, actIndex.z] = "";
		((CubeLogicAlakzatokKirakasa)(cubes[cube])).index.ResetIndex();
		Deselect(cube);
		
		if (ArrayEqualsWithRotate(gameArray, tempArray))
		{
			DoCurrentQuestionDone();
		}
	}

	/// <summary>
	/// Lays out a given layout in the scene: gameArray becomes a copy, all cubes and positions are
	/// reset, then each non-empty cell takes the next scene cube of that kind, numbered from 1 per
	/// kind in x, y, level order. For instance, the third kocka_kek cell met uses
	/// kockak/kocka_kek_3. A cell whose cube or position is not found is skipped, and only level-0
	/// cells mark their position taken.
	/// </summary>
	public virtual void BuildFromArray(object source)
	{
		string[,,] sourceArr = new string[3, 3, 3];
		sourceArr = source as string[,,];
		int yellow = 1;
		int blue = 1;
		int red = 1;
		CopyArray(sourceArr, gameArray);
		ResetPositions();
		ResetCubes();
		for (int i = 0; i < DIM_X; i++)
		{
			for (int j = 0; j < DIM_Y; j++)
			{
				for (int k = 0; k < DIM_Z; k++)
				{
					string actCubeName = "";
					if (sourceArr[i, j, k] == OBJECT_YELLOW)
					{
						actCubeName = OBJECT_YELLOW + "_" + yellow;
						yellow++;
					}
					else if (sourceArr[i, j, k] == OBJECT_BLUE)
                    {
                        actCubeName = OBJECT_BLUE + "_" + blue;
                        blue++;
                    }
					else if (sourceArr[i, j, k] == OBJECT_RED)
                    {
                        actCubeName = OBJECT_RED + "_" + red;
                        red++;
                    }
					
					if (actCubeName != "")
					{
						GameObject actCube;
						GameObject actPos;
						actCube = GameObject.Find(PARENT_CUBE + '/' + actCubeName);
						actPos = GetPositionByIndex(i, j, k);
						if (actCube && actPos)
						{
							// Height is the position plus k level steps, so level 2 sits 2 *
							// ZOFFSET above the floor position.
							actCube.transform.position = actPos.transform.position + new Vector3(0, k * ZOFFSET, 0);
							((CubeLogicAlakzatokKirakasa)(cubes[actCube])).built = true;
							((CubeLogicAlakzatokKirakasa)(cubes[actCube])).index.CopyValueFrom(i, j, k);
							
							if (k == 0)
							{
								((PositionLogicAlakzatokKirakasa)(positions[actPos])).empty = false;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Clicking the picked cube drops the pick; clicking an unbuilt cube picks it. On a built cube,
	/// with another cube picked, the pick is stacked on it if it is below level 2 and has nothing
	/// above it; otherwise the built cube is itself picked for moving when it is on top of its
	/// column. A built cube with another above it ignores the click.
	/// </summary>
	public override void CubeClick(GameObject cube)
	{
		if(cube == selected)
		{
			Deselect(cube);
			clickSound.Play();
			
		}
        else if (!((CubeLogicAlakzatokKirakasa)(cubes[cube])).built)
        {
			Select(cube);
			clickSound.Play();
		}
		else if (((CubeLogicAlakzatokKirakasa)(cubes[cube])).built)
		{
			if (selected && selected != cube && ((CubeLogicAlakzatokKirakasa)(cubes[cube])).index.z < 2 && !HasCubeOnTop(cube))
			{
				AddTo(selected, cube);
				putSound.Play();
			}
			else if (((CubeLogicAlakzatokKirakasa)(cubes[cube])).index.z == 2 || !HasCubeOnTop(cube))
            {
                Select(cube);
                clickSound.Play();
            }
		}
	}

	/// <summary>
	/// Only a free position accepts the picked cube; a click with nothing picked, or on a taken
	/// position, does nothing.
	/// </summary>
	public override void PositionClick(GameObject position)
	{
		if (selected && ((PositionLogicAlakzatokKirakasa)(positions[position])).empty)
		{
			AddTo(selected, position);
			putSound.Play();
		}
	}

    /// <summary>
    /// Clicking the floor returns the picked cube to its start, but only if it was already placed;
    /// an unplaced pick stays picked.
    /// </summary>
    public override void FloorClick(GameObject floor)
	{
        if (selected && ((CubeLogicAlakzatokKirakasa)(cubes[selected])).built)
		{
			Remove(selected);
			putSound.Play();
		}
	}
	
	/// <summary>
	/// Cuts everything from the last underscore, so kocka_piros_12 becomes kocka_piros. A name
	/// without an underscore gives pos -1, and String.Remove then throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public virtual string RemoveNumFromName(string objectName)
	{            
		string retValue = "";
		int pos = objectName.LastIndexOf("_");
		retValue = objectName.Remove(pos, objectName.Length - pos);
		return retValue;
	}

	public override void Update()
	{
		// With no rightSymbol the method returns here, so the auto-advance timer and the
		// doStartGame toggle below are not processed either.
		if (!rightSymbol)
		{
			return;
		}
		Camera mainCamera = k.cameraManager.GetCurrentCamera().GetComponent<Camera>();

		if (IsRightSymbolAnimating)
		{
			// Moves Time.deltaTime / 1.8 of the remaining distance each frame, about 0.9% at 60
			// fps, so the symbol slows as it nears the camera and needs the distance threshold
			// below to finish.
			rightSymbol.transform.position = Vector3.Lerp(rightSymbol.transform.position, mainCamera.transform.position, Time.deltaTime / 1.8f);
			if (Vector3.Distance(rightSymbol.transform.position, mainCamera.transform.position) < symbolFadeDistance)
			{
				DoStopSymbolAnimation();
			}
		}
		
		// Fires once autoContinueTime seconds have passed since DoWhatNext stamped
		// startTimeContinue; clearing buttonNextVisible first keeps it from firing again on the
		// next frame.
		if (buttonNextVisible && autoContinue && (Time.time - startTimeContinue >= autoContinueTime))
		{
			buttonNextVisible = false;
			startTimeContinue = 0;
			DoNextQuestion();
		}

		// Inspector toggle that restarts the game; it clears itself after one run.
		if (doStartGame)
		{
			DoStartGame();
			doStartGame = false;
		}
	}

	/// <summary>
	/// Idle state before any game: empty build, no target, all occlusion flags off and every cube
	/// shown.
	/// </summary>
	public virtual void DoBeforeStart()
	{
		StopAllCoroutines();
		InitArray(gameArray);
		SetTempArray(-1);
		SetCubesOcclusion(false);
		SetPositionsOcclusion(false);
		SetFloorOcclusion(false);
		SetCubesVisible(true, false);
		ResetSymbol();
		ResetSounds();
		ResetButton();
		ResetWindow();
	}

	/// <summary>
	/// Starts a run: shuffles the queue, begins at its first entry and sets maxQuestion to the
	/// queue length, 11.
	/// </summary>
	public virtual void DoStartGame()
	{
		StopAllCoroutines();
		ResetWindow();
		BlendArray(CUBE_QUEUE, 50);
		current = 0;
		maxQuestion = CUBE_QUEUE.Length;
		SetCubesOcclusion(false);
		SetPositionsOcclusion(false);
		SetFloorOcclusion(false);
		DoShowCurrentQuestion();
	}

	/// <summary>
	/// Opens the puzzle at CUBE_QUEUE[current] with an empty build, a new target, nothing picked,
	/// and every cube and position reset. The window text comes from the language data when it is
	/// loaded, and the two images are image_&lt;n&gt;_e and image_&lt;n&gt;_h, so for puzzle 7 they
	/// are image_7_e and image_7_h. Occlusion flags are switched on last, after the reset.
	/// </summary>
	public virtual void DoShowCurrentQuestion()
	{
		StopAllCoroutines();
		InitArray(gameArray);
		SetTempArray(Convert.ToInt32(CUBE_QUEUE[current]));
		if (selected)
		{
			Deselect(selected);
		}
		selected = null;
		ResetSymbol();
		ResetSounds();
		ResetButton();
		ResetPositions();
		ResetCubes();
		SetCubesVisible(true, false);

        if (windowFeladat)
		{
            if(kData.language.dataXML != null)
            {
			    // Reads the feladat, elolnezet and hatulnezet attributes from the second child of
			    // the first child of the language data.
			    windowFeladat.SetQuestion(kData.language.dataXML.children[0].children[1].attributes["feladat"]);
			    windowFeladat.SetLabels(new string[]{kData.language.dataXML.children[0].children[1].attributes["elolnezet"], kData.language.dataXML.children[0].children[1].attributes["hatulnezet"]});
			}

			string imageeName = IMAGE_PREFIX + CUBE_QUEUE[current] + IMAGE_ELOL_POSTFIX;
			string imagehName = IMAGE_PREFIX + CUBE_QUEUE[current] + IMAGE_HATUL_POSTFIX;
			windowFeladat.SetImages(new Texture2D[]{LoadResourceImage(imageeName), LoadResourceImage(imagehName)});
			windowFeladat.Show();
		}

		SetCubesOcclusion(true);
		SetPositionsOcclusion(true);
		SetFloorOcclusion(true);
	}
	
	public virtual void DoResetCurrentQuestion()
	{
		DoShowCurrentQuestion();
	}
	
	/// <summary>
	/// Shows the answer by building the target directly, then hides the cubes it left unused and
	/// switches occlusion off; it does nothing while no target is set.
	/// </summary>
	public virtual void DoShowCurrentSolution()
	{
		if (tempArray != null)
		{
			if (selected)
			{
				Deselect(selected);
			}
			BuildFromArray(tempArray);
			SetCubesVisible(false, true);
			SetCubesOcclusion(false);
			SetPositionsOcclusion(false);
			SetFloorOcclusion(false);
		}
	}
	
	/// <summary>
	/// Success flow: occlusion off, the window shows the kesz text, or vege on the last puzzle,
	/// then the symbol flies and the cheer plays. With 11 puzzles, current 0 to 9 gets kesz and
	/// current 10 gets vege.
	/// </summary>
	public virtual void DoCurrentQuestionDone()
	{
		SetCubesOcclusion(false);
		SetPositionsOcclusion(false);
		SetFloorOcclusion(false);
		string feladat = "";
		if (kData.language.dataXML != null && current < (maxQuestion - 1))
		{
            feladat = kData.language.dataXML.children[0].children[1].attributes["kesz"];
        }
		else if (kData.language.dataXML != null)
        {
            feladat = kData.language.dataXML.children[0].children[1].attributes["vege"];
		}

		if (windowFeladat)
		{
			windowFeladat.SetQuestion(feladat);
			windowFeladat.Show();
		}
		DoAnimateSymbol();
		cheerSound.Play();
	}
	
	/// <summary>
	/// Advancing is offered only by DoWhatNext while current is below maxQuestion - 1, so on that
	/// path current stays inside CUBE_QUEUE.
	/// </summary>
	public virtual void DoNextQuestion()
	{
		current ++;
		DoShowCurrentQuestion();
	}
	
	/// <summary>
	/// The symbol starts from its reset state each time; DoWhatNext, and with it the next button,
	/// is reached from here only after Update sees the symbol arrive near the camera.
	/// </summary>
	public virtual void DoAnimateSymbol()
	{
		if (rightSymbol)
		{
			ResetSymbol();
			rightSymbol.GetComponent<Renderer>().enabled = true;
			IsRightSymbolAnimating = true;
		}
	}
	
	/// <summary>
	/// DoFadeSymbol is started by name, so renaming that method means changing this string too.
	/// </summary>
	public virtual void DoStopSymbolAnimation()
	{
		IsRightSymbolAnimating = false;
		StartCoroutine("DoFadeSymbol");
	}
	
	public virtual void DoFadeSymbol()
	{
		DoWhatNext();
	}

	/// <summary>
	/// While puzzles remain, shows the next button and starts the auto-advance clock; on the last
	/// puzzle it calls DoEndGame instead.
	/// </summary>
	public override void DoWhatNext()
	{
		if (current < (maxQuestion - 1))
		{
			buttonNextVisible = true;
			if (autoContinue)
			{
				startTimeContinue = Time.time;
			}
		}
		else
		{
			DoEndGame();
		}
	}

	public virtual void DoEndGame()
	{
	}
	
	/// <summary>
	/// Draws the next button while it is visible. With a texture, a press and a release must both
	/// fall inside its rect, and moving the pointer outside cancels a press; without one, a plain
	/// 140x25 button at the lower right advances instead.
	/// </summary>
	public virtual void OnGUI()
	{
		if (buttonNextVisible)
		{
			if(textureNextButton)
			{
				// Centred horizontally, with its bottom edge an eighth of its height above
				// kScreen.rect.bottom: for a 64-pixel texture and kScreen.rect.bottom equal to
				// Screen.height, y is Screen.height - 72.
				Rect nextButton = new Rect(Screen.width/2 - textureNextButton.width/2, Screen.height - textureNextButton.height*1.125f - (Screen.height - kScreen.rect.bottom), textureNextButton.width, textureNextButton.height);
				GUI.DrawTexture(nextButton, textureNextButton);
				GUI.DrawTexture(nextButton, textureNextButton);
				if (Event.current.type == EventType.MouseDown)
				{
					if (nextButton.Contains(Event.current.mousePosition))
					{
						buttonNextMouseDown = true;
					}
				}
				if (Event.current.type == EventType.MouseUp)
				{
					if (buttonNextMouseDown && nextButton.Contains(Event.current.mousePosition))
					{
						buttonNextMouseDown = false;
						buttonNextVisible = false;
						DoNextQuestion();
					}
				}
				if (!nextButton.Contains(Event.current.mousePosition))
				{
					buttonNextMouseDown = false;
				}
			}
			else
			{
				if (GUI.Button(new Rect(Screen.width - 150, Screen.height - 35, 140, 25), ">>>"))
				{
					buttonNextVisible = false;
					DoNextQuestion();
				}
			}
		}
	}

    /// <summary>
    /// Loads the button texture once ready; until a texture is set, OnGUI shows the plain button.
    /// </summary>
    public virtual void OnReady() {
        LoadButtonTextures();
    }

	public override void OnLanguageChanged()
    {
		base.OnLanguageChanged();
		LoadButtonTextures();
	}

	/// <summary>
	/// Picks the right-to-left or left-to-right variant of the skin's next-button texture; it runs
	/// again on language change because the direction may differ.
	/// </summary>
	protected virtual void LoadButtonTextures()
    {
		string _texturePrefix = kSkinManager.skin.prefix + "GUI Button Next";	
		if(kService.data.IsRightToLeft())
		{
			textureNextButton = k.skinManager.LoadAsset(_texturePrefix + " RTL", typeof(Texture2D)) as Texture2D;
		}
		else
		{
			textureNextButton = k.skinManager.LoadAsset(_texturePrefix + " LTR", typeof(Texture2D)) as Texture2D;
		}
	}
	
	/// <summary>
	/// Linear search by asset name; returns null when no image matches, and that null is what the
	/// window receives for a missing picture.
	/// </summary>
	public virtual Texture2D LoadResourceImage(string resourceName)
	{
		for (int pos = 0; pos < images.Length; pos ++)
		{
			if (images[pos].name == resourceName)
			{
				return images[pos];
			}
		}
		return null;
	}
}
