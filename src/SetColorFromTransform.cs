/*
 * Drives the colour of material slot matID from transform positions: colorObject's local x, y and
 * z become red, green and blue, and alphaObject's local z becomes alpha. The result is multiplied
 * by the first material's colour captured at Start and by multiplier, and any channel without a
 * source object stays at 1.
 */
using UnityEngine;

[System.Serializable]
public class SetColorFromTransform : MonoBehaviour {
	public Transform colorObject;
	public Transform alphaObject;
	private float rC=1.0f;
	private float gC=1.0f;
	private float bC=1.0f;
	private float aC=1.0f;
	public int matID;
	public float multiplier=1.0f;
	private Color thisColor;
	private Color newColor;

	// Use this for initialization
	public virtual void Start () {
		thisColor=GetComponent<Renderer>().material.color;
	}
	
	// Update is called once per frame
	public virtual void Update () {
		
		if(colorObject){

		rC=colorObject.localPosition.x;
		gC=colorObject.localPosition.y;
		bC=colorObject.localPosition.z;
		
		}

		if(alphaObject){

		aC=alphaObject.localPosition.z;

		}

		if(colorObject || alphaObject){
		newColor = new Color(rC,gC,bC,aC);
		GetComponent<Renderer>().materials[matID].color=(thisColor)*(newColor)*multiplier;
		}
		
	}
}
