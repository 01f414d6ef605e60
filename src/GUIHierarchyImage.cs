/*
 * Drives a UI image element in the GUI hierarchy. It uses either a Unity Image or a RawImage,
 * resolves image data from the manager by id, and shows the sprite for the current active and
 * hover state. Whether the component is drawn is the AND of two flags. The first is a content flag
 * that DoUpdateSprite recomputes. The second is a visibility flag that Update toggles when
 * visibility crosses zero. The state setters, layout updates and data changes all funnel into
 * DoUpdateSprite. DoUpdateSprite calls UpdateImageEnabled to assign the sprite and the enabled
 * state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GUIHierarchyImage : GUIHierarchyGraphic {
    /// <summary>
    /// Lookup key into the manager's image data. Initialize and UpdateImageData use it only while
    /// imageData is null, and SetImageData overwrites it.
    /// </summary>
    public string id = "";
    public Image image;
    public RawImage rawImage;
    public GUIHierarchyImageData imageData;
    /// <summary>
    /// Read only by InitializeHierarchy to choose which component to find or add. SetRawImage
    /// switches to a RawImage regardless of it.
    /// </summary>
    public bool useRawImage;

    public bool updateImageData;

    protected bool activeState;
    protected bool hoverState;
    protected GUIHierarchyImageSpriteStruct spriteStruct;
    /// <summary>
    /// When true, the graphic stays enabled but at alpha 0 and is taken off the graphic list, and
    /// it still counts as having content in DoUpdateSprite.
    /// </summary>
    protected bool emptyImage;
    /// <summary>
    /// imageEnabled is the AND of this content flag and the visibility flag below.
    /// </summary>
    protected bool defaultImageEnabled;
    protected bool visibilityImageEnabled;
    protected bool imageEnabled;
    
    /// <summary>
    /// Scratch colour: Color is a struct, so its alpha is changed on a copy that is then assigned
    /// back to the component.
    /// </summary>
    private Color tmpClr;

    public override void Awake() {
        base.Awake();
    }

    public override void Start() {
        base.Start();
    }

    public override void Update() {
        base.Update();
        // UpdateImageEnabled is called only when visibility crosses zero, so a steady visibility
        // does no work here. For example, 0.5 falling to 0 disables the graphic, and 0 rising to
        // 0.2 re-enables it.
        if (visibility == 0 && visibilityImageEnabled) {
            visibilityImageEnabled = false;
            UpdateImageEnabled();
        }
        if (visibility > 0 && !visibilityImageEnabled) {
            visibilityImageEnabled = true;
            UpdateImageEnabled();
        }
        // The flag is cleared after the refresh, so setting it true gives one refresh on the next
        // Update.
        if (updateImageData) {
            UpdateImageData();
            updateImageData = false;
        }
    }

    public override bool InitializationRequirementsMet() {
        // Returns false once initialized is true, and also until a manager with an image data
        // manager is present.
        if (!initialized && manager != null && manager.imageDataManager != null) {
            return true;
        }
        return false;
    }

    public override bool ReadyToInitialize() {
        return InitializationAllowed() && InitializationRequirementsMet();
    }

    public override void Initialize() {
        base.Initialize();

        // Resolves data by id only when none was assigned and the id is non-empty. The lookup
        // result is null-checked before it is stored.
        if (imageData == null && id != "" && manager != null && manager.imageDataManager != null && manager.GetImageData(id) != null) {
            imageData = manager.GetImageData(id);
        }
        
        // Alpha follows the current visibility. Empty images are skipped because SetEmptyImage
        // holds their alpha at 0.
        if (!emptyImage) {
            if (image != null) {
                tmpClr = image.color;
                tmpClr.a = visibility;
                image.color = tmpClr;
            }
            if (rawImage != null) {
                tmpClr = rawImage.color;
                tmpClr.a = visibility;
                rawImage.color = tmpClr;
            }
        }
        DoUpdateSprite();
    }

    public override void InitializeHierarchy() {
        base.InitializeHierarchy();

        // An existing component on the GameObject is reused before one is added, so repeated calls
        // don't stack duplicates. Only the chosen field is filled.
        if (useRawImage) {
            if (rawImage == null) {
                rawImage = this.gameObject.GetComponent<RawImage>();
                if (rawImage == null) {
                    rawImage = this.gameObject.AddComponent<RawImage>();
                }
            }
        }
        else {
            if (image == null) {
                image = this.gameObject.GetComponent<Image>();
                if (image == null) {
                    image = this.gameObject.AddComponent<Image>();
                }
            }
        }
    }

    /// <summary>
    /// Each setter refreshes only on a real change. The final UpdateSprite runs base logic and then
    /// refreshes once more regardless.
    /// </summary>
    public virtual void UpdateSprite(bool _activeState, bool _hoverState) {
        SetActiveState(_activeState);
        SetHoverState(_hoverState);

        UpdateSprite();
    }

    /// <summary>
    /// Builds the path from the root down, each name followed by a slash. For example, Button under
    /// Canvas gives "Canvas/Button/".
    /// </summary>
    public virtual string GetObjectPath(Transform parent) {
        string objectPath = "";
        while (parent != null) {
            objectPath = parent.name + "/" + objectPath;
            parent = parent.parent;
        }
        return objectPath;
    }

    /// <summary>
    /// Prefers the id of the data already held over the id field, so the object picks up whatever
    /// entry currently has that id. If the lookup fails, the old data is kept. Missing manager
    /// pieces are only logged.
    /// </summary>
    public virtual void UpdateImageData() {
        if (manager != null && manager.imageDataManager != null) {
            if (imageData != null) {
                if(manager.GetImageData(imageData.id) != null) {
                    imageData = manager.GetImageData(imageData.id);
                }
            }
            else if(manager.GetImageData(id) != null) {
                imageData = manager.GetImageData(id);
            }
        }
        else if (manager == null) {
            RenderSharp.Debug.Log(GetObjectPath(this.transform) + " - manager == null");
        }
        else if (manager.imageDataManager == null) {
            RenderSharp.Debug.Log(GetObjectPath(this.transform) + " - manager.imageDataManager == null");
        }

        // Runs even when the manager is missing, so the enabled state is still recomputed.
        DoUpdateSprite();
    }

    public override void UpdateSprite() {
        base.UpdateSprite();
        
        DoUpdateSprite();
    }

    public virtual void DoUpdateSprite() {
        // Content counts as present when there is image data, the image is an empty placeholder,
        // or the component already holds a sprite or texture.
        if (imageData != null || emptyImage || HasSprite()) {
            defaultImageEnabled = true;
        }
        else {
            defaultImageEnabled = false;
        }

        // Runs before the material check so that a sprite just taken from imageData is seen by
        // HasSprite below.
        UpdateImageEnabled();
        
        // A sprite-less Image gets no material, and one with a sprite gets the manager's image
        // material. RawImage materials are left untouched.
        if (image != null) {
            if (!HasSprite()) {
                image.material = null;
            }
            else if (manager != null) {
                image.material = manager.imageMaterial;
            }
        }
    }
    
    public virtual void UpdateImageEnabled() {
        imageEnabled = defaultImageEnabled && visibilityImageEnabled;
        
        // Image takes priority. When both fields are set, only image is updated and rawImage keeps
        // its enabled state.
        if (image != null) {
            if (imageData != null) {
                // A null struct leaves the previous sprite in place. The sprite is assigned even
                // when the image is about to be disabled.
                spriteStruct = imageData.GetSpriteStruct(activeState, hoverState);
                if (spriteStruct != null) {
                    image.sprite = spriteStruct.sprite;
                }
            }
            image.enabled = imageEnabled;
        }
        else if (rawImage != null) {
            rawImage.enabled = imageEnabled;
        }
    }

    public virtual bool HasSprite() {
        if (image != null) {
            return (image.sprite != null);
        }
        else if (rawImage != null) {
            return (rawImage.texture != null);
        }
        return false;
    }

    /// <summary>
    /// Destroys the Image immediately, then registers a new RawImage; an existing RawImage is
    /// reused instead. Unity's null comparison treats the destroyed object as null, so later image
    /// checks fall through to rawImage.
    /// </summary>
    public virtual void SetRawImage(Texture texture) {
        if (rawImage == null) {
            if (image != null) {
                RemoveGraphic(image);
                UnityEngine.Object.DestroyImmediate(image);
            }
            rawImage = this.gameObject.AddComponent<RawImage>();
            AddGraphic(rawImage);
        }
        if (rawImage != null) {
            rawImage.texture = texture;
            tmpClr = rawImage.color;
            tmpClr.a = visibility;
            rawImage.color = tmpClr;
        }

        DoUpdateSprite();
    }
    
    public override void SetManager() {
        base.SetManager();
    }

    public virtual bool GetHoverState() {
        return hoverState;
    }

    public virtual void SetHoverState(bool _hoverState) {
        // Only an actual change triggers a refresh, and repeating the same value does nothing.
        if (hoverState != _hoverState) {
            hoverState = _hoverState;

            DoUpdateSprite();
        }
    }

    public virtual bool GetActiveState() {
        return activeState;
    }

    public virtual void SetActiveState(bool _activeState) {
        if (testMode) {
            Debug.Log(this.gameObject.name + " - SetActiveState " + _activeState.ToString());
        }
        if (activeState != _activeState) {
            activeState = _activeState;

            DoUpdateSprite();
        }
    }

    public virtual GUIHierarchyImageData GetImageData() {
        return imageData;
    }

    /// <summary>
    /// A null argument keeps the current data and id but still refreshes.
    /// </summary>
    public virtual void SetImageData(GUIHierarchyImageData _imageData) {
        if (_imageData != null) {
            if (testMode) {
                RenderSharp.Debug.Log(this.gameObject.name + " - SetImageData " + _imageData.id);
            }
            id = _imageData.id;
            imageData   = _imageData;
        }
        else if (testMode) {
            RenderSharp.Debug.Log(this.gameObject.name + " - SetImageData NULL");
        }
        DoUpdateSprite();
    }

    public virtual bool IsEmptyImage() {
        return emptyImage;
    }
    
    /// <summary>
    /// Image is handled first, and rawImage only when there is no image. Turning the mode off
    /// re-registers the graphic and restores alpha from visibility.
    /// </summary>
    public virtual void SetEmptyImage(bool _emptyImage) {
        emptyImage = _emptyImage;

        if (emptyImage) {
            if (image != null) {
                tmpClr = image.color;
                tmpClr.a = 0f;
                image.color = tmpClr;
                image.enabled = true;
                RemoveGraphic(image);
            }
            else if (rawImage != null) {
                tmpClr = rawImage.color;
                tmpClr.a = 0f;
                rawImage.color = tmpClr;
                rawImage.enabled = true;
                RemoveGraphic(rawImage);
            }

            // UpdateImageEnabled isn't called here, so the component stays enabled until the next
            // DoUpdateSprite or visibility transition recomputes it.
            defaultImageEnabled = true;
        }
        else {
            if (image != null) {
                AddGraphic(image);
                tmpClr = image.color;
                tmpClr.a = visibility;
                image.color = tmpClr;
            }
            else if (rawImage != null) {
                AddGraphic(rawImage);
                tmpClr = rawImage.color;
                tmpClr.a = visibility;
                rawImage.color = tmpClr;
            }
        }
    }
    
    public override void SetupAutoLayout() {
        base.SetupAutoLayout();
    }

    public override void UpdateAutoLayout() {
        base.UpdateAutoLayout();
    
        // A layout pass also refreshes the sprite, enabled state and material.
        DoUpdateSprite();
    }

    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType) {
        base.ForceUpdateAutoLayout(changeType);
    }

    public override void UpdateLayoutOrientation() {
        base.UpdateLayoutOrientation();
    }
}
