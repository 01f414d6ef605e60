/*
 * Inspector name fragments for auto-assigning clips, plus a one-shot setup trigger.
 */
using System;

[Serializable]
public class FeedbackCharacterDatabaseEdit 
{
	public string idleClipName;
	public string defaultClipName;
	public string rightClipName;
	public string wrongClipName;
	public bool setupClips;
}
