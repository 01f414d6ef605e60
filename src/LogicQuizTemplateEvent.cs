/*
 * Adds configurable TemplateEvent lists to the quiz flow, firing the matching list after each base
 * step. The per-question list is picked by the number of given ids, so questionEvents[n-1] belongs
 * to the n-th given id. commonEvents run on every answer. Right and wrong answers also fire one
 * entry chosen by the running score. Leaving the quiz fires the events of one evaluation level,
 * chosen by the right-answer score.
 */
using UnityEngine;

[System.Serializable]
public class LogicQuizTemplateEvent : LogicQuiz
{
	public TemplateEvent[] resetEvents = new TemplateEvent[0];
	public LogicQuizTemplateEventQuestionEvent[] questionEvents = new LogicQuizTemplateEventQuestionEvent[0];
	
	public LogicQuizTemplateEventQuestionEvent commonEvents;
	
	public TemplateEvent[] rightEvents = new TemplateEvent[0];
	public TemplateEvent[] wrongEvents = new TemplateEvent[0];
	public LogicQuizTemplateEventEvaluateLevelEvent[] evaluateLevelEvents = new LogicQuizTemplateEventEvaluateLevelEvent[0];
	
	public override void DoStartCurrentQuestion()
	{
		base.DoStartCurrentQuestion();
		
		// The per-question events are skipped when more ids have been given than questionEvents
		// has entries.
		if (questionEvents.Length >= hasGivenIds.Length)
		{
			for(int i = 0; i < questionEvents[hasGivenIds.Length-1].startEvents.Length; i++)
			{
				questionEvents[hasGivenIds.Length-1].startEvents[i].StartEvent(null);
			}
		}
	}
	
	public override void DoRight()
	{
		base.DoRight();

		if (questionEvents.Length >= hasGivenIds.Length)
		{
			for(int i = 0; i < questionEvents[hasGivenIds.Length-1].rightEvents.Length; i++)
			{
				questionEvents[hasGivenIds.Length-1].rightEvents[i].StartEvent(null);
			}
		}

		for(int i = 0; i < commonEvents.rightEvents.Length; i++)
		{
			commonEvents.rightEvents[i].StartEvent(null);
		}

		// The entry is chosen by score: with scoreRight 3, rightEvents[2] fires. A score of 0, or
		// one above the list length, fires nothing.
		if (logicControl.scores.scoreRight > 0 && logicControl.scores.scoreRight <= rightEvents.Length)
			rightEvents[Mathf.FloorToInt(logicControl.scores.scoreRight-1)].StartEvent(null);
	}
	
	public override void DoWrong()
	{
		base.DoWrong();

		if (questionEvents.Length >= hasGivenIds.Length)
		{
			for(int i = 0; i < questionEvents[hasGivenIds.Length-1].wrongEvents.Length; i++)
			{
				questionEvents[hasGivenIds.Length-1].wrongEvents[i].StartEvent(null);
			}
		}

		for(int i = 0; i < commonEvents.wrongEvents.Length; i++)
		{
			commonEvents.wrongEvents[i].StartEvent(null);
		}
		
		// Uses the same score-to-index mapping on scoreWrong: a score of 2 fires wrongEvents[1]
		// when it is within the bound checked here.
		if (logicControl.scores.scoreWrong > 0 && logicControl.scores.scoreWrong < wrongEvents.Length)
			wrongEvents[Mathf.FloorToInt(logicControl.scores.scoreWrong-1)].StartEvent(null);
	}
	
	public override void DoEnterLogic(bool needReset)
	{
		base.DoEnterLogic(needReset);

		for(int i = 0; i < resetEvents.Length; i++)
		{
			resetEvents[i].StartEvent(null);
		}
	}
	
	public override void DoExitLogic(bool needReset)
	{
		base.DoExitLogic(needReset);

		int evLevel = -1;
		int evMaxLevel = 9999;

		// Picks the level with the smallest maximumEvaluateLevel that is still at least
		// scoreRight. With maxima 3, 6 and 10 and a score of 5, index 1 (maximum 6) wins.
		for(int i = 0; i < evaluateLevelEvents.Length; i++)
		{
			if (logicControl.scores.scoreRight <= evaluateLevelEvents[i].maximumEvaluateLevel && evaluateLevelEvents[i].maximumEvaluateLevel < evMaxLevel)
			{
				evMaxLevel = evaluateLevelEvents[i].maximumEvaluateLevel;
				evLevel = i;
			}
		}
		
		// No level covers the score, so nothing fires.
		if (evLevel < 0)
			return;
		
		for(int i = 0; i < evaluateLevelEvents[evLevel].events.Length; i++)
		{
			evaluateLevelEvents[evLevel].events[i].StartEvent(null);
		}
	}
	
	public static string version = "1.0.1";
}
