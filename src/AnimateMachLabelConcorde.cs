/*
 * Shows the animated number, rounded to two decimals, after a localized label in a kText2D while
 * the kAnimationPlayer found at Awake is enabled. The label comes from the text's XML indices on
 * OnReady and language change.
 */
using UnityEngine;

[System.Serializable()]
public class AnimateMachLabelConcorde : MonoBehaviour
{
	[HideInInspector()]
	public string additionalProperties;

	//text
	public kText2D text;
	
	//label
	string label = "";
	
	public float number = 0;

	//anim player
	kAnimationPlayer player;

	public virtual void Awake()
	{
		if(text != false)
		{
			text.loadFromDataFile = false;
			text.ignoreRightToLeft = true;
		}
		
		// Takes one active kAnimationPlayer in the scene; if none exists, Update shows nothing.
		player = Object.FindObjectOfType(typeof(kAnimationPlayer)) as kAnimationPlayer;
	}

	// Update is called once per frame
	public virtual void Update ()
	{
		if(player != false && player.enabled == true)
		{
		
		//count with 2 digits
		var s1 = "" + (Mathf.Round(number * 100) / 100);
		// The string uses the current culture's float format; "1" becomes "1.00" and "1.5" becomes
		// "1.50".
		if(s1.Length < 2)
		{
			s1 += ".00";
		}
		else if(s1.Length < 3)
		{
			s1 += "00";
		}
		else if(s1.Length < 4)
		{
			s1 += "0";
		}
		
		if(text != false)
		{
			if(k.data.IsRightToLeft() == true)
			{
				text.SetText(kConverter.TextToRTL(s1) + " " + label);
			}
			else
			{
				text.SetText(label + " " + s1);
			}
		}
		
		}
	}


	public virtual void OnLanguageChanged()
	{
		label = k.textManager.GetTextData(kData.language.dataXML, text.xmlParentIndex, text.xmlChildIndex).text;
	}
	
	public virtual void OnReady()
	{
		label = k.textManager.GetTextData(kData.language.dataXML, text.xmlParentIndex, text.xmlChildIndex).text;
	}
}
