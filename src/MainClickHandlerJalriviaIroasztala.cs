/*
 * Wraps a click handler that is polled each frame and exposes left, right and middle click
 * queries, both plain and per component. The per-component queries report a click once to each
 * asking component until Reset clears the lists. Frames with a click flag are counted, and once
 * the count passes waitUpdateCount the state is reset in Update or, when resetOnLateUpdate is set,
 * in LateUpdate. Update also records the mouse position and state into ring buffers for debugging.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class MainClickHandlerJalriviaIroasztala : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    public int debugMousePositionIndexMax = 100;
    public CommonClickHandler commonClickHandler = new CommonClickHandler();
    public bool resetOnLateUpdate = false;
    private int waitUpdateCount = 1;
    private int updateCount = 0;
    
    /// <summary>
    /// Components already told about the current click; Reset empties them.
    /// </summary>
    private Component[] leftClickAskingComponents = new Component[0];
    private Component[] rightClickAskingComponents = new Component[0];
    private Component[] middleClickAskingComponents = new Component[0];

    public int debugMousePositionIndex = 0;
    public Vector2[] debugMousePositions;
    public int[] debugMouseStates;
    public int[] debugMousePositionDraws;

    public virtual bool IsComponentInArray(Component component,Component [] array)
    {
        for(int a=0;a<array.Length;a++)
        {
            if (component == array[a])
            {
                return true;
            }
        }
        return false;
    }

    public virtual bool LeftClick()
    {
        return commonClickHandler.leftButton.click && this.enabled;
    }

    /// <summary>
    /// The first call from a component during a click records it and returns true while enabled;
    /// later calls from the same component return false until Reset.
    /// </summary>
    public virtual bool LeftClick(Component component)
    {
        if (!IsComponentInArray(component,leftClickAskingComponents))
        {
            if (commonClickHandler.leftButton.click)
            {
                leftClickAskingComponents = leftClickAskingComponents.Concat(new Component[]{component}).ToArray();
            }
            return commonClickHandler.leftButton.click && this.enabled;
        }
        return false;
    }

    public virtual bool RightClick()
    {
        return commonClickHandler.rightButton.click;
    }

    public virtual bool RightClick(Component component)
    {
        if (!IsComponentInArray(component,rightClickAskingComponents))
        {
            if (commonClickHandler.rightButton.click)
            {
                rightClickAskingComponents = rightClickAskingComponents.Concat(new Component[]{component}).ToArray();
            }
            return commonClickHandler.rightButton.click && this.enabled;
        }
        return false;
    }

    public virtual bool MiddleClick()
    {
        return commonClickHandler.middleButton.click && this.enabled;
    }

    public virtual bool MiddleClick(Component component)
    {
        if (!IsComponentInArray(component,middleClickAskingComponents))
        {
            if (commonClickHandler.middleButton.click)
            {
                middleClickAskingComponents = middleClickAskingComponents.Concat(new Component[]{component}).ToArray();
            }
            return commonClickHandler.middleButton.click && this.enabled;
        }
        return false;
    }

    public virtual void Update()
    {
        commonClickHandler.Update();
        if (commonClickHandler.leftButton.click || commonClickHandler.rightButton.click || commonClickHandler.middleButton.click)
        {
            updateCount ++;
        }
        // The counter grows only on frames with a click flag set, so with waitUpdateCount 1 the
        // reset happens on the second such frame.
        if (!resetOnLateUpdate && updateCount > waitUpdateCount)
        {
            Reset();
        }

        // Samples are taken only while the mouse lies within the screen.
        if (Input.mousePosition.x >= 0 && Input.mousePosition.x <= Screen.width && Input.mousePosition.y >= 0 && Input.mousePosition.y <= Screen.height)
        {
            // Each buffer is reallocated, and so cleared, when missing or shorter than
            // debugMousePositionIndexMax.
            if (debugMousePositions == null || debugMousePositions.Length < debugMousePositionIndexMax)
            {
                debugMousePositions = new Vector2[debugMousePositionIndexMax];
            }
            
            if (debugMouseStates == null || debugMouseStates.Length < debugMousePositionIndexMax)
            {
                debugMouseStates = new int[debugMousePositionIndexMax];
            }

            if (debugMousePositionDraws == null || debugMousePositionDraws.Length < debugMousePositionIndexMax)
            {
                debugMousePositionDraws = new int[debugMousePositionIndexMax];
            }

            debugMousePositions[debugMousePositionIndex] = Input.mousePosition;
            debugMousePositionDraws[debugMousePositionIndex] = 0;
            // States are 2 for a left click, 1 for a left drag and 0 otherwise; the index wraps to
            // 0 at the buffer's end.
            debugMouseStates[debugMousePositionIndex] = commonClickHandler.leftButton.click ? 2 : commonClickHandler.leftButton.drag ? 1 : 0;
            debugMousePositionIndex ++;
            if (debugMousePositionIndex >= debugMousePositions.Length)
            {
                debugMousePositionIndex = 0;
            }

            // A right click marks every stored state as -1.
            if (commonClickHandler.rightButton.click)
            {
                for (int a=0;a<debugMousePositionDraws.Length;a++)
                {
                    debugMouseStates[a] = -1;
                }
            }
        }
    }

    public virtual void Reset()
    {
        updateCount = 0;
        commonClickHandler.Reset();
        leftClickAskingComponents = new Component[0];
        rightClickAskingComponents = new Component[0];
        middleClickAskingComponents = new Component[0];
    }

    public virtual void LateUpdate()
    {
        if (resetOnLateUpdate && updateCount > waitUpdateCount)
        {
            Reset();
        }
    }
}
