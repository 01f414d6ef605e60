/*
 * Builds a scene hierarchy of leader lines, text labels and orbit cameras from scene data held by
 * a TextStructureManager, and loads that data from a text asset or from JSON downloaded over HTTP.
 * Public bool flags act as one-shot commands that Update polls each frame; most are cleared after
 * their action runs, and the download chain sets the next flag itself, from loadJsonList to
 * getJsonData to updateJsonDataWWW. GenerateStructure works down from scene to view to text, and
 * inner levels read fields the outer level has just set (firstTextLayer, linesGroup, textsGroup,
 * cameraOrbit). TextStructureManagerTextData holds one label's text, 3D anchor and line endpoints,
 * and draws IMGUI controls to edit them.
 */
using System;

using System.Collections.Generic;
using System.Linq;

using System.Collections;

using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[System.Serializable]
public class TextStructureFactory : MonoBehaviour
{

    [HideInInspector]
    public string additionalProperties;

    /// <summary>
    /// Newline-separated list of JSON URLs. DoLoadJsonList fills it and GetJsonData splits it into
    /// jsonData entries.
    /// </summary>
    public string jsonList = "";
    /// <summary>
    /// One entry per URL, holding its pending download and later its raw JSON or error text.
    /// </summary>
    public TextStructureManagerJsonData[] jsonData = new TextStructureManagerJsonData[0];


    public TextStructureManager textStructureManager;

    public TextAsset textData;
    public bool loadData;

    /// <summary>
    /// Scene to build. GetSceneById matches scene ids against this field, and LoadData(int, int)
    /// overwrites it.
    /// </summary>
    public string sceneId;
    public bool generateStructure;

    public bool loadJsonList;
    public bool getJsonData;
    /// <summary>
    /// Update does not clear this flag, so the download coroutine is started again every frame
    /// until UpdateJsonDataWWW finds no pending download and clears it.
    /// </summary>
    public bool updateJsonDataWWW;

    GameObject textStructureRootObj;
    GameObject linesRootObj;
    GameObject textsRootObj;
    GameObject camerasRootObj;
    kCameraOrbit cameraOrbit;
    GameObject cameraOrbitObj;

    GameObject linesGroupObj;
    GameObject textsGroupObj;

    kLine[] lines = new kLine[0];

    kLineGlobalSettings linesGroup;
    kText2DGlobalSettings textsGroup;
    TextLayer textLayer;
    /// <summary>
    /// Working fields, overwritten on each pass of the GenerateStructure levels and of
    /// GetDataXMLString.
    /// </summary>
    kLine line;
    kText2D text;
    TextStructureManagerSceneData sceneData;

    /// <summary>
    /// User layer found by the scene-level GenerateStructure. The view and text levels put their
    /// objects on it.
    /// </summary>
    int firstTextLayer;

    /// <summary>
    /// Names for the generated objects, used as they stand. Group and item numbers are appended to
    /// them.
    /// </summary>
    string textStructureRootObjName = "feliratok";
    string lineObjName = "jelolo";
    string textObjName = "text";
    string camerasRootObjName = "kamerak";


    /// <summary>
    /// Each flag is handled at most once per frame. loadData is checked before generateStructure,
    /// so when both are set in the same frame the structure is built from the data just loaded.
    /// </summary>
    public virtual void Update()
    {
        if (loadData)
        {
            LoadData();
            loadData = false;
        }
        if (generateStructure)
        {
            GenerateStructure();
            generateStructure = false;
        }

        if (loadJsonList)
        {
            // The coroutine waits on its download, so getJsonData is set in a later frame, not in
            // this pass.
            StartCoroutine(DoLoadJsonList());
            loadJsonList = false;
        }
        if (getJsonData)
        {
            GetJsonData();
            getJsonData = false;
        }
        if (updateJsonDataWWW)
        {
            StartCoroutine(UpdateJsonDataWWW());
        }
    }

    /// <summary>
    /// Creates a camera object with Camera, GUILayer and kCameraOrbit, and a separate "_target"
    /// object under the same parent for it to orbit. The new camera is then registered with the
    /// shared camera manager.
    /// </summary>
    public virtual kCameraOrbit CreateCameraOrbit(string name, Transform parent, float fov, int cullingMask)
    {
        cameraOrbitObj = new GameObject(name);
        cameraOrbitObj.transform.SetParent(parent);
        cameraOrbitObj.AddComponent<Camera>();
        cameraOrbitObj.AddComponent<GUILayer>();
        cameraOrbit = cameraOrbitObj.AddComponent<kCameraOrbit>();
        cameraOrbit.target = new GameObject(name + "_target").transform;
        cameraOrbit.target.SetParent(parent);
        cameraOrbit.GetComponent<Camera>().fieldOfView = fov;
        cameraOrbit.GetComponent<Camera>().cullingMask = cullingMask;

        // The manager is looked up lazily and cached on k, so later calls skip the scene search.
        if (k.cameraManager == null)
        {
            k.cameraManager = FindObjectOfType<kCameraManager>();
        }
        // Concat plus ToArray builds a new array one element longer, with the new camera last.
        k.cameraManager.cameras = k.cameraManager.cameras.Concat(new kCameraControl[] { cameraOrbit }).ToArray();

        return cameraOrbit;
    }

    /// <summary>
    /// Scene level. Each call adds new view groups under the same roots without removing earlier
    /// ones.
    /// </summary>
    public virtual void GenerateStructure(TextStructureManagerSceneData sceneData)
    {
        int i = 0;

        if (sceneData != null)
        {

            // The root objects are created only when missing and then reused. Line and text roots
            // go under the textStructureRootObj, and the camera root goes directly under this
            // component's transform.
            if (textStructureRootObj == null)
            {
                textStructureRootObj = new GameObject(textStructureRootObjName);
                textStructureRootObj.transform.SetParent(transform);
            }

            if (camerasRootObj == null)
            {
                camerasRootObj = new GameObject(camerasRootObjName);
                camerasRootObj.transform.SetParent(transform);
            }

            if (linesRootObj == null)
            {
                linesRootObj = new GameObject(lineObjName);
                linesRootObj.transform.SetParent(textStructureRootObj.transform);
            }

            if (textsRootObj == null)
            {
                textsRootObj = new GameObject(textObjName);
                textsRootObj.transform.SetParent(textStructureRootObj.transform);
            }

            // Scans user layers 8 to 31 for the first one that is unnamed or named "text1". If
            // none matches, firstTextLayer stays 0.
            firstTextLayer = 0;
            for (i = 8; i < 32; i++)
            {
                if (LayerMask.LayerToName(i) == "" || LayerMask.LayerToName(i) == "text1")
                {
                    firstTextLayer = i;

                    break;
                }
            }

            // The view's array index becomes its group index, which sets object names, the camera
            // name and the extra culling bit.
            for (i = 0; i < sceneData.views.Length; i++)
            {
                GenerateStructure(sceneData.views[i], i);
            }
        }
    }
    /// <summary>
    /// View level. Creates numbered line and text groups, an orbit camera and a TextLayer, then
    /// builds each text. It relies on linesRootObj, textsRootObj, camerasRootObj and firstTextLayer
    /// set by the scene-level call.
    /// </summary>
    public virtual void GenerateStructure(TextStructureManagerViewData viewData, int groupIndex)
    {
        int i = 0;

        if (viewData != null)
        {

            // Names are one-based, so groupIndex 0 gives "jelolo_1" and "text_1".
            linesGroupObj = new GameObject(lineObjName + "_" + (groupIndex + 1));
            linesGroupObj.transform.SetParent(linesRootObj.transform);
            linesGroupObj.layer = firstTextLayer;
            linesGroup = linesGroupObj.AddComponent<kLineGlobalSettings>();

            textsGroupObj = new GameObject(textObjName + "_" + (groupIndex + 1));
            textsGroupObj.transform.SetParent(textsRootObj.transform);
            textsGroupObj.layer = firstTextLayer;
            textsGroup = textsGroupObj.AddComponent<kText2DGlobalSettings>();
            textsGroup.xmlParentIndex.overrideProperty = true;
            textsGroup.xmlParentIndex.xmlParentIndex = groupIndex;

            // GetDoubleDigit pads the number, giving "camera01" for group 0 and "camera10" for
            // group 9.
            cameraOrbit = CreateCameraOrbit("camera" + GetDoubleDigit(groupIndex + 1), camerasRootObj.transform, viewData.cameraData.fieldOfView, viewData.cameraData.cullingMask);
            // Adds one layer bit per group on top of the view's stored mask. For example,
            // firstTextLayer 8 and groupIndex 2 add 1 << 10, which is 1024.
            cameraOrbit.GetComponent<Camera>().cullingMask = cameraOrbit.GetComponent<Camera>().cullingMask | (1 << (firstTextLayer + groupIndex));

            cameraOrbit.transform.position = viewData.cameraData.cameraTransform.position;
            cameraOrbit.target.position = viewData.cameraData.targetTransform.position;


            // The TextLayer on this group is bound to this view's camera only.
            textLayer = textsGroupObj.AddComponent<TextLayer>();
            textLayer.cameras = new kCameraControl[] { cameraOrbit };


            for (i = 0; i < viewData.texts.Length; i++)
            {
                GenerateStructure(viewData.texts[i], groupIndex, i);
            }

        }
    }
    /// <summary>
    /// Text level. It must run after the view-level call, because it parents to textsGroup and
    /// linesGroup, which that call sets.
    /// </summary>
    public virtual void GenerateStructure(TextStructureManagerTextData textData, int groupIndex, int index)
    {
        int j = 0;

        if (textData != null)
        {

            text = new GameObject(textObjName + "_" + (groupIndex + 1) + "_" + (index + 1)).AddComponent<kText2D>();
            text.gameObject.layer = firstTextLayer;
            text.transform.SetParent(textsGroup.transform);
            text.transform.position = textData.text3DPosition;

            // Creates one kLine per stored endpoint and links each to this text.
            for (j = 0; j < textData.line3DPositions.Length; j++)
            {

                // The "_j" suffix is zero-based and added only when there are several endpoints.
                // Group 1, text 2 with two endpoints gives "jelolo_1_2_0" and "jelolo_1_2_1".
                line = new GameObject(lineObjName + "_" + (groupIndex + 1) + "_" + (index + 1)).AddComponent<kLine>();
                if (textData.line3DPositions.Length > 1)
                {
                    line.name += "_" + j;
                }
                line.gameObject.layer = firstTextLayer;
                // The position is set before SetParent, and SetParent keeps world position by
                // default, so the line stays at the stored world point.
                line.transform.position = textData.line3DPositions[j];
                line.transform.SetParent(linesGroup.transform);


                text.lines = text.lines.Concat(new kLine[] { line }).ToArray();
                // Points the line's base at the text object it belongs to.
                line.lineBase.gameObject = text.gameObject;
            }

            // The child index follows the same order in which GetDataXMLString writes each view's
            // text elements.
            text.xmlChildIndex = index;

        }
    }

    /// <summary>
    /// Left-pads to two characters. 7 gives "07", 12 gives "12", and 123 stays "123".
    /// </summary>
    public virtual string GetDoubleDigit(int index)
    {
        string s = index + "";

        if (s.Length < 2)
        {
            s = "0" + s;
        }

        return s;
    }

    /// <summary>
    /// Returns the first scene whose id equals the sceneId field, or null when none does.
    /// </summary>
    public virtual TextStructureManagerSceneData GetSceneById(string id)
    {
        int i = 0;

        for (i = 0; i < textStructureManager.scenes.Length; i++)
        {
            if (textStructureManager.scenes[i].id == sceneId)
            {
                return textStructureManager.scenes[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Null cameras are trimmed before new ones are appended. Data XML is written before the
    /// structure is generated.
    /// </summary>
    public virtual void GenerateStructure()
    {
        TrimCameraManagerList();
        WriteDataXML();
        if (textStructureManager != null)
        {
            GenerateStructure(GetSceneById(sceneId));
        }
    }

    /// <summary>
    /// GetDataXMLString runs first because it refreshes the sceneData field that the guard checks.
    /// When no scene matches, nothing is written.
    /// </summary>
    public virtual void WriteDataXML()
    {
        string url = "Assets/External Data/languages/hu/data/data.xml";
        string data = GetDataXMLString();

        if (textStructureManager != null && sceneData != null)
        {
            textStructureManager.WriteData(url, data);
        }
    }

    /// <summary>
    /// For each view i it writes a &lt;text{i+1}&gt; element with one self-closing text element per
    /// label, with no root element or declaration. Two views with one label each give &lt;text1&gt;
    /// and &lt;text2&gt; blocks of one line each.
    /// </summary>
    public virtual string GetDataXMLString()
    {
        int i = 0;
        int j = 0;

        string result = "";

        if (textStructureManager != null)
        {

            sceneData = GetSceneById(sceneId);

            // A null sceneData stops the loop at once, so the result is "".
            for (i = 0; sceneData != null && i < sceneData.views.Length; i++)
            {
                result += "<text" + (i + 1) + ">\n";

                for (j = 0; j < sceneData.views[i].texts.Length; j++)
                {
                    // SecurityElement.Escape replaces &, <, >, quotes and apostrophes with XML
                    // entities, so label text cannot break the attribute.
                    result += "\t<text text=\"" + System.Security.SecurityElement.Escape(sceneData.views[i].texts[j].text) + "\" />\n";
                }


                result += "</text" + (i + 1) + ">\n";
            }
        }

        return result;
    }

    /// <summary>
    /// Rebuilds the manager's camera array in order, keeping only non-null entries. Destroyed Unity
    /// objects also compare equal to null here.
    /// </summary>
    public virtual void TrimCameraManagerList()
    {
        int i = 0;

        kCameraControl[] cameraControls = new kCameraControl[0];
        if (k.cameraManager == null)
        {
            k.cameraManager = FindObjectOfType<kCameraManager>();
        }
        for (i = 0; i < k.cameraManager.cameras.Length; i++)
        {
            if (k.cameraManager.cameras[i] != null)
            {
                cameraControls = cameraControls.Concat(new kCameraControl[] { k.cameraManager.cameras[i] }).ToArray();
            }
        }

        k.cameraManager.cameras = cameraControls;
    }


    public virtual void LoadData()
    {
        if (textData != null)
        {
            LoadData(textData.text);
        }
    }

    /// <summary>
    /// Clears the old list and asks Update to start the download on the next frame.
    /// </summary>
    public virtual void LoadJsonList()
    {
        jsonList = "";
        loadJsonList = true;
    }

    /// <summary>
    /// On a download error jsonList keeps its current value, which is empty when started through
    /// LoadJsonList. getJsonData is set either way, so an empty list leads to an empty jsonData and
    /// an extraction over zero entries.
    /// </summary>
    public virtual IEnumerator DoLoadJsonList()
    {
        WWW message = new WWW("http://content.example/m3d/text_structure_manager_update.php");

        yield return message;

        if (!string.IsNullOrEmpty(message.error))
        {
            Debug.Log("Error downloading: " + message.error);
        }
        else
        {
            jsonList = message.text;
        }

        getJsonData = true;
    }

    /// <summary>
    /// Replaces jsonData with one entry per non-blank line. Each download starts right away, so all
    /// of them run at the same time.
    /// </summary>
    public virtual void GetJsonData()
    {
        int i = 0;

        TextStructureManagerJsonData newTextStructureManagerJsonData;

        jsonData = new TextStructureManagerJsonData[0];

        // "\n"[0] is the newline char. Trim then strips any trailing carriage return and spaces
        // from each line.
        string[] split = jsonList.Split("\n"[0]);

        for (i = 0; i < split.Length; i++)
        {
            split[i] = split[i].Trim();
            if (split[i] != "")
            {
                newTextStructureManagerJsonData = new TextStructureManagerJsonData();
                newTextStructureManagerJsonData.url = split[i];

                jsonData = jsonData.Concat(new TextStructureManagerJsonData[] { newTextStructureManagerJsonData }).ToArray();

                newTextStructureManagerJsonData.www = new WWW(newTextStructureManagerJsonData.url);
            }
        }

        updateJsonDataWWW = true;
    }

    public virtual IEnumerator UpdateJsonDataWWW()
    {
        int i = 0;
        bool stillDownloading = false;

        for (i = 0; i < jsonData.Length; i++)
        {
            if (jsonData[i].www != null)
            {
                stillDownloading = true;

                if (jsonData[i].started == false)
                {
                    yield return jsonData[i].www;
                    jsonData[i].started = true;
                }

                // Several runs can be active at once, since Update starts one every frame. Another
                // run may have cleared this entry while this one waited.
                if (jsonData[i].www == null)
                {
                    break;
                }

                if (!string.IsNullOrEmpty(jsonData[i].www.error))
                {
                    // The error message is stored in json in place of a body, so extraction
                    // receives that text for this entry.
                    jsonData[i].json = jsonData[i].www.error;
                    jsonData[i].www = null;
                    break;
                }
                else if (!string.IsNullOrEmpty(jsonData[i].www.text))
                {
                    jsonData[i].json = jsonData[i].www.text;
                    jsonData[i].www = null;
                    break;
                }
                else
                {
                    jsonData[i].json = jsonData[i].www.text;
                    jsonData[i].www = null;
                    break;
                }
            }
        }

        if (!stillDownloading)
        {
            updateJsonDataWWW = false;
            ExtractJsonSceneStruct();
        }
    }

    /// <summary>
    /// Hands every entry, including failed ones, to the manager in list order.
    /// </summary>
    public virtual void ExtractJsonSceneStruct()
    {
        int i = 0;

        for (i = 0; i < jsonData.Length; i++)
        {
            textStructureManager.ExtractJsonSceneStruct(jsonData[i]);
        }
    }

    /// <summary>
    /// Coroutine that appends one entry for the given URL and downloads it. On an error it only
    /// logs, and json keeps its default. An empty URL does nothing.
    /// </summary>
    public virtual IEnumerator GetJsonData(String url)
    {
        if (url != "")
        {
            Debug.Log(gameObject.name + " - GetJsonData " + url);

            TextStructureManagerJsonData newTextStructureManagerJsonData = new TextStructureManagerJsonData();

            jsonData = jsonData.Concat(new TextStructureManagerJsonData[] { newTextStructureManagerJsonData }).ToArray();

            newTextStructureManagerJsonData.www = new WWW(url);

            yield return newTextStructureManagerJsonData.www;

            if (!string.IsNullOrEmpty(newTextStructureManagerJsonData.www.error))
            {
                Debug.Log("Error downloading: " + newTextStructureManagerJsonData.www.error);
            }
            else
            {
                newTextStructureManagerJsonData.json = newTextStructureManagerJsonData.www.text;
                Debug.Log(gameObject.name + " - newTextStructureManagerJsonData.json <= newTextStructureManagerJsonData.www.text" ?? "");
            }
        }
    }


    /// <summary>
    /// Both indices must be in range for jsonData and for that entry's scene list, or an
    /// IndexOutOfRangeException is thrown. sceneId is set first so that a later GenerateStructure
    /// builds the selected scene.
    /// </summary>
    public virtual void LoadData(int jsonDataIndex, int sceneIndex)
    {
        Debug.Log(gameObject.name + " - LoadData " + jsonDataIndex + " " + sceneIndex);
        if (textStructureManager != null)
        {
            sceneId = jsonData[jsonDataIndex].jsonSceneStructData.scenes[sceneIndex];
			// The raw JSON passes through kJson.CleanJsonDataString before LitJson parses it into
			// a JsonData tree for the manager.
			textStructureManager.LoadData(LitJson.JsonMapper.ToObject(kJson.CleanJsonDataString(jsonData[jsonDataIndex].json)));
        }
    }

    /// <summary>
    /// Same parsing as the indexed overload, but from raw text, and sceneId is left unchanged.
    /// </summary>
    public virtual void LoadData(string text)
    {
        if (textStructureManager != null)
        {
            textStructureManager.LoadData(LitJson.JsonMapper.ToObject(kJson.CleanJsonDataString(text)));
        }
    }

}

/// <summary>
/// One parsed JSON entry's device name and its list of scene ids, indexed by LoadData(int, int).
/// </summary>
[System.Serializable]
public class TextStructureManagerJsonSceneStruct
{
    public string deviceName;
    public string[] scenes;

}

/// <summary>
/// One label: its text, screen and world anchor, its line endpoints, edit-mode flags and its
/// LineRenderer. DrawLabels edits it from OnGUI, and Update(kCameraControl) draws it each frame.
/// </summary>
[System.Serializable]
public class TextStructureManagerTextData
{

    public string text = "";
    /// <summary>
    /// Fraction of the camera-to-target distance at which the text is placed.
    /// </summary>
    [Range(0.2f, 1f)]
    public float textDepth = 1;
    /// <summary>
    /// -1 means not yet initialised. DrawLabels copies textDepth into it on the first call and then
    /// uses it to detect slider changes.
    /// </summary>
    float lastTextDepth = -1;

    /// <summary>
    /// Screen coordinates with y pointing up, as returned by WorldToScreenPoint.
    /// </summary>
    public Vector3 text2DPosition;
    public Vector3 text3DPosition;


    /// <summary>
    /// Single endpoint used for line widths and the first debug line. Per-line endpoints are kept
    /// in line3DPositions.
    /// </summary>
    public Vector3 line3DPosition;

    /// <summary>
    /// Vector3.zero marks an endpoint that has not been placed yet, and it is skipped when lines
    /// are drawn.
    /// </summary>
    public Vector3[] line3DPositions = new Vector3[0];

    public bool setTextPosition;
    public bool setLinePosition;
    /// <summary>
    /// One pending-placement flag per endpoint. DrawLabels resizes it whenever the endpoint count
    /// changes.
    /// </summary>
    public bool[] setLinePositions = new bool[0];
    public bool addLinePosition;
    public bool removeLinePosition;
    public int setLinePositionIndex;

    /// <summary>
    /// Keeps values serialized under the field name "remove" loading into this field.
    /// </summary>
    [FormerlySerializedAs("remove")]
    public bool doRemove;

    public LineRenderer lineRenderer;
    public LineRenderer[] lineRenderers = new LineRenderer[0];
    public bool lineRendererVisible;

    Vector3 lineFrom;
    Vector3 lineTo;

    Vector3 line2DPosition;

    Vector3[] tempLine3DPositions = new Vector3[0];

    float peakDistance;
    float baseDistance;
    /// <summary>
    /// Line width per unit of camera distance. At 10 units the width is 0.015.
    /// </summary>
    float lineWidth = 0.0015f;
    float peakLineWidth;
    float baseLineWidth;

    TextStructureManager textStructureManager;
    kCameraControl cameraControl;
    TextStructureManagerViewData view;



    /// <summary>
    /// A new label starts in placement mode, so its first DrawLabels call puts it at the cursor. It
    /// also starts with one unplaced endpoint.
    /// </summary>
    public TextStructureManagerTextData()
    {
        text = "[new text]";

        setTextPosition = true;

        textDepth = 1;

        line3DPositions = new Vector3[1];
    }

    public virtual void SetTextStructureManager()
    {
        SetTextStructureManager(textStructureManager);
    }

    public virtual void SetTextStructureManager(TextStructureManager _textStructureManager)
    {

        textStructureManager = _textStructureManager;
    }

    /// <summary>
    /// For example, a target 10 units from the camera with textDepth 0.5 gives 5.
    /// </summary>
    public virtual float GetTargetDistance(kCameraControl _cameraControl)
    {
        return Vector3.Distance(_cameraControl.target.position, _cameraControl.transform.position) * textDepth;
    }

    /// <summary>
    /// Casts a ray through the screen point with the current camera, using that camera's culling
    /// mask as the layer mask, and keeps the nearest hit that has a collider, because RaycastAll
    /// returns hits in no fixed order. With no hit, it falls back to ScreenToWorldPoint, where
    /// position.z is the depth from the camera.
    /// </summary>
    public virtual Vector3 GetHit(Vector3 position)
    {
        int i = 0;

        kCameraControl cameraControl = k.cameraManager.GetCurrentCamera();

        RaycastHit[] hits = null;


        hits = Physics.RaycastAll(cameraControl.GetComponent<Camera>().ScreenPointToRay(position), Mathf.Infinity, cameraControl.GetComponent<Camera>().cullingMask);

        float minDistance = Mathf.Infinity;
        int j = -1;
        for (i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider && hits[i].distance < minDistance)
            {
                minDistance = hits[i].distance;
                j = i;
            }
        }

        if (j > -1)
        {
            return hits[j].point;
        }
        else
        {
            return cameraControl.GetComponent<Camera>().ScreenToWorldPoint(position);
        }
    }

    /// <summary>
    /// Must be called from OnGUI because it uses IMGUI. It first applies pending add, remove and
    /// placement flags to the positions, then lays out and draws the text field, the buttons and
    /// the optional depth slider.
    /// </summary>
    public virtual void DrawLabels(kCameraControl _cameraControl)
    {
        int i = 0;

        Rect additionalLineButtonRect = new Rect();

        cameraControl = _cameraControl;

        if (lastTextDepth == -1)
        {
            lastTextDepth = textDepth;
        }

        Vector2 buttonSize = new Vector2(30, 20);

        Vector2 textSize = GUI.skin.button.CalcSize(new GUIContent(text));

        // While in placement mode the text follows the mouse at the target depth. Update clears
        // the mode when Fire1 is pressed.
        if (setTextPosition)
        {
            text3DPosition = _cameraControl.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, GetTargetDistance(_cameraControl)));
        }

        text2DPosition = _cameraControl.GetComponent<Camera>().WorldToScreenPoint(text3DPosition);


        // When the slider changes the depth, the view's camera is re-placed and the stored screen
        // point is projected again through GetHit.
        if (textDepth != lastTextDepth)
        {
            if (view != null)
            {
                view.PlaceCamera();
            }
            UpdateText3DPosition();

            lastTextDepth = textDepth;
        }

        if (setLinePosition)
        {
            line3DPosition = GetHit(new Vector3(Input.mousePosition.x, Input.mousePosition.y, GetTargetDistance(_cameraControl)));
        }

        if (addLinePosition)
        {
            line3DPositions = line3DPositions.Concat(new Vector3[] { Vector3.zero }).ToArray();
            addLinePosition = false;
        }
        // Removes the last endpoint, but never the only one.
        if (removeLinePosition)
        {
            if (line3DPositions.Length > 1)
            {
                tempLine3DPositions = new Vector3[line3DPositions.Length - 1];
                for (i = 0; i < line3DPositions.Length - 1; i++)
                {
                    tempLine3DPositions[i] = line3DPositions[i];
                }
                line3DPositions = tempLine3DPositions;
                removeLinePosition = false;
            }
        }

        for (i = 0; i < setLinePositions.Length; i++)
        {
            if (setLinePositions[i])
            {
                line3DPositions[i] = GetHit(new Vector3(Input.mousePosition.x, Input.mousePosition.y, GetTargetDistance(_cameraControl)));
            }
        }



        line2DPosition = _cameraControl.GetComponent<Camera>().WorldToScreenPoint(line3DPosition);


        // IMGUI y grows downward, so the screen y is flipped and the field is centred on it. With
        // Screen.height 1080, y 300 and a height of 20, the field's y is 1080 - 300 - 10 = 770.
        Rect textRect = new Rect(text2DPosition.x - textSize.x * 0.5f, Screen.height - text2DPosition.y - textSize.y * 0.5f, textSize.x, textSize.y);
        Rect setPositionButtonRect = new Rect(textRect.x, textRect.y + textRect.height, buttonSize.x, buttonSize.y);
        Rect removeButtonRect = new Rect(setPositionButtonRect.x + buttonSize.x, setPositionButtonRect.y, buttonSize.x, buttonSize.y);
        // Line buttons stack downward, one per endpoint, each 20 px lower. The third sits 40 px
        // below the first.
        Rect[] lineButtonRect = new Rect[line3DPositions.Length];
        for (i = 0; i < lineButtonRect.Length; i++)
        {
            lineButtonRect[i] = new Rect(setPositionButtonRect.x + buttonSize.x, setPositionButtonRect.y + i * buttonSize.y, buttonSize.x, buttonSize.y);
        }
        Rect addLineButtonRect_2 = new Rect(removeButtonRect.x + buttonSize.x, removeButtonRect.y, buttonSize.x * 0.5f, buttonSize.y);
        if (lineButtonRect.Length > 0)
        {
            additionalLineButtonRect = new Rect(lineButtonRect[lineButtonRect.Length - 1].x + buttonSize.x, lineButtonRect[lineButtonRect.Length - 1].y, buttonSize.x * 0.5f, buttonSize.y);
        }

        Rect removeLineButtonRect = new Rect(addLineButtonRect_2.x + addLineButtonRect_2.width, addLineButtonRect_2.y, buttonSize.x, buttonSize.y);



        GUIContent icon_setTextPosition = new GUIContent();
        GUIContent icon_setLinePosition = new GUIContent();

        GUIContent icon_addLinePosition = new GUIContent();
        icon_addLinePosition.text = "+";

        GUIContent icon_removeLinePosition = new GUIContent();
        icon_removeLinePosition.text = "-";

        GUIContent icon_remove = new GUIContent();

        // Icons come from the manager's resources when one is set. Otherwise short text captions
        // are used.
        if (textStructureManager != null)
        {
            icon_setTextPosition.image = textStructureManager.resources.textIcon;
            icon_setLinePosition.image = textStructureManager.resources.lineIcon;
            icon_remove.image = textStructureManager.resources.removeIcon;
        }
        else
        {
            icon_setTextPosition.text = "[...]";
            icon_setLinePosition.text = "<-";
            icon_remove.text = "X";
        }

        if (textStructureManager.IsDepthSliderVisible())
        {
            // A 60 px slider, half the text height tall, sits just above the text field. Its range
            // matches the Range attribute on textDepth.
            Rect depthSliderRect = new Rect(textRect.x, textRect.y - textRect.height * 0.5f, 60, textRect.height * 0.5f);
            textDepth = GUI.HorizontalSlider(depthSliderRect, textDepth, 0.2f, 1);
            textStructureManager.FreezeCamOnHover(depthSliderRect);
            // The camera is re-placed during the Repaint event while the pointer is over the
            // slider.
            if (Event.current.type == EventType.Repaint)
            {
                if (depthSliderRect.Contains(Event.current.mousePosition))
                {
                    view.PlaceCamera();
                }
            }
        }

        text = GUI.TextField(textRect, text, Mathf.FloorToInt(textSize.x));
        textStructureManager.FreezeCamOnHover(textRect);
        if (GUI.Button(setPositionButtonRect, icon_setTextPosition))
        {
            setTextPosition = true;
        }
        textStructureManager.FreezeCamOnHover(setPositionButtonRect);
        // Replacing the array clears every pending endpoint flag whenever the endpoint count
        // changes.
        if (setLinePositions.Length != lineButtonRect.Length)
        {
            setLinePositions = new bool[lineButtonRect.Length];
        }
        for (i = 0; i < lineButtonRect.Length; i++)
        {
            if (GUI.Button(lineButtonRect[i], icon_setLinePosition))
            {
                setLinePositions[i] = true;
            }
            textStructureManager.FreezeCamOnHover(lineButtonRect[i]);
        }
        if (GUI.Button(addLineButtonRect_2, icon_addLinePosition))
        {
            addLinePosition = true;
        }
        textStructureManager.FreezeCamOnHover(addLineButtonRect_2);
        // The minus button is shown only when removing would leave at least one endpoint.
        if (line3DPositions.Length > 1)
        {
            if (GUI.Button(additionalLineButtonRect, icon_removeLinePosition))
            {
                removeLinePosition = true;
            }
        }
        textStructureManager.FreezeCamOnHover(additionalLineButtonRect);
        if (GUI.Button(removeLineButtonRect, icon_remove))
        {
            // This only raises doRemove. The label is removed by whatever code reads the flag.
            doRemove = true;
        }
        textStructureManager.FreezeCamOnHover(removeLineButtonRect);
    }

    /// <summary>
    /// Reuses an object named "line_" plus the manager's postfix when it sits under the manager.
    /// Otherwise it creates one with a fresh material from a named shader and parents it to the
    /// manager.
    /// </summary>
    public virtual void CreateLineRenderer()
    {
        GameObject existingLineGameObj = GameObject.Find("line_" + textStructureManager.GetPostfix(this));
        if (existingLineGameObj != null && existingLineGameObj.transform.parent == textStructureManager.transform)
        {
            lineRenderer = existingLineGameObj.GetComponent<LineRenderer>();
            return;
        }
        if (textStructureManager != null)
        {

            lineRenderer = new GameObject("line_" + textStructureManager.GetPostfix(this)).AddComponent<LineRenderer>();
            lineRenderer.materials = new Material[0];
            lineRenderer.materials = lineRenderer.materials.Concat(new Material[] { new Material(Shader.Find("Hidden/QUANOVEX/LineShader")) }).ToArray();
            lineRenderer.transform.parent = textStructureManager.transform;
        }
    }

    /// <summary>
    /// Per-frame update. It refreshes the LineRenderer, or creates it once the anchor and first
    /// endpoint are placed. A Fire1 press ends any placement mode, and debug lines are drawn for
    /// placed endpoints.
    /// </summary>
    public virtual void Update(kCameraControl _cameraControl)
    {
        int i = 0;
        if (lineRenderer != null)
        {
            // Two positions per endpoint, running from the text anchor to the endpoint. Three
            // endpoints give 6 positions in pairs (0,1), (2,3) and (4,5). Pairs for unplaced
            // endpoints are left as they were.
            lineRenderer.positionCount = line3DPositions.Length * 2;
            for (i = 0; i < line3DPositions.Length; i++)
            {
                if (line3DPositions[i] != Vector3.zero)
                {
                    lineRenderer.SetPosition(i * 2 + 0, text3DPosition);
                    lineRenderer.SetPosition(i * 2 + 1, line3DPositions[i]);
                }
            }

            // Widths scale with camera distance, so the line keeps a similar on-screen thickness.
            // A text anchor 4 units away gives a start width of 0.006.
            peakDistance = Vector3.Distance(_cameraControl.transform.position, text3DPosition);
            baseDistance = Vector3.Distance(_cameraControl.transform.position, line3DPosition);
            peakLineWidth = peakDistance * lineWidth;
            baseLineWidth = baseDistance * lineWidth;

            lineRenderer.startWidth = peakLineWidth;
            lineRenderer.endWidth = baseLineWidth;


            // Puts the renderer on the first user layer that the camera renders, so that camera
            // draws it.
            for (i = 8; i < 32; i++)
            {
                if (k.cameraManager.IsLayerOnLayerMask(i, _cameraControl.GetComponent<Camera>().cullingMask))
                {
                    lineRenderer.gameObject.layer = i;
                    break;
                }
            }

            lineRenderer.enabled = lineRendererVisible;
        }
        else if (text3DPosition != Vector3.zero && line3DPositions.Length != 0)
        {
            if (line3DPositions[0] != Vector3.zero)
            {
                CreateLineRenderer();
            }
        }


        if (setTextPosition)
        {
            // GetButton is true while Fire1 is held, so the first frame of a press records the
            // mouse point and leaves placement mode.
            if (Input.GetButton("Fire1"))
            {
                text2DPosition.x = Input.mousePosition.x;
                text2DPosition.y = Input.mousePosition.y;
                setTextPosition = false;
            }
        }
        if (setLinePosition)
        {
            if (Input.GetButton("Fire1"))
            {
                line2DPosition.x = Input.mousePosition.x;
                line2DPosition.y = Input.mousePosition.y;
                setLinePosition = false;
            }
        }

        for (i = 0; i < setLinePositions.Length; i++)
        {
            if (setLinePositions[i])
            {
                if (Input.GetButton("Fire1"))
                {
                    line2DPosition.x = Input.mousePosition.x;
                    line2DPosition.y = Input.mousePosition.y;
                    setLinePositions[i] = false;
                }
            }
        }


        // Debug lines are drawn at the camera-to-target depth from the stored screen points. They
        // appear only through Debug.DrawLine output.
        if (line3DPosition != Vector3.zero)
        {
            lineFrom = _cameraControl.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(text2DPosition.x, text2DPosition.y, Vector3.Distance(_cameraControl.target.position, _cameraControl.transform.position)));

            lineTo = _cameraControl.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(line2DPosition.x, line2DPosition.y, Vector3.Distance(_cameraControl.target.position, _cameraControl.transform.position)));

            Debug.DrawLine(lineFrom, lineTo, Color.white);
        }

        for (i = 0; i < line3DPositions.Length; i++)
        {
            if (line3DPositions[i] != Vector3.zero)
            {
                lineFrom = _cameraControl.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(text2DPosition.x, text2DPosition.y, Vector3.Distance(_cameraControl.target.position, _cameraControl.transform.position)));

                lineTo = _cameraControl.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(line2DPosition.x, line2DPosition.y, Vector3.Distance(_cameraControl.target.position, _cameraControl.transform.position)));

                Debug.DrawLine(lineFrom, lineTo, Color.white);
            }
        }
    }

    /// <summary>
    /// The view is used to re-place its camera when the text depth changes.
    /// </summary>
    public virtual void SetView(TextStructureManagerViewData _view)
    {
        view = _view;
    }

    /// <summary>
    /// Does nothing until DrawLabels has stored a camera. After that it projects the stored screen
    /// point back into the scene at the current depth.
    /// </summary>
    public virtual void UpdateText3DPosition()
    {
        if (cameraControl != null)
        {
            text3DPosition = GetHit(new Vector3(text2DPosition.x, text2DPosition.y, GetTargetDistance(cameraControl)));
        }
    }

}
