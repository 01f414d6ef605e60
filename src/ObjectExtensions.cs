/// <summary>
/// Null test callable on any reference (camera controls, textures, transforms, transitions):
/// an engine object that has been destroyed counts as null too.
/// </summary>
public static class ObjectExtensions {
	public static bool IsNull(this object obj) {
		return obj == null || (obj is UnityEngine.Object unityObject && unityObject == null);
	}
}
