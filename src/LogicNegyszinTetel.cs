/*
 * Runs a map-colouring puzzle. Each region is a collider wrapped in a
 * LogicNegyszinTetelClickStruct, and XML child nodes give each region its neighbour list and a
 * solution group id. Every frame while active, Update raycasts from the current camera. A left
 * click paints the nearest hit region with colorId if no neighbour already has that colour.
 * Otherwise the hovered uncoloured region is highlighted. Once every region that has neighbours
 * holds a nonzero colour, AllDone reports how many distinct colours were used. Setting
 * showSolution plays a coroutine that recolours every region, one at a time, by solution group.
 */
using System.Collections;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class LogicNegyszinTetel : LogicQuiz {
	// Variables
	public float solutionDelay = 0.1f;

	/// <summary>
	/// Index 0 is the uncoloured reset colour, and indices from 1 up are paint colours;
	/// GetUnregisteredColorId only draws from 1 to Length-1.
	/// </summary>
	public Color[] colors = new Color[]{};
	/// <summary>
	/// When clickParent is set, Awake rebuilds this from its colliders and replaces whatever the
	/// inspector held.
	/// </summary>
	public LogicNegyszinTetelClickStruct[] clicks = new LogicNegyszinTetelClickStruct[]{};

	/// <summary>
	/// In test mode a click shows the neighbour data: the clicked region gets colorId+1 and its
	/// neighbours get colorId.
	/// </summary>
	public bool testMode;
	/// <summary>
	/// Set from outside; Update starts ShowSolution once and clears the flag in the same frame.
	/// </summary>
	public bool showSolution;
	public int colorId;
	
	public GameObject clickParent;

	/// <summary>
	/// Filled by GetClicksList during ShowSolution; its order is the order in which regions are
	/// coloured.
	/// </summary>
	public LogicNegyszinTetelClickStruct[] clicksList;
	
	/// <summary>
	/// Gates both clicking and the completion check; ShowSolution clears it, and DoEnterLogic and
	/// DoContinueLogic set it again.
	/// </summary>
	public bool playing;

	/// <summary>
	/// Parallel with registeredSolutionColorIds: entry i of each belongs to the same solution
	/// group.
	/// </summary>
	public string[] registeredSolutionIds;
	public int[] registeredSolutionColorIds;

	/// <summary>
	/// Its Update and Reset calls bracket each frame's click handling in UpdateClick.
	/// </summary>
	protected CommonClickHandler commonClickHandler;

	// Private variables
	private string doneMessage;
	private string solutionMessage;
	/// <summary>
	/// Stops ShowSolution from running twice until the next enter or continue clears it.
	/// </summary>
	private bool solutionShown;

	// Public Methods
	
	public override void DoEnterLogic(bool needReset) {
		base.DoEnterLogic(needReset);

		ResetColors();
		
		playing = true;
		
		if (windowQuiz) {
			(windowQuiz as WindowQuizNegyszinTetel).logic = this;
			(windowQuiz as WindowQuizNegyszinTetel).ResetColor();
			// colorId is reset to 0 only when a window is present.
			colorId = 0;
		}

		solutionShown = false;
	}
	
	public override void DoExitLogic (bool needReset) {
		base.DoExitLogic(needReset);
	}
	
	public override void DoContinueLogic() {
		base.DoContinueLogic();
				
		playing = true;
		solutionShown = false;
	}
	
	public override void DoGetQuestions() {
		base.DoGetQuestions();
		// Regions are matched by collider name, so clicks must already be filled (Awake) before
		// this runs.
		CreateClickNeighbourhood(allNodes);
	}
	
	public override void DoGetCurrentQuestion() {
		base.DoGetCurrentQuestion();
	}
	
	public override void DoStartCurrentQuestion() {
		base.DoStartCurrentQuestion();
	}
	
	public override void Awake() {
		base.Awake();

		// Get clicks from parent
		if (clickParent) {
			// Every Collider under clickParent becomes one region, in the order
			// GetComponentsInChildren returns them.
			clicks = new LogicNegyszinTetelClickStruct[]{};
			
			Collider[] children = clickParent.GetComponentsInChildren<Collider>();
			foreach (Collider child in children) {
				clicks = clicks.Concat(new LogicNegyszinTetelClickStruct[]{new LogicNegyszinTetelClickStruct(child)}).ToArray();
			}
		}

		commonClickHandler = new CommonClickHandler(10, 0.025f);
	}
	
	/// <summary>
	/// Reads the window texts from the root attributes, then for each child finds the first region
	/// named by nolang_obj. It appends every other region listed in the ';'-separated
	/// nolang_szomszedok, and sets that region's solutionId from nolang_megoldas. A child whose
	/// name matches no collider changes nothing, and the i != j test keeps a region out of its own
	/// neighbour list.
	/// </summary>
	public virtual void CreateClickNeighbourhood(XMLNode allNodes) {
		string title = null;
		int i = 0;
		int j = 0;

		// Get title
		if (allNodes.HasAttribute("feladat")) {
			title = allNodes.attributes["feladat"];
		}

		string windowTitle = null;
		if (allNodes.HasAttribute("cim")) {
			windowTitle = allNodes.attributes["cim"];
		}
		
		if (allNodes.HasAttribute("kesz")) {
			doneMessage = allNodes.attributes["kesz"];
		}

		if (allNodes.HasAttribute("megoldas")) {
			solutionMessage = allNodes.attributes["megoldas"];
		}

		string solutionWindowTitle = null;
		if (allNodes.HasAttribute("cim_megoldas")) {
			solutionWindowTitle = allNodes.attributes["cim_megoldas"];
		}
		
		if (windowQuiz) {
			(windowQuiz as WindowQuizNegyszinTetel).SetSolutionLabel(solutionWindowTitle);
		}
		
		// New window title
		if (windowQuiz) {
			windowQuiz.SetQuestion(title);
			(windowQuiz as WindowQuizNegyszinTetel).SetTitle(windowTitle);
		}
		
		foreach (XMLNode child in allNodes.children)	{
			string neighbourParent = null;
			if (child.HasAttribute("nolang_obj")) {
				neighbourParent = child.attributes["nolang_obj"];
			}
			
			string[] neighbours = null;
			neighbours = child.attributes["nolang_szomszedok"].Split(new char[]{";"[0]});
			
			string solutionId = null;
			if (child.HasAttribute("nolang_megoldas")) {
				solutionId = child.attributes["nolang_megoldas"];
			}
			
			for (i = 0; i < clicks.Length; i++) {
				if (clicks[i].collider.name == neighbourParent) {
					
					for (j = 0; j < clicks.Length; j++) {
						if (i != j && IsStringInArray(clicks[j].collider.name, neighbours)) {
							clicks[i].neighbours = clicks[i].neighbours.Concat(new Collider[]{clicks[j].collider}).ToArray();
						}
					}
					
					clicks[i].solutionId = solutionId;
					
					// Only the first region with a matching name receives this child's data.
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// LogicNegyszinTetelClickStruct defines no equality operator, so this compares references.
	/// </summary>
	public virtual bool IsClickStructInArray(LogicNegyszinTetelClickStruct cs, LogicNegyszinTetelClickStruct[] array) {
		foreach (LogicNegyszinTetelClickStruct item in array) {
			if (item == cs) {
				return true;
			}
		}
		return false;
	}

	public virtual bool IsStringInArray(string s, string[] array) {
		foreach (string item in array) {
			if (item == s) {
				return true;
			}
		}
		return false;
	}

	public override bool IsIntInArray(int i, int[] array) {
		foreach (int item in array) {
			if (item == i) {
				return true;
			}
		}
		return false;
	}
	
	public override void Start () {
		base.Start();
	}
	
	public override void Update () {
		base.Update();
		
		// Check
		if (isActive) {
			UpdateClick();
			
			UpdateSolutionProgress();
			
			if (showSolution) {
				StartCoroutine(ShowSolution());
				showSolution = false;
			}
		}
	}
	
	/// <summary>
	/// Regions with no neighbours are never required to be coloured. If clicks is empty and playing
	/// is true, the check passes at once.
	/// </summary>
	public virtual void UpdateSolutionProgress() {
		int i = 0;

		bool isAllDone = false;
		
		if (playing) {
			isAllDone = true;
			
			for (i = 0; i < clicks.Length; i++) {
				if (clicks[i].neighbours.Length > 0 && clicks[i].colorId == 0) {
					isAllDone = false;
					break;
				}
			}
		}

		if (isAllDone) {
			AllDone();
		}
	}
	
	/// <summary>
	/// Counts distinct nonzero colours: colorIds 1,2,1,3,0 give {1,2,3}, so the message ends in 3.
	/// </summary>
	public virtual void AllDone() {
		int i = 0;

		// Get all colorIds
		int[] colorIds = new int[]{};
		
		for (i = 0; i < clicks.Length; i++) {
			if (!IsIntInArray(clicks[i].colorId, colorIds) && clicks[i].colorId > 0) {
				colorIds = colorIds.Concat(new int[]{clicks[i].colorId}).ToArray();
			}
		}
		
		if (windowQuiz) {
			windowQuiz.SetQuestion(doneMessage+" "+colorIds.Length);
		}
		
		DoExitLogic (false);
		
		Debug.Log("űgyes vagy no! há egyem a májadat! "+colorIds.Length);
	}
	
	/// <summary>
	/// Clearing playing first stops UpdateClick and the completion check while colours change.
	/// Regions are gathered starting from a random one, and regions not reached are then traversed
	/// too. Each region is then painted with a colour index chosen per solution group, waiting
	/// solutionDelay between regions. The final message and exit happen only if nothing set playing
	/// back to true while the coroutine ran.
	/// </summary>
	public virtual IEnumerator ShowSolution() {
		int i = 0;

		if (!solutionShown) {
			
			solutionShown = true;
			
			playing = false;
			
			ResetColors();
			
			// Random.Range with int arguments excludes the upper bound, so this picks 0 to
			// Length-1.
			int rand = Random.Range(0, clicks.Length);
			clicksList = new LogicNegyszinTetelClickStruct[]{};
			GetClicksList(clicks[rand]);
			
			// Find missing parts
			LogicNegyszinTetelClickStruct[] missingClicks = new LogicNegyszinTetelClickStruct[]{};
			for (i = 0; i < clicks.Length; i++) {
				if (!IsClickStructInArray(clicks[i], clicksList)) {
					missingClicks = missingClicks.Concat(new LogicNegyszinTetelClickStruct[]{clicks[i]}).ToArray();
				}
			}

			// Get listed for every isolated part
			if (missingClicks.Length > 0) {
				for (i = 0; i < missingClicks.Length; i++) {
					// Regions already listed are skipped inside GetClicksList, so each region
					// appears in clicksList only once.
					GetClicksList(missingClicks[i]);
				}
			}

			// Color
			registeredSolutionIds = new string[]{};
			registeredSolutionColorIds = new int[]{};
			
			foreach (LogicNegyszinTetelClickStruct lntcs in clicksList) {
				lntcs.colorId = GetColorBySolutionId(lntcs.solutionId);
				lntcs.SetColor(colors[lntcs.colorId]);
				yield return new WaitForSeconds(solutionDelay);
			}

			if (!playing) {
				
				// New window title
				if (windowQuiz) {
					windowQuiz.SetQuestion(solutionMessage);
				}
				
				DoExitLogic (false);
			}
		}
	}

	/// <summary>
	/// The first lookup of an id registers a new, unused colour index for it, and later lookups
	/// reuse that index. For ids "A","B","A", both A regions get the same index, and B gets a
	/// different one.
	/// </summary>
	public virtual int GetColorBySolutionId(string solutionId) {
		int i = 0;
		for (i = 0; i < registeredSolutionIds.Length; i++) {
			if (registeredSolutionIds[i] == solutionId) {
				return registeredSolutionColorIds[i];
			}
		}
		
		registeredSolutionIds = registeredSolutionIds.Concat(new string[]{solutionId}).ToArray();
		int id = GetUnregisteredColorId();
		registeredSolutionColorIds = registeredSolutionColorIds.Concat(new int[]{id}).ToArray();
		return id;
	}
	
	/// <summary>
	/// Makes up to 100 random draws from 1 to colors.Length-1, returning the first not yet
	/// registered, or -1 when none is found.
	/// </summary>
	public virtual int GetUnregisteredColorId() {
		int suspension = 100;
		for (int i = 0; i < suspension; i++) {
			int rnd = Random.Range(1, colors.Length);
			
			if (!IsIntInArray(rnd, registeredSolutionColorIds)) {
				return rnd;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Depth-first and recursive: adds the region, then descends into each neighbour not yet
	/// listed, so the whole connected group is collected.
	/// </summary>
	public virtual void GetClicksList(LogicNegyszinTetelClickStruct clickStruct) {
		if (!IsClickStructInArray(clickStruct, clicksList)) {
			clicksList = clicksList.Concat(new LogicNegyszinTetelClickStruct[]{clickStruct}).ToArray();
		}
		
		foreach (Collider n in clickStruct.neighbours) {
			LogicNegyszinTetelClickStruct ncs = GetClickStruct(n);

			if (!IsClickStructInArray(ncs, clicksList)) {
				GetClicksList(ncs);
			}
		}
	}
	
	public override void ResetLogic() {
		base.ResetLogic();
	}
	
	public override void ResetData() {
		base.ResetData();
	}
	
	public override void ResetWindows() {
		base.ResetWindows();
	}
	
	/// <summary>
	/// Finds the nearest collider under the mouse, then either paints on a left click or shows a
	/// hover highlight.
	/// </summary>
	public virtual void UpdateClick() {
		int i = 0;

		// Check
		if (isActive && playing) {
			
			// Get open info
			Collider openColl = null;
			kCameraControl cameraControl = k.cameraManager.GetCurrentCamera();
			RaycastHit[] hit = null;

			// Camera ray
			hit = Physics.RaycastAll(cameraControl.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), Mathf.Infinity, cameraControl.GetComponent<Camera>().cullingMask);
			
			// Iterate
			float distance = Mathf.Infinity;
			int hitId = -1;
			// RaycastAll results are not sorted, so the loop keeps the hit with the smallest
			// distance.
			for (i = 0; i < hit.Length; i++) {
				RaycastHit h = hit[i];
				
				if (h.collider && h.distance < distance) {
					distance = h.distance;
					hitId = i;
				}
			}
			
			if (hitId > -1) {
				openColl = hit[hitId].collider;
			}
			
			LogicNegyszinTetelClickStruct openCS = null;
			
			// Test
			commonClickHandler.Update();
			
			if (commonClickHandler.leftButton.click) {
				if (openColl) {
					if (testMode) {
						// Clearing first leaves only the latest clicked neighbourhood visible.
						ResetColors();
						
						openCS = GetClickStruct(openColl);
						
						foreach (Collider n in openCS.neighbours) {
							(n.GetComponent(typeof(Renderer)) as Renderer).material.color = colors[colorId];
							LogicNegyszinTetelClickStruct cs = GetClickStruct(n);
							cs.colorId = colorId;
						}
						
						if (openCS != null) {
							(openCS.collider.GetComponent(typeof(Renderer)) as Renderer).material.color = colors[colorId+1];
							openCS.colorId = colorId+1;
							Debug.Log(openCS.collider.name);
						}
					} else {
						// SetColor does the range and neighbour checks; a collider that is not a
						// region yields null and is ignored.
						SetColor(GetClickStruct(openColl), colorId);
					}
				}
			} else {
				if (openColl) {
					// Restores uncoloured regions first so that only the currently hovered region
					// stays highlighted.
					ResetHighlights();
					
					openCS = GetClickStruct(openColl);
					
					if (openCS != null) {
						openCS.Highlight(colors[colorId]);
					}
				}
			}
			
			commonClickHandler.Reset();
		}
	}
	
	/// <summary>
	/// Linear search by collider reference; returns null for colliders that are not regions.
	/// </summary>
	public virtual LogicNegyszinTetelClickStruct GetClickStruct(Collider collider) {
		foreach (LogicNegyszinTetelClickStruct cs in clicks) {
			if (cs.collider == collider) {
				return cs;
			}
		}
		return null;
	}
	
	public virtual void SetColor(LogicNegyszinTetelClickStruct clickStruct, int colorId) {
		// Colour 0 passes CheckColor, so painting with 0 erases a region.
		if (clickStruct != null && colorId > -1 && colorId < colors.Length && CheckColor(clickStruct, colorId)) {
			clickStruct.SetColor(colors[colorId]);
			clickStruct.colorId = colorId;
		}
	}
	
	/// <summary>
	/// A nonzero colour is refused if any neighbour already holds it. For example, if a neighbour
	/// has 2, trying 2 returns false, but trying 0 always returns true.
	/// </summary>
	public virtual bool CheckColor(LogicNegyszinTetelClickStruct clickStruct, int colorId) {
		if (colorId > 0) {
			foreach (Collider n in clickStruct.neighbours) {
				LogicNegyszinTetelClickStruct ncs = GetClickStruct(n);
				
				if (ncs.colorId == colorId) {
					return false;
				}
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Does nothing when colors is empty, since index 0 would not exist.
	/// </summary>
	public virtual void ResetColors() {
		foreach (LogicNegyszinTetelClickStruct lntcs in clicks) {
			if (colors.Length > 0) {
				lntcs.colorId = 0;
				lntcs.SetColor(colors[0]);
			}
		}
	}
	
	/// <summary>
	/// Repaints only uncoloured regions with colors[0], which clears faded highlights but keeps
	/// painted regions.
	/// </summary>
	public virtual void ResetHighlights() {
		foreach (LogicNegyszinTetelClickStruct lntcs in clicks) {
			if (colors.Length > 0 && lntcs.colorId == 0) {
				lntcs.SetColor(colors[0]);
			}
		}
	}
}
