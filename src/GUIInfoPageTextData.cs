/*
 * Tracks the current info entry and a list of per-info text data keyed by id. SetInfo picks or
 * copies the current entry, then registers a copy of the given struct. AddInfoStructData appends
 * only ids not yet listed, and SetHtmlBlocks passes the blocks to the entry with a matching id.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class GUIInfoPageTextData : GUIPageTextData
{
	public InfoStruct currentInfo = null;
	public GUIInfoPageTextInfoStructData[] infoStructData = new GUIInfoPageTextInfoStructData[0];
	
	public GUIInfoPageTextData() 
	{
	}
	
	public virtual void SetInfo(InfoStruct infoStruct)
	{
		if (currentInfo == null)
		{
			currentInfo = new InfoStruct(infoStruct);
		}
		else
		{
			int i = 0;
			bool finded = false;
			for (i = 0; i < infoStructData.Length; i++)
			{
				// When an entry with this id exists, the current info becomes that stored struct,
				// and only its label text is refreshed from the argument.
				if (infoStruct.id == infoStructData[i].infoStruct.id)
				{
					finded = true;
					currentInfo = infoStructData[i].infoStruct;
					currentInfo.label.SetText(infoStruct.label.GetText());
					break;
				}
			}
			
			if (!finded)
			{
				currentInfo = new InfoStruct(infoStruct);
				currentInfo.id = infoStruct.id;
				currentInfo.label.SetText(infoStruct.label.GetText());
			}
		}
		
		AddInfoStructData (new InfoStruct(infoStruct));
	}
	
	public virtual GUIInfoPageTextInfoStructData GetInfoStructData(InfoStruct infoStruct)
	{
		for (int i = 0; i < infoStructData.Length; i++)
		{
			// Compares by reference. A struct not held here falls through to AddInfoStructData,
			// which returns any existing entry with the same id before adding a copy.
			if (infoStructData[i].infoStruct == infoStruct)
			{
				return infoStructData[i];
			}
		}
		
		return AddInfoStructData(new InfoStruct(infoStruct));
	}
	
	public virtual GUIInfoPageTextInfoStructData AddInfoStructData(InfoStruct infoStruct)
	{
		int i = 0;
		
		for (i = 0; i < infoStructData.Length; i++)
		{
			if (infoStructData[i].infoStruct.id == infoStruct.id)
			{
				return infoStructData[i];
			}
		}
		
		GUIInfoPageTextInfoStructData newInfoStructData = new GUIInfoPageTextInfoStructData(infoStruct);
		infoStructData = infoStructData.Concat(new GUIInfoPageTextInfoStructData[] {newInfoStructData}).ToArray();
		
		
		return newInfoStructData;
	}
	
	public virtual void SetHtmlBlocks(InfoStruct infoStruct, HTMLBlock[] htmlBlocks)
	{
		int i = 0;
		
		for (i = 0; i < infoStructData.Length; i++)
		{
			if (infoStructData[i].infoStruct.id == infoStruct.id)
			{
				infoStructData[i].SetHtmlBlocks(htmlBlocks);
				
				return;
			}
		}
	}
}
