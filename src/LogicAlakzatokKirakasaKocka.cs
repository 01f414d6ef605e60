/*
 * Runs a 3×3×3 cube-stacking puzzle in which the player rebuilds a target pattern of white and red
 * cubes on a 3×3 grid of floor positions. At startup, Awake maps each scene cube and position
 * object to a logic record, and InitCubeArrays fills the ten target patterns. DoStartGame shuffles
 * the pattern order, and DoShowCurrentQuestion loads one pattern into tempArray, clears the board
 * and shows the front and back images. Clicks go through CubeClick, PositionClick and FloorClick
 * into AddTo or Remove, which keep gameArray in step with the scene and compare it with the target
 * in all four quarter turns. A match leads to DoCurrentQuestionDone, then DoWhatNext, and the next
 * question starts either from the GUI button or after autoContinueTime.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LogicAlakzatokKirakasaKocka : LogicAlakzatokKirakasa
{
	public GameObject rightSymbol;
	public	GUISkin skin;
	public Texture2D textureNextButton;
    /// <summary>
    /// Seconds between the next button appearing and the automatic move to the next question;
    /// Update compares this with Time.time - startTimeContinue.
    /// </summary>
    public float autoContinueTime = 2.0f;
	/// <summary>
	/// World distance from the camera at which the flying symbol stops moving in Update.
	/// </summary>
	public float symbolFadeDistance = 1.0f;
	
	/// <summary>
	/// Setting this true starts a new game on the next Update, which then clears it again.
	/// </summary>
	public bool doStartGame = false;
    public WindowQuizAlakzatokKirakasa windowFeladat;

	public AudioSource clickSound = null;
	public AudioSource putSound = null;
	public AudioSource cheerSound = null;

	// Global variables
	private float startTimeContinue = 0.0f;
	private bool autoContinue = true;
	/// <summary>
	/// Maps each cube GameObject to its CubeLogicAlakzatokKirakasa record (built flag, grid index,
	/// original colour and position); every method that looks up cubes[x] expects x to be a key
	/// here.
	/// </summary>
	private Hashtable cubes = new Hashtable();
	/// <summary>
	/// Maps each floor position GameObject to its PositionLogicAlakzatokKirakasa record (empty
	/// flag, fixed grid index, original colour).
	/// </summary>
	private Hashtable positions = new Hashtable();
	private GameObject floor = null;
	private GameObject selected = null;
	/// <summary>
	/// The current board as [x, y, layer]; "" marks an empty cell and a filled cell holds the
	/// colour name with its number stripped, so it can be compared cell by cell with a CUBE_n
	/// pattern.
	/// </summary>
	private string[,,] gameArray = new string[3,3,3]; 
	/// <summary>
	/// The target pattern for the current question; SetTempArray points it at one of the CUBE_n
	/// arrays itself rather than a copy, so it must not be written to.
	/// </summary>
	private System.Object tempArray = null;
	/// <summary>
	/// Index into CUBE_QUEUE of the question now shown, counting from 0.
	/// </summary>
	private int current = 0;
	/// <summary>
	/// Replaced by CUBE_QUEUE.Length in DoStartGame, so during a game it is 10.
	/// </summary>
	private int maxQuestion = 5;
    private bool buttonNextVisible = false;
	private bool buttonNextMouseDown = false;
	/// <summary>
	/// Local position the symbol returns to on every ResetSymbol, captured in Awake before any
	/// animation moves it.
	/// </summary>
	private Vector3 rightSymbolOrigPos = new Vector3(0.0f,0.0f,0.0f);
	private bool IsRightSymbolAnimating = false;
	private Color tempColor;
	
	private string PARENT_CUBE = null;
	private string PARENT_POSITION = null;
	private string OBJECT_CUBE = "kocka";
	private string OBJECT_WHITE = "kocka_feher";
	private string OBJECT_BLUE = "kocka_kek";
	private string OBJECT_RED = "kocka_piros";
	private string OBJECT_YELLOW = "kocka_sarga";
	private string OBJECT_POSITION = "p";
	private string OBJECT_FLOOR = "vissza";
	private string OBJECT_CLICK = null;
	private string OBJECT_TAPS = null;
	private string OBJECT_FELRAK = null;	
	private string PARENT_ROOT = "kocka_kirakasa_ROOT";
	private string PARENT_SOUND = "/hangok";
	/// <summary>
	/// 148/255, 140/255 and 41/255 give about (0.58, 0.55, 0.16), the tint put on a selected cube.
	/// </summary>
	private Color COLOR_SELECTED = new Color( 148.0f/255.0f, 140.0f/255.0f, 41.0f/255.0f); //GREEN YELLOW like in photoshop
	private int NUM_BLUE = 9;
	private int NUM_RED = 9;
	private int NUM_YELLOW = 9;
	private int NUM_POS = 9;
	private int DIM_X = 3;
	private int DIM_Y = 3;
	private int DIM_Z = 3;
	private string IMAGE_EMPTY = "image_empty";
	private string IMAGE_PREFIX = "image_";
	private string IMAGE_ELOL_POSTFIX = "_e";
	private string IMAGE_HATUL_POSTFIX = "_h";
	/// <summary>
	/// Vertical world offset of one layer; a cube on layer z sits z * 0.1 above its floor position.
	/// </summary>
	private float ZOFFSET = 0.1f;
	private int[] POSITION_INDEXES = new int[27] { 0,0,0, 1,0,0, 2,0,0, 0,1,0, 1,1,0, 2,1,0, 0,2,0, 1,2,0, 2,2,0 };

	private string[,,] CUBE_1 = new string[3,3,3]; 
	private string[,,] CUBE_2 = new string[3,3,3]; 
	private string[,,] CUBE_3 = new string[3,3,3]; 
	private string[,,] CUBE_4 = new string[3,3,3]; 
	private string[,,] CUBE_5 = new string[3,3,3]; 
	private string[,,] CUBE_6 = new string[3,3,3]; 
	private string[,,] CUBE_7 = new string[3,3,3]; 
	private string[,,] CUBE_8 = new string[3,3,3]; 
	private string[,,] CUBE_9 = new string[3,3,3]; 
	private string[,,] CUBE_10 = new string[3,3,3]; 

	private int CUBE_NUM = 10;
	/// <summary>
	/// The order in which the patterns are asked; it is shuffled in place at each game start, and
	/// each entry is both a CUBE_n number and part of an image name.
	/// </summary>
	private int[] CUBE_QUEUE = new int[10] { 1,2,3,4,5,6,7,8,9,10 }; 

	public Texture2D[] images = new Texture2D[0];
	
	//Constructor
	public LogicAlakzatokKirakasaKocka()
	{
		// Paths are put together here because a C# field initializer cannot read other instance
		// fields; for example, PARENT_CUBE becomes "kocka_kirakasa_ROOT/kockak".
		PARENT_CUBE = PARENT_ROOT + "/kockak";
		PARENT_POSITION = PARENT_ROOT + "/positions";

		OBJECT_CLICK = PARENT_SOUND + "/click";
		OBJECT_TAPS = PARENT_SOUND + "/taps";
		OBJECT_FELRAK = PARENT_SOUND + "/felrak";
	}
	
    //METHODS
    public override void DoEnterLogic(bool needReset)
    {
        // The base logic runs first, and then a fresh shuffled game starts on every entry.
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
    public override void Awake()
    {
		if (rightSymbol)
		{
			// Saved once, before anything moves the symbol, so that ResetSymbol can always put it
			// back in place.
			rightSymbolOrigPos = rightSymbol.transform.localPosition;
		}
		
		// Both the lookup tables and the patterns have to exist before Start, because
		// DoBeforeStart and later calls index into them.
		CreateReferences();
		InitCubeArrays();
    }
    public override void Start()
    {
		// Leaves the board in a neutral state with no target (tempArray is null) until a game is
		// started.
		DoBeforeStart();
    }
	// INITS
	public virtual void InitCubeArrays()
	{
		// 1
		CUBE_1[0,0,0] = OBJECT_WHITE;
		CUBE_1[1,0,0] = OBJECT_RED;
		CUBE_1[2,0,0] = OBJECT_WHITE;
		
		CUBE_1[0,1,0] = OBJECT_RED;
		CUBE_1[1,1,0] = OBJECT_RED;
		CUBE_1[2,1,0] = OBJECT_RED;
		
		CUBE_1[0,2,0] = OBJECT_WHITE;
		CUBE_1[1,2,0] = OBJECT_RED;
		CUBE_1[2,2,0] = OBJECT_WHITE;
		
		CUBE_1[0,0,1] = OBJECT_RED;
		CUBE_1[1,0,1] = OBJECT_WHITE;
		CUBE_1[2,0,1] = OBJECT_RED;
		
		CUBE_1[0,1,1] = OBJECT_WHITE;
		CUBE_1[1,1,1] = OBJECT_WHITE;
		CUBE_1[2,1,1] = OBJECT_WHITE;
		
		CUBE_1[0,2,1] = OBJECT_RED;
		CUBE_1[1,2,1] = OBJECT_WHITE;
		CUBE_1[2,2,1] = OBJECT_RED;
	
		CUBE_1[0,0,2] = OBJECT_WHITE;
		CUBE_1[1,0,2] = OBJECT_RED;
		CUBE_1[2,0,2] = OBJECT_WHITE;
		
		CUBE_1[0,1,2] = OBJECT_RED;
		CUBE_1[1,1,2] = OBJECT_RED;
		CUBE_1[2,1,2] = OBJECT_RED;
		
		CUBE_1[0,2,2] = OBJECT_WHITE;
		CUBE_1[1,2,2] = OBJECT_RED;
		CUBE_1[2,2,2] = OBJECT_WHITE;
		
		// 2
		CUBE_2[0,0,0] = OBJECT_RED;
		CUBE_2[1,0,0] = OBJECT_RED;
		CUBE_2[2,0,0] = OBJECT_RED;
		
		CUBE_2[0,1,0] = OBJECT_RED;
		CUBE_2[1,1,0] = OBJECT_RED;
		CUBE_2[2,1,0] = OBJECT_RED;
		
		CUBE_2[0,2,0] = OBJECT_RED;
		CUBE_2[1,2,0] = OBJECT_RED;
		CUBE_2[2,2,0] = OBJECT_RED;
		
		CUBE_2[0,0,1] = OBJECT_WHITE;
		CUBE_2[1,0,1] = OBJECT_WHITE;
		CUBE_2[2,0,1] = OBJECT_WHITE;
		
		CUBE_2[0,1,1] = OBJECT_WHITE;
		CUBE_2[1,1,1] = OBJECT_WHITE;
		CUBE_2[2,1,1] = OBJECT_WHITE;
		
		CUBE_2[0,2,1] = OBJECT_WHITE;
		CUBE_2[1,2,1] = OBJECT_WHITE;
		CUBE_2[2,2,1] = OBJECT_WHITE;
		
		CUBE_2[0,0,2] = OBJECT_RED;
		CUBE_2[1,0,2] = OBJECT_WHITE;
		CUBE_2[2,0,2] = OBJECT_RED;
		
		CUBE_2[0,1,2] = OBJECT_WHITE;
		CUBE_2[1,1,2] = OBJECT_RED;
		CUBE_2[2,1,2] = OBJECT_WHITE;
		
		CUBE_2[0,2,2] = OBJECT_RED;
		CUBE_2[1,2,2] = OBJECT_WHITE;
		CUBE_2[2,2,2] = OBJECT_RED;
		
		// 3
		CUBE_3[0,0,0] = OBJECT_RED;
		CUBE_3[1,0,0] = OBJECT_RED;
		CUBE_3[2,0,0] = OBJECT_RED;
		
		CUBE_3[0,1,0] = OBJECT_WHITE;
		CUBE_3[1,1,0] = OBJECT_WHITE;
		CUBE_3[2,1,0] = OBJECT_WHITE;
		
		CUBE_3[0,2,0] = OBJECT_RED;
		CUBE_3[1,2,0] = OBJECT_RED;
		CUBE_3[2,2,0] = OBJECT_RED;
		
		CUBE_3[0,0,1] = OBJECT_RED;
		CUBE_3[1,0,1] = OBJECT_RED;
		CUBE_3[2,0,1] = OBJECT_RED;
		
		CUBE_3[0,1,1] = OBJECT_WHITE;
		CUBE_3[1,1,1] = OBJECT_WHITE;
		CUBE_3[2,1,1] = OBJECT_WHITE;
		
		CUBE_3[0,2,1] = OBJECT_WHITE;
		CUBE_3[1,2,1] = OBJECT_RED;
		CUBE_3[2,2,1] = OBJECT_WHITE;
		
		CUBE_3[0,0,2] = OBJECT_RED;
		CUBE_3[1,0,2] = OBJECT_RED;
		CUBE_3[2,0,2] = OBJECT_RED;
		
		CUBE_3[0,1,2] = OBJECT_WHITE;
		CUBE_3[1,1,2] = OBJECT_WHITE;
		CUBE_3[2,1,2] = OBJECT_WHITE;
		
		CUBE_3[0,2,2] = OBJECT_WHITE;
		CUBE_3[1,2,2] = OBJECT_RED;
		CUBE_3[2,2,2] = OBJECT_WHITE;
		
		// 4
		CUBE_4[0,0,0] = OBJECT_WHITE;
		CUBE_4[1,0,0] = OBJECT_WHITE;
		CUBE_4[2,0,0] = OBJECT_RED;
		
		CUBE_4[0,1,0] = OBJECT_WHITE;
		CUBE_4[1,1,0] = OBJECT_WHITE;
		CUBE_4[2,1,0] = OBJECT_RED;
		
		CUBE_4[0,2,0] = OBJECT_RED;
		CUBE_4[1,2,0] = OBJECT_RED;
		CUBE_4[2,2,0] = OBJECT_WHITE;
		
		CUBE_4[0,0,1] = OBJECT_WHITE;
		CUBE_4[1,0,1] = OBJECT_WHITE;
		CUBE_4[2,0,1] = OBJECT_RED;
		
		CUBE_4[0,1,1] = OBJECT_WHITE;
		CUBE_4[1,1,1] = OBJECT_WHITE;
		CUBE_4[2,1,1] = OBJECT_RED;
		
		CUBE_4[0,2,1] = OBJECT_RED;
		CUBE_4[1,2,1] = OBJECT_RED;
		CUBE_4[2,2,1] = OBJECT_RED;
		
		CUBE_4[0,0,2] = OBJECT_WHITE;
		CUBE_4[1,0,2] = OBJECT_WHITE;
		CUBE_4[2,0,2] = OBJECT_RED;
		
		CUBE_4[0,1,2] = OBJECT_WHITE;
		CUBE_4[1,1,2] = OBJECT_WHITE;
		CUBE_4[2,1,2] = OBJECT_RED;
		
		CUBE_4[0,2,2] = OBJECT_RED;
		CUBE_4[1,2,2] = OBJECT_RED;
		CUBE_4[2,2,2] = OBJECT_RED;

		// 5
		CUBE_5[0,0,0] = OBJECT_WHITE;
		CUBE_5[1,0,0] = OBJECT_RED;
		CUBE_5[2,0,0] = OBJECT_RED;
		
		CUBE_5[0,1,0] = OBJECT_WHITE;
		CUBE_5[1,1,0] = OBJECT_RED;
		CUBE_5[2,1,0] = OBJECT_RED;
		
		CUBE_5[0,2,0] = OBJECT_WHITE;
		CUBE_5[1,2,0] = OBJECT_RED;
		CUBE_5[2,2,0] = OBJECT_WHITE;
		
		CUBE_5[0,0,1] = OBJECT_WHITE;
		CUBE_5[1,0,1] = OBJECT_RED;
		CUBE_5[2,0,1] = OBJECT_RED;
		
		CUBE_5[0,1,1] = OBJECT_RED;
		CUBE_5[1,1,1] = OBJECT_RED;
		CUBE_5[2,1,1] = OBJECT_RED;
		
		CUBE_5[0,2,1] = OBJECT_RED;
		CUBE_5[1,2,1] = OBJECT_RED;
		CUBE_5[2,2,1] = OBJECT_RED;
		
		CUBE_5[0,0,2] = OBJECT_WHITE;
		CUBE_5[1,0,2] = OBJECT_WHITE;
		CUBE_5[2,0,2] = OBJECT_WHITE;
		
		CUBE_5[0,1,2] = OBJECT_WHITE;
		CUBE_5[1,1,2] = OBJECT_WHITE;
		CUBE_5[2,1,2] = OBJECT_WHITE;
		
		CUBE_5[0,2,2] = OBJECT_WHITE;
		CUBE_5[1,2,2] = OBJECT_RED;
		CUBE_5[2,2,2] = OBJECT_WHITE;
		
		// 6
		CUBE_6[0,0,0] = OBJECT_WHITE;
		CUBE_6[1,0,0] = OBJECT_RED;
		CUBE_6[2,0,0] = OBJECT_RED;
		
		CUBE_6[0,1,0] = OBJECT_WHITE;
		CUBE_6[1,1,0] = OBJECT_RED;
		CUBE_6[2,1,0] = OBJECT_RED;
		
		CUBE_6[0,2,0] = OBJECT_WHITE;
		CUBE_6[1,2,0] = OBJECT_RED;
		CUBE_6[2,2,0] = OBJECT_RED;
		
		CUBE_6[0,0,1] = OBJECT_RED;
		CUBE_6[1,0,1] = OBJECT_RED;
		CUBE_6[2,0,1] = OBJECT_RED;
		
		CUBE_6[0,1,1] = OBJECT_RED;
		CUBE_6[1,1,1] = OBJECT_RED;
		CUBE_6[2,1,1] = OBJECT_RED;
		
		CUBE_6[0,2,1] = OBJECT_WHITE;
		CUBE_6[1,2,1] = OBJECT_WHITE;
		CUBE_6[2,2,1] = OBJECT_WHITE;
		
		CUBE_6[0,0,2] = OBJECT_WHITE;
		CUBE_6[1,0,2] = OBJECT_WHITE;
		CUBE_6[2,0,2] = OBJECT_WHITE;
		
		CUBE_6[0,1,2] = OBJECT_WHITE;
		CUBE_6[1,1,2] = OBJECT_WHITE;
		CUBE_6[2,1,2] = OBJECT_WHITE;
		
		CUBE_6[0,2,2] = OBJECT_WHITE;
		CUBE_6[1,2,2] = OBJECT_RED;
		CUBE_6[2,2,2] = OBJECT_RED;
		
		// 7
		CUBE_7[0,0,0] = OBJECT_RED;
		CUBE_7[1,0,0] = OBJECT_RED;
		CUBE_7[2,0,0] = OBJECT_WHITE;
		
		CUBE_7[0,1,0] = OBJECT_WHITE;
		CUBE_7[1,1,0] = OBJECT_WHITE;
		CUBE_7[2,1,0] = OBJECT_RED;
		
		CUBE_7[0,2,0] = OBJECT_WHITE;
		CUBE_7[1,2,0] = OBJECT_RED;
		CUBE_7[2,2,0] = OBJECT_WHITE;
		
		CUBE_7[0,0,1] = OBJECT_WHITE;
		CUBE_7[1,0,1] = OBJECT_RED;
		CUBE_7[2,0,1] = OBJECT_WHITE;
		
		CUBE_7[0,1,1] = OBJECT_RED;
		CUBE_7[1,1,1] = OBJECT_RED;
		CUBE_7[2,1,1] = OBJECT_RED;
		
		CUBE_7[0,2,1] = OBJECT_WHITE;
		CUBE_7[1,2,1] = OBJECT_RED;
		CUBE_7[2,2,1] = OBJECT_WHITE;
		
		CUBE_7[0,0,2] = OBJECT_RED;
		CUBE_7[1,0,2] = OBJECT_RED;
		CUBE_7[2,0,2] = OBJECT_WHITE;
		
		CUBE_7[0,1,2] = OBJECT_RED;
		CUBE_7[1,1,2] = OBJECT_WHITE;
		CUBE_7[2,1,2] = OBJECT_WHITE;
		
		CUBE_7[0,2,2] = OBJECT_WHITE;
		CUBE_7[1,2,2] = OBJECT_RED;
		CUBE_7[2,2,2] = OBJECT_RED;

		// 8
		CUBE_8[0,0,0] = OBJECT_RED;
		CUBE_8[1,0,0] = OBJECT_WHITE;
		CUBE_8[2,0,0] = OBJECT_WHITE;
		
		CUBE_8[0,1,0] = OBJECT_RED;
		CUBE_8[1,1,0] = OBJECT_RED;
		CUBE_8[2,1,0] = OBJECT_WHITE;
		
		CUBE_8[0,2,0] = OBJECT_WHITE;
		CUBE_8[1,2,0] = OBJECT_RED;
		CUBE_8[2,2,0] = OBJECT_WHITE;
		
		CUBE_8[0,0,1] = OBJECT_RED;
		CUBE_8[1,0,1] = OBJECT_RED;
		CUBE_8[2,0,1] = OBJECT_WHITE;
		
		CUBE_8[0,1,1] = OBJECT_WHITE;
		CUBE_8[1,1,1] = OBJECT_WHITE;
		CUBE_8[2,1,1] = OBJECT_RED;
		
		CUBE_8[0,2,1] = OBJECT_RED;
		CUBE_8[1,2,1] = OBJECT_RED;
		CUBE_8[2,2,1] = OBJECT_WHITE;
		
		CUBE_8[0,0,2] = OBJECT_WHITE;
		CUBE_8[1,0,2] = OBJECT_RED;
		CUBE_8[2,0,2] = OBJECT_WHITE;
		
		CUBE_8[0,1,2] = OBJECT_RED;
		CUBE_8[1,1,2] = OBJECT_RED;
		CUBE_8[2,1,2] = OBJECT_RED;
		
		CUBE_8[0,2,2] = OBJECT_RED;
		CUBE_8[1,2,2] = OBJECT_WHITE;
		CUBE_8[2,2,2] = OBJECT_WHITE;
		

		// 9
		CUBE_9[0,0,0] = OBJECT_WHITE;
		CUBE_9[1,0,0] = OBJECT_RED;
		CUBE_9[2,0,0] = OBJECT_WHITE;
		
		CUBE_9[0,1,0] = OBJECT_RED;
		CUBE_9[1,1,0] = OBJECT_RED;
		CUBE_9[2,1,0] = OBJECT_RED;
		
		CUBE_9[0,2,0] = OBJECT_WHITE;
		CUBE_9[1,2,0] = OBJECT_RED;
		CUBE_9[2,2,0] = OBJECT_WHITE;
		
		CUBE_9[0,0,1] = OBJECT_RED;
		CUBE_9[1,0,1] = OBJECT_RED;
		CUBE_9[2,0,1] = OBJECT_RED;
		
		CUBE_9[0,1,1] = OBJECT_WHITE;
		CUBE_9[1,1,1] = OBJECT_WHITE;
		CUBE_9[2,1,1] = OBJECT_WHITE;
		
		CUBE_9[0,2,1] = OBJECT_RED;
		CUBE_9[1,2,1] = OBJECT_RED;
		CUBE_9[2,2,1] = OBJECT_RED;
		
		CUBE_9[0,0,2] = OBJECT_WHITE;
		CUBE_9[1,0,2] = OBJECT_RED;
		CUBE_9[2,0,2] = OBJECT_WHITE;
		
		CUBE_9[0,1,2] = OBJECT_WHITE;
		CUBE_9[1,1,2] = OBJECT_RED;
		CUBE_9[2,1,2] = OBJECT_WHITE;
		
		CUBE_9[0,2,2] = OBJECT_WHITE;
		CUBE_9[1,2,2] = OBJECT_RED;
		CUBE_9[2,2,2] = OBJECT_WHITE;

		// 10
		CUBE_10[0,0,0] = OBJECT_RED;
		CUBE_10[1,0,0] = OBJECT_RED;
		CUBE_10[2,0,0] = OBJECT_RED;

		CUBE_10[0,1,0] = OBJECT_RED;
		CUBE_10[1,1,0] = OBJECT_WHITE;
		CUBE_10[2,1,0] = OBJECT_RED;

		CUBE_10[0,2,0] = OBJECT_RED;
		CUBE_10[1,2,0] = OBJECT_RED;
		CUBE_10[2,2,0] = OBJECT_RED;

		CUBE_10[0,0,1] = OBJECT_WHITE;
		CUBE_10[1,0,1] = OBJECT_RED;
		CUBE_10[2,0,1] = OBJECT_WHITE;
		
		CUBE_10[0,1,1] = OBJECT_RED;
		CUBE_10[1,1,1] = OBJECT_RED;
		CUBE_10[2,1,1] = OBJECT_RED;
		
		CUBE_10[0,2,1] = OBJECT_WHITE;
		CUBE_10[1,2,1] = OBJECT_RED;
		CUBE_10[2,2,1] = OBJECT_WHITE;

		CUBE_10[0,0,2] = OBJECT_WHITE;
		CUBE_10[1,0,2] = OBJECT_WHITE;
		CUBE_10[2,0,2] = OBJECT_WHITE;

		CUBE_10[0,1,2] = OBJECT_WHITE;
		CUBE_10[1,1,2] = OBJECT_RED;
		CUBE_10[2,1,2] = OBJECT_WHITE;
		
		CUBE_10[0,2,2] = OBJECT_WHITE;
		CUBE_10[1,2,2] = OBJECT_WHITE;
		CUBE_10[2,2,2] = OBJECT_WHITE;
	}
	
	public virtual void CreateReferences()
	{
		int i = 0;
		// Every CubeHandlerAlakzatokKirakasa in the scene becomes a playable cube, and its current
		// colour and world position are stored as the state that resets restore.
		CubeHandlerAlakzatokKirakasa[] cubesTemp = (CubeHandlerAlakzatokKirakasa[]) Object.FindObjectsOfType(typeof(CubeHandlerAlakzatokKirakasa));
		for (i = 0; i < cubesTemp.Length; i++)
		{
			CubeLogicAlakzatokKirakasa cube = new CubeLogicAlakzatokKirakasa();
			cube.gameObject = cubesTemp[i].gameObject;
			cube.built = false;
			// A new cube is not on the board, so its grid index starts out reset.
			cube.index.ResetIndex();
			cube.origColor = cubesTemp[i].gameObject.GetComponent<Renderer>().material.color;
			cube.origPosition = cubesTemp[i].gameObject.transform.position;
			cubes.Add(cubesTemp[i].gameObject, cube);
		}

		int j = 0;
		// Looks up objects p_0 through p_9 under the positions parent; j moves on only when an
		// object is found, so found positions take consecutive triples in search order: the first
		// gets (0,0,0), the second (1,0,0), the fourth (0,1,0).
		for (i = 0; i <= NUM_POS; i++)
		{
			GameObject temp = GameObject.Find(PARENT_POSITION + "/" + OBJECT_POSITION + "_" + i);
			if (temp)
			{
				PositionLogicAlakzatokKirakasa position = new PositionLogicAlakzatokKirakasa();
				position.gameObject = temp;
				position.empty = true;
				position.index.x = System.Convert.ToInt32(POSITION_INDEXES[j]);
				position.index.y = System.Convert.ToInt32(POSITION_INDEXES[j + 1]);
				position.index.z = System.Convert.ToInt32(POSITION_INDEXES[j + 2]);
				position.origColor = temp.GetComponent<Renderer>().material.color;
				positions.Add(temp, position);
				j = j + 3;
			}
		}

		// The floor is the target for FloorClick, which takes a built cube back off the board.
		floor = GameObject.Find(PARENT_ROOT + "/" + OBJECT_FLOOR);
	}
	
	// RESETS
	public virtual void ResetCubes()
	{
		// Puts every cube back to unbuilt, unplaced, with its original colour and position;
		// gameArray is not touched, so callers clear it themselves (InitArray or CopyArray).
		foreach (GameObject key in cubes.Keys)
		{
			(cubes[key] as CubeLogicAlakzatokKirakasa).built = false;
			(cubes[key] as CubeLogicAlakzatokKirakasa).index.ResetIndex();
			key.GetComponent<Renderer>().material.color = (cubes[key] as CubeLogicAlakzatokKirakasa).origColor;
			key.transform.position = (cubes[key] as CubeLogicAlakzatokKirakasa).origPosition;
		}
	}
	public virtual void ResetPositions()
	{
		// Marks every position free again and brings back its original colour, keeping position
		// objects active.
		foreach (GameObject key in positions.Keys)
		{
			(positions[key] as PositionLogicAlakzatokKirakasa).empty = true;
			key.GetComponent<Renderer>().material.color = (positions[key] as PositionLogicAlakzatokKirakasa).origColor;
			key.SetActive(true);
		}
	}
	public virtual void ResetWindow()
	{
		if (windowFeladat)
		{
			// Clears the question text and shows the blank image in both slots; LoadResourceImage
			// returns null if no image has that name.
			windowFeladat.SetQuestion("");
			windowFeladat.SetImages(new Texture2D[2] { LoadResourceImage(IMAGE_EMPTY), LoadResourceImage(IMAGE_EMPTY) });
			windowFeladat.Hide();
		}
	}
    public virtual void ResetButton()
    {
        // Clearing buttonNextVisible also stops the timed auto-continue in Update, because that
        // check needs the button to be visible.
        buttonNextVisible = false;
		buttonNextMouseDown = false;
        startTimeContinue = 0.0f; 
        autoContinue = true;
    }
	public virtual void ResetSymbol()
	{
		if (rightSymbol)
		{
            // The symbol is hidden and its alpha put back to fully opaque, so a later
            // DoAnimateSymbol starts from a visible, unmoved state.
            rightSymbol.GetComponent<Renderer>().enabled = false;
            tempColor = rightSymbol.GetComponent<Renderer>().material.color;
            tempColor.a = 1.0f;
            rightSymbol.GetComponent<Renderer>().material.color = tempColor;
            rightSymbol.transform.localPosition = rightSymbolOrigPos;
		}
		
		IsRightSymbolAnimating = false;
	}	

	public virtual void ResetSounds()
	{
	}

	// OCCLUSION
	public virtual void SetCubesOcclusion(bool occlusion)
	{
		// Sets the occlusion flag on each cube's handler; across the code the flag is true only
		// while a question can be played and is cleared on start, on solve and when the solution
		// is shown.
		foreach (GameObject key in cubes.Keys)
		{
			CubeHandlerAlakzatokKirakasa cube = key.GetComponent<CubeHandlerAlakzatokKirakasa>();
			if (cube)
			{
				cube.occlusion = occlusion;
			}
		}
	}
	public virtual void SetCubesVisible(bool visible, bool unbuiltOnly)
	{
		foreach (GameObject key in cubes.Keys)
		{
			if (key.GetComponent<Renderer>())
			{
				// With unbuiltOnly set, cubes placed on the board keep their renderer state, which
				// lets DoShowCurrentSolution hide only the leftover cubes.
				if (unbuiltOnly == false || (unbuiltOnly == true && (cubes[key] as CubeLogicAlakzatokKirakasa).built == false) )
				{
					key.GetComponent<Renderer>().enabled = visible;
				}
			}
		}
	}
	
	public virtual void SetPositionsOcclusion(bool occlusion)
	{
		foreach (GameObject key in positions.Keys)
		{
			PositionHandlerAlakzatokKirakasa position = key.GetComponent<PositionHandlerAlakzatokKirakasa>();
			if (position)
			{
				position.occlusion = occlusion;
			}
		}
	}
	public virtual void SetFloorOcclusion(bool occlusion)
	{
		if (floor)
		{
			FloorHandlerAlakzatokKirakasa floorTemp = floor.GetComponent<FloorHandlerAlakzatokKirakasa>();
			if (floorTemp)
			{
				floorTemp.occlusion = occlusion;
			}
		}
	}

	// ARRAY FUNCTIONS
	public virtual void InitArray(System.Object array)
	{
		// The argument is cast with as, so it must really be a string[,,] of at least 3×3×3, and
		// the clearing happens in place in the caller's array.
		string[,,] temp = new string[3,3,3];
		temp = array as string[,,];
		for (int i = 0; i < DIM_X; i++)
		{
			for (int j = 0; j < DIM_Y; j++)
			{
				for (int k = 0; k < DIM_Z; k++)
				{
					temp[i, j, k] = "";
				}
			}
		}
	}
	/// <summary>
	/// Clears the destination first and then copies each of the 27 references; strings are
	/// immutable, so the two arrays cannot change each other's content afterwards.
	/// </summary>
	public virtual void CopyArray(System.Object source, System.Object destination)
	{
		string[,,] sourceTemp = new string[3,3,3];
		string[,,] destinationTemp = new string[3,3,3];
		sourceTemp = source as string[,,];
		destinationTemp = destination as string[,,];

		InitArray(destinationTemp);

		for (int i = 0; i < DIM_X; i++)
		{
			for (int j = 0; j < DIM_Y; j++)
			{
				for (int k = 0; k < DIM_Z; k++)
				{
					destinationTemp[i, j, k] = sourceTemp[i, j, k];
				}
			}
		}
	}
	
	/// <summary>
	/// Turns the grid a quarter turn about the vertical (layer) axis: cell (i, j) goes to (2 - j,
	/// i) on the same layer, so the corners cycle (0,0)→(2,0)→(2,2)→(0,2)→(0,0) and the centre
	/// (1,1) stays put; stack heights do not change.
	/// </summary>
	public virtual void RotateArray90(System.Object source, System.Object destination)
	{
		string[,,] sourceTemp = new string[3,3,3];
		string[,,] destinationTemp = new string[3,3,3];
		sourceTemp = source as string[,,];
		destinationTemp = destination as string[,,];

		InitArray(destinationTemp);
		
		for (int i = 0; i < DIM_X; i++)
		{
			for (int j = 0; j < DIM_Y; j++)
			{
				for (int k = 0; k < DIM_Z; k++)
				{
					destinationTemp[DIM_X - j - 1, i, k] = sourceTemp[i, j, k];
				}
			}
		}
	}
	
	public virtual bool ArrayEquals(System.Object array1, System.Object array2)
	{
		string[,,] array1Temp = new string[3,3,3];
		string[,,] array2Temp = new string[3,3,3];
		array1Temp = array1 as string[,,];
		array2Temp = array2 as string[,,];

		// Starts true and turns false at the first differing cell; the break only leaves the
		// innermost loop, so the outer loops keep going, but result cannot become true again.
		bool result = true;
		for (int i = 0; i < DIM_X; i++)
		{
			for (int j = 0; j < DIM_Y; j++)
			{
				for (int k = 0; k < DIM_Z; k++)
				{
					if (array1Temp[i, j, k] != array2Temp[i, j, k])
					{
						result = false;
						break;
					}
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Tests the board as it stands, then turned 90, 180 and 270 degrees, and stops at the first
	/// match; this lets the player build the pattern facing any of four directions on the grid.
	/// </summary>
	public virtual bool ArrayEqualsWithRotate(System.Object array1, System.Object array2)
	{
		string[,,] array1Temp = new string[3,3,3];
		string[,,] array2Temp = new string[3,3,3];
		array1Temp = array1 as string[,,];
		array2Temp = array2 as string[,,];

		string[,,] rotatedArray1 = new string[3,3,3];
		string[,,] rotatedArray2 = new string[3,3,3];
		string[,,] rotatedArray3 = new string[3,3,3];
		bool result = false;

		result = ArrayEquals(array1Temp, array2Temp);
		if (result == false)
		{
			// Each turn is built from the previous one, so rotatedArray2 is two quarter turns and
			// rotatedArray3 is three.
			RotateArray90(array1Temp, rotatedArray1);
			result = ArrayEquals(rotatedArray1, array2Temp);
		}
		if (result == false)
		{
			RotateArray90(rotatedArray1, rotatedArray2);
			result = ArrayEquals(rotatedArray2, array2Temp);
		}
		if (result == false)
		{
			RotateArray90(rotatedArray2, rotatedArray3);
			result = ArrayEquals(rotatedArray3, array2Temp);
		}
		return result;
	}
	
	/// <summary>
	/// Makes count random swaps of two entries; a draw that picks the same index twice is skipped.
	/// With count 50 on ten entries the order ends up thoroughly mixed, and the entries themselves
	/// stay the same set.
	/// </summary>
	public virtual void BlendArray(int[] array, int count)
    {
        int temp = 0;
        for (int blend = 0; blend < count; blend++)
        {
            int first = Random.Range(0, array.Length);
            int second = Random.Range(0, array.Length);
            if (first != second)
            {
                temp = array[first];
                array[first] = array[second];
                array[second] = temp;
            }
        }
    }

	public virtual void SetTempArray(int cubeNumber)
	{
		// Maps question number 1–10 to its pattern; any other value, such as the -1 from
		// DoBeforeStart, leaves no target (null).
		switch(cubeNumber)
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
			default:
				tempArray = null;
			break;
		}
	}
	// UTILITY
	public virtual bool IsCube(GameObject _object)
	{
		bool result = false;
		foreach (GameObject key in cubes.Keys)
		{
			if (_object == key)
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
		foreach (GameObject key in positions.Keys)
		{
			if (_object == key)
			{
				result = true;
				break;
			}
		}
		return result;
	}
	/// <summary>
	/// A cube on layer 0 is the one that occupies a floor position, so only that cube frees the
	/// position when it leaves.
	/// </summary>
	public virtual bool FirstOnPosition(GameObject cube)
	{
		return ((cubes[cube] as CubeLogicAlakzatokKirakasa).index.z == 0);
	}
	/// <summary>
	/// A top-layer cube can never have anything above it; for lower cubes, any cube in the same
	/// column with a higher layer counts.
	/// </summary>
	public virtual bool HasCubeOnTop(GameObject cube)
	{
		bool stat = false;

		if ((cubes[cube] as CubeLogicAlakzatokKirakasa).index.z == 2)
		{
			stat = false;
		}
		else
		{
			foreach (GameObject key in cubes.Keys)
			{
				if ((cubes[key] as CubeLogicAlakzatokKirakasa).index.x == (cubes[cube] as CubeLogicAlakzatokKirakasa).index.x && 
					(cubes[key] as CubeLogicAlakzatokKirakasa).index.y == (cubes[cube] as CubeLogicAlakzatokKirakasa).index.y &&
					(cubes[key] as CubeLogicAlakzatokKirakasa).index.z > (cubes[cube] as CubeLogicAlakzatokKirakasa).index.z)
				{
					stat = true;
					break;
				}
			}
		}

		return stat;
	}
	
	/// <summary>
	/// Finds the floor position under the cube by matching x and y only; gives null if no position
	/// has those coordinates.
	/// </summary>
	public virtual GameObject GetPositionOfCube(GameObject cube)
	{
		GameObject position = null;

		foreach (GameObject key in positions.Keys)
		{
			if ((positions[key] as PositionLogicAlakzatokKirakasa).index.x == (cubes[cube] as CubeLogicAlakzatokKirakasa).index.x && 
				(positions[key] as PositionLogicAlakzatokKirakasa).index.y == (cubes[cube] as CubeLogicAlakzatokKirakasa).index.y)
			{
				position = key;
				break;
			}
		}

		return position;
	}

	public virtual GameObject GetPositionByIndex(IndexLogicAlakzatokKirakasa index)
	{
		return GetPositionByIndex(index.x, index.y, index.z);
	}
	
	/// <summary>
	/// z is accepted but not compared, because every position sits on layer 0, so the x and y pair
	/// alone picks the column.
	/// </summary>
	public virtual GameObject GetPositionByIndex(int x, int y, int z)
	{
		GameObject position = null;

		foreach (GameObject key in positions.Keys)
		{
			if ((positions[key] as PositionLogicAlakzatokKirakasa).index.x == x &&
			    (positions[key] as PositionLogicAlakzatokKirakasa).index.y == y)
			{
				position = key;
				break;
			}
		}
		
		return position;
	}

	/// <summary>
	/// Does nothing unless this cube is the selected one, so calling it on any cube is harmless.
	/// </summary>
	public virtual void Deselect(GameObject cube)
	{
		if (cube == selected)
		{
			cube.GetComponent<Renderer>().material.color = (cubes[cube] as CubeLogicAlakzatokKirakasa).origColor;
			selected = null;
		}
	}
	public virtual void Select(GameObject cube)
	{
		// Only one cube is highlighted at a time; the old selection gets its original colour back
		// before the new one is tinted.
		if (selected)
		{
			Deselect(selected);
		}
		selected = cube;
		selected.GetComponent<Renderer>().material.color = COLOR_SELECTED;
	}
	/// <summary>
	/// Works out the cube's new grid cell from the position clicked (layer 0) or from the cube
	/// clicked (one layer above it), writes its colour into gameArray and checks for a solve; when
	/// the cube was already built, its old cell is cleared first so it is never counted twice.
	/// </summary>
	public virtual void AddTo(GameObject cube, GameObject whereTo)
	{
		GameObject tempPosition = null;
		IndexLogicAlakzatokKirakasa index = null;

		if (IsPosition(whereTo) == true) // place on position
		{
			if ((cubes[cube] as CubeLogicAlakzatokKirakasa).built == true) // move within positions
			{
				index = (cubes[cube] as CubeLogicAlakzatokKirakasa).index;
				// Clears the cell the cube is leaving before the new cell is written, so moving a
				// cube never leaves a copy of its colour behind.
				gameArray[index.x, index.y, index.z] = "";

				if (FirstOnPosition(cube) == true)
				{
					tempPosition = GetPositionOfCube(cube);
					if (tempPosition)
					{
						(positions[tempPosition] as PositionLogicAlakzatokKirakasa).empty = true;
					}
				}
			}

			(cubes[cube] as CubeLogicAlakzatokKirakasa).built = true;
			(positions[whereTo] as PositionLogicAlakzatokKirakasa).empty = false;

			(cubes[cube] as CubeLogicAlakzatokKirakasa).index.CopyValueFrom((positions[whereTo] as PositionLogicAlakzatokKirakasa).index);
			index = (cubes[cube] as CubeLogicAlakzatokKirakasa).index;
			// For example, "kocka_piros_3" is written as "kocka_piros", which is the form the
			// patterns store.
			gameArray[index.x, index.y, index.z] = RemoveNumFromName(cube.name);
			cube.transform.position = whereTo.transform.position;
			Deselect(cube);

			// The board is checked after every change, so the question can be finished by any move
			// that completes the pattern.
			if (ArrayEqualsWithRotate(gameArray, tempArray) == true)
			{
				DoCurrentQuestionDone();
			}
		}
		else if(IsCube(whereTo) == true) // place on cube
		{ 
			// The caller (CubeClick) makes sure the cube underneath is below the top layer and has
			// nothing on it, so index.z + 1 stays within 0–2.
			if ((cubes[cube] as CubeLogicAlakzatokKirakasa).built == true) // move within positions
			{
				index = (cubes[cube] as CubeLogicAlakzatokKirakasa).index;
				gameArray[index.x, index.y, index.z] = "";
				
				if (FirstOnPosition(cube) == true)
				{
					tempPosition = GetPositionOfCube(cube);
					if (tempPosition)
					{
						(positions[tempPosition] as PositionLogicAlakzatokKirakasa).empty = true;
					}
				}
			}
			
			(cubes[cube] as CubeLogicAlakzatokKirakasa).built = true;
			(cubes[cube] as CubeLogicAlakzatokKirakasa).index.CopyValueFrom((cubes[whereTo] as CubeLogicAlakzatokKirakasa).index);
			(cubes[cube] as CubeLogicAlakzatokKirakasa).index.z = (cubes[cube] as CubeLogicAlakzatokKirakasa).index.z + 1;			
			index = (cubes[cube] as CubeLogicAlakzatokKirakasa).index;
			gameArray[index.x, index.y, index.z] = RemoveNumFromName(cube.name);
			// Lifts the cube one layer above the clicked cube; on a cube at layer 1 it ends up 0.1
			// above that cube, which is 0.2 above the floor.
			cube.transform.position = whereTo.transform.position + new Vector3(0.0f, ZOFFSET, 0.0f);
			Deselect(cube);

			if (ArrayEqualsWithRotate(gameArray, tempArray) == true)
			{
				DoCurrentQuestionDone();
			}
		}
	}
	/// <summary>
	/// Puts the cube back at its start position, frees its floor position if it was on layer 0, and
	/// clears its cell; the cell has to be cleared before ResetIndex, because the index is still
	/// needed to find it.
	/// </summary>
	public virtual void Remove(GameObject cube)
	{
		cube.transform.position = (cubes[cube] as CubeLogicAlakzatokKirakasa).origPosition;
		if (FirstOnPosition(cube) == true)
		{
			GameObject position = GetPositionOfCube(cube);
			if (position)
			{
				(positions[position] as PositionLogicAlakzatokKirakasa).empty = true;
			}
		}
		(cubes[cube] as CubeLogicAlakzatokKirakasa).built = false;
		IndexLogicAlakzatokKirakasa index = (cubes[cube] as CubeLogicAlakzatokKirakasa).index;
		gameArray[index.x, index.y, index.z] = "";
		(cubes[cube] as CubeLogicAlakzatokKirakasa).index.ResetIndex();
		Deselect(cube);
		
		// Taking a cube off can also turn the board into a match, so the same check runs here as
		// in AddTo.
		if (ArrayEqualsWithRotate(gameArray, tempArray) == true)
		{
			DoCurrentQuestionDone();
		}
	}
	
	/// <summary>
	/// Sets up the scene to show a pattern: the board gets the pattern's contents, everything is
	/// reset, and then the nth white or red cell met in x, y, layer order is filled by the cube
	/// named colour_n.
	/// </summary>
	public virtual void BuildFromArray(System.Object source)
	{
		string[,,] sourceTemp = new string[3,3,3];
		sourceTemp = source as string[,,];
		
		// Separate counters for white and red, both starting at 1, so the first white cell uses
		// "kocka_feher_1" and the first red one uses "kocka_piros_1".
		int i = 1; int j = 1; 
		
		CopyArray(sourceTemp, gameArray);
		
		ResetPositions();
		ResetCubes();
		
		for (int x = 0; x < DIM_X; x++)
		{
			for (int y = 0; y < DIM_Y; y++)
			{
				for (int z = 0; z < DIM_Z; z++)
				{
					string tempString = "";
					
					if (sourceTemp[x, y, z] == OBJECT_WHITE)
					{
						tempString = OBJECT_WHITE + "_" + i;
						i++;
					}
					else if (sourceTemp[x, y, z] == OBJECT_RED)
					{
						tempString = OBJECT_RED + "_" + j;
						j++;
					}

					if (tempString != "")
					{
						GameObject cube = GameObject.Find(PARENT_CUBE + "/" + tempString);
						GameObject position = GetPositionByIndex(x, y, z);
						
						if (cube && position)
						{
							// Places the cube at its column's floor position, raised by its layer;
							// z = 2 is 0.2 above the floor.
							cube.transform.position = position.transform.position + new Vector3(0.0f, z * ZOFFSET, 0.0f);
							(cubes[cube] as CubeLogicAlakzatokKirakasa).built = true;
							(cubes[cube] as CubeLogicAlakzatokKirakasa).index.CopyValueFrom(x, y, z);
							
							// Only the bottom cube of a column marks the floor position as taken,
							// the same rule AddTo follows.
							if (z == 0)
							{
								(positions[position] as PositionLogicAlakzatokKirakasa).empty = false;
							}
						}
					}
				}
			}
		}
	}

	// CALLBACK
	public override void CubeClick(GameObject cube)
	{
		// Clicking the selected cube again deselects it. Clicking a cube still off the board
		// selects it. Clicking a built cube stacks the selected cube onto it when there is room
		// above; otherwise, only the topmost cube of a column can be picked up.
		if (cube == selected)
		{
			Deselect(cube);
			clickSound.Play();
		}
		else if ((cubes[cube] as CubeLogicAlakzatokKirakasa).built == false)
		{
			Select(cube);
			clickSound.Play();
		}
		else if ((cubes[cube] as CubeLogicAlakzatokKirakasa).built == true)
		{
			// Stacking needs a selection other than the target, a target below the top layer, and
			// a free spot above it.
			if (selected && (cubes[cube] as CubeLogicAlakzatokKirakasa).index.z < 2 && selected != cube && HasCubeOnTop(cube) == false)
			{
				AddTo(selected, cube);
				putSound.Play();
			}
			else if ((cubes[cube] as CubeLogicAlakzatokKirakasa).index.z == 2 || HasCubeOnTop(cube) == false)
			{
				Select(cube);
				clickSound.Play();
			}
		}
	}
	public override void PositionClick(GameObject position)
	{
		// A cube can be put straight on a floor position only when that position is empty.
		if (selected  && (positions[position] as PositionLogicAlakzatokKirakasa).empty == true)
		{
			AddTo(selected, position);
			putSound.Play();
		}
	}
	public override void FloorClick(GameObject floor)
	{
		// Only cubes already on the board can be taken back; clicking the floor with an unplaced
		// selection does nothing.
		if (selected && (cubes[selected] as CubeLogicAlakzatokKirakasa).built == true)
		{
			Remove(selected);
			putSound.Play();
		}
	}

	public virtual string RemoveNumFromName(string objectName)
	{
		// Cuts off everything from the last underscore: "kocka_feher_12" gives "kocka_feher". The
		// name needs at least one underscore, because with none LastIndexOf returns -1, which
		// Remove rejects with an exception.
		int lastIndex = objectName.LastIndexOf("_");
		return objectName.Remove(lastIndex, objectName.Length - lastIndex);
	}
		
	public override void Update()
	{					
		// Without a symbol object nothing in Update runs, and that includes the timed
		// auto-continue and the doStartGame request.
		if (!rightSymbol)
		{
			return;
		}

		Camera cameraTemp = k.cameraManager.GetCurrentCamera().GetComponent<Camera>();	

		// DO SYMBOL ANIMATION
		if(IsRightSymbolAnimating)
		{
			// Each frame the symbol moves deltaTime / 1.8 of the remaining way toward the camera;
			// at 60 fps that is about 0.9 % per frame, so it slows down as it gets close.
			rightSymbol.transform.position = Vector3.Lerp(rightSymbol.transform.position, cameraTemp.transform.position, Time.deltaTime / 1.8f);
			if(Vector3.Distance(rightSymbol.transform.position, cameraTemp.transform.position) < symbolFadeDistance)
			{
				DoStopSymbolAnimation();
			}
		}		


		// NEXT BUTTON CALL
        if (buttonNextVisible == true &&
			autoContinue == true &&
            (Time.time - startTimeContinue) >= autoContinueTime)
        {
            buttonNextVisible = false;
            startTimeContinue = 0.0f;
            DoNextQuestion();
        }
	
		// START GAME CALL
		if (doStartGame == true)
		{
			DoStartGame();
			doStartGame = false;
		}
	}
	
	// DO
	public virtual void DoBeforeStart()
	{
        // Stops any coroutine still running from an earlier game before the state is cleared.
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
	public virtual void DoStartGame()
	{
        StopAllCoroutines();
        
		ResetWindow();
		
		// The queue is reshuffled at every game start, so each game asks the ten patterns in a new
		// order.
		BlendArray(CUBE_QUEUE, 50);
		
		current = 0;
		// Questions run from current 0 to maxQuestion - 1 (0–9); DoWhatNext treats the last of
		// these as the end of the game.
		maxQuestion = CUBE_QUEUE.Length;
        SetCubesOcclusion(false);
        SetPositionsOcclusion(false);
        SetFloorOcclusion(false);
		DoShowCurrentQuestion();
	}
	public virtual void DoShowCurrentQuestion()
	{
        StopAllCoroutines();
        
        InitArray(gameArray);
		// Picks the target for this question and clears the board, selection, cubes and positions,
		// so that gameArray and the scene agree again before play.
		SetTempArray(System.Convert.ToInt32(CUBE_QUEUE[current]));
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
			// The text and images are set only when the language XML is loaded; the window is
			// still shown either way, with whatever it held before.
			if (kData.language.dataXML != null)
			{
				windowFeladat.SetQuestion(kData.language.dataXML.children[0].children[1].attributes["feladat"]);
				windowFeladat.SetLabels(new string[2] { kData.language.dataXML.children[0].children[1].attributes["elolnezet"], kData.language.dataXML.children[0].children[1].attributes["hatulnezet"] });

				// The image names come from the pattern number: for pattern 7 the front and back
				// views are "image_7_e" and "image_7_h".
				string elol = IMAGE_PREFIX + "" + CUBE_QUEUE[current] + IMAGE_ELOL_POSTFIX;
				string hatul = IMAGE_PREFIX + "" + CUBE_QUEUE[current] + IMAGE_HATUL_POSTFIX;
				windowFeladat.SetImages(new Texture2D[2] { LoadResourceImage(elol), LoadResourceImage(hatul) });
			}
			windowFeladat.Show();
		}
		// Occlusion is switched on last, once the board is set up for play.
		SetCubesOcclusion(true);
		SetPositionsOcclusion(true);
		SetFloorOcclusion(true);
	}
	public virtual void DoResetCurrentQuestion()
	{
        DoShowCurrentQuestion();
	}
	/// <summary>
	/// Does nothing before a target exists; otherwise it puts the target on the board, hides the
	/// cubes it did not use and switches occlusion off. BuildFromArray does not run the solve
	/// check, so showing the solution does not count as solving it.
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
	public virtual void DoCurrentQuestionDone()
	{
		SetCubesOcclusion(false);
		SetPositionsOcclusion(false);
		SetFloorOcclusion(false);
		
		string tempString = "";
		// On the last puzzle the message uses the "vege" text instead of "kesz". Like
		// DoShowCurrentQuestion, this reads the language XML only when it is loaded.
		if (kData.language.dataXML != null && current < (maxQuestion - 1))
		{
			tempString = kData.language.dataXML.children[0].children[1].attributes["kesz"];
		}
		else if (kData.language.dataXML != null)
		{
			tempString = kData.language.dataXML.children[0].children[1].attributes["vege"];
		}
		if (windowFeladat)
		{
			windowFeladat.SetQuestion(tempString);
			windowFeladat.Show();
		}
		// The next step (next button or end of game) is set up at once here; the symbol animation
		// path in DoFadeSymbol also leads to DoWhatNext.
		DoWhatNext();
		
		cheerSound.Play();
	}
	public virtual void DoNextQuestion()
	{
		// The index is not bounded here; DoWhatNext shows the next button only while current <
		// maxQuestion - 1, so this is reached with a next question still left.
		current = current + 1;
		DoShowCurrentQuestion();
	}
	public virtual void DoAnimateSymbol()
	{
		if (rightSymbol)
		{
			// Resets the symbol to its start position and full opacity before showing it and
			// letting Update move it toward the camera.
			ResetSymbol();
			rightSymbol.GetComponent<Renderer>().enabled = true;
			IsRightSymbolAnimating = true;
		}
	}
	public virtual void DoStopSymbolAnimation()
	{
		IsRightSymbolAnimating = false;
		// Starts DoFadeSymbol by name, which goes on to DoWhatNext.
		StartCoroutine("DoFadeSymbol", null);
	}
	public virtual void DoFadeSymbol()
	{
		DoWhatNext();
	}
	public override void DoWhatNext()
	{
		// With 10 questions, current 0–8 gets the next button and the timer, and current 9 ends
		// the game.
		if (current < (maxQuestion - 1))
		{
			buttonNextVisible = true;
			if (autoContinue == true)
			{
				// Stamps the start time that Update measures against autoContinueTime.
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
	
	public virtual void OnGUI()
	{
		// BUTTON
		if (buttonNextVisible)
		{
			if (textureNextButton)  // TEXTURE EXISTS
			{
				// Centres the texture horizontally and lifts it 1.125 of its height above
				// kScreen.rect.bottom: a 200×64 texture on a 1024×768 screen whose rect ends at
				// 768 lands at x 412, y 696.
				Rect buttonRect = new Rect(Screen.width / 2 - textureNextButton.width / 2, Screen.height - textureNextButton.height * 1.125f - (Screen.height - kScreen.rect.bottom), textureNextButton.width, textureNextButton.height);
				GUI.DrawTexture(buttonRect, textureNextButton);
				GUI.DrawTexture(buttonRect, textureNextButton);
				// A press only counts if it both starts and ends on the button; moving the pointer
				// off the button cancels the pending press.
				if (Event.current.type == EventType.MouseDown && buttonRect.Contains(Event.current.mousePosition) == true)
				{
					buttonNextMouseDown = true;
				}
				if (Event.current.type == EventType.MouseUp && buttonNextMouseDown == true && buttonRect.Contains(Event.current.mousePosition) == true)
				{
					buttonNextMouseDown = false;
					// Hiding the button first also stops the timed auto-continue in Update, so the
					// next question cannot be started twice.
					buttonNextVisible = false;
					DoNextQuestion();
				}
				if (buttonRect.Contains(Event.current.mousePosition) == false)
				{
					buttonNextMouseDown = false;
				}
			}
			else
			{
				// Used when no skin texture has been loaded: a plain text button in the
				// bottom-right corner that moves on straight away.
				if (GUI.Button(new Rect(Screen.width - 150, Screen.height - 35, 140, 25), ">>>")) 
				{
					buttonNextVisible = false;
					DoNextQuestion();
				}
			}
		}
	}
	
	// Language
	public virtual void OnReady()
	{
		LoadButtonTextures();
	}

	public override void OnLanguageChanged()
	{
		base.OnLanguageChanged();
		// The button art depends on reading direction, so it is loaded again each time the
		// language changes.
		LoadButtonTextures();
	}
	protected virtual void LoadButtonTextures()
	{
		// Builds an asset name from the skin prefix, adding " RTL" or " LTR" to match the current
		// reading direction.
		string skinPrefix = kSkinManager.skin.prefix + "GUI Button Next";
		if (kService.data.IsRightToLeft())
		{
			textureNextButton = k.skinManager.LoadAsset(skinPrefix + " RTL", typeof(Texture2D)) as Texture2D;
		}
		else
		{
			textureNextButton = k.skinManager.LoadAsset(skinPrefix + " LTR", typeof(Texture2D)) as Texture2D;
		}
	}
    
    /// <summary>
    /// Looks up an image in the images array by exact name and gives back the first match, or null
    /// if none matches; every entry must be non-null, because each one's name is read.
    /// </summary>
    public virtual Texture2D LoadResourceImage(string resourceName)
	{
		int i = 0;
		for (i = 0; i < images.Length; i++)
		{
			if (images[i].name == resourceName)
			{
				return images[i];
			}
		}
		return null;
	}
}
