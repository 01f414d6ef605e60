// Stand-in for the game engine's audio: AudioClip keeps its sample data (filled through the PCM reader callback
// as the engine does for non-streamed clips), AudioSource keeps its settings and a play position that advances
// with Time while it plays, AudioListener and AudioSettings keep theirs. No sound is made.
using System;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
    public enum AudioSpeakerMode { Mono = 1, Stereo = 2, Quad = 3, Surround = 4, Mode5point1 = 5, Mode7point1 = 6, Prologic = 7 }
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public sealed class AudioClip : Object
    {
        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);

        float[] m_Data;
        PCMReaderCallback m_Reader;
        PCMSetPositionCallback m_SetPosition;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => Create(name, lengthSamples, channels, frequency, stream, null, null);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
            => Create(name, lengthSamples, channels, frequency, stream, pcmreadercallback, pcmsetpositioncallback);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
        {
            if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0");
            if (channels <= 0) throw new ArgumentException("Number of channels in created clip must be greater than 0");
            if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0");
            var clip = new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_Reader = pcmreadercallback, m_SetPosition = pcmsetpositioncallback };
            clip.m_Data = new float[(long)lengthSamples * channels];
            if (!stream && pcmreadercallback != null)
            {
                // a non-streamed clip is read whole at creation, in blocks
                pcmsetpositioncallback?.Invoke(0);
                const int block = 4096;
                for (int pos = 0; pos < clip.m_Data.Length; pos += block)
                {
                    var buf = new float[Math.Min(block, clip.m_Data.Length - pos)];
                    pcmreadercallback(buf);
                    Array.Copy(buf, 0, clip.m_Data, pos, buf.Length);
                }
            }
            return clip;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            if (m_Data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) data[i] = m_Data[((long)offsetSamples * channels + i) % m_Data.Length];
            return true;
        }
        public bool SetData(float[] data, int offsetSamples)
        {
            if (m_Data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) m_Data[((long)offsetSamples * channels + i) % m_Data.Length] = data[i];
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        bool m_Playing, m_Paused;
        float m_BaseTime, m_BaseClock;

        public AudioClip clip { get => m_Clip; set { m_Clip = value; m_BaseTime = 0f; } }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;

        // the play position: where it was last set, plus the time played since then; a clip that has run out stops
        public float time
        {
            get
            {
                if (!m_Playing || m_Paused || m_Clip == null) return m_BaseTime;
                float t = m_BaseTime + (Time.time - m_BaseClock) * pitch, len = m_Clip.length;
                if (len <= 0f) return 0f;
                if (loop) return Mathf.Repeat(t, len);
                if (t >= len) { m_Playing = false; m_BaseTime = 0f; return 0f; }
                return t;
            }
            set { m_BaseTime = value; m_BaseClock = Time.time; }
        }
        public bool isPlaying { get { float _ = time; return m_Playing && !m_Paused; } }

        public void Play()
        {
            if (m_Clip == null) return;
            float start = m_Paused ? time : m_Playing ? 0f : m_BaseTime;
            m_Playing = true; m_Paused = false;
            time = start;
        }
        /// <summary>
        /// The delay is ignored and the clip starts at once, whereas Unity starts it after that
        /// many samples.
        /// </summary>
        public void Play(ulong delay) => Play();
        // one-shots play beside the source's own clip and leave its state alone
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { m_Playing = false; m_Paused = false; m_BaseTime = 0f; }
        public void Pause() { if (!m_Playing || m_Paused) return; float t = time; if (m_Playing) { m_Paused = true; m_BaseTime = t; } }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public static class AudioSettings
    {
        public static int outputSampleRate { get; set; } = 48000;
    }
}
