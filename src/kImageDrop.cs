using UnityEngine;
using System;
using System.Collections;
using LitJson;

/// <summary>
/// Drops images and exercise data from the player into the application that embeds it: a
/// screenshot of the current view, or the labels and quiz items of the scene for a board game.
/// </summary>
[Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/System/ImageDrop")]
public class kImageDrop : kAsset {

	public const string BOARD_GAME_EXERCISE_TYPE = "BoardGame";

	protected GameObject screenshotCallbackObject;

	/// <summary>
	/// The object told through OnScreenShot right before a screenshot is taken, so it can get its
	/// canvases into the picture.
	/// </summary>
	public virtual void SetScreenshotCallbackObject(GameObject _screenshotCallbackObject) {
		screenshotCallbackObject = _screenshotCallbackObject;
	}

	/// <summary>
	/// Takes a screenshot of the view and sends it to the embedding application (or, without one,
	/// to the clipboard), through the screenshot tool.
	/// </summary>
	public virtual IEnumerator DoScreenShot() {
		if (screenshotCallbackObject != null) {
			screenshotCallbackObject.SendMessage("OnScreenShot", new object[0], SendMessageOptions.DontRequireReceiver);
		}
		yield return StartCoroutine(k.screenshotTool.CreateAndSendScreenshot());
	}

	/// <summary>
	/// Sends the hinted labels (text and hint) and the board-game quiz items of the quiz windows
	/// to the embedding application as a board-game exercise.
	/// </summary>
	public virtual void SendBoardGameDatas() {
		JsonData data = new JsonData();
		JsonData texts = new JsonData();
		texts.SetJsonType(JsonType.Array);
		foreach (kText2D t2d in k.textManager.text2Ds) {
			if (t2d.HasHint()) {
				JsonData item = new JsonData();
				item["text"] = t2d.text;
				item["hint"] = t2d.GetHint();
				texts.Add(item);
			}
		}
		data["texts"] = texts;

		JsonData quiz = new JsonData();
		quiz.SetJsonType(JsonType.Array);
		foreach (WindowQuiz windowQuiz in k.control.GetWindowQuiz()) {
			if (windowQuiz == null) {
				continue;
			}
			foreach (QuizItem quizItem in windowQuiz.GetBoardGameQuizItems()) {
				JsonData item = new JsonData();
				item["question"] = quizItem.question;
				JsonData answers = new JsonData();
				answers.SetJsonType(JsonType.Array);
				foreach (string answer in quizItem.answers) {
					answers.Add(answer);
				}
				item["answers"] = answers;
				item["correctAnswer"] = quizItem.correctAnswer;
				quiz.Add(item);
			}
		}
		data["quiz"] = quiz;

		k.telriLiaJsonInspector.AddExerciseDropFunction("", BOARD_GAME_EXERCISE_TYPE, data.ToJson(), BOARD_GAME_EXERCISE_TYPE);
		k.service.SendMsgToTelriLia();
	}
}
