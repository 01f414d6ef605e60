/*
 * Each frame places this object at world x and y zero and copies the character's world z, so it
 * follows the character along z only.
 */
using UnityEngine;

public class TyrannoCharacterFollower : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    public Transform character;

    private Vector3 newPosition;

    private void Update()
    {
        newPosition = new Vector3(0f, 0f, character.position.z);
        transform.position = newPosition;
    }
}
