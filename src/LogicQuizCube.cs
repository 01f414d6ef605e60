/*
 * Runs a cube-counting quiz in which each round takes a six-character pattern of '.', '1' and '0'
 * and uses it to keep, hide or grow groups of scene cubes. Each round then asks how the cube count
 * compares to 125 or how the open-face count compares to 150. CubeStart generates every pattern
 * and grades its difficulty, and DoGetCurrentQuestion picks an unused pattern whose grade matches
 * the current score and launches the StartGame coroutine. StartGame resets the scene, maps pattern
 * characters to cube groups (GetCubeNames), applies them (SetCubeVisibility), builds the answers
 * (GetQuestion) and starts the animation that CubeUpdate drives every frame. The three name lists,
 * the extra-cube arrays and cubeTransitionProgress carry state between these steps, and CubeUpdate
 * also fades out and destroys the previous round's extra cubes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;

[System.Serializable]
public class LogicQuizCube : LogicQuiz
{
	#region PUBLICS
	/// <summary>
	/// CubeAwake forces this to false, so any Inspector value is overridden at Awake; when true,
	/// CountSides records every ray and CubeUpdate draws them.
	/// </summary>
	public bool debug = false;

	public GameObject cubesParent = null;
	public GameObject staticCubesParent = null;
	public Transform centerPoint = null;
	public GameObject extraCubeReference = null;

	/// <summary>
	/// A cube's group key is its distance to the nearest of these points, rounded to hundredths in
	/// CreateCubeTable.
	/// </summary>
	public GameObject[] referencePoints = new GameObject[0];
	/// <summary>
	/// Entry t is a sample cube whose whole group is driven by setup[t]; GetCubeNames reads at most
	/// setup.Length entries.
	/// </summary>
	public GameObject[] references = new GameObject[0];

	/// <summary>
	/// Progress gained per second, so 1 gives a one-second transition; it also scales the fade
	/// speed of cubes waiting to be destroyed.
	/// </summary>
	public float cubeTransitionSpeed = 1.0f;
	/// <summary>
	/// Values from 0 to 1 mean a transition is running; SetCubeVisibility parks it at -1 and
	/// StartCubeAnimation sets it to 0.
	/// </summary>
	[Range(0, 1)]
	public float cubeTransitionProgress = 1.0f;
	/// <summary>
	/// Evaluated at t / extraCubes.Length and added to the shared progress, so each extra cube gets
	/// its own head start along the fly-in.
	/// </summary>
	public AnimationCurve extraCubeTransitionCurve = new AnimationCurve();
	
	/// <summary>
	/// Its flags are polled in CubeUpdate and cleared once acted on, so each set flag fires one
	/// action.
	/// </summary>
	public CubeGameControl control = new CubeGameControl();

	public int exampleIndex = 0;
	#endregion

	#region PRIVATES
	private float MAX_ALPHA = 1;

	/// <summary>
	/// Character t decides the group of references[t]: '0' fades it out, '1' keeps it and grows
	/// extra cubes on its open faces, anything else keeps it. StartGame replaces this with a
	/// six-character example.
	/// </summary>
	private string setup = ".........";
	private Vector2 cubesRandomDistance = new Vector2(0.5f, 10f);
	private Vector2 extraCubesRandomDistance = new Vector2(10f, 20f);
	private float nextStartTimeInterval = 0.5f;

	/// <summary>
	/// Parallel arrays: extraCubes[i] flies from extraCubeRandomPositions[i] to
	/// extraCubePositions[i]; soonToBeDestroyedCubes holds the previous round's extra cubes while
	/// they fade.
	/// </summary>
	private GameObject[] extraCubes = new GameObject[0];
	private Vector3[] extraCubePositions = new Vector3[0];
	private Vector3[] extraCubeRandomPositions = new Vector3[0];
	private float[] extraCubeTransitionProgress = new float[0];
	private GameObject[] soonToBeDestroyedCubes = new GameObject[0];

	/// <summary>
	/// A name in cubeNamesToAdd is always in cubeNamesToShow as well.
	/// </summary>
	private string[] cubeNamesToAdd = new string[0];
	private string[] cubeNamesToShow = new string[0];
	private string[] cubeNamesToHide = new string[0];

	/// <summary>
	/// CubeStart discards this list and regenerates examples, so only the generated order matters.
	/// </summary>
	private string[] examples = new string[]{
		"......", // nulla
		"1.....", ".1....", "..1...", "...1..", "....1.", ".....1",
		"0.....", ".0....", "..0...", "...0..", "....0.", ".....0",
		"10....", ".10...", "..10..", "...10.", "....10",
		"01....", ".01...", "..01..", "...01.", "....01",
		"1.0...", ".1.0..", "..1.0.", "...1.0",
		"0.1...", ".0.1..", "..0.1.", "...0.1",
		"1..0..", ".1..0.", "..1..0",
		"0..1..", ".0..1.", "..0..1",
		"1...0.", ".1...0",
		"0...1.", ".0...1",
		"1.00..", "1.00.0", "1.00.1", ".1.00.", "..1.00", "...1.0",
		"0.11..", "0.11.0", "0.11.1", ".0.11.", "..0.11", "...0.1",
		"11.0..", "11.0.0", "11.0.1", ".11.0.", "..11.0",
		"00.1..", "00.1.0", "00.1.1", ".00.1.", "..00.1",
		"0.00.1",
		"1.00.1",
		"1.1.0.", ".1.1.0", "..1.1.", 
		"0.1.1.", "1.1.1.", "0.0.1.", ".0.0.1", "..0.0.",
		"0.0.0.", "1.0.0.", "0.1.0.", ".0.1.0", "..0.1.",
		"0.0.1.", "1.0.1.", "1.0.1.", ".1.0.1", "..1.0.",
		"0.1.0.", "1.1.0.",
		"1.100.", ".1.100", "..1.10", "0.1.10", "1.1.10",
		"0.001.", ".0.001", "..0.00", "0.0.00", "1.0.00",
		"0.100.", ".0.100", "..0.10", "0.0.10", "1.0.10",
		"1.001.", ".1.001", "..1.00", "0.1.00", "1.1.00",
		"1.110.", ".1.110", "..1.11", "0.1.11", "1.1.11",
		"0.011.", ".0.011", "..0.01", "0.0.01", "1.0.01",
		"0.110.", ".0.110", "..0.11", "0.0.11", "1.0.11",
		"1.011.", ".1.011", "..1.01", "0.1.01", "1.1.01",
	};
	/// <summary>
	/// examplesDifficulty parallels examples (-1 for "......"); difficultyCount counts examples per
	/// grade 0 to 11; difficultyOrder lists the grades that occur in ascending order and is indexed
	/// by the current score.
	/// </summary>
	private int[] examplesDifficulty = new int[0];
	private int[] difficultyOrder = new int[0];
	private int[] difficultyCount = new int[0];

	/// <summary>
	/// Keyed by cube name, so two cubes with the same name overwrite each other and only the last
	/// one found is tracked.
	/// </summary>
	private Hashtable cubeTable = new Hashtable();
	/// <summary>
	/// Start positions that ResetCubeData restores.
	/// </summary>
	private Hashtable cubePositionsTable = new Hashtable();
	/// <summary>
	/// Rounded nearest-reference distances; cubes with equal values form one group.
	/// </summary>
	private Hashtable cubeDistancesTable = new Hashtable();

	/// <summary>
	/// Every cube is probed along all six axis directions.
	/// </summary>
	private Vector3[] directions = new Vector3[6]{
		Vector3.up, 
		Vector3.forward, 
		Vector3.right, 
		-Vector3.up, 
		-Vector3.forward, 
		-Vector3.right
	};

	/// <summary>
	/// Always counted and never reset, hidden or moved.
	/// </summary>
	private GameObject[] staticCubes = new GameObject[0];

	private float nextStartTime = 0f;
	private int lastExampleIndex = 0;

	/// <summary>
	/// Parent for instantiated extra cubes when an object with that name exists.
	/// </summary>
	private GameObject mainTemporary = null;
	private Color tempColor;

	private string DEBUG = "";
	#region [ DEBUG ]
	/// <summary>
	/// Parallel arrays with one entry per ray cast while debug is on.
	/// </summary>
	private Vector3[] debugRaysFrom = new Vector3[0];
	private Vector3[] debugRaysTo = new Vector3[0];
	private Color[] debugRaysColor = new Color[0];
	#endregion
	#endregion



	// BOOTSTRAP
	public override void Awake()
	{
		base.Awake ();
		CubeAwake ();
	}

	// BOOTSTRAP
	public override void Start()
	{
		base.Start ();
		CubeStart ();
	}

	// ENTER
	public override void DoEnterLogic(bool needReset)
	{
		base.DoEnterLogic (needReset);
	}
	
	// CONTINUE
	public override void DoContinueLogic()
	{
		base.DoContinueLogic ();
		// Only advances exampleIndex; no round starts here.
		Next ();
	}
	
	// EXIT
	public override void DoExitLogic(bool needReset)
	{
		base.DoExitLogic (needReset);
		//---
		exampleIndex = 0;
		// Puts every table cube back in place and queues the current extra cubes for fading.
		ResetCubeData ();
	}

	// UPDATE
	public override void Update()
	{
		base.Update ();
		//---
		CubeUpdate();
	}

	public override void DoGetCurrentQuestion()
	{
		int randomExampleIndex = 0;

		int totalThings = 0;
		// In test mode the index is stepped instead of a round being started.
		if (logicControl.testMode) // only test!
		{
			Next ();
			return;
		}
		else
		{
			string objectId = "";
			int examplesCount = 0;
			int totalExamples = examples.Length;
			while(true)
			{
				// Integer Random.Range excludes its maximum, so this yields 1 to examples.Length -
				// 1 and never the empty "......" pattern.
				randomExampleIndex = Random.Range (1, examples.Length); // kivéve az elsőt
				objectId = "" + randomExampleIndex;
					
				// Scores beyond the end of difficultyOrder keep getting the hardest grade.
				if (difficultyOrder.Length > logicControl.scores.current) {
					totalThings = difficultyOrder [logicControl.scores.current];
				} else {
					totalThings = difficultyOrder [difficultyOrder.Length - 1]; // utolsó elem
				}
				if (!HasObjectIdGiven (objectId) && examplesDifficulty [randomExampleIndex] == totalThings) {
					print (examples [randomExampleIndex] + " - " + examplesDifficulty [randomExampleIndex]);
					break;
				}
				// After a little more than examples.Length tries, the last random pick is accepted
				// even if it was already given or has the wrong grade.
				if (examplesCount > totalExamples) {
					break;
				}
				examplesCount++;
			}
			// The example index, as a string, is the id recorded as given.
			SetObjectIdToGiven (objectId);
			StartCoroutine (StartGame (randomExampleIndex));
		}
	}

	#region PUBLICS()



	// THINGS


	public virtual void CubeAwake()
	{
		debug = false;
	}


	/// <summary>
	/// Each pass appends, for every example present at the start of the pass, copies carrying '1'
	/// and '0' at position index, then recurses to the next position. From CubeStart's "......"
	/// with 0 to 5 the count grows 1, 3, 9 … 729 = 3^6, every pattern appears once, and "......"
	/// stays at index 0.
	/// </summary>
	public virtual void CreateExamples(int index, int maxIndex)
	{
		int i = 0;
		int j = 0;

		string[] letters = new string[3]{".", "1", "0"};
		string[] temporaryExamples = new string[0];
		
		i = 0;
		while(i < examples.Length)
		{
			// Snapshot, so copies appended during this pass are not expanded again in the same
			// pass.
			temporaryExamples = temporaryExamples.Concat(new string[]{examples [i]}).ToArray();
			i++;
		}
		
		i = 0;
		while(i < temporaryExamples.Length)
		{
			string tempExample = temporaryExamples[i];
			j = 0;
			while(j < letters.Length)
			{
				tempExample = tempExample.Remove(index, 1);
				tempExample = tempExample.Insert(index, letters[j]);

				// In the CubeStart call, position index is still '.' in every snapshot entry, so
				// the '.' letter produces no copy.
				if (tempExample != temporaryExamples [i]) {
					examples = examples.Concat (new string[]{tempExample}).ToArray ();
				}
				j++;
			}
			i++;
		}

		if (index < maxIndex) {
			CreateExamples (index + 1, maxIndex);
		}
	}


	/// <summary>
	/// Throws if index is past the end of haystack.
	/// </summary>
	public virtual bool IsStringAtIndex(string s, string haystack, int index)
	{
		string haystackChar = ("" + haystack [index]);
		return s == haystackChar;
	}


	/// <summary>
	/// Examples must exist before grading, and the cube table must exist before any round uses it.
	/// </summary>
	public virtual void CubeStart()
	{
		examples = new string[]{"......"};
		CreateExamples (0, 5);

		CreateCubeTable();
		if(GameObject.Find("Main Temporary")){mainTemporary = GameObject.Find("Main Temporary");}

		examplesDifficulty = new int[0];
		difficultyCount = new int[12];
		int t = 0;
		while(t < examples.Length)
		{
			int totalThings = -1;
			int emptyCount = 0;
			int fillCount = 0;
			int multiFillCount = 0;

			// Filled positions 0 to 2 count as multiFillCount, positions 3 to 5 as fillCount.
			for(int u = 0; u < examples[t].Length; u++)
			{
				if (IsStringAtIndex(".", examples[t], u)) {
					emptyCount++;
				} else if (u < 3) {
					multiFillCount++;
				} else {
					fillCount++;
				}
			}
			if (emptyCount < examples[t].Length) {
				// Grade = 2 × filled characters − 2, plus 1 when the first three positions hold at
				// least as many filled characters as the last three. For "1.0...": 12 − 8 = 4,
				// multi 2 ≥ fill 0, so 4 + 1 − 2 = 3. For "...1..": 2 + 0 − 2 = 0. Grades run 0 to
				// 11, fitting difficultyCount.
				totalThings = (examples [t].Length * 2) - (emptyCount * 2);

				int offset = 0;
				if (multiFillCount >= fillCount && multiFillCount > 0)
				{
					offset = 1;
				}

				totalThings = totalThings + offset - 2;
				difficultyCount [totalThings] ++;
			}
			// "......" keeps -1, which matches no grade.
			examplesDifficulty = examplesDifficulty.Concat (new int[]{totalThings}).ToArray ();
			t++;
		}

		difficultyOrder = new int[0];
		t = 0;
		// Scanning 0 to 11 keeps difficultyOrder ascending.
		while (t < difficultyCount.Length) {
			if (difficultyCount [t] > 0) {
				difficultyOrder = difficultyOrder.Concat (new int[]{t}).ToArray();
			}
			t++;
		}
	}



	// CREATE CUBE TABLE
	public virtual void CreateCubeTable()
	{
		// GET ALL CUBES
		cubeTable = new Hashtable();
		cubeDistancesTable = new Hashtable();
		cubePositionsTable = new Hashtable();	
		// Every rendered child gets a BoxCollider so the side-counting rays can hit it.
		Component[] cubes = cubesParent.GetComponentsInChildren(typeof(Renderer));
		if(cubesParent)
		{
			foreach(Component cube in cubes)
			{
				cube.gameObject.AddComponent<BoxCollider>();
				cubeTable[cube.name] = cube.gameObject;
				cubePositionsTable[cube.name] = cube.gameObject.transform.position;
				
				// With no reference points the distance stays Infinity, and all cubes share one
				// key.
				float distance = Mathf.Infinity;
				foreach(GameObject point in referencePoints) {
					if(Vector3.Distance(point.transform.position, cube.transform.position) < distance) {
						distance = Vector3.Distance(point.transform.position, cube.transform.position);
					}
				}
				// Rounding to hundredths lets slightly different positions group together: 2.004
				// and 1.996 both become 2.
				cubeDistancesTable[cube.name] = Mathf.Round(100 * distance) / 100;
			}
		}

		// EXTRA CUBE REFERENCE
		if(extraCubeReference) {
			// The template stays invisible and non-colliding; each clone re-enables both.
			extraCubeReference.AddComponent<BoxCollider>();
			extraCubeReference.GetComponent<Renderer>().enabled = false;
			extraCubeReference.GetComponent<Collider>().enabled = false;
		}

		// GET ALL STATIC CUBES
		staticCubes = new GameObject[0];
		cubes = staticCubesParent.GetComponentsInChildren(typeof(Renderer));
		foreach(Component cube in cubes)
		{
			// Static cubes also get colliders, so they cover faces of their neighbours.
			cube.gameObject.AddComponent<BoxCollider>();
			staticCubes = staticCubes.Concat(new GameObject[]{cube.gameObject}).ToArray();
		}
	}



	// RESET CUBE DATA
	public virtual void ResetCubeData()
	{	
		// Restores position, visibility and full alpha of every table cube and re-enables its
		// collider, including cubes faded out last round, since hiding only makes them
		// transparent.
		Vector3 position = new Vector3();

		// RESET POSITION, VISIBILITY AND TRANSPARENCY
		cubeNamesToAdd = new string[0];
		cubeNamesToShow = new string[0];
		cubeNamesToHide = new string[0];
		foreach(string key in cubeTable.Keys)
		{
			GameObject cube = cubeTable[key] as GameObject;
			cube.GetComponent<Renderer>().enabled = true;
			cube.GetComponent<Collider>().enabled = true;

			position = (Vector3)cubePositionsTable[key];
			cube.transform.position = position;
			for(int t = 0; t < cube.GetComponent<Renderer>().materials.Length; t++)
			{
				tempColor = cube.GetComponent<Renderer>().materials[t].color;
				tempColor.a = MAX_ALPHA;
				cube.GetComponent<Renderer>().materials[t].color = tempColor;
			}
		}

		// FORCED WORLD RESET
		int i = 0;
		// Cubes from two resets ago are destroyed now if they have not already faded out, then the
		// current extras take their place in the fading list.
		while(i < soonToBeDestroyedCubes.Length)
		{
			Destroy(soonToBeDestroyedCubes[i]);
			i++;
		}

		soonToBeDestroyedCubes = new GameObject[extraCubes.Length];
		i = 0;
		while(i < extraCubes.Length)
		{
			soonToBeDestroyedCubes[i] = extraCubes[i];
			i++;
		}

		// RESET EXTRA CUBES
		extraCubes = new GameObject[0];
		extraCubePositions = new Vector3[0];
		extraCubeRandomPositions = new Vector3[0];
	}


	// COUNT ALL CUBES
	public virtual int CountCubes()
	{
		// Counts only show-list groups, static cubes and extra cubes; '1' groups count once
		// through the show list, and table cubes outside every group are left out.
		return staticCubes.Length + cubeNamesToShow.Length + extraCubes.Length;
	}

	
	// COUNT ALL SIDES
	public virtual int CountSides()
	{
		// Casts six rays of 0.55 units from each cube centre and counts the faces IsFaceOpen
		// accepts. Hide-list table cubes are skipped, but table cubes in no list are still probed.
		int t = 0;
		int u = 0;
		bool hit = false;
		Vector3 translate = new Vector3();
		float range = 0;
		RaycastHit rayHit;

		// COUNT
		int sideCount = 0;
		debugRaysFrom = new Vector3[0];
		debugRaysTo = new Vector3[0];
		debugRaysColor = new Color[0];
		foreach(string key in cubeTable.Keys)
		{
			GameObject cube = cubeTable[key] as GameObject;
			if(!IsStringInArray(cube.name, cubeNamesToHide))
			{
				for(u = 0; u < directions.Length; u++)
				{
					// A Unity ray starting inside the cube's own collider does not report that
					// collider, so only other colliders within 0.55 units block the face.
					hit = Physics.Raycast(cube.transform.position, directions[u], out rayHit, 0.55f);
					if(debug == true)
					{
						range = 0.1f;
						translate = new Vector3(Random.Range(0, range), Random.Range(0, range), Random.Range(0, range));
						debugRaysFrom = debugRaysFrom.Concat(new Vector3[]{cube.transform.position + translate}).ToArray();
						debugRaysTo = debugRaysTo.Concat(new Vector3[]{cube.transform.position + translate + directions[u] * 0.55f}).ToArray();
					}
					// Faded cubes keep their colliders, so a hit may be a hidden cube; IsFaceOpen
					// still counts that face as open.
					if(IsFaceOpen(hit, rayHit))
					{
						sideCount++;
						if(debug == true)
						{
							debugRaysColor = debugRaysColor.Concat(new Color[]{Color.yellow}).ToArray();
						}
					}
					else if(debug == true)
					{
						debugRaysColor = debugRaysColor.Concat(new Color[]{new Color(1, 0, 0, 0.25f)}).ToArray();
					}
				}
			}
		}

		int staticSideCount = 0;
		t = 0;
		while(t < staticCubes.Length)
		{
			for(u = 0; u < directions.Length; u++)
			{
				hit = Physics.Raycast(staticCubes[t].transform.position, directions[u], out rayHit, 0.55f);
				if(debug == true)
				{
					translate = new Vector3(Random.Range(0, range), Random.Range(0, range), Random.Range(0, range));
					debugRaysFrom = debugRaysFrom.Concat(new Vector3[]{staticCubes[t].transform.position + translate}).ToArray();
					debugRaysTo = debugRaysTo.Concat(new Vector3[]{staticCubes[t].transform.position + translate + directions[u] * 0.55f}).ToArray();
				}
				if(IsFaceOpen(hit, rayHit))
				{
					staticSideCount++;
					if(debug == true)
					{
						debugRaysColor = debugRaysColor.Concat(new Color[]{Color.yellow}).ToArray();
					}
				}
				else if(debug == true)
				{
					debugRaysColor = debugRaysColor.Concat(new Color[]{new Color(1, 0, 0, 0.25f)}).ToArray();
				}
			}
			t++;
		}

		int extraSideCount = 0;
		t = 0;
		while(t < extraCubes.Length)
		{
			for(u = 0; u < directions.Length; u++)
			{
				hit = Physics.Raycast(extraCubes[t].transform.position, directions[u], out rayHit, 0.55f);
				if(debug == true)
				{
					translate = new Vector3(Random.Range(0, range), Random.Range(0, range), Random.Range(0, range));
					debugRaysFrom = debugRaysFrom.Concat(new Vector3[]{extraCubes[t].transform.position + translate}).ToArray();
					debugRaysTo = debugRaysTo.Concat(new Vector3[]{extraCubes[t].transform.position + translate + directions[u] * 0.55f}).ToArray();
				}
				// Extra cubes count a face as open by the same rule as the table cubes, so a hidden
				// cube next to them does not cover the face.
				if(IsFaceOpen(hit, rayHit))
				{
					extraSideCount++;
					if(debug == true)
					{
						debugRaysColor = debugRaysColor.Concat(new Color[]{Color.yellow}).ToArray();
					}
				}
				else if(debug == true)
				{
					debugRaysColor = debugRaysColor.Concat(new Color[]{new Color(1, 0, 0, 0.25f)}).ToArray();
				}
			}
			t++;
		}

		return sideCount + extraSideCount + staticSideCount;
	}


	// GET CUBE NAMES
	public virtual void GetCubeNames()
	{
		// Appends to the name lists, so it relies on ResetCubeData having emptied them. A
		// reference whose name is not in cubeTable is skipped.
		for(int t = 0; t < references.Length && t < setup.Length; t++)
		{
			if(cubeTable[references[t].name] != null)
			{
				foreach(string key in cubeTable.Keys)
				{
					// object.Equals compares the boxed floats by value, so every cube sharing the
					// reference's rounded distance joins the list.
					if(object.Equals(cubeDistancesTable[key], cubeDistancesTable[references[t].name]))
					{
						if(setup[t] == '0')
						{
							cubeNamesToHide = cubeNamesToHide.Concat(new string[]{key}).ToArray();
						}
						else if(setup[t] == '1')
						{
							cubeNamesToAdd = cubeNamesToAdd.Concat(new string[]{key}).ToArray();
							cubeNamesToShow = cubeNamesToShow.Concat(new string[]{key}).ToArray();
						}
						else
						{
							cubeNamesToShow = cubeNamesToShow.Concat(new string[]{key}).ToArray();
						}
					}
				}
			}
		}
	}


	// SET CUBE VISIBILITY
	public virtual void SetCubeVisibility()
	{
		// HIDE THESE
		int t = 0;
		// Hide-list cubes are made fully opaque here; CubeUpdate then fades them to zero.
		int u = 0;
		int i = 0;
		RaycastHit rayHit;
		GameObject cube = null;
		t = 0;
		while(t < cubeNamesToHide.Length)
		{
			if(cubeTable[cubeNamesToHide[t]] != null)
			{
				cube = cubeTable[cubeNamesToHide[t]] as GameObject;
				if(cube.GetComponent<Renderer>())
				{
					cube.GetComponent<Renderer>().enabled = true;
					i = 0;
					while(i < cube.GetComponent<Renderer>().materials.Length)
					{
						tempColor = cube.GetComponent<Renderer>().materials[i].color;
						tempColor.a = MAX_ALPHA;
						cube.GetComponent<Renderer>().materials[i].color = tempColor;
						i++;
					}
				}
			}
			t++;
		}

		// SHOW THESE
		t = 0;
		while(t < cubeNamesToShow.Length)
		{
			if(cubeTable[cubeNamesToShow[t]] != null)
			{
				cube = cubeTable[cubeNamesToShow[t]] as GameObject;
				if(cube.GetComponent<Renderer>())
				{
					cube.GetComponent<Renderer>().enabled = true;
					i = 0;
					while(i < cube.GetComponent<Renderer>().materials.Length)
					{
						tempColor = cube.GetComponent<Renderer>().materials[i].color;
						tempColor.a = MAX_ALPHA;
						cube.GetComponent<Renderer>().materials[i].color = tempColor;
						i++;
					}
				}
			}
			t++;
		}

		// ADD THESE
		t = 0;
		while(t < cubeNamesToAdd.Length)
		{
			if(cubeTable[cubeNamesToAdd[t]] != null)
			{
				cube = cubeTable[cubeNamesToAdd[t]] as GameObject;
				for(u = 0; u < directions.Length; u++)
				{
					// A face gets a new cube only when no collider lies within 0.55 units, and
					// that includes hidden cubes, whose colliders stay enabled.
					if(!Physics.Raycast(cube.transform.position, directions[u], out rayHit, 0.55f))
					{
						if(extraCubeReference)
						{
							GameObject newCube = Instantiate(extraCubeReference);
							// The target is one unit out; the start point lies 10 to 20 units
							// along the same direction.
							Vector3 position = cube.transform.position + directions[u];
							Vector3 randomPosition = cube.transform.position + directions[u] * Random.Range(extraCubesRandomDistance.x, extraCubesRandomDistance.y);
							newCube.GetComponent<Renderer>().enabled = true;
							newCube.GetComponent<Collider>().enabled = true;
							if(mainTemporary){newCube.transform.parent = mainTemporary.transform;}
							newCube.transform.position = position;
							extraCubes = extraCubes.Concat(new GameObject[]{newCube}).ToArray();
							extraCubePositions = extraCubePositions.Concat(new Vector3[]{position}).ToArray();
							extraCubeRandomPositions = extraCubeRandomPositions.Concat(new Vector3[]{randomPosition}).ToArray();
							i = 0;
							while(i < newCube.GetComponent<Renderer>().materials.Length)
							{
								tempColor = newCube.GetComponent<Renderer>().materials[i].color;
								// New cubes start fully transparent and fade in during the fly-in.
								tempColor.a = 0;
								newCube.GetComponent<Renderer>().materials[i].color = tempColor;
								i++;
							}
						}
					}
				}
			}
			t++;
		}
	
		// -1 keeps CubeUpdate's transition idle until StartCubeAnimation sets it to 0.
		cubeTransitionProgress = -1;
	}


	/// <summary>
	/// Returns difference shifted by a nonzero multiple of 6, unless all 100 draws give zero. For
	/// difference 12: minRange 2, range in -4 to 3 without 0, giving -12, -6, 0, 6, 18, 24 or 30.
	/// </summary>
	public virtual int GetRandomAnswer(int difference)
	{
		int n = 0;
		int limit = 100;
		int count = 0;

		if (difference == 0) {
			// A zero difference is first replaced by a nonzero multiple of 6 between -24 and 18.
			for(; difference == 0 && count < limit; difference = (Random.Range(-4, 4) * 6), count++)
			{
			}
		}

		// Integer division truncates, so any difference below 6, including negatives, gives 1.
		int minRange = Mathf.Max (1, difference / 6);
		int range = 0;
		count = 0;
		while (range == 0 && count < limit) {
			range = Random.Range (minRange * -2, minRange * 2);
			n = difference + (range * 6);
			count++;
		}
		return n;
	}


	// GET QUESTION
	public virtual void GetQuestion()
	{
		int totalRandoms = 2;
		// randomFlag is 0 or 1 and also selects the question node.
		int randomFlag = (Random.Range (0, 1000 * totalRandoms) % totalRandoms);
		
		int optionTriggerA = 125;
		int optionTriggerB = 150;
		
		int cubeCount = CountCubes();
		int sidesCount = CountSides();
		
		// Flag 0 compares the cube count with 125; flag 1 compares the side count with 150.
		int logicCount = (randomFlag==0 ? optionTriggerA : optionTriggerB);
		int answerCount = (randomFlag==0 ? cubeCount : sidesCount);
		
		currentNode = allNodes.children[randomFlag];
		
		if(kData.language.dataXML != null)
		{
			if(kData.language.dataXML.children[xmlChildIndex] != null)
			{
				XMLNode allChildren = kData.language.dataXML.children[xmlChildIndex];

				XMLNode nextNode = allChildren.children[randomFlag];
				string addToken = allChildren.attributes["nolang_token"];
				if(nextNode != null)
				{
					// SOLUTION
					string solutionOfFlag = null;
					string[] wrongAnswers = new string[0];
					// Every occurrence of the token is replaced by the actual count.
					string solution = nextNode.attributes["megoldas"].Replace(addToken, "" + answerCount);
					string eqFlag = nextNode.attributes["valasz_no"];
					string addFlag = nextNode.attributes["valasz_inc"];
					string subFlag = nextNode.attributes["valasz_dec"];

					// Positive means the count exceeds the threshold, so the correct answer uses
					// the increase text.
					int valueDifference = answerCount - logicCount;
					// When counts are equal, wrongAnswers starts empty and all three wrong answers
					// come from the random loop.
					if(logicCount == answerCount) {
						// eq
						solutionOfFlag = eqFlag;
					} else if(logicCount < answerCount) {
						// add
						solutionOfFlag = addFlag.Replace(addToken, "" + (answerCount - logicCount));
						wrongAnswers = wrongAnswers.Concat (new string[]{eqFlag}).ToArray();
					} else {
						// sub
						solutionOfFlag = subFlag.Replace(addToken, "" + (logicCount - answerCount));
						wrongAnswers = wrongAnswers.Concat (new string[]{eqFlag}).ToArray();
					}


					// WRONG ANSWERS
					int totalRepetitions = 100;
					int r = 0;
					int[] excludedNumbers = new int[0];
					
					// Stops at three wrong answers or 100 draws, so fewer than three can result.
					while(wrongAnswers.Length < 3 && r < totalRepetitions)
					{
						// For 131 cubes against 125 the difference is 6 and range is -2, -1 or 1,
						// giving -6, 0 or 12. Zero is dropped, so the wrong answers are "decrease
						// by 6" and "increase by 12" beside the equal text.
						int newAnswer = GetRandomAnswer(valueDifference);
						if(newAnswer != 0)
						{
							if(!IsIntInArray(newAnswer, excludedNumbers)) {
								if(newAnswer < 0)
								{
									wrongAnswers = wrongAnswers.Concat(new string[]{subFlag.Replace(addToken, "" + Mathf.Abs(newAnswer))}).ToArray();
								}
								if(newAnswer > 0)
								{
									wrongAnswers = wrongAnswers.Concat(new string[]{addFlag.Replace(addToken, "" + Mathf.Abs(newAnswer))}).ToArray();
								}
								excludedNumbers = excludedNumbers.Concat(new int[]{newAnswer}).ToArray();
							}
						}
						r++;
					}


					// DEBUG
					DEBUG = "";
					DEBUG += nextNode.attributes["kerdes"] + "\n";
					DEBUG += solutionOfFlag + "\n";
					
					// QUIZ
					string question = nextNode.attributes["kerdes"];
					
					windowQuiz.SetQuestion(question);
					windowQuiz.ClearAnswers();

					// The correct answer is added first and marked as index 0 before the shuffle.
					windowQuiz.AddAnswer(solutionOfFlag);
					windowQuiz.SetCorrectAnswer(0);
					foreach(string w in wrongAnswers)
					{
						DEBUG += w + "\n";
						windowQuiz.AddAnswer(w);
					}
					windowQuiz.ShuffleAnswers(25);
					
					DoShowScore();
					windowQuiz.Show();


					// FALL-LABEL-FIX
					DEBUG += ("" + "\n");
					DEBUG += solution + "\n";
				}
				else
				{
					// Logs the child count when the chosen node is missing.
					print("node count: " + allChildren.children.Length + ", index: " + randomFlag + " !");
				}
			}
		}
	}


	/// <summary>
	/// Linear search; an empty array gives false.
	/// </summary>
	public override bool IsIntInArray(int n, int[] array)
	{
		for(int t = 0; t < array.Length; t++)
		{
			if(array[t] == n)
			{
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// Linear search by string equality; an empty array gives false.
	/// </summary>
	public virtual bool IsStringInArray(string str, string[] array)
	{
		for(int t = 0; t < array.Length; t++)
		{
			if(array[t] == str)
			{
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// Linear search using Unity object equality.
	/// </summary>
	public virtual bool IsGameObjectInArray(GameObject go, GameObject[] array)
	{
		for(int t = 0; t < array.Length; t++)
		{
			if(array[t] == go)
			{
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// A face is open when nothing is hit, or when the hit collider belongs to none of: a show-list
	/// table cube (matched by name), an extra cube, a static cube. A hit on a hidden cube or an
	/// ungrouped table cube therefore counts as open.
	/// </summary>
	public virtual bool IsFaceOpen(bool hit, RaycastHit rayHit)
	{
		return !hit || (hit && rayHit.collider && !IsStringInArray(rayHit.collider.name, cubeNamesToShow) && !IsGameObjectInArray(rayHit.collider.gameObject, extraCubes) && !IsGameObjectInArray(rayHit.collider.gameObject, staticCubes));
	}


	// START GAME
	public virtual void StartGame() {
		// Starts a round at the manually chosen exampleIndex.
		StartCoroutine (StartGame (exampleIndex));
	}
	/// <summary>
	/// The pauses give CubeUpdate frames to fade the extras queued by ResetCubeData before the new
	/// layout is read.
	/// </summary>
	public virtual IEnumerator StartGame (int newIndex)
	{
		exampleIndex = newIndex;
		lastExampleIndex = exampleIndex;
		lastExampleIndex = newIndex;

		setup = examples [newIndex];

		ResetCubeData ();
		yield return new WaitForSeconds(0.25f);
		
		GetCubeNames ();
		yield return new WaitForSeconds(0.5f);
		
		SetCubeVisibility ();
		// Index 0 is "......", which resets the scene without asking a question.
		if (newIndex > 0) {
			GetQuestion ();
		}
		StartCubeAnimation ();
	}


	// START CUBE ANIMATION
	public virtual void StartCubeAnimation()
	{		
		int i = 0;
		while(i < extraCubes.Length)
		{
			// Extra cubes jump to their far start points so they fly in from there.
			extraCubes[i].transform.position = extraCubeRandomPositions[i];
			i++;
		}
		extraCubeTransitionProgress = new float[extraCubes.Length];
		// 0 starts the transition in CubeUpdate.
		cubeTransitionProgress = 0;
	}


	// SWITCH TO MANUAL EXAMPLE INDEX
	public virtual void Prev()
	{
		// Unbounded here; CubeUpdate clamps the index every frame.
		exampleIndex--;
	}


	// SWITCH TO MANUAL EXAMPLE INDEX
	public virtual void Next()
	{
		exampleIndex++;
	}


	// UPDATE CUBE
	public virtual void CubeUpdate()
	{
		// CONTROLS
		int t = 0;
		int i  = 0;
		GameObject cube = null;

		// Start runs before reset, so with both flags set in one frame the new round's data is
		// reset immediately.
		if(control.start)
		{
			StartGame();
			control.start = false;
		}
		if(control.reset)
		{
			ResetCubeData();
			control.reset = false;
		}
		if(control.prev == true)
		{
			Prev();
			control.prev = false;
		}
		if(control.next == true)
		{
			Next();
			control.next = false;
		}
		// Keeps manual stepping inside the examples array.
		exampleIndex = Mathf.Clamp(exampleIndex, 0, examples.Length - 1);

		// CUBE TRANSITION
		if(cubeTransitionProgress <= 1 && cubeTransitionProgress >= 0)
		{
			// Progress is advanced before use and can pass 1. Lerp clamps its factor, so on that
			// frame fades and moves land exactly on their end values, e.g. progress 0.98 becomes
			// 1.02 and hidden cubes reach alpha 0. The next frame fails the range check and stops.
			cubeTransitionProgress += Time.deltaTime * cubeTransitionSpeed;
			t = 0;
			while(t < extraCubes.Length)
			{
				// Lerp clamps value, so a curve output of 0.3 lets that cube arrive when shared
				// progress reaches 0.7.
				float value = cubeTransitionProgress + extraCubeTransitionCurve.Evaluate((t + 0f) / extraCubes.Length);
				if(extraCubes[t])
				{
					extraCubes[t].transform.position = Vector3.Lerp(extraCubeRandomPositions[t], extraCubePositions[t], value);
					i = 0;
					while(i < extraCubes[t].GetComponent<Renderer>().materials.Length)
					{
						tempColor = extraCubes[t].GetComponent<Renderer>().materials[i].color;
						tempColor.a = Mathf.Lerp(0, MAX_ALPHA, value);
						extraCubes[t].GetComponent<Renderer>().materials[i].color = tempColor;
						i++;
					}
				}
				t++;
			}

			// AS DESTRUCTION
			t = 0;
			while(t < cubeNamesToHide.Length)
			{
				if(cubeTable[cubeNamesToHide[t]] != null)
				{
					cube = cubeTable[cubeNamesToHide[t]] as GameObject;
					if(cube.GetComponent<Renderer>())
					{
						i = 0;
						while(i < cube.GetComponent<Renderer>().materials.Length)
						{
							tempColor = cube.GetComponent<Renderer>().materials[i].color;
							// Hidden cubes fade from opaque to transparent over the transition.
							tempColor.a = Mathf.Lerp(MAX_ALPHA, 0, cubeTransitionProgress);
							cube.GetComponent<Renderer>().materials[i].color = tempColor;
							i++;
						}
					}
				}
				t++;
			}

			// AS CREATION
			t = 0;
			while(t < cubeNamesToShow.Length)
			{
				if(cubeTable[cubeNamesToShow[t]] != null)
				{
					cube = cubeTable[cubeNamesToShow[t]] as GameObject;
					if(cube.GetComponent<Renderer>())
					{
						i = 0;
						while(i < cube.GetComponent<Renderer>().materials.Length)
						{
							// Only materials still below full alpha are raised; opaque ones are
							// left alone.
							if(cube.GetComponent<Renderer>().materials[i].color.a < MAX_ALPHA)
							{
								tempColor = cube.GetComponent<Renderer>().materials[i].color;
								tempColor.a = Mathf.Lerp(0, MAX_ALPHA, cubeTransitionProgress);
								cube.GetComponent<Renderer>().materials[i].color = tempColor;
							}
							i++;
						}
					}
				}
				t++;
			}
		}



		// SOON TO BE DESTROYED CUBES
		int soonToBeDestroyedCubesCount = 0;
		t = 0;
		while(t < soonToBeDestroyedCubes.Length)
		{
			if(soonToBeDestroyedCubes[t])
			{
				soonToBeDestroyedCubesCount++;
				
				i = 0;
				while(i < soonToBeDestroyedCubes[t].GetComponent<Renderer>().materials.Length)
				{
					// Alpha moves a fixed fraction towards 0 each frame; at 60 fps with speed 1
					// that is about 8%. Once a material drops to 0.01 or below, the whole cube is
					// destroyed.
					if(soonToBeDestroyedCubes[t].GetComponent<Renderer>().materials[i].color.a > 0.01f)
					{
						tempColor = soonToBeDestroyedCubes[t].GetComponent<Renderer>().materials[i].color;
						tempColor.a = Mathf.Lerp(soonToBeDestroyedCubes[t].GetComponent<Renderer>().materials[i].color.a, 0, Time.deltaTime * cubeTransitionSpeed * 5);
						soonToBeDestroyedCubes[t].GetComponent<Renderer>().materials[i].color = tempColor;
					}
					else
					{
						Destroy (soonToBeDestroyedCubes[t]);
					}
					i++;
				}
			}
			t++;
		}
		
		// RAYCAST RAYCAST RAYCAST RAYCAST RAYCAST RAYCAST RAYCAST RAYCAST
		if(debug == true)
		{
			t = 0;
			while(t < debugRaysFrom.Length && t < debugRaysTo.Length && t < debugRaysColor.Length)
			{                
				// A short white tick marks each ray origin; the ray itself is drawn yellow if
				// open, faint red if blocked.
				Debug.DrawLine(debugRaysFrom[t], debugRaysFrom[t] + (Vector3.up * Vector3.Distance(debugRaysFrom[t], debugRaysTo[t]) * 0.1f), Color.white);
				Debug.DrawLine(debugRaysFrom[t], debugRaysTo[t], debugRaysColor[t]);
				t++;
			}
		}
	}

	#endregion
}
