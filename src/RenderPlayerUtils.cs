/*
 * Static helper that returns the Telrilia mode flag reported by the RenderPlayer.renderPlayer
 * instance, so callers need no reference to it.
 */
using UnityEngine;

/////////////////////////////////////////////////////////////////////////////////////////
[System.Serializable]
public class RenderPlayerUtils : MonoBehaviour
{

	[HideInInspector] public string additionalProperties;

	public static bool IsRunningInTelrilia()
	{
		return RenderPlayer.renderPlayer.GetTelriliaMode();
	}//End of IsRunningInTelrilia

}//End of class RenderPlayerUtils
