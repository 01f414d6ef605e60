/*
 * Draws an auto-hiding play/pause bar with current time, total length and a seek slider over a
 * video, for the VideoPlayerWindow on the same GameObject, which calls Content on each GUI pass
 * with the rect where the video was drawn. Awake links the window and the MoviePlayer on the
 * window's video object. Content first lets mouse position and page state set the visibility
 * timer. While the timer is below uptime, it positions and draws the controls and advances the
 * timer. Pressing the button toggles moviePlayer.play and rewinds to zero once the end is reached;
 * disabling the window stops playback the same way.
 */
using System;
using NVorbis;
using UnityEngine;

/// <summary>
/// Video player bar.
/// </summary>

[Serializable]
public class VideoPlayerBar : kPlayer
{
	VideoPlayerWindow videoPlayerWindow; // Video player window (link)
	MoviePlayer moviePlayer; // Movie player (link)

	RectOffset playerRectOffset = new RectOffset(); // Player Rect offset values
	GUIStyle playerStyle; // Player style
	Texture2D playerTexture; // Player Texture Background 

	public override void Awake()
	{
		kService.events.AddToReceivers(gameObject, MessageSendingMethod.Send, false);

		videoPlayerWindow = GetComponent<VideoPlayerWindow>();
		// Needs a VideoPlayerWindow on this GameObject with its video object set, or this line
		// throws.
		moviePlayer = videoPlayerWindow.videoGameObject.GetComponent<MoviePlayer>();

		SetPlayButtonState();
	}

	/// <summary>
	/// Sets the state of the play button either as play or pause.
	/// </summary>
	public virtual void SetPlayButtonState()
	{
		if (moviePlayer.play) { SetState(PlayerState.Playing); }
		else { SetState(PlayerState.Paused); }
	}

	/// <summary>
	/// Is called when skin has changed.
	/// </summary>
	public override void OnSkinChanged()
	{
		// Becomes the bar background at playerStyle; it stays null until a skin change arrives.
		playerTexture = k.skinManager.LoadTextureFromSkin("GUI Help Link");
	}

	public virtual void Start()
	{
		SetPlayButtonState();
	}

	/// <summary>
	/// The content / editor window of the video 
	/// player bar.
	/// </summary>
	public virtual void Content(Rect rect, bool isRTL, Event eventReference, Rect windowRect, Rect headerRect)
	{
		base.Content(isRTL, eventReference);

		CheckPlayerBarVisibility(windowRect, headerRect);

		// For example, with uptime 3 the bar stays drawn for about three seconds of accumulated
		// frame time after the mouse last lay over the window body.
		if (currentTime < uptime)
		{
			PlaceBarCorrectly(rect, windowRect);
			// Rebuilt on each call so it carries the offsets just computed and the current skin
			// texture.
			playerStyle = new GUIStyle("label");
			playerStyle.normal.background = playerTexture;
			playerStyle.padding = playerRectOffset;

			DrawPlayerBarGUI(rect, isRTL);

			// Reaching or passing the stream length without looping switches the bar to paused.
			if (moviePlayer.videoTime >= moviePlayer.movie.demux.videoStreamInfo.lengthSeconds && !moviePlayer.loop)
			{
				SetState(PlayerState.Paused);
			}

			SetPlayButtonState();

			currentTime += Time.deltaTime;
		}
	}

	public virtual void CheckPlayerBarVisibility(Rect windowRect, Rect headerRect)
	{
		// Window rect minus its header, so hovering the title does not reveal the bar.
		Rect controlRect = windowRect;
		controlRect.y += headerRect.height;
		controlRect.height -= headerRect.height;
		PageState pageState = PageState.None;

		if (k.pageManager.GetCurrentPage())
		{
			pageState = k.pageManager.GetCurrentPage().GetPageState();
		}

		// While a page animates open or closed, the timer jumps to uptime to hide the bar.
		// Otherwise a mouse inside the body resets it to zero; ReverseY turns bottom-up Input
		// coordinates into GUI space.
		if (pageState == PageState.Opening || pageState == PageState.Closing)
		{
			currentTime = uptime;
		}
		else if (controlRect.Contains(kUtils.ReverseY(Input.mousePosition)))
		{
			currentTime = 0;
		}
	}

	public virtual void PlaceBarCorrectly(Rect rect, Rect windowRect)
	{
		// Wider screen: the video fills the height, so sides are padded by half the spare width
		// plus 8. With rect 1000x400 and aspect 1.5, width 600 gives 500 - 300 + 8 = 208 each
		// side.
		if (videoPlayerWindow.screenRectAspectRatio > videoPlayerWindow.videoAspectRatio)
		{
			int progressLengthBackward = Mathf.FloorToInt(rect.height * videoPlayerWindow.videoAspectRatio);
			int leftValue = Mathf.FloorToInt((rect.width / 2.0f) - (progressLengthBackward / 2) + 8);
			int rightValue = Mathf.FloorToInt((rect.width / 2.0f) - (progressLengthBackward / 2) + 8);
			AdjustPlayerBarOffset(leftValue, rightValue, 0, 10);
		}
		else
		{
			// Taller screen: the video fills the width. With rect 800x600 and aspect 2, height 400
			// gives bottom 300 - 200 + 10 = 110.
			int progressHeightBackward = Mathf.FloorToInt(rect.width / videoPlayerWindow.videoAspectRatio);
			int bottomValue = Mathf.FloorToInt((rect.height / 2.0f) - (progressHeightBackward / 2) + 10);
			AdjustPlayerBarOffset(8, 8, 0, bottomValue);
		}
	}

	/// <summary>
	/// Writes into the RectOffset that playerStyle uses as padding.
	/// </summary>
	public virtual void AdjustPlayerBarOffset(int left, int right, int top, int bottom)
	{
		playerRectOffset.left = left;
		playerRectOffset.right = right;
		playerRectOffset.top = top;
		playerRectOffset.bottom = bottom;
	}

	public virtual void DrawPlayerBarGUI(Rect rect, bool isRTL)
	{
		GUILayout.BeginArea(rect);
		GUILayout.BeginVertical();
		// Pushes the bar to the bottom of the video rect.
		GUILayout.FlexibleSpace();

		GUILayout.BeginHorizontal(playerStyle);
		if (GUILayout.Button("", GetCurrentButtonStyle(isRTL)))
		{
			moviePlayer.play = !moviePlayer.play;
			OnButtonPress();
		}

		GUILayout.Label(FormatTime(moviePlayer.videoTime), "Player Label Time");
		GUILayout.Label("/", "Player Label Slash");
		GUILayout.Label(FormatTime(moviePlayer.movie.demux.videoStreamInfo.lengthSeconds), "Player Label Length");

		// Writing the slider value back into videoTime makes dragging a seek between 0 and the
		// stream length.
		moviePlayer.videoTime = GUILayout.HorizontalSlider(moviePlayer.videoTime, 0, moviePlayer.movie.demux.videoStreamInfo.lengthSeconds, "Player Slider", "Player Slider Thumb");
		GUILayout.EndHorizontal();

		GUILayout.EndVertical();
		GUILayout.EndArea();
	}

	public virtual void OnButtonPress()
	{
		// Restarts from zero when play is pressed after the end.
		if (moviePlayer.videoTime >= moviePlayer.movie.demux.videoStreamInfo.lengthSeconds) { moviePlayer.videoTime = 0; }
	}

	public virtual void OnVideoPlayerWindowDisable()
	{
		moviePlayer.play = false;
		OnButtonPress();
	}
}
