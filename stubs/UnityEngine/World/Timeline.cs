// Stand-in for the game engine's timeline player (UnityEngine.Playables.PlayableDirector): keeps a play state and a
// time that advances with Time while playing. No timeline asset is loaded, so its duration is 0.
// UnityEngine.Video holds the video player component, which the project names only in using lines.
using System;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1 }

    public class PlayableDirector : Behaviour
    {
        double m_BaseTime, m_BaseClock;
        PlayState m_State = PlayState.Paused;

        public double duration { get; }
        public PlayState state { get { double _ = time; return m_State; } }
        public double time
        {
            get
            {
                if (m_State != PlayState.Playing) return m_BaseTime;
                double t = m_BaseTime + (Time.time - m_BaseClock);
                if (t < duration) return t;
                // past the end it stops and rewinds
                m_State = PlayState.Paused; m_BaseTime = 0; return 0;
            }
            set { m_BaseTime = value; m_BaseClock = Time.time; }
        }
        public void Play() { if (m_State != PlayState.Playing) { m_State = PlayState.Playing; time = m_BaseTime; } }
        public void Pause() { if (m_State == PlayState.Playing) { double t = time; m_State = PlayState.Paused; m_BaseTime = t; } }
        public void Stop() { m_State = PlayState.Paused; m_BaseTime = 0; }
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour { }
}
