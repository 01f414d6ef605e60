using System;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif


[Serializable]
public class BirdsEyeView : MonoBehaviour {

    [HideInInspector]
    public string additionalProperties;

    public Transform endTarget;

    public float speed = 1f;

    private Vector3 startPosition;
    private Vector3 endPosition;
    private Vector3 direction;

    public virtual void Awake() {
        startPosition = transform.position;
        endPosition = endTarget.position;
        direction = endPosition - startPosition;
    }

    public virtual void Update() {
        if (speed > 0) {
            transform.position = Vector3.MoveTowards(transform.position, endPosition, speed * Time.deltaTime);

            if (transform.position == endPosition) {
                transform.position = startPosition;
            }
        } else if (speed < 0) {
            transform.position = Vector3.MoveTowards(transform.position, startPosition, -speed * Time.deltaTime);

            if (transform.position == startPosition) {
                transform.position = endPosition;
            }
        }
    }
}
