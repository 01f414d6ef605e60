/*
 * Cycles through several characters for character feedback. Each StartFeedback copies the current
 * entry of characters onto the inherited fields and rebuilds the look-at rig, and each EndFeedback
 * or StopFeedback advances the index, wrapping to zero. PrepareFeedback only rewinds the queue,
 * skipping the base version's button and camera handling. In edit mode, Update runs the clip
 * auto-assignment once when edit.setupClips is ticked, then clears the flag.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class FeedbackCharacterQueue : FeedbackCharacter 
{
	public FeedbackCharacterDatabaseStruct[] characters = new FeedbackCharacterDatabaseStruct[0];
	public FeedbackCharacterDatabaseEdit edit = new FeedbackCharacterDatabaseEdit();
	private int characterIndex = 0;

	public virtual void ResetCharacterQueue()
	{
		characterIndex = 0;
	}

	public virtual void SetupCharacter()
	{
		SetupCharacter(characterIndex);
	}

	public virtual void SetupClips()
	{
		int i = 0;
		for (i = 0; i < characters.Length; i++) {
			if (characters[i].animatingObject) {
				characters[i].name = characters[i].animatingObject.name;
				foreach (AnimationState a in characters[i].animatingObject) {
					// Matches by substring, so one clip can fill several slots, and a later
					// matching clip overwrites an earlier one.
					if (a.clip.name.IndexOf(edit.idleClipName) > -1) {
						characters[i].idleClip = a.clip;
					}
					if (a.clip.name.IndexOf(edit.defaultClipName) > -1) {
						characters[i].defaultClip = a.clip;
					}
					if (a.clip.name.IndexOf(edit.rightClipName) > -1) {
						characters[i].rightClip = a.clip;
					}
					if (a.clip.name.IndexOf(edit.wrongClipName) > -1) {
						characters[i].wrongClip = a.clip;
					}
				}
			}
		}
	}

	public virtual void SetupCharacter(int _characterIndex)
	{
		// An index past the end of the list leaves the current fields unchanged but still rebuilds
		// the look-at rig.
		if (characters.Length > _characterIndex) {
			characterCamera = characters[_characterIndex].characterCamera;
			animatingObject = characters[_characterIndex].animatingObject;
			defaultClip = characters[_characterIndex].defaultClip;
			rightClip = characters[_characterIndex].rightClip;
			wrongClip = characters[_characterIndex].wrongClip;
			perfectClip = characters[_characterIndex].perfectClip;
			verybadClip = characters[_characterIndex].verybadClip;
			rightSound = characters[_characterIndex].rightSound;
			wrongSound = characters[_characterIndex].wrongSound;
		}
		SetupLookAt();
	}

	public override void Initialize()
	{
		base.Initialize();
	}

	public override void Start()
	{
		// Replaces base.Start, so the rig is built through SetupCharacter, and only in play mode.
		if (Application.isPlaying) {
			SetupCharacter();
		}
	}

	public override void Update()
	{
		if (Application.isPlaying) {
			base.Update();
		} else {
			if (edit.setupClips) {
				SetupClips();
				edit.setupClips = false;
			}
		}
	}

	public override void PrepareFeedback()
	{
		ResetCharacterQueue();
	}

	public override void StartFeedback(QuizRating rating)
	{
		SetupCharacter();
		base.StartFeedback(rating);
	}

	public override void EndFeedback()
	{
		base.EndFeedback();
		NextCharacter();
	}

	public override void StopFeedback()
	{
		base.StopFeedback();
		NextCharacter();
	}

	public virtual void NextCharacter()
	{
		characterIndex++;
		// Wraps to the first character after the last; for example, with three characters the
		// index runs 0, 1, 2, 0.
		if (characters.Length <= characterIndex) {
			characterIndex = 0;
		}
	}

}
