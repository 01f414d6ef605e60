/*
 * Serializable holder pairing a name with an array of 2D points; its constructor never sets
 * characterWidth.
 */
using UnityEngine;

#pragma warning disable 0168
#pragma warning disable 0219

[System.Serializable]
public class CharData : System.Object {
	public string name;
	public int characterWidth;
	public Vector2[] connections = new Vector2[0];

	public CharData(string _name, Vector2[] _connections){
		connections = new Vector2[0];
		name = _name;
		connections = _connections;
	}
}
