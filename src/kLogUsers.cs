using UnityEngine;

// ------------------ //
// Class Declaration  //
// ------------------ //

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Log/LogUsers")]

[ExecuteInEditMode]
public class kLogUsers : kAsset
{
}
