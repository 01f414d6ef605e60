/*
 * Draws one mesh per ParticleSystem on this GameObject every frame, in edit mode too. It is
 * positioned by that system's shape position and rotation, scaled by meshScale times startSize,
 * and transformed relative to this object; the draw uses the GameObject's layer.
 */
using System;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
public class MeshParticles : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public Vector3 meshScale = new Vector3(1f, 1f, 1f);
	public Mesh particleMesh;
	public Material meshMaterial;
	public int meshLayer;

	private Matrix4x4 meshMatrix;
	private ParticleSystem[] particles;

	public virtual void Update()
	{
		// Fetched anew each frame, so systems that are added or removed are picked up without a
		// restart.
		particles = GetComponents<ParticleSystem>();

		for (int i = 0; i < particles.Length; i++)
		{
			var shape = particles[i].shape;
			// The shape's rotation is treated as Euler angles in degrees.
			meshMatrix.SetTRS(shape.position, Quaternion.Euler(shape.rotation.x, shape.rotation.y, shape.rotation.z), (meshScale * particles[i].startSize));
			Graphics.DrawMesh(particleMesh, transform.localToWorldMatrix * meshMatrix, meshMaterial, gameObject.layer);
		}
	}
}
