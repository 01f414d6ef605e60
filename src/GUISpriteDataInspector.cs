using System;
using System.Linq;

using UnityEngine;


/// <summary>
/// In the inspector of GUISpriteDataInspector, the compareSkinStructs can be check true
/// to compare the image data against another skin database.
/// </summary>
[Serializable]
public class GUISpriteDataInspectorImageStruct
{
    public GUISpriteDataInspectorImageStructRTLVersion rtlVersion;
    public GUISpriteDataInspectorImageStructStateVersion stateVersion;

    public Sprite sprite;
    public Texture2D texture;

    public GUIHierarchyImageData imageData;

    [HideInInspector]
    public string structId = "";

    public string imageName = "";
    public string imagePath = "";

    public virtual void SetTag(string tag)
    {
        // Wraps the name on both sides with the tag, e.g. tag "***" and name "Button" give
        // "***Button***".
        structId =
            tag +
            imageName +
            tag;
    }

    public virtual void SetTag(string tag, string value)
    {
        if (tag != "")
        {
            // Builds a markup-style id, e.g. tag "b", value "x", name "Icon" give "<b=x>Icon</b>";
            // an empty tag leaves the plain name.
            structId =
               "<" + tag + (value != "" ? "=" + value : "") + ">" +
               imageName +
               "</" + tag + ">";
        }
        else
        {
            structId = imageName;
        }
    }

    public virtual string TrimImageName(string imageName)
    {
        // Removes state and direction suffixes so the variants of one image compare equal, e.g.
        // "Button Hover RTL" becomes "Button".
        imageName = imageName.Replace(" RTL", "");
        imageName = imageName.Replace(" LTR", "");
        imageName = imageName.Replace(" Enabled", "");
        imageName = imageName.Replace(" Disabled", "");
        imageName = imageName.Replace(" Hover", "");
        imageName = imageName.Replace(" Normal", "");
        imageName = imageName.Replace(" Active", "");

        return imageName;
    }

    public virtual bool ImageNameEquals(string imageName1, string imageName2)
    {
        return TrimImageName(imageName1) == TrimImageName(imageName2);
    }

    public GUISpriteDataInspectorImageStruct(
        string imageName,
        GUIHierarchyImageData imageData,
        GUIHierarchyImageSpriteStruct spriteStruct
    )
    {
        structId = "";
        this.imageName = "";
        imagePath = "";

        structId = imageName;
        this.imageName = imageName;
        this.imageData = imageData;

        if (spriteStruct != null && spriteStruct.sprite != null)
        {
            sprite = spriteStruct.sprite;
            texture = sprite.texture;
#if UNITY_EDITOR
            imagePath = UnityEditor.AssetDatabase.GetAssetPath(sprite);
#endif
        }

        // An empty id is filled from the object name, which changes the shared image data itself.
        if (imageData.id == "")
        {
            imageData.id = imageData.gameObject.name;
        }

        // Only warns on a mismatch; the record is still created.
        if (!ImageNameEquals(imageData.id, this.imageName))
        {
            RenderSharp.Debug.LogWarning(imageData.id + " != " + imageName);
        }
    }
}

[Serializable]
public class GUISpriteDataInspectorSkinStruct
{
    public string skinId;
    public string defaultPath;
    public GUISpriteDataInspectorImageStruct[] imageStruct = new GUISpriteDataInspectorImageStruct[0];
    public GUISpriteDataInspectorImageStruct[] missingImageStruct = new GUISpriteDataInspectorImageStruct[0];

    public GUIHierarchyImageDataManager imageDataManager = null;
    public bool getImageDataFromManager;

    public bool sortImageData;

    /// <summary>
    /// Adds the record unless one with the same image name is already listed, so repeated
    /// comparisons add no duplicates.
    /// </summary>
    public virtual void AddMissingImageStruct(GUISpriteDataInspectorImageStruct _missingImageStruct)
    {
        int i = 0;

        bool found = false;

        for (i = 0; i < missingImageStruct.Length; i++)
        {
            if (missingImageStruct[i].imageName == _missingImageStruct.imageName)
            {
                found = true;

                break;
            }
        }

        if (!found)
        {
            missingImageStruct = missingImageStruct.Concat
                (
                    new GUISpriteDataInspectorImageStruct[1]
                    {
                        _missingImageStruct
                    }
                ).ToArray();
        }
    }
}

[Serializable]
[ExecuteInEditMode]
public class GUISpriteDataInspector : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    /// <summary>
    /// Each skin lists its images; comparing them fills every skin's missing list from the others.
    /// </summary>
    public GUISpriteDataInspectorSkinStruct[] skinStruct = new GUISpriteDataInspectorSkinStruct[0];

    public bool compareSkinStructs;

    public bool mergeMissingSkinStructs;

    public bool printCopyBatch;

    private GUIHierarchyImageData[] tempImageData;
    private string[] imageDataNames;

    /// <summary>
    /// Case-insensitive order of names used when sorting image data; both arguments must be
    /// strings.
    /// </summary>
    Func<object, object, int> CompareCameraNames = (object item1, object item2) =>
    {
        return string.Compare((string)item1, (string)item2, ignoreCase: true);
    };

    virtual public void Start()
    {
    }

    virtual public void Update()
    {
        int i = 0;

        // Each skin's own trigger boxes are handled every update before the global ones.
        for (i = 0; i < skinStruct.Length; i++)
        {
            UpdateSkinStruct(skinStruct[i]);
        }

        if (compareSkinStructs)
        {
            CompareSkinStructs();

            compareSkinStructs = false;
        }

        if (mergeMissingSkinStructs)
        {
            MergeMissingSkinStructs();

            mergeMissingSkinStructs = false;
        }

        if (printCopyBatch)
        {
            PrintCopyBatch();

            printCopyBatch = false;
        }
    }

    /// <summary>
    /// Prints a batch script that copies the image files of every skin
    /// into the _sprite_export folder beside the Assets folder.
    /// </summary>
    public virtual void PrintCopyBatch()
    {
        int i = 0;
        int k = 0;
        int j = 0;

        string str = "";

        string sourcePath = "";
        string targetPath = "";
        string targetFolder = "";

        string[] targetPathParts = new string[0];

        for (i = 0; i < skinStruct.Length; i++)
        {
            for (j = 0; j < skinStruct[i].imageStruct.Length; j++)
            {
                // Both paths are built from the project root by removing "Assets" from the data
                // path; any other "Assets" in the path is removed too.
                sourcePath = Application.dataPath.Replace("Assets", "") + skinStruct[i].imageStruct[j].imagePath;
                targetPath = Application.dataPath.Replace("Assets", "_sprite_export/") + skinStruct[i].imageStruct[j].imagePath;

                targetPathParts = targetPath.Split('/');
                targetFolder = "";

                // Every part but the last, i.e. the folder holding the target file, ending with a
                // slash.
                for (k = 0; k < targetPathParts.Length - 1; k++)
                {
                    targetFolder += targetPathParts[k] + "/";
                }

                str += "mkdir \"" + targetFolder + "\"\n";

                str += "copy ";
                str += "\"" + sourcePath + "\" ";
                str += "\"" + targetPath + "\"";
                str += "\n";
            }
        }

        // Turns the script into Windows path form.
        str = str.Replace("/", "\\");

        RenderSharp.Debug.Log(str);
    }

    virtual public void CompareSkinStructs()
    {
        int i = 0;
        int j = 0;

        for (i = 0; i < skinStruct.Length; i++)
        {
            for (j = 0; j < skinStruct.Length; j++)
            {
                // Each skin is checked against every other in both directions, so each ends with
                // the images only the others have.
                if (i != j)
                {
                    CompareSkinStructs(skinStruct[i], skinStruct[j]);
                }
            }
        }
    }

    virtual public void MergeMissingSkinStructs()
    {
    }

    /// <summary>
    /// Images of the base skin whose name is absent from the compared skin go into the compared
    /// skin's missing list.
    /// </summary>
    virtual public void CompareSkinStructs(GUISpriteDataInspectorSkinStruct skinStructBase, GUISpriteDataInspectorSkinStruct skinStructCompared)
    {
        int i = 0;
        int j = 0;

        bool found = false;

        for (i = 0; i < skinStructBase.imageStruct.Length; i++)
        {
            found = false;

            for (j = 0; j < skinStructCompared.imageStruct.Length; j++)
            {
                if (skinStructBase.imageStruct[i].imageName == skinStructCompared.imageStruct[j].imageName)
                {
                    found = true;

                    break;
                }
            }

            if (!found)
            {
                skinStructCompared.AddMissingImageStruct(skinStructBase.imageStruct[i]);
            }
        }
    }

    virtual public void UpdateSkinStruct(GUISpriteDataInspectorSkinStruct skinStruct)
    {
        if (skinStruct.getImageDataFromManager)
        {
            GetImageDataFromManager(skinStruct);

            skinStruct.getImageDataFromManager = false;
        }

        if (skinStruct.sortImageData)
        {
            SortImageData(skinStruct);

            skinStruct.sortImageData = false;
        }
    }

    virtual public void SortImageData(GUISpriteDataInspectorSkinStruct skinStruct)
    {
        int i = 0;
        int j = 0;

        if (skinStruct != null && skinStruct.imageDataManager != null)
        {
            imageDataNames = new string[0];

            // Collects ids in manager order; duplicate ids are kept.
            for (i = 0; i < skinStruct.imageDataManager.imageData.Length; i++)
            {
                imageDataNames = imageDataNames.Concat
                    (
                        new string[1]
                        {
                            skinStruct.imageDataManager.imageData[i].id
                        }
                    ).ToArray();
            }

            object[] strings = imageDataNames;
            kUtils.SelectionSort(strings, CompareCameraNames);

            tempImageData = new GUIHierarchyImageData[0];

            // Rebuilds the array in sorted order, each time taking the first entry with that id
            // not yet taken, so entries with duplicate ids are each kept once.
            for (j = 0; j < imageDataNames.Length; j++)
            {
                for (i = 0; i < skinStruct.imageDataManager.imageData.Length; i++)
                {
                    if (imageDataNames[j] == skinStruct.imageDataManager.imageData[i].id &&
                        !tempImageData.Contains(skinStruct.imageDataManager.imageData[i]))
                    {
                        tempImageData = tempImageData.Concat
                            (
                                new GUIHierarchyImageData[1]
                                {
                                    skinStruct.imageDataManager.imageData[i]
                                }
                            ).ToArray();

                        break;
                    }
                }
            }

            skinStruct.imageDataManager.imageData = tempImageData;
        }
    }

    virtual public void GetImageDataFromManager(GUISpriteDataInspectorSkinStruct skinStruct)
    {
        int i = 0;

        // Each image data gives up to eight entries: normal, active and both hover states, for
        // left-to-right and right-to-left.
        if (skinStruct != null && skinStruct.imageDataManager != null)
        {
            for (i = 0; i < skinStruct.imageDataManager.imageData.Length; i++)
            {
                AddImageStruct(skinStruct, i, skinStruct.imageDataManager.imageData[i].ltr.normal);
                AddImageStruct(skinStruct, i, skinStruct.imageDataManager.imageData[i].ltr.active);
                AddImageStruct(skinStruct, i, skinStruct.imageDataManager.imageData[i].ltr.hoverNormal);
                AddImageStruct(skinStruct, i, skinStruct.imageDataManager.imageData[i].ltr.hoverActive);

                AddImageStruct(skinStruct, i, skinStruct.imageDataManager.imageData[i].rtl.normal);
                AddImageStruct(skinStruct, i, skinStruct.imageDataManager.imageData[i].rtl.active);
                AddImageStruct(skinStruct, i, skinStruct.imageDataManager.imageData[i].rtl.hoverNormal);
                AddImageStruct(skinStruct, i, skinStruct.imageDataManager.imageData[i].rtl.hoverActive);
            }
        }
    }

    public virtual string TrimImageName(string imageName)
    {
        imageName = imageName.Replace(" RTL", "");
        imageName = imageName.Replace(" LTR", "");
        imageName = imageName.Replace(" Enabled", "");
        imageName = imageName.Replace(" Disabled", "");
        imageName = imageName.Replace(" Hover", "");
        imageName = imageName.Replace(" Normal", "");
        imageName = imageName.Replace(" Active", "");

        return imageName;
    }

    virtual public void AddImageStruct(
      GUISpriteDataInspectorSkinStruct skinStruct,
      int imageDataIndex,
      GUIHierarchyImageSpriteStruct spriteStruct
      )
    {
        int i = 0;

        bool foundImageStruct = false;

        if (spriteStruct != null)
        {
            string imageName = GetImageName(spriteStruct);

            // Sprites whose name has no ") " part give an empty name and are skipped.
            if (imageName != "")
            {
                GUISpriteDataInspectorImageStruct guiSpriteDataInspectorImageStruct = null;

                for (i = 0; i < skinStruct.imageStruct.Length; i++)
                {
                    if (skinStruct.imageStruct[i].imageName == imageName)
                    {
                        // Only logs when the data id and the sprite name disagree after trimming;
                        // the existing record is still reused.
                        if (TrimImageName(skinStruct.imageDataManager.imageData[imageDataIndex].id) != TrimImageName(imageName))
                        {
                            RenderSharp.Debug.Log(TrimImageName(skinStruct.imageDataManager.imageData[imageDataIndex].id) + " != " + imageName);
                        }

                        guiSpriteDataInspectorImageStruct = skinStruct.imageStruct[i];

                        foundImageStruct = true;

                        break;
                    }
                }

                if (guiSpriteDataInspectorImageStruct == null)
                {
                    guiSpriteDataInspectorImageStruct = new GUISpriteDataInspectorImageStruct
                                                        (
                                                            imageName,
                                                            skinStruct.imageDataManager.imageData[imageDataIndex],
                                                            spriteStruct
                                                        );
                }

                // Marks records whose path does not contain the skin's default path; IndexOf fails
                // on a null default path.
                if (guiSpriteDataInspectorImageStruct != null && skinStruct != null &&
                    guiSpriteDataInspectorImageStruct.imagePath.IndexOf(skinStruct.defaultPath) == -1)
                {
                    guiSpriteDataInspectorImageStruct.SetTag("***");
                }

                // New records are appended once; records found by name are updated in place.
                if (!foundImageStruct)
                {
                    skinStruct.imageStruct = skinStruct.imageStruct.Concat
                    (
                        new GUISpriteDataInspectorImageStruct[1]
                        {
                            guiSpriteDataInspectorImageStruct
                        }
                    ).ToArray();
                }
            }
        }
    }

    public virtual string GetImageName(GUIHierarchyImageSpriteStruct spriteStruct)
    {
        if (spriteStruct != null && spriteStruct.sprite != null)
        {
            // Keeps the text after the first ") ", e.g. "(3) Button Normal" gives "Button Normal";
            // anything after a second ") " is dropped.
            string[] strArray = spriteStruct.sprite.name.Split(
                new string[]
                {
                            ") "
                },
                999999999,
                StringSplitOptions.RemoveEmptyEntries
           );

            if (strArray.Length > 1)
            {
                return strArray[1];
            }
        }

        return "";
    }
}
