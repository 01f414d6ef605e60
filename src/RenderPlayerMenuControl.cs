/*
 * Opens a 3D scene in the player from a main category, sub category and bundle ID. It is triggered
 * either by calling one of the Open3D overloads or by setting open3D, which the next Update
 * consumes.
 */
using UnityEngine;

[System.Serializable]
public class RenderPlayerMenuControl : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;
    public string mainCategory;
    public string subCategory;
    public string bundleID;

    public bool open3D = false;

    public virtual void Update ()
    {
        if(open3D)
        {
            // Cleared before the call, so each set of the flag opens the scene once.
            open3D = false;
            Open3D();
        }
    }

    /// <summary>
    /// Expects at least three elements, in the order main category, sub category, bundle ID. Each
    /// is cast to string, so an element of another type throws.
    /// </summary>
    public virtual void Open3D(object[] _params)
    {
        mainCategory = (string)_params[0];
        subCategory = (string)_params[1];
        bundleID = (string)_params[2];
        Open3D();
    }

    public virtual void Open3D(string mainCategory, string subCategory, string bundleID)
    {
        this.mainCategory = mainCategory;
        this.subCategory = subCategory;
        this.bundleID = bundleID;
        Open3D();
    }
    public virtual void Open3D()
    {
        RenderPlayer.renderPlayer.OpenSceneFrom3DMenu(mainCategory, subCategory, bundleID);
    }
}
