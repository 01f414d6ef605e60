/*
 * Builds a quiz window that shows a background image scaled to the window's content width, with a
 * second image laid over it as a child that ignores layout. SetImage copies the textures and
 * applies the first two. InitializeHierarchy calls it again so textures stored before the elements
 * existed still appear. SetQuestion resets answers and starts a content change only when the
 * question text differs. Update looks up the WindowQuizClickImage component on each frame until
 * customWindow exists and the component is found.
 */
using System;
using System.Linq;
using UnityEngine;

using UnityEngine.EventSystems;

using UnityEngine.UI;

[System.Serializable]
public class GUIHierarchyWindowQuizClickImage : GUIHierarchyWindowQuiz
{

	public Texture2D[] questionTexture = new Texture2D[] {};
	public GUIHierarchyImage imageBackground;
	public GUIHierarchyImage image;

	public WindowQuizClickImage windowQuizClickImage;

	public override void Awake()
	{
		base.Awake();
		useShowQuestionsButton = false;
	}

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		base.Update();

		// Retried each frame, so the reference fills in as soon as customWindow exists and carries
		// the component.
		if(windowQuizClickImage == null && customWindow != null)
		{
			windowQuizClickImage = customWindow.gameObject.GetComponent<WindowQuizClickImage>();
		}
	}

	public override bool InitializationRequirementsMet()
	{
		// Met only while initialized is false.
		return !initialized;
	}

	public override bool ReadyToInitialize()
	{
		return InitializationAllowed() && InitializationRequirementsMet();
	}

	public override void Initialize()
	{
		base.Initialize();
		// Both images come from InitializeHierarchy and are registered after base.Initialize.
		AddHierarchyElement(imageBackground);
		AddHierarchyElement(image);
	}

	public override void InitializeCustomWindow()
	{
		base.InitializeCustomWindow();
	}

	public override void InitializeHierarchy()
	{
		widthReference = GUIHierarchyWindowSizeReference.Window;
		base.InitializeHierarchy();

		// Reused when already set; layout settings are reset on every call.
		if(imageBackground == null)
		{
			imageBackground = manager.CreateGUIHierarchyImage("imageBackground", quizWrapper.transform);
		}
		imageBackground.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		imageBackground.SetLayoutElement(imageBackground.layoutElementSettings);

		if(image == null)
		{
			image = manager.CreateGUIHierarchyImage("image", imageBackground.transform);
		}
		image.CreateRectTransformData();
		image.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		// Ignoring layout keeps the overlay from being sized by the background's layout.
		image.layoutElementSettings.ignoreLayout = true;
		image.SetLayoutElement(image.layoutElementSettings);

		// Reapplies the stored textures now that imageBackground exists, since SetImage skips
		// display while it is null.
		SetImage(questionTexture);
	}

	public override void SetQuestion(string s)
	{
		// Answers are cleared and the correct index set to -1 on every call, even when the
		// question text is unchanged.
		newAnswers = new string[] {};
		newCorrectAnswer = -1;

		if(newQuestion != s)
		{
			newQuestion = s;
			StartContentChange();
		}
	}

	public virtual void SetImage(Texture2D[] tex)
	{
		int i = 0;
		float delta = 0;

		// Copies the caller's elements into a new array; a null tex throws on tex.Length.
		questionTexture = new Texture2D[] {};
		for(i = 0; i < tex.Length; i++)
		{
			questionTexture = questionTexture.Concat(new Texture2D[] {tex[i]}).ToArray();
		}

		if(questionTexture.Length > 0 && imageBackground != null)
		{
			// Scale factor that fits the first texture to the content width. For example, width
			// 500, outer width 40 and a 230 px texture give delta 460/230 = 2, so preferred size
			// is 460 by twice the height.
			delta = (float)(width - GetContentOuterWidth()) / questionTexture[0].width;

			imageBackground.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			imageBackground.layoutElementSettings.preferredWidth = questionTexture[0].width * delta;
			imageBackground.layoutElementSettings.preferredHeight = questionTexture[0].height * delta;
			imageBackground.SetLayoutElement(imageBackground.layoutElementSettings);

			if(questionTexture[0].GetType() != typeof(RenderTexture))
			{
				manager.SetupImage(imageBackground, questionTexture[0]);
			}
			else
			{
				imageBackground.SetRawImage(questionTexture[0]);
			}
			imageBackground.DoUpdateSprite();

			// Only index 1 goes to the overlay, whose size is not set here; textures beyond the
			// second are stored but not shown.
			if(questionTexture.Length > 1)
			{
				if(questionTexture[1].GetType() != typeof(RenderTexture))
				{
					manager.SetupImage(image, questionTexture[1]);
				}
				else
				{
					image.SetRawImage(questionTexture[1]);
				}
				image.DoUpdateSprite();
			}
		}
	}

	public override void UpdateSprite()
	{
		base.UpdateSprite();
	}

	public override void SetManager(GUIHierarchyManager _manager)
	{
		manager = _manager;
		SetManager();
	}

	public override void SetManager()
	{
		base.SetManager();
	}

	#region Auto Layout Group Handling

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

	#endregion
	
	public override void StartContentChange()
	{
		base.StartContentChange();
	}

	public override void DoContentChange()
	{
		base.DoContentChange();
	}

	public override void EndContentChange()
	{
		base.EndContentChange();
	}
}
