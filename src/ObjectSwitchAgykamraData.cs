/*
 * Per-entry data for showing an object in one of three forms, normal, no-shadow substitute or
 * x-ray substitute, plus an optional 2D text. On first use Apply caches the renderers under each
 * of the three objects. It then sets text visibility from state and NeedToHide, and enables
 * renderer sets. With state on, it enables the normal or the no-shadow set depending on
 * CoveringMissing. With state off, it enables only the x-ray set. lastState is only stored and
 * returned for callers; Apply never reads it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class ObjectSwitchAgykamraData
{
    public string name;
    [FormerlySerializedAs("object")]
    public GameObject gameObject;
    public GameObject noshadowObject;
    public GameObject[] noShadowIfHidden;
    public GameObject[] hideWhenVisible;
    public GameObject xrayObject;
    /// <summary>
    /// Switch state that Apply acts on.
    /// </summary>
    public bool state = false;
    public kText2D text;

    private bool lastState;
    /// <summary>
    /// Renderer caches, each filled once by Apply.
    /// </summary>
    Renderer[] objectChildrenRenderer = new Renderer[0];
    Renderer[] noshadowObjectChildrenRenderer = new Renderer[0];
    Renderer[] xrayObjectChildrenRenderer = new Renderer[0];

    public virtual bool CoveringMissing()
    {
        // This assumes noShadowIfHidden is non-null and skips empty entries. Unlike hideWhenVisible,
        // the array itself is not null-checked.
        for (int i = 0; i < noShadowIfHidden.Length; i++)
            if (noShadowIfHidden[i] && noShadowIfHidden[i].GetComponent<Renderer>() && !noShadowIfHidden[i].GetComponent<Renderer>().enabled)
                return true;
        return false;
    }

    /// <summary>
    /// True when any hideWhenVisible entry has an enabled renderer. A null array means there is
    /// nothing to hide.
    /// </summary>
    public virtual bool NeedToHide()
    {
        if (hideWhenVisible != null)
            for (int i = 0; i < hideWhenVisible.Length; i++)
                if (hideWhenVisible[i] && hideWhenVisible[i].GetComponent<Renderer>() && hideWhenVisible[i].GetComponent<Renderer>().enabled)
                    return true;
        return false;
    }

    public virtual void Apply()
    {
        // A cache is filled only while empty. Renderers added to the hierarchy later are not
        // picked up, and an object with no renderers is rescanned on each call.
        if (gameObject && objectChildrenRenderer.Length == 0)
        {
            // GetComponentsInChildren includes the root itself but, by default, only active
            // children, so renderers on inactive children are left out.
            var allChildren = gameObject.GetComponentsInChildren<Transform>();
            foreach (var child in allChildren)
            {
                if (child.GetComponent<Renderer>())
                    objectChildrenRenderer = objectChildrenRenderer.Concat(new[] { child.GetComponent<Renderer>() }).ToArray();
            }
        }
        if (noshadowObject && noshadowObjectChildrenRenderer.Length == 0)
        {
            var allChildren = noshadowObject.GetComponentsInChildren<Transform>();
            foreach (var child in allChildren)
            {
                if (child.GetComponent<Renderer>())
                    noshadowObjectChildrenRenderer = noshadowObjectChildrenRenderer.Concat(new[] { child.GetComponent<Renderer>() }).ToArray();
            }
        }
        if (xrayObject && xrayObjectChildrenRenderer.Length == 0)
        {
            var allChildren = xrayObject.GetComponentsInChildren<Transform>();
            foreach (var child in allChildren)
            {
                if (child.GetComponent<Renderer>())
                    xrayObjectChildrenRenderer = xrayObjectChildrenRenderer.Concat(new[] { child.GetComponent<Renderer>() }).ToArray();
            }
        }
        int i = 0;
        // Text shows only when state is on and nothing in hideWhenVisible is visible.
        if (state && !NeedToHide())
        {
            if (text)
            {
                text.visible = true;
                for (i = 0; i < text.lines.Length; i++)
                {
                    text.lines[i].visible = true;
                }
            }
        }
        else if (text)
        {
            text.visible = false;
            for (i = 0; i < text.lines.Length; i++)
            {
                text.lines[i].visible = false;
            }
        }

        if (state)
        {

            // If any noShadowIfHidden renderer is disabled, the no-shadow set replaces the normal
            // set.
            var toHide = CoveringMissing();
            for (i = 0; i < objectChildrenRenderer.Length; i++)
                objectChildrenRenderer[i].enabled = !toHide;
            for (i = 0; i < noshadowObjectChildrenRenderer.Length; i++)
                noshadowObjectChildrenRenderer[i].enabled = toHide;
            for (i = 0; i < xrayObjectChildrenRenderer.Length; i++)
                xrayObjectChildrenRenderer[i].enabled = false;
        }
        else
        {

            // With state off, the normal and no-shadow sets are hidden and only the x-ray set is
            // shown.
            for (i = 0; i < objectChildrenRenderer.Length; i++)
                objectChildrenRenderer[i].enabled = false;
            for (i = 0; i < noshadowObjectChildrenRenderer.Length; i++)
                noshadowObjectChildrenRenderer[i].enabled = false;
            for (i = 0; i < xrayObjectChildrenRenderer.Length; i++)
                xrayObjectChildrenRenderer[i].enabled = true;
        }
    }

    public virtual void SetLastState(bool lS)
    {
        lastState = lS;
    }

    public virtual bool GetLastState()
    {
        return lastState;
    }

}
