/*
 * Records each material's "_EmiColor" at construction, with Color.clear for materials lacking it,
 * so indices line up with renderer.materials. DoPulse blends from these toward highlightColor, and
 * ResetPulse restores them.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class SoldarelComponentQuizObjectRendererColor {
	public Color[] materialColors;
	public Color highlightColor;
	public Renderer renderer;
	private float pulseOffset;
	public SoldarelComponentQuizObjectRendererColor(Renderer _renderer){
		int i = 0;
		materialColors = new Color[0];
		renderer = _renderer;
		materialColors = new Color[0];
		for(i = 0; i < _renderer.materials.Length; i ++){
			if(_renderer.materials[i].HasProperty("_EmiColor")){
				materialColors = materialColors.Concat (new Color[]{ _renderer.materials[i].GetColor("_EmiColor") }).ToArray ();
			}else{
				materialColors = materialColors.Concat (new Color[]{ Color.clear }).ToArray ();
			}
		}
	}

	public virtual void SetPulseOffset(float _pulseOffset){
		pulseOffset = _pulseOffset;
	}

	/// <summary>
	/// Alpha below 1 gives a fixed blend by alpha, so 0.5 lands halfway; alpha 1 ping-pongs over
	/// one second, shifted by pulseOffset.
	/// </summary>
	public virtual void DoPulse(){
		int i = 0;
		for(i = 0; i < renderer.materials.Length; i ++){
			if(renderer.materials[i].HasProperty("_EmiColor")){
				if(highlightColor.a < 1f){
					renderer.materials[i].SetColor("_EmiColor", Color.Lerp(materialColors[i], new Color(highlightColor.r, highlightColor.g, highlightColor.b, 1f), highlightColor.a));
				}else{
					renderer.materials[i].SetColor("_EmiColor", Color.Lerp(materialColors[i], highlightColor, Mathf.PingPong(Time.time + pulseOffset, 1f)));
				}
			}
		}
	}

	public virtual void ResetPulse(){
		int i = 0;
		for(i = 0; i < renderer.materials.Length; i ++){
			if(renderer.materials[i].HasProperty("_EmiColor")){
				renderer.materials[i].SetColor("_EmiColor", materialColors[i]);
			}
		}
	}
}
