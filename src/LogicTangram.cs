/*
 * Runs a tangram quiz round: each question picks a nine-character target combination, from the
 * current question node or at random, has the scene's TangramStageEditor render it, and then waits
 * for the player's combination through SetCurrentCombination. An answer is right when it equals
 * the newest target or, depending on gameType, a shifted or mirrored form of it. The receiveClicks
 * flag and the window's example image gate answers, and ResetTable reopens them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


[System.Serializable]
public class LogicTangram : LogicQuiz
{
	/// <summary>
	/// Targets added this round; CombinationIsValid reads only the last entry, and ResetData
	/// empties it.
	/// </summary>
	public LogicTangramCombinationData[] combinationData = new LogicTangramCombinationData[0];
	public LogicTangramType gameType;
	public LogicTangramRenderAlign renderAlign;

	public int incompleteness;
	private TangramStageEditor stageEditor;


	/// <summary>
	/// Cleared when a valid answer is accepted, so the one-second wait cannot lead to a second
	/// DoRight; ResetTable sets it again.
	/// </summary>
	public bool receiveClicks;


	// Main Logic start, inherit from LogicQuiz
	public override void DoEnterLogic(bool needReset)
	{
		base.DoEnterLogic(needReset);


		ResetTable();
	}

	public override void DoExitLogic(bool needReset)
	{
		isActive = false;

		// Only a resetting exit clears the button state and the round data; otherwise the logic
		// just goes inactive.
		if(needReset)
		{
			if(windowQuiz)
			{
				windowQuiz.SetButtonState(QuizButtonState.None);
			}
			ResetLogic();
		}
	}

	public override void DoContinueLogic()
	{
		base.DoContinueLogic();


		ResetTable();
	}

	public override void DoGetQuestions()
	{
		if(kData.language.dataXML != null)
		{
			// DoShowQuestion runs only once this has set gotNodes.
			allNodes = kData.language.dataXML.children[xmlChildIndex];		
			gotNodes = true;
		}
		else
		{
			Debug.LogWarning("(" + this.GetType() + ") No k.data.language.dataXML " );
		}		
	}
	// Main Logic end, inherit from LogicQuiz


	public override void Awake()
	{
		base.Awake();

		// ResetTable and AddCombinationData skip their editor calls when no stage editor exists in
		// the scene.
		GetReferences();
	}


	// Use this for initialization
	public override void Start () 
	{
		base.Start();
	}

	public virtual void ResetTable()
	{
		if(stageEditor)
		{
			stageEditor.ResetTable();
		}


		receiveClicks = true;
	}

	public virtual void SendCombinationExample(params object[] _params)
	{
		string id  				= Convert.ToString(_params[0]);
		Texture2D image  		= _params[1] as Texture2D;


		// Storing the rendered example image is what lets SetCurrentCombination accept answers,
		// since DoShowQuestion clears it to null; the window is shown again if it is hidden or
		// fading out.
		if(windowQuiz)
		{
			(windowQuiz as WindowTangram).SetImage(image);

			if(!windowQuiz.enabled || windowQuiz.GetFadingState() == GUIFadingState.FadingOut)
			{
				windowQuiz.Show();
			}
		}
	}

	public virtual IEnumerator SetCurrentCombination(params object[] _params)
	{
		if(isActive && receiveClicks)
		{
			string currentCombination  = Convert.ToString(_params[0]);

			// Answers sent before the example image arrives are ignored, and a wrong one leaves
			// receiveClicks set so the player can keep trying.
			if(windowQuiz != null && (windowQuiz as WindowTangram).image != null &&  combinationData.Length > 0 && CombinationIsValid(currentCombination))
			{
				receiveClicks = false;

				yield return new WaitForSeconds(1f);
				DoRight();
			}
		}
	}

	public virtual bool CombinationIsValid(string currentCombination)
	{
		bool currentIsValid = false;

		// In the Double branch the Substring calls read up to index 9, so strings shorter than
		// nine characters throw there.
		string combination = combinationData[combinationData.Length - 1].name;


		if(combination == currentCombination)
		{
			currentIsValid = true;
		}
		else if(gameType == LogicTangramType.Double)
		{
			// Target with an empty first row: the player's cells 0–5 must equal the target's cells
			// 3–8, so the shape placed one row higher counts. E.g. target 000123451 accepts 123451
			// followed by any three digits.
			if(combination.Substring(0, 3) == "000")
			{
				if(combination.Substring(3, 6) == currentCombination.Substring(0, 6))
				{
					currentIsValid = true;
				}
			}
			else if(combination.Substring(6, 3) == "000")
			{
				// Target with an empty last row: the shape one row lower counts, with the target's
				// cells 0–5 matching the player's cells 3–8.
				if(combination.Substring(0, 6) == currentCombination.Substring(3, 6))
				{
					currentIsValid = true;
				}
			}
			else if(combination == DoubleMirror(currentCombination))
			{
				// Any other Double target must equal the player's grid flipped top-to-bottom.
				currentIsValid = true;
			}
		}
		else if(gameType == LogicTangramType.Quad)
		{
			// Quad games compare against the player's grid transposed by QuadMirror.
			if(combination == QuadMirror(currentCombination))
			{
				currentIsValid = true;
			}
		}


		return currentIsValid;
	}

	public virtual string QuadMirror(string combination)
	{
		int i = 0;


		string[] newArray = new string[combination.Length];


		// Quad mirror procedure:
		for(i = 0; i < combination.Length; i++)
		{
			// Cells 1↔3, 2↔6 and 5↔7 swap in the row-major 3×3 grid, a transpose about the 0-4-8
			// diagonal, while codes 2 and 4 trade places. E.g. 120000000: cell 0 keeps 1, and cell
			// 1's 2 lands in cell 3 as 4, giving 100400000.
			int newIndex 		= GetQuadMirrorIndex(i);
			string newValue 	= GetQuadMirrorValue(combination, i);

			newArray[newIndex] 	= newValue;
		}
		for(i = 0; i < newArray.Length; i++)
		{
			if(string.IsNullOrEmpty(newArray[i]) || (newArray[i].Length == 0))
			{
				newArray[i] = combination.Substring(i, 1);;
			}
		}


		string newCombination = "";

		for(i = 0; i < newArray.Length; i++)
		{
			newCombination += newArray[i];
		}


		return newCombination;
	}

	public virtual string GetQuadMirrorValue(string combination, int i)
	{
		// Codes 1, 3 and 5 stay; any character outside 1–5, including 0, becomes 0.
		string value = "0";


		if(combination[i] == '1')
		{
			value = "1";
		}
		else if(combination[i] == '2')
		{
			value = "4";
		}
		else if(combination[i] == '3')
		{
			value = "3";
		}
		else if(combination[i] == '4')
		{
			value = "2";
		}
		else if(combination[i] == '5')
		{
			value = "5";
		}


		return value;
	}

	public virtual int GetQuadMirrorIndex(int index)
	{
		// Quad mirror procedure:
		if(index == 1)
		{
			index = 3;
		}
		else if(index == 3)
		{
			index = 1;
		}
		else if(index == 2)
		{
			index = 6;
		}
		else if(index == 6)
		{
			index = 2;
		}
		else if(index == 5)
		{
			index = 7;
		}
		else if(index == 7)
		{
			index = 5;
		}


		return index;
	}


	public virtual string DoubleMirror(string combination)
	{
		int i;


		// Double mirror procedure:
		string[] newArray = new string[combination.Length];
		for(i = 0; i < combination.Length; i++)
		{
			// Row 0 (cells 0–2) and row 2 (cells 6–8) swap, and codes map 1↔4 and 2↔3, with 5
			// staying and every other character becoming 0. E.g. 123000000 becomes 000000432.
			int newIndex = GetDoubleMirrorIndex(i);
			newArray[newIndex] = GetDoubleMirrorValue(combination, i);
		}
		for(i = 0; i < newArray.Length; i++)
		{
			if(string.IsNullOrEmpty(newArray[i]) || (newArray[i] != null && newArray[i].Length == 0))
			{
				newArray[i] = combination.Substring(i, 1);
			}
		}


		string newCombination = "";

		for(i = 0; i < newArray.Length; i++)
		{
			newCombination += newArray[i];
		}


		return newCombination;
	}

	public virtual string GetDoubleMirrorValue(string combination, int i)
	{
		string value = "0";


		// Double mirror procedure 2:
		if(combination[i] == '5')
		{
			value = "5";
		}
		else if(combination[i] == '1')
		{
			value = "4";
		}
		else if(combination[i] == '4')
		{
			value = "1";
		}
		else if(combination[i] == '2')
		{
			value = "3";
		}
		else if(combination[i] == '3')
		{
			value = "2";
		}


		return value;
	}

	public virtual int GetDoubleMirrorIndex(int index)
	{
		// Double mirror procedure 1:
		if(index == 0)
		{
			index = 6;
		}
		else if(index == 6)
		{
			index = 0;
		}

		else if(index == 1)
		{
			index = 7;
		}
		else if(index == 7)
		{
			index = 1;
		}

		else if(index == 2)
		{
			index = 8;
		}
		else if(index == 8)
		{
			index = 2;
		}


		return index;
	}

	// Update is called once per frame
	public override void Update () 
	{
		base.Update();
	}


	public virtual void GetReferences()
	{
		stageEditor = GameObject.FindObjectOfType<TangramStageEditor>();
	}
		
	public virtual void AddCombinationData(string id)
	{
		LogicTangramCombinationData newCombinationData 	 = new LogicTangramCombinationData();
		newCombinationData.name 						 = id;

		// Concat builds a new array with the id last, which makes it the target CombinationIsValid
		// checks.
		combinationData = combinationData.Concat(new LogicTangramCombinationData[]{newCombinationData}).ToArray();


		// Start shooting for a combination:
		if(stageEditor)
		{
			LogicTangramRenderAlign newRender = renderAlign;
			// The renderAlign field is overridden here: each shot is Normal or Slanted with even
			// odds.
			if(UnityEngine.Random.Range(0f, 1f) < 0.5f)
			{
				newRender = LogicTangramRenderAlign.Normal;
			}
			else
			{
				newRender = LogicTangramRenderAlign.Slanted;
			}
				
			StartCoroutine(stageEditor.DoShoot(id, newRender, gameType));
		}
	}


	public override void ResetLogic()
	{
		base.ResetLogic();


	}

	public override void ResetData()
	{
		base.ResetData();


		combinationData			= new LogicTangramCombinationData[0];		
	}

	public override void ResetWindows()
	{
		base.ResetWindows();

		ResetWindowQuiz();
	}

	public override void ResetWindowQuiz()
	{
		if(windowQuiz)
		{
			windowQuiz.SetQuestion("");
			windowQuiz.ClearAnswers();

			windowQuiz.SetScores(0, 0, 0, 0);
			windowQuiz.Hide();
		}
	}


	public override void DoGetCurrentQuestion()
	{
	}

	public override void DoStartCurrentQuestion()
	{
		base.DoStartCurrentQuestion();

		DoShowQuestion();
	}

	public override void DoShowQuestion()
	{
		if(windowQuiz && gotNodes)
		{
			string isQuestion = "";

			// The question text is the kerdes attribute of the question set node, and stays empty
			// when that attribute is absent.
			if(allNodes.HasAttribute("kerdes"))
			{
				isQuestion += allNodes.attributes["kerdes"];
			}


			// Question is at asked index:
			windowQuiz.SetQuestion(isQuestion, true);		
			(windowQuiz as WindowTangram).SetImage((Texture2D)null);
			windowQuiz.ClearAnswers();


			// Set tangram combination:
			if(currentNode != null)
			{
				// A node's nolang_id gives a fixed target; otherwise a random one is made. Each
				// call appends a target and starts a new shot, including reshows from
				// OnLanguageChanged.
				if(currentNode.HasAttribute("nolang_id"))
				{
					AddCombinationData(currentNode.attributes["nolang_id"]);
				}

				if(currentNode.HasAttribute("nolang_difficulty"))
				{
				}
			}
			else
			{
				AddCombinationData(GetRandomCombination());
			}


			DoShowScore();
		}


		// Feedback preparing call:
		if(feedback)
		{
			feedback.PrepareFeedback();
		}
	}

	public override void DoShowScore()
	{		
		if(windowQuiz)
		{
			windowQuiz.SetScores(Mathf.FloorToInt(logicControl.scores.scoreRight), Mathf.FloorToInt(logicControl.scores.scoreWrong), Mathf.FloorToInt((float)logicControl.scores.current), Mathf.FloorToInt((float)logicControl.scores.maxQuestion));
		}
	}


	public override void OnLanguageChanged()
	{
		base.OnLanguageChanged();


		if(isActive && windowQuiz && windowQuiz.enabled)
		{
			DoShowQuestion();
		}
	}
		
	public virtual string GetRandomCombination()
	{
		int i = 0;


		string combination = "000000000";
		int j = 0;
		// The all-zero seed forces at least one draw. Nine digits 0–5 are drawn (Range's int
		// maximum is exclusive) and redrawn while any three adjacent cells are 0, at most 100
		// times, so 000 can survive the cap.
		while(combination.IndexOf("000") > -1 && j < 100)
		{
			combination = "";
			for(i = 0; i < 9; i++)
			{
				int newValue = UnityEngine.Random.Range(0, 6);
				combination += newValue;
			}
			j++;
		}


		return combination;
	}
}
