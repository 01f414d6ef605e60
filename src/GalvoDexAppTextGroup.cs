/*
 * Pairs a text group type with a size; the constructor leaves the mobile and tablet preset sizes
 * at zero.
 */
using System;

[Serializable]
public class GalvoDexAppTextGroup
{
	#region Public Variables
	public TextGroup type;
	public int size;
	public int predefinedSizeOnMobile;
	public int predefinedSizeOnTablet;
	#endregion

	#region Constructors
	public GalvoDexAppTextGroup(TextGroup _t, int _s)
	{
		type = _t;
		size = _s;
	}
	#endregion
}
