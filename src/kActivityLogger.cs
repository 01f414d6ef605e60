/*
 * Records user activities as timed entries. Each entry stamps its start in both local and UTC time
 * when it is built, and FinishActivity stamps the end and stores the duration. Subclasses add
 * button, quiz and animation details.
 */
using UnityEngine;
using System;

[System.Serializable()]
public class ActivityStruct {

    public ActivityType type;
    public DateTime fromTime;
    public DateTime toTime;
    public DateTime fromTimeUtc;
    public DateTime toTimeUtc;
    public TimeSpan timeSpan;

    [HideInInspector]
    public string name = "[ActivityStruct]";

    public ActivityStruct() {

        fromTime = DateTime.Now;
        // The end equals the start until FinishActivity runs, so an unfinished entry shows no
        // length.
        toTime = fromTime;
        fromTimeUtc = DateTime.UtcNow;
        toTimeUtc = fromTimeUtc;
    }

    public void FinishActivity() {

        toTime = DateTime.Now;
        toTimeUtc = DateTime.UtcNow;
        // The duration comes from the local clock pair; the UTC pair is stored but not used here.
        timeSpan = toTime.Subtract( fromTime );
    }
}

[System.Serializable()]
public class ButtonActivityStruct : ActivityStruct {

    public string buttonId;
    public bool state;
    public ButtonActivityType buttonType;
    /// <summary>
    /// This stays -1 unless a caller sets a value.
    /// </summary>
    public float numericValue = -1f;
    
    public ButtonActivityStruct() {

        type = ActivityType.Button;
    }
}

[System.Serializable()]
public class AnimationActivityStruct : ActivityStruct {

    /// <summary>
    /// Subclasses without a constructor, this one and DrawActivityStruct, keep type at the enum's
    /// default value.
    /// </summary>
    public float animationLength;

}

[System.Serializable()]
public class QuizActivityStruct : ActivityStruct {

    public int scoreRight;
    public int scoreWrong;
    public int currentQuestion;
    public int maxQuestion;

    public QuizActivityStruct() {

        type = ActivityType.Quiz;
    }
}

[System.Serializable()]
public class DrawActivityStruct : ActivityStruct {

}

[System.Serializable()]
[AddComponentMenu("Teltatix Assets NG/Service/System/ActivityLogger")]
public class kActivityLogger : kAsset {

    public bool log = false;

}
