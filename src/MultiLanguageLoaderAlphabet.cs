using System;
using UnityEngine;

/// <summary>
/// The words of an alphabet game in another language, one "soundName;word" entry for each word
/// sound under this object; read from wordTranslatesFile (one entry a line) when that is set.
/// </summary>
[Serializable]
public class MultiLanguageLoaderAlphabet : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public TextAsset wordTranslatesFile;

	public string[] wordTranslates = new string[0];

	public virtual void Awake()
	{
		if (wordTranslatesFile)
		{
			wordTranslates = wordTranslatesFile.text.Replace("\r", "").Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		}
	}
}
