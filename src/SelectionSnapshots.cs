/*
 * Records and restores parts of GameObjects' state by index. Each SnapshotStruct names a
 * GameObject and stores its local transform, active flag and shared materials. CaptureSnapshot
 * fills these values from the object, and RestoreSnapshot writes one chosen group back.
 */
using UnityEngine;

[System.Serializable]
public class SnapshotStruct {
  public int id;
  public GameObject gameObject;
  public string timeStamp = "";
  public string description = "";
  public Vector3 position = Vector3.zero;
  public Quaternion rotation = Quaternion.identity;
  public Vector3 scale = Vector3.one;
  public bool state = true;
  public Material[] materials = new Material[0];
}

[System.Serializable]
public class SelectionSnapshots : MonoBehaviour {

  public SnapshotStruct[] snapshots = new SnapshotStruct[0];
  public SnapshotStruct[] snapshotsBackup = new SnapshotStruct[0];

  [HideInInspector]
  public string[] captureButtonLabels = new string[]{ "Original", "Lightmap setting", "Special Button", "Play Mode"};

  public virtual void CaptureSnapshot(int i) {
    // The index must lie within snapshots and the entry's gameObject must be set.
    SnapshotStruct snapshot = snapshots[i];
    snapshot.position = snapshot.gameObject.transform.localPosition;
    snapshot.rotation = snapshot.gameObject.transform.localRotation;
    snapshot.scale = snapshot.gameObject.transform.localScale;
    snapshot.state = snapshot.gameObject.activeSelf;
    // Objects without a Renderer keep the previously stored materials.
    if (snapshot.gameObject.GetComponent<Renderer>()) {
      snapshot.materials = snapshot.gameObject.GetComponent<Renderer>().sharedMaterials;
    }
  }

  public virtual void RestoreSnapshot(int i, string t) {
    SnapshotStruct snapshot = snapshots[i];
    // Only the strings transform, state and materials do anything; any other value leaves the
    // object untouched.
    if (t == "transform") {
      snapshot.gameObject.transform.localPosition = snapshot.position;
      snapshot.gameObject.transform.localRotation = snapshot.rotation;
      snapshot.gameObject.transform.localScale = snapshot.scale;
    }
    else if (t == "state") {
      snapshot.gameObject.SetActive(snapshot.state);
    }
    else if (t == "materials") {
      if (snapshot.gameObject.GetComponent<Renderer>()) {
        snapshot.gameObject.GetComponent<Renderer>().sharedMaterials = snapshot.materials;
      }
    }
  }
}
