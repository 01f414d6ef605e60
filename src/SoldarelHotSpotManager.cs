/*
 * Plays an active or inactive animation clip for a hot spot whenever its state changes, and tints
 * all of its child images with one color. Start registers the object with k.events, caches the
 * child Image components and applies the stored color. A SetColor call before Start only stores
 * the color, because the image list is empty until then. SetState only stores the new state, and
 * Update reacts to it on the next frame.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SoldarelHotSpotManager : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    public GUIHierarchyButton hotSpotButton;
    public SoldarelHotSpotManagerState state = SoldarelHotSpotManagerState.Active;
    public CanvasGroup canvasGroup;
    public Animation anim;
    public AnimationClip activeClip;
    public AnimationClip inactiveClip;
    Color hotSpotColor = Color.white;
    Image[] images = new Image[0];
    /// <summary>
    /// Starts at the enum's default value, so if state differs from that value the first Update
    /// plays the matching clip.
    /// </summary>
    SoldarelHotSpotManagerState lastState;

    public virtual void Start ()
    {
        k.events.AddToReceivers(this.gameObject, MessageSendingMethod.Send, false);

        images = gameObject.GetComponentsInChildren<Image> ();

        SetColor (hotSpotColor);
    }

    public void SetState (SoldarelHotSpotManagerState _state)
    {
        state = _state;
    }

    public SoldarelHotSpotManagerState GetState ()
    {
        return state;
    }

    public void SetColor (Color _color)
    {
        hotSpotColor = _color;
        for(var i = 0; i < images.Length; i++)
        {
            images [i].color = hotSpotColor;
        }
    }

    public virtual void Update ()
    {
        if (state != lastState)
        {
            if (anim != null && activeClip != null && inactiveClip != null)
            {
                // Both clips must be registered in the Animation component; otherwise this only
                // logs, and lastState is still updated, so nothing is retried until the state
                // changes again.
                if (anim [activeClip.name] != null && anim [inactiveClip.name] != null)
                {
                    switch (state)
                    {
                        // The chosen clip gets full weight and the other is disabled with zero
                        // weight, so the two never blend.
                        case SoldarelHotSpotManagerState.Active:
                            anim.clip = activeClip;
                            anim.Play (activeClip.name);
                            anim [activeClip.name].enabled = true;
                            anim [activeClip.name].weight = 1f;
                            anim [inactiveClip.name].enabled = false;
                            anim [inactiveClip.name].weight = 0f;
                            break;
                        case SoldarelHotSpotManagerState.Inactive:
                            anim.clip = inactiveClip;
                            anim.Play (inactiveClip.name);
                            anim [inactiveClip.name].enabled = true;
                            anim [inactiveClip.name].weight = 1f;
                            anim [activeClip.name].enabled = false;
                            anim [activeClip.name].weight = 0f;
                            break;
                    }
                } else {
                    Debug.Log(gameObject.name + " - (anim[activeClip.name] == null || anim[inactiveClip.name] == null)");
                }
            }

            lastState = state;
        }
    }
}
