using UnityEngine;

/// <summary>
/// Click handler of the floor of the shape-building games: a click on the floor (a press and a
/// release close together, when occlusion is on and no other input holds the mouse) is passed to
/// the logic's FloorClick, as the cube and position handlers pass theirs.
/// </summary>
[System.Serializable]
public class FloorHandlerAlakzatokKirakasa : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    public float delay = 0.3f;
    public float distance = 10;
    public bool occlusion = true;

    private bool clicked = false;
    private float clickTime = 0;
    private Vector2 lastMousePosition = Vector2.zero;
    LogicAlakzatokKirakasa logic;

    public virtual void Awake()
    {
        logic = FindObjectOfType<LogicAlakzatokKirakasa>();
    }

    public virtual void DoClick()
    {
        if (logic)
            logic.FloorClick(gameObject);
    }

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

            if (d >= distance)
            {
                clicked = false;
                return;
            }

            if (Time.time - clickTime > delay)
            {
                clicked = false;
                Input.ResetInputAxes();
                DoClick();
            }
        }
    }
}
