/*
 * On Awake, the component gathers transforms under a named scene object whose names, with an
 * optional leading number and underscore removed, appear in objectNames. In LateUpdate, which runs
 * after Update and animation, it snaps each gathered transform onto the ground found below it. The
 * list is built only once, so objects added later are not moved.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class SoldierAnimatorHastingsiCsata: MonoBehaviour {
    private string PARENT_OBJECT = "HastingsManagerObject";
    private float RAYCAST_DISTANCE = 1000.0f;
    public string[] objectNames = new string[0];
    private Transform[] soldiers = new Transform[0];
    public LayerMask terrainLayerMask;
    public float yModifier;
    private Vector3 tempPos;

    [HideInInspector]
    public string additionalProperties = null;

    public virtual void Awake() {
        CollectSoldiers();
    }

    public virtual bool IsStringInArray(string s, string[] strings) {
        bool returnValue = false;
        for (int i = 0; i < strings.Length; i++) {
            if (strings[i] == s) {
                returnValue = true;
                break;
            }
        }
        return returnValue;
    }

    /// <summary>
    /// Text that Convert.ToInt32 rejects gives -1, and callers treat any negative result as not a
    /// number.
    /// </summary>
    public virtual int TryParseInt(string s) {
        int i = 0;

        try {
            i = System.Convert.ToInt32(s);
        } catch (System.Exception) {
            i = -1;
        }
        return i;
    }

    public virtual void CollectSoldiers() {
        soldiers = new Transform[0];
        GameObject parentObject = GameObject.Find(PARENT_OBJECT);
        if (parentObject) {
            Transform[] transforms = parentObject.GetComponentsInChildren<Transform>();
            foreach (var transform in transforms) {
                string objectName = transform.gameObject.name;
                // For "3_Archer" the parts are "3" and "Archer", so "Archer" is matched; "Archer"
                // or "a_b_c" is matched whole.
                string[] objectNameChunks = objectName.Split("_"[0]);
                if (objectNameChunks.Length == 2 && TryParseInt(objectNameChunks[0]) > -1) {
                    objectName = objectNameChunks[1];
                }
                if (IsStringInArray(objectName, objectNames)) {
                    soldiers = soldiers.Concat(new Transform[] { transform }).ToArray();
                }
            }
        }
    }

    public virtual void LateUpdate() {

        RaycastHit raycastHit = new RaycastHit();
        for (int i = 0; i < soldiers.Length; i++) {
            Vector3 objPos = soldiers[i].position;
            objPos.y = RAYCAST_DISTANCE;
            if (Physics.Raycast(objPos, -Vector3.up, out raycastHit, Mathf.Infinity, terrainLayerMask)) {
                tempPos = soldiers[i].position;
                // The ray starts at a fixed height, so the ground height is that height minus the
                // hit distance. For example, a hit 990 away puts the ground at y 10 and the
                // soldier at 10 plus yModifier.
                tempPos.y = RAYCAST_DISTANCE - raycastHit.distance + yModifier;
                soldiers[i].position = tempPos;
            }
        }
    }
}
