/*
 * Rewrites an assembled animation so that curves keyed on AnimationDummy booleans drive the real
 * components instead. Convert reads the clip through animationAssembler and finds each curve's
 * dummy by its path relative to the animated root. For each such curve it appends one copied curve
 * per renderer follower, aimed at MeshRenderer enabled, material alpha or GameObject active. It
 * then drops every dummy curve and writes the result to a new clip. Ticking convert triggers one
 * conversion on the next Update, which also runs in edit mode.
 */
using System;
using UnityEngine;
using System.Linq;

[Serializable]
[ExecuteInEditMode]
public class AnimationDummyConverter : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	public AnimationAssembler animationAssembler;

	public AnimationDummyConversionMode conversionMode;

	public bool convert;

	private Component[] animationDummies;

	private string[] animationDummyPaths;

	/// <summary>
	/// Rebuilds the dummy list and the matching path list on every call, then returns the first
	/// dummy whose relative path equals path, or null when none matches.
	/// </summary>
	public virtual AnimationDummy GetAnimationDummyByPath( string path )
	{
		animationDummies = animationAssembler.anim.gameObject.GetComponentsInChildren<AnimationDummy>();

		animationDummyPaths = new string[0];

		for( int i = 0; i < animationDummies.Length; i++ )
		{
			animationDummyPaths = animationDummyPaths.Concat( new string[]{ animationAssembler.GetRelativePath( animationDummies[ i ].gameObject, animationAssembler.anim.transform ) } ).ToArray();
		}

		for( int i = 0; i < animationDummyPaths.Length && i < animationDummies.Length; i++ )
		{
			if( animationDummyPaths[ i ] == path )
			{
				return animationDummies[ i ] as AnimationDummy;
			}
		}

		return null;
	}
	
	public virtual void Convert()
	{
		if( animationAssembler )
		{
			animationAssembler.ReadAnimation();

			// The loop bound is read on every pass, and AddNewCurve appends to curves during the
			// loop, so the appended curves are visited too; their type is not "AnimationDummy", so
			// they are skipped.
			for( int i = 0; i < animationAssembler.curves.Length; i++ )
			{
				if( animationAssembler.curves[ i ].type == "AnimationDummy" )
				{
					string n_type = "";
					string n_propertyName = "";

					AnimationDummy n_animationDummy = GetAnimationDummyByPath( animationAssembler.curves[ i ].path );

					// A dummy curve with no matching dummy adds nothing here, but it is still
					// removed by the filter below.
					if( n_animationDummy == null )
					{
						continue;
					}

					if( animationAssembler.curves[ i ].propertyName == "rendererEnabled" )
					{
						n_type = "MeshRenderer";
						n_propertyName = "m_Enabled";

						// RendererToAlpha keeps the same keys but aims them at the material's
						// _Color.a, so a key of 0 makes the object transparent instead of
						// switching the renderer off.
						if( conversionMode == AnimationDummyConversionMode.RendererToAlpha )
						{
							n_type = "Material";
							n_propertyName = "_Color.a";
						}

						AddNewCurve( n_animationDummy, n_type, n_propertyName, i );
					}
					else if( animationAssembler.curves[ i ].propertyName == "gameObjectEnabled" )
					{
						n_type = "GameObject";
						n_propertyName = "m_IsActive";

						AddNewCurve( n_animationDummy, n_type, n_propertyName, i );
					}
				}
			}

			// Keeps only curves that are not dummy curves; this includes the ones appended above.
			AnimationCurveStruct[] newCurves = new AnimationCurveStruct[0];
			
			for( int i = 0; i < animationAssembler.curves.Length; i++ )
			{
				if( animationAssembler.curves[ i ].type != "AnimationDummy" )
				{
					newCurves = newCurves.Concat( new AnimationCurveStruct[]{ animationAssembler.curves[ i ] } ).ToArray();
				}
			}
			
			animationAssembler.curves = newCurves;
			
			// The new clip's name is the source clip's name plus a suffix, so "Walk" becomes
			// "Walk_converted".
			animationAssembler.CreateTargetClip( animationAssembler.clip.name + "_converted" );
			
			animationAssembler.CreateAnimation();
		}
	}

	public virtual void AddNewCurve( AnimationDummy animationDummy, string type, string propertyName, int i )
	{
		// One curve is appended for each entry of rendererFollowers, whatever the property is, and
		// each curve's path is that follower's object relative to the animated root; with no
		// followers, nothing is added.
		for( int j = 0; j < animationDummy.rendererFollowers.Length; j++ )
		{
			AnimationCurveStruct n_animationCurveStruct = new AnimationCurveStruct( type, propertyName, animationAssembler.GetRelativePath( animationDummy.rendererFollowers[ j ].gameObject, animationAssembler.anim.transform ) );
			
			n_animationCurveStruct.keys = animationAssembler.curves[ i ].keys;
			
			animationAssembler.curves = animationAssembler.curves.Concat( new AnimationCurveStruct[]{ n_animationCurveStruct } ).ToArray();
		}
	}
	
	public virtual void Update()
	{	
		if( convert )
		{
			Convert();
			
			convert = false;
		}
	}
}
