/*
 * Builds a flat set of drag-and-drop pieces from three source hierarchies. Each direct child of
 * the mesh parent is copied under this object. Direct children of the x-ray and click parents are
 * then matched to those copies by name, plain or with a prefix, and stored at the same array
 * index. For each matched click child, a new parent object is placed at its renderer's bounds
 * center, and the mesh, click and x-ray copies are moved under it, renamed with postfixes and
 * given this object's layer. EmptyReferences destroys the generated descendants and clears the
 * arrays, and Start hides the source parents in play mode.
 */
using System;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class DragAndDropDifficultyClass
{
    public UnityEngine.GameObject[] objects;
    public bool makeGroupFromSelection = false;
}

[System.Serializable]
[ExecuteInEditMode]
public class DragAndDropHierarchy : MonoBehaviour
{
    public UnityEngine.GameObject meshParent;
    public UnityEngine.GameObject clickParent;
    public UnityEngine.GameObject xRayParent;
    public string clickPrefix = "click_";
    public string xRayPrefix = "xray_";
    /// <summary>
    /// These three arrays are index-aligned: slot i of clickObjects and xRayObjects belongs to
    /// meshObjects[i], and a slot stays null when no child matched that mesh.
    /// </summary>
    public DragAndDropClick[] clickObjects = new DragAndDropClick[0];
    public UnityEngine.GameObject[] meshObjects = new UnityEngine.GameObject[0];
    public UnityEngine.GameObject[] xRayObjects = new UnityEngine.GameObject[0];
    public UnityEngine.Material xRayMaterial;
    public DragAndDropDifficultyClass[] difficultyGroups = new DragAndDropDifficultyClass[0];

    public float meshBoundsSize = 1.0f;

    /// <summary>
    /// Postfixes are appended to the mesh child's original name, so a mesh child "gear" yields
    /// "gear_p" holding "gear_c", "gear_m" and "gear_x".
    /// </summary>
    public string clickObjectPostfix = "_c";
    public string xRayObjectPostfix = "_x";
    public string meshObjectPostfix = "_m";
    public string parentObjectPostfix = "_p";

    [HideInInspector]
    public string additionalProperties = "";

    public bool createReferences = false;
    public bool emptyReferences = false;

    public virtual void EmptyReferences()
    {
        // The result includes this transform, which the check below skips, and by default excludes
        // inactive descendants, which are left in place.
        Transform[] children = this.GetComponentsInChildren<Transform>();
        children = children;
        int i = 0;
        while (i < children.Length)
        {
            Transform t = children[i];
            // Destroying a parent also destroys its children that are still listed in the array;
            // Unity's bool conversion is false for destroyed objects, so those entries are
            // skipped.
            if (t && this.transform != t)
            {
                GameObject.DestroyImmediate(t.gameObject);
            }
            i += 1;
        }
        this.meshObjects = new GameObject[0];
        this.clickObjects = new DragAndDropClick[0];
        this.xRayObjects = new GameObject[0];
    }

    /// <summary>
    /// Meshes are copied first because both matching loops search meshObjects. X-rays are processed
    /// before clicks so that each click can pick up its x-ray partner. Renaming happens only in the
    /// click loop, so the earlier matching still sees the original names.
    /// </summary>
    public virtual void CreateReferences()
    {
        int i = 0;
        if (meshParent)
        {
            // Activated because GetComponentsInChildren skips inactive objects; the parent is
            // hidden again at the end.
            meshParent.SetActive(true);
            // Resetting the array stops repeated calls from appending, but earlier copies stay
            // under this object until EmptyReferences runs.
            this.meshObjects = new GameObject[0];
            Transform[] children = meshParent.GetComponentsInChildren<Transform>();
            children = children;
            int meshIndex = 0;
            while (meshIndex < children.Length)
            {
                Transform t = children[meshIndex];
                // Only direct children are copied; deeper descendants come along inside
                // Instantiate's copy.
                if (meshParent.transform != t && t.parent == meshParent.transform)
                {
                    var copy = GameObject.Instantiate<GameObject>(t.gameObject);
                    copy.transform.parent = this.transform;
                    copy.transform.position = t.transform.position;
                    copy.transform.rotation = t.transform.rotation;
                    copy.name = t.name;
                    this.meshObjects = this.meshObjects.Concat(new GameObject[] { copy }).ToArray();
                }
                meshIndex += 1;
            }
            if (xRayParent)
            {
                xRayParent.SetActive(true);
                // Sized to the mesh count so an x-ray copy can be stored at its mesh's index.
                xRayObjects = new GameObject[meshObjects.Length];
                children = xRayParent.GetComponentsInChildren<Transform>();
                children = children;
                int xIndex = 0;
                while (xIndex < children.Length)
                {
                    Transform t = children[xIndex];
                    if (xRayParent.transform != t && t.parent == xRayParent.transform)
                    {
                        int z = -1;
                        i = 0;
                        while (i < meshObjects.Length)
                        {
                            // Example: mesh copy "gear" matches x-ray child "gear" or "xray_gear";
                            // the first mesh that matches wins.
                            if (meshObjects[i].name == t.name || xRayPrefix + meshObjects[i].name == t.name)
                            {
                                z = i;
                                break;
                            }
                            i += 1;
                        }
                        if (z > -1)
                        {
                            var copy = GameObject.Instantiate<GameObject>(t.gameObject);
                            copy.transform.position = t.transform.position;
                            copy.transform.rotation = t.transform.rotation;
                            copy.transform.parent = this.transform;
                            copy.name = t.name;
                            // A later x-ray child matching the same mesh replaces the reference in
                            // this slot.
                            xRayObjects[z] = copy;
                        }
                        else
                        {
                            Debug.LogWarning("no xRay Object Found");
                        }
                    }
                    xIndex += 1;
                }
                xRayParent.SetActive(false);
            }
            if (clickParent)
            {
                clickParent.SetActive(true);
                clickObjects = new DragAndDropClick[meshObjects.Length];
                children = clickParent.GetComponentsInChildren<Transform>();
                children = children;
                int clickIndex = 0;
                while (clickIndex < children.Length)
                {
                    Transform t = children[clickIndex];
                    if (clickParent.transform != t && t.parent == clickParent.transform)
                    {
                        int clickObjectIndex = -1;
                        i = 0;
                        while (i < meshObjects.Length)
                        {
                            if (meshObjects[i].name == t.name || clickPrefix + meshObjects[i].name == t.name)
                            {
                                clickObjectIndex = i;
                                break;
                            }
                            i += 1;
                        }
                        if (clickObjectIndex > -1)
                        {
                            var copy = GameObject.Instantiate<GameObject>(t.gameObject);
                            copy.transform.position = t.transform.position;
                            copy.transform.rotation = t.transform.rotation;
                            copy.transform.parent = this.transform;
                            copy.name = t.name;
                            copy.AddComponent<DragAndDropClick>();
                            DragAndDropClick click = copy.GetComponent<DragAndDropClick>();
                            click.meshObject = meshObjects[clickObjectIndex];
                            // With no x-ray parent, xRayObjects keeps whatever it held before, so
                            // the length check guards against an array shorter than this index.
                            if (xRayObjects.Length > clickObjectIndex)
                            {
                                click.xRayObject = xRayObjects[clickObjectIndex];
                            }

                            if (xRayMaterial)
                            {
                                click.xRayMaterial = xRayMaterial;
                            }
                            clickObjects[clickObjectIndex] = click;

                            // Taken before the mesh copy is renamed, so it is still the mesh
                            // child's original name.
                            string releaseName = click.meshObject.name;
                            GameObject parentObject = new GameObject(releaseName + parentObjectPostfix);
                            // This requires a Renderer on the click child; its bounds center
                            // becomes the pivot of the group.
                            parentObject.transform.position = click.GetComponent <Renderer>().bounds.center;
                            parentObject.transform.parent = this.transform;

                            click.transform.parent = parentObject.transform;
                            click.name = releaseName + clickObjectPostfix;
                            // All pieces take this object's layer, which the camera manager later
                            // treats as the default layer.
                            click.gameObject.layer = this.gameObject.layer;

                            click.meshObject.transform.parent = parentObject.transform;
                            click.meshObject.name = releaseName + meshObjectPostfix;
                            click.meshObject.layer = this.gameObject.layer;

                            if (click.xRayObject)
                            {
                                click.xRayObject.transform.parent = parentObject.transform;
                                click.xRayObject.name = releaseName + xRayObjectPostfix;
                                click.xRayObject.layer = this.gameObject.layer;
                            }
                        }
                        else
                        {
                            Debug.LogWarning("no click Object Found (" + t.name + ")");
                        }
                    }
                    clickIndex += 1;
                }
                clickParent.SetActive(false);
            }
            else
            {
                Debug.LogWarning("no click Parent");
            }
            meshParent.SetActive(false);
        }
        else
        {
            Debug.LogWarning("no mesh Parent");
        }
        // Runs even without a mesh parent, on whatever clickObjects holds; null slots for
        // unmatched meshes are skipped.
        i = 0;
        while (i < clickObjects.Length)
        {
            if (clickObjects[i] != null)
            {
                clickObjects[i].GetReferences();
                clickObjects[i].GetMeshBounds();
            }
            i += 1;
        }
    }

    public virtual void Start()
    {
        // ExecuteInEditMode makes Start run in the editor too; the guard keeps the source parents
        // visible while editing.
        if (Application.isPlaying)
        {
            if (meshParent)
            {
                meshParent.SetActive(false);
            }
            if (clickParent)
            {
                clickParent.SetActive(false);
            }
            if (xRayParent)
            {
                xRayParent.SetActive(false);
            }
        }
    }
}
