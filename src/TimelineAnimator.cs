/*
 * Keeps a PlayableDirector in step with a legacy Animation clip on the same object. Start finds
 * the components and sets the speed of the kAnimationPlayer entry that contains this Animation.
 * Each frame, Update maps the clip's progress onto the director's time. It pauses the director
 * when that progress stops changing and resumes it when the progress moves again.
 */
using UnityEngine;
using UnityEngine.Playables;

public class TimelineAnimator : MonoBehaviour {

    public kAnimationPlayer animationPlayer;

    private Animation controlAnimation;
    private float controlProgress;
    private float timelineProgress;

    private PlayableDirector playableDirector;

    private float time;

    private bool setTime;
    private bool play;
    private bool pause;
    private bool stop;
    bool speedSet = false;
    private float lastControlProgress;

    // Use this for initialization
    public void Start()
    {
        if (playableDirector == null)
        {
            playableDirector = GetComponent<PlayableDirector>();
        }
        if (controlAnimation == null)
        {
            controlAnimation = GetComponent<Animation>();
        }
        
		if (animationPlayer == null)
		{
			animationPlayer = GetComponent<kAnimationPlayer>();
		}

        if(playableDirector != null && controlAnimation != null && controlAnimation.clip != null && animationPlayer !=null)
        {
            for(int i=0; i< animationPlayer.animationList.Length; i++)
            {
                for(int j=0; j < animationPlayer.animationList[i].animations.Length; j++)
                {
                    if(animationPlayer.animationList[i].animations[j] == controlAnimation)
                    {
                        // Speed is the clip length over the timeline duration: a 2 s clip and a 4
                        // s timeline give 0.5. Only the first entry holding the Animation is
                        // changed, because both loops break.
                        animationPlayer.animationList[i].speed = (float)((controlAnimation[controlAnimation.clip.name].length + 0f) / (playableDirector.duration + 0));
                        speedSet = true;
                        break;
                    }
                }
                if(speedSet)
                {
                    break;
                }
            }
        }

    }

    // Update is called once per frame
    public void Update ()
    {
        if (playableDirector == null)
        {
            return;
        }
        if(playableDirector != null)
        {
            // This is the timeline's own progress, from 0 to 1, which is compared with the clip's
            // progress below.
            timelineProgress = (float)(playableDirector.time / playableDirector.duration);
        }

        if (controlAnimation != null && controlAnimation.clip != null)
        {
            lastControlProgress = controlProgress;
            // Example: clip time 1 of length 2 gives progress 0.5, which on a 4 s timeline means
            // time 2. Without a clip, progress keeps its last value.
            controlProgress = controlAnimation[controlAnimation.clip.name].time / controlAnimation[controlAnimation.clip.name].length;
            time = (float)(controlProgress * playableDirector.duration);
        }

        // Identical progress on two frames counts as stalled, and a change counts as running.
        if(controlProgress == lastControlProgress && playableDirector.state == UnityEngine.Playables.PlayState.Playing)
        {
            pause = true;
        }
        if (controlProgress != lastControlProgress && playableDirector.state == UnityEngine.Playables.PlayState.Paused)
        {
            play = true;
        }

        // Any difference between the two fractions, however small, makes the director jump to the
        // mapped time.
        if(controlProgress != timelineProgress)
        {
            setTime = true;
        }

        // The time is set before Play or Pause, so the director resumes or halts at the synced
        // position.
        if(setTime)
        {
            playableDirector.time = time;
            setTime = false;
        }

        if(play)
        {
            playableDirector.Play();
            play = false;
        }
        
        if(pause)
        {
            playableDirector.Pause();
            pause = false;
        }

        if(stop)
        {
            playableDirector.Stop();
            stop = false;
        }
    }
}
