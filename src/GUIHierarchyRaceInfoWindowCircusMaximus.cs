/*
 * Builds a window with a centered message label above a row of three difficulty buttons, and ties
 * it to a race logic object found in the scene. Awake looks up that logic. SetManager has to run
 * before InitializeHierarchy, because InitializeHierarchy creates any missing elements through
 * manager, lays them out and routes button clicks back to this window. OnButtonClick writes a
 * one-hot choice into the logic's difficulty flags, and UpdateButtonVisibility dims every button
 * whose flag is unset. The message and button texts live in GUITextData objects that the labels
 * are given by reference, so the setters only need those objects, not built labels.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

[System.Serializable]
public class GUIHierarchyRaceInfoWindowCircusMaximus : GUIHierarchyWindow
{

	/// <summary>
	/// Horizontal row holding the message label. It is padded 5 on every side and forces its
	/// children to expand in both directions.
	/// </summary>
	public GUIHierarchyElement labelWrapper;

	/// <summary>
	/// Horizontal row holding the three difficulty buttons, with 5 units of spacing between them.
	/// </summary>
	public GUIHierarchyElement buttonWrapper;

	public GUIHierarchyLabel labelText;

	public GUIHierarchyButton difficulty1Button;

	public GUIHierarchyButton difficulty2Button;

	public GUIHierarchyButton difficulty3Button;

	/// <summary>
	/// Last text passed to SetMessage.
	/// </summary>
	public string message;

	[SerializeField]
	public GUITextData labelTextLabel = new GUITextData();

	[SerializeField]
	public GUITextData difficulty1ButtonLabel = new GUITextData();

	[SerializeField]
	public GUITextData difficulty2ButtonLabel = new GUITextData();

	[SerializeField]
	public GUITextData difficulty3ButtonLabel = new GUITextData();

	/// <summary>
	/// Found once in Awake. Its difficulty array is read at indexes 0 to 2, so it needs at least
	/// three entries. While it is null, clicks and visibility refreshes leave every flag and button
	/// untouched.
	/// </summary>
	RaceLogicCircusMaximus logic;

	/// <summary>
	/// Back-linked to this window in InitializeCustomWindow.
	/// </summary>
	RaceInfoWindowCircusMaximus raceInfoWindowCircusMaximus;

	/// <summary>
	/// Logs, stores the message and pushes it into labelTextLabel; the null check skips only the
	/// push, not the store.
	/// </summary>
	public void SetMessage(string _message)
	{
		Debug.Log("<color=white>" + gameObject.name + " SetMessage  " + _message + " </color>");
		message = _message;
		if (labelTextLabel != null)
		{
			labelTextLabel.SetNewText(message);
		}
	}

	/// <summary>
	/// Unlike SetMessage, the difficulty label setters keep no copy on the window; the text exists
	/// only in the GUITextData object.
	/// </summary>
	public void SetDifficulty1Label(string _text)
	{
		Debug.Log("<color=white>" + gameObject.name + " SetDifficulty1Label  " + _text + " </color>");
		if (difficulty1ButtonLabel != null)
		{
			difficulty1ButtonLabel.SetNewText(_text);
		}
	}

	public void SetDifficulty2Label(string _text)
	{
		Debug.Log("<color=white>" + gameObject.name + " SetDifficulty2Label  " + _text + " </color>");
		if (difficulty2ButtonLabel != null)
		{
			difficulty2ButtonLabel.SetNewText(_text);
		}
	}

	public void SetDifficulty3Label(string _text)
	{
		Debug.Log("<color=white>" + gameObject.name + " SetDifficulty3Label  " + _text + " </color>");
		if (difficulty3ButtonLabel != null)
		{
			difficulty3ButtonLabel.SetNewText(_text);
		}
	}

	public override void Awake()
	{
		base.Awake();

		// A one-time scene search, so a logic object that appears after Awake is never picked up.
		logic = FindObjectOfType<RaceLogicCircusMaximus>();
	}

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		base.Update();
	}
	public override void Show()
	{
		base.Show();

		// Refreshed on every Show, so flags changed on the logic while the window was hidden are
		// shown correctly when it appears.
		UpdateButtonVisibility();
	}
	public override bool InitializationRequirementsMet()
	{
		// The only requirement is that initialization has not already run, so a second
		// initialization is refused.
		return !initialized;
	}

	public override bool ReadyToInitialize()
	{
		return InitializationAllowed() && InitializationRequirementsMet();
	}

	public override void Initialize()
	{
		base.Initialize();
		AddHierarchyElement(labelWrapper);
		AddHierarchyElement(buttonWrapper);
		AddHierarchyElement(labelText);
		AddHierarchyElement(difficulty1Button);
		AddHierarchyElement(difficulty2Button);
		AddHierarchyElement(difficulty3Button);
	}

	public override void InitializeCustomWindow()
	{
		base.InitializeCustomWindow();

		// The custom window's game object must carry a RaceInfoWindowCircusMaximus; if it does
		// not, the next line fails on a null reference.
		raceInfoWindowCircusMaximus = customWindow.gameObject.GetComponent<RaceInfoWindowCircusMaximus>();
		raceInfoWindowCircusMaximus.SetGUIHierarchyWindow(this);
	}
	public override void InitializeHierarchy()
	{
		base.InitializeHierarchy();

		if (labelWrapper == null)
		{
			// Elements that are already assigned are reused and only missing ones are created.
			// Their layout settings are replaced on every call either way.
			labelWrapper = manager.CreateGUIHierarchyElement("labelWrapper", contentWrapper.transform);
		}
		labelWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		labelWrapper.layoutGroupSettings.padding = new RectOffset(5, 5, 5, 5);
		labelWrapper.layoutGroupSettings.paddingMirror = true;
		labelWrapper.layoutGroupSettings.childForceExpandWidth = true;
		labelWrapper.layoutGroupSettings.childForceExpandHeight = true;
		labelWrapper.SetHorizontalLayoutGroup(labelWrapper.layoutGroupSettings);
			if (buttonWrapper == null)
		{
			buttonWrapper = manager.CreateGUIHierarchyElement("buttonWrapper", contentWrapper.transform);
		}
		buttonWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		buttonWrapper.layoutGroupSettings.padding = new RectOffset(5, 5, 5, 5);
		buttonWrapper.layoutGroupSettings.paddingMirror = true;
		buttonWrapper.layoutGroupSettings.childForceExpandWidth = true;
		buttonWrapper.layoutGroupSettings.childForceExpandHeight = true;
		// Each button also gets flexibleWidth 1 below, so the three buttons split the row's free
		// width equally.
		buttonWrapper.layoutGroupSettings.spacing = 5;
		buttonWrapper.SetHorizontalLayoutGroup(buttonWrapper.layoutGroupSettings);
			if (labelText == null)
		{
			// Parented under labelWrapper, which is why the wrappers are created first.
			labelText = manager.CreateGUIHierarchyLabel("labelText", labelWrapper.transform, "label");
		}
		labelText.fontData.alignment = TextAnchor.MiddleCenter;
		labelText.label = labelTextLabel;
			if (difficulty1Button == null)
		{
			difficulty1Button = manager.CreateGUIHierarchyButton("difficulty1Button", buttonWrapper.transform, "GUI Button", "");
		}
		difficulty1Button.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		// Padding of 5 left and right and none top and bottom; together with preferredHeight 40
		// this keeps the text centered in a fixed-height button.
		difficulty1Button.layoutGroupSettings.padding = new RectOffset(5, 5, 0, 0);
		difficulty1Button.layoutGroupSettings.paddingMirror = true;
		difficulty1Button.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		difficulty1Button.layoutGroupSettings.childAlignmentMirror = true;
		difficulty1Button.SetHorizontalLayoutGroup(difficulty1Button.layoutGroupSettings);
		difficulty1Button.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		difficulty1Button.layoutElementSettings.preferredHeight = 40;
		difficulty1Button.layoutElementSettings.flexibleWidth = 1;
		difficulty1Button.SetLayoutElement(difficulty1Button.layoutElementSettings);
		// A fresh label child is created and initialized on every call, even for a reused button,
		// before its text data is attached.
		difficulty1Button.label = manager.CreateGUIHierarchyLabel("difficulty1ButtonLabel", difficulty1Button.transform, "label");
		difficulty1Button.label.Initialize();
		difficulty1Button.label.label = difficulty1ButtonLabel;
		// Sends this button's clicks to this window's game object, where they arrive as
		// OnButtonClick.
		difficulty1Button.SetClickCallbackObject(this.gameObject);
			if (difficulty2Button == null)
		{
			difficulty2Button = manager.CreateGUIHierarchyButton("difficulty2Button", buttonWrapper.transform, "GUI Button", "");
		}
		difficulty2Button.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		difficulty2Button.layoutGroupSettings.padding = new RectOffset(5, 5, 0, 0);
		difficulty2Button.layoutGroupSettings.paddingMirror = true;
		difficulty2Button.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		difficulty2Button.layoutGroupSettings.childAlignmentMirror = true;
		difficulty2Button.SetHorizontalLayoutGroup(difficulty2Button.layoutGroupSettings);
		difficulty2Button.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		difficulty2Button.layoutElementSettings.preferredHeight = 40;
		difficulty2Button.layoutElementSettings.flexibleWidth = 1;
		difficulty2Button.SetLayoutElement(difficulty2Button.layoutElementSettings);
		difficulty2Button.label = manager.CreateGUIHierarchyLabel("difficulty2ButtonLabel", difficulty2Button.transform, "label");
		difficulty2Button.label.Initialize();
		difficulty2Button.label.label = difficulty2ButtonLabel;
		difficulty2Button.SetClickCallbackObject(this.gameObject);
			if (difficulty3Button == null)
		{
			difficulty3Button = manager.CreateGUIHierarchyButton("difficulty3Button", buttonWrapper.transform, "GUI Button", "");
		}
		difficulty3Button.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		difficulty3Button.layoutGroupSettings.padding = new RectOffset(5, 5, 0, 0);
		difficulty3Button.layoutGroupSettings.paddingMirror = true;
		difficulty3Button.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		difficulty3Button.layoutGroupSettings.childAlignmentMirror = true;
		difficulty3Button.SetHorizontalLayoutGroup(difficulty3Button.layoutGroupSettings);
		difficulty3Button.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		difficulty3Button.layoutElementSettings.preferredHeight = 40;
		difficulty3Button.layoutElementSettings.flexibleWidth = 1;
		difficulty3Button.SetLayoutElement(difficulty3Button.layoutElementSettings);
		difficulty3Button.label = manager.CreateGUIHierarchyLabel("difficulty3ButtonLabel", difficulty3Button.transform, "label");
		difficulty3Button.label.Initialize();
		difficulty3Button.label.label = difficulty3ButtonLabel;
		difficulty3Button.SetClickCallbackObject(this.gameObject);


		AddGraphicException(difficulty1Button);
		AddGraphicException(difficulty1Button.label);
		AddGraphicException(difficulty2Button);
		AddGraphicException(difficulty2Button.label);
		AddGraphicException(difficulty3Button);
		AddGraphicException(difficulty3Button.label);

		// Each Concat builds a new array one element longer, so the three buttons are appended in
		// order 1, 2, 3 after whatever elements holds at construction.
		GUIHierarchyElementRectTransformOrder rectTransformOrder = new GUIHierarchyElementRectTransformOrder();
		rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] { difficulty1Button }).ToArray();

		rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] { difficulty2Button }).ToArray();

		rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] { difficulty3Button }).ToArray();


		AddRectTransformOrder(rectTransformOrder);

		// Sets the initial dimming now that all three buttons exist.
		UpdateButtonVisibility();
	}
	public override void UpdateSprite()
	{
		base.UpdateSprite();
	}

	/// <summary>
	/// The manager has to be stored in manager before the base setup runs.
	/// </summary>
	public override void SetManager(GUIHierarchyManager _manager)
	{
		manager = _manager;
		SetManager();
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
		base.DoContentChange();
	}
	public override void EndContentChange()
	{
		base.EndContentChange();
	}

	/// <summary>
	/// A set flag gives full visibility and an unset one gives 0.5. For example, flags {false,
	/// true, false} give visibilities 0.5, 1, 0.5. Buttons that are not yet created are skipped.
	/// </summary>
	public void UpdateButtonVisibility()
	{
		if (logic)
		{
			if (difficulty1Button != null)
			{
				difficulty1Button.visibility = logic.difficulty[0] ? 1 : 0.5f;
			}
			if (difficulty2Button != null)
			{
				difficulty2Button.visibility = logic.difficulty[1] ? 1 : 0.5f;
			}
			if (difficulty3Button != null)
			{
				difficulty3Button.visibility = logic.difficulty[2] ? 1 : 0.5f;
			}
		}
	}
	/// <summary>
	/// _params must hold a PointerEventData at index 0 and a GUIHierarchyButton at index 1. Fewer
	/// entries, or other types, throw at the casts below.
	/// </summary>
	public override void OnButtonClick(object[] _params)
	{
		base.OnButtonClick(_params);

		PointerEventData eventData = (PointerEventData)_params[0];
		GUIHierarchyButton hierarchyButton = (GUIHierarchyButton)_params[1];

		if (logic)
		{
			// Each branch sets exactly one flag. Clicking difficulty2Button, for instance, leaves
			// {false, true, false}, and a click from any other button changes nothing.
			if (hierarchyButton == difficulty1Button)
			{
				logic.difficulty[0] = true;
				logic.difficulty[1] = false;
				logic.difficulty[2] = false;
			}
			if (hierarchyButton == difficulty2Button)
			{
				logic.difficulty[0] = false;
				logic.difficulty[1] = true;
				logic.difficulty[2] = false;
			}
			if (hierarchyButton == difficulty3Button)
			{
				logic.difficulty[0] = false;
				logic.difficulty[1] = false;
				logic.difficulty[2] = true;
			}
		}

		// Runs even without logic, in which case it returns without changing anything.
		UpdateButtonVisibility();
	}
}
