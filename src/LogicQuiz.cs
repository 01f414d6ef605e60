/*
 * Drives a quiz window from node data. Entering the logic hands the window to logicControl, and
 * starting a question runs a coroutine that builds the question text, answers and correct marks
 * from node attributes, then shows scores, the explanation and feedback. Right and wrong results
 * refresh the score display while the logic is active. Debug mode stops the running logic, loads
 * every question and puts the window in inspector mode. Update then fills a browsing list once,
 * and the Next and Previous buttons step through the questions one index at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class LogicQuiz : Logic
{
	
	/// <summary>
	/// When unset, window display is skipped, but scores are still raised as an event and feedback
	/// is still prepared.
	/// </summary>
	public WindowQuiz windowQuiz;
	
	protected bool debugLogicWindow;
	
	/// <summary>
	/// Makes SetInspectorWindowQuestions run once per stretch of inspector mode; cleared when that
	/// mode ends or the language changes.
	/// </summary>
	protected bool inspectorWindowQuestionsSet;
	/// <summary>
	/// Zero-based index into allNodes.children for inspector browsing; Next and Previous clamp it
	/// to that range.
	/// </summary>
	protected int inspectorWindowQuestionIndex;
	
	/// <summary>
	/// When true, the question text gets a newline before and after it.
	/// </summary>
	protected bool useVerticalSpace = false;
	
	public override void Awake()
	{
		if (windowQuiz)
		{
			// The exact runtime type name is compared, so subclasses other than these two do not
			// register themselves with the window here.
			if (this.GetType().ToString() == "LogicQuiz" || this.GetType().ToString() == "LogicQuizTemplateEvent")
			{
				windowQuiz.SetLogicQuizObject(gameObject);
				
				windowQuiz.SetDefaultLogic(true);
			}
		}
	
		base.Awake();
	}
	
	public override void Start()
	{
		base.Start();
	}
	
	public override void Update()
	{
		base.Update();
		
		if (windowQuiz)
		{
			if (allNodes != null)
			{
				// Pushed every frame so the window follows changes in the number of child nodes.
				windowQuiz.SetQuestionCount(allNodes.children.Length);
			}
			
			if (windowQuiz.IsInspectorWindow())
			{
				if (!inspectorWindowQuestionsSet)
				{
					SetInspectorWindowQuestions();
					
					inspectorWindowQuestionsSet = true;
				}
			}
			else
			{
				inspectorWindowQuestionsSet = false;
			}
		}
	}
	

	public virtual void SetInspectorWindowQuestions()
	{
		int i = 0;
		
		// Filled with "0" to "n-1" for browsing; with 3 children the ids are "0","1","2", so
		// HasNextQuestion gives 3 > 3, false, and HasPreviousQuestion gives 3 > 1, true.
		hasGivenIds = new string[0];
		
		for (i = 0; i < allNodes.children.Length; i++)
		{
			hasGivenIds = hasGivenIds.Concat(new string[] { "" + i }).ToArray();
		}
		
		inspectorWindowQuestionIndex = 0;
			
		InspectorWindowUpdate();
	}
	
	public override void ResetLogic()
	{
		base.ResetLogic();
		
		DebugLogicWindow(false);
	}
	
	public override void ResetData()
	{
		base.ResetData();
	}
	
	public override void ResetWindows()
	{
		base.ResetWindows();
	
		// Runs after the base reset, then clears the question, answers and scores and hides the
		// window.
		ResetWindowQuiz();
	}

	public virtual void ResetWindowQuiz()
	{
		if (windowQuiz)
		{
			windowQuiz.SetQuestion("");
			
			windowQuiz.ClearAnswers();
			
			windowQuiz.SetScores(0, 0, 0, 0);
			
			windowQuiz.Hide();
		}
	}
	
	public override void DoEnterLogic(bool needReset = true)
	{
		// Raised before base.DoEnterLogic, with a one-element array holding null.
		kService.events.DoCustomEvent("OnEnterLogic", new object[1]);

		base.DoEnterLogic(needReset);
		
		// !!! specialized windowQuiz
		if (logicControl != null)
		{
			logicControl.SetWindowQuiz(windowQuiz);
		}
	}
	
	public override void DoContinueLogic()
	{
		base.DoContinueLogic();
	}
	
	public override void DoExitLogic(bool needReset = true)
	{
		// With needReset false only this flag changes, so the window keeps its state.
		isActive = false;
	
		if (needReset)
		{
			if (windowQuiz)
			{
				windowQuiz.SetButtonState(QuizButtonState.None);
			}
			
			// ResetLogic also turns the debug window off, which hides the quiz window.
			ResetLogic();
		}
	}
	
	public override void DoGetCurrentQuestion()
	{
		base.DoGetCurrentQuestion();
	}
	
	public override void DoStartCurrentQuestion()
	{
		base.DoStartCurrentQuestion();
	
		if (allNodes != null && currentNode != null)
		{
			DoShowQuestion();
		}
	}
	
	public virtual void DoStartQueue()
	{
		logicControl.DoStartQueue();
	}
	
	public override void DoRight()
	{
		base.DoRight();
		
		if (isActive)
		{
			DoShowScore();
		}
	}
	
	public override void DoWrong()
	{
		base.DoWrong();
		
		if (isActive)
		{
			DoShowScore();
		}
	}
	
	public virtual void ObjectClick(GameObject objectReference)
	{
		if (isActive)
		{
			print("click: " + objectReference.name);
		}
		else
		{
			Debug.LogWarning("ObjectClick() called on inactive logic");
		}
	}
	
	public virtual void DoShowQuestionWithoutShuffle()
	{
		StartCoroutine(DoShowQuestion(0));
	}

	public virtual void DoShowQuestion()
	{
		// 25 is handed to ShuffleAnswers; DoShowQuestionWithoutShuffle passes 0, which skips
		// shuffling.
		StartCoroutine(DoShowQuestion(25));
	}
	
	public virtual IEnumerator DoShowQuestion(int shuffle)
	{
		string feedbackId = "";
		
		// Polls every half second and logs on each poll; the coroutine keeps waiting for as long
		// as currentNode stays null.
		while (currentNode == null)
		{
			yield return new WaitForSeconds(0.5f);
		
			Debug.Log("!currentNode");
		}
	
		if (windowQuiz && gotNodes && currentNode != null)
		{
			string qID = "";
		
			// The question is the set-level text followed by the node's own text; either may be
			// missing.
			if (allNodes.HasAttribute("kerdes"))
			{
				qID += allNodes.attributes["kerdes"];
			}
			
			if (currentNode.HasAttribute("kerdes"))
			{
				qID += currentNode.attributes["kerdes"];
			}

			windowQuiz.SetQuestion((useVerticalSpace ? "\n" : "") + qID + (useVerticalSpace ? "\n" : ""));
			
			windowQuiz.ClearAnswers();
			
			if (currentNode.HasAttribute("nolang_helyes"))
			{
				// "1,3" gives {1,3}; a part that is not a number makes Convert.ToInt32 throw.
				string[] correctAnswers = currentNode.attributes["nolang_helyes"].Split(","[0]);
				int[] correctAnswersInt = new int[correctAnswers.Length];
				
				for (int i = 0; i < correctAnswers.Length; i++)
				{
					correctAnswersInt[i] = Convert.ToInt32(correctAnswers[i]);
				}
				
				int answerCount = 0;
				// Answers are numbered from 1 and read until the first missing number, at most 99,
				// and only when correct answers are listed.
				for (int i = 1; i <= 99; i++)
				{
					string answerIndex = "valasz" + i;
					
					if (currentNode.HasAttribute(answerIndex))
					{
						string answerText = currentNode.attributes[answerIndex];
						
						if (!String.IsNullOrEmpty(answerText) && answerText.Trim() != "")
						{
							// Compares the attribute number: with answer 2 blank and "3" listed,
							// answer 3 becomes window answer 1.
							bool correct = Array.IndexOf(correctAnswersInt, i) > -1;
							
							windowQuiz.AddAnswer(answerText);
							
							if (correct)
							{
								// The window's answer index is zero-based and counts only the
								// answers added, so blank answers are not counted.
								windowQuiz.SetCorrectAnswer(answerCount);
							}
							answerCount++;
						}
					}
					else
					{
						break;
					}
				}
			}

			if (shuffle > 0)
			{
				// Runs after the correct answers are marked.
				windowQuiz.ShuffleAnswers(shuffle);
			}
			
			DoShowScore();
			
			// Show is called only when the window is disabled or fading out.
			if (!windowQuiz.enabled || windowQuiz.GetFadingState() == GUIFadingState.FadingOut)
			{
				windowQuiz.Show();
			}
			
			if (currentNode.HasAttribute("nolang_feedback"))
			{
				feedbackId = currentNode.attributes["nolang_feedback"];
			}
			
			if (currentNode.HasAttribute("explanation"))
			{
				if (logicControl != null)
				{
					// These stay raised after the question.
					logicControl.maxWrongScore = 99999;
					logicControl.autoContinueTime = 99999;
				}
			
				windowQuiz.SetExplanation(currentNode.attributes["explanation"]);
			}
			else
			{
				windowQuiz.SetExplanation("");
			}
		}
		
		// Runs even without a window; a found feedback id is passed on, otherwise the default is
		// used.
		if (feedback)
		{
			if (kUtils.StringEmpty(feedbackId))
			{
				feedback.PrepareFeedback();
			}
			else
			{
				feedback.PrepareFeedback(feedbackId);
			}
		}
	}
	
	public virtual void DoShowScore()
	{
		// Float scores are floored, so 2.7 becomes 2.
		int sr = Mathf.FloorToInt(logicControl.scores.scoreRight);
		int sw = Mathf.FloorToInt(logicControl.scores.scoreWrong);
		int cur = Mathf.FloorToInt(logicControl.scores.current);
		int max = Mathf.FloorToInt(logicControl.scores.maxQuestion);
		
		kService.events.DoCustomEvent("OnQuizShowScore", new object[] { sr, sw, cur, max });

		if (windowQuiz)
		{
			windowQuiz.SetScores(sr, sw, cur, max);
		}
	}
	
	public override void OnLanguageChanged()
	{
		base.OnLanguageChanged();
		
		// Forces the inspector list to rebuild; an active, visible quiz redraws its question,
		// shuffled.
		inspectorWindowQuestionsSet = false;
		
		SendQuizItems(true);
		
		if (isActive)
		{
			if (windowQuiz)
			{
				if (windowQuiz.enabled)
				{
					DoShowQuestion();
				}
			}
		}
	}

	// -----------------------------------------------------------------------------------

	public virtual bool IsDebugLogicWindow()
	{
		return debugLogicWindow;
	}
	
	public virtual void EnableDebugLogicWindow()
	{
		DebugLogicWindow(true);
	}
	
	public virtual void DisableDebugLogicWindow()
	{
		DebugLogicWindow(false);
	}
	
	public virtual void DebugLogicWindow() // !!! use as 'SendMessage'
	{
		DebugLogicWindow(true);
	}
	
	public virtual void DebugLogicWindow(bool debug)
	{
		if (windowQuiz)
		{
			if (debug)
			{
				// Stops and resets the running quiz before loading every question for browsing.
				DoBreakLogic();
				
				ResetData();
			
				logicControl.ResetScores();
			
				windowQuiz.Show();
				windowQuiz.SetButtonsEnabled(false);
				
				debugLogicWindow = true;
			
				DoGetQuestions();
				
				// Set after DoGetQuestions, since it reads the loaded node count.
				logicControl.scores.maxQuestion = allNodes.children.Length;
			}
			else
			{
				windowQuiz.Hide();
				
				windowQuiz.SetButtonsEnabled(true);
				
				debugLogicWindow = false;
			}
			
			// Update reads this mode to build the browsing list.
			windowQuiz.SetInspectorWindow(debug);
		}
	}
	
	public virtual bool HasNextQuestion()
	{
		return allNodes.children.Length > hasGivenIds.Length;
	}
	
	public virtual bool HasPreviousQuestion()
	{
		return hasGivenIds.Length > 1;
	}
	
	public virtual void InspectorWindowUpdate()
	{
		// The index must lie within allNodes.children.
		currentNode = allNodes.children[inspectorWindowQuestionIndex];
		
		windowQuiz.SetCurrentQuestionNum(inspectorWindowQuestionIndex + 1);
		
		// Stored as the zero-based index, while the window shows it plus one.
		logicControl.scores.current = inspectorWindowQuestionIndex;
			
		StartCoroutine(DoShowQuestion(0));
	}
	
	public virtual void ButtonClickNext()
	{
		inspectorWindowQuestionIndex++;

		if (inspectorWindowQuestionIndex >= allNodes.children.Length)
		{
			// Next on the last question stays there and redraws it.
			inspectorWindowQuestionIndex = allNodes.children.Length - 1;
		}
	
		InspectorWindowUpdate();
	}
	
	public virtual void ButtonClickPrevious()
	{
		inspectorWindowQuestionIndex--;

		if (inspectorWindowQuestionIndex < 0)
		{
			inspectorWindowQuestionIndex = 0;
		}
		
		InspectorWindowUpdate();
	}
	

	public virtual void OnGUI()
	{
	}
	
	protected override void SendQuizItems(bool updateButton)
	{
		base.SendQuizItems(updateButton);

		if (windowQuiz != null)
		{
			windowQuiz.SetQuizItems(quizItems);
		
			if (quizItems.Length > 0)
			{
				// Board game items are sent only when the list is not empty.
				windowQuiz.SetBoardGameQuizItems(quizItems, updateButton);
			}
		}
	}
}
