/*
 * Starts configured template events when a listed collider begins or stops touching this object,
 * through both physics collisions and triggers. Each entry pairs one collider with an event type.
 * Enter callbacks fire entries typed Enter or Both, and exit callbacks fire entries typed Exit or
 * Both. Every matching entry fires, and each of its events is started with null in array order.
 */
using UnityEngine;
using System;

/// <summary>
/// One rule: the collider to react to, whether it reacts on enter, exit or both, and the events to
/// start.
/// </summary>
[Serializable]
public class CollisionHandlerData {
    public Collider collidingObject;
    public CollisionEventType eventType;
    public TemplateEvent[] events;
}

[Serializable]
public class CollisionHandler : MonoBehaviour {
    // #PRAGMA FIELDS BEGIN
    [HideInInspector]
    public string additionalProperties;
    public CollisionHandlerData[] collisions;
    // #PRAGMA FIELDS END

    public CollisionHandler () {
        // Starts empty, so callbacks that arrive with no configured rules simply loop zero times.
        collisions = new CollisionHandlerData[0];
    }

    public virtual void OnCollisionEnter (Collision collision) {
        int i = 0;
        int j = 0;

        for (i = 0; i < collisions.Length; i++) {
            // Matches against the collider on the other side of the collision, so a rule applies
            // only to that exact collider.
            if(collisions[i].collidingObject == collision.collider) {
                if (collisions[i].eventType == CollisionEventType.Enter || collisions[i].eventType == CollisionEventType.Both) {
                    for (j = 0; j < collisions[i].events.Length; j++) {
                        collisions[i].events[j].StartEvent(null);
                    }
                }
            }
        }
    }

    public virtual void OnCollisionExit(Collision collision) {
        int i = 0;
        int j = 0;

        for (i = 0; i < collisions.Length; i++) {
            if (collisions[i].collidingObject == collision.collider) {
                if (collisions[i].eventType == CollisionEventType.Exit || collisions[i].eventType == CollisionEventType.Both) {
                    for (j = 0; j < collisions[i].events.Length; j++) {
                        collisions[i].events[j].StartEvent(null);
                    }
                }
            }
        }
    }

    public virtual void OnTriggerEnter (Collider other) {
        int i = 0;
        int j = 0;

        for (i = 0; i < collisions.Length; i++) {
            // Trigger callbacks receive the other collider directly and follow the same enter
            // rules as collisions.
            if (collisions[i].collidingObject == other) {
                if (collisions[i].eventType == CollisionEventType.Enter || collisions[i].eventType == CollisionEventType.Both) {
                    for (j = 0; j < collisions[i].events.Length; j++) {
                        collisions[i].events[j].StartEvent(null);
                    }
                }
            }
        }
    }

    public virtual void OnTriggerExit(Collider other) {
        int i = 0;
        int j = 0;

        for (i = 0; i < collisions.Length; i++) {
            if (collisions[i].collidingObject == other) {
                if (collisions[i].eventType == CollisionEventType.Exit || collisions[i].eventType == CollisionEventType.Both) {
                    for (j = 0; j < collisions[i].events.Length; j++) {
                        collisions[i].events[j].StartEvent(null);
                    }
                }
            }
        }
    }
}
