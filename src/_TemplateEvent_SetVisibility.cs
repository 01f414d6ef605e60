/*
 * An event that shows, hides or swaps the materials of groups of objects. In play mode, Awake
 * expands each settings entry's objects into allObjectsChildren, which holds the objects and all
 * their descendants, including inactive ones, filtered by the entry's type. For Renderer entries
 * in Set or Reset mode, Awake also stores each renderer's current materials, keyed by hierarchy
 * path. When the event runs, every entry is handled in turn: Show and Hidden toggle active state,
 * renderer enabled or text visibility, Set assigns the configured materials, and Reset restores
 * the stored ones. The lists are built only in Awake, so objects parented under the targets
 * afterwards are not affected.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Xml.Serialization;
using System.Linq;

[Serializable]
public class TemplateEventSetVisibilityGameObjectSettings
{
	
}

[Serializable]
public class TemplateEventSetVisibilityRendererSettings
{
	public Material[] materials = new Material[0];
	[HideInInspector]
	public Hashtable defaultMaterials = new Hashtable();
}

[Serializable]
public class TemplateEventSetVisibilityText2DSettings
{
	
}

[Serializable]
public class TemplateEventSetVisibilityText3DSettings
{
	
}

[Serializable]
public class TemplateEventSetVisibilitySettings
{
	[HideInInspector]
	public string name;
	
	public TemplateEventSetVisibilityType type = TemplateEventSetVisibilityType.GameObject;
	public TemplateEventSetVisibilityMode mode = TemplateEventSetVisibilityMode.Show;

	public GameObject[] objects = new GameObject[0];
	[HideInInspector]
	public GameObject[] allObjectsChildren = new GameObject[0];

	public TemplateEventSetVisibilityRendererSettings rendererSettings = new TemplateEventSetVisibilityRendererSettings();
	public TemplateEventSetVisibilityText2DSettings text2DSettings = new TemplateEventSetVisibilityText2DSettings();
	public TemplateEventSetVisibilityText3DSettings text3DSettings = new TemplateEventSetVisibilityText3DSettings();
}

[Serializable]
[ExecuteInEditMode]
public class TemplateEventSetVisibility : TemplateEvent
{
	public TemplateEventSetVisibilitySettings[] settings = new TemplateEventSetVisibilitySettings[0];

	public override void Awake() 
	{
		base.Awake();
        color = new Color(1f, 0.5f, 1f, 0.5f);

        int i = 0;
        int j = 0;
        
        // Only at play time; an edit-mode Awake leaves the collected lists untouched.
        if(Application.isPlaying)
        {
        	for(i = 0; i < settings.Length; i++)
	        {
	            settings[i].allObjectsChildren = new GameObject[0];

	            for (j = 0; j < settings[i].objects.Length; j++)
	            {
	                if (settings[i].objects[j] != null)
	                {
	                    // Passing true includes inactive descendants, and the target object itself
	                    // is part of the result.
	                    foreach (Transform t in settings[i].objects[j].GetComponentsInChildren<Transform>(true))
	                    {
	                        if (settings[i].type == TemplateEventSetVisibilityType.GameObject)
	                        {
	                            // Concat followed by ToArray copies the whole array for each added
	                            // element, so collecting n objects builds n arrays.
	                            settings[i].allObjectsChildren = Enumerable.Concat<GameObject>(settings[i].allObjectsChildren, new[] { t.gameObject }).ToArray<GameObject>();
	                        }
	                        else if (settings[i].type == TemplateEventSetVisibilityType.Renderer)
	                        {
	                            // For the component-based types, only descendants that carry the
	                            // matching component are kept.
	                            if(t.gameObject.GetComponent<Renderer>())
	                            {
	                                settings[i].allObjectsChildren = Enumerable.Concat<GameObject>(settings[i].allObjectsChildren, new[] { t.gameObject }).ToArray<GameObject>();
	                            }
	                        }
	                        else if (settings[i].type == TemplateEventSetVisibilityType.Text2D)
	                        {
	                            if(t.gameObject.GetComponent<kText2D>())
	                            {
	                                settings[i].allObjectsChildren = Enumerable.Concat<GameObject>(settings[i].allObjectsChildren, new[] { t.gameObject }).ToArray<GameObject>();
	                            }
	                        }
	                        else if (settings[i].type == TemplateEventSetVisibilityType.Text3D)
	                        {
	                            if(t.gameObject.GetComponent<kText3D>())
	                            {
	                                settings[i].allObjectsChildren = Enumerable.Concat<GameObject>(settings[i].allObjectsChildren, new[] { t.gameObject }).ToArray<GameObject>();
	                            }
	                        }
	                    }
	                }
	            }
	            
	            bool validateGameObjects = false;

	            // Default materials are captured only for Renderer entries in Set or Reset mode.
	            // Other entries never fill defaultMaterials.
	            if(settings[i].mode == TemplateEventSetVisibilityMode.Set || settings[i].mode == TemplateEventSetVisibilityMode.Reset)
	            {
	            	if (settings[i].type == TemplateEventSetVisibilityType.Renderer)
                    {
                        validateGameObjects = true;
                    }
	            }
	            
	            if(validateGameObjects)
	            {
	                for (j = 0; j < settings[i].allObjectsChildren.Length; j++)
	                {
	                    if (settings[i].allObjectsChildren[j].GetComponent<Renderer>())
	                    {
	                        // Keyed by path, so two objects with the same path share one entry and
	                        // the later one wins. For example, Lamp under Room is stored as
	                        // "Room/Lamp/".
	                        settings[i].rendererSettings.defaultMaterials[GetObjectPath(settings[i].allObjectsChildren[j])] = settings[i].allObjectsChildren[j].GetComponent<Renderer>().materials;
	                    }
	                }
	            }
	        }
        }
	}
	
	public override void SetName()
	{
		int i = 0;
		int j = 0;

		base.gameObject.name = "[Set Visibility] ";
	
		base.gameObject.name += " " + id;
		
		// details starts with "|", unlike the other events, whose details start empty.
		details = "|";
		
		for(i = 0; i < settings.Length; i++)
		{

			// Entries with no objects are left out of details entirely.
			if(settings[i].objects.Length > 0)
			{
				details += "Set ";
				
				if(settings[i].type == TemplateEventSetVisibilityType.GameObject)
				{
					details += "GameObject";
				}
				else if(settings[i].type == TemplateEventSetVisibilityType.Renderer)
				{
					details += "Renderer";
				}
				else if(settings[i].type == TemplateEventSetVisibilityType.Text2D)
				{
					details += "Text2D";
				}
				else if(settings[i].type == TemplateEventSetVisibilityType.Text3D)
				{
					details += "Text3D";
				}
				
				if(settings[i].mode == TemplateEventSetVisibilityMode.Show)
				{
					details += " Visible ";
				}
				else if(settings[i].mode == TemplateEventSetVisibilityMode.Hidden)
				{
					details += " Hidden ";
				}
				else if(settings[i].mode == TemplateEventSetVisibilityMode.Set)
				{
					details += " Set ";
				}
				else if(settings[i].mode == TemplateEventSetVisibilityMode.Reset)
				{
					details += " Reset ";
				}
				
				details += "|";
				details += "  ";
				
				for(j = 0; j < settings[i].objects.Length; j++)
				{
					if(settings[i].objects[j] != null)
					{
						details += settings[i].objects[j].name;
						
						if(j < settings[i].objects.Length - 1)
						{
							details += " ";
						}
					}
				}
				
				if(i < settings.Length - 1)
				{
					details += "|";
				}
			}
		}
	}
	
	public override void Start()
	{
		base.Start();
	}

    public override void Update()
    {
        base.Update();
    }

	public virtual void SetVisibility()
	{
        int i = 0;

        for(i = 0; i < settings.Length; i++)
        {
	        SetVisibility(i);
        }
	}
	
	public virtual void SetVisibility(int i)
	{
		bool visibility = false;
		
		// Set and Reset go to the content setters; every other mode goes to the visibility
		// setters.
		if(settings[i].mode == TemplateEventSetVisibilityMode.Set || settings[i].mode == TemplateEventSetVisibilityMode.Reset)
		{
			
			if(settings[i].type == TemplateEventSetVisibilityType.GameObject)
	        {
	        	SetGameObjects(settings[i].allObjectsChildren);
	        }
	        else if(settings[i].type == TemplateEventSetVisibilityType.Renderer)
	        {
	        	SetRenderers(settings[i].allObjectsChildren, settings[i].mode, settings[i].rendererSettings);
	        }
	        else if(settings[i].type == TemplateEventSetVisibilityType.Text2D)
	        {
	        	SetText2Ds(settings[i].allObjectsChildren);
	        }
	        else if(settings[i].type == TemplateEventSetVisibilityType.Text3D)
	        {
	        	SetText3Ds(settings[i].allObjectsChildren);
	        }
		}
		else
		{
			// Any mode here other than Show, meaning Hidden, gives false.
			if(settings[i].mode == TemplateEventSetVisibilityMode.Show)
	        {
	        	visibility = true;
	        }
	        else
	        {
	            visibility = false;
	        }
	        
	        if(settings[i].type == TemplateEventSetVisibilityType.GameObject)
	        {
	        	SetGameObjectsVisible(settings[i].allObjectsChildren, visibility);
	        }
	        else if(settings[i].type == TemplateEventSetVisibilityType.Renderer)
	        {
	        	SetRenderersVisible(settings[i].allObjectsChildren, visibility);
	        }
	        else if(settings[i].type == TemplateEventSetVisibilityType.Text2D)
	        {
	        	SetText2DsVisible(settings[i].allObjectsChildren, visibility);
	        }
	        else if(settings[i].type == TemplateEventSetVisibilityType.Text3D)
	        {
	        	SetText3DsVisible(settings[i].allObjectsChildren, visibility);
	        }
        }
        

	}
	
	public virtual void SetGameObjectsVisible(GameObject[] gameObjects, bool visibility)
	{
		int j = 0;
		
        for (j = 0; j < gameObjects.Length; j++)
        {
            // SetActive is called on every collected descendant individually, not only on the top
            // objects.
            gameObjects[j].SetActive(visibility);
        }
	}
	
	public virtual void SetRenderersVisible(GameObject[] gameObjects, bool visibility)
	{
		int j = 0;
		
        for (j = 0; j < gameObjects.Length; j++)
        {
            if(gameObjects[j].GetComponent<Renderer>())
            {
            	gameObjects[j].GetComponent<Renderer>().enabled = visibility;
            }
        }
	}
	
	public virtual void SetText2DsVisible(GameObject[] gameObjects, bool visibility)
	{
		int i = 0;
		int j = 0;
		
		for (i = 0; i < gameObjects.Length; i++)
        {
            kText2D text2D = gameObjects[i].GetComponent<kText2D>();
            
            if(text2D)
            {
	            text2D.SetVisible(visibility);
	            
	            // The text's lines are switched along with it, and null line slots are skipped.
	            for(j = 0; j < text2D.lines.Length; j++)
	            {
	            	if(text2D.lines[j])
	            	{
	            		text2D.lines[j].SetVisible(visibility);
	            	}
	            }
	        }
        }
	}
	
	public virtual void SetText3DsVisible(GameObject[] gameObjects, bool visibility)
	{
		int j = 0;
		
        for (j = 0; j < gameObjects.Length; j++)
        {
            if(gameObjects[j].GetComponent<kText3D>())
            {
            	gameObjects[j].GetComponent<kText3D>().SetVisible(visibility);
            }
        }
	}
	
	/// <summary>
	/// Empty here, so Set and Reset on GameObject entries do nothing unless a subclass overrides
	/// this method.
	/// </summary>
	public virtual void SetGameObjects(GameObject[] gameObjects)
	{
		
	}
	
	public virtual void SetRenderers(GameObject[] gameObjects, TemplateEventSetVisibilityMode mode, TemplateEventSetVisibilityRendererSettings rendererSettings)
	{
        int j = 0;
        
        for (j = 0; j < gameObjects.Length; j++)
        {
            // Objects that carry kText3D are skipped even if they have a renderer, so their
            // materials are never replaced.
            if (gameObjects[j].GetComponent<Renderer>() && gameObjects[j].GetComponent<kText3D>() == null)
            {
                // Set with an empty materials array leaves the renderers unchanged.
                if(mode == TemplateEventSetVisibilityMode.Set && rendererSettings.materials.Length > 0)
                {
                    gameObjects[j].GetComponent<Renderer>().materials = rendererSettings.materials;
                }
                if(mode == TemplateEventSetVisibilityMode.Reset)
                {
                    // The path must match the one captured in Awake. Renaming or reparenting an
                    // object changes its key.
                    gameObjects[j].GetComponent<Renderer>().materials = rendererSettings.defaultMaterials[GetObjectPath(gameObjects[j])] as Material[];
                }
            }
        }
	}
	
	/// <summary>
	/// Like SetGameObjects, these are empty hooks, so Set and Reset for text entries have no effect
	/// here.
	/// </summary>
	public virtual void SetText2Ds(GameObject[] gameObjects)
	{
		
	}
	
	public virtual void SetText3Ds(GameObject[] gameObjects)
	{
		
	}
	
	public override void StartEventSpecific(object[] _params)
	{
		RegisterEventStart();
		
		SetVisibility();

        RegisterEventEnd();
	}

    /// <summary>
    /// Builds a path from the root down, with a trailing slash. The loop climbs parents until it
    /// reaches the root, whose parent is null. For example, Lamp under Room gives "Room/Lamp/".
    /// </summary>
    public virtual String GetObjectPath(GameObject go)
    {
        Transform t = go.transform;
        string path = "";

        while (t)
        {
            path = t.name + "/" + path;
            t = t.parent;
        }

        return path;
    }
}
