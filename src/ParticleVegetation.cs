using UnityEngine;

[RequireComponent(typeof(MeshFilter)), ExecuteInEditMode, System.Serializable]
public class ParticleVegetation : MonoBehaviour {
	public bool refresh = false;
	private ParticleSystem m_System;
	private ParticleSystem.Particle[] m_Particles;
	Camera sceneCamera;

	public virtual void Update () { 
		// keep these components until we figure out how to tell Unity we are using a MeshParticleEmitter in code!

		GetComponent("MeshParticleEmitter");
		GetComponent<ParticleSystemRenderer>();
		
		// not done in Start: random number randomizes correctly with every play, but not with pause!?
		RandomizeUV();
	}
	
	public virtual void OnEnable () {
	  if (!GetComponent<ParticleSystemRenderer>()) {
	    gameObject.AddComponent<ParticleSystemRenderer>();
	  }
	}

	public virtual void OnDisable () {
	}
	
	/// <summary>
	/// Only rewrites lifetimes when the first two particles share one, so particles that were
	/// already spread out keep their values.
	/// </summary>
	public virtual void RandomizeUV () {
		if (m_System == null) m_System = GetComponent<ParticleSystem>();
		m_Particles = new ParticleSystem.Particle[m_System.particleCount];
		int particleCount = m_System.GetParticles(m_Particles);
		if (particleCount > 1 && m_Particles[0].remainingLifetime == m_Particles[1].remainingLifetime) {
			for (int i=0; i < particleCount; i++) {
				float oldRLT = m_Particles[i].remainingLifetime;
				// The new lifetime is drawn from 0.001 up to the old value, so it can only shrink,
				// and never reaches zero.
				m_Particles[i].remainingLifetime = Random.Range(0.001f, oldRLT);
			}
			m_System.SetParticles(m_Particles, particleCount);
		}
	}
	
	/// <summary>
	/// Copies the parent's mesh into this filter, and clears the particles only when the mesh
	/// changes or refresh is set. The parent must have a MeshFilter.
	/// </summary>
	public virtual void UpdateMesh () {
		Mesh myMesh = gameObject.GetComponent<MeshFilter>().sharedMesh;
		Mesh otherMesh = this.transform.parent.gameObject.GetComponent<MeshFilter>().sharedMesh;
		if (myMesh != otherMesh || refresh) {
			refresh = false;
			gameObject.GetComponent<MeshFilter>().sharedMesh = otherMesh;
			gameObject.GetComponent<ParticleSystem>().Clear();
		}
	}
}
