/*
 * Formats the animated time to decimalPrecision decimals and writes it, wrapped in the matching
 * prefix and postfix texts, directly into each numberText label, copying the prefix's hint when it
 * differs. Only indices present in all three arrays are used.
 */
using UnityEngine;

[System.Serializable()]
public class AnimatedTimeDisplayMuholdasNavigacio : MonoBehaviour
{
	[HideInInspector()]
	public string additionalProperties;

	public int decimalPrecision = 4;
	
	public float time = 0;

	public kText2D[] numberText = new kText2D[0];
	public kText2D[] prefixText = new kText2D[0];
	public kText2D[] postfixText = new kText2D[0];
	
	private bool updateTexts = true;
	private string textToSet = "";

	// Update is called once per frame
	public virtual void Update ()
	{
		int i = 0;
	
		var roundingFactor = Mathf.Pow(10, decimalPrecision);
		var s1 = (Mathf.Round(time * roundingFactor) / roundingFactor).ToString(System.Globalization.CultureInfo.InvariantCulture);
		var intIndex = s1.IndexOf(".");
		if(intIndex == -1)
		{
			s1 += ".";
			intIndex = s1.IndexOf(".");
		}
		if(intIndex > -1)
		{
			// Pads until decimalPrecision digits follow the point: with 4, 2.5 becomes "2.5000"
			// and 3 becomes "3.0000".
			while(s1.Length - intIndex <= decimalPrecision)
			{
				s1 += "0";
			}
		}
		
		for(i = 0; i < numberText.Length && i < prefixText.Length && i < postfixText.Length; i++)
		{
			if(numberText[i] != false)
			{
				var s2 = s1;
			
				if(postfixText[i] != false && prefixText[i] != false)
				{
					s2 = prefixText[i].GetText() + s2 + postfixText[i].GetText();
				}
			
				if(updateTexts == true)
				{
					// Text, raw text and wrapped data are set on the label directly instead of
					// through SetText.
					numberText[i].label.text = s2;
					numberText[i].label.rawText = s2;
					numberText[i].label.wrappedTextData = new GUIWrappedTextData[0];
					numberText[i].label.SetRTLUpdated();
					if(prefixText[i] != false && prefixText[i].GetHint() != numberText[i].GetHint())
					{
						numberText[i].SetHint(prefixText[i].GetHint());
					}
				}
			}
		}
	
	}
	
	/// <summary>
	/// After a language change each number text is reset and given its prefix's hint again; the
	/// next Update writes the number back.
	/// </summary>
	public virtual void OnLanguageChanged(object[] _params)
	{
		int i = 0;
		for(i = 0; i < numberText.Length && i < prefixText.Length && i < postfixText.Length; i++)
		{
			numberText[i].SetText(textToSet);
			if(prefixText[i] != false)
			{
				numberText[i].SetHint(prefixText[i].GetHint());
			}
		}
	}
}
