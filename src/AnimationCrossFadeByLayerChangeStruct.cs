/*
 * Builds a list of layer-change segments from an AnimationLayerChange, one per phase, each created
 * with that phase's end time and flagged to get masks. Update does this once, the first time a
 * layer change is assigned while no segments exist.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Xml.Serialization;



[Serializable()]
public class AnimationCrossFadeByLayerChangeStruct
{
    public AnimationLayerChange animLayerChange;
    public bool createViewFadeClip = false;

    private AnimationLayerChange lastAnimLayerChange;

    public AnimationCrossFadeLayerChangeSegment[] layerChangeSegments = new AnimationCrossFadeLayerChangeSegment[0];

    public virtual void GetSegments()
    {
        int j = 0;

        layerChangeSegments = new AnimationCrossFadeLayerChangeSegment[0];

        for (j = 0; j < animLayerChange.phases.Length; j++)
        {
            layerChangeSegments = layerChangeSegments.Concat(new AnimationCrossFadeLayerChangeSegment[] { new AnimationCrossFadeLayerChangeSegment(1, animLayerChange.phases[j].endTime) }).ToArray();
        }

        for (j = 0; j < layerChangeSegments.Length; j++)
        {
            layerChangeSegments[j].getMasks = true;
        }
    }

    public virtual void Update()
    {
        // lastAnimLayerChange is set only after building, so later calls skip this; if segments
        // already exist, it stays null and nothing is rebuilt.
        if (animLayerChange != null && lastAnimLayerChange == null)
        {
            if (layerChangeSegments.Length == 0)
            {
                GetSegments();
                lastAnimLayerChange = animLayerChange;
            }
        }
    }

}
