/*
 * Top-level asset container: startup text assets, per-language and per-skin entries, plus shared
 * media, text and config arrays. Each lookup scans one array and returns its first matching
 * element or null. GetConfig uses kUtils.StringContains instead of StringsEqual, so its match rule
 * differs from the other lookups.
 */
using UnityEngine;

[System.Serializable]
public class InternalFileStruct {
	
	public TextAsset service;
	public TextAsset dbinit;
	public TextAsset dataXML;

	/// <summary>
	/// Empty defaults mean an unassigned array makes its lookup return null instead of throwing.
	/// </summary>
	public InternalFileLanguageStruct[] languages = new InternalFileLanguageStruct[0];
	public InternalFileSkinStruct[] skins = new InternalFileSkinStruct[0];
	public AudioClip[] audio = new AudioClip[0];
	public AudioClip[] music = new AudioClip[0];
	public Texture2D[] images = new Texture2D[0];
	public TextAsset[] texts = new TextAsset[0];
	public TextAsset[] config = new TextAsset[0];

	public virtual Texture2D GetImage(string name) {
		Texture2D r = null;
		foreach(Texture2D o in images) {
			if( kUtils.StringsEqual(name, o.name, true) ) {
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

	public virtual TextAsset GetConfig(string name) {
		TextAsset r = null;
		foreach(TextAsset o in config) {
			// The requested name is passed first and the asset name second. When several entries
			// match, the earliest one in config is returned.
			if( kUtils.StringContains(name, o.name, true) ) {
				r = o;
				break;
			}
		}
		return r;
	}
	
}
