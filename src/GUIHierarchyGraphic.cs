/*
 * Fades a UI element and everything registered under it by one visibility value. Each Update
 * clamps that value to 0–1 and writes it into the element's CanvasGroup alpha. It then passes the
 * value to each child hierarchy graphic through SetVisibility and writes it into the color alpha
 * of each directly listed Graphic. Children in graphic therefore follow their parent every frame,
 * and the Included methods search that same tree of children.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

[System.Serializable]
public class GUIHierarchyGraphic : GUIHierarchyElement
{
    /// <summary>
    /// Shared alpha for this element and its children. UpdateVisibility re-clamps it to 0–1 before
    /// use, so a value outside that range set from the Inspector is pulled back in on the next
    /// update.
    /// </summary>
    [Range(0, 1f)]
    public float            visibility          = 1;

    /// <summary>
    /// When set, SetVisibility never lets the value reach 0, so the element keeps a tiny positive
    /// alpha.
    /// </summary>
    private bool            keepAlwaysEnabled    ;

    /// <summary>
    /// Child elements that receive this element's visibility. The array may hold nulls, which are
    /// skipped whenever children are visited.
    /// </summary>
    public GUIHierarchyGraphic[] graphic         = new GUIHierarchyGraphic[0];
    /// <summary>
    /// Plain UI Graphics whose color alpha is overwritten with visibility. AddGraphic keeps entries
    /// unique, and RemoveGraphic drops every matching entry.
    /// </summary>
    public Graphic[]            baseGraphic      = new Graphic[0]            ;

    public virtual void AddHierarchyGraphic(GUIHierarchyGraphic hierarchyGraphic)
    {
        if (hierarchyGraphic != null)
        {
            // Appends without a duplicate check, so adding the same child twice makes it receive
            // SetVisibility twice per update.
            graphic = graphic.Concat(new GUIHierarchyGraphic[] { hierarchyGraphic }).ToArray();
        }
    }

    public virtual void AddHierarchyGraphic(GUIHierarchyGraphic[] hierarchyGraphics)
    {
        for (int i = 0; i < hierarchyGraphics.Length; i++)
        {
            if (hierarchyGraphics[i] != null)
                graphic = graphic.Concat(new GUIHierarchyGraphic[] { hierarchyGraphics[i] }).ToArray();
        }
    }

    public virtual void RemoveGraphic(Graphic _graphic)
    {
        int i = 0;
        // Rebuilds the array from every entry that is not equal to _graphic, so all copies go at
        // once. Passing null drops the null entries instead.
        Graphic[] f = new Graphic[0];

        for (i = 0; i < baseGraphic.Length; i++)
        {
            if (baseGraphic[i] != _graphic)
            {
                f = f.Concat(new Graphic[] {baseGraphic[i] }).ToArray();
            }
        }

        baseGraphic = f;
    }

    public virtual void AddGraphic(Graphic _graphic)
    {
        int i = 0;

        if (_graphic != null)
        {
            // Despite its name, addGraphic turns true when the graphic is already listed, and that
            // is what blocks the append.
            bool addGraphic = false;
            for (i = 0; i < baseGraphic.Length; i++)
            {
                if (baseGraphic[i] == _graphic)
                {
                    addGraphic = true;
                    break;
                }
            }

            if (!addGraphic)
            {
                baseGraphic = baseGraphic.Concat(new Graphic[] { _graphic }).ToArray();
            }
        }
    }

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

        UpdateVisibility();
    }

    public override bool InitializationRequirementsMet()
    {
        // True only until initialized is set, so ReadyToInitialize reports false once this element
        // has been initialized.
        return !initialized;
    }

    public override bool ReadyToInitialize()
    {
        return InitializationAllowed() && InitializationRequirementsMet();
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    public override void RevealHierarchy()
    {
        base.RevealHierarchy();

        // After the base reveal, the group's alpha is set to the current visibility.
        if(canvasGroup != null)
        {
            canvasGroup.alpha = visibility;
        }
    }

    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();
    }

    public override void UpdateSprite()
    {
        base.UpdateSprite();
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

    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
    {
        base.ForceUpdateAutoLayout(changeType);
    }

    public override void UpdateLayoutOrientation()
    {
        base.UpdateLayoutOrientation();
    }

    public virtual bool GetKeepAlwaysEnabled()
    {
        return keepAlwaysEnabled;
    }

    public virtual void SetKeepAlwaysEnabled(bool _keepAlwaysEnabled)
    {
        keepAlwaysEnabled = _keepAlwaysEnabled;
    }

    public virtual float GetWidth()
    {
        return rectTransform.rect.width;
    }

    public virtual float GetHeight()
    {
        return rectTransform.rect.height;
    }

    public virtual void SetVisibility(float _visibility)
    {
        // With keepAlwaysEnabled the floor is 0.00001, so a request of 0 stores 0.00001 and the
        // element keeps a non-zero alpha.
        if (keepAlwaysEnabled)
        {
            _visibility = Mathf.Clamp(_visibility, 0.00001f, 1);
        }
        else
        {
            _visibility = Mathf.Clamp(_visibility, 0, 1);
        }

        // Skips propagation when the clamped value is unchanged. Update still calls
        // UpdateVisibility every frame regardless.
        if(visibility != _visibility)
        {
            visibility = _visibility;
            UpdateVisibility();
        }
    }

    public virtual void UpdateVisibility()
    {
        int i = 0;
        visibility = Mathf.Clamp(visibility, 0, 1);

        // A concealed element keeps its current group alpha, and the comparison avoids rewriting
        // an equal value.
        if (canvasGroup != null && !IsConcealed() && canvasGroup.alpha != visibility)
        {
            canvasGroup.alpha = visibility;
        }

        for (i = 0; i < graphic.Length; i++)
        {
            if (graphic[i] != null)
            {
                graphic[i].SetVisibility(visibility);
            }
        }

        for (i = 0; i < baseGraphic.Length; i++)
        {
            if (baseGraphic[i] != null && baseGraphic[i].color.a != visibility)
            {
                // Only the alpha channel is replaced, and RGB is left as it was. Color is a struct
                // returned by value, so it is copied, edited and assigned back.
                Color c = baseGraphic[i].color;
                c.a = visibility;
                baseGraphic[i].color = c;
            }
        }
    }

    public virtual bool IsGUIHierarchyGraphicInArray(GUIHierarchyGraphic g, GUIHierarchyGraphic[] array)
    {
        int i = 0;
        for (i = 0; i < array.Length; i++)
        {
            if (array[i] != null && array[i] == g)
            {
                return true;
            }
        }

        return false;
    }

    public virtual bool IsGUIHierarchyGraphicInArray(Graphic g, GUIHierarchyGraphic[] array)
    {
        int i = 0;
        for (i = 0; i < array.Length; i++)
        {
            // Matches by shared RectTransform rather than by identity, so a Graphic counts as
            // present when a listed hierarchy graphic sits on the same RectTransform.
            if (array[i] != null && array[i].rectTransform == g.rectTransform)
            {
                return true;
            }
        }

        return false;
    }

    public virtual bool GraphicIncluded(Graphic searchedGraphic)
    {
        int i = 0;

        for (i = 0; i < baseGraphic.Length; i++)
        {
            if (baseGraphic[i] == searchedGraphic)
            {
                return true;
            }
        }

        for (i = 0; i < graphic.Length; i++)
        {
            // Recurses into every child; null entries in graphic are skipped, as in
            // UpdateVisibility.
            if (graphic[i] != null && graphic[i].GraphicIncluded(searchedGraphic))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Checks the direct children first, then recurses into each non-null child, so the whole
    /// subtree is searched. Searching for null returns true if any direct slot is null.
    /// </summary>
    public bool HierarchyGraphicIncluded(GUIHierarchyGraphic searchedGraphic)
    {
        for (int i = 0; i < graphic.Length; i++)
        {
            if (graphic[i] == searchedGraphic)
                return true;
        }

        for (int i = 0; i < graphic.Length; i++)
        {
            if (graphic[i] != null && graphic[i].HierarchyGraphicIncluded(searchedGraphic))
                return true;
        }

        return false;
    }
}
