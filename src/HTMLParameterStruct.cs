/*
 * Serializable name and value pair for one HTML tag parameter.
 */
using UnityEngine;
using System;

[Serializable]
public class HTMLParameterStruct {

	/* serialized */
	public string name;
	public string value;
	
	/* class */
	public HTMLParameterStruct ()
	{
	} 
}
