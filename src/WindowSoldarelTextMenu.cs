/*
 * A window whose own Content draws nothing. Show(SoldarelText2D) passes the item to the attached
 * GUIHierarchyWindowSoldarelTextMenu, and does nothing until SetGUIHierarchyWindow has stored one.
 */
using UnityEngine;

[System.Serializable]
public class WindowSoldarelTextMenu : kWindow
{
    public SoldarelText2D[] texts = new SoldarelText2D[0];

    private GUIHierarchyWindowSoldarelTextMenu guiHierarchyWindowSoldarelTextMenu;

    public override void Update()
    {
        base.Update();
    }

    public override void Content(Rect rect, bool isRTL, Event eventReference)
    {
    }

    public virtual void Start()
    {
    }

    public virtual void Show(SoldarelText2D soldarelText2D)
    {
        if (this.guiHierarchyWindowSoldarelTextMenu != null)
        {
            this.guiHierarchyWindowSoldarelTextMenu.Show(soldarelText2D);
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }

    public override void OnLanguageChanged(object[] _params)
    {
    }

    public override void SetGUIHierarchyWindow(GUIHierarchyWindow _guiHierarchyWindow)
    {
        base.SetGUIHierarchyWindow(_guiHierarchyWindow);

        // The cast throws InvalidCastException if a hierarchy window of another type is passed;
        // base.SetGUIHierarchyWindow has already run by then.
        this.guiHierarchyWindowSoldarelTextMenu = (GUIHierarchyWindowSoldarelTextMenu)_guiHierarchyWindow;
    }

    public override System.Type GetGUIHierarchyWindowType()
    {
        return typeof(GUIHierarchyWindowSoldarelTextMenu);
    }
}
