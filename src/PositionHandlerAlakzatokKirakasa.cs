/*
 * Turns a short, still press on this object into a PositionClick call on the scene's
 * LogicAlakzatokKirakasa, passing this GameObject. A click counts only when occlusion is on and
 * k.input reports mouse and touch free at press time. The pointer must also stay over the object,
 * move less than distance pixels and be held longer than delay seconds before release.
 */
using UnityEngine;

[System.Serializable]
public class PositionHandlerAlakzatokKirakasa : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    public float delay = 0.3f;
    public float distance = 10;
    public bool occlusion = true;

    private bool clicked = false;
    private float clickTime = 0;
    LogicAlakzatokKirakasa logic;

    public virtual void Awake()
    {
        logic = FindObjectOfType<LogicAlakzatokKirakasa>();
    }

    public virtual void DoClick()
    {
        if(logic)
            logic.PositionClick(gameObject);
    }

    Vector2 lastMousePosition = Vector2.zero;

    public virtual void OnMouseDown()
    {
        if (occlusion && k.input.IsMouseFree() && k.input.IsTouchFree())
        {
            lastMousePosition = Input.mousePosition;
            clicked = true;
            clickTime = Time.time;
        }
        else
            clicked = false;
    }

    public virtual void OnMouseExit()
    {
        clicked = false;
    }

    public virtual void OnMouseUp()
    {
        if (clicked)
        {
            float d = Vector2.Distance(Input.mousePosition, lastMousePosition);

            // Example: with distance 10 and delay 0.3, a 12-pixel drag cancels the click, while a
            // 3-pixel move released after 0.5 s fires it.
            if (d >= distance)
            {
                clicked = false;
                return;
            }

            if (d < distance && Time.time - clickTime > delay)
            {
                clicked = false;
                Input.ResetInputAxes();
                DoClick();
            }
        }
    }
}
