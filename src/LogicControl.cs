/*
 * Runs a set of Logic components as a quiz, either one logic picked by index or a queue of logic
 * indices read from a comma-separated string. Awake stores the inspector values and sizes the
 * per-logic flags. Update watches for inspector changes to logicIndex and startOption. After
 * OnReady it retries the logic reset and the data-loaded check each frame, then auto-starts once
 * and fires the timed auto-continue. DoNext moves scores.current through gameQueueArray,
 * continuing or entering the logic at each step, and DoEndQueue exits and shows the totals in the
 * preferred or default quiz window.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
		
[Serializable]
public class LogicControl : MonoBehaviour
{
	public static string version = "1.0.6";
	
	/// <summary>
	/// Seconds between DoWhatNext arming the timer on a wrong answer and Update calling DoNext.
	/// </summary>
	public float autoContinueTime = 2f;
	
	/// <summary>
	/// Logic indices separated by commas; entries that do not parse, or are negative, are dropped,
	/// so "0,2,x,1" becomes [0,2,1].
	/// </summary>
	public string gameQueue = "0,0,0,0,0";
	public Logic[] logics = new Logic[0];
	public int maxWrongScore = 5;
	
	/// <summary>
	/// Parsed queue; each entry indexes logics and scores.current indexes this array.
	/// </summary>
	private int[] gameQueueArray = new int[0];
	
	private bool[] logicsLoaded = new bool[0];
	
	/// <summary>
	/// Set once per logic by ResetLogicAtStart, so a retry on a later frame skips logics already
	/// reset.
	/// </summary>
	private bool[] logicsReseted = new bool[0];

	/// <summary>
	/// Set by AllDataLoaded for each logic up to the first one whose data is not loaded.
	/// </summary>
	private bool[] logicsDataLoaded = new bool[0];
	
	[HideInInspector]
	public string additionalProperties;
	
	public bool testMode;
	
	public WindowQuiz windowQuiz;
	public WindowEvaluate windowEvaluate;
	
	public int logicIndex;
	
	public StartOption startOption;
	
	[HideInInspector]
	public Scores scores;
	
	// -----------------------------------------------
	
	private int lastLogicIndex;
	
	/// <summary>
	/// Compared with logicIndex and startOption in Update to detect changes; each handler writes
	/// them back so a change fires once.
	/// </summary>
	private StartOption lastStartOption;
	
	/// <summary>
	/// Set only by OnReady; Update starts the reset and data checks only after that.
	/// </summary>
	private bool ready;
	/// <summary>
	/// dataLoaded and logicReset latch true once their checks succeed.
	/// </summary>
	private bool dataLoaded;
	private bool logicReset;
	/// <summary>
	/// Makes the auto-start in Update run only once.
	/// </summary>
	private bool logicAutoStart;
	
	private bool gameQueueStarted;
	
	/// <summary>
	/// Zero means the auto-continue timer is not armed; Update requires it to be above zero.
	/// </summary>
	private float startTimeContinue;
	
	private bool autoContinue;
	
	// !!! ontop of the existing windowQuiz
	// ex.: screen click window (only show upon correct answer)
	private WindowQuiz preferredWindowQuiz;
	
	public virtual void Awake()
	{
		// Storing startOption in lastStartOption and then clearing startOption means the first
		// Update sees a difference whenever the inspector value was not None.
		lastLogicIndex = logicIndex;
		lastStartOption = startOption;
		
		gameQueueArray = GameQueueStringToArray(gameQueue);
		
		logicsLoaded = new bool[logics.Length];
		
		logicsReseted = new bool[logics.Length];
		
		logicsDataLoaded = new bool[logics.Length];
		
		startOption = StartOption.None;
		
		if (!windowQuiz)
		{
			windowQuiz = FindObjectOfType<WindowQuiz>();
		}
		
		// The image copy below runs only when windowEvaluate had to be found by scene search, and
		// fills only empty image arrays on the quiz window.
		if (!windowEvaluate)
		{
			windowEvaluate = FindObjectOfType<WindowEvaluate>();
			
			if (windowQuiz && windowEvaluate)
			{
				if (windowQuiz.imagesExcellent.Length == 0)
				{
					windowQuiz.imagesExcellent = windowEvaluate.imagesExcellent;
				}
					
				if (windowQuiz.imagesRight.Length == 0)
				{
					windowQuiz.imagesRight = windowEvaluate.imagesRight;
				}
			}
		}
		
		// Needs logicsLoaded to be sized already, so it must follow the allocations above.
		GetLogicScripts();
	}
	
	public virtual void Start()
	{
		// Each entry must be non-null here, because there is no null check.
		for (int i = 0; i < logics.Length; i++)
		{
			logics[i].SetLogicControl(this);
		}
	}
	
	/// <summary>
	/// Replaces each logic reference with the first component on its GameObject that is not a
	/// Transform, cast to Logic; if that component is not a Logic, the cast stores null.
	/// </summary>
	public virtual void GetLogicScripts()
	{
		for (int i = 0; i < logics.Length; i++)
		{
			if (logics[i])
			{
				Component[] components = logics[i].GetComponents<Component>();
				
				for (int c = 0; c < components.Length; c++)
				{
					if (!(components[c] is Transform))
					{
						logics[i] = logics[i].GetComponent(components[c].GetType()) as Logic;
						
						logicsLoaded[i] = true;
						
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Swaps the entry whose GameObject is objectReference for that object's component of the given
	/// type; only the first match changes.
	/// </summary>
	public virtual void SetLogicScript(GameObject objectReference, Type type)
	{
		for (int i = 0; i < logics.Length; i++)
		{
			if (logics[i] && objectReference == logics[i].gameObject)
			{
				logics[i] = logics[i].GetComponent(type) as Logic;
						
				logicsLoaded[i] = true;
						
				break;
			}
		}
	}
	
	/// <summary>
	/// Returns false at the first logic that is not yet reset and is null or has no data loaded.
	/// Update calls it every frame until it returns true. Only then does it clear the queue flag
	/// and reset scores, buttons and windows.
	/// </summary>
	public virtual bool ResetLogicAtStart()
	{
		for (int i = 0; i < logics.Length; i++)
		{
			if (logicsReseted[i])
			{
				continue;
			}
			else if (logics[i] && logics[i].IsDataLoaded())
			{
				logics[i].ResetLogicAtStart();
				
				logicsReseted[i] = true;
			}
			else
			{
				return false;
			}
		}
		
		gameQueueStarted = false;
		
		ResetScores();
		
		ResetButtons();
		
		ResetWindows();
		
		return true;
	}

	public virtual void ResetScores()
	{
		scores.ResetScores();
	}
	
	public virtual void ResetButtons()
	{
		ResetNextButton();
	}
	
	/// <summary>
	/// A zero start time and a false flag together disarm the auto-continue timer.
	/// </summary>
	public virtual void ResetNextButton()
	{
		startTimeContinue = 0f;
	
		autoContinue = false;
	}

	public virtual void ResetWindows()
	{
		ResetWindowQuiz();
	}
	
	/// <summary>
	/// DoEndQueue shows scores in this window instead of windowQuiz; passing null restores the
	/// fallback.
	/// </summary>
	public void SetWindowQuiz(WindowQuiz _windowQuiz)
	{
		preferredWindowQuiz = _windowQuiz;
	}
	
	public virtual void ResetWindowQuiz()
	{
		for (int i = 0; i < logics.Length; i++)
		{
			logics[i].ResetWindows();
		}
	}
	
	/// <summary>
	/// Matches the exact runtime type, not subclasses, and returns the first hit or null.
	/// </summary>
	public virtual object GetLogicByType(Type type)
	{
		object returnValue = null;
			
		for (int i = 0; i < logics.Length; i++)
		{
			if (type == logics[i].GetType())
			{
				returnValue = logics[i];
				
				break;
			}
		}
		
		return returnValue;
	}
	
	/// <summary>
	/// Same exact-type match as GetLogicByType, returning -1 when nothing matches.
	/// </summary>
	public virtual int GetLogicIndexByType(Type type)
	{
		int returnValue = -1;
			
		for (int i = 0; i < logics.Length; i++)
		{
			if (type == logics[i].GetType())
			{
				returnValue = i;
				
				break;
			}
		}
		
		return returnValue;
	}
	
	/// <summary>
	/// Compares with the GameObject name and skips null entries.
	/// </summary>
	public virtual object GetLogicByName(string logicName)
	{
		object returnValue = null;
			
		for (int i = 0; i < logics.Length; i++)
		{
			if (logics[i] && logicName == logics[i].name)
			{
				returnValue = logics[i];
				
				break;
			}
		}
		
		return returnValue;
	}
	
	public virtual int GetLogicIndexByName(string logicName)
	{
		int returnValue = -1;
			
		for (int i = 0; i < logics.Length; i++)
		{
			if (logics[i] && logicName == logics[i].name)
			{
				returnValue = i;
				
				break;
			}
		}
		
		return returnValue;
	}
	
	public virtual Logic GetCurrentLogic()
	{
		// logicIndex is not bounds-checked here.
		return logics[logicIndex];
	}
	
	public virtual Logic GetCurrentLogicObject()
	{
		return logics[logicIndex];
	}
	
	/// <summary>
	/// Stops at the first logic without loaded data, so only the entries before it get their flag
	/// set.
	/// </summary>
	public virtual bool AllDataLoaded()
	{
		for (int i = 0; i < logics.Length; i++)
		{
			if (!logics[i].IsDataLoaded())
			{
				return false;
			}
			
			logicsDataLoaded[i] = true;
		}
		
		return true;
	}
	
	public virtual int[] GameQueueStringToArray(string queue)
	{
		int[] returnValue = new int[0];
		// Splits on the comma character.
		string[] queueArray = queue.Split(","[0]);
		
		for (int i = 0; i < queueArray.Length; i++)
		{
			int itemValue = TryParseInt(queueArray[i]);
			
			if (itemValue > -1)
			{
				returnValue = returnValue.Concat(new int[] { itemValue }).ToArray();
			}
		}
		
		return returnValue;
	}
	
	/// <summary>
	/// Returns -1 on any parse failure, so a literal negative value cannot be told apart from bad
	/// input.
	/// </summary>
	public virtual int TryParseInt(string s)
	{
		int returnValue = -1;
		
		try
		{
			returnValue = Convert.ToInt32(s.Trim());
		}
		catch (Exception)
		{
			returnValue = -1;
		}
		
		return returnValue;
	}
	
	public virtual bool IsIntInArray(int _int, int[] _array)
	{
		bool returnValue = false;
		
		for (int i = 0; i < _array.Length; i++)
		{
			if (_array[i] == _int)
			{
				returnValue = true;
				break;
			}
		}
		
		return returnValue;
	}
	
	public virtual void Update()
	{
		// DoEnterLogic sets lastLogicIndex to the new index, so this fires once per change.
		if (lastLogicIndex != logicIndex) // logic index changed in the inspector
		{
			gameQueueStarted = false;
			
			DoEnterLogic();
		}
		
		if (lastStartOption != startOption) // start option changed in the inspector
		{
			if (startOption == StartOption.StartLogicByIndex)
			{
				DoStartLogicByIndex(logicIndex);
			}
			else if (startOption == StartOption.StartGameQueue)
			{
				DoStartQueue();
			}
			else
			{
				// Any other start option exits every active logic.
				DoExitLogic();
			}
			
			lastStartOption = startOption;
		}
		
		if (ready)
		{
			if (!logicReset) { logicReset = ResetLogicAtStart(); }
			if (!dataLoaded) { dataLoaded = AllDataLoaded(); }
		}
		
		// Enters without exiting the previous logic, since nothing has run yet.
		if (!logicAutoStart && dataLoaded && logicReset)
		{
			if (startOption == StartOption.StartLogicByIndex)
			{
				DoEnterLogic(true, false);
			}
			else if (startOption == StartOption.StartGameQueue)
			{
				DoStartQueue();
			}
			
			logicAutoStart = true;
		}
		
		// If autoContinueTime is 2 and the timer was armed at 10.0, DoNext runs on the first frame
		// where Time.time is at least 12.0.
		if (autoContinue)
		{
			if (Time.time - startTimeContinue >= autoContinueTime && startTimeContinue > 0f)
			{
				startTimeContinue = 0f;
				
				DoNext();
			}
		}
	}
	
	public virtual void DebugLogicWindow()
	{
		DebugLogicWindow(logicIndex);
	}
	
	public virtual void DebugLogicWindow(int index)
	{
		// Out-of-range indices are ignored; the call reaches the logic through SendMessage by
		// method name.
		if (index < logics.Length && index >= 0)
		{
			logics[index].SendMessage("DebugLogicWindow");
		}
	}
	
	/// <summary>
	/// Clamps logicIndex and lastLogicIndex into 0 to Length-1 before exiting the previous logic;
	/// with 3 logics, a logicIndex of 5 becomes 2. The index argument itself is not clamped.
	/// </summary>
	public virtual void DoEnterLogic(int index, bool needReset = true, bool exitFromLast = true)
	{
		if (logicIndex < 0)
		{
			logicIndex = 0;
		}

		if (lastLogicIndex < 0)
		{
			lastLogicIndex = 0;
		}
		
		if (logicIndex >= logics.Length)
		{
			logicIndex = logics.Length - 1;
		}

		if (lastLogicIndex >= logics.Length)
		{
			lastLogicIndex = logics.Length - 1;
		}
		
		if (exitFromLast)
		{
			// Re-entering the same logic exits it without a reset.
			if (lastLogicIndex == logicIndex)
			{
				logics[lastLogicIndex].DoExitLogic(false);
			}
			else
			{
				logics[lastLogicIndex].DoExitLogic();
			}
		}
		
		logicIndex = index;
		
		lastLogicIndex = index;
		
		logics[index].DoEnterLogic(needReset);
	}
	
	public virtual void DoEnterLogic(bool needReset, bool exitFromLast = true)
	{
		DoEnterLogic(logicIndex, needReset, exitFromLast);
	}
	
	public virtual void DoEnterLogic()
	{
		DoEnterLogic(logicIndex);
	}
	
	/// <summary>
	/// After the exit, a reset also clears windows, buttons and scores.
	/// </summary>
	public virtual void DoExitLogic(int index, bool needReset)
	{
		logics[index].DoExitLogic(needReset);
		
		if (needReset)
		{
			ResetWindows();
			ResetButtons();
			ResetScores();
		}
	}
	
	public virtual void DoExitLogic(int index)
	{
		DoExitLogic(index, true);
	}
	
	public virtual void DoExitLogic()
	{
		for (int i = 0; i < logics.Length; i++)
		{
			if (logics[i] && logics[i].IsActive()) // safe check
			{
				DoExitLogic(i);
			}
		}
	}
	
	public virtual void DoBreakLogic(int index)
	{
		logics[index].DoBreakLogic();
	}
	
	public virtual void DoContinueLogic(int index)
	{
		logics[index].DoContinueLogic();
	}
	
	/// <summary>
	/// Resets the logics and this control, then rebuilds the queue, sets maxQuestion to its length
	/// and enters the logic at scores.current. The emptiness check uses the array built earlier, in
	/// Awake or a previous run.
	/// </summary>
	public virtual void DoStartQueue()
	{
	
		int i = 0;
	
		ResetLogicAtStart();
	
		if (gameQueueArray.Length != 0)
		{
			ResetScores();
			
			ResetButtons();
			
			ResetWindows();
			
			// In test mode the queue holds each distinct index in first-seen order, repeated once
			// per child of its XML node. For "1,0,1", with 3 children for logic 1 and 2 for logic
			// 0, the queue becomes [1,1,1,0,0].
			if (testMode)
			{
				int[] usedArray = new int[0];
				
				gameQueueArray = GameQueueStringToArray(gameQueue);
				
				for (i = 0; i < gameQueueArray.Length; i++)
				{
					if (Array.IndexOf(usedArray, gameQueueArray[i]) <= -1)
					{
						usedArray = usedArray.Concat(new int[] { gameQueueArray[i] }).ToArray();
					}
				}
			
				if (usedArray.Length != 0)
				{
					gameQueueArray = new int[0];
				
					for (i = 0; i < usedArray.Length; i++)
					{
						// Skips indices outside logics and null entries.
						if (logics.Length > usedArray[i] && logics[usedArray[i]])
						{
							int xmlChildIndex = logics[usedArray[i]].xmlChildIndex;
							
							for (int c = 0; c < kData.language.dataXML.children[xmlChildIndex].children.Length; c++)
							{
							
								gameQueueArray = gameQueueArray.Concat(new int[] { usedArray[i] }).ToArray();
							}
						}
					}
				}
			}
			else
			{
				gameQueueArray = GameQueueStringToArray(gameQueue);
			}
			
			scores.maxQuestion = gameQueueArray.Length;
			
			gameQueueStarted = true;
			
			DoEnterLogic(gameQueueArray[scores.current]);
		}
		else
		{
			Debug.LogWarning("(" + this.GetType() + ") Game queue seems to be empty");
		}
		
		// Writing both values keeps Update from treating this as an inspector change.
		startOption = StartOption.StartGameQueue;
		
		lastStartOption = startOption;
	}
	
	public virtual void DoStartLogicByIndex(int index)
	{
		DoExitLogic();
		
		ResetScores();
		
		ResetWindows();
		
		// The exit is skipped because DoExitLogic above already exited every active logic.
		DoEnterLogic(index, true, false);
		
		startOption = StartOption.StartLogicByIndex;
		
		lastStartOption = startOption;
	}
	
	public virtual void DoEndLogic()
	{
		DoExitLogic();
		
		ResetWindows();
		
		startOption = StartOption.None;
		
		lastStartOption = startOption;
	}
	
	public virtual void DoRestartQueue()
	{
		if (startOption == StartOption.StartGameQueue)
		{
			DoStartQueue();
		}
		
		if (startOption == StartOption.StartLogicByIndex)
		{
			DoStartLogicByIndex(logicIndex);
		}
	}
	
	/// <summary>
	/// Defaults to a wrong rating, which arms the auto-continue timer.
	/// </summary>
	public virtual void DoWhatNext()
	{
		DoWhatNext(QuizRating.Wrong);
	}
	
	public virtual void ImmediateAutoContinue()
	{
		if (autoContinue)
		{
			DoNext();
		}
	}
	
	public virtual bool IsAutoContinueInbound()
	{
		return autoContinue;
	}
	
	public virtual void DoWhatNext(QuizRating answerRating)
	{
		// With maxQuestion 5 and current 4, 4 < 4 fails and the queue ends, unless test mode is on
		// or the window has an explanation.
		if (scores.current < scores.maxQuestion - 1 || testMode || windowQuiz.HasExplanation())
		{
			if (answerRating == QuizRating.Wrong)
			{
				autoContinue = true;
				
				startTimeContinue = Time.time;
			}
			else
			{
				autoContinue = false;
			}
		}
		else
		{
			DoEndQueue();
		}
	}
	
	/// <summary>
	/// When the current position is not the last and not negative, it advances one step. It calls
	/// DoBreakLogic on the logic at the new position, then continues it if already started or
	/// enters it otherwise. Every other case ends the queue.
	/// </summary>
	public virtual void DoNext()
	{
		if (scores.current < gameQueueArray.Length - 1 && scores.current >= 0)
		{
			ResetButtons();
			
			scores.current++;
			
			DoBreakLogic(gameQueueArray[scores.current]);
			
			int tempQueue = gameQueueArray[scores.current];
			
			if (logics[tempQueue].IsStarted())
			{
				DoContinueLogic(tempQueue);
			}
			else
			{
				DoEnterLogic(tempQueue);
			}
		}
		else
		{
			DoEndQueue();
		}
	}
	
	public virtual void DoEndQueue()
	{
	
		startTimeContinue = 0f;
		
		// Exits the logic entered last, with its default reset.
		logics[lastLogicIndex].DoExitLogic();
		
		WindowQuiz targetWindowQuiz = preferredWindowQuiz;
		
		if (targetWindowQuiz == null)
		{
			targetWindowQuiz = windowQuiz;
		}
		
		if (targetWindowQuiz)
		{
			targetWindowQuiz.SetScores(
				Mathf.FloorToInt(scores.scoreRight),
				Mathf.FloorToInt(scores.scoreWrong),
				Mathf.FloorToInt(scores.current),
				Mathf.FloorToInt(scores.maxQuestion)
			);

			targetWindowQuiz.SetButtonState(QuizButtonState.Evaluate);
			
			targetWindowQuiz.UpdateTexts();
			
			targetWindowQuiz.Show();
		}
		
		gameQueueStarted = false;
	}
		
	/// <summary>
	/// Forwards the click to the current logic's GameObject; a missing receiver raises no error.
	/// </summary>
	public virtual void DoObjectClick(GameObject objectReference)
	{
		logics[logicIndex].gameObject.SendMessage("ObjectClick", objectReference, SendMessageOptions.DontRequireReceiver);
	}
	
	// --- BUTTONS ---
	
	public virtual void OnQuizNextClicked()
	{
		DoNext();
	}
	
	public virtual void OnEvaluateRestartClicked()
	{
		if (startOption != StartOption.None)
		{
			// Clearing lastStartOption makes the next Update see a change and re-run the start for
			// the current startOption.
			lastStartOption = StartOption.None;
		}
		else
		{
			DoRestartQueue();
		}
	}
	
	public virtual void OnReady()
	{
		ready = true;
	}
	
	public virtual void OnLanguageChanged(object[] _params)
	{
	}
	
}
