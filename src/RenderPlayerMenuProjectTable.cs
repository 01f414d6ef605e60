/*
 * Maps project id strings to positions. Either serializedData's project list or the local projects
 * array is used, with serializedData taking precedence. Start builds a Hashtable from id to index,
 * and GetProjectIndex reads it, rebuilding it on a miss. With no serialized data, an unknown id is
 * appended to the local array and gets the new last index. A Serialize checkbox hands this
 * component to the data manager once.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

[System.Serializable]
public class RenderPlayerMenuProjectTable : MonoBehaviour
{

	[HideInInspector]
	public string additionalProperties;

	public string[] projects = new string[0];

	public SerializableRenderPlayerMenuProjectTable serializedData;

	public bool serialize;

	protected RenderPlayerMenuDataManager renderPlayerMenuDataManager;

	/// <summary>
	/// Id to index, rebuilt by InitSearchTable; entries added by GetProjectIndex's append branch
	/// are not stored here.
	/// </summary>
	protected Hashtable indexTable = new Hashtable();

	protected int indexTableSize = 0;

	public virtual void Awake()
	{
		if(renderPlayerMenuDataManager == null)
		{
			GetRenderPlayerMenuDataManager();
		}
	}

	public virtual void Start()
	{
		InitSearchTable();
	}

	public virtual void Update()
	{
		if(serialize)
		{
			Serialize();
			serialize = false;
		}
	}

	public virtual void GetRenderPlayerMenuDataManager()
	{
		renderPlayerMenuDataManager = FindObjectOfType<RenderPlayerMenuDataManager>();
	}

	public virtual void Serialize()
	{
		if(renderPlayerMenuDataManager == null)
		{
			GetRenderPlayerMenuDataManager();
		}
		if(renderPlayerMenuDataManager)
		{
			renderPlayerMenuDataManager.DoSerializeObject(this);
		}
	}

	public virtual void InitSearchTable()
	{
		int i;
		// For duplicate ids the later index overwrites the earlier one, so indexTableSize counts
		// distinct ids and can be less than the list length.
		indexTable.Clear();
		if(serializedData != null)
		{
			for(i = 0; i < serializedData.projects.Length; i++)
			{
				if(!indexTable.Contains(serializedData.projects[i]))
				{
					indexTable.Add(serializedData.projects[i], i);
				}
				else
				{
					indexTable[serializedData.projects[i]] = i;
				}
			}
		}
		else
		{
			for(i = 0; i < projects.Length; i++)
			{
				if(!indexTable.Contains(projects[i]))
				{
					indexTable.Add(projects[i], i);
				}
				else
				{
					indexTable[projects[i]] = i;
				}
			}
		}
		indexTableSize = indexTable.Count;
	}

	public virtual string GetProjectByIndex(int index)
	{
		if(serializedData != null)
		{
			return serializedData.projects[index];
		}
		else
		{
			return projects[index];
		}
	}

	public virtual int GetProjectsLength()
	{
		if(serializedData != null)
		{
			return serializedData.projects.Length;
		}
		else
		{
			return projects.Length;
		}
	}

	/// <summary>
	/// On a miss the table is rebuilt once before falling back. Serialized data then answers the
	/// query itself. Otherwise a linear scan runs, and a new id is appended, e.g. with 3 entries it
	/// becomes index 3; since the table is not updated, the next lookup of that id rebuilds again.
	/// </summary>
	public virtual int GetProjectIndex(string project)
	{
		if(!indexTable.Contains(project))
		{
			InitSearchTable();
		}
		if(indexTable.Contains(project))
		{
			return System.Convert.ToInt32(indexTable[project]);
		}
		else
		{
			if(serializedData != null)
			{
				return serializedData.GetProjectIndex(project);
			}
			for(int i = 0; i < projects.Length; i++)
			{
				if(projects[i] == project)
				{
					return i;
				}
			}
			projects = projects.Concat(new string[]{project}).ToArray();
			return projects.Length - 1;
		}
	}
}
