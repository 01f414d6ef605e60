/*
 * Turns child text objects to face the current camera each frame. Awake collects every descendant,
 * inactive ones included, whose name starts with textObjectPrefix. Update then re-reads the camera
 * from k.cameraManager and rotates each text.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class GlobalMoleculeTextFacing : MonoBehaviour
{

    #pragma warning disable 0219
    #pragma warning disable 0414

    [HideInInspector]
    public string additionalProperties = "";

    public bool isFacing = true;
    public string textObjectPrefix = "text_";

    Camera activeCamera;
    GameObject[] texts = new GameObject[0];

    public virtual void Awake()
    {
        Component[] temps = gameObject.GetComponentsInChildren(typeof(Transform), true);
        foreach (Transform item in temps)
        {
            if (item.gameObject.name.IndexOf(textObjectPrefix) == 0)
            {
                texts = texts.Concat(new GameObject[] { item.gameObject }).ToArray();
            }
        }
        
    }

    public virtual void Update()
    {
        activeCamera = k.cameraManager.GetCurrentCamera().GetComponent<Camera>();

        for (int i = 0; i < texts.Length; i++)
        {
            if (texts[i].layer != 8)
            {
                // Texts on layer 8 are skipped. Each of the others gets its forward set to the
                // camera's back direction and its up to the camera's up, so it stays parallel to
                // the view plane rather than aiming at the camera's position.
                texts[i].transform.LookAt(texts[i].transform.position + activeCamera.transform.rotation * Vector3.back, activeCamera.transform.rotation * Vector3.up);

            }
        }
        
    }

    #pragma warning restore 0219
    #pragma warning restore 0414
}
