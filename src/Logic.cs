/*
 * Loads question nodes from the language XML, picks the current question, records right or wrong
 * answers and passes the result to a LogicControl, either directly or through a Feedback object.
 * Update polls until the XML exists, then filters the questions once through DoGetQuestions and
 * builds quiz items once through SendQuizItems. DoEnterLogic loads and shuffles questions,
 * prepares the random-question pool, selects and starts the current question and resets the
 * camera. DoBreakLogic, DoContinueLogic and DoExitLogic pause, resume and leave. Answers set
 * answerRating, which DoWhatNext hands on when feedback finishes or, with no feedback, on the next
 * Update, while camera requests made during a transition are queued and replayed one per frame.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class Logic : MonoBehaviour
{
	#region VARIABLES

	[HideInInspector]
	public string additionalProperties;

	// Camera
	public kCameraControl mainCamera;
	public Feedback feedback;
	/// <summary>
	/// Selects which child of the language data XML holds this logic's question nodes; when it is
	/// out of range, DoGetQuestions logs a warning and leaves allNodes as it was.
	/// </summary>
	public int xmlChildIndex = 0;
	[HideInInspector]
	public LogicControl logicControl;

	// Questions
	protected string[] hasGivenIds = new string[0];
	protected bool isActive = false;
	/// <summary>
	/// Refers to the child node inside the shared language XML, so when DoGetQuestions or
	/// SendQuizItems replace its children with a filtered list, every later reader of that XML
	/// child sees the filtered list.
	/// </summary>
	protected XMLNode allNodes;
	protected XMLNode currentNode;
	protected bool gotNodes = false;
	protected bool started = false;
	protected bool dataLoaded = false;
	protected bool quizItemsSent = false;
	protected bool feedbackRunning = false;
	/// <summary>
	/// Stays Pending until DoRight or DoWrong sets it; DoWhatNext and DoGetCurrentQuestion put it
	/// back to Pending.
	/// </summary>
	protected QuizRating answerRating = QuizRating.Pending;
	protected QuizItem[] quizItems = new QuizItem[0];
	protected CameraLinkManager cameraLinkManager;
	/// <summary>
	/// Camera names requested while a transition was running. They are deduplicated by name and
	/// replayed one per Update while active, and dropped while inactive.
	/// </summary>
	protected PendingLogicCameraSwitchStruct[] pendingSwitchs = new PendingLogicCameraSwitchStruct[0];

	// Random Questions
	protected LogicQuestionData[] randomQuestions = new LogicQuestionData[0];
	protected LogicQuestionData currentQuestionData;
	/// <summary>
	/// Counts wrong answers since the last InitRandomQuestions and decides how many failed
	/// questions WalkBackOnFailedQuestions moves forward.
	/// </summary>
	protected int failedQuestionCount = 0;
	protected int[] walkBackIndexes = new int[0];
	protected int[] walkForwardIndexes = new int[0];
	protected int askedQuestionCount = 0;
	/// <summary>
	/// Next slot in randomQuestions to consider; UpdateCurrentQuestionData wraps it past the end.
	/// </summary>
	protected int randomQuestionIndex = 0;
	protected bool randomQuestionsInitialized = false;
	/// <summary>
	/// When true, DoEnterLogic and DoGetCurrentQuestion use the randomQuestions pool instead of
	/// cycling through allNodeIndexes.
	/// </summary>
	protected bool useLogicQuestionData = true;
	/// <summary>
	/// A shuffled permutation of 0..n-1 over allNodes.children, used only when useLogicQuestionData
	/// is false.
	/// </summary>
	protected int[] allNodeIndexes = new int[0];
	protected int currentQuestionIndex = 0;
	protected bool isDefaultQuiz = false;
	protected bool questionsChecked = false;
	/// <summary>
	/// Captured in Awake, so ResetMainCamera always returns to the camera assigned before any later
	/// change to mainCamera.
	/// </summary>
	protected kCameraControl originalMainCamera;

	#endregion



	// ****************************************************************************************
	// ****************************************************************************************
	// INITIALIZATION
	// ****************************************************************************************

	#region INITIALIZATION

	public virtual void Awake()
	{
		cameraLinkManager = FindObjectOfType<CameraLinkManager>();

		// The runtime type name is compared, not the type hierarchy, so a subclass with another
		// name is not treated as the default quiz.
		if ( kUtils.StringsEqual( this.GetType().Name, "LogicQuiz" ) )
		{
			isDefaultQuiz = true; 
		}

		originalMainCamera = mainCamera;
	}

	public virtual void Start()
	{
		if ( feedback )
		{
			feedback.SetLogic( this );
		}
	}

	public virtual void SetLogicControl( LogicControl _logicControl )
	{
		// Passes the same controller on, so the logic and its feedback report to one LogicControl.
		logicControl = _logicControl;
		if ( feedback )
		{
			feedback.SetLogicControl( logicControl );
		}
	}
	#endregion



	// ****************************************************************************************
	// ****************************************************************************************
	// RESET
	// ****************************************************************************************

	#region RESET

	public virtual void ResetLogicAtStart()
	{
		// Entry point used at start; for now it does the same as a full ResetLogic.
		ResetLogic();
	}

	public virtual void ResetLogic()
	{
		ResetData ();
		ResetWindows ();
		ResetFeedback ();

		// Clearing started makes the next DoEnterLogic reload and reshuffle the questions.
		started = false;
	}

	public virtual void ResetFeedback()
	{
		if ( feedback )
		{
			feedback.StopFeedback();
			feedback.ResetFeedback();
		}
	}

	public virtual void ResetData()
	{
		// Only the served ids and the current node are cleared; the random-question pool and
		// randomQuestionsInitialized survive, so progress carries across resets.
		hasGivenIds = new string[0];
		gotNodes = false;
		currentNode = null;
	}

	public virtual void ResetWindows()
	{

	}

	#endregion



	// ****************************************************************************************
	// ****************************************************************************************
	// UTILITY
	// ****************************************************************************************

	#region UTILITY

	public virtual bool HasObjectIdGiven( string id )
	{
		// Linear search with string equality; an empty list returns false.
		bool returnVal = false;
		for ( int i = 0; i < hasGivenIds.Length; i++ )
		{
			if ( id == hasGivenIds[i] )
			{
				returnVal = true;
				break;
			}
		}
		return returnVal;
	}

	public virtual void SetObjectIdToGiven( string id )
	{
		// Appends only when the id is missing, so the list holds no duplicates and keeps the order
		// of first serving.
		if ( !kUtils.IsStringInArray( id, hasGivenIds, true ) )
		{
			hasGivenIds = hasGivenIds.Concat( new [] { id } ).ToArray();
		}
	}

	public virtual int TryParseInt( string s )
	{
		// Any conversion failure yields 0, so input "0" and unparseable input cannot be told
		// apart.
		int returnVal = 0;
		try 
		{
			returnVal = Convert.ToInt32( s );
		}
		catch ( Exception )
		{
			returnVal = 0;
		}
		return returnVal;
	}

	public virtual bool IsIntInArray( int _int, int[] _array )
	{
		bool returnVal = false;
		for ( int i = 0; i < _array.Length; i++ )
		{
			if ( _array[i] == _int )
			{
				returnVal = true;
				break;
			}
		}
		return returnVal;
	}

	public virtual bool IsDataLoaded()
	{
		return dataLoaded;
	}

	public virtual bool IsStarted()
	{
		return started;
	}

	public virtual bool IsActive()
	{
		return isActive;
	}

	public virtual void RandomizeNodeIndexes()
	{
		// Builds the index list 0..n-1 and then shuffles it. DoGetCurrentQuestion increments
		// currentQuestionIndex before reading it, so with n=3 and permutation [2,0,1] the nodes
		// are served in the order 0, 1, 2.
		int i = 0;

		currentQuestionIndex = 0;

		allNodeIndexes = new int[0];
		for ( i = 0; i < allNodes.children.Length; i++ )
		{
			allNodeIndexes = allNodeIndexes.Concat( new [] { i } ).ToArray();
		}
		allNodeIndexes = Randomize( allNodeIndexes );
	}

	#endregion



	// ****************************************************************************************
	// ****************************************************************************************
	// START/END LOGIC
	// ****************************************************************************************

	#region START/END LOGIC

	public virtual void DoEnterLogic( bool needReset )
	{
		if ( needReset )
		{
			// The reset runs first so that the check on started below sees the cleared state.
			ResetLogic();
		}

		if (feedback != null)
			feedback.OnEnterLogic();

		if ( !started )
		{
			// Questions are reloaded only on the first entry after a reset. DoGetQuestions already
			// shuffles node indexes when nodes exist, so the call below reshuffles them.
			DoGetQuestions();

			if ( !useLogicQuestionData && allNodes != null )
			{
				RandomizeNodeIndexes();
			};
		}

		if ( useLogicQuestionData )
		{
			// Runs on every entry: the first time it builds the pool, and later it renews old
			// questions and pulls failed ones forward.
			InitRandomQuestions();
		}

		started = true;
		isActive = true;

		DoGetCurrentQuestion();
		DoStartCurrentQuestion();

		ResetMainCamera();

		if ( feedback )
		{
			// Registers this logic with the feedback again on every entry.
			feedback.SetLogic( this );
		}
	}

	public virtual void DoBreakLogic()
	{
		// Stops running feedback but keeps started and the question state, so DoContinueLogic can
		// resume. Clearing isActive also makes Update drop any queued camera switches.
		if ( feedback && feedback.IsActive() )
		{
			feedback.StopFeedback();
		}

		isActive = false;
	}

	public virtual void DoContinueLogic()
	{
		// Does not reload questions or rebuild the pool; it selects the next question and resets
		// the camera.
		isActive = true;

		DoGetCurrentQuestion();
		DoStartCurrentQuestion();

		ResetMainCamera();
	}

	public virtual void DoExitLogic( bool needReset = true )
	{
		isActive = false;

		if ( needReset )
		{
			ResetLogic();
		}

		if (feedback != null)
			feedback.OnExitLogic();
	}
	#endregion



	// ****************************************************************************************
	// ****************************************************************************************
	// QUESTIONS/DATA
	// ****************************************************************************************

	#region QUESTIONS/DATA

	public virtual void DoGetQuestions()
	{
		int i = 0;
		int j = 0;
		// Without XML, or with xmlChildIndex out of range, the method warns and returns before
		// touching gotNodes or the node order.
		if ( kData.language.dataXML != null && kData.language.dataXML.children.Length > xmlChildIndex )
		{
			int count = 0;
			XMLNode tmpNewNode = new XMLNode();
			allNodes = kData.language.dataXML.children[xmlChildIndex];
			for ( i = 0; i < allNodes.children.Length; i++ )
			{
				bool hasMoreThanOneAnswer = false;
				int definedAnswerCount = 0;
				// Counts the non-empty attributes valasz1 to valasz10 and stops at the second one.
				// For example, valasz1="a", no valasz2 and valasz3="b" gives a count of 2, so
				// hasMoreThanOneAnswer becomes true.
				for ( j = 1; j <= 10; j++ )
				{
					string answerKey = "valasz" + j;

					bool answerIsAbsent = !allNodes.children [i].HasAttribute( answerKey );
					bool answerEmpty = allNodes.children [i].HasAttribute( answerKey ) && kUtils.StringEmpty( allNodes.children [i].attributes [answerKey] );

					if ( !answerIsAbsent && !answerEmpty )
					{
						definedAnswerCount++;

						if ( definedAnswerCount > 1 )
						{
							hasMoreThanOneAnswer = true;
							break;
						}
					}
				}

				bool questionIsAbsent = !allNodes.children [i].HasAttribute( "kerdes" );
				bool questionEmpty = allNodes.children [i].HasAttribute( "kerdes" ) && kUtils.StringEmpty( allNodes.children [i].attributes ["kerdes"] );
				// Only a node whose kerdes is present but empty is rejected; a node with no kerdes
				// attribute is kept.
				if ( questionIsAbsent || !questionEmpty )
				{
					// Only collect default question types that have more than 1 answer.
					if ( !isDefaultQuiz || ( isDefaultQuiz && hasMoreThanOneAnswer ) )
					{
						tmpNewNode.children = tmpNewNode.children.Concat( new [] { allNodes.children [i] } ).ToArray();
						count++;
					}
				}
			}

			// With 4 accepted nodes the default quiz is disabled and its QuizGame buttons are
			// hidden, while 5 nodes enable it. Any logic that is not the default quiz always sets
			// availability to true here.
			if ( count < 5 && isDefaultQuiz )
			{
				k.control.SetQuizAvailability( false );

				foreach ( ControlButtonStruct button in kControlButtons.buttons )
				{
					if ( button.style == ControlButtonStyle.QuizGame )
					{
						button.SetVisible( false );
					}
				}
			}
			else
			{
				k.control.SetQuizAvailability( true );
			}

			// Overwrites the children of the shared XML node. Because the same rules accept the
			// same nodes again, a second call leaves the list unchanged.
			allNodes.children = tmpNewNode.children;
		}
		else
		{
			Debug.LogWarning( "("+this.GetType()+") No k.data.language.dataXML " );
			return;
		}

		if ( allNodes.children.Length > 0 )
		{
			// gotNodes is set only when at least one node survives filtering.
			gotNodes = true;

			RandomizeNodeIndexes();
		}
		else
		{
			Debug.LogWarning( "(" + this.GetType() + ") XML children count is 0 in #" + xmlChildIndex );
		}
	}

	protected virtual void SendQuizItems( bool updateButton )
	{
		int i = 0;
		int j = 0;
		quizItems = new QuizItem[0];
		if ( kData.language.dataXML != null )
		{
			// Builds quizItems from the nodes that pass the kerdes check alone, without the
			// answer-count rule, and also filters the shared XML node in place.
			XMLNode tmpNewNode = new XMLNode();
			if ( kData.language.dataXML.children.Length > xmlChildIndex )
			{
				allNodes = kData.language.dataXML.children[xmlChildIndex];
				for ( i = 0; i < allNodes.children.Length; i++ )
				{
					bool questionIsAbsent = !allNodes.children [i].HasAttribute( "kerdes" );
					bool questionEmpty = allNodes.children [i].HasAttribute( "kerdes" ) && kUtils.StringEmpty( allNodes.children [i].attributes ["kerdes"] );
					if ( questionIsAbsent || !questionEmpty )
					{
						tmpNewNode.children = tmpNewNode.children.Concat( new [] { allNodes.children [i] } ).ToArray();
					}
				}
				allNodes.children = tmpNewNode.children;
			}
			else
			{
				Debug.LogWarning( "("+this.GetType()+") xmlChildIndex is larger than the number of children." );
				return;
			}
		}
		else
		{
			Debug.LogWarning( "("+this.GetType()+") No k.data.language.dataXML " );
			return;
		}

		if ( allNodes.children.Length > 0 )
		{
			for ( i = 0; i < allNodes.children.Length; i++ )
			{
				QuizItem tmpNewItem = new QuizItem();

				if ( allNodes.children[i].HasAttribute("kerdes") )
				{
					tmpNewItem.question = allNodes.children[i].attributes["kerdes"];
				}

				if ( allNodes.children[i].HasAttribute("nolang_helyes") )
				{
					// Takes the first comma-separated value of nolang_helyes as a 1-based answer
					// number and stores it 0-based as a string, so "3,1" becomes "2". A
					// non-numeric first value makes Convert.ToInt32 throw.
					tmpNewItem.correctAnswer = string.Concat( Convert.ToInt32( allNodes.children[i].attributes["nolang_helyes"].Split( ","[0] )[0] ) - 1 );

					// Answers are collected only when nolang_helyes exists. Non-blank values of
					// valasz1 to valasz99 are appended in order and blank ones are skipped, so
					// valasz1 and valasz3 become answers[0] and answers[1].
					for ( j = 1; j <= 99; j++ )
					{
						if ( allNodes.children[i].HasAttribute("valasz"+j) )
						{
							string tmpAnswer = allNodes.children[i].attributes["valasz"+j];
							if (
								( tmpNewItem.answers != null ) &&
								( !string.IsNullOrEmpty( tmpAnswer ) ) &&
								( tmpAnswer.Trim() != "" )
							)
							{
								tmpNewItem.answers = tmpNewItem.answers.Concat( new [] { tmpAnswer } ).ToArray();
							}
						}
					}
				}

				if ( allNodes.children[i].HasAttribute("translation_id") )
				{
					tmpNewItem.translationId = allNodes.children[i].attributes["translation_id"];
				}

				quizItems = quizItems.Concat(new [] { tmpNewItem } ).ToArray();
			}

			// Reshuffles the node indexes because the node list may have just been replaced.
			RandomizeNodeIndexes();
		}
		else
		{
			Debug.LogWarning( "("+this.GetType()+") XML children count is 0 in #" + xmlChildIndex  );
		}
	}
	#endregion



	public virtual void Update()
	{
		// Each flag below makes its step run once for the component's lifetime; ResetLogic does
		// not clear them.
		if ( !questionsChecked )
		{
			// DoGetQuestions may hide the QuizGame buttons, so it also waits until the control
			// buttons are initialized.
			if ( kData.language.dataXML != null && k.controlButtons.IsInitialized() )
			{
				DoGetQuestions();
				questionsChecked = true;
			}
		}

		if ( !quizItemsSent )
		{
			if ( kData.language.dataXML != null )
			{
				SendQuizItems(false);
				quizItemsSent = true;
			}
		}

		if ( !dataLoaded)
		{
			if ( kData.language.dataXML != null )
			{
				dataLoaded = true;
			}
		}

		// Without feedback, a pending answer is handed on in the next frame; with feedback,
		// OnFeedbackDone does this.
		if ( !feedback )
		{
			if ( answerRating != QuizRating.Pending )
			{
				DoWhatNext();
			}
		}

		if ( isActive )
		{
			UpdatePendingCameraSwitch();
		}
		else
		{
			if ( pendingSwitchs.Length > 0 )
			{
				pendingSwitchs = new PendingLogicCameraSwitchStruct[0];
			}
		}
	}

	#region CAMERA

	public virtual void UpdatePendingCameraSwitch()
	{
		// First removes duplicates by camera name and keeps the first request for each. For
		// example, [A, B, A] becomes [A, B].
		PendingLogicCameraSwitchStruct[] tmpArray = new PendingLogicCameraSwitchStruct[0];
		bool exists = false;
		for ( int i = 0; i < pendingSwitchs.Length; i++ )
		{
			exists = false;
			for ( int j = 0; j < tmpArray.Length; j++ )
			{
				if ( tmpArray[j].cameraName == pendingSwitchs[i].cameraName )
				{
					exists = true;
					break;
				}
			}
			if ( !exists )
			{
				tmpArray = tmpArray.Concat( new [] { pendingSwitchs[i] } ).ToArray();
			}
		}
		pendingSwitchs = tmpArray;

		// The queue advances only when no transition is running. On such a frame, [A, B] switches
		// to A and leaves [B].
		if (
			( pendingSwitchs.Length > 0 ) &&
			( k.cameraManager.GetCurrentTransition() == null )
		)
		{
			kCameraControl tmpCurrentCam = k.cameraManager.GetCurrentCamera();

			// No switch is made while the loader camera is current or when the requested camera is
			// already current.
			if (
				( tmpCurrentCam.name != pendingSwitchs[0].cameraName ) &&
				// loader is the "Init" one, not applicable here
				( tmpCurrentCam.name != "Loader Camera" )
			)
			{
				// perform switch
				if ( cameraLinkManager )
				{
					cameraLinkManager.SwitchCamera( pendingSwitchs[0].cameraName );
				}
				else
				{
					k.cameraManager.Match( pendingSwitchs[0].cameraName );
				}
			}

			// The head is removed even when the switch was skipped, so a request for the current
			// camera is simply dropped.
			tmpArray = new PendingLogicCameraSwitchStruct[ pendingSwitchs.Length - 1 ];
			for ( int i = 1; i < pendingSwitchs.Length; i++ )
			{
				tmpArray[ i - 1 ] = pendingSwitchs[i];
			}
			pendingSwitchs = tmpArray;
		}
	}
	#endregion



	#region ANSWER

	public virtual void DoRight()
	{
		if ( isActive )
		{
			// The right-answer score is counted only when a controller is set.
			if ( logicControl )
			{
				logicControl.scores.scoreRight++;
			}

			answerRating = QuizRating.Right;

			if ( feedback )
			{
				feedback.StartFeedback( answerRating );
			}

			// OnQuestionAnswered runs before this entry is marked passed, so only questions passed
			// earlier age here.
			if ( currentQuestionData != null )
			{
				OnQuestionAnswered();

				currentQuestionData.passed = true;
				currentQuestionData.UpdateName();
			}
		}
		else
		{
			Debug.LogWarning( "DoRight() called on inactive logic" );
		}
	}

	public virtual void DoWrong()
	{
		if ( isActive )
		{
			logicControl.scores.scoreWrong++;

			answerRating = QuizRating.Wrong;

			if ( feedback )
			{
				feedback.StartFeedback( answerRating );
			}

			if ( currentQuestionData != null )
			{
				// Feeds WalkBackOnFailedQuestions on the next InitRandomQuestions.
				failedQuestionCount++;
				OnQuestionAnswered();

				currentQuestionData.failed = true;
				currentQuestionData.UpdateName();
			}
		}
		else
		{
			Debug.LogWarning( "DoRight() called on inactive logic" );
		}
	}

	public virtual void ResetMainCamera()
	{
		if ( originalMainCamera )
		{
			DoSwitchCamera( originalMainCamera.name );
		}
	}

	public virtual void DoSwitchCamera( string cameraName )
	{
		// Starts the coroutine with no delay.
		StartCoroutine( DoSwitchCamera( cameraName, 0.0f ) );
	}

	public virtual IEnumerator DoSwitchCamera( string cameraName, float delay )
	{
		// During a transition the request is queued without its delay and handled by
		// UpdatePendingCameraSwitch. Otherwise the current camera is checked before the delay is
		// waited out.
		if ( k.cameraManager.GetCurrentTransition() != null )
		{
			PendingLogicCameraSwitchStruct tmpNewSwitch = new PendingLogicCameraSwitchStruct( cameraName, 0.0f );
			pendingSwitchs = pendingSwitchs.Concat( new [] { tmpNewSwitch } ).ToArray();

		}
		else
		{
			kCameraControl currentCam = k.cameraManager.GetCurrentCamera();
			if (
				( currentCam.name != cameraName ) &&
				// loader is the "Init" one, not applicable here
				( currentCam.name != "Loader Camera" )
			)
			{

				if ( delay > 0.0f )
				{
					yield return new WaitForSeconds( delay );
				}

				if ( cameraLinkManager )
				{
					cameraLinkManager.SwitchCamera( cameraName );
				}
				else
				{
					k.cameraManager.Match( cameraName );
				}
			}
		}
	}
	#endregion



	#region MAIN LOGIC

	public virtual void DoWhatNext()
	{
		// Putting answerRating back to Pending stops Update from handing the same answer on again.
		logicControl.DoWhatNext( answerRating );
		answerRating = QuizRating.Pending;
	}

	#endregion



	#region RANDOM QUESTIONS

	public virtual void OnQuestionAnswered()
	{
		int i = 0;
		// Each answer ages every question already passed; RenewOldestQuestion later picks the one
		// with the highest age.
		for ( i = 0; i < randomQuestions.Length; i++ )
		{
			if ( randomQuestions[i].passed )
			{
				randomQuestions[i].age++;
				randomQuestions[i].UpdateName();
			}
		}
		askedQuestionCount ++;
	}

	public virtual void InitRandomQuestions()
	{
		int i = 0;
		// The first call builds one entry per node, each pointing at node i, loads allNodes
		// directly if it is still null, and then shuffles.
		if ( !randomQuestionsInitialized )
		{
			if ( allNodes == null )
			{
				if ( kData.language.dataXML != null && xmlChildIndex < kData.language.dataXML.children.Length )
				{
					allNodes = kData.language.dataXML.children[xmlChildIndex];
				}
			}

			if ( allNodes != null )
			{
				randomQuestions = new LogicQuestionData[0];
				for ( i = 0; i < allNodes.children.Length; i++ )
				{
					randomQuestions = randomQuestions.Concat( new [] { new LogicQuestionData( i ) } ).ToArray();
				}
				RandomizeNodeIndexes();
				RandomizeQuestions();
				randomQuestionsInitialized = true;
			}
		}
		else
		{
			// Counts the entries not yet passed. For example, with 10 entries of which 7 are
			// passed (count 3) and 5 answers asked, the 2 oldest questions are renewed.
			int answeredQuestonCount = 0;
			for ( i = 0; i < randomQuestions.Length; i++ ) 
			{
				if ( !randomQuestions[i].passed )
				{
					answeredQuestonCount ++;
				}
			}

			if ( askedQuestionCount > answeredQuestonCount )
			{
				int notAnswered = askedQuestionCount -  answeredQuestonCount;
				// ciklusNo caps the loop at 99 renewals.
				for ( int j = 0, ciklusNo = 0; ( j < notAnswered ) && ( ciklusNo < 99 ); j++, ciklusNo++ )
				{
					RenewOldestQuestion();
				}
			}
			WalkBackOnFailedQuestions();
		}
		// Both counters restart so the next session is measured on its own.
		failedQuestionCount = 0;
		askedQuestionCount = 0;
	}

	public virtual void RenewOldestQuestion()
	{
		int i = 0;
		int eldest = 0;
		int eldestIndex = -1;
		// The comparison is strict, so the first entry wins a tie and entries of age 0 are never
		// picked. When every age is 0, nothing is renewed.
		for ( i = 0; i < randomQuestions.Length; i++ )
		{
			if ( randomQuestions[i].age > eldest )
			{
				eldest = randomQuestions[i].age;
				eldestIndex = i;
			}
		}

		if ( eldestIndex > -1 )
		{
			randomQuestions[eldestIndex].Renew();
		}
	}

	public virtual void RandomizeQuestions()
	{
		int i = 0;
		// Play restarts from slot 0 after a reshuffle.
		randomQuestionIndex = 0;
		int randomIndex = 0;

		// shuffle
		for ( i = 0; i < randomQuestions.Length; i++ )
		{
			// Each slot swaps with a random slot drawn from the whole array, which can be the same
			// slot.
			randomIndex = UnityEngine.Random.Range( 0, randomQuestions.Length );
			SwitchQuestion( i, randomIndex );
		}

		for ( i = 0; i < randomQuestions.Length; i++ )
		{
			// All progress flags are cleared, so the reshuffled pool counts as unplayed.
			randomQuestions[i].passed = false;
			randomQuestions[i].failed = false;
			randomQuestions[i].UpdateName();
		}
	}

	public virtual void SwitchQuestion( int i, int randomIndex )
	{
		int tmpInt = 0;
		bool tmpFailed = false;

		// Only index and failed are exchanged; passed and age stay with their slot.
		tmpInt = randomQuestions[i].index;
		tmpFailed = randomQuestions[i].failed;

		randomQuestions[i].index = randomQuestions[randomIndex].index;
		randomQuestions[i].failed = randomQuestions[randomIndex].failed;

		randomQuestions[randomIndex].index = tmpInt;
		randomQuestions[randomIndex].failed = tmpFailed;

		randomQuestions[i].UpdateName();
		randomQuestions[randomIndex].UpdateName();
	}

	public virtual void WalkBackOnFailedQuestions()
	{
		int i = 0;
		int neededCount = 0;

		// More than 2 failures move 2 failed questions, 1 or 2 failures move 1, and none moves
		// nothing.
		if ( failedQuestionCount > 2 )
		{
			neededCount = 2;
		}
		else if ( failedQuestionCount > 0 )
		{
			neededCount = 1;
		}

		walkBackIndexes = new int[0];
		walkForwardIndexes = new int[0];

		// traverse back
		int back = randomQuestionIndex - 1;

		// traverse forward
		int forward = randomQuestionIndex;

		// Walks backward from the slot before randomQuestionIndex and forward from
		// randomQuestionIndex, both wrapping, and pairs each failed slot with the forward slot
		// reached at the same step. For example, with length 5, index 2 and slot 0 failed: step 1
		// checks 1 and 2, and step 2 pairs 0 with 3. The cap of 99 ends the search when too few
		// slots have failed.
		for ( int ciklusNo = 0; ( walkBackIndexes.Length < neededCount ) && ( ciklusNo < 99 ); ciklusNo++ )
		{
			if ( back < 0 )
			{
				back = randomQuestions.Length - 1;
			}

			if ( forward >= randomQuestions.Length )
			{
				forward = 0;
			}

			if ( randomQuestions[back].failed )
			{
				walkBackIndexes = walkBackIndexes.Concat( new [] { back } ).ToArray();
				walkForwardIndexes = walkForwardIndexes.Concat( new [] { forward } ).ToArray();
			}

			back --;
			forward ++;
		}

		for ( i = 0; ( i < walkBackIndexes.Length ) && ( i < walkForwardIndexes.Length ); i++ )
		{
			// Each swap moves a failed question to the paired slot just ahead, so it is asked
			// again soon.
			SwitchQuestion( walkBackIndexes[i], walkForwardIndexes[i] );
		}
	}

	public virtual void UpdateCurrentQuestionData()
	{
		int i = 0;
		bool somethingUnplayed = false;

		// Checks at most one full lap from randomQuestionIndex and takes the first entry that is
		// not passed, then leaves the index just past it. For example, with length 4, index 3,
		// slot 3 passed and slot 0 not, slot 0 is chosen and the index becomes 1.
		for ( i = 0; i < randomQuestions.Length; i++ )
		{
			if ( randomQuestionIndex >= randomQuestions.Length )
			{
				randomQuestionIndex -= randomQuestions.Length;
			}

			currentQuestionData = randomQuestions[randomQuestionIndex];
			if ( !currentQuestionData.passed )
			{
				somethingUnplayed = true;
			}

			randomQuestionIndex ++;

			if ( somethingUnplayed )
			{
				break;
			}
		}

		// When every entry is passed, the pool is reshuffled with its flags cleared, and
		// currentQuestionData stays the last entry examined.
		if ( !somethingUnplayed )
		{
			RandomizeQuestions();
			if ( randomQuestions.Length < randomQuestionIndex )
			{
				currentQuestionData = randomQuestions[randomQuestionIndex];
			}
		}

		if ( currentQuestionData != null )
		{
			// Marks the chosen entry's name with a trailing " <<".
			currentQuestionData.name = currentQuestionData.name + " <<";
		}
	}
	#endregion

	#region QUIZ DEBUG

	public virtual string[] GetQuizItemTranslationIds()
	{
		int i = 0;
		// Returns one translation id per quiz item, in quiz-item order.
		string[] returnArray = new string[0];
		for ( i = 0; i < quizItems.Length; i++ )
		{
			returnArray = returnArray.Concat( new [] { quizItems[i].translationId } ).ToArray();
		}
		return returnArray;
	}

	public virtual LogicQuestionData[] GetRandomQuestions()
	{
		return randomQuestions;
	}
	#endregion

	public virtual int[] Randomize( int[] array )
	{
		int random = 0;
		int tmpInt = 0;
		// Shuffles in place, so the caller's array is changed as well as returned. Range(0, i)
		// excludes i, so each step swaps slot i-1 with a random slot from 0 to i-1; for a
		// 3-element array the first step swaps slot 2 with slot 0, 1 or 2.
		int i = array.Length;
		while ( i > 0 ) 
		{
			random = Convert.ToInt32( UnityEngine.Random.Range( 0, i ) );
			i --;
			tmpInt = array[i];
			array[i] = array[random];
			array[random] = tmpInt;
		}

		return array;
	}



	// ****************************************************************************************
	// ****************************************************************************************
	//  LOGIC & CONTROL
	// ****************************************************************************************

	#region LOGIC & CONTROL

	public virtual void DoGetCurrentQuestion()
	{
		// Clearing the rating here means a new question never starts with an earlier answer still
		// pending.
		answerRating = QuizRating.Pending;

		if ( allNodes != null )
		{
			currentNode = null;

			if ( logicControl.testMode )
			{
				// Test mode serves nodes in XML order, using the count of served ids as the next
				// index. With 3 served it returns node 3 and records "3", and after the last node
				// it returns null.
				if ( allNodes.children.Length > hasGivenIds.Length )
				{
					currentNode = allNodes.children[hasGivenIds.Length];
					SetObjectIdToGiven( ""+hasGivenIds.Length );
				}
			}
			else if ( useLogicQuestionData )
			{
				UpdateCurrentQuestionData();
				if ( currentQuestionData != null )
				{
					// Guards against an index beyond the current children, whose number can change
					// when filtering replaces them.
					if ( currentQuestionData.index < allNodes.children.Length )
					{
						currentNode = allNodes.children[currentQuestionData.index];

						string tmpIndex = ""+currentQuestionData.index;
						// The node index is recorded; when a question repeats, the duplicate is
						// not added.
						SetObjectIdToGiven( tmpIndex );
					}
				}
			}
			else
			{
				// Advances before reading and wraps with the modulo, so the cycle runs over the
				// whole permutation.
				currentQuestionIndex = ( currentQuestionIndex + 1 ) % allNodeIndexes.Length;
				currentNode = allNodes.children[allNodeIndexes[currentQuestionIndex]];
			}

			if ( currentNode == null )
			{
				Debug.LogWarning( "("+this.GetType()+") No question node" );
			}
		}
	}

	public virtual void DoStartCurrentQuestion()
	{
		if ( feedback != null )
			feedback.OnStartCurrentQuestion();
	}

	#endregion

	#region FEEDBACK

	public virtual void OnFeedbackDone()
	{
		if ( isActive )
		{
			// The rating is handed on only while the feedback still reports itself active.
			if ( feedback && feedback.IsActive() )
			{
				DoWhatNext();
			}
		}
		else
		{
			Debug.LogWarning( "OnFeedbackDone() called on inactive logic" );
		}
	}
	#endregion



	#region QUIZ EVENTS

	public virtual void OnQuizCorrectAnswerClicked()
	{
		if ( isActive )
		{
			DoRight();
		}
	}

	public virtual void OnQuizWrongAnswerClicked()
	{
		if ( isActive )
		{
			DoWrong();
		}
	}
	#endregion





	// ****************************************************************************************
	// ****************************************************************************************
	//  LANGUAGE
	// ****************************************************************************************

	#region LANGUAGE

	public virtual void OnLanguageChanged()
	{
		// Reloads the nodes from the new language's XML, then restores the node named by the last
		// served id when that index is still in range. This depends on the ids being the decimal
		// node indexes that DoGetCurrentQuestion records.
		DoGetQuestions();
		if ( 
			( hasGivenIds.Length > 0 ) && 
			( allNodes.children.Length > Convert.ToInt32( hasGivenIds[hasGivenIds.Length-1] ) )
		)
		{
			currentNode = allNodes.children[Convert.ToInt32( hasGivenIds[hasGivenIds.Length-1] )];
		}
	}
	#endregion
}

/// <summary>
/// Pending means no answer is waiting to be handed to LogicControl; Right and Wrong are set by
/// DoRight and DoWrong.
/// </summary>
public enum QuizRating
{
	Right,
	Wrong,
	Pending
}
