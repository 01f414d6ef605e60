/*
 * Forwards pointer clicks on this object to the nearest Puzzle3DGameSelect on itself or an
 * ancestor, passing this button along. The lookup happens in Awake, which also runs in edit mode
 * because of ExecuteInEditMode. The other pointer and lifecycle handlers are empty.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[System.Serializable]
[ExecuteInEditMode]
public class Puzzle3DGameButton : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    [HideInInspector]
    public string additionalProperties;
    private Puzzle3DGameSelect puzzle3DGameSelect;

    public virtual void Awake()
    {
        if (puzzle3DGameSelect == null)
        {
            UpdatePuzzle3DGameSelect();
        }
    }

    /// <summary>
    /// Walks up the parent chain and stops at the first transform that carries a
    /// Puzzle3DGameSelect. If none is found, the field stays null and OnPointerClick does nothing.
    /// </summary>
    public virtual void UpdatePuzzle3DGameSelect()
    {
        Transform currentTransform = transform;
        while (currentTransform != null && puzzle3DGameSelect == null)
        {
            puzzle3DGameSelect = currentTransform.gameObject.GetComponent<Puzzle3DGameSelect>();
            if (puzzle3DGameSelect != null)
            {
                break;
            }
            currentTransform = currentTransform.parent;
        }
    }

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if(puzzle3DGameSelect != null)
            puzzle3DGameSelect.ButtonClick(this);
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
    }
}
