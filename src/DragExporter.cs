/*
 * Converts a GameObject's meshes into Wavefront OBJ text, an MTL material file and Base64 PNG
 * textures, all held in memory. GameObjectoMeshToFile gathers mesh filters and skinned renderers.
 * MeshesToFile builds one OBJ string by calling MeshToString for each mesh. MaterialsToFile then
 * writes the MTL and texture entries from the materials that MeshToString collected. The static
 * index offsets and the objects and usedMaterialList dictionaries are shared across these calls,
 * so one export must finish before the next starts. The name/content pairs are passed on as a flat
 * string array through k.telriLiaJsonInspector, and the export returns that inspector's
 * parameters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;

[System.Serializable]
public class DragExporter: MonoBehaviour
{
    /// <summary>
    /// Running totals of vertices, normals and UVs already written. Face indices of each later mesh
    /// are shifted by these so they point past earlier meshes in the single OBJ.
    /// </summary>
    private static int vertexOffset = 0;
    private static int normalOffset = 0;
    private static int uvOffset = 0;
    private static GameObject go;

    /// <summary>
    /// Output entries for one export, keyed by file name (.obj, .mtl, .png) with text or Base64 PNG
    /// content. It is recreated at the start of MeshesToFile and cleared after the entries are
    /// handed on.
    /// </summary>
    private static Dictionary<string, string> objects;
    /// <summary>
    /// Names of textures already added to objects during the current MaterialsToFile pass, so a
    /// texture shared by several materials is encoded once. The values are always empty strings.
    /// </summary>
    private static Dictionary<string, string> usedMaterialList = new Dictionary<string, string>();

    public static object[] GameObjectoMeshToFile(GameObject obj)
    {
        // Both arrays include the object itself and its descendants. With this overload, inactive
        // children are left out.
        MeshFilter[] mf = obj.GetComponentsInChildren<MeshFilter>();
        SkinnedMeshRenderer[] sk = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
        return MeshesToFile(mf, sk, "ExportedObj", obj.name);
    }
    
    private static object[] MeshesToFile(MeshFilter[] mf, SkinnedMeshRenderer[] sk, string folder, string filename)
    {
        objects = new Dictionary<string, string>();
        ArrayList materialList = new ArrayList();
        Clear();
        usedMaterialList.Clear();

        // Example: "My Cube (Instance)" becomes "MyCube". The cleaned name is used for the mtllib
        // line and for the .obj and .mtl keys.
        filename = filename.Replace(" ", string.Empty);
        filename = filename.Replace("(Instance)", string.Empty);

        StringBuilder meshString = new StringBuilder();

        StringWriter sw = new StringWriter(meshString);

        meshString.Append("mtllib ./" + filename + ".mtl\n");

        foreach (MeshFilter mfilter in mf)
        {
            // Each MeshFilter needs a Renderer on the same GameObject, because its sharedMaterials
            // are read directly. materialList gains one ObjMaterial per written submesh.
            meshString.Append(MeshToString(false, mfilter.gameObject, mfilter.sharedMesh, mfilter.GetComponent<Renderer>().sharedMaterials, materialList));
        }

        // One scratch Mesh is reused. Each BakeMesh overwrites it with that renderer's current
        // pose, and MeshToString reads it before the next bake.
        Mesh tempSkinmesh = new Mesh();
        for (int i = 0; i < sk.Length; i++)
        {
            sk[i].BakeMesh(tempSkinmesh);
            meshString.Append(MeshToString(true, sk[i].gameObject, tempSkinmesh, sk[i].sharedMaterials, materialList));
        }

        objects.Add(filename + ".obj", meshString.ToString());

        sw.Flush();
        sw.Close();

        // MaterialsToFile both adds the MTL and textures and hands off the whole set, so its
        // return value is the export result.
        return MaterialsToFile(materialList, folder, filename);
    }

    private static object[] MaterialsToFile(ArrayList materialList, string folder, string filename)
    {
        StringBuilder meshString = new StringBuilder();

        StringWriter sw = new StringWriter(meshString);

        foreach (ObjMaterial material in materialList)
        {
            meshString.Append("\n");
            // The shader-kind line is chosen by a substring of the cleaned shader name, checked in
            // this order. Any other shader gets the normal kind.
            if (material.shadername.Contains("Molecula"))
            {
                meshString.Append("telrilia_shader kemia\n");
            }
            else if (material.shadername.Contains("Alphablend"))
            {
                meshString.Append("telrilia_shader alphablend\n");
            }
            else
            {
                meshString.Append("telrilia_shader normal\n");
            }
            meshString.Append("newmtl " + material.name + "\n");
            meshString.Append("Ka  0.6 0.6 0.6\n");
            // The diffuse colour comes from the material's _Color, or white if it has none. It is
            // written with invariant culture, so decimals use a dot.
            meshString.Append("Kd  " + FloatToString(material.color.r) + " " + FloatToString(material.color.g) + " " + FloatToString(material.color.b) + "\n");
            meshString.Append("Ks  0.9 0.9 0.9\n");
            meshString.Append("d  1.0\n");
            meshString.Append("Ns  0.0\n");
            meshString.Append("illum 2\n");

            string material_name = material.name;
            int idx = material_name.LastIndexOf("/");
            if (idx >= 0)
            {
                material_name = material_name.Substring(idx + 1).Trim();
            }

            // Textures are deduplicated by name. Two materials sharing a texture both get a map_Kd
            // line, but only the first adds a PNG entry, since adding the same key to objects
            // twice would throw.
            if (material.objtexture != null)
            {
                if (!usedMaterialList.ContainsKey(material.objtexture.name))
                {
                    byte[] bytes = material.objtexture.EncodeToPNG();
                    objects.Add(material.objtexture.name + ".png", System.Convert.ToBase64String(bytes));
                    usedMaterialList.Add(material.objtexture.name, "");
                }
                meshString.Append("map_Kd " + material.objtexture.name + ".png\n");
            }
            else
            {
                // With no main texture, a 1x1 white placeholder is stored under the material name,
                // so every material still points at a map_Kd file.
                if (!usedMaterialList.ContainsKey(material.name + "_diffuse.png"))
                {
                    Texture2D emptyTex;
                    Color[] emptyColor;
                    emptyTex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                    // SetPixels for a 1x1 block reads only the first of these four colours.
                    emptyColor = new Color[] { Color.white, Color.white, Color.white, Color.white};
                    emptyTex.SetPixels(0, 0, 1, 1, emptyColor);

                    byte[] bytes = emptyTex.EncodeToPNG();
                    objects.Add(material.name + "_diffuse.png", System.Convert.ToBase64String(bytes));
                    usedMaterialList.Add(material.name + "_diffuse.png", "");
                }
                meshString.Append("map_Kd " + material.name + "_diffuse.png\n");
            }
            // The matcap slot follows the same rules as the diffuse slot: the copied _MatCap
            // texture if present, otherwise a white 1x1 placeholder named after the material with
            // a _shader.png suffix.
            if (material.shadertexture != null)
            {
                if (!usedMaterialList.ContainsKey(material.shadertexture.name))
                {
                    byte[] bytes = material.shadertexture.EncodeToPNG();
                    objects.Add(material.shadertexture.name + ".png", System.Convert.ToBase64String(bytes));
                    usedMaterialList.Add(material.shadertexture.name, "");
                }
                meshString.Append("map_matcap " + material.shadertexture.name + ".png\n");
            }
            else
            {
                if (!usedMaterialList.ContainsKey(material.name + "_shader.png"))
                {
                    Texture2D emptyTex;
                    Color[] emptyColor;
                    emptyTex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                    emptyColor = new Color[] { Color.white, Color.white, Color.white, Color.white };
                    emptyTex.SetPixels(0, 0, 1, 1, emptyColor);
                    emptyTex.Apply();

                    byte[] bytes = emptyTex.EncodeToPNG();
                    objects.Add(material.name + "_shader.png", System.Convert.ToBase64String(bytes));
                    usedMaterialList.Add(material.name + "_shader.png", "");
                }
                meshString.Append("map_matcap " + material.name + "_shader.png\n");
            }
            meshString.Append("\n\n\n");
        }

        // Cleared here as well as at the start, so texture deduplication never carries over into
        // the next export.
        usedMaterialList.Clear();

        objects.Add(filename + ".mtl", meshString.ToString());
        sw.Flush();
        sw.Close();

        int dictionaryItemIndex = 0;
        // Entries are flattened into alternating name/content strings in the dictionary's
        // enumeration order. For example, an obj, an mtl and one png give a six-element array:
        // name0, content0, name1, content1, name2, content2.
        string[] dictionaryItemArray = new string[objects.Count * 2];
        foreach (KeyValuePair<string, string> item in objects)
        {
            dictionaryItemArray[dictionaryItemIndex] = item.Key;
            dictionaryItemIndex++;
            dictionaryItemArray[dictionaryItemIndex] = item.Value;
            dictionaryItemIndex++;
        }
        
        // The array is handed to AddMeshDropFunction before SendMsgToTelriLia is called. The
        // returned parameters are read from the same inspector after the local state has been
        // reset.
        k.telriLiaJsonInspector.AddMeshDropFunction(dictionaryItemArray);
        k.service.SendMsgToTelriLia();

        materialList.Clear();

        objects.Clear();

        Clear();
        return k.telriLiaJsonInspector.GetParameters();
    }

    /// <summary>
    /// Writes one OBJ group per mesh: world-space vertices with X negated, one vc colour per
    /// vertex, normals, UVs, then a usemtl block and faces for each submesh. It also appends an
    /// ObjMaterial per submesh to materialList and advances the static offsets by this mesh's
    /// counts.
    /// </summary>
    private static string MeshToString(bool skinned, GameObject go, Mesh m, Material[] mats, ArrayList materialList)
    {
        Vector3 orgscale = new Vector3();
        Vector3 translatedScale = new Vector3();

        StringBuilder sb = new StringBuilder();

        sb.Append("g ").Append(go.name).Append("\n");
        // For skinned meshes the local scale is set to one while points are transformed, and
        // restored at the end. As a result, the negative-scale normal flip below never applies to
        // them.
        if (skinned)
        {
            orgscale = go.transform.localScale;
            go.transform.localScale = new Vector3(1, 1, 1);
        }

        // When the mesh has colours, all v lines come first and then all vc lines. Otherwise each
        // v line is followed by a white vc line, so both layouts give one vc per vertex.
        if (m.colors.Length != 0)
        {
            foreach (Vector3 v in m.vertices)
            {
                translatedScale = go.transform.TransformPoint(v);
                // TransformPoint puts the vertex in world space, and negating X mirrors it. For
                // example, world (2, 1, 3) is written as v -2 1 3.
                sb.Append(string.Format("v {0} {1} {2}\n", FloatToString(-translatedScale.x), FloatToString(translatedScale.y), FloatToString(translatedScale.z)));
            }
            sb.Append("\n");
            foreach (Color color in m.colors)
            {
                sb.Append(string.Format("vc {0} {1} {2} {3}\n", FloatToString(color.r), FloatToString(color.g), FloatToString(color.b), FloatToString(color.a)));
            }
        }
        else
        {
            foreach (Vector3 v in m.vertices)
            {
                translatedScale = go.transform.TransformPoint(v);
                sb.Append(string.Format("v {0} {1} {2}\n", FloatToString(-translatedScale.x), FloatToString(translatedScale.y), FloatToString(translatedScale.z)));
                sb.Append(string.Format("vc {0} {1} {2} {3}\n", FloatToString(1), FloatToString(1), FloatToString(1), FloatToString(1)));
            }
        }

        sb.Append("\n");
        foreach (Vector3 v in m.normals)
        {
            // TransformDirection rotates the normal but ignores scale, so the normal is inverted
            // when the object's own local X scale is negative. The parents' scales are not
            // checked. X is then negated to match the mirrored positions.
            translatedScale = go.transform.TransformDirection(v);
            if (go.transform.localScale.x < 0)
            {
                translatedScale = -translatedScale;
            }
            sb.Append(string.Format("vn {0} {1} {2}\n", FloatToString(-translatedScale.x), FloatToString(translatedScale.y), FloatToString(translatedScale.z)));

        }
        sb.Append("\n");
        foreach (Vector2 v in m.uv)
        {
            Vector3 v3 = v;
            sb.Append(string.Format("vt {0} {1}\n", FloatToString(v3.x), FloatToString(v3.y)));
        }
        // Only submeshes that have a matching material are written. Any extra submeshes, together
        // with their faces, and any extra materials are dropped.
        for (int material = 0; material < Mathf.Min(m.subMeshCount, mats.Length); material++)
        {
            ObjMaterial objMaterial = new ObjMaterial();
            objMaterial.name = mats[material].name;
            objMaterial.shadername = mats[material].shader.name;
            objMaterial.name = objMaterial.name.Replace(" ", string.Empty);
            objMaterial.name = objMaterial.name.Replace("(Instance)", string.Empty);
            objMaterial.shadername = objMaterial.shadername.Replace(" ", string.Empty);
            objMaterial.shadername = objMaterial.shadername.Replace("(Instance)", string.Empty);

            sb.Append("\n");
            sb.Append("usemtl ").Append(objMaterial.name).Append("\n");
            sb.Append("usemap ").Append(objMaterial.name).Append("\n");

            Texture2D source_matcaptexture_base = null;
            if (mats[material].HasProperty("_MatCap"))
            {
                // A texture that is not a Texture2D becomes null here, which leaves the matcap
                // slot to the white placeholder.
                source_matcaptexture_base = mats[material].GetTexture("_MatCap") as Texture2D;
            }
            Texture2D matcaptexture = null;
            if (null != source_matcaptexture_base)
            {
                // Pixels are copied into a new uncompressed ARGB32 texture that EncodeToPNG can
                // encode later. GetPixels requires the source texture to be readable.
                matcaptexture = new Texture2D(source_matcaptexture_base.width, source_matcaptexture_base.height, TextureFormat.ARGB32, false);
                matcaptexture.name = source_matcaptexture_base.name;
                matcaptexture.SetPixels(0, 0, source_matcaptexture_base.width, source_matcaptexture_base.height, (source_matcaptexture_base).GetPixels());
                matcaptexture.Apply();
            }
            
            Texture2D source_maintexture_base = null;
            if (mats[material].HasProperty("_MainTex"))
            {
                // The main texture is read only when _MainTex exists. As with the matcap, a main
                // texture that is not a Texture2D turns into null.
                source_maintexture_base = mats[material].mainTexture as Texture2D;
            }
            Texture2D maintexture = null;
            if (null != source_maintexture_base)
            {
                maintexture = new Texture2D(source_maintexture_base.width, source_maintexture_base.height, TextureFormat.ARGB32, false);
                maintexture.name = source_maintexture_base.name;
                maintexture.SetPixels(0, 0, source_maintexture_base.width, source_maintexture_base.height, (source_maintexture_base).GetPixels());
                maintexture.Apply();
            }

            Color tcolor = Color.white;
            if (mats[material].HasProperty("_Color"))
            {
                tcolor = mats[material].GetColor("_Color");
            }

            objMaterial.objtexture = maintexture;
            if (objMaterial.objtexture != null)
            {
                // Name cleaning is applied to the copy, so the source texture keeps its name. The
                // cleaned name becomes the PNG key and the map_Kd file name.
                objMaterial.objtexture.name = objMaterial.objtexture.name.Replace(" ", string.Empty);
                objMaterial.objtexture.name = objMaterial.objtexture.name.Replace("(Instance)", string.Empty);
            }
            objMaterial.shadertexture = matcaptexture;
            if (objMaterial.shadertexture != null)
            {
                objMaterial.shadertexture.name = objMaterial.shadertexture.name.Replace(" ", string.Empty);
                objMaterial.shadertexture.name = objMaterial.shadertexture.name.Replace("(Instance)", string.Empty);
            }
            objMaterial.color = tcolor;

            materialList.Add(objMaterial);

            int[] triangles = m.GetTriangles(material);
            for (int i = 0; i < triangles.Length; i += 3)
            {
                // Corners are written in order 1,0,2 to reverse the winding, because the X mirror
                // above flips facing. Each corner uses the same mesh index for v, vt and vn, each
                // shifted by its own offset. Triangle (0,1,2) with zero offsets gives "f
                // 2/2/2 1/1/1 3/3/3".
                sb.Append(string.Format("f {1}/{4}/{7} {0}/{3}/{6} {2}/{5}/{8}\n",
                    triangles[i] + 1 + vertexOffset, triangles[i + 1] + 1 + vertexOffset, triangles[i + 2] + 1 + vertexOffset,
                    triangles[i] + 1 + uvOffset, triangles[i + 1] + 1 + uvOffset, triangles[i + 2] + 1 + uvOffset,
                    triangles[i] + 1 + normalOffset, triangles[i + 1] + 1 + normalOffset, triangles[i + 2] + 1 + normalOffset));
            } // for
        }
        if (skinned)
        {
            go.transform.localScale = orgscale;
        }

        // Offsets grow by the full array lengths, which keeps later indices aligned with the v, vn
        // and vt lines actually written. For example, after a 24-vertex mesh, the next mesh's
        // vertex 0 is written as index 25.
        vertexOffset += m.vertices.Length;
        normalOffset += m.normals.Length;
        uvOffset += m.uv.Length;

        return sb.ToString();
    }

    private static string FloatToString(float floatToConvert)
    {
        // Invariant culture keeps '.' as the decimal separator whatever the system locale is.
        return System.Convert.ToString(floatToConvert, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Resets only the index offsets. The objects and usedMaterialList dictionaries are emptied by
    /// MeshesToFile and MaterialsToFile instead.
    /// </summary>
    private static void Clear()
    {
        vertexOffset = 0;
        normalOffset = 0;
        uvOffset = 0;
    }
}
