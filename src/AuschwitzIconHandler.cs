/*
 * Spins its object about its local up axis while rotating is set, and shows or hides it either at
 * once or by a material-swap fade. SetVisible picks the fade path only when a transparent material
 * is assigned; otherwise it toggles the renderer directly. FadeIn and FadeOut swap in the
 * transparent material, record the start alpha and target, and set fadingState. Update then calls
 * UpdateFade every frame until fadeTime reaches 1. At that point the material captured in Awake is
 * put back and the renderer and collider are left on or off.
 */
using System;

[System.Serializable]
public class AuschwitzIconHandler : UnityEngine.MonoBehaviour
{
	[UnityEngine.HideInInspector]
	public string additionalProperties;
	public UnityEngine.Material transparentMaterial;
	public UnityEngine.Material baseMaterial;
	public IconHandlerFadingState fadingState;
	public float fadeSpeed = 1;
	public float desiredAlpha = 1;
	public float fadeTime = 1;
	public float baseAlpha;
	public bool rotating = true;
	public float ALPHA_MAX = 1;
	
	public virtual void  Awake ()
	{
		// The material captured here is what UpdateFade restores once a fade finishes.
		if(GetComponent<UnityEngine.Renderer>() && GetComponent<UnityEngine.Renderer>().material)
		{
			baseMaterial = GetComponent<UnityEngine.Renderer>().material;
		}
	}
	
	public virtual void  Update ()
	{
		if(rotating)
		{
			// 100 degrees per second, scaled by frame time so the spin speed does not depend on
			// frame rate.
			transform.Rotate(UnityEngine.Vector3.up * UnityEngine.Time.deltaTime * 100);
		}
		
		if(fadingState != IconHandlerFadingState.None)
		{
			UpdateFade();
		}
	}
	
	public virtual void  SetVisible ( object[]  _params)
	{
		// The first element goes through Convert.ToBoolean, so an int 1 gives true; an empty array
		// throws.
		bool _visible = System.Convert.ToBoolean(_params[0]);
		
		SetVisible(_visible);
	}
	
	public virtual void  SetVisible ( bool  visible)
	{
		if(GetComponent<UnityEngine.Renderer>())
		{
			// With no transparent material there is nothing to fade through, so visibility changes
			// instantly.
			if(transparentMaterial)
			{
				if(visible) FadeIn();
				else FadeOut();
			}
			else
			{
				GetComponent<UnityEngine.Renderer>().enabled = visible;
			}
		}
	}
	
	public virtual void  FadeIn ()
	{
		if(GetComponent<UnityEngine.Renderer>() && GetComponent<UnityEngine.Renderer>().material)
		{
			GetComponent<UnityEngine.Renderer>().enabled = true;

			// When the comparison holds, the fade restarts from the current alpha so a reversed
			// fade continues smoothly. Otherwise the transparent material is swapped in starting
			// fully transparent.
			if(GetComponent<UnityEngine.Renderer>().material == transparentMaterial) // transparent material is active
			{
				baseAlpha = GetComponent<UnityEngine.Renderer>().material.color.a;
			}
			else
			{
				GetComponent<UnityEngine.Renderer>().material = transparentMaterial;
				baseAlpha = 0;
			}
			
		}
		
		if(GetComponent<UnityEngine.Collider>())
			GetComponent<UnityEngine.Collider>().enabled = true;
		
		// Resetting fadeTime restarts the lerp at baseAlpha; with fadeSpeed 1 a fade takes one
		// second, with 2 half a second.
		fadeTime = 0;
		desiredAlpha = ALPHA_MAX;
		fadingState = IconHandlerFadingState.FadingIn;
	}
	
	public virtual void  FadeOut ()
	{
		if(GetComponent<UnityEngine.Renderer>() && GetComponent<UnityEngine.Renderer>().material)
		{
			GetComponent<UnityEngine.Renderer>().enabled = true;

			if(GetComponent<UnityEngine.Renderer>().material == transparentMaterial) // transparent material is active
			{
				baseAlpha = GetComponent<UnityEngine.Renderer>().material.color.a;
			}

			else
			{
				GetComponent<UnityEngine.Renderer>().material = transparentMaterial;
				baseAlpha = 1;
			}
		}
		
		// The collider turns off at the start of a fade-out, while FadeIn turns it on at the start
		// of a fade-in.
		if(GetComponent<UnityEngine.Collider>())
			GetComponent<UnityEngine.Collider>().enabled = false;
		
		fadeTime = 0;
		desiredAlpha = 0;
		fadingState = IconHandlerFadingState.FadingOut;
	}
	
	public virtual void  UpdateFade ()
	{
		if(GetComponent<UnityEngine.Renderer>() && GetComponent<UnityEngine.Renderer>().material)
		{
			fadeTime += UnityEngine.Time.deltaTime * fadeSpeed;
			
			UnityEngine.Color color = GetComponent<UnityEngine.Renderer>().material.color;
			// Example: fading in from baseAlpha 0 with fadeTime 0.25 gives alpha 0.25; Lerp clamps
			// t, so a fadeTime past 1 still yields desiredAlpha.
			color.a = UnityEngine.Mathf.Lerp(baseAlpha, desiredAlpha, fadeTime);
			GetComponent<UnityEngine.Renderer>().material.color = color;
			
			if(fadeTime >= 1)
			{
				if(fadingState == IconHandlerFadingState.FadingIn)
				{
					GetComponent<UnityEngine.Renderer>().enabled = true;
					if(GetComponent<UnityEngine.Collider>())
						GetComponent<UnityEngine.Collider>().enabled = true;
				}
				else
				{
					GetComponent<UnityEngine.Renderer>().enabled = false;
					if(GetComponent<UnityEngine.Collider>())
						GetComponent<UnityEngine.Collider>().enabled = false;
				}

				// Swapping back to the Awake material ends the fade, so the final visibility rests
				// on the renderer flag set just above, not on alpha.
				GetComponent<UnityEngine.Renderer>().material = baseMaterial;
				fadingState = IconHandlerFadingState.None;
			}
		}
		
	}
}
