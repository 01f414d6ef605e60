/*
 * Serializable holder that pairs a legacy Animation component with a default clip and four outcome
 * clips, so Unity can show and save them as one group in the Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


[System.Serializable]
public class Animations
{
    public Animation animatingObject;
    public AnimationClip defaultClip;

    public AnimationClip rightClip;
    public AnimationClip wrongClip;
    public AnimationClip perfectClip;
    public AnimationClip verybadClip;
}
