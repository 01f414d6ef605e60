using System;
using UnityEngine;


/// <summary>
///		Line Base display.
/// </summary>
[Serializable]
[AddComponentMenu ( "Teltatix Assets NG/Text Elements/Line/LineBase" )]
public class kLineBase : kAsset
{
	/// <summary>
	///		Displayed Line object.
	/// </summary>
	public kLine							line;

	// Draw editor only debug shapes
	public virtual void OnDrawGizmos ()
	{
		// Editor gizmo icon only; it does not affect rendering.
		Gizmos.DrawIcon ( transform.position, "Gizmo Line Base Object" );
	}

	// Draw editor only debug shapes
	public virtual void OnDrawGizmosSelected ()
	{
		// Draws a black line to the linked kLine while this object is selected in the editor.
		if ( line )
		{
			Gizmos.color  =  new Color ( 0, 0, 0 );
			Gizmos.DrawLine ( transform.position,  line.gameObject.transform.position );
		}
	}
}
