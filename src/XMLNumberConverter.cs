/*
 * Once language data is available, walks the whole XML tree a single time and rewrites every
 * attribute named in articulatedAttributeNames, grouping its characters in threes from the right
 * with spaces.
 */
using UnityEngine;
using System;

[System.Serializable]
public class XMLNumberConverter : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public string[] articulatedAttributeNames = new string[]{  };

	protected bool numbersArticulated = false;

	public virtual void Update()
	{	
		if (k.data && kData.language != null && kData.language.dataXML != null)
		{
			if (!numbersArticulated)
			{
				ArticulateNumbers(kData.language.dataXML);
				// Set after the first pass so the values are not regrouped every frame.
				numbersArticulated = true;
			}
		}
	}

	/// <summary>
	/// Strips spaces, then rebuilds the string from the right, putting a space before every fourth
	/// character: "1234567" becomes "1 234 567", and "123" stays "123". Any text is grouped this
	/// way, whether or not it is made of digits.
	/// </summary>
	public virtual string ArticulateNumber(string number)
	{
		int i = 0;

		string[] numberSplit = number.Split(" "[0]);
		number = "";
		for (i = 0; i < numberSplit.Length; i++)
		{
			number = number + numberSplit[i];
		}
		
		if (number.IndexOf(" ") == -1)
		{
			string returnNumber = "";
			int n = 0;
			for (i = number.Length - 1; i >= 0; i--)
			{
				if (n == 3)
				{
					returnNumber = number[i].ToString() + " " + returnNumber;
					n = 0;
				}
				else
				{
					returnNumber = number[i].ToString() + returnNumber;
				}
				n++;
			}
			return returnNumber;
		}
		
		return number;
	}
	
	public virtual void ArticulateNumbers(XMLNode node)
	{
		int i = 0;
		
		foreach(string attributeName in node.attributeNames)
		{
			if(IsStringInArray(attributeName, this.articulatedAttributeNames))
			{
				node.attributes[attributeName] = ArticulateNumber(node.attributes[attributeName]);
			}
		}
		
		for(i = 0; i < node.children.Length; i++)
		{
			ArticulateNumbers(node.children[i]);
		}
	}

	public virtual bool IsStringInArray(string s, string[] array)
	{
		foreach(string item in array)
		{
			if (item == s)
			{
				return true;
			}
		}
		return false;
	}
}
