/*
 * In play mode, when alpha changes, swaps each listed renderer to its group's opaque materials at
 * exactly 1 or transparent ones otherwise, then writes alpha into every material color. Awake
 * caches the starting alpha, so nothing applies until alpha moves.
 */
using UnityEngine;

[System.Serializable()]
public class AnimateTransparentMaterialChangeStruct
{
	public Renderer[] renderers = new Renderer[0];
	public Material[] opaqueMaterials = new Material[0];
	public Material[] transparentMaterials = new Material[0];
}

[ExecuteInEditMode]
[System.Serializable()]
public class AnimateTransparentMaterialChange : MonoBehaviour
{
	[HideInInspector()]
	public string additionalProperties;

	[RangeAttribute(0, 1)]
	public float alpha = 1;
	
	public AnimateTransparentMaterialChangeStruct[] animatedRenderers = new AnimateTransparentMaterialChangeStruct[0];

	private int i;
	private int j;
	private int m;
	
	private float lastAlpha = 1;

	private Color tempColor;

	public virtual void Awake()
	{
		lastAlpha = alpha;
	}
	
	public virtual void Update ()
	{
		if(Application.isPlaying == true && lastAlpha != alpha)
		{
			lastAlpha = alpha;
			for(i = 0; i < animatedRenderers.Length; i++)
			{
				for(j = 0; j < animatedRenderers[i].renderers.Length; j++)
				{
					if(animatedRenderers[i].renderers[j] != null)
					{
						if(alpha == 1)
						{
							animatedRenderers[i].renderers[j].materials = animatedRenderers[i].opaqueMaterials;
						}
						else
						{
							animatedRenderers[i].renderers[j].materials = animatedRenderers[i].transparentMaterials;
						}
						// Renderer.materials returns per-renderer instances as a new array, so
						// colors change only on this renderer and each access fetches the array
						// again.
						for(m = 0; m < animatedRenderers[i].renderers[j].materials.Length; m++)
						{
							tempColor = animatedRenderers[i].renderers[j].materials[m].color;
							tempColor.a = alpha;
							animatedRenderers[i].renderers[j].materials[m].color = tempColor;
						}
					}
				}
			}
		}
	}
}
