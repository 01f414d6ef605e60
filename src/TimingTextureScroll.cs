/*
 * Scrolls texture offsets on the renderer's shared materials for the selected texture slots,
 * either every frame or only while Time.time lies within [start_time, end_time]. Offsets are
 * per-second rates. Outside add mode, Start converts them from totals over the time window.
 * Because shared materials are edited, every renderer using them scrolls too. Reset restores the
 * _MainTex offset saved in Start.
 */
using UnityEngine;

[System.Serializable]
public class TimingTextureScroll : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    // Data
    public int material_ID;

    public bool all_ID = false;

    public bool diffuse = false;
    public bool normalmap = false;
    public bool lightmap = false;
    public bool cubemap = false;

    public bool addmode = false;

    public bool timer = false;
    public float start_time = 0.0f;
    public float end_time;

    public float offset_U = 0.1f;
    public float offset_V = 0.1f;

    private float nettotime;
    private Vector2 origOffset;

    public virtual void Start()
    {
        Material[] materials = GetComponent<Renderer>().sharedMaterials;

        for (int i = 0; i < materials.Length; i++)
        {
            if (diffuse)
            {
                // Only the last material's _MainTex offset is kept, and only when diffuse is set.
                origOffset = materials[i].GetTextureOffset("_MainTex");
            }
        }

        nettotime = end_time - start_time;

        // In add mode, or when the window has zero length, offset_U and offset_V are used directly
        // as per-second rates.
        if (!addmode && nettotime != 0.0f)
        {
            // Outside add mode the offsets are the total shift over the time window, e.g. 0.1 over
            // 5 s becomes 0.02 per second; equal times leave the offsets as they are.
            offset_U = offset_U / nettotime;
            offset_V = offset_V / nettotime;
        }

    }

    public virtual void Reset()
    {
        Material[] materials = GetComponent<Renderer>().sharedMaterials;

        for (int i = 0; i < materials.Length; i++)
        {
            print(materials);
            if (diffuse)
            {
                // Every material gets the single saved offset back, and only for _MainTex.
                materials[i].SetTextureOffset("_MainTex", new Vector2(origOffset.x, origOffset.y));
            }
        }
    }

    public virtual void Update()
    {
        if (!timer)
            texture_scroll();
        // Both ends of the window are inclusive.
        if (timer)
            if (Time.time >= start_time && Time.time <= end_time)
                texture_scroll();


    }

    public virtual void texture_scroll()
    {
        // Each enabled slot is scrolled independently, so a material can move several maps in one
        // frame.
        string tex_prop = "";

        if (diffuse)
        {
            tex_prop = "_MainTex";
            do_scroll(tex_prop);
        }
        if (normalmap)
        {
            tex_prop = "_BumpMap";
            do_scroll(tex_prop);
        }
        if (lightmap)
        {
            tex_prop = "_LightMap";
            do_scroll(tex_prop);
        }

        if (cubemap)
        {
            tex_prop = "_Cube";
            do_scroll(tex_prop);
        }
    }

    public virtual void do_scroll(string tex_prop)
    {
        Vector2 temp_o;
        temp_o = new Vector2();

        // Find the list of materials
        Material[] materials = GetComponent<Renderer>().sharedMaterials;

        // Get the materials vector2 offset using var property string name and update the offset
        float temp_offset_U = Time.deltaTime * offset_U;
        // Example: a rate of 0.02 at a deltaTime of 0.02 s moves the offset by 0.0004 this frame.
        float temp_offset_V = Time.deltaTime * offset_V;

        // Scroll all textures at once in a material
        if (all_ID)
        {
            for (int i = 0; i < materials.Length; i++)
            {
                temp_o = materials[i].GetTextureOffset(tex_prop);

                materials[i].SetTextureOffset(tex_prop, new Vector2(temp_o.x + temp_offset_U, temp_o.y + temp_offset_V));
            }

        }
        else
        {
            // material_ID must be a valid index into sharedMaterials.
            temp_o = materials[material_ID].GetTextureOffset(tex_prop);
            materials[material_ID].SetTextureOffset(tex_prop, new Vector2(temp_o.x + temp_offset_U, temp_o.y + temp_offset_V));
        }
    }
}
