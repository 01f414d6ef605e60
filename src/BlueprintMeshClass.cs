/*
 * Serializable bundle of a mesh, its textures and related settings.
 */
using UnityEngine;

[System.Serializable]
public class BlueprintMeshClass 
{
	
	public Mesh mesh;
    public Texture2D[] textures;
    public int difficulty;
    public Mesh planeMesh;
    public string textureType;
}
