/*
 * Serializable data class that holds only a name and declares no methods.
 */
using System;
[Serializable]
public class LogicTangramCombinationData
{
	public string name;

	#region Methods
	#endregion Methods  
}
