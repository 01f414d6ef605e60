using System;
using UnityEngine;

/// <summary>
/// One cross-fade of an AnimationCrossFadeByLayerChangeStruct: at animation time position the view
/// fades over length seconds from the layers of the phase that ends there (layerMaskFrom) to the
/// layers of the phase that starts there (layerMaskTo). getMasks asks AnimationCrossFadeManager to
/// read the two masks from the AnimationLayerChange phases.
/// </summary>
[Serializable]
public class AnimationCrossFadeLayerChangeSegment
{
	public float length;
	public float position;
	public bool getMasks;
	public LayerMask layerMaskFrom;
	public LayerMask layerMaskTo;

	public AnimationCrossFadeLayerChangeSegment(float _length, float _position)
	{
		length = _length;
		position = _position;
	}
}
