/*
 * Freezes a 2D body that has nearly stopped by removing its Rigidbody2D, judged by the distance it
 * travelled over a window of fixed steps.
 */
using UnityEngine;

[System.Serializable]
public class GaltonBoardDestroyRigidbodyIfStopped : MonoBehaviour
{

    [HideInInspector]
    public string additionalProperties = "";

    public int checkInterval = 100;
    public float minRequiredMovement = 0.05f;
    public float neverDestroyIfPositionYOver;

    int increment;
    float totalDistance;
    Vector3 tempPos;

    public virtual void Start()
    {
        tempPos = transform.position;
    }

    public virtual void FixedUpdate()
    {
        totalDistance += Vector3.Distance(transform.position, tempPos);
        tempPos = transform.position;

        increment++;
        // With checkInterval 100 the check runs every 101 steps, since increment must exceed it; a
        // body at or above neverDestroyIfPositionYOver keeps its Rigidbody2D.
        if (increment > checkInterval)
        {
            increment = 0;

            if (totalDistance < minRequiredMovement && transform.position.y < neverDestroyIfPositionYOver)
            {
                Destroy(GetComponent<Rigidbody2D>());
            }

            totalDistance = 0;
        }
    }
}
