/*
 * Turns a category image into a rotating prism when play starts. Awake clones the rotating plane
 * prototype from the manager's settings and parents it here. It hands the clone this image's text,
 * background and image plane, then hides the originals. Later text changes and title setup go to
 * the prism's copies when a prism exists, and otherwise to the category's own text.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using LitJson;

[Serializable]
[ExecuteInEditMode]
public class Menu3DImageCategory : Menu3DImageBase
{
	public Renderer backgroundPlane;
	
	private Menu3DImageCategoryRotatingPlane rotatingPlane		= null;

	public override void Awake()
	{
		base.Awake();
		
		if(Application.isPlaying)
		{
			CreateRotatingPlane();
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

	public override void SetManager(Menu3DManager _manager)
	{
		manager		= _manager;
	}
	
	public override void UpdateText3D()
	{
		base.UpdateText3D();
		
		if(rotatingPlane)
		{
			UpdateText3D(rotatingPlane.GetText3Ds());
		}
	}
	
	public override void SetText(string text)
	{
		base.SetText(text);
		
		if(rotatingPlane)
		{
			rotatingPlane.SetText(text);
		}
	}
	
	/// <summary>
	/// Without a rotating plane, the category's own text is shown instead, so titles appear either
	/// way.
	/// </summary>
	public virtual void InitTitles()
	{
		if(rotatingPlane)
		{
			rotatingPlane.InitTitles();
		}
		else if(text3D)
		{
			text3D.UpdateFont();
			text3D.SetActive(true, true);
		}
	}
	
	public virtual void ResetCategory()
	{
		if(rotatingPlane)
		{
			rotatingPlane.ResetAnimation();
		}
	}
	
	/// <summary>
	/// Does nothing when no manager is set, so the manager must be assigned before Awake runs for
	/// the prism to appear. The image plane first takes the prototype category's local position and
	/// scale, so the clones made from it match that layout.
	/// </summary>
	public virtual void CreateRotatingPlane()
	{
		if(manager)
		{
			if(imagePlane != null && manager.data.settings.imageCategoryPrototype != null && manager.data.settings.imageCategoryPrototype.imagePlane != null)
			{
				imagePlane.transform.localPosition	= manager.data.settings.imageCategoryPrototype.imagePlane.transform.localPosition;
				imagePlane.transform.localScale		= manager.data.settings.imageCategoryPrototype.imagePlane.transform.localScale;
			}
			
			if(manager.data.settings.rotatingPlanePrototype)
			{
				rotatingPlane	= Instantiate(manager.data.settings.rotatingPlanePrototype);
				
				manager.SetLayer(rotatingPlane.gameObject, gameObject.layer);
				
				rotatingPlane.gameObject.layer 	= gameObject.layer;
				rotatingPlane.gameObject.name 	= "rotatingPlane_" + name;
				
				
				MoveUnder(transform, rotatingPlane.transform);
				
				if(text3D)
				{
					if(text3DBound)
					{
						text3DBound.transform.parent	= text3D.transform.parent;
					}
					
					rotatingPlane.AddText3D(text3D);
				}
				
				if(backgroundPlane)
				{
					rotatingPlane.SetBackground(backgroundPlane);
				}
			
				if(imagePlane)
				{
					rotatingPlane.AddImage(imagePlane);
					
					text3D.gameObject.SetActive(false);
					imagePlane.transform.parent.gameObject.SetActive(false);
				}
				
				// Categories on a wall other than the main wall get direction -1. The rotating
				// plane uses direction as its animation speed, so their clip plays backwards.
				if(row && row.wall && manager.mainWall != row.wall)
				{
					rotatingPlane.direction = -1;
				}
			}
		}
	}
	
	
	/// <summary>
	/// Resets the local transform so the child sits at the parent's origin, unrotated and at unit
	/// scale.
	/// </summary>
	public virtual void MoveUnder(Transform parent, Transform child)
	{
		child.parent			= parent;
		child.localPosition		= Vector3.zero;
		child.localRotation		= Quaternion.identity;
		child.localScale		= Vector3.one;
	}
}
