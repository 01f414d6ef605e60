/*
 * Pairs one text chunk with the download of its speech audio and playback state for kTextToSpeech:
 * isPlaying marks the chunk on the speaker, endTime is its last positive sample in seconds, and
 * cropEndSilence lets playback end there.
 */
using UnityEngine;

[System.Serializable]
public class TextToSpeechData {

    public string chunk = "";
    public WWW speech = new WWW("");
    public string speechType = "";
    public bool isPlaying = false, cropEndSilence = false;
    public float endTime = 0f;

    private DownloadStruct speechDownload;

    public TextToSpeechData (string _chunk, DownloadStruct _speech, string _speechType) {
        chunk = _chunk;
        speechDownload = _speech;
        speechType = _speechType;
    }

    public virtual DownloadStruct GetDownload () {
        return speechDownload;
    }

    public virtual void SetDownload (DownloadStruct _download) {
        speechDownload = _download;
    }
}
