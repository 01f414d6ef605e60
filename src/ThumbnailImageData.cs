/*
 * Keeps a growing list of thumbnail textures and looks one up by id, where the id is the texture
 * name with "Thumbnail " removed.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

using UnityEngine;
using UnityEngine.UI;




[Serializable()]
[ExecuteInEditMode()]
public class ThumbnailImageData : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    public Texture2D[] thumbnails = new Texture2D[0];

    public virtual void AddThumbnail(Texture2D _thumbnail)
    {
        thumbnails = thumbnails.Concat(new Texture2D[] { _thumbnail }).ToArray();

        return;
    }

    public virtual Texture2D GetThumbnailById(string _id)
    {
        int i = 0;

        for (i = 0; i < thumbnails.Length; i = i + 1)
        {
            // Example: a texture named "Thumbnail 42" matches the id "42"; the earliest match in
            // the array is returned.
            if (kUtils.StringsEqual(thumbnails[i].name.Replace("Thumbnail ", ""), _id))
            {
                return thumbnails[i];
            }

        }

        return null;

    }
}
