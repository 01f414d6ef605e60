/*
 * A serializable holder for one language id, with an empty constructor.
 */
using System;

[Serializable]
public class SupportedLanguage
{
	#region Public Variables
	public string id;
	#endregion

	#region Constructors
	public SupportedLanguage()
	{
		
	}
	#endregion
}
