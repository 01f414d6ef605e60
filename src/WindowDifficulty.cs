/*
 * Shows a window with up to three buttons labelled by the "szint1", "szint2" and "szint3"
 * attributes of the language XML node at xmlChildIndex. Pressing one sends SetDifficulty with that
 * button's position to the logic object's GameObject and hides the window. LoadTexts rebuilds the
 * text dictionary on Start, OnEnable, a language change and when a hierarchy window is attached.
 * Texts come from the JSON paths in textIds or from XML attributes, with right-to-left conversion
 * when the language needs it. The window is sized to the wider of its title bar and its buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class WindowDifficulty : kWindow
{
    public int xmlChildIndex = 0;
    public Logic logic;
    /// <summary>
    /// Half of this is the space below each button, and it is also counted into the window height.
    /// </summary>
    public float buttonMargin = 6.0f;

    /// <summary>
    /// Id to display text. Failed lookups store "..." for JSON ids and "?" for XML ids.
    /// </summary>
    protected Dictionary<string, string> texts = new Dictionary<string, string>();
    /// <summary>
    /// Slash-separated JSON paths loaded before the XML texts; empty by default.
    /// </summary>
    protected string[] textIds = new string[0];

    protected XMLNode rootNode;

    protected GUIHierarchyWindowDifficulty guiHierarchyWindowDifficulty;

    public override void Awake()
    {
        base.Awake();
    }

    public virtual void Start()
    {
        this.LoadTexts();
    }

    public override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Title width plus room for the close button and icon, never less than maxWidth. For example,
    /// a 140 px title, closable and centred (55), with a 24 px icon (+32) gives 227, which beats a
    /// maxWidth of 200.
    /// </summary>
    public virtual float GetTitleSizeMinimum(float maxWidth)
    {
        GUIStyle titleStyle = GUI.skin.GetStyle("Window Title Label");

        Vector2 titleSize = titleStyle.CalcSize(new GUIContent(this.title));
        int titleMargin = 10;

        if (this.closable == true)
        {
            titleMargin = this.titleAlign == WindowTitleAlign.Center ? 55 : 30;
        }

        if (this.iconType != WindowIconType.None)
        {
            GUIStyle iconStyle = this.GetCurrentIconStyle(k.data.IsRightToLeft());
            Vector2 iconSize = iconStyle.CalcSize(new GUIContent(""));

            titleMargin += Mathf.FloorToInt(iconSize.x + 8f);
        }

        return Mathf.Max(titleSize.x + titleMargin, maxWidth);
    }

    protected override void Header(Rect rect, bool isRTL, Event eventReference)
    {
        base.Header(rect, isRTL, eventReference);
    }

    public override void Content(Rect rect, bool isRTL, Event eventReference)
    {
        int i = 0;
        // Rect is a struct, so this widening only changes the local copy used to size the window.
        rect.width = this.GetTitleSizeMinimum(this.contentRect.width);

        // A button's index in this array is what SetDifficulty receives, so if "szint1" is
        // missing, "szint2" still sends 1.
        string[] order = new string[] { "szint1", "szint2", "szint3" };

        GUIStyle buttonStyle = new GUIStyle((GUIStyle)"button");

        float contentHeight = 0;

        for (i = 0; i < order.Length; i++)
        {
            if (this.texts.ContainsKey(order[i]) == true)
            {
                string buttonText = this.texts[order[i]];

                Vector2 buttonSize1 = buttonStyle.CalcSize(new GUIContent(buttonText));

                rect.width = Mathf.Max(rect.width, buttonSize1.x);

                // Height is measured at the width reached so far, so earlier buttons are measured
                // against a narrower width.
                float buttonHeight = buttonStyle.CalcHeight(new GUIContent(buttonText), rect.width);

                GUILayout.BeginHorizontal();

                if (GUILayout.Button(buttonText, buttonStyle))
                {
                    int[] _params = new int[] { i };

                    // DontRequireReceiver keeps SendMessage silent when no component on that
                    // GameObject has SetDifficulty.
                    this.logic.gameObject.SendMessage("SetDifficulty", _params, SendMessageOptions.DontRequireReceiver);

                    this.Hide();
                }

                GUILayout.EndHorizontal();

                GUILayout.Space(this.buttonMargin * 0.5f);

                contentHeight += buttonHeight + (this.buttonMargin * 0.5f);
            }
        }

        // Height is the button heights plus half-margins, plus 10 scaled by skinSize. Three 30 px
        // buttons with margin 6 at skin size 1 give 3 × 33 + 10 = 109.
        this.ResizeToContentSize(Mathf.FloorToInt(rect.width), Mathf.FloorToInt(contentHeight + 10 * kGlobals.skinSize));
    }

    protected override void Footer(Rect rect, bool isRTL, Event eventReference)
    {
        // Draws the base footer.
        base.Footer(rect, isRTL, eventReference);
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }

    public override void OnLanguageChanged(object[] _params)
    {
        this.LoadTexts();
    }

    public virtual void OnSkinChanged(object[] _params)
    {
    }

    protected virtual string GetText(string id)
    {
        // Missing ids read as "...".
        string output = "";

        if (this.texts.ContainsKey(id) == true)
        {
            output = this.texts[id];
        }
        else
        {
            output = "...";
        }

        return output;
    }

    protected virtual void GetWindowTitle()
    {
        this.title = this.GetText("cim");
    }

    public override void OnEnable()
    {
        base.OnEnable();

        this.LoadTexts();
    }

    protected virtual void LoadTexts()
    {
        int i = 0;

        // Cleared first because Dictionary.Add throws on a duplicate id when texts are loaded
        // again.
        this.texts.Clear();

        for (i = 0; i < this.textIds.Length; i++)
        {
            this.AddText(this.textIds[i]);
        }

        this.AddText("cim", new int[] { this.xmlChildIndex });
        this.AddText("szint1", new int[] { this.xmlChildIndex });
        this.AddText("szint2", new int[] { this.xmlChildIndex });
        this.AddText("szint3", new int[] { this.xmlChildIndex });

        // Runs last, because the title is read from the texts just loaded.
        this.GetWindowTitle();
    }

    protected virtual void AddText(string id)
    {
        this.AddText(id, new int[0]);
    }

    public override void Hide()
    {
        base.Hide();
    }

    public override void Show()
    {
        base.Show();
    }

    protected virtual void AddText(string id, int[] indexList)
    {
        int i = 0;

        if (indexList.Length == 0)
        {
            if (kUtils.StringEmpty(id) == false)
            {
                // Splits a JSON path into its parent path and final key: "menu/items/start" gives
                // path "menu/items/" and key "start". The full id must exist in the language JSON.
                string[] idsPath = id.Split("/"[0]);

                string path = "";
                string idom = "";

                for (i = 0; i < idsPath.Length; i++)
                {
                    if (i < idsPath.Length - 1)
                    {
                        path += idsPath[i] + "/";
                    }
                    else
                    {
                        idom = idsPath[i];
                    }
                }

                if (kJson.JsonContainsKey(kData.language.service, id) == true)
                {
                    try
                    {
                        JsonData jsonValue = kJson.JsonGetData(kData.language.service, path);
                        string text = kJson.JsonToString(jsonValue[idom]);

                        if (kService.data.IsRightToLeft() == true)
                        {
                            text = kConverter.TextToRTL(text);
                        }

                        this.texts.Add(id, text);

                        if (this.guiHierarchyWindowDifficulty != null)
                        {
                            // The hierarchy window receives the unconverted text, not the
                            // right-to-left version.
                            this.guiHierarchyWindowDifficulty.AddText(id, kJson.JsonToString(jsonValue[idom]));
                        }
                    }
                    catch (System.Exception e)
                    {
                        this.texts.Add(id, "...");
                    }
                }
                else
                {
                    this.texts.Add(id, "...");
                }
            }
        }
        else
        {
            // Walks the root's children by the given indices. An index out of range, or a missing
            // attribute, stores "?". If the root is null nothing is stored, and GetText then
            // yields "...".
            this.rootNode = kData.language.dataXML;

            if (this.rootNode != null)
            {
                XMLNode node = this.rootNode;

                for (i = 0; i < indexList.Length; i++)
                {
                    if (node.children.Length > indexList[i])
                    {
                        node = node.children[indexList[i]];
                    }
                    else
                    {
                        node = null;

                        break;
                    }
                }

                if (node != null && node.HasAttribute(id) == true)
                {
                    if (k.data.IsRightToLeft() == true)
                    {
                        this.texts.Add(id, kConverter.TextToRTL(node.attributes[id], this.GetType().Name + node.attributes[id]));
                    }
                    else
                    {
                        this.texts.Add(id, node.attributes[id]);
                    }

                    if (this.guiHierarchyWindowDifficulty != null)
                    {
                        this.guiHierarchyWindowDifficulty.AddText(id, node.attributes[id]);
                    }
                }
                else
                {
                    this.texts.Add(id, "?");
                }
            }
        }
    }

    public virtual void SetGUIHierarchyWindowDifficulty(GUIHierarchyWindowDifficulty _guiHierarchyWindow)
    {
        this.guiHierarchyWindowDifficulty = _guiHierarchyWindow;

        // Reloads so the newly attached hierarchy window receives every text.
        this.LoadTexts();
    }

    public override System.Type GetGUIHierarchyWindowType()
    {
        return typeof(GUIHierarchyWindowDifficulty);
    }
}
