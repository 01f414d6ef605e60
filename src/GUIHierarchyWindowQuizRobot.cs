/*
 * Shows a quiz window with an image placed between the question and the buttons, scaled to the
 * window's content width and capped at 200 units tall. InitializeCustomWindow links this object
 * and the WindowQuizRobot component on the custom window to each other. InitializeHierarchy builds
 * the image element, fixes the child order and offers the stored texture through SetImage.
 * SetImage stores a texture but lays it out at once only while the element has no sprite.
 * Otherwise the new texture is sized by SwitchImages on the next DoContentChange, which runs
 * before the base content change. Most other overrides only forward to the base class.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

using LitJson;

// QuizRobot.

[System.Serializable]
public class GUIHierarchyWindowQuizRobot : GUIHierarchyWindowQuiz
{
    public GUIHierarchyImage imageElement;
    public Texture2D imageTexture;
    public WindowQuizRobot windowQuizRobot;

	protected float imageScale;

	// MonoBehaviour
    public override void Awake()
    {
        base.Awake();
        // Set after base.Awake, so this value replaces whatever the base set.
        useShowQuestionsButton = false;
    }
    public override void Start()
    {
        base.Start();
    }
    public override void Update()
    {  
        base.Update();
    }

	// CHG
    public override bool InitializationRequirementsMet()
    {
        // Met only until initialization has run, so ReadyToInitialize turns false once initialized
        // is true.
        if (!initialized)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    public override bool ReadyToInitialize()
    {
        if (InitializationAllowed() && InitializationRequirementsMet())
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    public override void Initialize()
    {
        base.Initialize();
        AddHierarchyElement(imageElement);
    }
    public override void InitializeCustomWindow()
    {
    	base.InitializeCustomWindow();
    	if (customWindow != null)
    	{
    		// The lookup and the back-reference are skipped when there is no custom window or it
    		// lacks the component.
    		windowQuizRobot = customWindow.gameObject.GetComponent<WindowQuizRobot>();
    		if (windowQuizRobot != null)
    		{
    			windowQuizRobot.SetGUIHierarchyWindowQuizRobot(this);
    		}
    	}
    }
    public override void InitializeHierarchy()
    {
    	// Set before base.InitializeHierarchy so the base layout is built against the window's
    	// width.
    	this.widthReference = GUIHierarchyWindowSizeReference.Window;
        base.InitializeHierarchy();
        quizWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        quizWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        quizWrapper.layoutGroupSettings.childAlignmentMirror = true;
        quizWrapper.layoutGroupSettings.childForceExpandWidth = false;
        quizWrapper.SetVerticalLayoutGroup(quizWrapper.layoutGroupSettings);

        // An element assigned in the inspector is reused; one is created under quizWrapper only
        // when none is set.
        if (imageElement == null)
    	{
    		imageElement = manager.CreateGUIHierarchyImage("imageElement", quizWrapper.transform, "");
    	}
    	imageElement.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
        imageElement.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        imageElement.SetVerticalLayoutGroup(imageElement.layoutGroupSettings);
        SetImage(imageTexture);

        // Concat plus ToArray builds a new array one entry longer with the image at the end.
        quizWrapper.graphic = quizWrapper.graphic.Concat(new GUIHierarchyGraphic[]{imageElement}).ToArray();

        // Fixes the vertical order: question first, image second, buttons third.
        questionWrapper.SetSiblingIndex(0);
        imageElement.SetSiblingIndex(1);
        buttonsWrapper.SetSiblingIndex(2);
    }
    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }
    public virtual void SetImage(Texture2D _imageTexture)
    {
    	imageTexture = _imageTexture;
    	// The bool conversion of a Unity object is false both for null and for a destroyed object.
    	if ((bool)imageElement)
        {
        	if (imageElement.image.sprite == null)
	        {
	        	SwitchImages();
	        }
        }
    }
    public virtual void SwitchImages()
    {
    	if (imageTexture != null && imageElement != null)
    	{
    		// The float casts force floating-point division. Example: width 600, content outer
    		// width 100 and a 250 x 100 texture give scale 2, so 500 x 200.
    		imageScale = ((float)width - (float)GetContentOuterWidth() + 0) / imageTexture.width;
    		imageElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
    		imageElement.layoutElementSettings.preferredHeight = imageTexture.height * imageScale;
    		imageElement.layoutElementSettings.preferredWidth = imageTexture.width * imageScale;
    		// Caps the height at 200 and rebuilds the width from the aspect ratio. Example: a 400
    		// x 400 texture at scale 1.25 would be 500 tall, so it becomes 200 x 200.
    		if (imageElement.layoutElementSettings.preferredHeight > 200)
    		{
    			imageElement.layoutElementSettings.preferredHeight = 200;
    			imageElement.layoutElementSettings.preferredWidth = ((float)imageTexture.width + 0) / imageTexture.height * 200;
    		}
    		imageElement.SetLayoutElement(imageElement.layoutElementSettings);
	    	if (imageTexture.GetType() != typeof(RenderTexture))
	    	{
	        	manager.SetupImage(imageElement, imageTexture);   
	    	}
	    	else
	    	{
	    		imageElement.SetRawImage(imageTexture);
	    	}
        }
    }

    // GUIHierarchyElement manager.
	public override void SetManager(GUIHierarchyManager _manager)
	{
		manager = _manager;
		// The parameterless overload runs the base setup after the new manager is stored.
		SetManager();
	}
	public override void SetManager()
	{
		base.SetManager();
	}

	// GUIHierarchyElement auto layout.
	public override void SetupAutoLayout()
	{
		base.SetupAutoLayout();
	}
	public override void UpdateAutoLayout()
	{
		base.UpdateAutoLayout();
	}
	public override void LateUpdateAutoLayout()
	{
		base.LateUpdateAutoLayout();
	}
	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout(changeType);
	}
	public override void UpdateLayoutOrientation()
	{
		base.UpdateLayoutOrientation();
	}

	// GUIHierarchyElement content auto layout.
	public override void StartContentChange()
	{
		base.StartContentChange();
	}
	public override void DoContentChange()
	{
		// Resizing first means the base content change lays out with the new preferred image size.
		SwitchImages();
		base.DoContentChange();
    }
	public override void EndContentChange()
	{
		base.EndContentChange();
	}
}
