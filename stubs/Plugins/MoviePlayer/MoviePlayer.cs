// Stand-in for the movie player plug-in's MoviePlayer component: it keeps the play flag, the loop flag
// and the playback position (videoTime, seconds), and while playing advances the position with the
// frame time up to the length of the loaded movie, then starts again (loop) or stops. Nothing is
// decoded or drawn; a movie that nothing was loaded into is 0 seconds long.
using UnityEngine;

public class MoviePlayer : MonoBehaviour
{
    public class VideoStreamInfo
    {
        public float lengthSeconds;
    }

    public class Demux
    {
        public VideoStreamInfo videoStreamInfo = new VideoStreamInfo();
    }

    public class Movie
    {
        public Demux demux = new Demux();
    }

    public bool play;
    public bool loop;
    public float videoTime;
    public Movie movie = new Movie();

    void Update()
    {
        if (!play) return;
        float length = movie.demux.videoStreamInfo.lengthSeconds;
        videoTime += Time.deltaTime;
        if (videoTime < length) return;
        if (loop && length > 0f)
        {
            videoTime %= length;
        }
        else
        {
            videoTime = length;
            play = false;
        }
    }
}
