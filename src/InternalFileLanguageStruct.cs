/*
 * Holds one language's assets: three startup text assets, media and text arrays, and three flag
 * textures. Each Get method scans only its own array and returns the first element whose name
 * kUtils.StringsEqual accepts, or null when none does.
 */
using UnityEngine;

[System.Serializable]
public class InternalFileLanguageStruct {

	public string id = "";
	public TextAsset service;
	public TextAsset dbinit;
	public TextAsset dataXML;

	/// <summary>
	/// Arrays start empty rather than null, so a lookup on an unfilled array loops zero times and
	/// returns null.
	/// </summary>
	public AudioClip[] audio = new AudioClip[0];
	public AudioClip[] music = new AudioClip[0];
	public Texture2D[] images = new Texture2D[0];
	public TextAsset[] texts = new TextAsset[0];

	public Texture2D iconFlag;
	public Texture2D largeFlag;
	public Texture2D smallFlag;

	public virtual Texture2D GetImage(string name) {
		Texture2D r = null;
		foreach(Texture2D o in images) {
			if( kUtils.StringsEqual(name, o.name, true) ) {
				// The break keeps the first match, so with duplicate names the earlier array entry
				// wins.
				r = o;
				break;
			}
		}
		return r;
	}

	public virtual AudioClip GetAudio(string name) {
		AudioClip r = null;
		foreach(AudioClip o in audio) {
			if( kUtils.StringsEqual(name, o.name, true) ) {
				r = o;
				break;
			}
		}
		return r;
	}

	public virtual AudioClip GetMusic(string name) {
		AudioClip r = null;
		foreach(AudioClip o in music) {
			if( kUtils.StringsEqual(name, o.name, true) ) {
				r = o;
				break;
			}
		}
		return r;
	}

	public virtual TextAsset GetText(string name) {
		TextAsset r = null;
		foreach(TextAsset o in texts) {
			if( kUtils.StringsEqual(name, o.name, true) ) {
				r = o;
				break;
			}
		}
		return r;
	}

}
