/*
 * Tints chosen material slots on this renderer by blending each slot's colour, captured at Start,
 * toward a per-slot target colour. The blend factor is either the manual state value or, with
 * useDummy on, the dummy transform's local position on one axis, mapped into 0..1 across
 * dummyLimits. Refresh copies the renderer's shared materials into materials. It pushes toggleAll
 * and globalColor to every slot only when they differ from what the previous Refresh saw.
 * materials must be filled before Start, since Start reads one baseline colour per entry.
 */
using UnityEngine;

[System.Serializable]
public class Dummymator : MonoBehaviour {
	public Material[] materials;
	public float state;
	public bool useDummy;
	public Transform dummyObject;
	public bool toggleAll;
	public Color globalColor;
	public int axisIndex;
	public int modeIndex;

	/// <summary>
	/// Per-slot settings indexed by material position; their 50 entries cap how many slots can be
	/// driven.
	/// </summary>
	public bool[] isUsed = new bool[50];
	public Color[] targetColors = new Color[50];
	public DummyAxis dummyUsedAxis = DummyAxis.y;
	public Vector2 dummyLimits = new Vector2(0.0f, 1.0f);
	
	/// <summary>
	/// Baseline colour each slot blends away from.
	/// </summary>
	private Color[] tempColors = new Color[50];
	private bool tempToggleAll;
	private Color tempGlobalColor;

	// Use this for initialization
	public virtual void Start () {

		for(int i=0; i<materials.Length; i++){

			tempColors[i] = GetComponent<Renderer>().materials[i].color;

		}
	
	}
	
	// Update is called once per frame
	public virtual void  Update () {

		float tempState = 0.0f;
		
		for(int i=0; i<materials.Length; i++){
			
			if(isUsed[i]==true){
				
				
				if(useDummy==true){
						
					
					if(dummyUsedAxis == DummyAxis.x){

						// Example: limits (2, 4) and x = 3.5 give |3.5 - 2| / 2 = 0.75, while x =
						// 5 clamps to 4 and gives 1.
						tempState = Mathf.Abs(Mathf.Clamp(dummyObject.localPosition.x, 
						                                  dummyLimits.x, dummyLimits.y) - dummyLimits.x) / 
							Mathf.Abs(dummyLimits.x - dummyLimits.y);
						
					}else if(dummyUsedAxis == DummyAxis.y){
						
						
						tempState = Mathf.Abs(Mathf.Clamp(dummyObject.localPosition.y, 
						                                  dummyLimits.x, dummyLimits.y) - dummyLimits.x) / 
							Mathf.Abs(dummyLimits.x - dummyLimits.y);
						
					}else if(dummyUsedAxis == DummyAxis.z){
						
						
						tempState = Mathf.Abs(Mathf.Clamp(dummyObject.localPosition.z, 
						                                  dummyLimits.x, dummyLimits.y) - dummyLimits.x) / 
							Mathf.Abs(dummyLimits.x - dummyLimits.y);
						
					}
					
					GetComponent<Renderer>().materials[i].color = Color.Lerp(tempColors[i], targetColors[i], tempState);
					
				} else{
					
					GetComponent<Renderer>().materials[i].color = Color.Lerp(tempColors[i], targetColors[i], state);
		 				
				}
				
			}
			
			
		}
	}

	public virtual void Refresh () {

		materials = GetComponent<Renderer>().sharedMaterials;

		// Only a change of toggleAll overwrites isUsed, so per-slot edits survive later Refresh
		// calls.
		if(tempToggleAll != toggleAll){
			tempToggleAll = toggleAll;
			for (int i = 0; i < isUsed.Length; i++){
				isUsed[i]=toggleAll;
			}
		}

		if(tempGlobalColor != globalColor){
			tempGlobalColor = globalColor;
			
			for (int i = 0; i < targetColors.Length; i++){
				targetColors[i]=globalColor;
			}

		}
	}

}
