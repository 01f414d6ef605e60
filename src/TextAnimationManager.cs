/*
 * Keeps an AnimationAssembler bound to a text Animation and can add background-alpha curves to it.
 * Each Update finds the assembler on the same GameObject if none is set. When textAnimation
 * changes, it points the assembler at that animation and clip and rereads it. Ticking
 * appendBackgroundAnimation adds one backgroundColor.a curve per text curve that lacks one, then
 * rebuilds the animation once.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
[ExecuteInEditMode()]
public class TextAnimationManager : MonoBehaviour 
{
	[HideInInspector]
	public string additionalProperties;	

	public bool appendBackgroundAnimation = false;
	public Animation textAnimation;
	public AnimationAssembler animationAssembler;

	/// <summary>
	/// The animation last pushed to the assembler, so ReadAnimation reruns only when textAnimation
	/// changes.
	/// </summary>
	Animation lastTextAnimation;

	public virtual void Start() 
	{
	}
	
	public virtual void Update()
	{
		if( this.appendBackgroundAnimation )
		{
			this.AppendBackgroundAnimation();
			this.appendBackgroundAnimation = false;
		}
		
		this.UpdateReferences();
	}

	public virtual void AppendBackgroundAnimation()
	{
		int i = 0, ii;
		bool append = false;

		if( this.animationAssembler )
		{
			// The bound is read on each pass, so appended curves are also visited. Because they
			// are text-typed backgroundColor.a curves, FindCurve finds them and none is copied
			// twice.
			for( i = 0; i < this.animationAssembler.curves.Length; ++i )
			{
				if( this.animationAssembler.curves[ i ].type == "kText3D" || this.animationAssembler.curves[ i ].type == "kText2D" )
				{
					if( this.FindCurve( this.animationAssembler.curves[ i ].type, "backgroundColor.a", this.animationAssembler.curves[ i ].path ) == null )
					{
						append = true;
						
						AnimationCurveStruct newCurve = new AnimationCurveStruct( this.animationAssembler.curves[ i ] );
						newCurve.propertyName = "backgroundColor.a";
						
						KeyframeStruct[] newKeys = new KeyframeStruct[ 0 ];
						for( ii = 0; ii < newCurve.keys.Length; ++ii )
						{
							// Each key keeps its time, halves its value and gets flat tangents;
							// e.g. value 1 at time 0.5 becomes 0.5 at time 0.5.
							newKeys = newKeys.Concat( new KeyframeStruct[]{ new KeyframeStruct( 
								                                                newCurve.keys[ ii ].time,
								                                                newCurve.keys[ ii ].value * 0.5f,
								                                                KeyframeStructTangentTpye.Flat,
								                                                KeyframeStructTangentTpye.Flat
							                                                ) } ).ToArray();
						}
						newCurve.keys = newKeys;

						this.animationAssembler.curves = this.animationAssembler.curves.Concat( new AnimationCurveStruct[]{ newCurve } ).ToArray();
						
						Debug.Log( "! " + this.animationAssembler.curves[ i ].type + " " + this.animationAssembler.curves[ i ].path );
					}
				}
			}
		}
		
		// The animation is rebuilt once, after all curves have been appended, and only if at least
		// one was added.
		if( append )
		{
			this.animationAssembler.CreateAnimation();
		}
	}

	/// <summary>
	/// Returns the first curve whose type, property name and path all match, or null when there is
	/// none or no assembler is set.
	/// </summary>
	public virtual AnimationCurveStruct FindCurve( string type, string propertyName, string path )
	{
		int i = 0;

		if( this.animationAssembler )
		{
			for( i = 0; i < this.animationAssembler.curves.Length; ++i )
			{
				if( this.animationAssembler.curves[ i ].type == type && this.animationAssembler.curves[ i ].propertyName == propertyName && this.animationAssembler.curves[ i ].path == path )
				{
					return this.animationAssembler.curves[ i ];
				}
			}
		}

		return null;
	}
	
	public virtual void UpdateReferences()
	{
		if( this.animationAssembler )
		{
			if( this.textAnimation && this.lastTextAnimation != this.textAnimation )
			{
				this.animationAssembler.anim = this.textAnimation;
				this.animationAssembler.clip = this.textAnimation.clip;
				
				this.animationAssembler.targetAnim = this.textAnimation;
				this.animationAssembler.targetClip = this.textAnimation.clip;
				
				this.animationAssembler.ReadAnimation();
				
				this.lastTextAnimation = this.textAnimation;
			}
		}
		else
		{
			// Until an assembler is found, each Update searches the same GameObject for one, so
			// the reference check above starts working once it exists.
			this.animationAssembler = this.GetComponent<AnimationAssembler>();
		}
	}
}
