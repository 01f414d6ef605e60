/*
 * Fades a CanvasGroup's alpha with coroutines. fadeHandler toggles the panel: it fades out when
 * the panel is fully visible (alpha exactly 1 and blocking raycasts) and fades in otherwise. When
 * a fade reaches zero, the object is deactivated, or, with isOnlyVisualFade, only stops blocking
 * raycasts. panelFadeHandler marks the fade as a panel transition, so its end clears
 * isTransitioning on the root's GalvoDexAppPanels. FadeWithWait shows the panel for a number of
 * seconds before fading it out, and FadeOutWithWait shrinks the panel's x scale along with its
 * alpha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GalvoDexAndroidFade : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;
	CanvasGroup thisCanvasGroup;

	float startAlpha;
	float endAlpha;
	public float timeToFade;

	/// <summary>
	/// Set by FadeInOut for its whole run. Only fadeHandler checks it; fadeIn, fadeOut and
	/// FadeWithWait start a fade even while one is running.
	/// </summary>
	private bool isCorutineRunning = false;
	private bool isVisible = false;
	/// <summary>
	/// When true, a fade to zero keeps the object active and only turns off raycast blocking.
	/// </summary>
	public bool isOnlyVisualFade = false;

    private GalvoDexAppPanels panels;
    private bool isPanelTransition = false;
    private Vector3 tempVec3;

	/// <summary>
	/// Needs a CanvasGroup on this GameObject. checkIfItsVisible and FadeInOut fetch it again
	/// before use.
	/// </summary>
	public virtual void Awake () {
		thisCanvasGroup = gameObject.GetComponent<CanvasGroup>();
	}

    // Use this for initialization
    public virtual void Start () {
        // Looked up on the hierarchy's root. If none is there, panels stays null and FadeInOut
        // catches the failure.
        panels = transform.root.GetComponent<GalvoDexAppPanels>();
    }

    /// <summary>
    /// Forces the panel fully visible and interactive, and presets a 1-to-0 fade, but starts no
    /// coroutine.
    /// </summary>
    public virtual void InitBaseState() {
        thisCanvasGroup.transform.gameObject.SetActive(true);
        this.startAlpha = 1f;
        this.endAlpha = 0f;
        thisCanvasGroup.blocksRaycasts = true;
        thisCanvasGroup.alpha = 1f;
    }

    public virtual void panelFadeHandler() {
        this.isPanelTransition = true;
        fadeHandler();
    }

    //Fades the given panel in & out.
    public virtual void fadeHandler() {
        if (isCorutineRunning == false) {
            this.checkIfItsVisible();
            if (isVisible == true) {
                this.fadeOut();
            } else {
                this.fadeIn();
            }
        }
    }

    //A GalvoDexAndroidFade feladatkörbe tartozó, alapértelmezetten elmúló alerteket kezeli.
    public virtual void FadeWithWait(int time) {
        // The wait is in whole seconds.
        StartCoroutine(FadeWithWaitRoutine(time));
    }

    public virtual void FadeOutWithWait() {
        StartCoroutine(FadeOutWithWaitRoutine());
    }

    /// <summary>
    /// The wait starts together with the fade-in, not after it. With timeToFade 0.5 and time 3, the
    /// panel is fully shown at about 0.5 s and begins fading out at 3 s.
    /// </summary>
    private System.Collections.IEnumerator FadeWithWaitRoutine(int time) {
        this.startAlpha = 0f;
        this.endAlpha = 1f;
        StartCoroutine(FadeInOut(this.timeToFade));
        thisCanvasGroup.blocksRaycasts = true;
        yield return new WaitForSeconds(time);
        // Fades out only if the panel is still fully visible at that moment. If another fade has
        // changed it in the meantime, it is left alone.
        this.checkIfItsVisible();
        if (isVisible == true) {
            this.endAlpha = 0f;
            this.startAlpha = 1f;
            thisCanvasGroup.blocksRaycasts = false;
            StartCoroutine(FadeInOut(this.timeToFade));
        }
    }
    
    /// <summary>
    /// Needs a GalvoDexUIHeaderFooterFader on the same object, and keeps it blocked until the
    /// shrink ends. Scale x and alpha both follow Lerp(1,0,SmoothStep(1,0,SmoothStep(1,0,t))). At
    /// t=0 the inner step gives 1, the outer step gives 0, and the Lerp gives 1. At t=1 the steps
    /// give 0 and then 1, and the Lerp gives 0.
    /// </summary>
    private System.Collections.IEnumerator FadeOutWithWaitRoutine() {
        GalvoDexUIHeaderFooterFader footerFader = GetComponent<GalvoDexUIHeaderFooterFader>();
        footerFader.SetFadeAllowed(false);

        float elapsedTime = 0.0f;
        isVisible = true;

        // Lerp and SmoothStep clamp t, so the value reaches exactly 0 once elapsedTime passes
        // timeToFade, and the loop then ends.
        while (!checkIfItsCloseEnough(0.000001f, transform.localScale.x, 0f)) {
            tempVec3 = transform.localScale;
            tempVec3.x = Mathf.Lerp(1f, 0, Mathf.SmoothStep (1f, 0, Mathf.SmoothStep (1f, 0, elapsedTime/this.timeToFade)));
            transform.localScale = tempVec3;
            thisCanvasGroup.alpha = Mathf.Lerp (1f, 0, Mathf.SmoothStep (1f, 0, Mathf.SmoothStep (1f, 0, elapsedTime/this.timeToFade)));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        // Scale x goes back to 1 while alpha stays 0, so the panel stays hidden by alpha alone.
        footerFader.SetFadeAllowed(true);
        tempVec3 = transform.localScale;
        tempVec3.x = 1.0f;
        transform.localScale = tempVec3;
    }

    //Opposed to the previous variants, this one, the fadeOut is only a so called "visual fadeout".
    //It's not the same as the FadeAndDestroy or fadeOutWithWait.
    //This is only a visual element of the animation.
    public virtual void fadeOut() {
        // Acts only when the panel is fully visible. The coroutine is started only if the object
        // is active in the hierarchy, because Unity cannot run coroutines on inactive objects.
        this.checkIfItsVisible();
        if (isVisible == true) {
            this.endAlpha = 0f;
            this.startAlpha = 1f;
            thisCanvasGroup.blocksRaycasts = false;
            if (this.gameObject.activeInHierarchy) {
                StartCoroutine(FadeInOut(this.timeToFade));
            }
        }
    }

    /// <summary>
    /// Neither the current visibility nor a running fade is checked. Raycast blocking turns on at
    /// once, before the alpha rises.
    /// </summary>
    public virtual void fadeIn() {
        this.startAlpha = 0f;
        this.endAlpha = 1f;
        StartCoroutine(FadeInOut(this.timeToFade));
        thisCanvasGroup.blocksRaycasts = true;
    }


    /// <summary>
    /// FadeInOut stops its loop once alpha is within 0.2 of the target, then snaps to it. Fading
    /// from 0 to 1 over 1 s ends at about 0.8 s, when alpha jumps to 1.
    /// </summary>
    private float closeEnough = 0.2f;
    //Fades the alpha element of a given UI element in x seconds.
    private System.Collections.IEnumerator FadeInOut(float timeToFadeIn) {
        isCorutineRunning = true;
        float elapsedTime = 0.0f;
        // Overwrites timeToFade with the argument; the callers here pass timeToFade itself.
        this.timeToFade = timeToFadeIn;
        thisCanvasGroup = this.gameObject.GetComponent<CanvasGroup>();
        while (!checkIfItsCloseEnough(closeEnough, thisCanvasGroup.alpha, endAlpha)) {
            thisCanvasGroup.alpha = Mathf.Lerp(this.startAlpha, this.endAlpha, elapsedTime / this.timeToFade);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        thisCanvasGroup.alpha = this.endAlpha;
        isCorutineRunning = false;
        // The exact comparison with 0 holds because alpha was just snapped to endAlpha.
        if (thisCanvasGroup.alpha == 0f && !isOnlyVisualFade) {
            this.gameObject.SetActive(false);
        } else if (thisCanvasGroup.alpha == 0f && isOnlyVisualFade) {
            thisCanvasGroup.blocksRaycasts = false;
        }
        if (this.isPanelTransition) {
            // panels is null when the root has no GalvoDexAppPanels; the exception is caught and
            // logged.
            try {
                panels.isTransitioning = false;
            } catch (System.Exception) {
                RenderSharp.Debug.Log("még nincs beállítva");
            }
            this.isPanelTransition = false;
        }
    }

    private void checkIfItsVisible() {
        this.thisCanvasGroup = gameObject.GetComponent<CanvasGroup>();
        // A panel in the middle of a fade counts as not visible, so fadeHandler would fade it in.
        if (thisCanvasGroup.alpha == 1 && thisCanvasGroup.blocksRaycasts == true) {
            this.isVisible = true;
        } else {
            this.isVisible = false;
        }
    }

    /// <summary>
    /// Inclusive on both ends, for example range 0.2 around 1 accepts 0.8 through 1.2.
    /// </summary>
    private bool checkIfItsCloseEnough(float range, float number, float expected) {
        if (number <= expected + range && number >= expected - range) {
            return true;
        }
        return false;
    }


}
