/*
 * Stores scene state texts under string ids in a ScriptableObject array; AddData inserts or
 * overwrites, and GetData looks up.
 */
using System;
using System.Linq;
using UnityEngine;


[System.Serializable]
public class SerializableSceneStateContainerData
{
	public string	id;
	public string 	text;
	
	public SerializableSceneStateContainerData(string id, string text)
	{
		this.id		= id;
		this.text	= text;
		
	}
}

[System.Serializable]
public class SerializableSceneStateContainer : ScriptableObject
{
	public SerializableSceneStateContainerData[] data = new SerializableSceneStateContainerData[0];
	
	public virtual void AddData(string id, string text)
	{
		int i 			= 0;
		
		bool isNew		= false;
		
		for(i = 0;i < data.Length; i++)
		{
			if(data[i].id == id)
			{
				// Set when an entry with this id exists; every matching entry gets the text, and a
				// new entry is appended only if none matched.
				isNew	= true;
				data[i].text = text;
			}
		}
		
		if(!isNew)
			data	= data.Concat(new SerializableSceneStateContainerData[]{new SerializableSceneStateContainerData(id, text)}).ToArray();
		
	}
	
	public virtual string GetData(string id)
	{
		int i 			= 0;
		
		
		for(i = 0;i < data.Length; i++)
		{
			if(data[i].id == id)
			{
		
				return data[i].text;
			}
		}
		
		return "";
		
	}
}
