/*
 * Shows a quiz window whose content is a data sheet built from an entry of an info window's data.
 * Update checks the links every frame. It finds WindowQuizTortTopoCsatak on the custom window,
 * then that component's info hierarchy window, then the entry at contentIndex. When the entry
 * reference changes or updateDataSheet is set, the existing sheet is refreshed. When no sheet
 * exists yet, CreateDataSheet builds one under quizWrapper. IsQuestionValid always returns false.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using LitJson;

// QuizTortTopoCsatak.

[System.Serializable]
public class GUIHierarchyWindowQuizTortTopoCsatak : GUIHierarchyWindowQuiz
{
    /// <summary>
    /// Request flags read in Update. createDataSheet is cleared only when CreateDataSheet succeeds,
    /// so creation is retried each frame until the info window and contentWrapper exist.
    /// </summary>
    public bool createDataSheet;
    public bool updateDataSheet;
    /// <summary>
    /// Holds the entry last read; Update compares it to the current entry by reference.
    /// </summary>
    public WindowInfoContentData data;
    public GUIHierarchyWindowInfoDataSheet dataSheet;
    public WindowQuizTortTopoCsatak windowQuizTortTopoCsatak;
    public GUIHierarchyWindowInfo guiHierarchyWindowInfo;

	// MonoBehaviour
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

        if (windowQuizTortTopoCsatak == null)
        {
            if (customWindow != null)
            {
                windowQuizTortTopoCsatak = customWindow.gameObject.GetComponent<WindowQuizTortTopoCsatak>();
            }
        }
        if (windowQuizTortTopoCsatak != null)
        {
            if (guiHierarchyWindowInfo == null)
            {
                // The cast throws InvalidCastException if the info window's hierarchy window is
                // another type; windowInfo must not be null here.
                guiHierarchyWindowInfo = (GUIHierarchyWindowInfo)windowQuizTortTopoCsatak.windowInfo.GetGUIHierarchyWindow();
            }
        }
        if (guiHierarchyWindowInfo != null)
        {
            if (data == null)
            {
                // With no sheet yet, UpdateDataSheet only sets data again.
                data = guiHierarchyWindowInfo.data[guiHierarchyWindowInfo.contentIndex];
                UpdateDataSheet();
            }
            // A reference comparison that differs when contentIndex points to another entry.
            // UpdateDataSheet stores that entry, so the next frame compares equal.
            if (data != guiHierarchyWindowInfo.data[guiHierarchyWindowInfo.contentIndex])
            {
                UpdateDataSheet();
            }
            // Needs an existing sheet, so the flag set in Initialize waits until the sheet is
            // created.
            if (updateDataSheet && dataSheet != null)
            {
                UpdateDataSheet();
                updateDataSheet = false;
            }

            if (dataSheet == null && data != null)
            {
                createDataSheet = true;
            }
            if (createDataSheet)
            {
                CreateDataSheet();
            }
        }
    }

    // GUIHierarchyWindowQuiz.
    public override bool IsQuestionValid()
    {
        // No question text is treated as valid, whatever it contains.
        return false;
    }

    // CHG
    public override bool InitializationRequirementsMet()
    {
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
        // Asks Update to refresh the data sheet once a sheet exists.
        updateDataSheet = true;
    }
    public override void InitializeCustomWindow()
    {
    	base.InitializeCustomWindow();
    }
    public override void InitializeHierarchy()
    {
    	// Set before base.InitializeHierarchy so the base layout is built against the window's
    	// width.
    	this.widthReference = GUIHierarchyWindowSizeReference.Window;
        base.InitializeHierarchy();
    }
    public virtual void UpdateDataSheet()
    {
        if (this.guiHierarchyWindowInfo != null)
        {
            data = guiHierarchyWindowInfo.data[guiHierarchyWindowInfo.contentIndex];
            if (dataSheet != null)
            {
                dataSheet.UpdateDataSheet(data);
            }
        }
    }
    public virtual void CreateDataSheet()
    {
        if (this.guiHierarchyWindowInfo != null && contentWrapper != null)
        {
            data = guiHierarchyWindowInfo.data[guiHierarchyWindowInfo.contentIndex];
            // The sheet is created under contentWrapper, then moved under quizWrapper, and
            // initialized only after the move.
            dataSheet = guiHierarchyWindowInfo.CreateDataItem("dataSheet", contentWrapper.rectTransform, data);
            dataSheet.rectTransform.SetParent(quizWrapper.rectTransform);
            dataSheet.Initialize();
            createDataSheet = false;
        }
    }
    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

    // GUIHierarchyElement manager.
	public override void SetManager(GUIHierarchyManager _manager)
	{
		manager = _manager;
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
		base.DoContentChange();
        
    }
	public override void EndContentChange()
	{
		base.EndContentChange();
	}
}
