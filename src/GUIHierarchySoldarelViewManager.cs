/*
 * Shows a strip of view buttons and keeps it in step with a SoldarelViewManager's active index.
 * Each frame Update finds a GUIHierarchyManager if none is set, initializes once one exists, then
 * polls soldarelViewManager. When the polled index differs from the cached one, SetButtonActive
 * shows the buttons and activates only the match. InitializeHierarchy builds a bottom-centred
 * horizontal wrapper and fills it through AddButton, while Initialize registers the wrapper and
 * buttons as hierarchy elements. Clicks arrive in OnButtonClick, which passes the clicked index to
 * soldarelViewManager, and pointer enter and exit events go to the manager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System.Linq;

[System.Serializable]
public class GUIHierarchySoldarelViewManager : GUIHierarchyElement, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Buttons in view order; AddButton grows this by building a new array one element longer, and
    /// each element's index is the value exchanged with soldarelViewManager.
    /// </summary>
    public GUIHierarchyButton[] buttons = new GUIHierarchyButton[0];
    public GUIHierarchyVirtualScreenLink virtualScreenLink;
    public GUIHierarchyElement wrapper;

    public SoldarelViewManager soldarelViewManager;
    /// <summary>
    /// Last index read from soldarelViewManager; it starts at 0, so if the view manager also
    /// reports 0 no update runs and the first state comes from InitializeHierarchy activating
    /// buttons[0].
    /// </summary>
    public int activeButtonIndex;

    /// <summary>
    /// Scratch reference to the button AddButton is currently building; after several calls it
    /// holds only the latest one.
    /// </summary>
    private GUIHierarchyButton soldarelViewButton;

	public override void Awake()
	{
        base.Awake();
        
	}
	public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();
        // The manager is looked up lazily because InitializationRequirementsMet needs manager, so
        // Initialize cannot run until one is found.
        if (manager == null)
        {
            manager = GameObject.FindObjectOfType<GUIHierarchyManager>();
        }
        if (!initialized)
        {
            Initialize();
        }
        if(soldarelViewManager != null)
        {
            // Comparing against the cached index means SetButtonActive runs once per change rather
            // than every frame.
            if(activeButtonIndex != soldarelViewManager.GetActiveButtonIndex())
            {
                activeButtonIndex = soldarelViewManager.GetActiveButtonIndex();
                SetButtonActive(activeButtonIndex);
            }
        }
    }

    /// <summary>
    /// Example with two buttons: index 1 makes both visible, sets button 0 inactive and button 1
    /// active; index -1 or 2 is out of range, so both are hidden and their active states are left
    /// as they were.
    /// </summary>
    public virtual void SetButtonActive(int activeButtonIndex)
    {
        int i = 0;
        if(activeButtonIndex > -1 && activeButtonIndex < buttons.Length)
        {
            for (i = 0; i < buttons.Length; i++)
            {
                buttons[i].visibility = 1.0f;
                if(i == activeButtonIndex)
                {
                    buttons[i].SetActiveState(true);
                }
                else
                {
                    buttons[i].SetActiveState(false);
                }
            }
        }
        else
        {
            for (i = 0; i < buttons.Length; i++)
            {
                buttons[i].visibility = 0.0f;
            }
        }
    }

    public override bool InitializationRequirementsMet()
    {
        // True only before initialization and only once a manager has been assigned.
        return !initialized && manager != null;
    }

    public override bool ReadyToInitialize()
    {
        return InitializationAllowed() && InitializationRequirementsMet();
    }

    public override void Initialize()
    {
        int i = 0;
        base.Initialize();

        AddHierarchyElement(wrapper);
        for (i = 0; i < buttons.Length; i++)
        {
            AddHierarchyElement(buttons[i]);
        }
    }

    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();

        if (manager != null)
        {
            if (wrapper == null)
            {
                wrapper = manager.CreateGUIHierarchyElement("wrapper", this.transform);
            }
            // The wrapper is anchored to the lower centre each time this runs, whether it was just
            // created or was already assigned.
            wrapper.CreateRectTransformData(TextAnchor.LowerCenter, new Vector2(0, 40));

            wrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            wrapper.layoutGroupSettings.childAlignment = TextAnchor.LowerCenter;

            wrapper.layoutGroupSettings.childAlignmentMirror = true;
            wrapper.SetHorizontalLayoutGroup(wrapper.layoutGroupSettings);

            // Two view buttons are always created here, named soldarelViewButton_0 and
            // soldarelViewButton_1 from the array length at creation.
            AddButton();
            AddButton();

            // Only the first button is set active here; the rest keep the state they were created
            // with until Update or a click changes it.
            if(buttons.Length > 0)
            {
                buttons[0].SetActiveState(true);
            }
        }
    }
    public virtual void AddButton()
    {
        // The name suffix is the current array length, which equals the index this button gets
        // when it is appended at the end of this method.
        soldarelViewButton = manager.CreateGUIHierarchyButton("soldarelViewButton_" + buttons.Length, wrapper.transform, "", "Soldarel View Button");
        soldarelViewButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        soldarelViewButton.layoutGroupSettings.padding = new RectOffset(20, 5, 10, 10);
        soldarelViewButton.layoutGroupSettings.paddingMirror = true;
        soldarelViewButton.layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
        soldarelViewButton.layoutGroupSettings.childAlignmentMirror = true;
        soldarelViewButton.SetHorizontalLayoutGroup(soldarelViewButton.layoutGroupSettings);
        soldarelViewButton.Initialize();
        // Clicks are routed to this GameObject, where OnButtonClick takes the click parameters.
        soldarelViewButton.SetClickCallbackObject(this.gameObject);

        // The icon gets a fixed minimum of 28 by 28 through its layout element, so it needs to
        // exist once the button has been initialized above.
        soldarelViewButton.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        soldarelViewButton.icon.layoutElementSettings.minWidth = 28;
        soldarelViewButton.icon.layoutElementSettings.minHeight = 28;
        soldarelViewButton.icon.SetLayoutElement(soldarelViewButton.icon.layoutElementSettings);
        // Appending at the end keeps each button's name suffix equal to its index.
        buttons = buttons.Concat(new GUIHierarchyButton[] { soldarelViewButton }).ToArray();
    }

    public virtual void OnButtonClick(object[] _params)
    {
        // Expects the pointer event at index 0 and the clicked button at index 1; any other layout
        // makes these casts throw.
        PointerEventData pointerEventData = (PointerEventData)_params[0];
        GUIHierarchyButton button = (GUIHierarchyButton)_params[1];

        int i = 0;

        // The clicked button's array index is the value sent to PushButton, so button order must
        // match the view order in soldarelViewManager.
        for (i = 0; i < buttons.Length; i++)
        {
            // If the sender matches none of the buttons, every button is set inactive and nothing
            // is pushed to the view manager.
            if(button == buttons[i])
            {
                // The active state is still updated locally when there is no view manager, so the
                // strip reflects clicks on its own.
                if(soldarelViewManager != null)
                {
                    soldarelViewManager.PushButton(i);
                }
                buttons[i].SetActiveState(true);

                Debug.Log(gameObject.name + " - if(button == " + buttons[i].name + "){ " + i);
            }
            else
            {
                buttons[i].SetActiveState(false);
            }
        }
    }

    /// <summary>
    /// Assigns the manager first, so the parameterless overload and the base setup see it.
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

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        // Pointer events are dropped until a manager has been found.
        if (manager != null)
        {
            manager.RegisterPointerEnter(this, eventData);
        }
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        if (manager != null)
        {
            manager.RegisterPointerExit(this, eventData);
        }
    }
}
