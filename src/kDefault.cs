/*
 * A kAsset component with an int field and a Foo method that returns 0.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Misc/Default")]
public class kDefault : kAsset {

	public int foo = 0;

	//-------------------------------

	public virtual int Foo(int arg1, int arg2) {
		return 0;
	}
}
