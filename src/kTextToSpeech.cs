/*
 * Reads text aloud by fetching speech audio chunk by chunk and playing the chunks in order on one
 * AudioSource. Event handlers choose the text and set speechType; GetSpeech splits it with
 * FormatText into chunks of roughly 100 characters broken after sentence marks, and queues one
 * TextToSpeechData per chunk in speechData. Update walks that queue each frame, playing only the
 * first entry that still holds a download and clearing it when playback ends, which lets the next
 * entry start. StopAudio empties the queue, and StopAudio(string) does so only for the current
 * speechType.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/System/TextToSpeech")]
public class kTextToSpeech : kAsset {

  public bool testMode = false;

  private string RENDER_TTS_URL = "http://tts.example/api/convert";
  private string RENDER_CACHE_URL = "http://tts.example/api/cache";

  private GameObject speakerObject;

  private string speechType = "";

  public TextToSpeechData[] speechData = new TextToSpeechData[0];

  public virtual void Awake () {
    testMode = false;
    Create();
  }

  /// <summary>
  /// Builds the speaker once: a GameObject with an AudioSource, attached through the scene's
  /// kTemporary and active only while kGlobals.textToSpeech is set.
  /// </summary>
  public virtual void Create () {
    if (!speakerObject) {
      kTemporary temporary = FindObjectOfType<kTemporary>();
      speakerObject = new GameObject("TTS Audio (TextToSpeech)");
      speakerObject.AddComponent<AudioSource>();
      temporary.Attach(speakerObject);
      speakerObject.SetActive(kGlobals.textToSpeech);
    }
  }

  public virtual AudioSource GetSpeaker () {
    Create();
    if (speakerObject) {
      return speakerObject.GetComponent<AudioSource>();
    } else {
      return null;
    }
  }

  public virtual string GetSpeechType () {
    return speechType;
  }

  public virtual void OnHintShow (object[] _params) {
    HintStruct hintStruct = _params[0] as HintStruct;
    speechType = "Hint";
    if (hintStruct.languageMode == TextLanguageMode.Secondary) {
      GetSpeech(k.textHint.GetHint().GetRawText(), kData.secondaryLanguage.id);
    } else {
      GetSpeech(k.textHint.GetHint().GetRawText());
    }
  }

  public virtual void OnHintHide (object[] _params) {
    StopAudio("Hint");
  }

  public virtual void OnText2DClick (object[] _params) {
    kText2D text2D = _params[0] as kText2D;
    // Speaks only for a click on the text region of a visible label while the text game window is
    // disabled; secondary-language texts use the secondary language id.
    if (((TextRegion)_params[1]) == TextRegion.Text && text2D.GetHiddenState() == TextHiddenState.Visible && !k.textGameWindow.enabled) {
      speechType = "Text2D";
      if (text2D.GetLanguageMode() == TextLanguageMode.Secondary) {
        GetSpeech(text2D.GetRawText(), kData.secondaryLanguage.id);
      } else {
        GetSpeech(text2D.GetRawText());
      }
    }
  }

  public virtual void OnText3DClick (object[] _params) {
    kText3D text3D = _params[0] as kText3D;
    if (((TextRegion)_params[1]) == TextRegion.Text && text3D.GetHiddenState() == TextHiddenState.Visible && !k.textGameWindow.enabled) {
      speechType = "Text3D";
      if (text3D.GetLanguageMode() == TextLanguageMode.Secondary) {
        GetSpeech(text3D.GetRawText(), kData.secondaryLanguage.id);
      } else {
        GetSpeech(text3D.GetRawText());
      }
    }
  }

  public virtual void OnControlButtonClick (object[] _params) {
    ControlButtonStruct _struct = _params[0] as ControlButtonStruct;
    speechType = "ControlButton";
    GetSpeech(_struct.label.GetRawText());
  }

  public virtual void OnPageHide (object[] _params) {
    StopAudio("InfoPage");
    StopAudio("HelpPage");
  }

  public virtual void OnPageShow (object[] _params) {
    kPage _page = _params[0] as kPage;
    string pageId = _page.GetId();
    if (_page.GetId() == "help") {
      GetSpeechByType(k.helpPage.GetContentRawTexts(), "HelpPage");
    }
    if (_page.GetId() == "info") {
      foreach (ExternalAudio audio in FindObjectsOfType<ExternalAudio>()) {
        if (audio.type == ExternalAudioType.Voice) {
          if (audio.gameObject.GetComponent<AudioSource>().isPlaying) {
            return;
          }
        }
      }
      GetSpeechByType(k.infoPage.GetInfo(), "InfoPage");
    }
  }

  public virtual void GetSpeechByType (string _text, string _type) {
    speechType = _type;
    GetSpeech(_text);
  }
  
  public virtual void GetSpeech (string text) {
    GetSpeech(text, kData.language.id);
  }

  public virtual void GetSpeech (string text, string lang) {
    int i = 0;
    if (text != null && text.Trim() != "") {
      if (testMode) {
        RenderSharp.Debug.Log(text + " [" + lang + "]" + (speechType != "" ? " - " + speechType : ""));
      }
      if (kGlobals.textToSpeech) {
        TextToSpeechData currentSpeechData = GetCurrentSpeechData();
        // Earlier speech is stopped unless a ControlButton chunk is current and the new speech is
        // of another type; then the new chunks queue behind the button label instead of cutting it
        // off.
        if (currentSpeechData == null || currentSpeechData.speechType != "ControlButton" || speechType == "ControlButton") {
          StopAudio ();
        }
        string[] chunks = FormatText(text);
        for (i = 0; i < chunks.Length; i++) {
          if (!string.IsNullOrEmpty(chunks[i]) && chunks[i].Trim() != "") {
            // Each URL carries language, chunk count, index, chunk length and the Base64 text;
            // index 1 of 3 chunks, 42 characters long, gives /3/1/42/ before the encoded text.
            string chunkUrl = RENDER_TTS_URL + "/" + FormatLanguage(lang) + "/" + chunks.Length + "/" + i + "/" + chunks[i].Length + "/" + kConverter.EncodeBase64(chunks[i]);
            TextToSpeechData speech = new TextToSpeechData(chunks[i], k.downloadManager.CreateDownload(chunkUrl), speechType);
            // Cropping lets Update move on at the chunk's last audible sample; it is set when the
            // chunk does not end with ". ", "? ", "! " or "; ", or its last word is a number, so
            // "Hello world " is cropped while "Done. " is not.
            speech.cropEndSilence = !WordEndsWithMark(chunks[i]) || IsLastWordNumber(chunks[i]) || (i < chunks.Length-1 && IsWordNegativeNumber(chunks[i+1]) && (!WordEndsWithMark(chunks[i]) || IsLastWordNumber(chunks[i])));
            speechData = speechData.Concat(new TextToSpeechData[]{ speech }).ToArray();
          }
        }
        // Neighbouring entries of different speech types never crop, so queued speech of another
        // type is not started early.
        for (i = 0; i < speechData.Length-1; i++) {
          if (speechData[i].speechType != speechData[i+1].speechType) {
            speechData[i].cropEndSilence = false;
          }
        }
      }
    }
  }

  /// <summary>
  /// Stops the speaker and, outside testMode, drops the whole queue; in testMode the entries stay
  /// in speechData but lose their downloads and playing state, so Update ignores them.
  /// </summary>
  public virtual void StopAudio () {
    if (speakerObject.GetComponent<AudioSource>().clip && speakerObject.GetComponent<AudioSource>().isPlaying) {
      speakerObject.GetComponent<AudioSource>().Stop();
    }
    if (testMode) {
      foreach (TextToSpeechData data in speechData) {
        data.SetDownload(null);
        data.isPlaying = false;
      }
    } else {
      speechData = new TextToSpeechData[0];
    }
  }

  /// <summary>
  /// Acts only when the given type is the current speechType, so hiding a page does not cut off a
  /// hint, and then clears speechType.
  /// </summary>
  public virtual void StopAudio (string _type) {
    if (kUtils.StringsEqual(speechType, _type)) {
      StopAudio();
      speechType = "";
    }
  }

  /// <summary>
  /// Plays the queue one entry at a time: waitForEndOfStream turns false after the first entry that
  /// still has a download, so later entries are only looked at once earlier ones have released
  /// theirs.
  /// </summary>
  public virtual void Update () {
    int i = 0, j = 0;
    bool waitForEndOfStream = true;
    for (i = 0; i < speechData.Length; i++) {
      if (speechData[i] != null && speechData[i].GetDownload() != null) {
        if (speechData[i].GetDownload().isDone) {
          if (!speechData[i].isPlaying && waitForEndOfStream) {
            // When the download is done and the entry is not yet playing, the clip is decoded as
            // Ogg Vorbis and started at once.
            speakerObject.GetComponent<AudioSource>().clip = speechData[i].GetDownload().GetAudioClip(false, false, AudioType.OGGVORBIS);
            speakerObject.GetComponent<AudioSource>().Play();
            speechData[i].isPlaying = true;
            if (speakerObject.GetComponent<AudioSource>().clip && speakerObject.GetComponent<AudioSource>().clip.samples > 0) {
              float[] clipSampleData = new float[speakerObject.GetComponent<AudioSource>().clip.samples*speakerObject.GetComponent<AudioSource>().clip.channels];
              speakerObject.GetComponent<AudioSource>().clip.GetData(clipSampleData, 0);
              // Scans back for the last sample above zero to set endTime in seconds; for a mono
              // 22050 Hz clip whose last positive sample sits at index 44100, endTime is 2.0.
              for (j = clipSampleData.Length-1; j >= 0; j--) {
                if (clipSampleData[j] > 0) {
                  speechData[i].endTime = (((float)j)/speakerObject.GetComponent<AudioSource>().clip.frequency);
                  break;
                }
              }
            }
          }
          bool finishedPlaying = !speakerObject.GetComponent<AudioSource>().isPlaying;
          // Cropped entries count as finished once playback passes endTime, even while the source
          // still plays.
          if (speechData[i].cropEndSilence && speakerObject.GetComponent<AudioSource>().time > speechData[i].endTime) {
            finishedPlaying = true;
          }
          if(speechData[i].isPlaying && finishedPlaying && waitForEndOfStream){
            speechData[i].SetDownload(null);
            speechData[i].isPlaying = false;
          }
        }
        waitForEndOfStream = false;
      }
    }
  }

  public virtual string FormatLanguage (string lang) {
    return LanguageData.GetAlternateLanguageId(lang);
  }

  public virtual string[] FormatText (string text) {
    int i = 0;
    // Maps each subscript sign or digit to the ASCII character at the same index, so the two
    // strings must stay aligned.
    for (i = 0; i < "₊₋₀₁₂₃₄₅₆₇₈₉".Length; i++) {
      text = text.Replace("₊₋₀₁₂₃₄₅₆₇₈₉"[i], "+-0123456789"[i]);
    }
    text = text.Replace("/<b>", "").Replace("<b>/", "").Replace("<b>", "").Replace("</b>", "").Replace("<i>", "").Replace("</i>", "").Replace("<u>", "").Replace("</u>", "").Replace("_", " ");
    text = text.Replace("\n", " ");
    string[] words = text.Split(" "[0]);
    string[] chunks = new string[0];
    string chunk = "";
    for (i = 0; i < words.Length; i++) {
      // Each word gets a trailing space, so mark checks look for ". " and similar and chunks keep
      // their spacing.
      words[i] = words[i] + " ";
    }
    foreach (string word in words) {
      string lastChunk = chunk;
      chunk += word;
      // Going over 100 characters or meeting a negative number closes the previous text as a chunk
      // and restarts with this word; "Hi. -5 degrees" gives "Hi. ", an empty chunk that GetSpeech
      // skips, and "-5 degrees ".
      if (chunk.Length > 100 || IsWordNegativeNumber(word)) {
        chunks = chunks.Concat(new string[]{lastChunk}).ToArray();
        chunk = word;
      } else if (WordEndsWithMark(chunk, ". ") && !IsWordNumber(word)) {
        chunks = chunks.Concat(new string[]{lastChunk + word}).ToArray();
        chunk = "";
      } else if (WordEndsWithMark(chunk, "? ")) {
        chunks = chunks.Concat(new string[]{lastChunk + word}).ToArray();
        chunk = "";
      } else if (WordEndsWithMark(chunk, "! ")) {
        chunks = chunks.Concat(new string[]{lastChunk + word}).ToArray();
        chunk = "";
      } else if (WordEndsWithMark(chunk, "; ")) {
        chunks = chunks.Concat(new string[]{lastChunk + word}).ToArray();
        chunk = "";
      }
    }
    chunks = chunks.Concat(new string[]{chunk}).ToArray();
    return chunks;
  }

  public virtual bool WordEndsWithMark (string word) {
    int i = 0;
    string[] marks = new string[]{". ", "? ", "! ", "; "};
    for (i = 0; i < marks.Length; i++) {
      if (WordEndsWithMark(word, marks[i])) {
        return true;
      }
    }
    return false;
  }

  public virtual bool WordEndsWithMark (string word, string mark) {
    return (word.Length >= mark.Length && word.Substring(word.Length-mark.Length) == mark);
  }

  public virtual bool IsLastWordNumber (string text) {
    int i = 0;
    string[] as_a = new string[]{". "};
    string[] words = text.Trim().Split(" "[0]);
    string lastWord = words[words.Length-1];
    for (i = 0; i < as_a.Length; i++) {
      lastWord = lastWord.Replace(as_a[i], "");
    }
    return IsWordNumber(lastWord);
  }

  public virtual bool IsWordNumber (string word) {
    float num = 0;
    word = word.Trim();
    return float.TryParse(word, out num);
  }

  /// <summary>
  /// True for text longer than one character that starts with '-' followed by a digit: "-5" is
  /// true, "-x" and "-" are false.
  /// </summary>
  public virtual bool IsWordNegativeNumber (string word) {
    float num = 0;
    word = word.Trim();
    if (word.Length > 1) {
      return kUtils.StringsEqual(word.Substring(0,1), "-") && float.TryParse(word.Substring(1,1), out num);
    }
    return false;
  }

  public virtual void OnPopupMenuItemTextToSpeechClick (object[] _params) {
    StopAudio();
  }

  public virtual void OnLanguageChanged (object[] _params) {
    StopAudio();
  }

  public virtual TextToSpeechData GetCurrentSpeechData () {
    int i = 0;
    for (i = speechData.Length-1; i >= 0; i--) {
      if (speechData[i].isPlaying) {
        return speechData[i];
      }
    }
    if (speechData.Length > 0) {
      return speechData[speechData.Length-1];
    } else {
      return null;
    }
  }
}
