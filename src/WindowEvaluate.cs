/*
 * Shows an end-of-exercise score summary. Callers pass counts to SetScores, which stores them,
 * picks optional reward images for scores of 80% or more, and pushes scores, percentage and
 * evaluation text to an attached GUIHierarchyWindowEvaluate when one is set. Localized labels come
 * either from an XML child chosen by xmlChildIndex or from the language service JSON. Update loads
 * them lazily, once per enable or language change, and keeps each label both as shown
 * (RTL-converted) and raw for speech. Content draws the immediate-mode layout on each GUI pass
 * from the stored scores and texts, and the restart button raises a custom event.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

[System.Serializable]
[AddComponentMenu("Accessories/Windows/WindowEvaluate")]
public class WindowEvaluate : kWindow
{	
	/// <summary>
	/// Pools used by SetScores: one random entry comes from imagesExcellent at exactly 100% and
	/// from imagesRight at 80–99%; below 80 no image is shown.
	/// </summary>
	public Texture2D[] imagesExcellent = new Texture2D[0];
	public Texture2D[] imagesRight = new Texture2D[0];
	public bool mirroring = true;
	/// <summary>
	/// Matched by reference in IsTextureInExceptions; MirrorTexture returns textures listed here
	/// unflipped, so both sides show the same image.
	/// </summary>
	public Texture2D[] mirroringExceptions = new Texture2D[0];
	/// <summary>
	/// Any value above -1 makes AddText read labels from that child of the language XML instead of
	/// the service JSON.
	/// </summary>
	public int xmlChildIndex = -1;
	protected bool texturesVisible = true;

	/// <summary>
	/// False means the text dictionaries are stale; Update reloads them on its next call and sets
	/// this back to true, while UpdateTexts and OnDisable clear it.
	/// </summary>
	protected bool textsUpdated = false;

	protected Dictionary<string, string> texts = new Dictionary<string, string>();
	/// <summary>
	/// Same keys as texts but without RTL conversion; GetRawEvaluationText reads it for
	/// text-to-speech.
	/// </summary>
	protected Dictionary<string, string> rawTexts = new Dictionary<string, string>();

	protected int scoreCorrect;
	protected int scoreWrong;
	protected int currentQuestion;
	protected int maxQuestion;

	protected Texture2D textureLeft;
	protected Texture2D textureRight;

	/// <summary>
	/// Key under windows/ in the service JSON that holds this window's title and labels.
	/// </summary>
	protected string evaluateKey = "evaluate";

	protected GUIHierarchyWindowEvaluate guiHierarchyWindowEvaluate;

	/// <summary>
	/// Default size is scaled by kGlobals.skinSize, e.g. 360 at skin size 1.5 gives width 540.
	/// OnLanguageChanged also calls this, which undoes any height growth done in Content.
	/// </summary>
	public virtual void Reset()
	{
		width = Mathf.FloorToInt(360f * kGlobals.skinSize);
		height = Mathf.FloorToInt(255f * kGlobals.skinSize);
		closable = false;
		titleAlign = WindowTitleAlign.Center;
		horizontalAlign = HorizontalAlign.Center;
		verticalAlign = VerticalAlign.Center;
	}

	public override void Update() 
	{
		base.Update();

		// Texts are loaded here before speech is requested, because GetRawEvaluationText only
		// reads the dictionaries and never fills them.
		if(!textsUpdated)
		{
			GetWindowTitle();
			GetWindowTexts();

			// The percent comes from the stored scores, so speech reflects the last SetScores
			// call.
			k.textToSpeech.GetSpeechByType(GetRawEvaluationText(GetScorePercent(scoreCorrect, scoreWrong)), "WindowEvaluate");

			textsUpdated = true;
		}
	}

	public virtual void UpdateTexts()
	{
		textsUpdated = false;
	}

	public virtual void SetScores(
		int _scoreCorrect,
		int _scoreWrong,
		int _currentQuestion,
		int _maxQuestion,
		bool showTextures
	)
	{
		int scorePercent = 0;

		this.scoreCorrect = _scoreCorrect;
		this.scoreWrong = _scoreWrong;
		this.currentQuestion = _currentQuestion;
		this.maxQuestion = _maxQuestion;

		// Old images are cleared first, so a score below 80, or showTextures false, leaves no
		// image from a previous round.
		SetTextures(null, null);
		SetTexturesVisible(false);

		if(showTextures)
		{
			Texture2D texture = null;
			// The percentage rounds up: 199 correct and 1 wrong give 99.5, which becomes 100 and
			// so selects imagesExcellent.
			scorePercent = GetScorePercent(this.scoreCorrect, this.scoreWrong);
			if(scorePercent == 100)
			{
				texture = GetRandomTexture(imagesExcellent);
				// Left gets a fresh copy of the picked image and right gets its horizontal mirror;
				// both are null when the pool is empty.
				SetTextures(SmoothTexture(texture), MirrorTexture(texture));
				SetTexturesVisible(true);
			}
			else if(scorePercent >= 80)
			{
				texture = GetRandomTexture(imagesRight);
				SetTextures(SmoothTexture(texture), MirrorTexture(texture));
				SetTexturesVisible(true);
			}

			if(guiHierarchyWindowEvaluate != null)
			{
				// Receives the unmirrored source image, or null when the score is below 80.
				guiHierarchyWindowEvaluate.SetTexture(texture);
			}
		}

		if(guiHierarchyWindowEvaluate != null)
		{
			guiHierarchyWindowEvaluate.SetScores(_scoreCorrect, _scoreWrong, _currentQuestion, _maxQuestion);
			// When showTextures is false, scorePercent stays 0, so the hierarchy gets the lowest
			// band's evaluation text whatever the counts are.
			guiHierarchyWindowEvaluate.SetScorePercent(scorePercent);
			guiHierarchyWindowEvaluate.SetEvaluationText(GetEvaluationText(scorePercent));
		}
	}

	public virtual void SetScores(
		int _scoreCorrect,
		int _scoreWrong,
		int _currentQuestion,
		int _maxQuestion
	)
	{
		SetScores(_scoreCorrect, _scoreWrong, _currentQuestion, _maxQuestion, true);
	}

	public virtual void ResetScores()
	{
		// Zero counts with no images; the hierarchy receives 0% and the evaluation_1 text.
		SetScores(0, 0, 0, 0, false);
	}

	public virtual void SetTexturesVisible(bool visible)
	{
		texturesVisible = visible;
	}

	public virtual bool GetTexturesVisible()
	{
		return texturesVisible;
	}

	public override void Content(Rect rect, bool isRTL, Event eventReference)
	{
		GUILayoutOption[] options;

		// Recomputed on each GUI pass from the stored scores rather than cached.
		int scorePercent = GetScorePercent(scoreCorrect, scoreWrong);

		GUILayout.BeginVertical();

		GUILayout.Space(8 * kGlobals.skinSize);

		GUILayout.BeginHorizontal();

		GUILayout.FlexibleSpace();
		// Direct indexing throws KeyNotFoundException unless GetWindowTexts has already filled
		// texts; Update or GetEvaluationText does that.
		GUILayout.Label(texts["done"]);
		GUILayout.FlexibleSpace();

		GUILayout.EndHorizontal();

		GUILayout.Space(8 * kGlobals.skinSize);

		GUILayout.BeginHorizontal();

		if(textureLeft)
		{
			GUILayout.BeginVertical();
			GUILayout.Space(10 * kGlobals.skinSize);
			GUILayout.BeginHorizontal();

			GUILayout.FlexibleSpace();
			GUIStyle styleLeft = new GUIStyle();
			styleLeft.normal.background = textureLeft;
			options = new GUILayoutOption[] {
				GUILayout.Width(textureLeft.width * kGlobals.skinSize),
				GUILayout.Height(textureLeft.height * kGlobals.skinSize)
			};
			GUILayout.Box(new GUIContent(""), styleLeft, options);
			GUILayout.FlexibleSpace();

			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
		}
		else
		{
			GUILayout.FlexibleSpace();
		}

		// The middle column gets the width left after both image widths, counting 70 per side when
		// an image is absent; e.g. rect width 540 with two 100px images at skin size 1 leaves 340.
		float contentWidth = rect.width - 
		(
			(textureLeft ? textureLeft.width : 70) * kGlobals.skinSize + 
			(textureRight ? textureRight.width : 70) * kGlobals.skinSize
		);
		GUILayout.BeginVertical(GUILayout.Width(contentWidth));		

		GUIDrawItem(texts["all"], maxQuestion, "", "Label Black", isRTL, eventReference);
		GUIDrawItem(texts["correct"], scoreCorrect, "", "Label Green", isRTL, eventReference);
		GUIDrawItem(texts["wrong"], scoreWrong, "", "Label Red", isRTL, eventReference);
		GUIDrawItem(texts["evaluation"], scorePercent, "%", "Label Black", isRTL, eventReference);

		GUILayout.EndVertical();

		if(textureRight)
		{
			GUILayout.BeginVertical();
			GUILayout.Space(10 * kGlobals.skinSize);
			GUILayout.BeginHorizontal();

			GUILayout.FlexibleSpace();
			GUIStyle styleRight = new GUIStyle();
			styleRight.normal.background = textureRight;
			options = new GUILayoutOption[] {
				GUILayout.Width(textureRight.width * kGlobals.skinSize),
				GUILayout.Height(textureRight.height * kGlobals.skinSize)
			};
			GUILayout.Box(new GUIContent(""), styleRight, options);
			GUILayout.FlexibleSpace();

			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
		}
		else
		{
			GUILayout.FlexibleSpace();
		}

		GUILayout.EndHorizontal();

		GUILayout.Space(8 * kGlobals.skinSize);
		GUILayout.BeginHorizontal();

		GUILayout.FlexibleSpace();
		// Green bold at 80% and above, red bold below, the same threshold as the reward images;
		// GetEvaluationText also rebuilds the text dictionaries on every GUI pass.
		GUILayout.Label(GetEvaluationText(scorePercent), scorePercent >= 80 ? "Label Green Bold" : "Label Red Bold");
		GUILayout.FlexibleSpace();

		GUILayout.EndHorizontal();
		GUILayout.Space(8f * kGlobals.skinSize);
		GUILayout.Box("", "Evaluate Separator");

		if(GUILayout.Button(texts["restartButton"], "Evaluate Button Restart"))
		{
			DoRestartClick();
		}

		GUILayout.EndVertical();
		// Layout sizes are final only during Repaint. If the content measured taller than the
		// window's content area, height grows by the difference; it never shrinks here, and only
		// Reset restores the default.
		if(Event.current.type == EventType.Repaint) 
		{
			if(contentRect.height < GUILayoutUtility.GetLastRect().height)
			{
				height += Mathf.FloorToInt(GUILayoutUtility.GetLastRect().height - contentRect.height);
			}
		}
	}

	protected virtual void GUIDrawItem(string title, int value, string measure, string styleName, bool isRTL, Event eventReference)
	{
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();		

		if(isRTL)
		{
			// In RTL the unit comes before the number, e.g. "%75", and the value column is drawn
			// first.
			GUILayout.Label(measure + value, styleName, GUILayout.Width(40f * kGlobals.skinSize));
			GUILayout.Label(title, GUILayout.Width(120f * kGlobals.skinSize));
		}
		else
		{
			GUILayout.Label(title, GUILayout.Width(120f * kGlobals.skinSize));
			GUILayout.Label(value + measure, styleName, GUILayout.Width(40f * kGlobals.skinSize));
		}

		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(2f * kGlobals.skinSize);
	}

	protected virtual void GetWindowTitle()
	{
		// This placeholder is kept when the key is missing or reading fails.
		this.title = "...";

		// Only the windows/evaluate path is checked; a missing title key beneath it still throws,
		// and the catch logs it.
		bool result = kJson.JsonContainsKey(kData.language.service, "windows/" + evaluateKey);
		if(result)
		{

			try
			{
				title = kJson.JsonToString(kData.language.service["windows"][evaluateKey]["title"]);
				if(kService.data.IsRightToLeft())
				{
					title = kConverter.TextToRTL(title);
				}

				if(guiHierarchyWindowEvaluate != null)
				{
					guiHierarchyWindowEvaluate.SetTitle(title);
				}
			}
			catch(Exception)
			{
				RenderSharp.Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_SERVICE_LANG);
			}
		}
	}

	public virtual void GetWindowTexts()
	{
		// Clearing first is required because Dictionary.Add throws on duplicate keys, and this
		// runs on every reload and every GetEvaluationText call.
		texts.Clear();
		rawTexts.Clear();

		AddText("done");
		AddText("all");
		AddText("wrong");
		AddText("correct");
		AddText("evaluation");
		AddText("evaluation_1");
		AddText("evaluation_2");
		AddText("evaluation_3");
		AddText("evaluation_4");
		AddText("evaluation_5");
		AddText("evaluation_6");
		AddText("restartButton");
	}

	/// <summary>
	/// Stores one label in both dictionaries and forwards the displayed version to the hierarchy.
	/// The XML source uses an empty string for a missing attribute; the JSON source uses "..." when
	/// the key is absent or unreadable.
	/// </summary>
	protected virtual void AddText(string id)
	{
		string text = null;
		if(xmlChildIndex > -1)
		{
			text = kData.language.dataXML.children[xmlChildIndex].attributes[id] ?? "";
			// The raw copy is taken before RTL conversion.
			rawTexts.Add(id, text);
			if(k.data.IsRightToLeft())
			{
				text = kConverter.TextToRTL(text);
			}			
			texts.Add(id, text);

			if(guiHierarchyWindowEvaluate != null)
			{
				guiHierarchyWindowEvaluate.AddText(id, text);
			}
		}
		else if(!kUtils.StringEmpty(id))
		{
			bool result = kJson.JsonContainsKey(kData.language.service, "windows/" + evaluateKey + "/" + id);
			if(result)
			{
				try
				{
					text = kJson.JsonToString(kData.language.service["windows"][evaluateKey][id]);
					rawTexts.Add(id, text);
					if(k.data.IsRightToLeft())
					{
						text = kConverter.TextToRTL(text);
					}
					texts.Add(id, text);

					if(guiHierarchyWindowEvaluate != null)
					{
						guiHierarchyWindowEvaluate.AddText(id, text);
					}
				}
				catch(Exception)
				{
					texts.Add(id, "...");
					rawTexts.Add(id, "...");

					if(guiHierarchyWindowEvaluate != null)
					{
						guiHierarchyWindowEvaluate.AddText(id, "...");
					}
				}
			}
			else
			{
				// A missing key still inserts "..." into both dictionaries, so Content's direct
				// lookups find every id.
				texts.Add(id, "...");
				rawTexts.Add(id, "...");

				if(guiHierarchyWindowEvaluate != null)
				{
					guiHierarchyWindowEvaluate.AddText(id, "...");
				}
			}
		}
	}

	/// <summary>
	/// Reference comparison against the inspector list.
	/// </summary>
	protected virtual bool IsTextureInExceptions(Texture2D texture)
	{
		bool result = false;

		for(int i = 0; i < mirroringExceptions.Length; i++)
		{
			if(texture == mirroringExceptions[i])
			{
				result = true;
				break;
			}
		}

		return result;
	}
	
	/// <summary>
	/// Matches by texture name against kConstants.EVALUATE_INTERNAL_EXCEPTIONS rather than by
	/// reference.
	/// </summary>
	protected virtual bool IsTextureInInternalExceptions(Texture2D texture)
	{
		bool result = false;

		for(int i = 0; i < kConstants.EVALUATE_INTERNAL_EXCEPTIONS.Length; i++)
		{
			if(texture.name == kConstants.EVALUATE_INTERNAL_EXCEPTIONS[i])
			{
				result = true;
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// Returns a new ARGB32 texture flipped left to right, the same object for excepted textures,
	/// or null for null. GetPixels requires the source texture to be readable.
	/// </summary>
	protected virtual Texture2D MirrorTexture(Texture2D texture)
	{
		if(texture)
		{
			if(IsTextureInInternalExceptions(texture) || IsTextureInExceptions(texture))
			{
				return texture;
			}

			Texture2D mirroredTexture = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
			Color[] pixels = texture.GetPixels();
			Color[] newPixels = new Color[pixels.Length];

			int j = 0;
			for(int i = 0; i < texture.height; i++)
			{
				// Walks each source row from right to left while j advances left to right; e.g.
				// with width 4, destination columns 0..3 of row i take source columns 3..0.
				for(int k = texture.width - 1; k >= 0; k--)
				{
					newPixels[i * texture.width + j] = pixels[i * texture.width + k];
					j++;
				}
				j = 0;
			}

			mirroredTexture.SetPixels(newPixels);
			mirroredTexture.Apply();

			return mirroredTexture;
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Copies the pixels into a new ARGB32 texture without mipmaps, so the result is a separate
	/// object from the source asset.
	/// </summary>
	protected virtual Texture2D SmoothTexture(Texture2D texture)
	{
		if(texture)
		{
			Texture2D newTexture = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
			Color[] pixels = texture.GetPixels();
			newTexture.SetPixels(pixels);
			newTexture.Apply();

			return newTexture;
		}
		else
		{
			return null;
		}
	}

	protected virtual void SetTextures(Texture2D left, Texture2D right)
	{
		textureLeft = left;
		textureRight = right;
	}

	/// <summary>
	/// Uniform pick: the int overload of Random.Range excludes the upper bound, so every index from
	/// 0 to Length-1 is possible. A null or empty array gives null.
	/// </summary>
	protected virtual Texture2D GetRandomTexture(Texture2D[] fromArray)
	{
		Texture2D texture = null;
		if(fromArray != null && fromArray.Length > 0)
		{
			texture = fromArray[UnityEngine.Random.Range(0, fromArray.Length)];
		}
		return texture;
	}

	/// <summary>
	/// Percentage of correct answers rounded up, e.g. 7 correct and 2 wrong give 100/9*7 = 77.8,
	/// which becomes 78. No answers give 0.
	/// </summary>
	protected virtual int GetScorePercent(int _scoreCorrect, int _scoreWrong)
	{
		int scorePercent = 0;
		
		if(_scoreCorrect + _scoreWrong > 0)
		{
			float scorePercentFloat = 100f / (_scoreCorrect + _scoreWrong) * _scoreCorrect;
			scorePercent = Mathf.CeilToInt(scorePercentFloat);
		}
		else
		{
			scorePercent = 0;
		}

		// safety check --------------------------------------------
		
		if(scorePercent > 100)
		{
			// Float rounding in the division and product can land just above 100 before the
			// ceiling; this caps the result.
			scorePercent = 100;
		}

		return scorePercent;
	}

	/// <summary>
	/// Bands: 100 uses evaluation_6, 80–99 evaluation_5, 60–79 evaluation_4, 40–59 evaluation_3,
	/// 20–39 evaluation_2 and anything lower evaluation_1. All texts are reloaded first, so each
	/// call rebuilds both dictionaries and re-sends them to the hierarchy; an absent key gives an
	/// empty string.
	/// </summary>
	public virtual string GetEvaluationText(int scorePercent)
	{
		GetWindowTexts();

		string evaluationText = "";

		if(scorePercent == 100)
		{
			if(texts.ContainsKey("evaluation_6"))
			{
				evaluationText = texts["evaluation_6"];
			}
		}
		else if(scorePercent >= 80)
		{
			if(texts.ContainsKey("evaluation_5"))
			{
				evaluationText = texts["evaluation_5"];
			}
		}
		else if(scorePercent >= 60)
		{
			if(texts.ContainsKey("evaluation_4"))
			{
				evaluationText = texts["evaluation_4"];
			}
		}
		else if(scorePercent >= 40)
		{
			if(texts.ContainsKey("evaluation_3"))
			{
				evaluationText = texts["evaluation_3"];
			}
		}
		else if(scorePercent >= 20)
		{
			if(texts.ContainsKey("evaluation_2"))
			{
				evaluationText = texts["evaluation_2"];
			}
		}
		else
		{
			if(texts.ContainsKey("evaluation_1"))
			{
				evaluationText = texts["evaluation_1"];
			}
		}

		return evaluationText;
	}

	/// <summary>
	/// Same bands as GetEvaluationText, but it reads the unconverted rawTexts and does not reload.
	/// The key check on texts works because AddText fills both dictionaries together.
	/// </summary>
	public virtual string GetRawEvaluationText(int scorePercent)
	{
		string evaluationText = "";

		if(scorePercent == 100)
		{
			if(texts.ContainsKey("evaluation_6"))
			{
				evaluationText = rawTexts["evaluation_6"];
			}
		}
		else if(scorePercent >= 80)
		{
			if(texts.ContainsKey("evaluation_5"))
			{
				evaluationText = rawTexts["evaluation_5"];
			}
		}
		else if(scorePercent >= 60)
		{
			if(texts.ContainsKey("evaluation_4"))
			{
				evaluationText = rawTexts["evaluation_4"];
			}
		}
		else if(scorePercent >= 40)
		{
			if(texts.ContainsKey("evaluation_3"))
			{
				evaluationText = rawTexts["evaluation_3"];
			}
		}
		else if(scorePercent >= 20)
		{
			if(texts.ContainsKey("evaluation_2"))
			{
				evaluationText = rawTexts["evaluation_2"];
			}
		}
		else
		{
			if(texts.ContainsKey("evaluation_1"))
			{
				evaluationText = rawTexts["evaluation_1"];
			}
		}

		return evaluationText;	
	}

	public virtual void DoRestartClick()
	{
		// Listeners receive a one-element argument array whose entry is null.
		kService.events.DoCustomEvent("OnEvaluateRestartClicked", new object[1]);
	}

	public override void OnDisable()
	{
		// Forces a fresh text load on the next Update after the window is enabled again.
		textsUpdated = false;
		base.OnDisable();
	}

    public override void OnLanguageChanged(object[] _params)
    {
		// Before initialization only the size is reset; texts load on the first Update anyway.
		if(initialized)
		{
        	UpdateTexts();
		}
		Reset();
    }

	public override void SetGUIHierarchyWindow(GUIHierarchyWindow _guiHierarchyWindow)
	{
		this.guiHierarchyWindow = _guiHierarchyWindow;

		try
		{
			// A hierarchy window of another type makes the cast throw; that is logged as a
			// warning, and the typed reference keeps its previous value.
			SetGUIHierarchyWindowEvaluate((GUIHierarchyWindowEvaluate)guiHierarchyWindow);
		}
		catch(Exception e)
		{
			RenderSharp.Debug.LogWarning(e.ToString());
		}
	}

	public virtual void SetGUIHierarchyWindowEvaluate(GUIHierarchyWindowEvaluate _guiHierarchyWindowEvaluate)
	{
		this.guiHierarchyWindowEvaluate = _guiHierarchyWindowEvaluate;
	}

	/// <summary>
	/// Matches the type that SetGUIHierarchyWindow casts to.
	/// </summary>
	public override Type GetGUIHierarchyWindowType()
	{
		return typeof(GUIHierarchyWindowEvaluate);
	}
}
