/*
 * Pages through quiz questions from the loaded language data XML in a WindowQuiz window, with an
 * IMGUI control bar at the bottom. OnReady finds the window and locates the questions node,
 * preferring the first child whose tag matches one of two names and otherwise keeping nodeNum.
 * Each child of that node is one question, addressed by the 1-based current. The bar steps by one
 * or ten, changes the node index by hand, or reloads the XML through ReloadXML. Any exception
 * while reading questions sets error, which replaces the navigation buttons with a message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class QuizViewer : MonoBehaviour {
	// Extra JSON properties
	[HideInInspector] public string additionalProperties;

	/// <summary>
	/// 1-based position of the shown question. ShowQuestion reads child current - 1, and navigation
	/// keeps the value within 1..count.
	/// </summary>
	private int current = 1;
	
	private int count;

	private XMLNode nodes;

	/// <summary>
	/// While set, OnGUI shows the error message instead of the navigation buttons.
	/// </summary>
	private bool error;

	/// <summary>
	/// OnGUI draws nothing until this is set. ReloadXML clears it while the reload is in progress.
	/// </summary>
	private bool started;

	private WindowQuiz window;

	/// <summary>
	/// Index into dataXML.children of the questions node. It is kept when the tag search fails and
	/// is changed by the « and » buttons.
	/// </summary>
	private int nodeNum;
	
	public virtual void OnReady () {
		window = k.windowManager.GetWindow("WindowQuiz") as WindowQuiz;

		ShowNodes();

		started = true;
	}
	
	private void GetNodes () {
		// An out-of-range nodeNum throws here, and every caller catches that.
		nodes = kData.language.dataXML.children[nodeNum];
	}

	private void ShowNodes () {
		try {
			int index = GetQuestionsTagIndex();
			if (index >= 0) {
				nodeNum = index;
			}
			
			GetNodes();
		
			count = nodes.children.Length;
			current = 1;
			ShowQuestion();
			ShowScore();
		} catch (Exception) {
			error = true;
		}
	}

	private int GetQuestionsTagIndex () {
		int index = -1;
		
		for (int i = 0; i < kData.language.dataXML.children.Length; i++) {
			XMLNode node = kData.language.dataXML.children[i];
			// The tag is lowercased and compared against two names. The first match wins, and -1
			// is returned if nothing matches.
			string tagName = node.tagName.ToLower();
			if (kUtils.StringsEqual(tagName, "kerdesek", false) || kUtils.StringsEqual(tagName, "kerdes", false)) {
				index = i;
				break;
			}
		}
		
		return index;
	}

	private void ShowQuestion () {
		if (window) {
			// Only answer attributes 1 to 4 that are present are added, in that order.
			window.SetQuestion(nodes.children[current - 1].attributes["kerdes"]);
			window.ClearAnswers();
			if (nodes.children[current - 1].HasAttribute("valasz1")) {
				window.AddAnswer(nodes.children[current - 1].attributes["valasz1"]);
			}
			if (nodes.children[current - 1].HasAttribute("valasz2")) {
				window.AddAnswer(nodes.children[current - 1].attributes["valasz2"]);
			}
			if (nodes.children[current - 1].HasAttribute("valasz3")) {
				window.AddAnswer(nodes.children[current - 1].attributes["valasz3"]);
			}
			if (nodes.children[current - 1].HasAttribute("valasz4")) {
				window.AddAnswer(nodes.children[current - 1].attributes["valasz4"]);
			}
			// The correct answer is stored 1-based and passed on 0-based. For example, a stored
			// value of 3 selects answer index 2.
			int a = Convert.ToInt32(nodes.children[current - 1].attributes["nolang_helyes"]);
			window.SetCorrectAnswer(a - 1);
			window.Show();
		}
	}
	
	private void ShowScore () {
		if (window) {
			// The first two score arguments are always zero here. The third is the count of
			// questions before the current one.
			window.SetScores(0, 0, current - 1, count);
		}
	}

	private void DoPrev () {
		if (current > 1) {
			current--;
			ShowQuestion();
			ShowScore();
		}
	}

	private void DoNext () {
		if (current < count) {
			current++;
			ShowQuestion();
			ShowScore();
		}
	}

	/// <summary>
	/// Steps back ten but stops at the first question. For example, 15 goes to 5 and 7 goes to 1.
	/// </summary>
	private void DoPrev10 () {
		if (current > 10) {
			current-=10;
		} else {
			current = 1;
		}
		ShowQuestion();
		ShowScore();
	}

	private void DoNext10 () {
		// The comparison is strict. With count 30, current 19 goes to 29, while current 20 jumps
		// straight to 30.
		if (current < (count - 10)) {
			current+=10;
		} else {
			current = count;
		}
		ShowQuestion();
		ShowScore();
	}

	/// <summary>
	/// resetIndex is true from the index buttons and false from Reload. With false, the current
	/// position is kept if it still exists; if ShowQuestion throws, the view falls back to the
	/// first question.
	/// </summary>
	private IEnumerator ReloadXML (bool resetIndex) {
		started = false;
		error = false;
		count = 0;

		// The node lookup below runs only after the download and parse coroutine has finished.
		yield return StartCoroutine(LoadDataXML(kData.language.id));

		try {
			GetNodes();
		
			count = nodes.children.Length;
			if (resetIndex) {
				current = 1;
			}

			if (resetIndex) {
				ShowQuestion();
			} else {
				try {
					ShowQuestion();
				} catch (Exception) {
					if (!resetIndex) {
						current = 1;
						ShowQuestion();
					}
				}
			}
			
			ShowScore();
		} catch (Exception) {
			// Hides the window so a half-updated question is not left on screen.
			if (window) {
				window.Hide();
			}
			error = true;
		}

		started = true;
	}

	/// <summary>
	/// Only the External access mode loads anything here. In any other mode the coroutine ends at
	/// once.
	/// </summary>
	private IEnumerator LoadDataXML (string id) {
		string text = "";
		id = id.Trim().ToLower();

		DataAccessMode dataAccessMode = kService.dataSource.accessMode;

		if (dataAccessMode == DataAccessMode.External) {
			string url = kService.dataSource.GetFileUrl(kService.dataSource.GetProjectRelativePath("languages/" + id + "/data/data.xml"));

			DownloadStruct www = k.downloadManager.CreateDownload(url);
			yield return StartCoroutine(www.WaitForDownload());

			if (string.IsNullOrEmpty(www.error)) {
				text = www.text;
			}
			// Parsing is attempted even after a download error, using empty text. A parse failure
			// reports the error and stops the coroutine.
			if (!kService.data.ParseDataXMLLang(id, text)) {
				kService.events.DoDataLoadError(url);
				Debug.LogError(kLogMessages.ERR_DATA_FORMATERROR_DATA_XML + " (" + url + ")", this);

				error = true;
				yield break;
			}

			if (!string.IsNullOrEmpty(www.error)) {
				Debug.LogWarning(kLogMessages.WRN_DATA_LOADERROR_DATA_XML + " (" + url + ")", this);

				error = true;
			}
		}
	}

	public virtual void OnGUI () {
		if (started) {
			GUI.skin = k.skinManager.GetCurrentGUISkin();
			
			GUIStyle mystyle = new GUIStyle(GUI.skin.label);
			mystyle.normal.textColor = Color.white;
			mystyle.alignment = TextAnchor.MiddleCenter;

			// Lays the control bar out in a 150-pixel strip along the bottom of kScreen.rect.
			GUILayout.BeginArea(new Rect(0.0f, (float)kScreen.rect.bottom - 150.0f, (float)kScreen.rect.width, 150.0f));
			GUILayout.BeginVertical();

			if (error) {
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				GUILayout.Label("The position (index) of the questions in the data file cannot be found. Please set the index manually.", mystyle, GUILayout.Height(30.0f));
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
			} else {
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				if (GUILayout.Button("« Prev (10)", GUILayout.Width(120.0f), GUILayout.Height(30.0f))) {
					DoPrev10();
				}
				GUILayout.Space(5.0f);
				if (GUILayout.Button("« Prev (1)", GUILayout.Width(120.0f), GUILayout.Height(30.0f))) {
					DoPrev();
				}
				GUILayout.Space(20.0f);
				if (GUILayout.Button("Next (1) »", GUILayout.Width(120.0f), GUILayout.Height(30.0f))) {
					DoNext();
				}
				GUILayout.Space(5.0f);
				if (GUILayout.Button("Next (10) »", GUILayout.Width(120.0f), GUILayout.Height(30.0f))) {
					DoNext10();
				}
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
			}

			GUILayout.Space(30.0f);

			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label("Questions' index:", mystyle, GUILayout.Height(30.0f));
			GUILayout.Space(5.0f);
			if (GUILayout.Button("«", GUILayout.Width(30.0f), GUILayout.Height(30.0f))) {
				// The index cannot go below 0. » has no upper bound; an index past the last child
				// makes GetNodes throw inside ReloadXML, which hides the window and sets error.
				if (nodeNum > 0) {
					nodeNum--;
				
					StartCoroutine(ReloadXML(true));
				}
			}
			GUILayout.Space(5.0f);
			GUILayout.Label(nodeNum + "", mystyle, GUILayout.Height(30.0f));
			GUILayout.Space(5.0f);
			if (GUILayout.Button("»", GUILayout.Width(30.0f), GUILayout.Height(30.0f))) {
				nodeNum++;
				
				StartCoroutine(ReloadXML(true));
			}

			GUILayout.Space(25.0f);
			if (GUILayout.Button("Reload", GUILayout.Width(100.0f), GUILayout.Height(30.0f))) {
				StartCoroutine(ReloadXML(false));
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
	}
}
