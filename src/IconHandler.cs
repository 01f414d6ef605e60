/*
 * Handles one selectable atom-container icon. Each frame it reads its name from the loaded
 * language XML and keeps a display label, right-to-left when needed. A mouse press over its
 * texture or text sets the logic's selectedTypeID and requests speech for the name.
 */
using UnityEngine;
using System;

[System.Serializable]
public class IconHandler : MonoBehaviour {

	[HideInInspector]
	public string additionalProperties;


	public int 			atomContainerTypeID;

	[HideInInspector]
	public ChemGame 	logic;

	public Color 		color;
	public string 		label;
	public Rect 		textRect;
	private GUITextData labelGUITextData		= new GUITextData();
	public bool 		visible					= true;

	public string 		rawText					= "";

	public virtual void OnGUI()
	{
		
		if(GetComponent<GUITexture>() && GetComponent<GUIText>() && logic && visible)
		{
			Rect r1 = GetComponent<GUITexture>().GetScreenRect();
			// GetScreenRect measures from the bottom, so y is flipped into the top-down space of
			// Event.mousePosition; for example, height 100 at y 50 on a 600-pixel screen becomes y
			// 450.
			Rect r1g = new Rect(r1.x,Screen.height - r1.y - r1.height,r1.width,r1.height);
			Rect r2 = GetComponent<GUIText>().GetScreenRect();
			Rect r2g = new Rect(r2.x,Screen.height - r2.y - r2.height,r2.width,r2.height);
			
			if(Event.current.type == EventType.MouseDown)
			{
				if(r1g.Contains(Event.current.mousePosition) || r2g.Contains(Event.current.mousePosition))
				{
					
					logic.selectedTypeID = atomContainerTypeID;
					
					// adjust sub/sup scripts
					string rawRawText = rawText;
					// Text from the first '(' on is upper-cased and spaced per character before
					// speech, so "Water (h2o)" becomes "Water ( H 2 O ) ".
					string[] split = rawRawText.Split(new char[]{'('});
					if(split.Length > 1)
					{
						string tempString = split[0];
						string tempString2 = "("+split[1].ToUpper();
						string lastString = "";
						for(int j = 0; j < tempString2.Length; j++)
						{
							lastString += tempString2[j]+" ";
						}
						rawRawText = tempString + lastString;
					}
					
					k.textToSpeech.GetSpeechByType(rawRawText, GetType().ToString());
				}
			}
		}
	}
	
	public virtual void Update()
	{
		if(kData.language.dataXML != null)
		{
			// The name is child 3 + atomContainerTypeID of the XML child chosen by
			// logic.XMLChildNum; the label and text data are rebuilt only when the name changes.
			if(rawText != kData.language.dataXML.children[logic.XMLChildNum].children[3+atomContainerTypeID].attributes["name"])
			{
				rawText = kData.language.dataXML.children[logic.XMLChildNum].children[3+atomContainerTypeID].attributes["name"];
				
				if(k.data.IsRightToLeft())
				{
					label = kConverter.TextToRTL(rawText,GetType().Name+rawText);
				}else{
					label = rawText;
				}
				labelGUITextData.SetNewText(rawText);
			}
			
			// textRect is measured in bold, then the original font style is restored.
			FontStyle temp = GetComponent<GUIText>().fontStyle;
			GetComponent<GUIText>().fontStyle = FontStyle.Bold;
			textRect = GetComponent<GUIText>().GetScreenRect();
			GetComponent<GUIText>().fontStyle = temp;
		}
	}
	
	public Texture GetIconTexture()
	{
		return GetComponent<GUITexture>().texture;
	}
	
	public GUITextData GetLabelGUITextData()
	{
		return labelGUITextData;
	}
	
}
