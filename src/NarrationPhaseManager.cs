/*
 * Keeps a set of legacy Animation components in step with a per-language narration timeline, so
 * that one animation can follow narrations of different lengths. Language and phase data come from
 * an XML config: UpdateConfig builds NarrationLanguageData entries with phases (start time, skip
 * flag, segment type), a silent dummy audio clip and a dummy animation clip. UpdatePhaseData then
 * derives each phase's length, playback speed and inspector label. During play, Update reads the
 * player's time and passes it to GetAnimationTime, which finds the current phase, maps narration
 * time onto animation time through phaseArray and drives the fade screen near phase boundaries.
 * OnReady must run after Awake has found the data components, because loading goes OnReady →
 * LoadConfig → AppendConfig → UpdateConfig → UpdatePhaseData/OnLanguageChanged.
 */
using System;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// ExecuteInEditMode makes Update run in the editor too, so the loadConfig/printConfig inspector
/// flags also work outside play mode; the Application.isPlaying checks keep syncing and fading to
/// play mode.
/// </summary>
[System.Serializable]
[ExecuteInEditMode]
public class NarrationPhaseManager : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	/// <summary>
	/// Legacy Animation components whose clip time is driven here; UpdatePhaseData fills the array
	/// from the player's animationList entry only while it is empty.
	/// </summary>
	public Animation[] animations = new Animation[] { };
	public kAnimationPlayer player;
	/// <summary>
	/// Index into player.animationList of the entry this manager follows; Update syncs only while
	/// player.animationIndex equals it.
	/// </summary>
	public int animationIndex;
	public FadeScreen fadeScreen;
	/// <summary>
	/// fadeOutDuration plus fadeLength is the window around a phase boundary in which
	/// GetAnimationTime darkens the fade screen.
	/// </summary>
	public float fadeOutDuration = 0.1f;
	public float fadeLength;
	public bool manualPhaseSettings = false;
	public bool getPhases = false;
	/// <summary>
	/// Start time of each phase in animation clip time, indexed in parallel with each language's
	/// phaseData, so it needs at least as many entries as the phases it is read for.
	/// </summary>
	public float[] phaseArray = new float[] { };
	public NarrationLanguageData[] languageData = new NarrationLanguageData[] { };
	/// <summary>
	/// Stays -1 until SetCurrentLanguageIndex runs; GetAnimationTime does nothing while it is -1 or
	/// out of range.
	/// </summary>
	int currentLanguageIndex = -1;
	int defaultLanguageIndex = -1;
	/// <summary>
	/// Minimum digit count for zero-padded labels, used only when labels are not shown in minutes.
	/// </summary>
	int phaseNameDecimalCount = 3;
	bool phaseNameInMinutes = true;
	public static string version = "1.0.11";
	/// <summary>
	/// Alpha the fade screen is set to on language change and when this animation stops being
	/// played.
	/// </summary>
	float MAX_ALPHA = 0.5f;
	public bool destroyDebugSounds = false;
	bool playerAvailable = true;

	//config
	public bool loadConfig = false;
	/// <summary>
	/// Together with loadConfig, a one-shot inspector trigger that Update consumes and resets to
	/// false.
	/// </summary>
	public bool printConfig = false;
	/// <summary>
	/// Which child of the config root holds the language nodes.
	/// </summary>
	public int xmlChildNum = 0;
	/// <summary>
	/// Its current clip's state speed is read as a pause signal: speed 0 there freezes the synced
	/// animations.
	/// </summary>
	[HideInInspector]
	public Animation dummyAnimation;
	bool getLanguageData = true;
	bool getPlayerData = true;
	bool playerWasEnabled = false;
	bool playerWasPlaying = false;
	bool xmlConfigLoaded = false;
	XMLNode xmlNode;
	kDataSource dataSource;
	ConfigData configData;
	kData data;
	string configURL;
	string dbinitURL;
	string[] languages = new string[] { };

	/// <summary>
	/// Scratch results of the latest GetAnimationTime call, kept as fields so they persist between
	/// calls.
	/// </summary>
	float originalSegmentLength;
	float segmentTimeScale;
	float originalSegmentFrom;
	int nextIndex;
	int phaseIndex;

	/// <summary>
	/// Looks up the scene components the rest of the class relies on; dataSource and configData
	/// must exist, since they are used here without null checks.
	/// </summary>
	public virtual void Awake()
	{
		if (!player) { player = FindObjectOfType<kAnimationPlayer>(); }
		dataSource = FindObjectOfType<kDataSource>();
		configData = FindObjectOfType<ConfigData>();
		data = FindObjectOfType<kData>();
		configURL = "config/narrationphasemanager.xml";
		dbinitURL = "dbinit.txt";
		k.converter = FindObjectOfType<kConverter>();
		// Relative config paths become full URLs through the data source; GetLanguages later
		// downloads dbinitURL.
		configURL = dataSource.GetFileUrl(configURL);
		dbinitURL = dataSource.GetFileUrl(dbinitURL);
		configData.SetConfigEnabled(true);
		enabled = true;
	}

	public virtual void Start()
	{
		SetupVersionNote();
		if (Application.isPlaying)
		{
			// Scriptable fading leaves the fade screen's alpha to the SetAlpha calls in this
			// class.
			if (fadeScreen) { fadeScreen.method = ScreenFadingMethod.Scriptable; }
		}
		playerAvailable = player != null;
	}

	public virtual void SetupVersionNote()
	{
	}

	/// <summary>
	/// Starts loading the config with no delay; the coroutine still waits one WaitForSeconds before
	/// appending.
	/// </summary>
	public virtual void OnReady()
	{
		StartCoroutine(LoadConfig(0));
	}

	/// <summary>
	/// Falls back to index 0 and prefers the entry named "hu" if one exists, storing the result as
	/// both the current and the default index.
	/// </summary>
	public virtual void SetCurrentLanguageIndex()
	{
		currentLanguageIndex = 0;
		defaultLanguageIndex = 0;
		for (int i = 0; i < languageData.Length; i++)
		{
			if (languageData[i].name == "hu")
			{
				currentLanguageIndex = i;
				defaultLanguageIndex = i;
				break;
			}
		}
	}

	public virtual int GetCurrentLanguageIndex()
	{
		return currentLanguageIndex;
	}

	/// <summary>
	/// Picks the language whose name matches _params[1], ignoring case, and falls back to the
	/// default index otherwise; then switches the dummy clip, dims the screen and resets the
	/// player's entry timing.
	/// </summary>
	public virtual void OnLanguageChanged(object[] _params)
	{
		string previousLanguageName = "";
		SetCurrentLanguageIndex();
		if (_params.Length > 0)
		{
			string currentLanguageName = Convert.ToString(_params[0]);
		}
		if (_params.Length > 1) { previousLanguageName = Convert.ToString(_params[1]); }
		// Resetting before the search keeps an unmatched name from leaving a stale index behind.
		currentLanguageIndex = defaultLanguageIndex;
		for (int i = 0; i < languageData.Length; i++)
		{
			if (_params.Length > 1 && languageData[i].name.ToLower() == previousLanguageName.ToLower())
			{
				currentLanguageIndex = i;
				break;
			}
		}

		// The dummy clip length equals the narration length, so the player can time this entry
		// against the selected language.
		if (dummyAnimation != null && currentLanguageIndex < languageData.Length)
		{
			dummyAnimation.clip = languageData[currentLanguageIndex].dummyAnimationClip;
			if (dummyAnimation[dummyAnimation.clip.name] != null) { dummyAnimation[dummyAnimation.clip.name].enabled = true; }
		}
		if (fadeScreen) { fadeScreen.SetAlpha(MAX_ALPHA); }
		if (player && Application.isPlaying)
		{
			// Clears any speed or time window on the player entry so the narration plays at its
			// natural length; SetupLength then recomputes the entry only while the player is
			// enabled.
			player.animationList[animationIndex].adjustSpeedToLongestSound = false;
			player.animationList[animationIndex].startTime = 0;
			player.animationList[animationIndex].endTime = 0;
			player.animationList[animationIndex].speed = 1;
			if (player.enabled) { player.SetupLength(); }
		}
	}

	/// <summary>
	/// Maps a narration time in seconds onto each animation's clip time, following the current
	/// phase's segment type; when setSpeed is true, Stretch segments also get their playback speed.
	/// </summary>
	public virtual void GetAnimationTime(float playerTime, bool setSpeed)
	{
		int i = 0;
		int j = 0;
		if (currentLanguageIndex == -1 || currentLanguageIndex >= languageData.Length) { return; }
		originalSegmentFrom = 0;
		nextIndex = -1;
		phaseIndex = -1;
		// Picks the last non-skipped phase whose start is at or before playerTime. Example: starts
		// 0, 10, 20 with time 12 → j=1 stops because the next start 20 > 12.
		for (j = 0; j < languageData[currentLanguageIndex].phaseData.Length; j++)
		{
			if (!languageData[currentLanguageIndex].phaseData[j].skip && languageData[currentLanguageIndex].phaseData[j].from <= playerTime)
			{
				nextIndex = -1;
				for (i = j + 1; i < languageData[currentLanguageIndex].phaseData.Length; i++)
				{
					if (!languageData[currentLanguageIndex].phaseData[i].skip) { nextIndex = i; break; }
				}
				if (nextIndex > -1 && languageData[currentLanguageIndex].phaseData[nextIndex].from > playerTime)
				{
					phaseIndex = j;
					break;
				}
				phaseIndex = j;
			}
		}
		if (phaseIndex > -1)
		{
			int prevIndex = -1;
			// Searches down from a phase that is already non-skipped, so prevIndex comes out as
			// phaseIndex and prevFrom is the current phase's start.
			for (i = phaseIndex; i >= 0; i--)
			{
				if (!languageData[currentLanguageIndex].phaseData[i].skip) { prevIndex = i; break; }
			}
			if (phaseIndex < languageData[currentLanguageIndex].phaseData.Length - 1)
			{
				// Animation-side length of the phase: the gap to the next phaseArray entry, or to
				// the end of the first animation's clip for the last phase.
				originalSegmentLength = phaseArray[phaseIndex + 1] - phaseArray[phaseIndex];
			}
			else
			{
				originalSegmentLength = animations[0].clip.length - phaseArray[phaseIndex];
			}
			originalSegmentFrom = phaseArray[phaseIndex];
			for (j = 0; j < animations.Length; j++)
			{
				// Fraction of the narration phase already elapsed: start 10, length 5, time 12
				// gives 0.4.
				segmentTimeScale = (playerTime - languageData[currentLanguageIndex].phaseData[phaseIndex].from) / languageData[currentLanguageIndex].phaseData[phaseIndex].length;
				if (languageData[currentLanguageIndex].phaseData[phaseIndex].segmentType == NarrationPhaseSegmentType.Stretch)
				{
					// Stretch spreads the whole animation segment over the narration phase:
					// segment 20..30 at fraction 0.4 gives clip time 24.
					animations[j][animations[j].clip.name].time = phaseArray[phaseIndex] + segmentTimeScale * originalSegmentLength;
					if (setSpeed)
					{
						// A dummy animation with speed 0 means the narration is paused, so the
						// animation is frozen rather than given the phase speed.
						if (dummyAnimation[dummyAnimation.clip.name] != null && dummyAnimation[dummyAnimation.clip.name].speed == 0)
						{
							animations[j][animations[j].clip.name].speed = 0;
						}
						else
						{
							animations[j][animations[j].clip.name].speed = languageData[currentLanguageIndex].phaseData[phaseIndex].speed;
						}
					}
				}
				else if (languageData[currentLanguageIndex].phaseData[phaseIndex].segmentType == NarrationPhaseSegmentType.Begin)
				{
					// Begin plays the segment at normal speed from its start, so extra animation
					// at the end is never reached before the next phase.
					animations[j][animations[j].clip.name].time = phaseArray[phaseIndex] + playerTime - languageData[currentLanguageIndex].phaseData[phaseIndex].from;
				}
				else if (languageData[currentLanguageIndex].phaseData[phaseIndex].segmentType == NarrationPhaseSegmentType.End)
				{
					// End aligns the segment's end with the phase end: segment 20..30 (10 s),
					// narration 10..15 (5 s), time 12 → 20 + 2 + 5 = 27, reaching 30 at time 15.
					animations[j][animations[j].clip.name].time = phaseArray[phaseIndex] + playerTime - languageData[currentLanguageIndex].phaseData[phaseIndex].from + (originalSegmentLength - languageData[currentLanguageIndex].phaseData[phaseIndex].length);
				}
			}

			//fade
			if (fadeScreen)
			{
				float prevFrom = 0;
				if (prevIndex > -1)
				{
					prevFrom = languageData[currentLanguageIndex].phaseData[prevIndex].from;
				}
				float nextFrom = 0;
				if (nextIndex > -1 && phaseIndex < languageData[currentLanguageIndex].phaseData.Length - 1)
				{
					nextFrom = languageData[currentLanguageIndex].phaseData[nextIndex].from;
				}
				// Distance to the nearer of the current phase start and the next phase start (0
				// when there is no next phase).
				float transTime = Mathf.Min(Mathf.Abs(playerTime - prevFrom), Mathf.Abs(playerTime - nextFrom));
				if (transTime <= fadeOutDuration + fadeLength)
				{
					// Alpha rises linearly as a boundary nears: fadeOutDuration 0.1, fadeLength
					// 0.5, distance 0.3 → (0.6 − 0.3) / 0.5 × 0.5 = 0.3.
					fadeScreen.SetAlpha(((fadeOutDuration + fadeLength) - transTime) / fadeLength * MAX_ALPHA);
				}
				else
				{
					fadeScreen.SetAlpha(0);
				}
			}
		}
	}

	/// <summary>
	/// Creates a child GameObject at the origin holding an AudioSource with the clip assigned and
	/// playOnAwake off, and returns that source.
	/// </summary>
	public virtual AudioSource CreateAudioSource(string name, AudioClip clip)
	{
		GameObject source = new GameObject() { transform = { position = Vector3.zero, parent = transform }, name = name };
		source.AddComponent<AudioSource>();
		source.GetComponent<AudioSource>().clip = clip;
		source.GetComponent<AudioSource>().playOnAwake = false;
		return source.GetComponent<AudioSource>();
	}

	public virtual void UpdatePhaseData()
	{
		UpdatePhaseData(false);
	}

	/// <summary>
	/// Downloads dbinitURL, reads the settings.languages JSON array into languages and logs the
	/// error on failure; the list is cleared first, so a failed download leaves it empty.
	/// </summary>
	public virtual IEnumerator GetLanguages()
	{
		int i = 0;
		languages = new string[] { };
		WWW www;
		www = new WWW(dbinitURL);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			JsonData dbinitJSON = JsonMapper.ToObject(kJson.CleanJsonDataString(www.text));
			for (i = 0; i < dbinitJSON["settings"]["languages"].Count; i++)
			{
				languages = languages.Concat(new string[] { kJson.JsonToString(dbinitJSON["settings"]["languages"][i]) }).ToArray();
			}
		}
		else
		{
			Debug.Log(www.error);
		}
	}

	/// <summary>
	/// Refreshes the animation list when the player or animationIndex changes, handles inspector
	/// preview playback per phase, then recomputes each phase's length, speed and label.
	/// </summary>
	public virtual void UpdatePhaseData(bool getLanguageData)
	{
		int i = 0;
		int j = 0;
		if (player && !playerAvailable)
		{
			playerAvailable = true;
			getPlayerData = true;
		}
		if (!player && playerAvailable)
		{
			playerAvailable = false;
			getPlayerData = true;
		}
		// A change of animationIndex forces the animation list to be taken from the new player
		// entry.
		if (lastAnimationIndex != animationIndex)
		{
			if (player && animationIndex >= 0) { getPlayerData = true; }
			lastAnimationIndex = animationIndex;
		}
		if (getPlayerData)
		{
			// Copies only into an empty array, so animations assigned in the inspector are kept.
			if (player && player.animationList.Length > animationIndex && animations.Length == 0)
			{
				for (i = 0; i < player.animationList[animationIndex].animations.Length; i++)
				{
					animations = animations.Concat(new Animation[] { player.animationList[animationIndex].animations[i] }).ToArray();
				}
			}
			getPlayerData = false;
		}
		if (getLanguageData)
		{
			getLanguageData = false;
		}
		for (int k = 0; k < languageData.Length; k++)
		{
			for (i = 0; i < languageData[k].phaseData.Length; i++)
			{
				// Acts only on a change of the play flag since the last pass: turning it on seeks
				// the preview audio to the phase start and plays it, turning it off stops it.
				if (languageData[k].phaseData[i].play != languageData[k].phaseData[i].lastPlay)
				{
					if (languageData[k].phaseData[i].play)
					{
						if (languageData[k].audioClip && languageData[k].audioSource)
						{
							languageData[k].audioSource.Stop();
							languageData[k].audioSource.time = languageData[k].phaseData[i].from;
							languageData[k].audioSource.Play();
							//allow only one play
							for (j = 0; j < languageData[k].phaseData.Length; j++)
							{
								// Clearing both flags on every other phase keeps just one phase
								// previewing at a time without restarting their audio.
								if (i != j) { languageData[k].phaseData[j].play = false; languageData[k].phaseData[j].lastPlay = false; }
							}
						}
					}
					else
					{
						if (languageData[k].audioSource) { languageData[k].audioSource.Stop(); }
					}
					languageData[k].phaseData[i].lastPlay = languageData[k].phaseData[i].play;
				}
				// Preview of a phase ends once the audio reaches the start of the phase at the
				// following index.
				if (languageData[k].phaseData[i].play && languageData[k].audioSource && i < languageData[k].phaseData.Length - 1 && languageData[k].audioSource.time >= languageData[k].phaseData[i + 1].from) { languageData[k].phaseData[i].play = false; languageData[k].phaseData[i].lastPlay = false; languageData[k].audioSource.Stop(); }

				j = i - 1;
				for (; j >= 0; j--)
				{
					if (!languageData[k].phaseData[j].skip) { break; }
				}
				int nextIndex = -1;
				j = i + 1;
				for (; j < languageData[k].phaseData.Length; j++)
				{
					if (!languageData[k].phaseData[j].skip) { nextIndex = j; break; }
				}
				// Skipped phases get a fixed label and -1 length and speed.
				if (languageData[k].phaseData[i].skip)
				{
					languageData[k].phaseData[i].name = " <SKIPPED PHASE> ";
					languageData[k].phaseData[i].length = -1;
					languageData[k].phaseData[i].speed = -1;
				}
				else
				{
					if (IsFirstPhase(languageData[k], i))
					{
						// The first non-skipped phase always starts at 0 so the whole narration is
						// covered.
						languageData[k].phaseData[i].from = 0;
					}
					languageData[k].phaseData[i].name = GetNumberString(languageData[k].phaseData[i].from);
					if (nextIndex > -1)
					{
						languageData[k].phaseData[i].length = languageData[k].phaseData[nextIndex].from - languageData[k].phaseData[i].from;
						languageData[k].phaseData[i].name += " -> " + GetNumberString(languageData[k].phaseData[nextIndex].from);
						// Speed is animation seconds per narration second: narration 10→15 (5 s),
						// phaseArray 20→30 gives speed 2.
						languageData[k].phaseData[i].speed = (phaseArray[i + 1] - phaseArray[i]) / languageData[k].phaseData[i].length;
					}
					else
					{
						if (languageData[k].audioClip)
						{
							// The last active phase runs to the end of the audio clip and maps to
							// the rest of the first animation's clip; without an audio clip its
							// length and speed keep their old values.
							languageData[k].phaseData[i].length = languageData[k].audioClip.length - languageData[k].phaseData[i].from;
							languageData[k].phaseData[i].name += " -> " + GetNumberString(languageData[k].audioClip.length);
							languageData[k].phaseData[i].speed = (animations[0].clip.length - phaseArray[i]) / languageData[k].phaseData[i].length;
						}
					}
					languageData[k].phaseData[i].name += " (" + GetNumberString(languageData[k].phaseData[i].length, 0) + ")";
				}
			}
			for (i = 0; i < languageData[k].phaseData.Length; i++)
			{
				if (!languageData[k].phaseData[i].skip)
				{
					int phaseIndex = i;
					// Label percentage is the inverse of speed: speed 2 shows "50%", padded on the
					// left to five characters.
					string speedString = Mathf.Round(100 / languageData[k].phaseData[phaseIndex].speed) + "%";
					languageData[k].phaseData[phaseIndex].name += " - ";
					string paddingString = "";
					if (speedString.Length < 5)
					{
						for (j = 0; j < 5 - speedString.Length; j++)
						{
							paddingString += " ";
						}
					}
					languageData[k].phaseData[phaseIndex].name += "\t" + paddingString + speedString + "\t";
					// Speed above 1 means the animation is compressed into a shorter narration;
					// the marker shows how the segment type handles it.
					if (languageData[k].phaseData[phaseIndex].speed > 1)
					{
						if (languageData[k].phaseData[phaseIndex].segmentType == NarrationPhaseSegmentType.Stretch)
						{
							languageData[k].phaseData[phaseIndex].name += " |><| ";
						}
						else if (languageData[k].phaseData[phaseIndex].segmentType == NarrationPhaseSegmentType.Begin)
						{
							languageData[k].phaseData[phaseIndex].name += " |<-- ";
						}
						else if (languageData[k].phaseData[phaseIndex].segmentType == NarrationPhaseSegmentType.End)
						{
							languageData[k].phaseData[phaseIndex].name += " -->| ";
						}
					}
					else if (languageData[k].phaseData[phaseIndex].speed < 1)
					{
						languageData[k].phaseData[phaseIndex].name += " |<>| ";
						// When the narration is longer than the animation segment, Stretch is
						// forced so the animation slows down to fill the phase.
						languageData[k].phaseData[phaseIndex].segmentType = NarrationPhaseSegmentType.Stretch;
					}
					if (languageData[k].phaseData[phaseIndex].play && languageData[k].audioSource)
					{
						languageData[k].phaseData[phaseIndex].name += " ~ " + languageData[k].audioSource.time;
					}
				}
			}
		}
	}

	/// <summary>
	/// True when phaseIndex is the first non-skipped phase; if every phase is skipped, index 0
	/// counts as first.
	/// </summary>
	public virtual bool IsFirstPhase(NarrationLanguageData languageData, int phaseIndex)
	{
		int i = 0;
		int firstPhaseIndex = 0;
		for (i = 0; i < languageData.phaseData.Length; i++)
		{
			if (!languageData.phaseData[i].skip) { firstPhaseIndex = i; break; }
		}
		return firstPhaseIndex == phaseIndex;
	}

	public virtual string GetNumberString(float number)
	{
		return GetNumberString(number, phaseNameDecimalCount, 0);
	}
	public virtual string GetNumberString(float number, int digits)
	{
		return GetNumberString(number, digits, 0);
	}
	/// <summary>
	/// With digitsAfterDecimalPoint 0 the number is rounded first; in minutes mode it becomes
	/// mm:ss, otherwise it is left-padded with zeros.
	/// </summary>
	public virtual string GetNumberString(float number, int digits, int digitsAfterDecimalPoint)
	{
		if (digitsAfterDecimalPoint == 0) { number = Mathf.Round(number); }
		string minutesString; float seconds;
		if (phaseNameInMinutes)
		{
			// Example: 75.4 rounds to 75 → minutes "01", seconds "15" → "01:15".
			float minutes = Mathf.Floor(number / 60);
			minutesString = minutes.ToString();
			if (minutesString.Length < 2) { minutesString = "0" + minutesString; }
			seconds = (number % 60);
			string secondsString = seconds.ToString();
			if (secondsString.Length < 2) { secondsString = "0" + secondsString; }
			return minutesString + ":" + secondsString;
		}
		else
		{
			// Example: number 7 with digits 3 gives "007".
			string numberString = "" + number;
			string paddingString = "";
			if (numberString.Length < digits + digitsAfterDecimalPoint)
			{
				for (int i = 0; i < (digits + digitsAfterDecimalPoint) - numberString.Length; i++)
				{
					paddingString += "0";
				}
			}
			return paddingString + numberString;
		}
	}

	public virtual void CreateDummyAnimation(Animation anim)
	{
	}

	/// <summary>
	/// Builds a slash-separated path of names from the object up to, but not including, parent; if
	/// parent is not an ancestor, the path runs up to the root.
	/// </summary>
	public virtual string GetObjectPathToParent(GameObject g_obj, Transform parent)
	{
		string path = "";
		Transform t = g_obj.transform;
		while (t != null && t != parent)
		{
			path = t.gameObject.name + (path != "" ? "/" : "") + path;
			t = t.parent;
		}
		return path;
	}

	/// <summary>
	/// DestroyImmediate also works in edit mode; the references are cleared so UpdatePhaseData's
	/// preview checks see no source.
	/// </summary>
	public virtual void DestroyDebugSounds()
	{
		for (int i = 0; i < languageData.Length; i++)
		{
			if (languageData[i].audioSource)
			{
				DestroyImmediate(languageData[i].audioSource.gameObject);
			}
			languageData[i].audioClip = null;
			languageData[i].audioSource = null;
		}
	}

	/// <summary>
	/// Clears first, so languageData stays empty during the delay.
	/// </summary>
	public virtual IEnumerator LoadConfig(float delay)
	{
		ClearConfig();
		yield return new WaitForSeconds(delay);
		AppendConfig();
	}

	public virtual void LoadConfig()
	{
		ClearConfig();
		AppendConfig();
	}

	public virtual void ClearConfig()
	{
		languageData = new NarrationLanguageData[] { };
	}

	/// <summary>
	/// Reads the narration node from the global config when data is present; without it xmlNode
	/// stays null and UpdateConfig makes no changes.
	/// </summary>
	public virtual void AppendConfig()
	{
		xmlNode = null;
		if (k.data && kData.config != null && kData.config.narrationPhaseManager != null)
		{
			xmlNode = kData.config.narrationPhaseManager.xmlData;
			CreateAlternateLanguages();
		}
		SetCurrentLanguageIndex();
		UpdateConfig();
	}

	/// <summary>
	/// Splits the app's languages into those with their own narration node and those without, then
	/// gives each language without one a copy of the node of a listed fallback language.
	/// </summary>
	public virtual void CreateAlternateLanguages()
	{
		int i = 0;
		int j = 0;
		string[] mainLanguageIds = new string[] { };
		string[] altLangIds = new string[] { };
		bool foundLangInConfig = false;
		if (xmlNode != null)
		{
			XMLNode narrationDataNode = xmlNode.children[xmlChildNum];
			XMLNode narrationNode = null;
			for (j = 0; j < kData.languages.Length; j++)
			{
				foundLangInConfig = false;
				for (i = 0; i < narrationDataNode.children.Length; i++)
				{
					narrationNode = narrationDataNode.children[i];
					if (narrationNode.HasAttribute("id") && narrationNode.attributes["id"].ToLower() == kData.languages[j].id.ToLower())
					{
						foundLangInConfig = true;
						break;
					}
				}
				if (foundLangInConfig)
				{
					mainLanguageIds = mainLanguageIds.Concat(new string[] { kData.languages[j].id }).ToArray();
				}
				else
				{
					altLangIds = altLangIds.Concat(new string[] { kData.languages[j].id }).ToArray();
				}
			}
			// alternateNarrationLanguages maps a language id to a list of candidate ids; the first
			// candidate that has its own node is the one cloned.
			if (kData.service != null && kJson.JsonContainsKey(kData.service, "alternateNarrationLanguages"))
			{
				bool foundAlt = false;
				foreach (KeyValuePair<string, JsonData> i2 in kData.service["alternateNarrationLanguages"])
				{
					string key = i2.Key;
					JsonData value = i2.Value;
					if (kUtils.IsStringInArray(key, altLangIds, false))
					{
						for (j = 0; j < value.Count; j++)
						{
							if (kUtils.IsStringInArray(kJson.JsonToString(value[j]), mainLanguageIds, false))
							{
								for (i = 0; i < narrationDataNode.children.Length; i++)
								{
									narrationNode = narrationDataNode.children[i];
									if (narrationNode.HasAttribute("id") && narrationNode.attributes["id"].ToLower() == kJson.JsonToString(value[j]).ToLower())
									{
										// The copy is appended with its id changed to the
										// alternate language, so UpdateConfig treats it as a
										// language of its own.
										XMLNode newNode = new XMLNode(narrationNode);
										narrationDataNode.children = narrationDataNode.children.Concat(new XMLNode[] { newNode }).ToArray();
										newNode.attributes["id"] = key;
										foundAlt = true;
										break;
									}
								}
								if (foundAlt)
								{
									break;
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Creates entries for XML languages not yet in languageData, applies each phase's
	/// from/skip/type attributes, then recomputes phase data and selects the current language.
	/// </summary>
	public virtual void UpdateConfig()
	{
		int i = 0;
		if (xmlNode != null)
		{
			XMLNode narrationDataNode = xmlNode.children[xmlChildNum];
			for (int j = 0; j < narrationDataNode.children.Length; j++)
			{
				XMLNode narrationNode = narrationDataNode.children[j];
				if (narrationNode.HasAttribute("id"))
				{
					//set language index
					int languageIndex = -1;
					for (i = 0; i < languageData.Length; i++)
					{
						if (narrationNode.attributes["id"].ToLower() == languageData[i].name.ToLower()) { languageIndex = i; break; }
					}
					//if language data is missing, create it
					if (languageIndex == -1)
					{
						// A new entry gets one default phase per child node and a silent clip and
						// dummy animation sized from the length attribute.
						languageData = languageData.Concat(new NarrationLanguageData[]{
						new NarrationLanguageData(narrationNode.attributes["id"], new float[]{}, null)
			}).ToArray();
						languageIndex = languageData.Length - 1;
						languageData[languageIndex].phaseData = new NarrationPhaseData[narrationNode.children.Length];
						for (i = 0; i < languageData[languageIndex].phaseData.Length; i++)
						{
							languageData[languageIndex].phaseData[i] = new NarrationPhaseData(0);
						}
						//dummy audio clip
						float length = 0;
						if (narrationNode.HasAttribute("length"))
						{
							float.TryParse(narrationNode.attributes["length"], NumberStyles.Float, CultureInfo.InvariantCulture, out length);
						}
						int frequency = 1000;
						// Mono clip at 1000 Hz: a length of 12.5 gives 12500 samples; a missing or
						// unparsable length gives an empty clip.
						int lengthSamples = Mathf.FloorToInt(length * frequency);
						languageData[languageIndex].audioClip = AudioClip.Create("_dummy_audioclip_", lengthSamples, 1, frequency, true);
						if (languageData[languageIndex].audioSource != null) { languageData[languageIndex].audioSource.spatialBlend = 0; }
						//dummy animation
						AnimationClip animationClip = new AnimationClip();
						string animationName = gameObject.name + "_dummy_" + narrationNode.attributes["id"];
						// Constant-zero curve from 0 to length on localPosition.x, legacy and
						// ClampForever, giving a clip exactly as long as the narration.
						AnimationCurve curve = new AnimationCurve();
						curve.AddKey(new Keyframe(0, 0));
						curve.AddKey(new Keyframe(length, 0));
						animationClip.legacy = true;
						animationClip.SetCurve("", typeof(Transform), "localPosition.x", curve);
						animationClip.name = animationName;
						animationClip.wrapMode = WrapMode.ClampForever;
						languageData[languageIndex].dummyAnimationClip = animationClip;
						dummyAnimation.AddClip(animationClip, animationName);
						// Only the language matching data.languageId becomes the dummy's default
						// clip.
						if (data.languageId == narrationNode.attributes["id"])
						{
							dummyAnimation.clip = animationClip;
						}
					}
					for (i = 0; i < narrationNode.children.Length; i++)
					{
						XMLNode phaseNode = narrationNode.children[i];
						// Attributes are written by child index, so an existing entry needs at
						// least as many phases as the node has children.
						if (!string.IsNullOrEmpty(phaseNode.attributes["from"]))
						{
							float.TryParse(phaseNode.attributes["from"], NumberStyles.Float, CultureInfo.InvariantCulture, out languageData[languageIndex].phaseData[i].from);
						}
						if (!string.IsNullOrEmpty(phaseNode.attributes["skip"]))
						{
							// Only the value "1" marks a skipped phase; any other non-empty value
							// clears the flag.
							languageData[languageIndex].phaseData[i].skip = (phaseNode.attributes["skip"] == "1");
						}
						if (!string.IsNullOrEmpty(phaseNode.attributes["type"]))
						{
							string segmentType = phaseNode.attributes["type"];
							if (segmentType.ToLower() == "stretch")
							{
								languageData[languageIndex].phaseData[i].segmentType = NarrationPhaseSegmentType.Stretch;
							}
							else if (segmentType.ToLower() == "begin")
							{
								languageData[languageIndex].phaseData[i].segmentType = NarrationPhaseSegmentType.Begin;
							}
							else if (segmentType.ToLower() == "end")
							{
								languageData[languageIndex].phaseData[i].segmentType = NarrationPhaseSegmentType.End;
							}
						}
					}
				}
			}
			UpdatePhaseData();
			// The same id is passed as both parameters, so OnLanguageChanged selects the entry
			// matching data.languageId.
			OnLanguageChanged(new object[] { data.languageId, data.languageId });
		}
	}

	/// <summary>
	/// Logs languageData in the XML layout UpdateConfig reads, taking each length from the audio
	/// clip or else from the dummy clip.
	/// </summary>
	public virtual void PrintConfig()
	{
		string output = "";
		output += "<languagedata>\n";
		for (int i = 0; i < languageData.Length; i++)
		{
			float length = 0;
			if (languageData[i].audioClip)
			{
				length = languageData[i].audioClip.length;
			}
			else if (languageData[i].dummyAnimationClip)
			{
				length = languageData[i].dummyAnimationClip.length;
			}
			output += "\t" + "<language id=\"" + languageData[i].name + "\" " + "length=\"" + length + "\">\n";
			for (int j = 0; j < languageData[i].phaseData.Length; j++)
			{
				string segmentType = "";
				if (languageData[i].phaseData[j].segmentType == NarrationPhaseSegmentType.Stretch) { segmentType = "stretch"; }
				else if (languageData[i].phaseData[j].segmentType == NarrationPhaseSegmentType.Begin) { segmentType = "begin"; }
				else if (languageData[i].phaseData[j].segmentType == NarrationPhaseSegmentType.End) { segmentType = "end"; }
				output += "\t\t" + "<phase from=\"" + languageData[i].phaseData[j].from + "\" skip=\"" + (languageData[i].phaseData[j].skip ? 1 : 0) + "\" type=\"" + segmentType + "\" />\n";
			}
			output += "\t" + "</language>\n";
		}
		output += "</languagedata>\n";
		print(output);
	}

	[HideInInspector]
	public int lastAnimationIndex;
	public virtual void Update()
	{
		// Inspector flags act as buttons: each runs once and is reset.
		if (loadConfig) { LoadConfig(); loadConfig = false; }
		if (printConfig) { PrintConfig(); printConfig = false; }
		if (Application.isPlaying)
		{
			// Syncing happens only while the player is enabled and on this manager's animation
			// entry.
			bool thisAnimationIsPlaying = player != null && player.enabled && player.animationIndex == animationIndex;
			bool playerIsPlaying = player != null && player.IsPlaying();
			bool timeIsNan = player != null && float.IsNaN(player.GetTime());
			// Dividing by the entry's speed turns player time into narration time: player time 10
			// at speed 2 gives 5.
			float playerTime = player != null ? (player.GetTime() / player.animationList[player.animationIndex].speed) : 0;
			// A NaN player time skips syncing for the frame, though the previous-frame flags are
			// still updated below.
			if (!timeIsNan)
			{
				for (int i = 0; i < animations.Length; i++)
				{
					if (thisAnimationIsPlaying)
					{
						if (playerIsPlaying)
						{
							GetAnimationTime(playerTime, true);
							if (!animations[i].isPlaying)
							{
								animations[i].Play();
							}
						}
						else
						{
							GetAnimationTime(playerTime, false);
							// Only on the first paused frame after playing is the animation frozen
							// by setting its speed to 0.
							if (playerWasPlaying)
							{
								if (animations[i].isPlaying)
								{
									animations[i][animations[i].clip.name].speed = 0;
								}
							}
						}
					}
					else
					{
						// When the player leaves this entry, the screen is dimmed, a frozen speed
						// is restored to 1 and the animations stop, once per transition.
						if (playerWasEnabled)
						{
							if (fadeScreen) { fadeScreen.SetAlpha(MAX_ALPHA); }
							if (animations[i][animations[i].clip.name].speed == 0) { animations[i][animations[i].clip.name].speed = 1; }
							if (animations[i].isPlaying) { animations[i].Stop(); }
						}
					}
				}
			}
			// These flags hold the previous frame's state, so the transitions above fire only
			// once.
			playerWasEnabled = thisAnimationIsPlaying;
			playerWasPlaying = playerIsPlaying;
		}
	}
}
