/*
 * Groups seventeen AnimationClip references, one for each open, close, fade or click transition,
 * into one serializable object so that a manager component can hold them all as a single field.
 */
using System;

using UnityEngine;


/// <summary>
/// Needed so that Unity saves this plain class, and shows it in the Inspector, inline inside the
/// component that holds it.
/// </summary>
[Serializable]
public class GUIHierarchyManagerAnimationClipDatabase
{
	
	#region Members

	public AnimationClip pageOpen;
	public AnimationClip pageClose;
	public AnimationClip controlBarOpen;
	public AnimationClip controlBarClose;
	public AnimationClip windowOpen;
	public AnimationClip windowClose;
	public AnimationClip windowContentFadeOut;
	public AnimationClip windowContentFadeIn;
	public AnimationClip pageContentFadeOut;
	public AnimationClip pageContentFadeIn;
	public AnimationClip toolBarOpen;
	public AnimationClip toolBarClose;
	public AnimationClip thumbnailOpen;
	public AnimationClip thumbnailClose;
	public AnimationClip hintOpen;
	public AnimationClip hintClose;
	public AnimationClip buttonClick;

	#endregion

}
