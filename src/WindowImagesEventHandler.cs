/*
 * Starts configured TemplateEvents when a sibling WindowImages shows a given image. Each frame
 * Update compares the window's group and image index with the pair it saw last. On a change it
 * starts every event listed under each entry that matches both indices. Because the stored pair
 * starts at (0, 0), showing image 0 of group 0 first triggers nothing until the index changes.
 */
using UnityEngine;

// ! \brief Starts the configured events when an image (group index and image index) is shown.
[System.Serializable]
public class WindowImageEventHandlerGroupStruct
{
    public int imageGroupIndex;
    public WindowImageEventHandlerEventStruct[] eventData;
}

[System.Serializable]
public class WindowImageEventHandlerEventStruct
{
    public int imageIndex;
    public TemplateEvent[] events;
}


[System.Serializable]
public class WindowImagesEventHandler : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    public WindowImageEventHandlerGroupStruct[] groups = new WindowImageEventHandlerGroupStruct[0];

    /// <summary>
    /// Looked up once in Awake; Update does nothing when it is missing.
    /// </summary>
    WindowImages windowImages;

    int lastImageGroupIndex;
    int lastImageIndex;


    public virtual void Awake()
    {
        windowImages = GetComponent<WindowImages>();
    }


    public virtual void Update()
    {
        int i = 0, j = 0, k = 0;

        if (windowImages)
        {
            // Events fire once per change of the pair, not on every frame while that image stays
            // shown.
            if (lastImageGroupIndex != windowImages.imageGroupIndex || lastImageIndex != windowImages.imageIndex)
            {
                lastImageGroupIndex = windowImages.imageGroupIndex;
                lastImageIndex = windowImages.imageIndex;

                for (i = 0; i < groups.Length; i++)
                {
                    if (groups[i].imageGroupIndex == lastImageGroupIndex)
                    {
                        for (j = 0; j < groups[i].eventData.Length; j++)
                        {
                            if (groups[i].eventData[j].imageIndex == lastImageIndex)
                            {
                                for (k = 0; k < groups[i].eventData[j].events.Length; k++)
                                {
                                    groups[i].eventData[j].events[k].StartEvent();
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
