/*
 * Runs a clock-reading quiz in which each clock has two interchangeable meshes (parent and
 * altMesh) plus child renderers collected from under parent, and Clock wraps the showing, coloring
 * and mesh switching for one such clock. On entry the quiz either shows a difficulty window or
 * goes straight in with difficulty -1. SetDifficulty stores the chosen level before entering, and
 * DoGetQuestions then keeps only the matching question nodes. For each question DoShowQuestion
 * picks a random mesh per clock, shows the children named in the node, and marks the visible mesh
 * of the matching clock as the right answer. SetCollidersEnabled keeps every hidden mesh
 * unclickable.
 */
using System;
using System.Linq;
using UnityEngine;


/// <summary>
/// One clock: useAltMesh decides which of parent and altMesh is drawn and colored, while children
/// are always colored together with it.
/// </summary>
[Serializable]
public class Clock
{
	/// <summary>
	/// Filled by CreateChildrenReferences, which appends to this array instead of replacing it.
	/// </summary>
	public GameObject[] children = new GameObject[0];
	
	public GameObject parent = null;
	public GameObject altMesh = null;
	
	/// <summary>
	/// Neutral grey, about 0.588 on each channel; it is the reset color and the start point of the
	/// intensity blend.
	/// </summary>
	private Color ORIG_COLOR = new Color(150 / 255f, 150 / 255f, 150 / 255f, 1);
	
	public bool useAltMesh = false;
	
	/// <summary>
	/// Takes every Renderer under parent at any depth, skips parent's own, and adds each owner
	/// object to children; a missing parent leaves the array untouched.
	/// </summary>
	public virtual void CreateChildrenReferences() {
		if (parent) {
			Renderer[] renderers = parent.GetComponentsInChildren<Renderer>();
			foreach (Renderer renderer in renderers) {
				if (renderer.gameObject != parent) {
					children = Enumerable.Concat(children, new GameObject[] { renderer.gameObject } ).ToArray();
				}
			}
		}
	}
	public virtual void SetChildrenVisible(bool visible) {
		for (int i = 0; i < children.Length; i++) {
			if (children[i] && children[i].GetComponent<Renderer>()) {
				children[i].GetComponent<Renderer>().enabled = visible;
			}
		}
	}
	public virtual GameObject[] GetChildren() {
		return children;
	}
	public virtual GameObject GetChild(int index) {
		GameObject child = null;
		// An index out of range or a destroyed entry gives null instead of throwing.
		if (index >= 0 && index < children.Length && children[index]) {
			child = children[index];
		}
		return child;
	}
	/// <summary>
	/// Matching ignores case through ToLower on both sides, and the first match in array order
	/// wins.
	/// </summary>
	public virtual GameObject GetChild(string name) {
		GameObject child = null;
		for (int i = 0; i < children.Length; i++) {
			if (children[i] && children[i].name.ToLower() == name.ToLower()) {
				child = children[i];
				break;
			}
		}
		return child;
	}
	public virtual void SetChildVisible(int index, bool visible) {
		GameObject child = GetChild(index);
		if (child && child.GetComponent<Renderer>()) {
			child.GetComponent<Renderer>().enabled = visible;
		}
	}
	/// <summary>
	/// Empty here, like SetClickVisible, SetClickColor and SetClickColorAlpha; ResetClick and
	/// ResetClock call them, so an override changes what a reset does.
	/// </summary>
	public virtual void SetClickOcclusion(bool occlusion) {
		
	}
	public virtual void SetClickVisible(bool visible) {
		
	}
	public virtual void SetClickColor(Color color) {
		
	}
	
	/// <summary>
	/// Blends from grey to color, and Color.Lerp clamps intensity to 0..1: 0 gives grey, 1 gives
	/// color, and 0.5 with pure red gives about (0.794, 0.294, 0.294). Only the mesh chosen by
	/// useAltMesh is tinted, while every child always is.
	/// </summary>
	public virtual void SetClockColorIntensity(float intensity, Color color) {
		if (useAltMesh) {
			if (altMesh && altMesh.GetComponent<Renderer>() && altMesh.GetComponent<Renderer>().material) {
				altMesh.GetComponent<Renderer>().material.color = Color.Lerp(ORIG_COLOR, color, intensity);
			}
		} else {
			if (parent && parent.GetComponent<Renderer>() && parent.GetComponent<Renderer>().material) {
				parent.GetComponent<Renderer>().material.color = Color.Lerp(ORIG_COLOR, color, intensity);
			}
		}
		for (int i = 0; i < children.Length; i++) {
			children[i].GetComponent<Renderer>().material.color = Color.Lerp(ORIG_COLOR, color, intensity);
		}
	}
	public virtual void SetClockColor(Color color) {
		if (useAltMesh) {
			if (altMesh && altMesh.GetComponent<Renderer>() && altMesh.GetComponent<Renderer>().material) {
				altMesh.gameObject.GetComponent<Renderer>().material.color = color;
			}
		} else {
			if (parent && parent.GetComponent<Renderer>() && parent.GetComponent<Renderer>().material) {
				parent.gameObject.GetComponent<Renderer>().material.color = color;
			}
		}
		for (int i = 0; i < children.Length; i++) {
			children[i].GetComponent<Renderer>().material.color = color;
		}
	}
	/// <summary>
	/// Flips which mesh renders and keeps useAltMesh in step, so later coloring follows the mesh
	/// that is shown; both meshes must be assigned.
	/// </summary>
	public virtual void SwitchClockMesh() {
		if (useAltMesh) {
			altMesh.gameObject.GetComponent<Renderer>().enabled = false;
			parent.gameObject.GetComponent<Renderer>().enabled = true;
			useAltMesh = false;
		} else {
			altMesh.gameObject.GetComponent<Renderer>().enabled = true;
			parent.gameObject.GetComponent<Renderer>().enabled = false;
			useAltMesh = true;
		}
	}
	public virtual void SetClickColorAlpha(float alpha) {
		
	}
	public virtual void ResetClick() {
		SetClickVisible(false);
		SetClickColor(ORIG_COLOR);
	}
	/// <summary>
	/// Hides the click and returns the clock, not the click, to grey.
	/// </summary>
	public virtual void ResetClock() {
		SetClickVisible(false);
		SetClockColor(ORIG_COLOR);
	}
}


/// <summary>
/// Clock quiz logic built on the click quiz base; the right answer is whichever clock mesh is
/// currently visible.
/// </summary>
[Serializable]
public class LogicQuizClickMennyiAzIdo : LogicQuizClick
{
	public float blinkingSpeed = 1;
	public Color colorRight = new Color(0, 1, 0, 1);
	public Color colorWrong = new Color(1, 0, 0, 1);

	/// <summary>
	/// Name of the node attribute whose text must equal difficulty for that question to be kept.
	/// </summary>
	public string difficultyLevelAttribute = "";
	public int maxQuestion = 5;

	public float rollTopSpeed = 1;
	
	public float autoContinueTime = 2;
	
	public Animations animations;

	public Clock[] clocks = new Clock[0];
	
	public GameObject clicksParent = null;
	public GameObject clocksParent = null;
	
	public GameType gameType;

	public GameDifficulty gameDifficulty;
	
	public Animation rollTop = null;
	
	public bool testMode = false;
	
	public Texture2D textureNextButton;
    public Texture2D textureStartButton;
    public GUISkin skin;
	
	public int XMLChildNum = 0;
	
	/// <summary>
	/// -1 means no filtering, which is what the path without a difficulty window sets.
	/// </summary>
	public int difficulty;
	public WindowDifficulty windowDifficulty;


	/// <summary>
	/// After the base call fills allNodes, the tree is rebuilt with the same root attributes but
	/// only some children. A child without the level attribute is kept at every level, and one with
	/// it is kept only on an exact string match: difficulty 2 keeps "2" but drops "1" and "02".
	/// </summary>
	public override void DoGetQuestions()
	{

        int i = 0;
		base.DoGetQuestions();

		if (difficulty > -1) {
			XMLNode xmlNode = new XMLNode();
			xmlNode.attributes = allNodes.attributes;
			xmlNode.attributeNames = allNodes.attributeNames;
	
			for (i = 0; i < allNodes.children.Length; i++) {
				if (allNodes.children[i].HasAttribute(difficultyLevelAttribute)) {
					if ("" + difficulty == allNodes.children[i].attributes[difficultyLevelAttribute]) {
						xmlNode.children = Enumerable.Concat(xmlNode.children, new XMLNode[] { allNodes.children[i] } ).ToArray();
					} 
				} else {
					xmlNode.children = Enumerable.Concat(xmlNode.children, new XMLNode[] { allNodes.children[i] } ).ToArray();
				}
			}
			allNodes = xmlNode;
		}
	}
	/// <summary>
	/// With a difficulty window, entry is deferred: the window gets this logic and is shown, and
	/// base entry runs only through DoEnterLogicByDifficulty, which SetDifficulty calls. needReset
	/// is not passed on; the no-window path always resets.
	/// </summary>
	public override void DoEnterLogic(bool needReset)
	{
		if (windowDifficulty) {
			windowDifficulty.logic = this;
			windowDifficulty.Show();
		} else {
			difficulty = -1;
			DoEnterLogicByDifficulty();
		}
	}
	
	public virtual void DoEnterLogicByDifficulty()
	{
		DoEnterLogicByDifficulty(true);
	}
	public virtual void DoEnterLogicByDifficulty(bool needReset)
	{
		base.DoEnterLogic(needReset);
	
		// Speed is reapplied on every entry, and a negative time is pulled back to 0 before Play
		// so the roll starts from its first frame.
		if (rollTop != null) {
			rollTop[rollTop.clip.name].speed = rollTopSpeed;
			if (rollTop[rollTop.clip.name].time < 0) {
				rollTop[rollTop.clip.name].time = 0;
			}
			rollTop.Play();
		}
	}
	/// <summary>
	/// Convert.ToInt32 accepts a boxed number or a numeric string, so "3" and 3 both select level
	/// 3; only the first element is read.
	/// </summary>
	public virtual void SetDifficulty(object[] _params)
	{
		difficulty = Convert.ToInt32(_params[0]);
		DoEnterLogicByDifficulty();
	}
	public virtual void SetDifficulty(int[] _params)
	{
		difficulty = _params[0];
		DoEnterLogicByDifficulty();
	}
	
    public override System.Collections.IEnumerator DoShowQuestion(int shuffle)
	{
		int i = 0;
		int j = 0;
		int k = 0;
		
		// Polls every half second until a current node exists, then builds the question once.
		while (currentNode == null) {
			yield return new WaitForSeconds(0.5f);
			Debug.Log("!currentNode");
		}
		
		if (windowQuiz != null && gotNodes && currentNode != null) {
			windowQuiz.SetQuestion((verticalSpace ? "\n" : "") + GetQuestion(allNodes, currentNode) + (verticalSpace ? "\n" : ""));
			
			rightClickObjects = new LogicQuizClickObjectData[0];
			if (currentNode.HasAttribute(clickAttributeName)) {
				string[] items = currentNode.attributes[clickAttributeName].Split(clickAttributeNameDelimiter[0]);
				int clockIndex = -1;
				for (i = 0; i < clocks.Length; i++) {
					// Random.Range on ints excludes the upper bound, so this yields 0 or 1 and
					// each clock independently shows either mesh about half the time.
					clocks[i].useAltMesh = (UnityEngine.Random.Range(0, 2) > 0 ? true : false);

					if (clocks[i].useAltMesh) {
						// The click object on the visible mesh gets its click renderer on and the
						// one on the hidden mesh gets it off, so the highlight can only land on
						// what is drawn.
						for (j = 0; j < clickObjects.Length; j++) {
							if (clickObjects[j].gameObject == clocks[i].altMesh) {
								clickObjects[j].click.GetComponent<Renderer>().enabled = true;
							}
							if (clickObjects[j].gameObject == clocks[i].parent) {
								clickObjects[j].click.GetComponent<Renderer>().enabled = false;
							}
						}
						clocks[i].altMesh.GetComponent<Renderer>().enabled = true;
						clocks[i].parent.GetComponent<Renderer>().enabled = false;
					} else {
						for (j = 0; j < clickObjects.Length; j++) {
							if (clickObjects[j].gameObject == clocks[i].parent) {
								clickObjects[j].click.GetComponent<Renderer>().enabled = true;
							}
							if (clickObjects[j].gameObject == clocks[i].altMesh) {
								clickObjects[j].click.GetComponent<Renderer>().enabled = false;
							}
						}
						clocks[i].parent.GetComponent<Renderer>().enabled = true;
						clocks[i].altMesh.GetComponent<Renderer>().enabled = false;
					}
					
					// Children named in the item list are shown and the rest hidden. The clock
					// holding them becomes clockIndex, and its visible mesh's click object is
					// added as right once per matching child, so two listed children on one clock
					// add it twice.
					for (j = 0; j < clocks[i].children.Length; j++) {
						if (IsStringInArray(clocks[i].children[j].name, items)) {
							clockIndex = i;
							GameObject visibleMesh = clocks[i].useAltMesh ? clocks[i].altMesh : clocks[i].parent;
							for (k = 0; k < clickObjects.Length; k++) {
								if (clickObjects[k].gameObject == visibleMesh) {
									rightClickObjects = Enumerable.Concat(rightClickObjects, new LogicQuizClickObjectData[] { clickObjects[k] } ).ToArray();
								}
							}
							clocks[i].children[j].GetComponent<Renderer>().enabled = true;
						} else {
							clocks[i].children[j].GetComponent<Renderer>().enabled = false;
						}
					}
				}
				// Every clock except clockIndex shows one random child so it still reads as a
				// time. If several clocks matched, only the last is skipped here.
				for (i = 0; i < clocks.Length; i++) {
					if (i != clockIndex) {
						clocks[i].children[UnityEngine.Random.Range(0, clocks[i].children.Length)].GetComponent<Renderer>().enabled = true;
					}
				}
			} else {
				// Without the plain attribute, numbered attributes (name1, name2, … up to 99,
				// stopping at the first gap) each become one queued step. A step holds the indexes
				// of click objects whose click name is listed, so two numbered attributes give two
				// steps that must be clicked in order.
				LogicQuizClickObjectData rightClickObject = new LogicQuizClickObjectData();
				rightClickObject.queue = true;
				for (i = 1; i < 100; i++) {
					if (currentNode.HasAttribute(clickAttributeName + i)) {
						string[] items = currentNode.attributes[clickAttributeName + i].Split(clickAttributeNameDelimiter[0]);
						rightClickObject.queueIndexes = Enumerable.Concat(rightClickObject.queueIndexes, new LogicQuizClickObjectQueueIndexData[] { new LogicQuizClickObjectQueueIndexData() } ).ToArray();
						for (j = 0; j < clickObjects.Length; j++) {
							if (clickObjects[j].click && IsStringInArray(clickObjects[j].click.name, items)) {
								rightClickObject.queueIndexes[rightClickObject.queueIndexes.Length - 1].list = Enumerable.Concat(rightClickObject.queueIndexes[rightClickObject.queueIndexes.Length - 1].list, new int[] { j } ).ToArray();
							}
						}
					} else {
						break;
					}
				}
				rightClickObjects = Enumerable.Concat(rightClickObjects, new LogicQuizClickObjectData[] { rightClickObject } ).ToArray();
			}

			DoShowScore();
			
			// Shows the window only when it is disabled or fading out, so a window already on
			// screen is not restarted.
			if (!windowQuiz.enabled || windowQuiz.GetFadingState() == GUIFadingState.FadingOut) {
				windowQuiz.Show();
			}
		}
		
		if (feedback) {
			feedback.PrepareFeedback();
		}
    }
	
	/// <summary>
	/// The visible mesh's click follows _enabled, while the hidden mesh's click is forced off, so
	/// disabling then enabling never makes a hidden mesh clickable.
	/// </summary>
	public override void SetCollidersEnabled(bool _enabled)
	{
		int i = 0;
		int j = 0;
		
		for (j = 0; j < clocks.Length; j++) {
			if (clocks[j].useAltMesh) {
				for (i = 0; i < clickObjects.Length; i++) {
					if (clocks[j].altMesh == clickObjects[i].gameObject) {
						clickObjects[i].click.enabled = _enabled;
					}
					if (clocks[j].parent == clickObjects[i].gameObject) {
						clickObjects[i].click.enabled = false;
					}
				}
			} else {
				for (i = 0; i < clickObjects.Length; i++) {
					if (clocks[j].parent == clickObjects[i].gameObject) {
						clickObjects[i].click.enabled = _enabled;
					}
					if (clocks[j].altMesh == clickObjects[i].gameObject) {
						clickObjects[i].click.enabled = false;
					}
				}
			}
		}
	}
}
