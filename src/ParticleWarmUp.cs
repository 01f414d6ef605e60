using System;
using UnityEngine;

/// <summary>
/// Particle warmup effect.
/// </summary>
[AddComponentMenu("Accessories/Misc/ParticleWarmUp")]
[System.Serializable]
public class ParticleWarmUp : MonoBehaviour {

	/// <summary>
	/// The additional properties helper string.
	/// </summary>
	[HideInInspector]
	public 	string			additionalProperties;
	/// <summary>
	/// The iterations.
	/// </summary>
	public	int 			iterations = 500;
	/// <summary>
	/// The step size.
	/// </summary>
	public	float 			stepSize = 0.1f;
	/// <summary>
	/// Option to freeze the simulation.
	/// </summary>
	public	bool			freeze = false;

	/// <summary>
	/// Start this instance.
	/// </summary>
	public virtual void Start () {
		// Simulates one step of stepSize per iteration, and only when this object has a ParticleSystem.
		for (int i = 0; i < iterations; i++) {
			if (GetComponent<ParticleSystem>() != null) {
				GetComponent<ParticleSystem>().Simulate(stepSize, true, false);
			}
		}
		if (!freeze && GetComponent<ParticleSystem>() != null) {
			GetComponent<ParticleSystem>().Play();
		}
		// With freeze set, the system is stopped in the same Start call, right after the loop.
		if (freeze) {
			GetComponent<ParticleSystem>().Stop();
		}
	}

}
