/*
 * Extends a click quiz so a question can also show cities on a map, each with a marker and a label
 * gathered from two scene objects in Awake. When a question is displayed, DoShowQuestion reads the
 * node to show one city straight away and stores a list of cities to reveal later. Entering and
 * leaving the logic hide all markers and labels. The four answer overloads each run the base
 * handler and then ShowRightAnswers, which reveals the stored list, so that list comes from the
 * last displayed question.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class LogicQuizClickIdozonak : LogicQuizClick
{
	public  string tagCities = "";
	public  string tagCitiesText = "";
	
    /// <summary>
    /// Attribute keys read from the current node: one city to show with the question, and a list of
    /// cities to reveal after the answer.
    /// </summary>
    protected string cityAttributeName = "nolang_city";
    protected string citiesAttributeName = "nolang_cities";
    
    /// <summary>
    /// Names matched exactly against marker and label object names; set on each displayed question.
    /// </summary>
    protected string[] citiesRightAnswer = new string[]{};
    /// <summary>
    /// Filled once in Awake in hierarchy order; shown and hidden by toggling Renderer, not by
    /// deactivating the object.
    /// </summary>
    protected GameObject[] cities = new GameObject[]{};
    protected kText2D[] citiesText = new kText2D[]{};

    public override void DoEnterLogic(bool needReset)
    {
        // Hiding before the base enter logic means the map starts blank whatever the previous
        // question left visible.
        HideCities();
        base.DoEnterLogic(needReset);
    }

    public override void DoExitLogic(bool needReset)
    {
        base.DoExitLogic(needReset);
    
        HideCities();
    }
    
    public override void DoContinueLogic()
    {
        base.DoContinueLogic();
    }

    public override void DoGetCurrentQuestion()
    {
        base.DoGetCurrentQuestion();
    }

    public override void DoStartCurrentQuestion()
    {
        base.DoStartCurrentQuestion();
    }

    public override void DoRight(LogicQuizClickObjectData[] rightClickObjects)
    {
        // Every right or wrong overload reveals the same list, so the map looks the same whether
        // the answer was right or wrong.
        base.DoRight(rightClickObjects);
        
        ShowRightAnswers();
    }

    public override void DoRight(int clickObjectRight)
    {
        base.DoRight(clickObjectRight);
        
        ShowRightAnswers();
    }

    public override void DoWrong(LogicQuizClickObjectData[] rightClickObjects, LogicQuizClickObjectData wrongClickObject)
    {
        base.DoWrong(rightClickObjects, wrongClickObject);
        
        ShowRightAnswers();
    }
    
    public override void DoWrong(int clickObjectRight, int clickObjectWrong)
    {
        base.DoWrong(clickObjectRight, clickObjectWrong);
        
        ShowRightAnswers();
    }
    
    public override void Awake()
    {
        base.Awake();

        {
            // Both roots are looked up by object name, so they must exist in the scene when Awake
            // runs.
            GameObject tempCities = GameObject.Find("varosok");
            GameObject tempCitiesText = GameObject.Find("text_7");
            
            foreach (Transform t in tempCities.GetComponentsInChildren<Transform>())
            {
                // GetComponentsInChildren also returns the root itself; this test keeps only
                // transforms whose parent carries the root's name, which normally means direct
                // children.
                if (t.parent.name == tempCities.name)
                {
                    // Each match rebuilds the array, so the order of the entries follows the scene
                    // hierarchy.
                    cities = cities.Concat(new GameObject[]{t.gameObject}).ToArray();
                }
            }
          
            foreach (Transform t in tempCitiesText.GetComponentsInChildren<Transform>())
            {
                if (t.parent.name == tempCitiesText.name)
                {
                    citiesText = citiesText.Concat(new kText2D[]{t.gameObject.GetComponent<kText2D>()}).ToArray();
                }
            }
        }
    }

    public override void Start()
    {
        base.Start();
    }
    
    public override void Update()
    {
        base.Update();
    }

    public override void ResetLogic()
    {
        base.ResetLogic();
    }

    public override void ResetData()
    {
        base.ResetData();
    }
    
    public override void ResetWindows()
    {
        base.ResetWindows();
    }

    public override void ResetWindowQuiz()
    {
        base.ResetWindowQuiz();
    }
    
    /// <summary>
    /// Labels are hidden through SetVisible and markers by disabling their Renderer, so the objects
    /// stay active and can still be found by name.
    /// </summary>
    public virtual void HideCities()
    {
        int index = 0;
        
        for (index = 0; index < citiesText.Length; index++)
        {
            citiesText[index].SetVisible( false );
        }
        
        for (index = 0; index < cities.Length; index++)
        {
            cities[index].GetComponent<Renderer>().enabled = false;
        }
    }
    
    /// <summary>
    /// Only shows things and never hides them. With a list of A and B, the labels and markers named
    /// A and B are turned on, and a city already shown by the question stays visible.
    /// </summary>
    public virtual void ShowRightAnswers()
    {
        int index = 0;
        int indexRight = 0;
        
        for (indexRight = 0; indexRight < citiesRightAnswer.Length; indexRight++)
        {
            for (index = 0; index < citiesText.Length; index++)
            {
                if (citiesText[index].name == citiesRightAnswer[indexRight])
                {
                    citiesText[index].SetVisible( true );
                }
            }
            
            for (index = 0; index < cities.Length; index++)
            {
                if (cities[index].name == citiesRightAnswer[indexRight])
                {
                    cities[index].GetComponent<Renderer>().enabled = true;
                }
            }
        }
    }
    
    public override IEnumerator DoShowQuestion(int shuffle)
    {
        // Polls every half second until a current node exists, so the question is never built from
        // an empty node.
        while( currentNode == null )
        {
            yield return new WaitForSeconds(0.5f);
            Debug.Log ("!currentNode");
        }
        
        if( windowQuiz && gotNodes && currentNode != null )
        {
            windowQuiz.SetQuestion( (verticalSpace ? "\n" : "") + GetQuestion(allNodes, currentNode) + (verticalSpace ? "\n" : ""));
    
            // Cleared so right answers from the previous question do not carry over.
            rightClickObjects = new LogicQuizClickObjectData[]{};
            
            if( currentNode.HasAttribute( clickAttributeName ) )
            {
              // Only the first character of the delimiter string is used. Every click object whose
              // name is listed counts as a right answer, in any order.
              string[] strs = currentNode.attributes[clickAttributeName].Split(clickAttributeNameDelimiter[0]);
              for(int index = 0; index < clickObjects.Length; index++)
              {
                if( clickObjects[index] != null && clickObjects[index].click && IsStringInArray(clickObjects[index].click.name, strs) )
                {
                  rightClickObjects = rightClickObjects.Concat(new LogicQuizClickObjectData[]{clickObjects[index]}).ToArray();
                }
              }
            }
            else
            {
              // Without the plain attribute, the attribute name with a number appended (1, 2, and
              // so on up to 99) is read, stopping at the first gap. Each step becomes one queue
              // entry listing click-object indexes. For example, steps "a" and "b;c" give the
              // entries [a] and [b, c].
              LogicQuizClickObjectData queueData = new LogicQuizClickObjectData();
              queueData.queue = true;
              
              for( int j = 1; j < 100; j++ )
              {
                if( !currentNode.HasAttribute( clickAttributeName + j ) ) break;
                
                string[] strs = currentNode.attributes[clickAttributeName + j].Split(clickAttributeNameDelimiter[0]);
                
                queueData.queueIndexes = queueData.queueIndexes.Concat(new LogicQuizClickObjectQueueIndexData[]{new LogicQuizClickObjectQueueIndexData()}).ToArray();
                
                for(int index = 0; index < clickObjects.Length; index++)
                {
                  if( clickObjects[index].click && IsStringInArray(clickObjects[index].click.name, strs) )
                  {
                    queueData.queueIndexes[queueData.queueIndexes.Length - 1].list = queueData.queueIndexes[queueData.queueIndexes.Length - 1].list.Concat(new int[]{index}).ToArray();
                  }
                }
              }
              
              rightClickObjects = rightClickObjects.Concat(new LogicQuizClickObjectData[]{queueData}).ToArray();
            }
            
            
            if( currentNode.HasAttribute( cityAttributeName ) )
            {
              // The named city is shown and every other one is hidden, before any answer is given.
              string s = currentNode.attributes[cityAttributeName];
              for(int index = 0; index < citiesText.Length; index++)
              {
                if( citiesText[index].name == s  )
                {
                  citiesText[index].SetVisible( true );
                }
                else
                {
                  citiesText[index].SetVisible( false );
                }
              }
              
              for(int index = 0; index < cities.Length; index++)
              {
                if( cities[index].name == s  )
                {
                  cities[index].GetComponent<Renderer>().enabled = true;
                }
                else
                {
                  cities[index].GetComponent<Renderer>().enabled = false;
                }
              }
            }
            
            if( currentNode.HasAttribute( citiesAttributeName ) )
            {
              string s = currentNode.attributes[citiesAttributeName];
              // The value is split on ';'. If the attribute is absent, the list is cleared so
              // nothing from an earlier question is revealed after the next answer.
              citiesRightAnswer = s.Split(";"[0]);
            }
            else
            {
              citiesRightAnswer = new string[]{};
            }
            
            DoShowScore();
            
            // The window is only shown when it is disabled or fading out, so an already visible
            // window is left as it is.
            if (!windowQuiz.enabled || windowQuiz.GetFadingState() == GUIFadingState.FadingOut)
            {
                windowQuiz.Show();
            }
        }

        // Feedback is prepared even when the checks above skipped building the question.
        if (feedback)
        {
            feedback.PrepareFeedback();
        }
    }
}
