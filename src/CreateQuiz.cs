/*
 * A Unity component that holds one string field, hidden from the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class CreateQuiz : MonoBehaviour
{
	[HideInInspector]public string additionalProperties;
}
