using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shape game: a shape (an item's object) is shown with four pictures in the corners of the
/// screen, one of them right; the learner clicks the right picture. The questions are made from
/// the items of the current game type: each item's images flagged right and wrong, the pictures
/// taken from the game type's textures by name.
/// </summary>
[ExecuteInEditMode]
[System.Serializable]
public class ShapeGameLogic : Logic
{
	public ShapeGameType[] gameTypes = new ShapeGameType[0];

	public int gameTypeIndex = 0;

	public float nextQuestionDelay = 1.0f;

	[HideInInspector]
	public ShapeGameQuestionClass[] questions = new ShapeGameQuestionClass[0];

	[HideInInspector]
	public int questionIndex = 0;

	protected ShapeGameLogicUIManager shapeGameLogicUIManager;

	protected bool guiVisible = false;

	protected bool answered = false;

	public virtual void SetShapeGameLogicUIManager(ShapeGameLogicUIManager _shapeGameLogicUIManager)
	{
		shapeGameLogicUIManager = _shapeGameLogicUIManager;
	}

	public virtual bool IsGUIVisible()
	{
		return isActive && guiVisible;
	}

	public virtual ShapeGameType GetGameType()
	{
		return gameTypeIndex >= 0 && gameTypeIndex < gameTypes.Length ? gameTypes[gameTypeIndex] : null;
	}

	public override void DoEnterLogic(bool needReset)
	{
		base.DoEnterLogic(needReset);
		CreateQuestions();
		questionIndex = 0;
		ShowQuestion();
	}

	public override void DoExitLogic(bool needReset)
	{
		guiVisible = false;
		base.DoExitLogic(needReset);
	}

	/// <summary>
	/// maxQuestion items in random order (each at most once when uniqueItems is set), each with
	/// its right image and up to variantCount - 1 wrong ones.
	/// </summary>
	public virtual void CreateQuestions()
	{
		ShapeGameType gameType = GetGameType();
		questions = new ShapeGameQuestionClass[0];
		if (gameType == null || gameType.items.Length == 0)
		{
			return;
		}

		int[] indexes = new int[gameType.items.Length];
		for (int i = 0; i < indexes.Length; i++)
		{
			indexes[i] = i;
		}
		indexes = Randomize(indexes);

		for (int q = 0; q < gameType.maxQuestion; q++)
		{
			if (gameType.uniqueItems && q >= indexes.Length)
			{
				break;
			}
			ShapeGameItem item = gameType.items[indexes[q % indexes.Length]];
			ShapeGameQuestionClass question = new ShapeGameQuestionClass();
			question.gameObject = item.gameObject;
			question.wrongImages = new string[0];
			for (int i = 0; i < item.images.Length; i++)
			{
				bool right = i < item.right.Length && item.right[i];
				if (right && string.IsNullOrEmpty(question.rightImage))
				{
					question.rightImage = item.images[i];
				}
				else if (!right && question.wrongImages.Length < gameType.variantCount - 1)
				{
					question.wrongImages = question.wrongImages.Concat(new string[] { item.images[i] }).ToArray();
				}
			}
			question.textureIndex = q;
			questions = questions.Concat(new ShapeGameQuestionClass[] { question }).ToArray();
		}
	}

	public virtual Texture2D GetTexture(string textureName)
	{
		ShapeGameType gameType = GetGameType();
		if (gameType != null && gameType.textures != null)
		{
			foreach (Texture2D texture in gameType.textures)
			{
				if (texture && texture.name == textureName)
				{
					return texture;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Shows the shape of the current question alone and its pictures in random corners; the
	/// right picture is image 0.
	/// </summary>
	public virtual void ShowQuestion()
	{
		if (questionIndex >= questions.Length)
		{
			guiVisible = false;
			return;
		}

		ShapeGameQuestionClass question = questions[questionIndex];
		foreach (ShapeGameQuestionClass other in questions)
		{
			if (other.gameObject)
			{
				other.gameObject.SetActive(false);
			}
		}
		if (question.gameObject)
		{
			question.gameObject.SetActive(true);
		}

		guiVisible = true;
		answered = false;
		if (shapeGameLogicUIManager)
		{
			shapeGameLogicUIManager.SetRandomOrder();
			shapeGameLogicUIManager.ShowImages();
			shapeGameLogicUIManager.SetImageTexture(0, GetTexture(question.rightImage));
			// The other three corners take the wrong pictures, and are emptied where there are fewer.
			for (int i = 0; i < 3; i++)
			{
				shapeGameLogicUIManager.SetImageTexture(i + 1, i < question.wrongImages.Length ? GetTexture(question.wrongImages[i]) : null);
			}
		}
	}

	/// <summary>
	/// imageIndex 0 is the right picture: the wrong ones are hidden and the next question follows;
	/// any other picture counts as a wrong answer.
	/// </summary>
	public virtual void DoClick(int imageIndex)
	{
		if (!IsGUIVisible() || answered || imageIndex < 0)
		{
			return;
		}

		if (imageIndex == 0)
		{
			answered = true;
			DoRight();
			if (shapeGameLogicUIManager)
			{
				shapeGameLogicUIManager.HideWrongImages();
			}
			StartCoroutine(NextQuestion());
		}
		else
		{
			DoWrong();
		}
	}

	/// <summary>
	/// Each answer is rated, but the game moves through its own questions (NextQuestion): the logic
	/// control hears what next only after the last one, so a right answer does not end the game.
	/// </summary>
	public override void DoWhatNext()
	{
		if (questionIndex >= questions.Length)
		{
			base.DoWhatNext();
		}
	}

	public virtual IEnumerator NextQuestion()
	{
		yield return new WaitForSeconds(nextQuestionDelay);
		questionIndex++;
		if (questionIndex < questions.Length)
		{
			ShowQuestion();
		}
		else if (logicControl)
		{
			DoWhatNext();
		}
		else
		{
			DoExitLogic(false);
		}
	}
}
