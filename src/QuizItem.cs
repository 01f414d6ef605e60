/*
 * Serializable record of one quiz question, its answer choices, correct answer and translation id.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

[System.Serializable]
public class QuizItem
{
	public string question = "";
	public string[] answers = new string[0];
	public string correctAnswer = "";
	public string translationId = "";
}
