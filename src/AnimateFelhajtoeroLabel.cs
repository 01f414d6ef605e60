/*
 * While the assigned player is enabled, shows the animated number rounded to two decimals between
 * a localized label and an "X", and sets animSpeed's clip playback speed to that number. The label
 * is read from the text's XML indices on OnReady and on language change.
 */
using UnityEngine;

[System.Serializable()]
public class AnimateFelhajtoeroLabel : MonoBehaviour
{
	[HideInInspector()]
	public string additionalProperties;

	//text
	public kText2D text;
	
	//label
	string label = "";

	public float number = 0;

	public Animation animSpeed;
	
	public kAnimationPlayer player;

	/// <summary>
	/// Turns off data-file loading and automatic right-to-left handling, so the text shows only
	/// what Update builds, with right-to-left order assembled in Update.
	/// </summary>
	public virtual void Awake()
	{
		if(text != false)
		{
			text.loadFromDataFile = false;
			text.ignoreRightToLeft = true;
		}
	}

	// Update is called once per frame
	public virtual void Update ()
	{
		if(player != false && player.enabled == true)
		{
			//count with 2 digits
			var s1 = (Mathf.Round(number * 100) / 100).ToString(System.Globalization.CultureInfo.InvariantCulture);
			// Invariant culture keeps a dot as separator; padding turns "1" into "1.00", "12" into
			// "12.00" and "1.5" into "1.50".
			if(s1.Length < 2)
			{
				s1 += ".00";
			}
			else if(s1.Length < 3)
			{
				s1 += ".00";
			}
			else if(s1.Length < 4)
			{
				s1 += "0";
			}
		
			if(text != false)
			{
				if(k.data.IsRightToLeft() == true)
				{
					text.SetText("X " + kConverter.TextToRTL(s1) + " " + label);
				}
				else
				{
					text.SetText(label + " " + s1 + " X");
				}
			}
		
			if(animSpeed != false)
			{
				animSpeed[animSpeed.clip.name].speed = number;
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
