/*
 * Keeps this object at the position and rotation offset from its first child renderer that was
 * captured in Awake, in edit mode too. In play mode it also recolors that renderer each frame.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class KameleonData : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;
	public GameObject visualBox;
	public int index;
	public bool seen;
	public Color color = new Color(0.58f, 0.58f, 0.58f, 0.5f);
	private Vector3 positionOffset;
	private Vector3 rotationOffset;
	public virtual void Awake (){
		visualBox = gameObject.GetComponentInChildren<Renderer>().gameObject;
		positionOffset = transform.position-visualBox.transform.position;
		rotationOffset = transform.eulerAngles-visualBox.transform.eulerAngles;
		// Parent "Tree" with index 2 gives the name "Tree_trans_2".
		gameObject.name = transform.parent.gameObject.name+"_trans_"+index;
	}
	public virtual void Update (){
		if (Application.isPlaying) {
			visualBox.GetComponent<Renderer>().material.color = color;
		}
		transform.position = positionOffset+visualBox.transform.position;
		transform.eulerAngles = rotationOffset+visualBox.transform.eulerAngles;
	}
}
