/*
 * Moves a quiz object between its resting position and a target transform according to a progress
 * value, and switches between its own renderers and cloned renderers according to a dynamic flag.
 * Update does nothing until SetSoldarelComponentQuiz supplies a quiz. After that it pulses colors
 * while the quiz is active, eases progress toward desiredProgress over the quiz's transition
 * length, and applies deferred dynamic changes once the transition passes the quiz threshold. Show
 * and Hide only set the progress endpoints and the flag, and Update does the motion.
 * SetHighlightRenderers reads the quiz's highlight color, so the quiz must be set before it runs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class SoldarelComponentQuizObject : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    public SoldarelComponentType type;
    public SoldarelComponentType answer;
    public SoldarelText2D soldarelText2D;
    /// <summary>
    /// One color wrapper per highlight renderer, rebuilt by SetHighlightRenderers; ResetColors and
    /// SetColor index it with the same i as highlightRenderers, so both arrays must stay the same
    /// length.
    /// </summary>
    public SoldarelComponentQuizObjectRendererColor[] rendererColors = new SoldarelComponentQuizObjectRendererColor[0];
    public Renderer[] renderers = new Renderer[0];
    /// <summary>
    /// Optional per-index sources for clones in UpdateReferences; a missing or null entry falls
    /// back to the renderers entry with the same index.
    /// </summary>
    public Renderer[] nonBakedRenderers = new Renderer[0];
    public Collider[] colliders = new Collider[0];
    public Renderer[] highlightRenderers = new Renderer[0];
    /// <summary>
    /// Copies shown while dynamic, while the matching renderers are hidden; SetDynamic toggles the
    /// two sets in opposite directions.
    /// </summary>
    public Renderer[] clones = new Renderer[0];
    public Transform transformedCenter;
    /// <summary>
    /// Eased progress along the path; the curve value of this blends originalPosition (0) toward
    /// transformedCenter (1).
    /// </summary>
    [Range(0f, 1f)]
    public float targetProgress = 0f;
    /// <summary>
    /// Linear blend of originalProgress and desiredProgress at the current transition fraction,
    /// before speed smoothing.
    /// </summary>
    public float interpolatedTargetProgress;
    public float desiredProgress = 0f;
    public float originalProgress = 0f;
    /// <summary>
    /// Update compares this with lastDynamic each frame and calls SetDynamic when it changes.
    /// </summary>
    [FormerlySerializedAs("dynamic")]
    public bool dynamicState = false;
    public float targetFieldOfView = 20f;
    bool lastDynamic = false;

    /// <summary>
    /// Captured in Awake and used as the start point of every position lerp.
    /// </summary>
    Vector3 originalPosition;

    /// <summary>
    /// Value asked for in the last SetDynamic call, kept so Update can apply it after a transition.
    /// </summary>
    bool desiredDynamicState = false;
    bool actualDynamic = false;

    /// <summary>
    /// Lets Update notice any change to desiredProgress and restart the transition timer.
    /// </summary>
    float lastDesiredProgress = 0f;

    /// <summary>
    /// Fraction of the current transition that has elapsed; forced to 1 when the transition ends or
    /// when there is no transformedCenter.
    /// </summary>
    [Range(0f, 1f)]
    public float desiredProgressTransition = 0f;
    float transitionStart = 0f;
    float transitionEnd = 0f;

    SoldarelComponentQuiz soldarelComponentQuiz;

    /// <summary>
    /// Set by SetDynamic when called mid-transition; Update then re-applies desiredDynamicState
    /// once the threshold is reached.
    /// </summary>
    bool needsDynamicUpdate = false;

    public virtual void Awake ()
    {
        // With the default transition fraction of 0 this shows the clones and only records false
        // as pending; Update applies it once the transition is complete.
        SetDynamic (false);
        originalPosition = transform.position;

        if (soldarelText2D != null)
        {
            soldarelText2D.SetSoldarelComponentQuizObject (this);
        }
    }

    public virtual void Update ()
    {
        if (soldarelComponentQuiz != null)
        {
            if (soldarelComponentQuiz.isActive)
            {
                DoPulse ();
            }
            else {
                // With the quiz inactive, every progress value is zeroed, so the position snaps to
                // the curve's value at 0 instead of easing back.
                ResetPulse ();
                originalProgress = 0.0f;
                desiredProgress = 0.0f;
                targetProgress = 0.0f;
                desiredProgressTransition = 0.0f;
            }

            // Any change to desiredProgress, such as Show setting it to 1, restarts the timer;
            // with a transition length of 0.5 and a change at t=10, the transition ends at 10.5.
            if (desiredProgress != lastDesiredProgress)
            {
                transitionStart = Time.time;
                transitionEnd = transitionStart + soldarelComponentQuiz.objectTransitionLength;
                lastDesiredProgress = desiredProgress;
            }

            if (transformedCenter != null)
            {
                // At t=10.25 in that example this gives 0.5. After a finished transition both
                // times are 0, so this grows large and the check below holds it at 1 every frame.
                desiredProgressTransition = (Time.time - transitionStart) / soldarelComponentQuiz.objectTransitionLength;
                if (Time.time >= transitionEnd)
                {
                    transitionStart = 0f;
                    transitionEnd = 0f;
                    desiredProgressTransition = 1f;
                }

                // For example, from 0 toward 1 at fraction 0.5 this gives 0.5.
                interpolatedTargetProgress = Mathf.Lerp (originalProgress, desiredProgress, desiredProgressTransition);

                // Second smoothing stage: each frame targetProgress covers deltaTime*speed of the
                // remaining gap, so a speed of 10 at 60 fps closes about a sixth of it per frame.
                if (soldarelComponentQuiz.interpolationSpeed > 0.0f)
                {
                    targetProgress = Mathf.Lerp (targetProgress, interpolatedTargetProgress, Time.deltaTime * soldarelComponentQuiz.interpolationSpeed);
                }
                else {
                    targetProgress = interpolatedTargetProgress;
                }

                // Snaps the last 0.001, because the exponential easing above would otherwise
                // approach the goal without ever reaching it.
                if (Mathf.Abs (desiredProgress - targetProgress) < 0.001f)
                {
                    targetProgress = desiredProgress;
                }

                transform.position = Vector3.Lerp (originalPosition, transformedCenter.position, soldarelComponentQuiz.objectProgressCurve.Evaluate (targetProgress));
            }
            else {
                // With no target transform nothing moves, so the transition counts as done at once
                // and any pending dynamic change can apply.
                desiredProgressTransition = 1f;
            }

            // The flag is cleared after the call because SetDynamic sets it again whenever the
            // fraction is still below 1.
            if (desiredProgressTransition >= soldarelComponentQuiz.progressTransitionThreshold
                && needsDynamicUpdate)
            {
                Debug.Log (gameObject.name + " - desiredProgressTransition >= 1.0 && actualDynamic(" + actualDynamic + ") != desiredDynamic(" + desiredDynamicState + ")");
                dynamicState = desiredDynamicState;
                SetDynamic (dynamicState);
                needsDynamicUpdate = false;
            }

            // Also fires in the same frame after the deferred update above changes dynamicState,
            // so SetDynamic then runs a second time.
            if (dynamicState != lastDynamic)
            {
                SetDynamic (dynamicState);
                lastDynamic = dynamicState;
            }
        }
    }

    public virtual void ResetPulse ()
    {
        for(var i = 0; i < rendererColors.Length; i++)
        {
            rendererColors[i].ResetPulse ();
        }
    }

    public virtual void DoPulse ()
    {
        for(var i = 0; i < rendererColors.Length; i++)
        {
            rendererColors[i].DoPulse ();
        }
    }

    public virtual void SetSoldarelComponentQuiz(SoldarelComponentQuiz _soldarelComponentQuiz)
    {
        soldarelComponentQuiz = _soldarelComponentQuiz;
    }

    /// <summary>
    /// Turns off the previous highlight renderers, makes the current renderers the highlight set,
    /// and rebuilds one color wrapper per renderer with the quiz's highlight color.
    /// </summary>
    public virtual void SetHighlightRenderers ()
    {
        for(var i = 0; i < highlightRenderers.Length; i++)
        {
            highlightRenderers[i].enabled = false;
        }

        highlightRenderers = new Renderer[renderers.Length];
        Material newMaterial = null;
        for(var i = 0; i < renderers.Length; i++)
        {
            highlightRenderers [i] = renderers [i];
        }

        for(var i = 0; i < renderers.Length; i++)
        {
            for(var j = 0; j < renderers[i].materials.Length; j++)
            {
                newMaterial = Material.Instantiate (renderers[i].sharedMaterials[j]);
                renderers[i].materials[j] = newMaterial;
            }
        }

        rendererColors = new SoldarelComponentQuizObjectRendererColor[0];
        for(var i = 0; i < highlightRenderers.Length; i++)
        {
            // Appending in loop order keeps rendererColors[i] paired with highlightRenderers[i].
            rendererColors = rendererColors.Concat (new SoldarelComponentQuizObjectRendererColor[]{ new SoldarelComponentQuizObjectRendererColor (highlightRenderers[i]) }).ToArray ();
        }

        for(var i = 0; i < rendererColors.Length; i++)
        {
            rendererColors[i].highlightColor = soldarelComponentQuiz.colorHighlight;
        }
    }

    /// <summary>
    /// Writes each wrapper's stored material color back to "_EmiColor" wherever the shader has that
    /// property, then restores the quiz highlight color and gives each wrapper a random pulse
    /// offset between 0 and 0.5, so pulses start at different phases.
    /// </summary>
    public virtual void ResetColors ()
    {
        for(var i = 0; i < highlightRenderers.Length; i++)
        {
            for(var j = 0; j < highlightRenderers[i].materials.Length; j++)
            {
                if (highlightRenderers [i].materials [j].HasProperty ("_EmiColor"))
                {
                    highlightRenderers [i].materials [j].SetColor ("_EmiColor", rendererColors [i].materialColors [j]);
                }
            }
            rendererColors[i].highlightColor = soldarelComponentQuiz.colorHighlight;
            rendererColors[i].SetPulseOffset(Random.Range(0f, 0.5f));

            if(soldarelText2D)
            {
                soldarelText2D.ResetBackgroundColor();
            }
        }
    }

    /// <summary>
    /// Gives every wrapper the same highlight color and a zero pulse offset; the inner loop repeats
    /// that same assignment once per material slot.
    /// </summary>
    public virtual void SetColor(Color _color)
    {
        for(var i = 0; i < highlightRenderers.Length; i++)
        {
            for(var j = 0; j < highlightRenderers[i].materials.Length; j++)
            {
                rendererColors[i].highlightColor = _color;
                rendererColors[i].SetPulseOffset(0f);
            }
        }
        if (soldarelText2D != null)
        {
            soldarelText2D.backgroundColor = _color;
        }
    }

    /// <summary>
    /// Update notices the new desiredProgress and animates from 0 to 1; the dynamic flag is applied
    /// through the lastDynamic check.
    /// </summary>
    public virtual void Show ()
    {
        originalProgress = 0f;
        desiredProgress = 1f;
        dynamicState = true;
    }

    public virtual void Hide ()
    {
        originalProgress = 1f;
        desiredProgress = 0f;
        dynamicState = false;
    }

    public virtual Vector3 GetOriginalPosition ()
    {
        return originalPosition;
    }

    /// <summary>
    /// While a transition is under way (fraction below 1) the clones stay visible whatever is
    /// asked, and the request is kept for Update; otherwise true shows the clones and hides the
    /// renderers, and false does the reverse.
    /// </summary>
    public virtual void SetDynamic (bool _dynamic)
    {
        desiredDynamicState = _dynamic;

        if (desiredProgressTransition < 1.0f)
        {
            _dynamic = true;
            needsDynamicUpdate = true;
        }

        if(_dynamic)
        {
            for(var i = 0; i < renderers.Length; i++)
            {
                renderers [i].enabled = false;
            }

            for(var i = 0; i < clones.Length; i++)
            {
                clones[i].enabled = true;
            }
        }
        else
        {
            for(var i = 0; i < renderers.Length; i++)
            {
                renderers [i].enabled = true;
            }

            for(var i = 0; i < clones.Length; i++)
            {
                clones[i].enabled = false;
            }
        }
    }

    public virtual void OnSoldarelText2DClick ()
    {
        if (soldarelComponentQuiz != null)
        {
            soldarelComponentQuiz.DoObjectClick (this);
        }
    }

    /// <summary>
    /// Builds the clones only when none exist yet, so repeated calls reuse the first set.
    /// </summary>
    public virtual void UpdateReferences ()
    {
        if(clones.Length == 0)
        {
            Renderer clone = null;
            Renderer renderer = null;
            for(var i = 0; i < renderers.Length; i++)
            {
                if(i < nonBakedRenderers.Length && nonBakedRenderers[i] != null)
                {
                    renderer = nonBakedRenderers[i];
                }
                else {
                    renderer = renderers[i];
                }

                // The clone is first parented under its source with an identity local pose so it
                // lands on the source's world pose, then it is moved under this object with that
                // world pose kept.
                clone = Renderer.Instantiate (renderer);
                clone.transform.SetParent (renderer.transform);
                clone.transform.localPosition = Vector3.zero;
                clone.transform.localRotation = Quaternion.identity;
                clone.transform.localScale = Vector3.one;
                clone.transform.SetParent (transform);
                clones = clones.Concat (new Renderer[]{ clone }).ToArray ();
            }
        }
    }
}
