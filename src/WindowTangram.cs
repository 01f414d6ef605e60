/*
 * Quiz window variant that shows a question with an optional picture scaled to the window width,
 * plus a footer with the question count, the correct score and a state button. The picture is kept
 * here and forwarded to a GUIHierarchyWindowTangram once one is attached, whether the picture or
 * the window arrives first. The title comes from the cim attribute of the language XML node chosen
 * by the LogicTangram's child index. That node is loaded lazily in Update and dropped on a
 * language change so that it is read again.
 */
using UnityEngine;

#pragma warning disable 0168
#pragma warning disable 0219

[System.Serializable]
public class WindowTangram : WindowQuiz {

	public Texture2D image;
	private LogicTangram logic;
	private XMLNode logicNode;
	private GUIHierarchyWindowTangram guiHierarchyWindowTangram;

	public override void Awake(){
		base.Awake();
		logic = FindObjectOfType<LogicTangram>();
	}

	public override void Reset(){
	}

	public override void Show(){
		base.Show();
	}

	public override void SetScores(int _scoreCorrect, int _scoreWrong, int _currentQuestion, int _maxQuestion,bool showTextures){
		base.SetScores(_scoreCorrect,_scoreWrong,_currentQuestion,_maxQuestion,showTextures);
	}

	public override void ClearQuestion(){
		base.ClearQuestion();
	}

	public override void SetQuestion(string s){
		base.SetQuestion(s);
		if(guiHierarchyWindowTangram){
			guiHierarchyWindowTangram.SetQuestion(s);
		}
	}

	public virtual void SetImage(Texture2D _image){
		image = _image;
		if(guiHierarchyWindowTangram){
			guiHierarchyWindowTangram.SetImage(image);
		}
	}

	/// <summary>
	/// Message-style overload: anything other than a Texture2D in _params[0] sets the image to
	/// null.
	/// </summary>
	public virtual void SetImage(object[] _params){
		image = _params[0] as Texture2D;
		if(guiHierarchyWindowTangram){
			guiHierarchyWindowTangram.SetImage(image);
		}
	}

	/// <summary>
	/// logicNode is fetched only while null, so OnLanguageChanged forces a fresh read; the title is
	/// rebuilt only while textsUpdated is false, after which it is set to true.
	/// </summary>
	public override void Update(){
		if(logic)
			if(logicNode==null)
				logicNode = kData.language.dataXML.children[logic.xmlChildIndex];
		if(!textsUpdated){
			GetWindowTitle();
			textsUpdated = true;
		}
	}

	protected override void ContentQuiz(Rect rect, bool isRTL, Event _event){
		bool latin = kService.data.IsLatin();
        GUIStyle labelStyle = new GUIStyle("Quiz Game Question Label");
        GUIStyle labelStyle2 = new GUIStyle("Quiz Game Question Label");
        GUIStyle labelStyle3 = new GUIStyle("Quiz Game Button Separator");
        		
		int currentHeight = 0;

		// The right-to-left conversion runs once per question and uses the label style and width
		// to break lines.
		if(!questionUpdated & isRTL){
			question = kConverter.TextToRTL(rawQuestion,rect.width,labelStyle);
			UpdateHeight();
			questionUpdated = true;
		}

		currentHeight += labelStyle.margin.top;
		int label1Height = Mathf.FloorToInt(labelStyle.CalcHeight(new GUIContent(question),rect.width));
		GUI.Label(new Rect(0,currentHeight,rect.width,label1Height),question,labelStyle);
		currentHeight += label1Height + labelStyle.margin.bottom;
		Rect r = new Rect(0,0,rect.width,2);
		if(image){
			// Scaled to the full width while keeping its aspect ratio: a 200x100 image in a
			// 400-wide area takes 200 pixels of height.
			Rect r2 = new Rect(0,currentHeight,rect.width,((float)image.height)*(rect.width/((float)image.width)));
			GUI.DrawTexture(r2,image);
			currentHeight = Mathf.FloorToInt(r2.height+currentHeight);
		}

		// The window is resized only once, to the header and footer heights plus the content
		// padding, the laid-out content and a 4-pixel margin.
		if(!heightUpdated){
			int targetHeight = Mathf.FloorToInt(headerStyle.fixedHeight+footerStyle.fixedHeight+
					contentStyle.padding.top+contentStyle.padding.bottom+
					currentHeight+4
					);
			SetSize(width,targetHeight);
			heightUpdated = true;
		}
	}

	protected override void Footer(Rect rect, bool isRTL,Event eventReference){
		GUIStyle labelStyle = GUI.skin.GetStyle("Quiz Game Score Label");
		GUIStyle buttonStyle = GUI.skin.GetStyle("Quiz State Button");
		GUILayout.BeginArea(rect);
        GUILayout.BeginHorizontal();
        // Right-to-left places the button first and the score group after it, with each label
        // before its icon; otherwise the order is mirrored. The button acts only in the Next
        // state.
        if(isRTL){
			if(GUILayout.Button(new GUIContent(GetButtonTexture(buttonState)),"Quiz State Button")){
				if(buttonState == QuizButtonState.Next) DoNextClick();
			}		
			GUILayout.Box("","Quiz State Button Separator");
			GUILayout.BeginVertical();
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(""+(currentQuestion+1)+"/"+maxQuestion,labelStyle);
			GUILayout.Box("","Quiz Game Score Icon All");
			GUILayout.FlexibleSpace();
			GUILayout.Label(""+scoreCorrect,labelStyle);
			GUILayout.Box("","Quiz Game Score Icon Correct");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
        } else {
			GUILayout.BeginVertical();
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Box("","Quiz Game Score Icon All");
			GUILayout.Label(""+(currentQuestion+1)+"/"+maxQuestion,labelStyle);
			GUILayout.FlexibleSpace();
			GUILayout.Box("","Quiz Game Score Icon Correct");
			GUILayout.Label(""+scoreCorrect,labelStyle);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
			GUILayout.Box("","Quiz State Button Separator");
			if(GUILayout.Button(new GUIContent(GetButtonTexture(buttonState)),"Quiz State Button")){
				if(buttonState == QuizButtonState.Next) DoNextClick();
			}
        }
		GUILayout.EndHorizontal();
        GUILayout.EndArea();
	}

	/// <summary>
	/// Falls back to "..." when there is no node or no cim attribute; the right-to-left conversion
	/// is keyed by the type name plus the text.
	/// </summary>
	protected override void GetWindowTitle(){
		title = "...";
		if(logicNode != null)
			if(logicNode.HasAttribute("cim")) {
				if(k.data.IsRightToLeft()){
					title = kConverter.TextToRTL(logicNode.attributes["cim"],this.GetType().Name+logicNode.attributes["cim"]);
				} else {
					title = logicNode.attributes["cim"];
				}
			}
		SetTitle(title);
	}

	public override void OnLanguageChanged(object[] _params){
		base.OnLanguageChanged(_params);
		logicNode = null;
	}

	/// <summary>
	/// Pushes an image set before attachment, so the hierarchy window starts with it.
	/// </summary>
	public virtual void SetGUIHierarchyWindowTangram(GUIHierarchyWindowTangram _guiHierarchyWindowTangram){
		guiHierarchyWindowTangram = _guiHierarchyWindowTangram;
		if(image != null){
			guiHierarchyWindowTangram.SetImage(image);
		}
	}

	public override System.Type GetGUIHierarchyWindowType(){
		return typeof(GUIHierarchyWindowTangram);
	}

}
