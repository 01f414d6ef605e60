/*
 * Holds one region of the colouring puzzle: its collider, neighbour colliders, colour index (0
 * meaning uncoloured) and solution group id. It paints the collider's renderer material when one
 * is present.
 */
using UnityEngine;

[System.Serializable]
public class LogicNegyszinTetelClickStruct {
	// Variables
	[HideInInspector]public string name;
	public Collider collider;
	public Collider[] neighbours;
	public int colorId;
	public string solutionId;
	
	// Constructors/Destructors
	
	public LogicNegyszinTetelClickStruct(Collider _collider) {
		name = _collider.name;
		collider = _collider;
		neighbours = new Collider[]{};
		colorId = 0;
	}

	// Public Methods
	
	public virtual void SetColor(Color color) {
		if (collider && collider.gameObject.GetComponent<Renderer>() && collider.gameObject.GetComponent<Renderer>().material) {
			collider.gameObject.GetComponent<Renderer>().material.color = color;
		}
	}
		
	/// <summary>
	/// Only uncoloured regions are highlighted, at a third of the given alpha: alpha 1 becomes
	/// 0.333.
	/// </summary>
	public virtual void Highlight(Color color) {
		if (colorId == 0 && collider && collider.gameObject.GetComponent<Renderer>() && collider.gameObject.GetComponent<Renderer>().material) {
			collider.gameObject.GetComponent<Renderer>().material.color = new Color(color.r, color.g, color.b, color.a * 0.333f);
		}
	}
}
