/*
 * Drives a paged window whose pages are the children of one XML node from the language data, with
 * step buttons that move an inherited content index. Update refreshes that node on each frame. The
 * visibility checks decide which step buttons to show, and every step is followed by
 * ClampContentIndex, which wraps the index around the ends. A flag can disable stepping, which
 * dims the buttons without hiding them. When the index changes, the events listed for that page
 * index are started.
 */
using UnityEngine;
using System;

[System.Serializable]
public class WindowPhasesData
{
    /// <summary>
    /// Events started together when their page becomes current; the position in phases matches the
    /// page index.
    /// </summary>
    public TemplateEvent[] events = new TemplateEvent[0];
}

[System.Serializable]
public class WindowPhases : WindowData
{
    public WindowPhasesData[] phases = new WindowPhasesData[0];
    public WindowPhasesStepMethod stepMethod;
    public bool loop;

    private GUIHierarchyWindowPhases guiHierarchyWindowPhases;
    /// <summary>
    /// Refreshed by Update; the visibility checks and clamping read its child count, so Update must
    /// run before drawing.
    /// </summary>
    private XMLNode dataNode;
    private bool buttonsEnabled = true;

    public override void Update ()
    {
        base.Update();
        dataNode = kData.language.dataXML.children[xmlChildIndex];
    }

    /// <summary>
    /// Back is shown past the first page, or on any page when looping, but not in forward-only
    /// mode.
    /// </summary>
    public virtual bool IsLeftButtonVisible ()
    {
        return (
            (contentIndex > 0 || loop) &&
            !(stepMethod == WindowPhasesStepMethod.ForwardOnly)
        );
    }

    /// <summary>
    /// With 3 pages, forward shows at indexes 0 and 1, and at index 2 only when looping.
    /// </summary>
    public virtual bool IsRightButtonVisible ()
    {
        return (
            dataNode != null &&
            (contentIndex < dataNode.children.Length - 1 || loop)
        );
    }

    protected virtual void ContentControl (Rect rect, bool isRTL, Event eventReference)
    {
        // Controls appear only when there is more than one page.
        if (dataNode.children.Length > 1)
        {
            GUILayout.BeginVertical();
            GUILayout.Space(10f);
            GUILayout.BeginHorizontal();
            string stepLeftText = "«";
            string stepRightText = "»";

            float stepperButtonWidth = 80f * kGlobals.skinSize;
            float stepperButtonHeight = 25f * kGlobals.skinSize;

            // In right-to-left mode the sides swap: the left-hand button still shows « but moves
            // forward, and the right-hand » moves back.
            if (k.data.IsRightToLeft())
            {
                if (IsRightButtonVisible())
                {
                    if (GUILayout.Button(stepLeftText, GUILayout.Width(stepperButtonWidth), GUILayout.Height(stepperButtonHeight)))
                    {
                        // While stepping is disabled, the button is still drawn but the click is
                        // ignored.
                        if (buttonsEnabled)
                        {
                            contentIndex++;
                        }
                    }
                }
            }
            else
            {
                if (IsLeftButtonVisible())
                {
                    if (GUILayout.Button(stepLeftText, GUILayout.Width(stepperButtonWidth), GUILayout.Height(stepperButtonHeight)))
                    {
                        if (buttonsEnabled)
                        {
                            contentIndex--;
                        }
                    }
                }
            }

            GUILayout.FlexibleSpace();

            if (k.data.IsRightToLeft())
            {
                if (IsLeftButtonVisible())
                {
                    if (GUILayout.Button(stepRightText, GUILayout.Width(stepperButtonWidth), GUILayout.Height(stepperButtonHeight)))
                    {
                        if (buttonsEnabled)
                        {
                            contentIndex--;
                        }
                    }
                }
            }
            else
            {
                if (IsRightButtonVisible())
                {
                    if (GUILayout.Button(stepRightText, GUILayout.Width(stepperButtonWidth), GUILayout.Height(stepperButtonHeight)))
                    {
                        if (buttonsEnabled)
                        {
                            contentIndex++;
                        }
                    }
                }
            }

            // Wraps any step past either end; e.g. with 3 pages, looping and index 2, forward
            // gives 3, which wraps to 0.
            ClampContentIndex();
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
        }
    }

    /// <summary>
    /// With no pages an index of 0 stays 0, because 0 is above -1 and is reset to 0.
    /// </summary>
    public virtual void ClampContentIndex ()
    {
        if (contentIndex > dataNode.children.Length - 1)
        {
            contentIndex = 0;
        }

        if (contentIndex < 0)
        {
            contentIndex = dataNode.children.Length - 1;
        }
    }

    /// <summary>
    /// Unlike the buttons, this does not check visibility, so it wraps even without loop or in
    /// forward-only mode.
    /// </summary>
    public virtual void StepLeft ()
    {
        if (buttonsEnabled)
        {
            contentIndex--;
            ClampContentIndex();
        }
    }

    public virtual void StepRight ()
    {
        if (buttonsEnabled)
        {
            contentIndex++;
            ClampContentIndex();
        }
    }

    protected virtual void SetAlpha (bool fullAlpha)
    {
        Color tempColor = GUI.color;
        // Halves the inherited alpha while stepping is disabled; passing true restores it.
        tempColor.a = currentAlpha * (fullAlpha ? 1f : 0.5f);
        GUI.color = tempColor;
    }

    public virtual void SetButtonsEnabled (object[] _params)
    {
        // Reads only the first element, so a string such as "true" is parsed, and an empty array
        // throws.
        bool tValue = System.Convert.ToBoolean(_params[0]);
        SetButtonsEnabled(tValue);
    }

    public virtual void SetButtonsEnabled (bool _buttonsEnabled)
    {
        buttonsEnabled = _buttonsEnabled;
    }

    public override void Content (Rect rect, bool isRTL, Event eventReference)
    {
        ContentInit(rect, isRTL, eventReference);
        GUILayout.BeginVertical(windowStyle);

        GUILayout.BeginVertical();
        ContentData(rect, isRTL, eventReference);
        GUILayout.EndVertical();

        // A Fire1 release inside the last rect, which is the data area, sets the flag. The block
        // below consumes it in the same call and invokes ReadContent.
        if (!contentClicked)
        {
            if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition) && Input.GetButtonUp("Fire1"))
            {
                contentClicked = true;
            }
        }

        if (contentClicked)
        {
            if (Input.GetButtonUp("Fire1"))
            {
                if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition))
                {
                    ReadContent();
                }

                contentClicked = false;
            }
        }

        // Dims only the step controls; alpha returns to full before anything else is drawn.
        SetAlpha(buttonsEnabled);
        ContentControl(rect, isRTL, eventReference);
        SetAlpha(true);

        GUILayout.EndVertical();
        ContentWindowResize(rect, isRTL, eventReference);
    }

    public override void ContentIndexChanged ()
    {
        int i = 0;
        base.ContentIndexChanged();

        // Pages beyond the end of the phases array start no events.
        if (phases.Length > contentIndex)
        {
            if (phases[contentIndex].events.Length > 0)
            {
                for (i = 0; i < phases[contentIndex].events.Length; i++)
                {
                    phases[contentIndex].events[i].StartEvent();
                }
            }
        }
    }

    public virtual void SetGUIHierarchyWindowPhases (GUIHierarchyWindowPhases _guiHierarchyWindowPhases)
    {
        guiHierarchyWindowPhases = _guiHierarchyWindowPhases;
    }

    public override System.Type GetGUIHierarchyWindowType ()
    {
        return typeof(GUIHierarchyWindowPhases);
    }

}
