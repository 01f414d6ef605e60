/*
 * Mirrors a UI object's RectTransform and layout component settings into public fields and turns
 * them into C# source text logged to the console. Update runs in edit mode too, retargets to its
 * own GameObject when no target is set, refreshes the snapshot through UpdateReferences each
 * frame, and treats the three print flags as one-shot buttons that clear after logging. The
 * Get*Code methods read the snapshot fields and cached component references.
 * GetCreateRectTransformData is the exception and reads the live RectTransform.
 * GetInitHierarchyCode calls SetTarget on every descendant, so it leaves the inspector aimed at
 * the last one visited.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[Serializable]
public class RectTransformInspector : MonoBehaviour {
	
	[HideInInspector]
	public string additionalProperties;
	
	/// <summary>
	/// Object whose components are mirrored. SetTarget assigns it, and Update falls back to this
	/// component's own GameObject while it is unassigned.
	/// </summary>
	public GameObject targetGameObject;
	public RectTransform rectTransform;
	
	/// <summary>
	/// Toggle any of these in the Inspector to log generated code on the next Update; each is reset
	/// to false straight after its print.
	/// </summary>
	public bool printInitCode = false;
	public bool printInitHierarchyCode = false;
	public bool printSetup = false;
	
	/// <summary>
	/// Snapshot of the RectTransform values, overwritten by UpdateReferences on every call.
	/// </summary>
	public Vector2 anchoredPosition;
	public Vector3 anchoredPosition3D;
	public Vector2 anchorMin;
	public Vector2 anchorMax;
	public Vector2 offsetMin;
	public Vector2 offsetMax;
	public Vector2 pivot;
	public Rect rect;
	public Vector2 sizeDelta;
	/// <summary>
	/// Filled by GetWorldCorners with the four world-space corners, starting at bottom-left and
	/// going clockwise.
	/// </summary>
	public Vector3[] worldCorners = new Vector3[4];

	/// <summary>
	/// Cached component references. UpdateReferences only looks one up while its slot is null, and
	/// SetTarget nulls these four layout slots so they are found again on a new target.
	/// </summary>
	public VerticalLayoutGroup verticalLayoutGroup;
	public HorizontalLayoutGroup horizontalLayoutGroup;
	public LayoutElement layoutElement;
	public ContentSizeFitter contentSizeFitter;
	public Text text;
	
	/// <summary>
	/// Copy of the group's padding, built as a new RectOffset by UpdateReferences rather than
	/// holding the component's own instance.
	/// </summary>
	public RectOffset verticalLayoutGroupPadding;
	public TextAnchor verticalLayoutGroupChildAlignment;
	public bool verticalLayoutGroupChildForceExpandWidth;
	public bool verticalLayoutGroupChildForceExpandHeight;
	
	public RectOffset horizontalLayoutGroupPadding;
	public TextAnchor horizontalLayoutGroupChildAlignment;
	public bool horizontalLayoutGroupChildForceExpandWidth;
	public bool horizontalLayoutGroupChildForceExpandHeight;
	
	public bool layoutElementIgnoreLayout;
	
	/// <summary>
	/// -1 is the value a LayoutElement uses for an unset size, and GetInitCode skips any of these
	/// still at -1, so these starting values emit nothing.
	/// </summary>
	public float layoutElementMinWidth = -1;
	public float layoutElementMinHeight = -1;
	public float layoutElementPreferredWidth = -1;
	public float layoutElementPreferredHeight = -1;
	public float layoutElementFlexibleWidth = -1;
	public float layoutElementFlexibleHeight = -1;
	
	public ContentSizeFitter.FitMode contentSizeFitterVerticalFit;
	public ContentSizeFitter.FitMode contentSizeFitterHorizontalFit;
	
	public int textFontSize = -1;
	public Color textColor = Color.clear;
	public FontStyle textFontStyle;
	public HorizontalWrapMode textHorizontalOverflow;
	public VerticalWrapMode textVerticalOverflow;
	public bool textSupportRichText;
	public TextAnchor textAlignment;
	public float textLineSpacing;
	public bool textResizeTextForBestFit;
	
	//Unity event functions
	public virtual void Start () {
	
	}

	/// <summary>
	/// Points the inspector at another object and refreshes the snapshot at once. The layout slots
	/// are cleared first because UpdateReferences keeps any non-null slot, which would otherwise
	/// carry over the previous object's components. The object needs a RectTransform, since
	/// UpdateReferences reads it immediately.
	/// </summary>
	public virtual void SetTarget (GameObject _targetGameObject) {
		targetGameObject = _targetGameObject;
		rectTransform = _targetGameObject.GetComponent<RectTransform>();
		
		verticalLayoutGroup = null;
		horizontalLayoutGroup = null;
		layoutElement = null;
		contentSizeFitter = null;
		
		UpdateReferences();
	}
	
	/// <summary>
	/// Copies current values from the RectTransform and each layout component into the mirror
	/// fields. When a component is absent, its mirror fields keep whatever they last held, so the
	/// generators gate on the component reference rather than on the fields. Requires rectTransform
	/// and targetGameObject to be set.
	/// </summary>
	public virtual void UpdateReferences () {
		anchoredPosition = rectTransform.anchoredPosition;
		anchoredPosition3D = rectTransform.anchoredPosition3D;
		anchorMax = rectTransform.anchorMax;
		anchorMin = rectTransform.anchorMin;
		offsetMax = rectTransform.offsetMax;
		offsetMin = rectTransform.offsetMin;
		pivot = rectTransform.pivot;
		rect = rectTransform.rect;
		sizeDelta = rectTransform.sizeDelta;
		
		if(!verticalLayoutGroup)verticalLayoutGroup = targetGameObject.GetComponent<VerticalLayoutGroup>();
		if(verticalLayoutGroup){
			verticalLayoutGroupPadding = new RectOffset(0,0,0,0);
			verticalLayoutGroupPadding.left = verticalLayoutGroup.padding.left;
			verticalLayoutGroupPadding.right = verticalLayoutGroup.padding.right;
			verticalLayoutGroupPadding.top = verticalLayoutGroup.padding.top;
			verticalLayoutGroupPadding.bottom = verticalLayoutGroup.padding.bottom;
			
			verticalLayoutGroupChildAlignment = verticalLayoutGroup.childAlignment;
			verticalLayoutGroupChildForceExpandWidth = verticalLayoutGroup.childForceExpandWidth;
			verticalLayoutGroupChildForceExpandHeight = verticalLayoutGroup.childForceExpandHeight;
		}
		
		if(!horizontalLayoutGroup)horizontalLayoutGroup = targetGameObject.GetComponent<HorizontalLayoutGroup>();
		if(horizontalLayoutGroup){
			horizontalLayoutGroupPadding = new RectOffset(0,0,0,0);
			horizontalLayoutGroupPadding.left = horizontalLayoutGroup.padding.left;
			horizontalLayoutGroupPadding.right = horizontalLayoutGroup.padding.right;
			horizontalLayoutGroupPadding.top = horizontalLayoutGroup.padding.top;
			horizontalLayoutGroupPadding.bottom = horizontalLayoutGroup.padding.bottom;

			horizontalLayoutGroupChildAlignment = horizontalLayoutGroup.childAlignment;
			horizontalLayoutGroupChildForceExpandWidth = horizontalLayoutGroup.childForceExpandWidth;
			horizontalLayoutGroupChildForceExpandHeight = horizontalLayoutGroup.childForceExpandHeight;
		}
		
		if(!layoutElement)layoutElement = targetGameObject.GetComponent<LayoutElement>();
		if(layoutElement){
			layoutElementIgnoreLayout = layoutElement.ignoreLayout;
			
			layoutElementMinWidth = layoutElement.minWidth;
			layoutElementMinHeight = layoutElement.minHeight;
			layoutElementPreferredWidth = layoutElement.preferredWidth;
			layoutElementPreferredHeight = layoutElement.preferredHeight;
			layoutElementFlexibleWidth = layoutElement.flexibleWidth;
			layoutElementFlexibleHeight = layoutElement.flexibleHeight;
		}
		
		if(!contentSizeFitter)contentSizeFitter = targetGameObject.GetComponent<ContentSizeFitter>();
		if(contentSizeFitter){
			contentSizeFitterVerticalFit = contentSizeFitter.verticalFit;
			contentSizeFitterHorizontalFit = contentSizeFitter.horizontalFit;
		}
		
		if(!text)text = targetGameObject.GetComponent<Text>();
		if(text){
			textFontSize = text.fontSize;
			textColor = text.color;
			textFontStyle = text.fontStyle;
			textHorizontalOverflow = text.horizontalOverflow;
			textVerticalOverflow = text.verticalOverflow;
			textSupportRichText = text.supportRichText;
			textAlignment = text.alignment;
			textLineSpacing = text.lineSpacing;
			textResizeTextForBestFit = text.resizeTextForBestFit;
		}
		
		// A new four-element array each call, since GetWorldCorners writes into the array it is
		// given and needs length 4.
		worldCorners = new Vector3[4];
		rectTransform.GetWorldCorners(worldCorners);
	}
	
	#region Unity event functions
	/// <summary>
	/// Runs every frame, and in the editor through ExecuteInEditMode. The refresh happens before
	/// printing, so logged code reflects the current values.
	/// </summary>
	public virtual void Update () {
		if(!targetGameObject){
			SetTarget(gameObject);
		}
		
		// Fills a missing rectTransform from this component's own GameObject, even when the target
		// is a different object.
		if(!rectTransform){
			rectTransform = GetComponent<RectTransform>();
		}
		
		UpdateReferences();
		
		if(printSetup){
			PrintSetup();
			printSetup = false;	
		}
		
		if(printInitCode){
			PrintInitCode();
			printInitCode = false;	
		}
		
		if(printInitHierarchyCode){
			PrintInitHierarchyCode();
			printInitHierarchyCode = false;	
		}
	}
	#endregion
	
	/// <summary>
	/// Builds one assignment statement per RectTransform property, each prefixed with the target's
	/// name. For example, a pivot of (0.5, 1) on an object named Header gives
	/// "Header.rectTransform.pivot = new Vector2(0.5, 1);". Rotation and scale are always written
	/// as zero and one, not read from the object.
	/// </summary>
	public virtual string GetRectransformSetup () {
		string content = "";
		
		content += "\t" + targetGameObject.name + ".rectTransform.anchoredPosition = new Vector2(" + anchoredPosition.x + ", " + anchoredPosition.y + ");\n";
		content += "\t" + targetGameObject.name + ".rectTransform.anchoredPosition3D = new Vector3(" + anchoredPosition3D.x + ", " + anchoredPosition3D.y + ", " + anchoredPosition3D.z + ");\n";
		content += "\t" + targetGameObject.name + ".rectTransform.anchorMin = new Vector2(" + anchorMin.x + ", " + anchorMin.y + ");\n";
		content += "\t" + targetGameObject.name + ".rectTransform.anchorMax = new Vector2(" + anchorMax.x + ", " + anchorMax.y + ");\n";
		content += "\t" + targetGameObject.name + ".rectTransform.offsetMin = new Vector2(" + offsetMin.x + ", " + offsetMin.y + ");\n";
		content += "\t" + targetGameObject.name + ".rectTransform.offsetMax = new Vector2(" + offsetMax.x + ", " + offsetMax.y + ");\n";
		content += "\t" + targetGameObject.name + ".rectTransform.pivot = new Vector2(" + pivot.x + ", " + pivot.y + ");\n";
		content += "\t" + targetGameObject.name + ".rectTransform.sizeDelta = new Vector2(" + sizeDelta.x + ", " + sizeDelta.y + ");\n";
		content += "\t" + targetGameObject.name + ".rectTransform.localEulerAngles = Vector3.zero;\n";
		content += "\t" + targetGameObject.name + ".rectTransform.localScale = Vector3.one;\n\t\n";
		
		return content;
	}
	
	/// <summary>
	/// Emits call text for whichever layout components are cached, in vertical, horizontal, then
	/// layout element order; ContentSizeFitter and Text add nothing here. Booleans are lowercased
	/// because bool.ToString gives "True" or "False", which are not C# literals.
	/// </summary>
	public virtual string GetComponentSetup () {
		string content = "";
		
		if(verticalLayoutGroup){
			content += "\tSetVerticalLayoutGroup(\n";
			content += "\t\tRectOffset(" + verticalLayoutGroupPadding.left + ", " + verticalLayoutGroupPadding.right + ", " + verticalLayoutGroupPadding.top + ", " + verticalLayoutGroupPadding.bottom + "),\t\t\t//padding\n";
			content += "\t\tTextAnchor." + verticalLayoutGroupChildAlignment + ",\t\t//alignment\n";
			content += "\t\t" + verticalLayoutGroupChildForceExpandWidth.ToString().ToLower() + ",\t\t\t\t\t\t\t//childForceExpandWidth\n";
			content += "\t\t" + verticalLayoutGroupChildForceExpandHeight.ToString().ToLower() + "\t\t\t\t\t\t\t//childForceExpandHeight\n";
			content += "\t);\n\t\n";
		}
		
		if(horizontalLayoutGroup){
			content += "\tSetHorizontalLayoutGroup(\n";
			content += "\t\tRectOffset(" + horizontalLayoutGroupPadding.left + ", " + horizontalLayoutGroupPadding.right + ", " + horizontalLayoutGroupPadding.top + ", " + horizontalLayoutGroupPadding.bottom + "),\t\t\t//padding\n";
			content += "\t\tTextAnchor." + horizontalLayoutGroupChildAlignment + ",\t\t\t//alignment\n";
			content += "\t\t" + horizontalLayoutGroupChildForceExpandWidth.ToString().ToLower() + ",\t\t\t\t\t\t\t//childForceExpandWidth\n";
			content += "\t\t" + horizontalLayoutGroupChildForceExpandHeight.ToString().ToLower() + "\t\t\t\t\t\t\t//childForceExpandHeight\n";
			content += "\t);\n\t\n";
		}
		
		if(layoutElement){
			content += "\tSetLayoutElement(\n";
			content += "\t\t" + layoutElementMinWidth + ",\t\t\t\t\t\t\t\t//minWidth\n";
			content += "\t\t" + layoutElementMinHeight + ",\t\t\t\t\t\t\t\t//minHeight\n";
			content += "\t\t" + layoutElementPreferredWidth + ", \t\t\t\t\t\t\t//preferredWidth\n";
			content += "\t\t" + layoutElementPreferredHeight + ",\t\t\t\t\t\t\t\t//preferredHeight\n";
			content += "\t\t" + layoutElementFlexibleWidth + ",\t\t\t\t\t\t\t\t//flexibleWidth\n";
			content += "\t\t" + layoutElementFlexibleHeight + "\t\t\t\t\t\t\t\t//flexibleHeight\n";
			content += "\t);\n\t\n";
		}
		
		return content;
	}
	
	/// <summary>
	/// Logs rect setup, component setup and init code as one message, each section prefixed with a
	/// tab.
	/// </summary>
	public virtual void PrintSetup () {
		string content = "";
		
		content += "\t";
		content += GetRectransformSetup();
		content += "\t";
		content += GetComponentSetup();
		content += "\t";
		content += GetInitCode();
		
		Debug.Log(content);	
	}
	
	public virtual void PrintInitCode () {
		Debug.Log(GetInitCode());	
	}
	
	public virtual void PrintInitHierarchyCode () {
		Debug.Log(GetInitHierarchyCode());	
	}
	
	//Generic functions
	public virtual string GetInitHierarchyCode () {
		// Generates declarations and setup code for this object and every descendant, letting the
		// GUIHierarchy components on each object choose its element type.
		string content = "";
		// Kept as separate buffers so the output lists all field declarations, then all
		// AddHierarchyElement calls, then all initialization blocks, even though they are gathered
		// in one pass.
		string variableContent = "";
		string variableVisibilityCode = "";
		string initializationCode = "";
		
		GUIHierarchyElement ghe = null;
		GUIHierarchyImage ghi = null;
		GUIHierarchyLabel glabel = null;
		GUIHierarchyButton gbutton = null;
		
		// GetComponentsInChildren returns this GameObject itself first, and this overload skips
		// inactive descendants. Each SetTarget call re-reads that object into the mirror fields
		// used by GetInitCode below.
		foreach(Transform t in gameObject.GetComponentsInChildren<Transform>()){
			SetTarget(t.gameObject);
			
			ghe = t.gameObject.GetComponent<GUIHierarchyElement>();
			ghi = t.gameObject.GetComponent<GUIHierarchyImage>();
			glabel = t.gameObject.GetComponent<GUIHierarchyLabel>();
			gbutton = t.gameObject.GetComponent<GUIHierarchyButton>();
			GUIHierarchySlider gslider = t.gameObject.GetComponent<GUIHierarchySlider>();
			
			initializationCode += "\t\n";
			// Wraps creation in a null check so the generated code only creates an element that is
			// not already assigned.
			initializationCode += "\tif(" + targetGameObject.name + " == null){\n";
			
			// Checked in this fixed order, so an object carrying several of these components is
			// declared as the first match; a slider that also has a GUIHierarchyElement becomes a
			// GUIHierarchySlider. With none of them, no field or create call is written, but the
			// null-check block and the AddHierarchyElement line still are.
			if(gslider != null){
				variableContent += "\tpublic GUIHierarchySlider " + targetGameObject.name + ";\n";
				// The created element is parented to the generated variable named after the Unity
				// parent object.
				initializationCode += "\t\t" + targetGameObject.name + " = manager.CreateGUIHierarchySlider(\"" + targetGameObject.name + "\", " + targetGameObject.transform.parent.name + ".transform, Vector2(80, 25), 10);\n";
			}
			else if(gbutton != null){
				variableContent += "\tpublic GUIHierarchyButton " + targetGameObject.name + ";\n";
				initializationCode += "\t\t" + targetGameObject.name + " = manager.CreateGUIHierarchyButton(\"" + targetGameObject.name + "\", " + targetGameObject.transform.parent.name + ".transform, \"???\", \"???\");\n";
			}
			else if(glabel != null){
				variableContent += "\tpublic GUIHierarchyLabel " + targetGameObject.name + ";\n";
				initializationCode += "\t\t" + targetGameObject.name + " = manager.CreateGUIHierarchyLabel(\"" + targetGameObject.name + "\", " + targetGameObject.transform.parent.name + ".transform, \"???\");\n";
			}
			else if(ghi != null){
				variableContent += "\tpublic GUIHierarchyImage " + targetGameObject.name + ";\n";
				initializationCode += "\t\t" + targetGameObject.name + " = manager.CreateGUIHierarchyImage(\"" + targetGameObject.name + "\", " + targetGameObject.transform.parent.name + ".transform, \"???\");\n";
			}
			else if(ghe != null){
				variableContent += "\tpublic GUIHierarchyElement " + targetGameObject.name + ";\n";
				initializationCode += "\t\t" + targetGameObject.name + " = manager.CreateGUIHierarchyElement(\"" + targetGameObject.name + "\", " + targetGameObject.transform.parent.name + ".transform);\n";
			}
			
			variableVisibilityCode += "\tAddHierarchyElement(" + targetGameObject.name + ");\n";
			initializationCode += "\t}\n";
			
			initializationCode += GetInitCode();
			initializationCode += "\t\n";
		}
		
		content += variableContent;
		content += "\t\n";
		content += variableVisibilityCode;
		content += "\t\n";
		content += initializationCode;
		
		return content;
	}
	
	/// <summary>
	/// Maps the live anchors to one TextAnchor preset for a CreateRectTransformData call. Only
	/// offsetMax is used, and only when one of its components is positive: offsetMax (-10, 5) gives
	/// Vector2(-10, 5), while (-10, -5) gives Vector2.zero.
	/// </summary>
	public virtual string GetCreateRectTransformData () {
		string content = "";
		
		string offsetString = "Vector2.zero";
		
		if(rectTransform.offsetMax.x > 0 || rectTransform.offsetMax.y > 0){
			offsetString = "Vector2(" + rectTransform.offsetMax.x + ", " + rectTransform.offsetMax.y + ")";
		}
		
		// An axis counts as stretched only when its anchors span exactly 0 to 1;
		// anchorMinMaxEquals means a point anchor.
		bool anchorMinMaxXEquals = ((rectTransform.anchorMin.x == 0 && rectTransform.anchorMax.x == 1))?true:false;
		bool anchorMinMaxYEquals = ((rectTransform.anchorMin.y == 0 && rectTransform.anchorMax.y == 1))?true:false;
		bool anchorMinMaxEquals = ((rectTransform.anchorMin.x == rectTransform.anchorMax.x && rectTransform.anchorMin.y == rectTransform.anchorMax.y))?true:false;
		
		// Full stretch on both axes, or on neither, is treated as MiddleCenter. A point anchor
		// sitting at a corner is then replaced by the corner cases further down.
		if((anchorMinMaxXEquals && anchorMinMaxYEquals) || (!anchorMinMaxXEquals && !anchorMinMaxYEquals)){
			content = "\t" + rectTransform.name + ".CreateRectTransformData(TextAnchor.MiddleCenter, " + offsetString + ");\n";
		}
		else if(anchorMinMaxXEquals){
			if(rectTransform.anchorMin.y == 0 && rectTransform.anchorMax.y == 0){
				content = "\t" + rectTransform.name + ".CreateRectTransformData(TextAnchor.LowerCenter, " + offsetString + ");\n";
			}
			if(rectTransform.anchorMin.y == 1 && rectTransform.anchorMax.y == 1){
				content = "\t" + rectTransform.name + ".CreateRectTransformData(TextAnchor.UpperCenter, " + offsetString + ");\n";
			}
		}
		else if(anchorMinMaxYEquals){
			// Only Y is stretched: the same pattern as above, choosing the left or right edge.
			if(rectTransform.anchorMin.x == 0 && rectTransform.anchorMax.x == 0){
				content = "\t" + rectTransform.name + ".CreateRectTransformData(TextAnchor.MiddleLeft, " + offsetString + ");\n";
			}
			if(rectTransform.anchorMin.x == 1 && rectTransform.anchorMax.x == 1){
				content = "\t" + rectTransform.name + ".CreateRectTransformData(TextAnchor.MiddleRight, " + offsetString + ");\n";
			}
		}
		// Runs after the chain and overrides it for corner point anchors. Anchors (1,0) to (1,0)
		// first give MiddleCenter, since neither axis stretches, and then become LowerRight. A
		// centred point anchor (0.5,0.5) matches no corner and stays MiddleCenter.
		if(anchorMinMaxEquals){
			if(rectTransform.anchorMin.x == 0 && rectTransform.anchorMin.y == 0){
				content = "\t" + rectTransform.name + ".CreateRectTransformData(TextAnchor.LowerLeft, " + offsetString + ");\n";
			}
			if(rectTransform.anchorMin.x == 1 && rectTransform.anchorMin.y == 0){
				content = "\t" + rectTransform.name + ".CreateRectTransformData(TextAnchor.LowerRight, " + offsetString + ");\n";
			}
			if(rectTransform.anchorMin.x == 0 && rectTransform.anchorMin.y == 1){
				content = "\t" + rectTransform.name + ".CreateRectTransformData(TextAnchor.UpperLeft, " + offsetString + ");\n";
			}
			if(rectTransform.anchorMin.x == 1 && rectTransform.anchorMin.y == 1){
				content = "\t" + rectTransform.name + ".CreateRectTransformData(TextAnchor.UpperRight, " + offsetString + ");\n";
			}
		}
		
		return content;
	}
	
	/// <summary>
	/// Writes the initialization statements for the current target, emitting only settings that
	/// differ from their defaults. It reads the cached references and mirror fields, so SetTarget
	/// or UpdateReferences must have run for the intended object first.
	/// </summary>
	public virtual string GetInitCode () {
		string content = "";
		
		content += GetCreateRectTransformData();
		
		bool initGroupSettings = false;
		
		// initGroupSettings is set true on entry here, so the settings object creation and the Set
		// call are always written when the group exists.
		if(verticalLayoutGroup){
			initGroupSettings = true;
			
			if(initGroupSettings){
				content += "\t" + targetGameObject.name + ".layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();\n";
			}
			
			// Zero padding on all sides is skipped, as is alignment 0, which is
			// TextAnchor.UpperLeft.
			if(!RectoffsetNull(verticalLayoutGroupPadding)){
				content += "\t" + targetGameObject.name + ".layoutGroupSettings.padding = new RectOffset(" + verticalLayoutGroupPadding.left + ", " + verticalLayoutGroupPadding.right + ", " + verticalLayoutGroupPadding.top + ", " + verticalLayoutGroupPadding.bottom + ");\n";
				content += "\t" + targetGameObject.name + ".layoutGroupSettings.paddingMirror = true;\n";
			}
			
			if(verticalLayoutGroupChildAlignment != 0){
				content += "\t" + targetGameObject.name + ".layoutGroupSettings.childAlignment = TextAnchor." + verticalLayoutGroupChildAlignment.ToString() + ";\n";
				content += "\t" + targetGameObject.name + ".layoutGroupSettings.childAlignmentMirror = true;\n";
			}
			
			if(verticalLayoutGroupChildForceExpandWidth){
				content += "\t" + targetGameObject.name + ".layoutGroupSettings.childForceExpandWidth = true;\n";
			}
			
			if(verticalLayoutGroupChildForceExpandHeight){
				content += "\t" + targetGameObject.name + ".layoutGroupSettings.childForceExpandHeight = true;\n";
			}		
			
			if(initGroupSettings){
				content += "\t" + targetGameObject.name + ".SetVerticalLayoutGroup(" + targetGameObject.name + ".layoutGroupSettings);\n\t\n";
			}		
		}
		
		// Same output as the vertical block. If both groups exist, this block's generated code
		// creates a new layoutGroupSettings object, replacing the first.
		if(horizontalLayoutGroup){
			initGroupSettings = true;
			
			if(initGroupSettings){
				content += "\t" + targetGameObject.name + ".layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();\n";
			}
			
			if(!RectoffsetNull(horizontalLayoutGroupPadding)){
				content += "\t" + targetGameObject.name + ".layoutGroupSettings.padding = new RectOffset(" + horizontalLayoutGroupPadding.left + ", " + horizontalLayoutGroupPadding.right + ", " + horizontalLayoutGroupPadding.top + ", " + horizontalLayoutGroupPadding.bottom + ");\n";
				content += "\t" + targetGameObject.name + ".layoutGroupSettings.paddingMirror = true;\n";
			}
			
			if(horizontalLayoutGroupChildAlignment != 0){
				content += "\t" + targetGameObject.name + ".layoutGroupSettings.childAlignment = TextAnchor." + horizontalLayoutGroupChildAlignment.ToString() + ";\n";
				content += "\t" + targetGameObject.name + ".layoutGroupSettings.childAlignmentMirror = true;\n";
			}
			
			if(horizontalLayoutGroupChildForceExpandWidth){
				content += "\t" + targetGameObject.name + ".layoutGroupSettings.childForceExpandWidth = true;\n";
			}
			
			if(horizontalLayoutGroupChildForceExpandHeight){
				content += "\t" + targetGameObject.name + ".layoutGroupSettings.childForceExpandHeight = true;\n";
			}		
			
			if(initGroupSettings){
				content += "\t" + targetGameObject.name + ".SetHorizontalLayoutGroup(" + targetGameObject.name + ".layoutGroupSettings);\n\t\n";
			}
		}
		
		if(layoutElement){
			// Reset because the group blocks may have left it true. Here it only turns true when
			// some value differs from its default, so an all-default LayoutElement emits nothing.
			initGroupSettings = false;
			
			if(layoutElementIgnoreLayout || layoutElementMinWidth != -1 || layoutElementMinHeight != -1 || layoutElementPreferredWidth != -1 || layoutElementPreferredHeight != -1 || layoutElementFlexibleWidth != -1 || layoutElementFlexibleHeight != -1){
				initGroupSettings = true;
			}
			
			if(initGroupSettings){
				content += "\t" + targetGameObject.name + ".layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();\n";
			}
			
			if(layoutElementIgnoreLayout){
				content += "\t" + targetGameObject.name + ".layoutElementSettings.ignoreLayout = true;\n";
			}
			
			if(layoutElementMinWidth != -1){
				content += "\t" + targetGameObject.name + ".layoutElementSettings.minWidth = " + layoutElementMinWidth + ";\n";
			}
			
			if(layoutElementMinHeight != -1){
				content += "\t" + targetGameObject.name + ".layoutElementSettings.minHeight = " + layoutElementMinHeight + ";\n";
			}
			
			if(layoutElementPreferredWidth != -1){
				content += "\t" + targetGameObject.name + ".layoutElementSettings.preferredWidth = " + layoutElementPreferredWidth + ";\n";
			}
			
			if(layoutElementPreferredHeight != -1){
				content += "\t" + targetGameObject.name + ".layoutElementSettings.preferredHeight = " + layoutElementPreferredHeight + ";\n";
			}
			
			if(layoutElementFlexibleWidth != -1){
				content += "\t" + targetGameObject.name + ".layoutElementSettings.flexibleWidth = " + layoutElementFlexibleWidth + ";\n";
			}
			
			if(layoutElementFlexibleHeight != -1){
				content += "\t" + targetGameObject.name + ".layoutElementSettings.flexibleHeight = " + layoutElementFlexibleHeight + ";\n";
			}	
			
			if(initGroupSettings){
				content += "\t" + targetGameObject.name + ".SetLayoutElement(" + targetGameObject.name + ".layoutElementSettings);\n\t\n";
			}
		}
		
		if(contentSizeFitter){
			// FitMode 0 is Unconstrained. Only the AddComponent line depends on this check; the
			// two fit-mode assignments are written whenever a fitter is cached.
			initGroupSettings = false;
			
			if(contentSizeFitterVerticalFit != 0 || contentSizeFitterHorizontalFit != 0){
				initGroupSettings = true;
			}
			
			if(initGroupSettings){
				content += "\t" + targetGameObject.name + ".contentSizeFitter = " + targetGameObject.name + ".gameObject.AddComponent<ContentSizeFitter>();\n";
			}
			
			content += "\t" + targetGameObject.name + ".contentSizeFitter.verticalFit = ContentSizeFitter.FitMode." + contentSizeFitterVerticalFit + ";\n";
			content += "\t" + targetGameObject.name + ".contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode." + contentSizeFitterHorizontalFit + ";\n\t\n";
		}
		
		return content;
	}
	
	/// <summary>
	/// True only when all four sides are zero; GetInitCode uses it to skip padding output.
	/// </summary>
	public virtual bool RectoffsetNull (RectOffset rectOffset) {
		if(rectOffset.left == 0 && rectOffset.right == 0 && rectOffset.top == 0 && rectOffset.bottom == 0)return true;
		return false;
	}
}
