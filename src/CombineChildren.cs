/*
 * Merges, once at start, the meshes of this object and its children, grouping them by material.
 * Each usable renderer's mesh instances are transformed into this object's local space and queued
 * in a list for each material, and that source renderer is then disabled.
 * MeshCombineUtility.Combine merges each list. If there is only one material, the result goes on
 * this object's own MeshFilter and MeshRenderer; otherwise, each material gets a new child object.
 */
using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Mesh/Combine Children")]
public class CombineChildren : MonoBehaviour {
    // Use this for initialization
    private void Start () {
        UnityEngine.Component[] filters = GetComponentsInChildren<MeshFilter>();

        // Multiplying this object's worldToLocal by each child's localToWorld gives a
        // child-to-this-object matrix. The combined vertices therefore end up in this object's
        // local space.
        Matrix4x4 myTransform = gameObject.transform.worldToLocalMatrix;
        Hashtable materialToMesh = new Hashtable();
        for (int i = 0;i < filters.Length;i++) {
            MeshFilter filter = (MeshFilter)filters[i];
            Renderer curRenderer = filters[i].GetComponent<Renderer>();
            MeshCombineUtility.MeshInstance instance = new MeshCombineUtility.MeshInstance ();
            instance.mesh = filter.sharedMesh;
            // Filters without a renderer, with a disabled renderer, or without a mesh are skipped,
            // and their renderers stay as they were.
            if (curRenderer != null && curRenderer.enabled && instance.mesh != null) {
                instance.transform = myTransform * filter.transform.localToWorldMatrix;
                Material[] materials = curRenderer.sharedMaterials;
                for (int m=0; m<materials.Length; m++) {
                    // Material slot m uses submesh m. Extra slots reuse the last submesh; for
                    // example, 3 materials on a 2-submesh mesh give indices 0, 1 and 1.
                    instance.subMeshIndex = Math.Min(m, instance.mesh.subMeshCount - 1);
                    // Keyed by the material object, so children sharing a material feed one list.
                    ArrayList meshes = materialToMesh[materials[m]] as ArrayList;
                    if (meshes != null) {
                        meshes.Add (instance);   
                    }
                    else {
                        meshes = new ArrayList ();
                        meshes.Add (instance);
                        materialToMesh.Add (materials[m], meshes);
                    }
                }

                // Disabled so the originals don't render on top of the combined mesh.
                curRenderer.enabled = false;
            }
        }
        foreach (DictionaryEntry de in materialToMesh)
        {
            ArrayList elements = (ArrayList)de.Value;
            MeshCombineUtility.MeshInstance[] instances = (MeshCombineUtility.MeshInstance[])elements.ToArray(typeof(MeshCombineUtility.MeshInstance));
            
            // With a single material, the merged mesh replaces whatever mesh this object has.
            if (materialToMesh.Count == 1) {
                if (GetComponent(typeof(MeshFilter)) as MeshFilter == null) {
                    gameObject.AddComponent(typeof(MeshFilter));
                }
                if (!GetComponent("MeshRenderer")) {
                    gameObject.AddComponent(typeof(MeshRenderer));
                }
                MeshFilter filter = (MeshFilter)GetComponent(typeof(MeshFilter));
                filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
                Renderer curRenderer = GetComponent<Renderer>();
                curRenderer.material = (Material)de.Key;
                curRenderer.enabled = true;
            }
            else 
            {
                // Given an identity local transform, because the vertices are already in this
                // object's local space.
                GameObject go = new GameObject("Combined mesh");
                go.transform.parent = this.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localRotation = Quaternion.identity;
                go.transform.localPosition = Vector3.zero;
                go.AddComponent(typeof(MeshFilter));
                go.AddComponent(typeof(MeshRenderer));
                Renderer curRenderer = go.GetComponent<Renderer>();
                curRenderer.material = (Material)de.Key;
                MeshFilter filter = (MeshFilter)go.GetComponent(typeof(MeshFilter));
                filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
            }            
        }
    }

    /// <summary>
    /// Passed to MeshCombineUtility.Combine for every merged mesh.
    /// </summary>
    public bool generateTriangleStrips = true;
}
