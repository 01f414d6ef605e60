/*
 * Holds the faces of a rotating prism and drives the prism's animation. Each face has a pivot that
 * carries a copy of a category's text and image. AddText3D and AddImage fill every slot from one
 * source object, and SetText and InitTitles pass their work on to each slot's text. ResetAnimation
 * rewinds the clip and holds it, and UpdateAnimation restarts it after a delay.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// One face of the prism, whose text and image are placed under pivot.
/// </summary>
[Serializable]
public class Menu3DImageCategoryRotatingPlaneData
{
	public Transform								pivot;
	public kText3D									text3D;
	public Renderer									imagePlane;
}

[Serializable]
[ExecuteInEditMode]
public class Menu3DImageCategoryRotatingPlane : MonoBehaviour
{
	[HideInInspector]
	public string											additionalProperties;
	
	public Transform										pivot;
	public Renderer											prism;
	public Animation										anim;
	public int												direction			= 1;
	public float											resetDelay			= 2.0f;
	
	public Menu3DImageCategoryRotatingPlaneData[]			planeData			= new Menu3DImageCategoryRotatingPlaneData[0];
	
	/// <summary>
	/// Time at which a held animation restarts; 0 means no restart is pending.
	/// </summary>
	private float											animationStartTime	= 0.0f;
	
	public virtual void Start()
	{
		if(Application.isPlaying && anim && anim.clip)
		{
			anim[anim.clip.name].speed	= direction;
			anim.Play();
		}
	}
	
	public virtual void Update()
	{
		if(Application.isPlaying)
		{
			UpdateAnimation();
		}
	}
	
	/// <summary>
	/// Returns one entry per slot in slot order, with a null entry for a slot that has no text.
	/// </summary>
	public virtual kText3D[] GetText3Ds()
	{
		int						i			= 0;
		kText3D[]				result		= new kText3D[0];
		
		for(i = 0; i < planeData.Length; i++)
		{
			result					= result.Concat(new kText3D[] { planeData[i].text3D }).ToArray();
		}
		
		return result;
	}

	/// <summary>
	/// Example: a reset at time 10 with resetDelay 2 restarts the clip from its start at time 12,
	/// with its speed set back to direction.
	/// </summary>
	public virtual void UpdateAnimation()
	{
		if(anim && animationStartTime > 0.0f && Time.time > animationStartTime)
		{
			
			anim[anim.clip.name].time		= 0.0f;
			anim[anim.clip.name].speed		= direction;
			animationStartTime				= 0.0f;
		}
	}
	
	/// <summary>
	/// Rewinds the clip and sets its speed to 0, so it holds its first frame until UpdateAnimation
	/// restarts it.
	/// </summary>
	public virtual void ResetAnimation()
	{
		if(anim)
		{
			animationStartTime						= Time.time + resetDelay;
			
			anim[anim.clip.name].time				= 0.0f;
			anim[anim.clip.name].speed				= 0.0f;
		}
	}
	
	public virtual void SetText(string text)
	{
		int						i			= 0;
		
		for(i = 0; i < planeData.Length; i++)
		{
			planeData[i].text3D.SetText(text);
		}
	}
	
	public virtual void InitTitles()
	{
		int						i			= 0;
		
		for(i = 0; i < planeData.Length; i++)
		{
			if(planeData[i].text3D)
			{
				planeData[i].text3D.UpdateFont();
				planeData[i].text3D.SetActive(true, true);
			}
		}
	}
	
	public virtual void SetBackground(Renderer backgroundPlane)
	{
		int						i			= 0;
		
		if(prism)
		{
			// While playing, renderer.materials gives per-renderer material instances, so the
			// texture change stays on this prism. In the editor the shared materials are written
			// instead.
			if(Application.isPlaying)
			{
				for(i = 0; i < prism.materials.Length; i++)
				{
					prism.materials[i].mainTexture		= backgroundPlane.material.mainTexture;
				}
				
				return;
			}
			
			for(i = 0; i < prism.sharedMaterials.Length; i++)
			{
				prism.sharedMaterials[i].mainTexture	= backgroundPlane.sharedMaterial.mainTexture;
			}
		}
	}
	
	/// <summary>
	/// Empty slots get a clone of the given image on the same layer, while filled slots only take
	/// its material. Every slot's image is then put under the slot's pivot with the source's local
	/// position, rotation and scale.
	/// </summary>
	public virtual void AddImage(Renderer _imagePlane)
	{
		int						i			= 0;
		Renderer				renderer	= null;
		
		for(i = 0; i < planeData.Length; i++)
		{
			if(planeData[i].imagePlane == null)
			{
				renderer				= Instantiate(_imagePlane);
				renderer.gameObject.layer	= _imagePlane.gameObject.layer;
				
				planeData[i].imagePlane	= renderer;
				
			}
			else if(Application.isPlaying)
			{
				planeData[i].imagePlane.material		= _imagePlane.material;
			}
			else
			{
				planeData[i].imagePlane.sharedMaterial	= _imagePlane.sharedMaterial;
			}
			
			planeData[i].imagePlane.transform.parent 			= planeData[i].pivot;
			planeData[i].imagePlane.transform.localPosition		= _imagePlane.transform.localPosition;
			planeData[i].imagePlane.transform.localRotation		= _imagePlane.transform.localRotation;
			planeData[i].imagePlane.transform.localScale		= _imagePlane.transform.localScale;
		}
	}
	
	/// <summary>
	/// Works like AddImage for the text, except that an existing text is kept unchanged apart from
	/// its placement.
	/// </summary>
	public virtual void AddText3D(kText3D _text3D)
	{
		int						i			= 0;
		kText3D					text3D		= null;
		
		for(i = 0; i < planeData.Length; i++)
		{
			if(planeData[i].text3D == null)
			{
				text3D				= (kText3D)Instantiate(_text3D);
				text3D.gameObject.layer	= _text3D.gameObject.layer;
				
				planeData[i].text3D	= text3D;
				
			}
			
			planeData[i].text3D.transform.parent 			= planeData[i].pivot;
			planeData[i].text3D.transform.localPosition		= _text3D.transform.localPosition;
			planeData[i].text3D.transform.localRotation		= _text3D.transform.localRotation;
			planeData[i].text3D.transform.localScale		= _text3D.transform.localScale;
		}
	}
}
