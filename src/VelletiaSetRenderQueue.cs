/*
 * Converts the chosen render queue name to a queue number at Awake. On the first Update it writes
 * that number to every material on this object's renderer and, unless onlyThisRenderer is set, to
 * the renderers of its children. The write happens only once, so later changes to setQueue have no
 * effect.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Velletia/Set Render Queue")]
public class VelletiaSetRenderQueue : MonoBehaviour
{

    public RenderQ setQueue = RenderQ.Geometry;
    /// <summary>
    /// Awake always overwrites this with the number for setQueue. The queue numbers run from 1000
    /// for First to 4000 for Last.
    /// </summary>
    private int queue = 2000; //Geometry by default
    public enum RenderQ { First, EarlyGeometry, Geometry, LateGeometry, EarlyAlphatest, Alphatest, LateAlphatest, EarlyTransparent, Transparent, LateTransparent, EarlyParticle, Particle, LateParticle, EarlyText, Text, LateText, Last };
    public bool onlyThisRenderer;
    bool done = false;

    // Use this for initialization
    virtual public void Awake()
    {
        //convert the enumnerated render Queue setting to a number
        if (setQueue == RenderQ.First)
            queue = 1000;
        // Each name maps to a fixed offset around its base queue. For example, LateTransparent is
        // Transparent 3000 plus 50, giving 3050, and EarlyGeometry is 2000 minus 50, giving 1950.
        if (setQueue == RenderQ.EarlyGeometry)
            queue = 1950;
        if (setQueue == RenderQ.Geometry)
            queue = 2000;
        if (setQueue == RenderQ.LateGeometry)
            queue = 2050;
        if (setQueue == RenderQ.EarlyAlphatest)
            queue = 2400;
        if (setQueue == RenderQ.Alphatest)
            queue = 2450;
        if (setQueue == RenderQ.LateAlphatest)
            queue = 2500;
        if (setQueue == RenderQ.EarlyTransparent)
            queue = 2950;
        if (setQueue == RenderQ.Transparent)
            queue = 3000;
        if (setQueue == RenderQ.LateTransparent)
            queue = 3050;
        if (setQueue == RenderQ.EarlyParticle)
            queue = 3250;
        if (setQueue == RenderQ.Particle)
            queue = 3300;
        if (setQueue == RenderQ.LateParticle)
            queue = 3350;
        if (setQueue == RenderQ.EarlyText)
            queue = 3650;
        if (setQueue == RenderQ.Text)
            queue = 3700;
        if (setQueue == RenderQ.LateText)
            queue = 3750;
        if (setQueue == RenderQ.Last)
            queue = 4000;
    }

    Component[] ExcludeRenderers;
    public virtual void Update()
    {
        // done is set before any work, so the assignment runs on the first Update after Awake has
        // set queue, and never again.
        if (!done)
        {
            done = true;
            //apply the render queue to the materials of this gameObjects renderer
            if ((bool)gameObject.GetComponent<Renderer>())
            {
                // Renderer.materials returns instances for this renderer, so the shared material
                // assets keep their own queue.
                for (int i = 0; i < gameObject.GetComponent<Renderer>().materials.Length; i++)
                    gameObject.GetComponent<Renderer>().materials[i].renderQueue = queue;
            }

            //do the same for all children
            if (!onlyThisRenderer)
            {
                // GetComponentsInChildren also returns this object's own renderer, so its
                // materials are set a second time here with the same value.
                ExcludeRenderers = GetComponentsInChildren<Renderer>();

                for (int ii = 0; ii < ExcludeRenderers.Length; ii++)
                    for (int i2 = 0; i2 < ((Renderer)ExcludeRenderers[ii]).materials.Length; i2++)
                        ((Renderer)ExcludeRenderers[ii]).materials[i2].renderQueue = queue;
            }

        }
    }
}
