/*
 * An empty kAsset subclass, listed in the component menu as Misc/Test.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Misc/Test")]
public class kTest : kAsset {
}
