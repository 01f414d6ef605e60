/*
 * Keeps a growing list of recorded activities, plus the button and quiz activities currently in
 * progress, which other code sets and reads through plain accessors. Setting the log flag, for
 * example from the Inspector, makes the next Update print each recorded activity to the Unity
 * Console as one colour-tagged line.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class ActivityLogManager : kAsset {

  public ActivityStruct[] activities = new ActivityStruct[0];

  private ButtonActivityStruct currentButtonActivity;
  private QuizActivityStruct currentQuizActivity;


  /// <summary>
  /// One-shot trigger: Update clears it before calling CreateLog, so each time it is set the list
  /// is printed once.
  /// </summary>
  public bool log;


  public virtual void Awake() {
  }

  public virtual void Update() {
    if (log) {
      log = false;
      CreateLog();
    }
  }

  public ButtonActivityStruct GetCurrentButtonActivity() {
    return currentButtonActivity;
  }

  public void SetCurrentButtonActivity(ButtonActivityStruct _currentButtonActivity) {
    currentButtonActivity = _currentButtonActivity;
  }

  public QuizActivityStruct GetCurrentQuizActivity() {
    return currentQuizActivity;
  }

  public void SetCurrentQuizActivity(QuizActivityStruct _currentQuizActivity) {
    currentQuizActivity = _currentQuizActivity;
  }


  public virtual void CreateActivityLog(ActivityStruct _activity) {
    // Concat plus ToArray builds a new array one entry longer on each call and keeps insertion
    // order; the old array is not modified.
    activities = activities.Concat(new ActivityStruct[] { _activity }).ToArray();
  }

  public virtual void CreateLog() {
    string log = "";
    for (int i = 0; i < activities.Length; i++) {
      if (activities[i].type == ActivityType.Button) {
        ButtonActivityStruct currentButtonActivity = (activities[i] as ButtonActivityStruct);
        log = activities[i].name;
        // Unity rich-text color tags colour the local times, the UTC times and the duration
        // differently.
        log += " <color=#FF3300>" + activities[i].fromTime.ToString() + " - " + activities[i].toTime.ToString() + "</color>";
        log += " <color=#FF00FF>" + activities[i].fromTimeUtc.ToString() + " - " + activities[i].toTimeUtc.ToString() + "</color>";
        log += " <color=#00FFFF>" + activities[i].timeSpan.ToString() + "</color>";
      }
      if (activities[i].type == ActivityType.Quiz) {
        QuizActivityStruct currentQuizActivity = (activities[i] as QuizActivityStruct);
        log = activities[i].name + " <color=#FF3300>" + currentQuizActivity.currentQuestion + "/" + currentQuizActivity.maxQuestion + "</color> <color=#FF00FF>" + currentQuizActivity.scoreRight + "(Y) </color> <color=#00FFFF>" + currentQuizActivity.scoreWrong + "(N)</color>";
      }
      Debug.Log(log);
    }
  }
}
