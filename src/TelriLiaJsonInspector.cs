/*
 * Builds a list of TelriLia function structs, turns it into a JSON-like object text, and
 * dispatches incoming JSON request strings to request handlers. The public Add...Function methods
 * each replace the list with a single function, while the ...Test variants append a sample one, so
 * GetParameters, which needs exactly one entry, works only after the former. Request text goes
 * through ExecuteRequestFunction, which reuses a cached handler for identical text or builds one
 * from a keyword in the text, caches it, processes it once, and then executes it. In test mode,
 * Update works as an inspector console: each ticked flag triggers its action once and is then
 * cleared.
 */
using System;
using System.Xml.Serialization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Debug = RenderSharp.Debug;

[Serializable()]
[ExecuteInEditMode()]
public class TelriLiaJsonInspector : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    /// <summary>
    /// Gates all of Update, including the per-frame Update of each stored function; while it is
    /// off, the trigger flags below have no effect.
    /// </summary>
    public bool testModeOn = false;

    /// <summary>
    /// One-shot inspector triggers: Update appends the matching sample function through its Test
    /// method and resets the flag.
    /// </summary>
    public bool addReadyFunction = false;
    public bool addExecuteWebMenuFunction = false;
    public bool addTitleFunction = false;

    public bool addFullScreenFunction = false;

    public bool addStartDragFunction = false;
    public bool addStopDragFunction = false;

    public bool addFlushInputFunction = false;

    public bool addMeshDropFunction = false;
    public bool addImageDropFunction = false;
    public bool addExerciseDropFunction = false;

    bool addOpen3DFunction = false;

    /// <summary>
    /// Inserted verbatim as the JSON value in the simulated full-screen request, so it must be
    /// valid JSON text such as "0" or "1".
    /// </summary>
    string fullScreenValue = "0";
    /// <summary>
    /// Inserted verbatim as the skinSize number in the simulated skin-resize request.
    /// </summary>
    string skinSizeValue = "100";

    /// <summary>
    /// One-shot triggers for simulated incoming requests, each cleared before its request runs.
    /// </summary>
    bool testFullScreenRequest = false;

    bool testSkinResizeRequest = false;

    bool testUpdateStateRequest = false;

    /// <summary>
    /// One-shot trigger; Update logs GetJson once and clears it.
    /// </summary>
    public bool printJson = false;
    /// <summary>
    /// Once set through SetPrintExecuteRequestResult, every executed request logs its JSON and its
    /// result.
    /// </summary>
    bool printExecuteRequestResult = false;

    bool printFunctions = false;

    [Space(10)]
    public TelriLiaFunctionStruct[] functions = new TelriLiaFunctionStruct[0];

    /// <summary>
    /// Cache of request handlers looked up by their exact jsonData text; entries are only ever
    /// added.
    /// </summary>
    TelriLiaRequestFunctionStruct[] requestFunctions = new TelriLiaRequestFunctionStruct[0];

    /// <summary>
    /// Test variants append with placeholder arguments, so ticking a flag repeatedly adds several
    /// entries, unlike the non-Test variants.
    /// </summary>
    public virtual void AddReadyFunctionTest()
    {
        functions = functions.Concat(new TelriLiaFunctionStruct[]{ new TelriLiaReadyStruct() }).ToArray();

        return;
    }

    public virtual void AddExecuteWebMenuFunctionTest()
    {
        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaExecuteWebMenuStruct("url")}).ToArray();

        return;
    }

    public virtual void AddTitleFunctionTest()
    {
        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaTitleStruct("_title") }).ToArray();

        return;
    }

    public virtual void AddFullScreenFunctionTest()
    {
        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaFullScreenStruct(true)}).ToArray();

        return;
    }

    public virtual void AddStartDragFunctionTest()
    {
        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaStartDragStruct()}).ToArray();
    }

    public virtual void AddStopDragFunctionTest()
    {
        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaStopDragStruct() }).ToArray();
    }

    public virtual void AddFlushInputFunctionTest()
    {
        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaFlushInputStruct() }).ToArray();
    }

    public virtual void AddMeshDropFunctionTest()
    {
        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaMeshDropStruct(new string[] { "_a", "_a_data", "_b", "_b_data" }) }).ToArray();
    }

    public virtual void AddImageDropFunctionTest()
    {
        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaImageDropStruct("_buttonTitle", "_imageData") }).ToArray();
    }

    public virtual void AddExerciseDropFunctionTest()
    {
        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaExerciseDropStruct("_exerciseType", "_imageData", "_stateData", "_targetTool") }).ToArray();
    }
    public virtual void AddOpen3DFunctionTest()
    {
        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaOpen3DStruct("_id") }).ToArray();
    }

    /// <summary>
    /// Non-Test variants clear the list first, leaving exactly the one new function, which is the
    /// state GetParameters requires.
    /// </summary>
    public virtual void AddReadyFunction()
    {
        functions = new TelriLiaFunctionStruct[0];

        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaReadyStruct() }).ToArray();

        return;
    }

    public virtual void AddExecuteWebMenuFunction(string url)
    {
        functions = new TelriLiaFunctionStruct[0];

        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaExecuteWebMenuStruct(url) }).ToArray();

        return;
    }

    public virtual void AddTitleFunction(string title)
    {
        functions = new TelriLiaFunctionStruct[0];

        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaTitleStruct(title) }).ToArray();

        return;
    }

    public virtual void AddFullScreenFunction(bool fullscreen)
    {
        functions = new TelriLiaFunctionStruct[0];

        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaFullScreenStruct(fullscreen) }).ToArray();

        return;
    }

    public virtual void AddStartDragFunction()
    {
        functions = new TelriLiaFunctionStruct[0];

        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaStartDragStruct() }).ToArray();
    }

    public virtual void AddStopDragFunction()
    {
        functions = new TelriLiaFunctionStruct[0];

        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaStopDragStruct() }).ToArray();
    }

    public virtual void AddFlushInputFunction()
    {
        functions = new TelriLiaFunctionStruct[0];

        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaFlushInputStruct() }).ToArray();
    }

    public virtual void AddMeshDropFunction(string[] _params)
    {
        functions = new TelriLiaFunctionStruct[0];

        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaMeshDropStruct(_params) }).ToArray();
    }

    public virtual void AddImageDropFunction(string imageData, string buttonTitle)
    {
        functions = new TelriLiaFunctionStruct[0];

        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaImageDropStruct(imageData, buttonTitle) }).ToArray();
    }

    public virtual void AddExerciseDropFunction(string imageData, string exerciseType, string stateData, string targetTool)
    {
        functions = new TelriLiaFunctionStruct[0];

        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaExerciseDropStruct(imageData, exerciseType, stateData, targetTool)}).ToArray();
    }

    public virtual void AddLexiconItemOpenFunction(string lexiconId, string lang)
    {
        functions = new TelriLiaFunctionStruct[0];

        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaLexiconItemOpenStruct(lexiconId, lang) }).ToArray();
    }

    public virtual void AddOpen3DFunction(string id)
    {
        functions = new TelriLiaFunctionStruct[0];

        functions = functions.Concat(new TelriLiaFunctionStruct[] { new TelriLiaOpen3DStruct(id) }).ToArray();
    }


    /// <summary>
    /// Linear search by exact string equality, so text that differs only in whitespace or key order
    /// counts as a new request; an empty cache or no match returns null.
    /// </summary>
    public virtual TelriLiaRequestFunctionStruct FindRequest(string jsonData)
    {
        int i = 0;

        for (i = 0; i < requestFunctions.Length; i = i + 1)
        {
            if (requestFunctions[i].jsonData == jsonData)
            {
                return requestFunctions[i];
            }

        }

        return null;

    }
    /// <summary>
    /// Reuses a cached handler when possible; otherwise builds one from the request name in the
    /// text, registers it, processes it once, and then executes it like a cached one.
    /// </summary>
    public virtual void ExecuteRequestFunction(string jsonData)
    {
        TelriLiaRequestFunctionStruct func = FindRequest(jsonData);

        if (func == null)
        {
            // Names are checked in this order with a plain substring test, so text containing
            // several of them takes the first listed; text matching none leaves func null and the
            // call does nothing.
            if (jsonData.Contains("OnRequestForFullScreen"))
            {
                func = new TelriLiaRequestForFullScreenFunctionStruct(jsonData);

            }
            else if (jsonData.Contains("OnRequestForSkinResize"))
            {
                func = new TelriLiaRequestForSkinResizeFunctionStruct(jsonData);
            }
            else if (jsonData.Contains("OnRequestForUpdateState"))
            {
                func = new TelriLiaRequestForUpdateStateFunctionStruct(jsonData);
            }
            else if (jsonData.Contains("OnGetSavedState"))
            {
				func = new TelriLiaRequestForGetSavedStateFunctionStruct(jsonData);
			}

			if (func != null)
            {

                // Caching before the one-time ProcessRequest means a later call with the same text
                // goes straight to ExecuteRequest.
                requestFunctions = requestFunctions.Concat(new TelriLiaRequestFunctionStruct[] { func}).ToArray();

                func.ProcessRequest();

            }

        }

        if (func != null)
        {
            // Runs on every call, for both cached and newly built handlers.
            func.ExecuteRequest();

            if(printExecuteRequestResult && func != null)
            {
                Debug.Log(func.GetJson());
                func.PrintResult();
            }
        }

    }

    public virtual void PrintFunctions()
    {
        int i = 0;
        // Starting from null still works because string concatenation treats null as empty; with
        // no functions the log is given null.
        string result = null;

        for (i = 0; i < functions.Length; i = i + 1)
        {
            result += functions[i].PrintFunction() + "\n";
        }

        Debug.Log(result);
    }

    public virtual void PrintJson()
    {
        Debug.Log(GetJson());
    }

    public virtual void SetPrintExecuteRequestResult(bool print)
    {
        printExecuteRequestResult = print;
    }

    /// <summary>
    /// Wraps each function's own JSON text in braces, with a tab-indented comma between entries.
    /// Example: functions A and B give "{\n" + A + "\t,\n" + B + "}\n", and an empty list gives
    /// "{\n}\n".
    /// </summary>
    public virtual string GetJson()
    {
        int i = 0;
        string result = "";
        string indent = "\t";

        result += "{\n";



        for (i = 0; i < functions.Length; i = i + 1)
        {
            result += functions[i].GetJson();

            // Skipping the separator after the last entry keeps a trailing comma out of the
            // output.
            if (i < (functions.Length-1))
            {
                result += indent + ",\n";
            }
        }

        result += "}\n";

        return result;
    }

    /// <summary>
    /// Meaningful only when the list holds exactly one function; in any other case, or when that
    /// function yields null or an empty array, it logs a message and returns null.
    /// </summary>
    public virtual object[] GetParameters()
    {
        object[] result = null;

        if(functions != null && functions.Length == 1)
        {
            result = functions[0].GetParameters();

            if(result != null && result.Length > 0)
            {
                return result;
            }

            Debug.Log("TelriLiaJsonInspector.GetParameters(): Bad Call This function never give data[] result!");
        }
        else
        {
            Debug.Log("TelriLiaJsonInspector.GetParameters(): Bad Call there is no functtion or more then one!");
        }

        return null;
    }

    /// <summary>
    /// With ExecuteInEditMode this also runs in the editor, so ticking a flag there takes effect
    /// without entering play mode.
    /// </summary>
    public virtual void Update()
    {
        int i = 0;

        if (testModeOn)
        {
            for (i = 0; i < functions.Length; i = i + 1)
            {
                // Each stored function gets its own per-frame Update, but only while test mode is
                // on.
                functions[i].Update();
            }

            if (addReadyFunction)
            {
                AddReadyFunctionTest();

                addReadyFunction = false;
            }

            if (addExecuteWebMenuFunction)
            {
                AddExecuteWebMenuFunctionTest();

                addExecuteWebMenuFunction = false;
            }

            if (addTitleFunction)
            {
                AddTitleFunctionTest();

                addTitleFunction = false;
            }

            if (addFullScreenFunction)
            {
                AddFullScreenFunctionTest();

                addFullScreenFunction = false;
            }

            if (addStartDragFunction)
            {
                AddStartDragFunctionTest();

                addStartDragFunction = false;
            }

            if (addStopDragFunction)
            {
                AddStopDragFunctionTest();

                addStopDragFunction = false;
            }

            if (addFlushInputFunction)
            {
                AddFlushInputFunctionTest();

                addFlushInputFunction = false;
            }

            if (addMeshDropFunction)
            {
                AddMeshDropFunctionTest();

                addMeshDropFunction = false;
            }

            if (addImageDropFunction)
            {
                AddImageDropFunctionTest();

                addImageDropFunction = false;
            }

            if (addExerciseDropFunction)
            {
                AddExerciseDropFunctionTest();

                addExerciseDropFunction = false;
            }

            if (addOpen3DFunction)
            {
                AddOpen3DFunctionTest();

                addOpen3DFunction = false;
            }


            if (printFunctions)
            {
                PrintFunctions();

                printFunctions = false;
            }

            if (printJson)
            {
                PrintJson();

                printJson = false;
            }

            if (testFullScreenRequest)
            {
                // Cleared before the call, so the request fires only once even if it throws.
                testFullScreenRequest = false;

                // Example: fullScreenValue "1" yields {"OnRequestForFullScreen":{"fullScreen":1}},
                // and sending the same text again reuses the cached handler.
                ExecuteRequestFunction("{\"OnRequestForFullScreen\":{\"fullScreen\":" + fullScreenValue + "}}" );
            }

            if (testSkinResizeRequest)
            {
                testSkinResizeRequest = false;

                ExecuteRequestFunction("{\"OnRequestForSkinResize\":{\"skinSize\":" + skinSizeValue + "}}");
            }

            if (testUpdateStateRequest)
            {
                testUpdateStateRequest = false;

                // Because the text never changes, every test after the first reuses the same
                // cached handler without processing it again.
                ExecuteRequestFunction("{\"OnRequestForUpdateState\":{}}");
            }

        }

    }
}
