[System.Serializable]
/// <summary>
/// Logic question data.
/// </summary>
public class LogicQuestionData{
    /// <summary>
    /// The name.
    /// </summary>
    [UnityEngine.HideInInspector]
    public string name;
    /// <summary>
    /// The index.
    /// </summary>
    public int index;
    /// <summary>
    /// The passed.
    /// </summary>
    public bool passed;
    /// <summary>
    /// The failed.
    /// </summary>
    public bool failed;
    /// <summary>
    /// The age.
    /// </summary>
    public int age;
    /// <summary>
    /// Initializes a new instance of the <see cref="LogicQuestionData"/> class.
    /// </summary>
    /// <param name="_index">Index.</param>
    public LogicQuestionData(int _index){
        index=_index;
        UpdateName();
    }
    /// <summary>
    /// Renew this instance.
    /// </summary>
    public virtual void Renew(){
        passed=false;
        failed=false;
        age=0;
        UpdateName();
        // The renewed mark is added after the name is rebuilt, so the next UpdateName call removes
        // it.
        name+=" *renewed*";
    }
    /// <summary>
    /// Updates the name.
    /// </summary>
    public virtual void  UpdateName(){
        name= "";
        // Indexes below 10 get a leading zero so names sort in order, for example index 7 with age
        // 3 and passed becomes "07 [*] (3)".
        if (index<10){
            name+="0";
        }        
        name+=index+" [";
        // Passed wins over failed when both are set.
        if(passed){
            name+="*";
        }
        else if (failed){
            name+="x";
        }
        else{
            name+="_";
        }
        name+="] ("+age+")";
    }
}
