/*
 * Builds an image quiz window that places the question, then an image, then the buttons, and shows
 * the image at most 100 units high. It hands itself, through SetGUIHierarchyWindowQuizRobot, to a
 * WindowQuizImageKerekparBiztonsag component on the custom window when one is found. SetImage
 * applies the texture at once only while the image element has no sprite yet. Otherwise, the
 * stored texture waits for SwitchImages, which DoContentChange calls before the base content
 * change so the new image changes together with the new content.
 */
using System;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

//GUIHierarchyWindowQuizImageKerekparBiztonsag
//Inherits: GUIHierarchyWindowQuiz

[Serializable]
public class GUIHierarchyWindowQuizImageKerekparBiztonsag : GUIHierarchyWindowQuiz
{
	//Variables

	public GUIHierarchyImage imageElement;
	/// <summary>
	/// Holds the texture waiting to be shown; it reaches the element through SwitchImages.
	/// </summary>
	public Texture2D imageTexture;

	public WindowQuizImageKerekparBiztonsag windowQuizImageKerekparBiztonsag;

	protected float imageScale;

    public override void Awake()
    {
        base.Awake();
        this.useShowQuestionsButton = false;
    }

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
    {

		base.Update();
    }


    public override bool InitializationRequirementsMet()
    {
        return
        (
            this.initialized == false
        );
    }

    public override bool ReadyToInitialize()
    {
        return
        (
            this.InitializationAllowed()
            &&
            this.InitializationRequirementsMet()
        );
    }

    public override void Initialize()
    {

		base.Initialize();



		this.AddHierarchyElement(this.imageElement);

    }

    public override void InitializeCustomWindow()
    {
        base.InitializeCustomWindow();
        // Both lookups are guarded, so a window without a custom window or without this component
        // simply skips the link.
        if (this.customWindow != null)
        {
			this.windowQuizImageKerekparBiztonsag = this.customWindow.gameObject.GetComponent<WindowQuizImageKerekparBiztonsag>();
			if (this.windowQuizImageKerekparBiztonsag != null)
			{
				this.windowQuizImageKerekparBiztonsag.SetGUIHierarchyWindowQuizRobot(this);
			}
        }
    }

    public override void InitializeHierarchy()
    {
        this.widthReference = GUIHierarchyWindowSizeReference.Window;
        base.InitializeHierarchy();

		this.quizWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.quizWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		this.quizWrapper.layoutGroupSettings.childAlignmentMirror = true;
		this.quizWrapper.layoutGroupSettings.childForceExpandWidth = false;
		this.quizWrapper.SetVerticalLayoutGroup(this.quizWrapper.layoutGroupSettings);



		if (this.imageElement == null)
		{
			this.imageElement = this.manager.CreateGUIHierarchyImage("imageElement", this.quizWrapper.transform, "");
		}
		this.imageElement.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
		this.imageElement.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.imageElement.SetVerticalLayoutGroup(this.imageElement.layoutGroupSettings);
		this.SetImage(this.imageTexture);

		// Appends the image to quizWrapper's graphic list so it is handled with the wrapper's
		// other graphics.
		this.quizWrapper.graphic = this.quizWrapper.graphic.Concat(new GUIHierarchyGraphic[]{this.imageElement}).ToArray();

		// Sibling indexes fix the vertical order: question first, image second, buttons third.
		this.questionWrapper.SetSiblingIndex(0);
		
		this.imageElement.SetSiblingIndex(1);

		this.buttonsWrapper.SetSiblingIndex(2);

		this.questionWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		// Gives 5 units at the sides and 20 above and below the question text.
		this.questionWrapper.layoutGroupSettings.padding = new RectOffset(5, 5, 20, 20);
		this.questionWrapper.layoutGroupSettings.paddingMirror = true;
		this.questionWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		this.questionWrapper.layoutGroupSettings.childAlignmentMirror = true;
		this.questionWrapper.layoutGroupSettings.childForceExpandWidth = true;
		this.questionWrapper.SetHorizontalLayoutGroup(this.questionWrapper.layoutGroupSettings);

		GUIHierarchyElementRectTransformOrder rectTransformOrder = new GUIHierarchyElementRectTransformOrder();

		// The rect-transform order lists the image before the question wrapper and is handed to
		// AddRectTransformOrder.
		rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[]{this.imageElement}).ToArray();
		rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[]{this.questionWrapper}).ToArray();
		this.AddRectTransformOrder(rectTransformOrder);
    }

    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

	public override void SetQuestion(string question, bool skipContentFade)
	{
		base.SetQuestion(question, skipContentFade);
	}

	public virtual void SetImage(Texture2D _imageTexture)
	{
		this.imageTexture = _imageTexture;

		// Once a sprite is on the element, a new texture waits for the SwitchImages call in
		// DoContentChange, so the picture does not change ahead of the rest of the content.
		if (this.imageElement && this.imageElement.image.sprite == null)
		{
			this.SwitchImages();
		}
	}

	public virtual void SwitchImages()
	{
		if (this.imageTexture != null)
		{

			if (this.imageElement != null)
			{
				// The scale fits the texture width to the window width less the content outer
				// width. For example, width 400, outer width 40 and a 720 by 480 texture give 0.5,
				// which is 360 by 240.
				this.imageScale = (float)(this.width-this.GetContentOuterWidth()+0.00f)/(float)this.imageTexture.width;

				this.imageElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
				this.imageElement.layoutElementSettings.preferredHeight = (float)this.imageTexture.height*this.imageScale;
				this.imageElement.layoutElementSettings.preferredWidth = (float)this.imageTexture.width*this.imageScale;
				// Height is capped at 100 with the aspect ratio kept: continuing the example, 240
				// exceeds 100, so the size becomes 100 high and 720/480*100 = 150 wide.
				if (this.imageElement.layoutElementSettings.preferredHeight > 100)
				{
					this.imageElement.layoutElementSettings.preferredHeight = 100;
					this.imageElement.layoutElementSettings.preferredWidth =(float)this.imageTexture.width/(float)this.imageTexture.height*this.imageElement.layoutElementSettings.preferredHeight;
				}
				this.imageElement.SetLayoutElement(this.imageElement.layoutElementSettings);

				// A RenderTexture is given to SetRawImage, and other textures go through the
				// manager's SetupImage.
				if (this.imageTexture.GetType() != typeof(RenderTexture))
				{
					this.manager.SetupImage(this.imageElement, this.imageTexture);
				}
				else
				{
					this.imageElement.SetRawImage(this.imageTexture);
				}
			}
		}
	}

    public override void SetManager(GUIHierarchyManager _manager)
	{
		// Stores the new manager first, then runs the parameterless version, which defers to the
		// base.
		this.manager = _manager;
		this.SetManager();
	}

	public override void SetManager()
	{
		base.SetManager();
	}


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


	public override void StartContentChange()
	{
		base.StartContentChange();
	}

	public override void DoContentChange()
	{
		// Applying the stored texture before the base step makes the image swap part of the same
		// content change.
		this.SwitchImages();
		base.DoContentChange();
	}

	public override void EndContentChange()
	{
		base.EndContentChange();
	}
}
