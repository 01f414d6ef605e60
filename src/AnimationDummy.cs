/*
 * Mirrors two animatable booleans onto lists of followers: rendererEnabled onto each Renderer's
 * enabled flag, and gameObjectEnabled onto each GameObject's active state. Update also runs in
 * edit mode and pushes a value only when it differs from the last one pushed. getRendererChildren
 * and getGameObjectChildren act as one-shot flags: each refills its follower array from this
 * object's hierarchy and then clears itself.
 */
using System;
using UnityEngine;
using System.Linq;

[Serializable]
[ExecuteInEditMode]
public class AnimationDummy : MonoBehaviour
{
	public static string version = "1.0.2";
	
	[HideInInspector]
	public string additionalProperties;
	
	public Renderer[] rendererFollowers = new Renderer[0];
	
	public GameObject[] gameObjectFollowers = new GameObject[0];
	
	public bool rendererEnabled;
	
	public bool gameObjectEnabled;
	
	public bool getRendererChildren;
	
	public bool getGameObjectChildren;
	
	/// <summary>
	/// Both start false, so a true value is pushed on the first Update, but a false value is not
	/// pushed until it changes.
	/// </summary>
	private bool lastRendererEnabled;
	
	private bool lastGameObjectEnabled;
	
	public virtual void GetRendererChildren()
	{
		// The result includes a Renderer on this object itself, and without includeInactive it
		// skips renderers under inactive objects.
		rendererFollowers = gameObject.GetComponentsInChildren<Renderer>();
	}
	
	public virtual void GetGameObjectChildren()
	{
		// This object's own Transform is included, so the dummy's own GameObject becomes the first
		// follower; inactive children are left out.
		Transform[] children = gameObject.GetComponentsInChildren<Transform>();
		
		gameObjectFollowers = new GameObject[0];
		
		for( int i = 0; i < children.Length; i++ )
		{
			gameObjectFollowers = gameObjectFollowers.Concat( new GameObject[]{ children[ i ].gameObject } ).ToArray();
		}
	}
	
	public virtual void UpdateRenderer()
	{
		for( int i = 0; i < rendererFollowers.Length; i++ )
		{
			rendererFollowers[ i ].enabled = rendererEnabled;
		}
	}
	
	public virtual void UpdateGameObject()
	{
		for( int i = 0; i < gameObjectFollowers.Length; i++ )
		{
			gameObjectFollowers[ i ].SetActive( gameObjectEnabled );
		}
	}
	
	public virtual void Update()
	{
		if( rendererEnabled != lastRendererEnabled )
		{
			UpdateRenderer();
			
			lastRendererEnabled = rendererEnabled;
		}

		if( gameObjectEnabled != lastGameObjectEnabled )
		{
			UpdateGameObject();
			
			lastGameObjectEnabled = gameObjectEnabled;
		}

		if( getRendererChildren )
		{
			GetRendererChildren();
			
			getRendererChildren = false;
		}
		
		if( getGameObjectChildren )
		{
			GetGameObjectChildren();

			getGameObjectChildren = false;
		}
	}
}
