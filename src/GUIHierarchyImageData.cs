/*
 * Stores the sprites for one image in four interaction states, normal, active, hover and hover
 * while active, with one set for left-to-right and one for right-to-left layouts. Sprites are
 * added one slot at a time through AddSprite. At Start, CloneReferences fills missing slots within
 * each set, then fills empty right-to-left slots from the left-to-right set. Lookups use the
 * right-to-left set only when the manager reports RTL and that set returns a result; otherwise the
 * left-to-right set is used. Reported sizes and borders are divided by the image data manager's
 * imageScale.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GUIHierarchyImageSpriteStruct {
    public Sprite sprite;
    public Texture2D texture;
    public int width;
    public int height;
    public RectOffset visualBorder;

    public GUIHierarchyImageSpriteStruct() {

    }

    /// <summary>
    /// Shallow copy: sprite, texture and the visualBorder object are shared with the source, so
    /// editing border values through one changes both. A null argument throws.
    /// </summary>
    public GUIHierarchyImageSpriteStruct(GUIHierarchyImageSpriteStruct imageSpriteStruct) {
        this.sprite         = imageSpriteStruct.sprite;
        this.texture        = imageSpriteStruct.texture;
        this.width          = imageSpriteStruct.width;
        this.height         = imageSpriteStruct.height;
        this.visualBorder   = imageSpriteStruct.visualBorder;
    }

    /// <summary>
    /// A null sprite leaves every field at its default, including a null border. For example, a
    /// 100.4 by 50.6 rect gives width 100 and height 51, and the border starts at zero until
    /// SetVisualBorder supplies real values.
    /// </summary>
    public GUIHierarchyImageSpriteStruct(Sprite _sprite) {
        if (_sprite != null) {
            sprite = _sprite;
            texture = sprite.texture;
            // Fields are still zero at this point, so width and height always come from the
            // sprite's own rectangle.
            if (width <= 0) {
                width = Mathf.RoundToInt(sprite.rect.width);
            }
            if (height <= 0) {
                height = Mathf.RoundToInt(sprite.rect.height);
            }
            visualBorder = new RectOffset(0, 0, 0, 0);
        }
    }

    public virtual RectOffset GetVisualBorder() {
        return this.visualBorder;
    }
}

[System.Serializable]
public class GUIHierarchyImageDataStruct {
    public GUIHierarchyImageSpriteStruct normal;
    public GUIHierarchyImageSpriteStruct active;
    public GUIHierarchyImageSpriteStruct hoverNormal;
    public GUIHierarchyImageSpriteStruct hoverActive;

    private bool CLONE_SINGLE_VARIABLES = true;

    public GUIHierarchyImageDataStruct() {

    }

    /// <summary>
    /// Each slot becomes a new struct, but sprites and border objects are still shared through the
    /// copy constructor. A null slot in the source throws.
    /// </summary>
    public GUIHierarchyImageDataStruct(GUIHierarchyImageDataStruct imageDataStruct) {
        this.normal = new GUIHierarchyImageSpriteStruct(imageDataStruct.normal);
        this.active = new GUIHierarchyImageSpriteStruct(imageDataStruct.active);
        this.hoverNormal = new GUIHierarchyImageSpriteStruct(imageDataStruct.hoverNormal);
        this.hoverActive = new GUIHierarchyImageSpriteStruct(imageDataStruct.hoverActive);
    }

    /// <summary>
    /// Every slot gets an empty struct with a zero border, so border and state lookups return
    /// non-null.
    /// </summary>
    public virtual void InitStruct() {
        this.normal = new GUIHierarchyImageSpriteStruct();
        this.normal.visualBorder = new RectOffset(0, 0, 0, 0);
        this.active = new GUIHierarchyImageSpriteStruct();
        this.active.visualBorder = new RectOffset(0, 0, 0, 0);
        this.hoverNormal = new GUIHierarchyImageSpriteStruct();
        this.hoverNormal.visualBorder = new RectOffset(0, 0, 0, 0);
        this.hoverActive = new GUIHierarchyImageSpriteStruct();
        this.hoverActive.visualBorder = new RectOffset(0, 0, 0, 0);
    }

    /// <summary>
    /// Nothing happens unless normal has a sprite. active and hoverNormal copy from normal.
    /// hoverActive copies from active, which has just been filled if it was empty. For example,
    /// with only normal set, all three other slots end up with normal's sprite, size and border
    /// values.
    /// </summary>
    public virtual void CloneReferences() {
        if (normal != null && normal.sprite) {
            if (active == null || !active.sprite) {
                if (CLONE_SINGLE_VARIABLES) {
                    // CloneVariables writes into the first argument, creating it when it is null.
                    active = CloneVariables(active, normal);
                }
                else {
                    active = normal;
                }
            }
            if (hoverNormal == null || !hoverNormal.sprite) {
                if (CLONE_SINGLE_VARIABLES) {
                    hoverNormal = CloneVariables(hoverNormal, normal);
                }
                else {
                    hoverNormal = normal;
                }
            }
            if (hoverActive == null || !hoverActive.sprite) {
                if (CLONE_SINGLE_VARIABLES) {
                    hoverActive = CloneVariables(hoverActive, active);
                }
                else {
                    hoverActive = active;
                }
            }
        }
    }

    /// <summary>
    /// Fills each slot still lacking a sprite from the same slot of the given struct, even when
    /// that source slot is itself empty. Unlike the other overload, it does not require normal to
    /// have a sprite. A null source slot throws inside CloneVariables.
    /// </summary>
    public virtual void CloneReferences(GUIHierarchyImageDataStruct dataStruct) {
        if (normal == null || !normal.sprite) {
            if (CLONE_SINGLE_VARIABLES) {
                normal = CloneVariables(normal, dataStruct.normal);
            }
            else {
                normal = dataStruct.normal;
            }
        }
        if (active == null || !active.sprite) {
            if (CLONE_SINGLE_VARIABLES) {
                active = CloneVariables(active, dataStruct.active);
            }
            else {
                active = dataStruct.active;
            }
        }
        if (hoverNormal == null || !hoverNormal.sprite) {
            if (CLONE_SINGLE_VARIABLES) {
                hoverNormal = CloneVariables(hoverNormal, dataStruct.hoverNormal);
            }
            else {
                hoverNormal = dataStruct.hoverNormal;
            }
        }
        if (hoverActive == null || !hoverActive.sprite) {
            if (CLONE_SINGLE_VARIABLES) {
                hoverActive = CloneVariables(hoverActive, dataStruct.hoverActive);
            }
            else {
                hoverActive = dataStruct.hoverActive;
            }
        }
    }

    /// <summary>
    /// Border values are copied into the target's own RectOffset rather than sharing the source's,
    /// so later edits to one slot's border stay in that slot. A source with no border is given a
    /// zero border as a side effect.
    /// </summary>
    public virtual GUIHierarchyImageSpriteStruct CloneVariables(GUIHierarchyImageSpriteStruct to, GUIHierarchyImageSpriteStruct from) {
        if (to == null) {
            to = new GUIHierarchyImageSpriteStruct();
        }
        to.sprite = from.sprite;
        to.texture = from.texture;
        to.width = from.width;
        to.height = from.height;
        if (to.visualBorder == null) {
            to.visualBorder = new RectOffset(0, 0, 0, 0);
        }
        if (from.visualBorder == null) {
            from.visualBorder = new RectOffset(0, 0, 0, 0);
        }
        to.visualBorder.left = from.visualBorder.left;
        to.visualBorder.right = from.visualBorder.right;
        to.visualBorder.top = from.visualBorder.top;
        to.visualBorder.bottom = from.visualBorder.bottom;
        return to;
    }

    /// <summary>
    /// Returns the first non-null slot's border in the order normal, hoverNormal, active,
    /// hoverActive. The returned object is the slot's own RectOffset, not a copy, and may itself be
    /// null.
    /// </summary>
    public virtual RectOffset GetVisualBorder() {
        if (normal != null) {
            return normal.GetVisualBorder();
        }
        else if (hoverNormal != null) {
            return hoverNormal.GetVisualBorder();
        }
        else if (active != null) {
            return active.GetVisualBorder();
        }
        else if (hoverActive != null) {
            return hoverActive.GetVisualBorder();
        }
        return null;
    }

    /// <summary>
    /// Falls back toward normal. If hover and active are both set but hoverActive is null, the
    /// hoverNormal branch is skipped because it needs activeState false, so active is returned, or
    /// normal if active is null too. Null comes back only when normal is null and no earlier branch
    /// matched.
    /// </summary>
    public virtual GUIHierarchyImageSpriteStruct GetSpriteStruct(bool activeState, bool hoverState) {
        if (hoverState && activeState && hoverActive != null) {
            return hoverActive;
        }
        else if (hoverState && !activeState && hoverNormal != null) {
            return hoverNormal;
        }
        else if (activeState && active != null) {
            return active;
        }
        else if (normal != null) {
            return normal;
        }
        return null;
    }

    /// <summary>
    /// Replaces the slot with a fresh struct, discarding any border set earlier for it.
    /// </summary>
    public virtual void AddSprite(Sprite sprite, bool activeState, bool hoverState) {
        if (hoverState && activeState) {
            hoverActive = new GUIHierarchyImageSpriteStruct(sprite);
        }
        else if (hoverState && !activeState) {
            hoverNormal = new GUIHierarchyImageSpriteStruct(sprite);
        }
        else if (activeState) {
            active = new GUIHierarchyImageSpriteStruct(sprite);
        }
        else {
            normal = new GUIHierarchyImageSpriteStruct(sprite);
        }
    }

    /// <summary>
    /// Every slot holding exactly this sprite, including slots filled by cloning, receives the same
    /// RectOffset object rather than a copy.
    /// </summary>
    public virtual void SetVisualBorder(Sprite sprite, RectOffset visualBorder) {
        if (normal != null && normal.sprite && normal.sprite == sprite) {
            normal.visualBorder = visualBorder;
        }
        if (active != null && active.sprite && active.sprite == sprite) {
            active.visualBorder = visualBorder;
        }
        if (hoverNormal != null && hoverNormal.sprite && hoverNormal.sprite == sprite) {
            hoverNormal.visualBorder = visualBorder;
        }
        if (hoverActive != null && hoverActive.sprite && hoverActive.sprite == sprite) {
            hoverActive.visualBorder = visualBorder;
        }
    }
}

[System.Serializable]
public class GUIHierarchyImageData : MonoBehaviour {
    [HideInInspector]
    public string additionalProperties;
    public string id;
    public GUIHierarchyImageDataStruct ltr = new GUIHierarchyImageDataStruct();
    public GUIHierarchyImageDataStruct rtl = new GUIHierarchyImageDataStruct();
    protected GUIHierarchyManager manager;
    /// <summary>
    /// Only ever appended to, with one line per sprite that AddSprite accepts.
    /// </summary>
    public string debugString = "";

    public virtual void Start() {
        // An empty id falls back to the GameObject name.
        if (id == "") {
            id = gameObject.name;
        }
        // Cloning runs once here, so sprites added after Start fill other slots only if
        // CloneReferences is called again.
        CloneReferences();
    }

    public virtual void Update() {

    }

    /// <summary>
    /// Order matters: RTL fills its own slots first. An RTL set that has a normal sprite therefore
    /// becomes complete on its own and takes nothing from LTR. Only when RTL normal is missing do
    /// its empty slots borrow from the already completed LTR set.
    /// </summary>
    public virtual void CloneReferences() {
        if (rtl != null && ltr != null) {
            rtl.CloneReferences();
            ltr.CloneReferences();

            rtl.CloneReferences(ltr);
        }
    }

    public virtual void SetVisualBorder(Sprite sprite, RectOffset visualBorder) {
        rtl.SetVisualBorder(sprite, visualBorder);
        ltr.SetVisualBorder(sprite, visualBorder);
    }

    public virtual void AddSprite(Sprite sprite, bool rtlState, bool activeState, bool hoverState) {
        if (sprite) {
            // Only sprites that exist are logged.
            debugString += sprite.name + " rtlState:" + rtlState.ToString() + " activeState:" + activeState.ToString() + " hoverState:" + hoverState.ToString() + "\n";
            // rtlState picks the set, then the active and hover flags pick the slot within it.
            if (rtlState) {
                rtl.AddSprite(sprite, activeState, hoverState);
            }
            else {
                ltr.AddSprite(sprite, activeState, hoverState);
            }
        }
    }

    /// <summary>
    /// Shorthand for the normal, non-hover state.
    /// </summary>
    public virtual GUIHierarchyImageSpriteStruct GetSpriteStruct() {
        return GetSpriteStruct(false, false);
    }

    public virtual GUIHierarchyImageSpriteStruct GetSpriteStruct(bool activeState) {
        return GetSpriteStruct(activeState, false);
    }

    /// <summary>
    /// Works on a copy so the stored border isn't changed by scaling, and a missing border becomes
    /// zero, so the result is never null. For example, left 25 with imageScale 2 gives
    /// FloorToInt(12.5) = 12.
    /// </summary>
    public virtual RectOffset GetVisualBorder() {
        RectOffset visualBorderRTL = null;
        if (manager && manager.isRTL) {
            visualBorderRTL = rtl.GetVisualBorder();
        }

        RectOffset visualBorderTemp = null;
        if (visualBorderRTL != null) {
            visualBorderTemp = CloneRectOffset(visualBorderRTL);
        }
        else {
            visualBorderTemp = CloneRectOffset(ltr.GetVisualBorder());
        }

        if (manager && manager.imageDataManager && visualBorderTemp != null) {
            visualBorderTemp.left   = Mathf.FloorToInt(visualBorderTemp.left    / manager.imageDataManager.imageScale);
            visualBorderTemp.right  = Mathf.FloorToInt(visualBorderTemp.right   / manager.imageDataManager.imageScale);
            visualBorderTemp.top    = Mathf.FloorToInt(visualBorderTemp.top     / manager.imageDataManager.imageScale);
            visualBorderTemp.bottom = Mathf.FloorToInt(visualBorderTemp.bottom  / manager.imageDataManager.imageScale);
        }

        return visualBorderTemp;
    }

    /// <summary>
    /// A null input yields a zero border rather than null.
    /// </summary>
    public virtual RectOffset CloneRectOffset(RectOffset _rectOffset) {
        RectOffset rectOffset = new RectOffset(0, 0, 0, 0);
        if (_rectOffset != null) {
            rectOffset.left     = _rectOffset.left;
            rectOffset.right    = _rectOffset.right;
            rectOffset.top      = _rectOffset.top;
            rectOffset.bottom   = _rectOffset.bottom;
        }
        return rectOffset;
    }

    /// <summary>
    /// A null RTL result falls back to the LTR set for the same state.
    /// </summary>
    public virtual GUIHierarchyImageSpriteStruct GetSpriteStruct(bool activeState, bool hoverState) {
        GUIHierarchyImageSpriteStruct spriteStructRTL = null;
        if (manager && manager.isRTL) {
            spriteStructRTL = rtl.GetSpriteStruct(activeState, hoverState);
        }

        if (spriteStructRTL != null) {
            return spriteStructRTL;
        }

        return ltr.GetSpriteStruct(activeState, hoverState);
    }

    /// <summary>
    /// Without a manager, lookups use only the LTR set and sizes return 0.
    /// </summary>
    public virtual void SetManager(GUIHierarchyManager _manager) {
        manager = _manager;
    }

    /// <summary>
    /// Always measures the LTR normal slot, whatever the RTL mode or current state. For example,
    /// width 200 at imageScale 2 gives 100. A missing slot or manager is logged and yields 0.
    /// </summary>
    public virtual float GetWidth() {
        GUIHierarchyImageSpriteStruct spriteStruct = ltr.GetSpriteStruct(false, false);
        if (spriteStruct != null && manager != null && manager.imageDataManager != null) {
            return (spriteStruct.width + 0f) / manager.imageDataManager.imageScale;
        }
        RenderSharp.Debug.Log(this.gameObject.name + " - GetWidth() 0.0");
        return 0f;
        
    }

    /// <summary>
    /// Same rules as GetWidth, applied to height.
    /// </summary>
    public virtual float GetHeight() {
        GUIHierarchyImageSpriteStruct spriteStruct = ltr.GetSpriteStruct(false, false);
        if (spriteStruct != null && manager != null && manager.imageDataManager != null) {
            return (spriteStruct.height + 0f) / manager.imageDataManager.imageScale;
        }
        RenderSharp.Debug.Log(this.gameObject.name + " - GetHeight() 0.0");
        return 0f;
    }
}
