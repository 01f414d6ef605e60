/*
 * Holds serializable data for scenes made of camera views that carry text labels. Update and
 * DrawLabels flow down from a scene to its selected view and then to that view's texts. A scene
 * acts only on the view at viewIndex, and only while that view's camera is the current camera from
 * k.cameraManager. The flags addView, addText and placeCamera trigger a single action in the next
 * Update and then clear themselves. The manager reference is stored on scenes and views and handed
 * to each child by SetTextStructureManager, which is re-run after a child is added.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class TextStructureManagerViewData
{
    public bool placeCamera = false;
    public kCameraControl cameraControl = null;

    public CameraOriginalsStruct cameraData = null;

    /// <summary>
    /// Kept so the parameterless overload can hand the same manager to children added later.
    /// </summary>
    TextStructureManager textStructureManager = null;

    public bool addText = false;

    public TextStructureManagerTextData[] texts = new TextStructureManagerTextData[0];

    /// <summary>
    /// Leaves cameraControl and cameraData null until SetCamera runs.
    /// </summary>
    public TextStructureManagerViewData()
    {
    }

    public virtual void SetTextStructureManager()
    {
        this.SetTextStructureManager(this.textStructureManager);
    }

    public virtual void SetTextStructureManager(TextStructureManager _textStructureManager)
    {
        int i = 0;

        this.textStructureManager = _textStructureManager;

        for(i = 0; i < this.texts.Length; i++)
        {
            if(this.texts[i] != null)
            {
                this.texts[i].SetTextStructureManager(_textStructureManager);
            }
        }
    }

    /// <summary>
    /// The camera passed in is replaced at once, because SetCamera reads the current camera itself;
    /// texts is still empty here, so its loop does nothing.
    /// </summary>
    public TextStructureManagerViewData (kCameraControl _cameraControl)
    {
        this.cameraControl = _cameraControl;
        this.SetCamera();
    }

    public virtual void AddText()
    {
        TextStructureManagerTextData _text = new TextStructureManagerTextData();
        _text.SetView(this);

        _text.textDepth = 1f;

        // Concat and ToArray build a new array one longer; the following call then gives the new
        // text the stored manager.
        this.texts = this.texts.Concat(new TextStructureManagerTextData[] { _text }).ToArray();
        this.SetTextStructureManager();
    }

    public virtual void SetCamera()
    {
        int i = 0;

        // Captures the current camera and a snapshot of its originals, then each text recomputes
        // its 3D position against that camera.
        this.cameraControl = k.cameraManager.GetCurrentCamera();
        this.cameraData = this.cameraControl.ReadCameraOriginals();

        for (i = 0; i < this.texts.Length; i++)
        {
            this.texts[i].UpdateText3DPosition();
        }
    }

    public virtual void PlaceCamera()
    {
        // Restores the snapshot taken in SetCamera, then ResetCamera applies it to the camera.
        this.cameraControl.SetOriginals(this.cameraData);
        this.cameraControl.ResetCamera();
    }

    public virtual void DrawLabels()
    {
        int i = 0;

        for (i = 0; i < this.texts.Length; i++)
        {
            if (this.texts[i] != null)
            {
                this.texts[i].DrawLabels(this.cameraControl);
                // A text that marks itself doRemove while drawing is dropped right after being
                // drawn.
                if (this.texts[i].doRemove)
                {
                    this.RemoveText(this.texts[i]);
                }
            }
        }
    }

    public virtual void RemoveText(TextStructureManagerTextData text)
    {
        int i = 0;

        TextStructureManagerTextData[] newTexts = new TextStructureManagerTextData[0];

        // Rebuilds the array without every element reference-equal to text; if text is not
        // present, the contents stay the same.
        for (i = 0; i < this.texts.Length; i++)
        {
            if (this.texts[i] != text)
            {
                newTexts = newTexts.Concat(new TextStructureManagerTextData[] { this.texts[i] }).ToArray();
            }
        }

        // Hides the removed text's line by deactivating its game object.
        if (text.lineRenderer != null)
        {
            text.lineRenderer.gameObject.SetActive(false);
        }

        this.texts = newTexts;
    }

    public virtual void Update()
    {
        int i = 0;

        // One-shot request: the text is added once and the flag is cleared so the next frame does
        // not add another.
        if (this.addText)
        {
            this.AddText();
            this.addText = false;
        }

        for (i = 0; i < this.texts.Length; i++)
        {
            if (this.texts[i] != null)
            {
                this.texts[i].Update(this.cameraControl);
                // SetView is repeated each frame so every text keeps pointing at this view.
                this.texts[i].SetView(this);
            }
        }

        if (this.placeCamera)
        {
            this.PlaceCamera();
            this.placeCamera = false;
        }
    }
}

[Serializable]
public class TextStructureManagerSceneData
{
    public bool addView = false;

    public string id = "";

    public TextStructureManagerViewData[] views = new TextStructureManagerViewData[0];

    public int viewIndex = 0;

    TextStructureManager textStructureManager = null;

    public virtual void SetTextStructureManager()
    {
        this.SetTextStructureManager(this.textStructureManager);
    }

    public virtual void SetTextStructureManager(TextStructureManager _textStructureManager)
    {
        int i = 0;

        this.textStructureManager = _textStructureManager;

        for (i = 0; i < this.views.Length; i++)
        {
            if (this.views[i] != null)
            {
                this.views[i].SetTextStructureManager(_textStructureManager);
            }
        }
    }

    public virtual void AddView()
    {
        TextStructureManagerViewData _view = new TextStructureManagerViewData(k.cameraManager.GetCurrentCamera());
        this.views = this.views.Concat(new TextStructureManagerViewData[] { _view }).ToArray();
        // The new view becomes the selected one; with two existing views it lands at index 2 and
        // viewIndex becomes 2.
        this.viewIndex = this.views.Length - 1;
        this.SetTextStructureManager();
    }
    public virtual void DrawLabels()
    {
        int i = 0;

        for(i = 0; i < this.views.Length; i++)
        {
            // Only the selected view is drawn; if viewIndex is 5 and there are 3 views, no view
            // matches and nothing is drawn.
            if(i ==this.viewIndex)
            {
                if (this.views[i] != null)
                {
                    // Reference comparison, so a view recorded with another camera stays idle
                    // until that camera is current again.
                    if (this.views[i].cameraControl == k.cameraManager.GetCurrentCamera())
                    {
                        this.views[i].DrawLabels();
                    }
                }
            }
        }
    }

    public virtual void Update()
    {
        int i = 0;

        if(this.addView)
        {
            this.AddView();
            this.addView = false;
        }

        for (i = 0; i < this.views.Length; i++)
        {
            if (i == this.viewIndex)
            {
                if (this.views[i] != null)
                {
                    if (this.views[i].cameraControl == k.cameraManager.GetCurrentCamera())
                    {
                        this.views[i].Update();
                    }
                }
            }
        }
    }
}

/// <summary>
/// Groups icon textures; the shown code only stores them.
/// </summary>
[Serializable]
public class TextStructureManagerResourceData
{
    public Texture2D saveIcon = null;
    public Texture2D loadIcon = null;
    public Texture2D uploadIcon = null;

    public Texture2D textIcon = null;
    public Texture2D lineIcon = null;
    public Texture2D removeIcon = null;
}
