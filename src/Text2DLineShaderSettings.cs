/*
 * An inspector-triggered tool that assigns one shader to every material on the Renderer of each
 * listed kLine. Ticking setShader runs the assignment on the next Update and clears the flag.
 */
using UnityEngine;

[System.Serializable]
public class Text2DLineShaderSettings : MonoBehaviour {

	[HideInInspector]
	public string additionalProperties;	

	public bool setShader;
	public Shader shader;
	public kLine[] lines = new kLine[ 0 ];
	
	public virtual void SetShader()
	{
		int i = 0, ii = 0;

		for( i = 0; i < this.lines.Length; ++i )
		{
			if( this.lines[ i ].GetComponent<Renderer>() != null )
			{
				for( ii = 0; ii < this.lines[ i ].GetComponent<Renderer>().materials.Length; ++ii )
				{
					this.lines[ i ].GetComponent<Renderer>().materials[ ii ].shader = this.shader;
				}
			}
		}
	}
	
	public virtual void Update()
	{
		if( this.setShader )
		{
			this.SetShader();
			this.setShader = false;
		}
	}
}
