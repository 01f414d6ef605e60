// Stand-in for the game engine's WWW, WWWForm and Caching. A WWW does a real HTTP GET (POST when it
// has data) with .NET's HttpClient, or reads a file:// URL, in the background; a coroutine that
// yields it goes on when isDone. The body turns into text, a Texture2D (through Texture2D.LoadImage;
// data that is no image gives the engine's 8x8 error texture), an AssetBundle stand-in, or an
// AudioClip (WAV decoded here; Ogg Vorbis through the NVorbis library when the program has it
// loaded, as the project's own code does). LoadFromCacheOrDownload keeps a copy of each bundle
// under Application.persistentDataPath/Cache, keyed like the engine's cache by the URL's file name
// and the version; Caching asks that folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        internal byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""))));
        internal Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool done;
        byte[] data = new byte[0];
        string failure;
        Dictionary<string, string> received = new Dictionary<string, string>();
        Texture2D textureValue;
        AssetBundle bundle;

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null) { }
        WWW(string url, byte[] postData, Dictionary<string, string> headers, string cacheFile)
        {
            this.url = url;
            Task.Run(async () =>
            {
                try
                {
                    if (cacheFile != null && File.Exists(cacheFile)) data = File.ReadAllBytes(cacheFile);
                    else if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) data = ReadFile(url);
                    else await Fetch(url, postData, headers);
                    if (cacheFile != null && failure == null && !File.Exists(cacheFile))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
                        File.WriteAllBytes(cacheFile, data);
                    }
                }
                catch (Exception e) { failure = e is HttpRequestException h && h.InnerException != null ? h.InnerException.Message : e.Message; }
                done = true;
            });
        }

        static byte[] ReadFile(string url)
        {
            string path;
            // "file:///" before an absolute path ("file:////tmp/x") names that path, as the engine reads it.
            if (url.StartsWith("file:////")) url = "file:///" + url.Substring("file:////".Length);
            try { path = new Uri(url).LocalPath; } catch (UriFormatException) { path = url.Substring("file://".Length); }
            if (!File.Exists(path)) throw new FileNotFoundException("Couldn't open file " + path);
            return File.ReadAllBytes(path);
        }

        async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null) request.Content = new ByteArrayContent(postData);
            if (headers != null)
                foreach (var h in headers)
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            using var response = await client.SendAsync(request);
            data = await response.Content.ReadAsByteArrayAsync();
            received["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
            foreach (var h in response.Headers.Concat(response.Content.Headers)) received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
            if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
        }

        public string url { get; }
        public bool isDone => done;
        public override bool keepWaiting => !done;
        /// <summary>
        /// Progress is only ever 0 or 1 in this stub, unlike Unity, which reports the fraction of
        /// the download done so far.
        /// </summary>
        public float progress => done ? 1f : 0f;
        public string error => done ? failure : null;
        public byte[] bytes => done ? data : new byte[0];
        public string text => done ? Encoding.UTF8.GetString(data).TrimStart('\uFEFF') : "";
        public Dictionary<string, string> responseHeaders => done ? received : new Dictionary<string, string>();

        public Texture2D texture
        {
            get
            {
                // The first read decodes the body once, and every later read returns that same
                // cached Texture2D. Unity instead allocates a new Texture2D on each read of
                // texture.
                if (textureValue != null || !done) return textureValue;
                var t = new Texture2D(2, 2);
                return textureValue = t.LoadImage(data) ? t : new Texture2D(8, 8);
            }
        }
        public void LoadImageIntoTexture(Texture2D tex) { if (done) tex.LoadImage(data); }
        public AssetBundle assetBundle => bundle ??= done && failure == null ? AssetBundle.LoadFromMemory(data) : null;

        public AudioClip GetAudioClip(bool threeD) => GetAudioClip(threeD, false);
        public AudioClip GetAudioClip(bool threeD, bool stream) =>
            GetAudioClip(threeD, stream, Path.GetExtension(url.Split('?')[0]).ToLowerInvariant() switch { ".ogg" => AudioType.OGGVORBIS, ".wav" => AudioType.WAV, _ => AudioType.UNKNOWN });
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            if (!done || data.Length == 0) return null;
            string name = Path.GetFileNameWithoutExtension(url);
            try
            {
                if (audioType == AudioType.OGGVORBIS) return DecodeVorbis(name);
                if (audioType == AudioType.WAV) return DecodeWav(name);
            }
            catch (Exception e) { Debug.LogError("Error decoding audio " + url + ": " + e.Message); return null; }
            Debug.LogError("The engine stand-in decodes WAV and Ogg Vorbis only; " + audioType + " from " + url + " is not loaded.");
            return null;
        }

        AudioClip DecodeVorbis(string name)
        {
            var type = Type.GetType("NVorbis.VorbisReader, NVorbis") ?? throw new InvalidOperationException("the NVorbis library is not loaded");
            dynamic reader = Activator.CreateInstance(type, new MemoryStream(data), true);
            try
            {
                int channels = reader.Channels, rate = reader.SampleRate;
                long frames = reader.TotalSamples;
                var samples = new float[frames * channels];
                int read, total = 0;
                while (total < samples.Length && (read = reader.ReadSamples(samples, total, samples.Length - total)) > 0) total += read;
                var clip = AudioClip.Create(name, (int)frames, channels, rate, false);
                clip.SetData(samples, 0);
                return clip;
            }
            finally { reader.Dispose(); }
        }

        // RIFF WAVE with 8, 16, 24 or 32 bit integer PCM, or 32 bit float.
        AudioClip DecodeWav(string name)
        {
            int channels = 0, rate = 0, bits = 0, format = 0, pos = 12;
            while (pos + 8 <= data.Length)
            {
                string id = Encoding.ASCII.GetString(data, pos, 4);
                int size = BitConverter.ToInt32(data, pos + 4);
                if (id == "fmt ")
                {
                    format = BitConverter.ToInt16(data, pos + 8); channels = BitConverter.ToInt16(data, pos + 10);
                    rate = BitConverter.ToInt32(data, pos + 12); bits = BitConverter.ToInt16(data, pos + 22);
                }
                else if (id == "data")
                {
                    int step = bits / 8, count = Math.Min(size, data.Length - pos - 8) / step;
                    var samples = new float[count];
                    for (int i = 0, p = pos + 8; i < count; i++, p += step)
                        samples[i] = format == 3 ? BitConverter.ToSingle(data, p)
                            : bits == 8 ? (data[p] - 128) / 128f
                            : bits == 16 ? BitConverter.ToInt16(data, p) / 32768f
                            : bits == 24 ? ((data[p] << 8 | data[p + 1] << 16 | data[p + 2] << 24) >> 8) / 8388608f
                            : BitConverter.ToInt32(data, p) / 2147483648f;
                    var clip = AudioClip.Create(name, count / channels, channels, rate, false);
                    clip.SetData(samples, 0);
                    return clip;
                }
                pos += 8 + size + (size & 1);
            }
            throw new InvalidDataException("no WAVE data");
        }

        /// <summary>
        /// Dispose does nothing in this stub, so a background request runs on to its end. Unity
        /// instead aborts a download that is still in progress and frees its data.
        /// </summary>
        public void Dispose() { }

        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "").Replace("%20", "+");
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString((s ?? "").Replace("+", " "));

        /// <summary>
        /// The crc argument is ignored here, unlike Unity, which refuses a bundle whose checksum
        /// does not match a nonzero crc. A cached copy under Caching's folder is returned without
        /// any check.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) => new WWW(url, null, null, Caching.FileFor(url, version));
    }

    public static class Caching
    {
        static string Folder => Path.Combine(Application.persistentDataPath, "Cache");
        // The engine keys a cached bundle by the file name of its URL (no query) and the version.
        internal static string FileFor(string url, int version) =>
            Path.Combine(Folder, Uri.EscapeDataString(Path.GetFileName(url.Split('?')[0])) + "." + version);
        public static bool IsVersionCached(string url, int version) => File.Exists(FileFor(url, version));
        public static bool MarkAsUsed(string url, int version)
        {
            var file = FileFor(url, version);
            if (!File.Exists(file)) return false;
            File.SetLastWriteTimeUtc(file, DateTime.UtcNow);
            return true;
        }
        public static bool ClearCache()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            return true;
        }
    }
}
