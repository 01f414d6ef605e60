using UnityEngine;
using System;
using System.Collections;
/// <summary>
/// Feedback template event.
/// </summary>
[System.Serializable]
public class FeedbackTemplateEvent  : FeedbackWindowQuiz {
	#region           VERSION_CONTROL
	public static string version= "1.0.1";								
	#endregion        VERSION_CONTROL	// Do not edit or erase this region!

	/// <summary>
	/// Events that i trigger the first time i enter the logic.
	/// </summary>
	public TemplateEvent[] resetEvents = new TemplateEvent[0];
	/// <summary>
	/// Question events for each question.
	/// </summary>
	public LogicQuizTemplateEventQuestionEvent[] questionEvents=new LogicQuizTemplateEventQuestionEvent[0];
	

	/// <summary>
	/// Events that load when player hits right answer. It doesnt take into account score. Used for UI Representation.
	/// </summary>
	public TemplateEvent[] rightEvents = new TemplateEvent[0];
	/// <summary>
	/// Events that load when player miss. It doesnt take into account score. Used for UI Representation.
	/// </summary>
	public TemplateEvent[] wrongEvents = new TemplateEvent[0];

	/// <summary>
	/// The evaluatle level events on quiz end.
	/// </summary>
	public LogicQuizTemplateEventEvaluateLevelEvent[] evaluateLevelEvents = new LogicQuizTemplateEventEvaluateLevelEvent[0];

	/// <summary>
	/// Common events that ocurr in accordance to the common events.
	/// </summary>
	public LogicQuizTemplateEventQuestionEvent commonEvents;
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public override void Initialize(){
		// Fist time when the feedback is called and active. All variables this method initialices are never resetted. Like arrays with foreach statements.
		// This is the method where references get valid references to objects.
		// lot of people use awake, but the use of awake is discouraged.
		// Awake methods do not know each other, so you cannot make anything in it that calls another class that has an awake event.
		// Each object has his own awake methods, and those are called randomly.
		// This means object 1 and 2 awake might be called before or afrther object 3. When the object 1 awake method is called,
		// object 3 awake method may couuld not happened at that time, and you may expect it ro relay in it.
		// Then you tryint to call something in the object 3 awake method and it causes an exception, and does not makes sense.
		// Initialize method is used by the quizmaster interface to initialize after all awake functions are completed.
		// if you use the awake method that may cause an exception if you use it with yhe initialize method.
		// extra advice you may use awake scripts inside object 3 - the one that has the object 1 awake in it.
		base.Initialize();
	}
	/// <summary>
	/// Prepares the feedback.
	/// </summary>
	public override void PrepareFeedback(){
		// this is called by quiz master, before the on start current question event. Some methods that are called by on start current question may be
		// reverted by this method call, so you could need to add some extra logic for that.
		base.PrepareFeedback();
	}
	/// <summary>
	/// Raises the awake event.
	/// Please do not use initialization by awake for the reasons i described in the initialize method.
	/// </summary>
	public override void Awake(){
		base.Awake();
	}
	/// <summary>
	/// Raises the start event.
	/// Please don't use this either for the same reason.
	/// </summary>
	public override void Start(){
		base.Start();
	}
	/// <summary>
	/// Update this instance.
	/// </summary>
	public override void Update(){
		base.Update();
		if (Application.isPlaying&&initialized){
			if (isActive){


			}
		}
	}
	/// <summary>
	/// Resets the feedback.
	/// All variables referencing objects must be cleared.
	/// </summary>
	public override void ResetFeedback(){
		base.ResetFeedback();
	}
	/// <summary>
	/// Raises the enter logic event.
	/// </summary>
	public override void OnEnterLogic(){
		base.OnEnterLogic();
		// we execute the first time template just when we are entering the quiz.
		for (int i=0;i!=resetEvents.Length;i++){
			resetEvents[i].StartEvent();
		}
	}
	/// <summary>
	/// Raises the exit logic event.
	/// </summary>
	public override void OnExitLogic(){
		base.OnExitLogic();
		int element=-1;
		int bestElement=9999;
		// we look for an event that is set to a level between 0 and the actual score.
		for(int i=0;i!=evaluateLevelEvents.Length;i++){
			if (logicControl.scores.scoreRight<=evaluateLevelEvents[i].maximumEvaluateLevel&&evaluateLevelEvents[i].maximumEvaluateLevel<bestElement){
				bestElement=evaluateLevelEvents[i].maximumEvaluateLevel;
				element=i;	
			}
		}
		if (element<evaluateLevelEvents.Length&&element>-1){
			for (int j=0;j!=evaluateLevelEvents[element].events.Length;j++){
				// on event call, the found events are called.
				evaluateLevelEvents[element].events[j].StartEvent();
			}
		}
	}
	/// <summary>
	/// Raises the start current question event.
	/// </summary>
	public override void OnStartCurrentQuestion () {
		base.OnStartCurrentQuestion();
		// in case there no are questions stated and the index is out of range, the ifs prevent an exception.
		if (questionEvents.Length!=0&&questionEvents.Length>=logicControl.scores.current){
			for (int j=0;j!=questionEvents[logicControl.scores.current-1].startEvents.Length;j++){
				// call all events associated with the current question
				questionEvents[logicControl.scores.current-1].startEvents[j].StartEvent();
			}
		}
		for (int j=0;j!=commonEvents.startEvents.Length;j++){
			// call all the common events
			commonEvents.startEvents[j].StartEvent();
		}
	}
	/// <summary>
	/// Raises the answered right event.
	/// </summary>
	public override IEnumerator DoFeedbackRight(){
		StartCoroutine(base.DoFeedbackRight());
		// in case there no are questions stated and the index is out of range, the ifs prevent an exception.
		if (questionEvents.Length!=0&&questionEvents.Length>=logicControl.scores.current){
			for (int j=0;j!=questionEvents[logicControl.scores.current-1].rightEvents.Length;j++){
				// call all events associated with the current question
				questionEvents[logicControl.scores.current-1].rightEvents[j].StartEvent();
			}
		}
		for (int j=0;j!=commonEvents.rightEvents.Length;j++){
			// call all common events
			commonEvents.rightEvents[j].StartEvent();
		}
		if (logicControl.scores.scoreRight>0&&logicControl.scores.scoreRight<=rightEvents.Length){
			rightEvents[Mathf.FloorToInt(logicControl.scores.scoreRight-1)].StartEvent();
		}
		yield return null;
	}
	/// <summary>
	/// Raises the answered wrong event.
	/// </summary>
	public override IEnumerator DoFeedbackWrong(){
		StartCoroutine(base.DoFeedbackWrong());
		// in case there no are questions stated and the index is out of range, the ifs prevent an exception.
		if (questionEvents.Length!=0&&questionEvents.Length>=logicControl.scores.current){
			for (int j=0;j!=questionEvents[logicControl.scores.current-1].wrongEvents.Length;j++){
				// call all events associated with the current question
				questionEvents[logicControl.scores.current-1].wrongEvents[j].StartEvent();
			}
		}
		for (int j=0;j!=commonEvents.wrongEvents.Length;j++){
			// call all common events
			commonEvents.wrongEvents[j].StartEvent();
		}
		if (logicControl.scores.scoreWrong>0&&logicControl.scores.scoreWrong<=wrongEvents.Length){
			// call the event cooresponding with the actual score
			wrongEvents[Mathf.FloorToInt(logicControl.scores.scoreWrong-1)].StartEvent();
		}
		yield return null;
	}
}
[System.Serializable]
public class LogicQuizTemplateEventQuestionEvent{
	/// <summary>
	/// Event thats trigger when the question starts.
	/// </summary>
	public TemplateEvent[] startEvents;
	/// <summary>
	/// Event thats trigger when the question gets answered right.
	/// </summary>
	public TemplateEvent[] rightEvents;
	/// <summary>
	/// Event thats trigger when the question gets answered wrong.
	/// </summary>
	public TemplateEvent[]	wrongEvents;
}


[System.Serializable]
public class LogicQuizTemplateEventEvaluateLevelEvent {
	/// <summary>
	/// Events thats trigger when the logic ends. Takes into account the maximum evaluate score.
	/// </summary>
	public int maximumEvaluateLevel;
	/// <summary>
	/// Events.
	/// </summary>
	public TemplateEvent[] events;
}
