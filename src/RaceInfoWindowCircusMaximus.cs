/*
 * A kWindow that shows a race's title, intro text and three difficulty choices, read from the
 * language data XML child at xmlChildIndex. It has two drawing paths. With a GUI hierarchy
 * component attached, Update pushes the texts into that component whenever updateText is raised on
 * ready, on a language change or when the hierarchy is assigned. Content draws the same texts with
 * IMGUI on every call and resizes the window to fit. Clicking a difficulty writes that level's
 * boost into the shared RaceLogicCircusMaximus and raises only that level's flag.
 */
using System;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class RaceInfoWindowCircusMaximus : kWindow {

    /// <summary>
    /// Index into dataXML.children. A value out of range throws in both LoadXML and Content.
    /// </summary>
    public int xmlChildIndex;

    /// <summary>
    /// Used as each button's left and right margin, and half of it as the vertical gap around the
    /// button row.
    /// </summary>
    public float buttonMargin = 20.0f;
    private RaceLogicCircusMaximus logic;

    private XMLNode node;
    private string rawTitle = "";
    private string kezdoSzoveg = "";
    private string difficulty0 = "";
    private string difficulty1 = "";
    private string difficulty2 = "";
    
    Color tempColor1;
    Color tempColor2;

    /// <summary>
    /// Stays set until a hierarchy component exists, so the texts are pushed as soon as one is
    /// attached.
    /// </summary>
    bool updateText;
    
    #region GUI Hierarchy
    protected GUIHierarchyRaceInfoWindowCircusMaximus guiHierarchyRaceInfoWindowCircusMaximus;
    #endregion

    public override void Awake () {
        base.Awake();
        logic = FindObjectOfType<RaceLogicCircusMaximus>();
    }

    public override void Update () {
	    base.Update();
	    
	    #region GUI Hierarchy
	    if (updateText) {
			LoadXML();
			
			// Without a hierarchy component, LoadXML runs again every frame until one appears.
			if (guiHierarchyRaceInfoWindowCircusMaximus != null) {
				
				// The hierarchy gets both the displayed title, which may be RTL-converted, and the
				// raw attribute. The other strings go unconverted, because LoadXML converts only
				// the title.
				guiHierarchyRaceInfoWindowCircusMaximus.SetTitle(title, rawTitle);
				guiHierarchyRaceInfoWindowCircusMaximus.SetMessage(kezdoSzoveg);
				guiHierarchyRaceInfoWindowCircusMaximus.SetDifficulty1Label(difficulty0);
				guiHierarchyRaceInfoWindowCircusMaximus.SetDifficulty2Label(difficulty1);
				guiHierarchyRaceInfoWindowCircusMaximus.SetDifficulty3Label(difficulty2);
				
				updateText = false;
			}
		}
	    #endregion
    }
    
    #region GUI Hierarchy
    public void LoadXML () {
        node = kData.language.dataXML.children[xmlChildIndex];

        if (node != null) {
			if (k.data.IsRightToLeft()) {
                title = kConverter.TextToRTL(node.attributes["cim"], GetType().Name + node.attributes["cim"]);
            } else {
                title = node.attributes["cim"];
            }

            //--------------------------------------------------

            rawTitle = node.attributes["cim"];

            kezdoSzoveg = node.attributes["kezdo"];
            difficulty0 = node.attributes["difficulty_0"];
            difficulty1 = node.attributes["difficulty_1"];
            difficulty2 = node.attributes["difficulty_2"];
        }
	}
    #endregion

    public override void Content (Rect rect, bool isRTL, Event eventReference) {
        int i = 0;
        int j = 0;
        // This local k hides the global k class, so the code below reaches that class through
        // global::k.
        int k = 0;

        node = kData.language.dataXML.children[xmlChildIndex];

        if (node != null) {
            string[] messages = new string[0];
            
            if (global::k.data.IsRightToLeft()) {
                title = kConverter.TextToRTL(node.attributes["cim"], GetType().Name + node.attributes["cim"]);
                kezdoSzoveg = kConverter.TextToRTL(node.attributes["kezdo"], GetType().Name + node.attributes["kezdo"]);
                difficulty0 = kConverter.TextToRTL(node.attributes["difficulty_0"], GetType().Name + node.attributes["difficulty_0"]);
                difficulty1 = kConverter.TextToRTL(node.attributes["difficulty_1"], GetType().Name + node.attributes["difficulty_1"]);
                difficulty2 = kConverter.TextToRTL(node.attributes["difficulty_2"], GetType().Name + node.attributes["difficulty_2"]);

                // messages always holds difficulty 0, 1, 2 in that order, whatever the text
                // direction.
                messages = messages.Concat(new string[]{difficulty0}).ToArray();
                messages = messages.Concat(new string[]{difficulty1}).ToArray();
                messages = messages.Concat(new string[]{difficulty2}).ToArray();
            } else {
                title = node.attributes["cim"];
                kezdoSzoveg = node.attributes["kezdo"];
                difficulty0 = node.attributes["difficulty_0"];
                difficulty1 = node.attributes["difficulty_1"];
                difficulty2 = node.attributes["difficulty_2"];

                messages = messages.Concat(new string[]{difficulty0}).ToArray();
                messages = messages.Concat(new string[]{difficulty1}).ToArray();
                messages = messages.Concat(new string[]{difficulty2}).ToArray();
            }

            //--------------------------------------------------

            GUIStyle centerLabelStyle = new GUIStyle("label");
            GUIStyle itemButtonStyle = new GUIStyle("button");

			centerLabelStyle.alignment = TextAnchor.UpperCenter;
            
            itemButtonStyle.margin.left = Mathf.FloorToInt(buttonMargin);
            itemButtonStyle.margin.right = Mathf.FloorToInt(buttonMargin);

            // message 1
            float kezdoSzovegHeight = centerLabelStyle.CalcHeight(new GUIContent(kezdoSzoveg), rect.width);
            // Only difficulty1's height is measured. It serves as the row height in the resize
            // below.
            float optionButtonHeight = itemButtonStyle.CalcHeight(new GUIContent(difficulty1), rect.width);
            
            // message 1
            GUILayout.BeginHorizontal();
            GUILayout.Label(kezdoSzoveg, centerLabelStyle);
            GUILayout.EndHorizontal();
            
            GUILayout.Space(buttonMargin * 0.5f);
            
            // buttons
            GUILayout.BeginHorizontal();

            k = 0;
            while (k < messages.Length) {
                if (global::k.data.IsRightToLeft()) {
                    // In right-to-left mode, k values 0, 1, 2 draw i values 2, 1, 0. Each button
                    // stays tied to its own level while the row reads right to left.
                    i = messages.Length - k - 1;
                } else {
                    i = k;
                }
                
                tempColor1 = itemButtonStyle.normal.textColor;
                tempColor2 = itemButtonStyle.hover.textColor;
                
                // The style is shared by all three buttons, so the alpha is set on every pass. The
                // active level draws at full opacity and the others at half.
                if (logic.difficulty[i]) {
                    tempColor1.a = 1.0f;
                    tempColor2.a = 1.0f;
                } else {
                    tempColor1.a = 0.5f;
                    tempColor2.a = 0.5f;
                }
                
                itemButtonStyle.normal.textColor = tempColor1;
                itemButtonStyle.hover.textColor = tempColor2;
                
                if (GUILayout.Button(messages[i], itemButtonStyle)) {
                    // Assumes difficulty and difficultyBoostSpeeds each have at least three
                    // entries. The clicked level's flag becomes true and the other two become
                    // false.
                    logic.speedBoost = logic.difficultyBoostSpeeds[i];
                    j = 0;
                    while (j < messages.Length) {
                        logic.difficulty[j] = i == j;
                        
                        j++;
                    }
                }

                k++;
            }

            GUILayout.EndHorizontal();

            //--------------------------------------------------

            GUILayout.Space(buttonMargin * 0.5f);
            
            float difficulty0Width = itemButtonStyle.CalcSize(new GUIContent(difficulty0)).x;
            float difficulty1Width = itemButtonStyle.CalcSize(new GUIContent(difficulty1)).x;
            float difficulty2Width = itemButtonStyle.CalcSize(new GUIContent(difficulty2)).x;
            float buttonsWidth = difficulty0Width + difficulty1Width + difficulty2Width;
            
            // The width grows to at least the sum of the three button widths. For example, buttons
            // of 80, 90 and 100 turn a 240-wide rect into 270.
            rect.width = Mathf.Max(rect.width, buttonsWidth);
            
            // Height is the button row plus one margin, plus the intro text height, plus 10.
            ResizeToContentSize(Mathf.FloorToInt(rect.width), Mathf.FloorToInt(optionButtonHeight + buttonMargin + kezdoSzovegHeight + 10.0f));
        }
    }
    
    #region GUI Hierarchy
    public void OnReady () {
        updateText = true;
    }
    
    /// <summary>
    /// The next Update reloads the texts in the new language.
    /// </summary>
    public override void OnLanguageChanged (object[] _params) {
        updateText = true;
    }
    #endregion

    
    #region GUI Hierarchy
    public override void SetGUIHierarchyWindow (GUIHierarchyWindow _guiHierarchyWindow) {
        base.SetGUIHierarchyWindow(_guiHierarchyWindow);
        
        // This is null when the window object lacks the component. In that case Update keeps
        // waiting and the flag stays raised.
        guiHierarchyRaceInfoWindowCircusMaximus = _guiHierarchyWindow.gameObject.GetComponent<GUIHierarchyRaceInfoWindowCircusMaximus>();

        updateText = true;
	}
	#endregion
	
	
	#region GUI Hierarchy
	public override GUIHierarchyWindow GetGUIHierarchyWindow () {
	    return (guiHierarchyRaceInfoWindowCircusMaximus);
	}
	
	public override Type GetGUIHierarchyWindowType () {
	    return (typeof(GUIHierarchyRaceInfoWindowCircusMaximus));
	}
	#endregion
}
