/*
 * Loads external files into a shared cache by id, measures frame rate, and turns a small subset of
 * HTML into typed text and image blocks. kExternal's loaders register an ExternalFileStruct in the
 * static files dictionary before downloading. On success they fill it and raise a loaded event; on
 * failure they try fallback URLs, then drop the entry and raise an error event. Audio downloads
 * become clips now or later through ExternalFileStruct.GetAudioClip, which decodes OGG in memory
 * with NVorbis and uses kExternalAudioTypeExtensions to map the URL's extension to a Unity
 * AudioType. kFps stays idle until OnReady, then averages per-frame rates over fixed real-time
 * intervals, and kHTML.Parse splits markup into paragraphs and emits heading, caption, text and
 * image blocks in document order.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using LitJson;
using System.Text.RegularExpressions;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Networking;
using Debug = RenderSharp.Debug;
using NVorbis;
using System.Runtime.InteropServices;

/// <summary>
/// One cached external file keyed by id; type says which content field is current, and a new value
/// does not clear the other content fields.
/// </summary>
[Serializable]
public class ExternalFileStruct {
   public string id = "";

   public string url = "";

   /// <summary>
   /// Set by each SetContent overload and by GetAudioClip, and reset to None by ClearContent.
   /// </summary>
   public FileType type;

   public string text = "";

   public byte[] raw;

   public Texture2D texture;

   public AudioClip audioClip;

   public WWW www;

   public bool audioClipThreeD;

   /// <summary>
   /// Created only on the OGG path of GetAudioClip; OnAudioRead and OnAudioSetPosition dereference
   /// it, so they are only wired to a clip made on that path.
   /// </summary>
   public VorbisReader vorbis;

   /// <summary>
   /// Pending download; GetAudioClip reads its bytes or clip and then sets it to null, so the
   /// download has to stay attached until the clip is built.
   /// </summary>
   private DownloadStruct download;

   public virtual DownloadStruct GetDownload () {
      return this.download;
   }

   /// <summary>
   /// Seek callback for the streamed OGG clip: Unity passes the new sample position and the reader
   /// continues decoding from there.
   /// </summary>
   public virtual void OnAudioSetPosition (int newPosition) {
      this.vorbis.DecodedPosition = (long)newPosition;
   }

   /// <summary>
   /// PCM read callback: asks the reader to fill the whole buffer Unity hands over. An
   /// ArgumentOutOfRangeException from the reader is caught and ignored, so it is not rethrown to
   /// Unity.
   /// </summary>
   public virtual void OnAudioRead (float[] buffer) {
      try {
         this.vorbis.ReadSamples(buffer, 0, buffer.Length);
      }
      catch (ArgumentOutOfRangeException e) {
      }
   }

   /// <summary>
   /// Stores the bytes and sets type only for a non-null array; a null array leaves the struct
   /// unchanged, including its type.
   /// </summary>
   public virtual void SetContent (byte[] content) {
      if (content != null) {
         this.raw = content;
         this.type = FileType.Raw;
      }
   }

   /// <summary>
   /// An empty string counts as no content, so an empty text body leaves type as it was.
   /// </summary>
   public virtual void SetContent (string content) {
      if (!string.IsNullOrEmpty(content)) {
         this.text = content;
         this.type = FileType.Text;
      }
   }

   /// <summary>
   /// The Unity object bool test is false for null or destroyed objects, which are ignored the same
   /// way; the AudioClip overload below works alike.
   /// </summary>
   public virtual void SetContent (Texture2D content) {
      if (content) {
         this.texture = content;
         this.type = FileType.Texture;
      }
   }

   public virtual void SetContent (AudioClip content) {
      if (content) {
         this.audioClip = content;
         this.type = FileType.Audio;
      }
   }

   /// <summary>
   /// Drops the references to all four content kinds and sets type to None; download, vorbis and
   /// www are not changed here.
   /// </summary>
   public virtual void ClearContent () {
      this.raw = null;
      this.text = "";
      this.texture = null;
      this.audioClip = null;
      this.type = FileType.None;
   }

   public virtual void SetDownload (DownloadStruct _download) {
      this.download = _download;
   }

   /// <summary>
   /// Builds audioClip from the attached download, reading the extension from the download's URL.
   /// OGG proceeds even when isDone is false; every other type waits for isDone. With no download
   /// or an empty extension nothing happens and the download is kept for a later call. Example: a
   /// URL ending in .ogg takes the VorbisReader path, while one ending in .wav asks the download
   /// for a clip of AudioType.WAV.
   /// </summary>
   public virtual void GetAudioClip (ExternalAudioType audioType) {
      if (this.download != null) {
         string extension = kUtils.ExtractExtension(this.download.url);
         if (this.download.isDone || kExternalAudioTypeExtensions.GetAudioType(extension) == AudioType.OGGVORBIS) {
            if (extension.Length > 0) {
               if (kExternalAudioTypeExtensions.GetAudioType(extension) == AudioType.OGGVORBIS) {
                  MemoryStream memStream = new MemoryStream(this.download.bytes);
                  this.vorbis = new VorbisReader(memStream, false);
                  int channels = this.vorbis.Channels;
                  int samplingRate = this.vorbis.SampleRate;
                  // AudioClip.Create takes the length as an int, so the long TotalSamples is
                  // narrowed here.
                  int totalSamples = (int)this.vorbis.TotalSamples;
                  // The clip is streamed: Unity pulls samples through OnAudioRead and seeks
                  // through OnAudioSetPosition, so the VorbisReader must stay alive as long as the
                  // clip is used. The length passed is per channel, which is how TotalSamples
                  // already counts it.
                  this.audioClip = AudioClip.Create("ogg", totalSamples, channels, samplingRate, false, true, new AudioClip.PCMReaderCallback(this.OnAudioRead), new AudioClip.PCMSetPositionCallback(this.OnAudioSetPosition));
               }
               else {
                  // Non-OGG types are built by the download object from audioClipThreeD, true and
                  // the AudioType mapped from the extension; an unlisted extension passes
                  // AudioType.UNKNOWN.
                  this.audioClip = this.download.GetAudioClip(this.audioClipThreeD, true, kExternalAudioTypeExtensions.GetAudioType(extension));
               }

               // type becomes Audio even when no clip came back; only the naming step checks for a
               // clip.
               this.type = FileType.Audio;
               if (this.audioClip) {
                  // The clip is named from the file name part of id, not of the URL.
                  this.audioClip.name = kUtils.ExtractFileName(this.id);
               }

               // Dropping the download turns any later call into a no-op, so a clip is built at
               // most once per download.
               this.download = null;
            }
         }
      }
   }
}

/// <summary>
/// Loader component over the static files cache. Each Load coroutine first checks the id: an
/// existing entry either logs ERR_EXTERNAL_FILEID_EXISTS when errorIfExists is set, or re-raises
/// the loaded event with the last argument true and the cached entry, without downloading.
/// </summary>
[Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Utils/External")]
public class kExternal : kAsset {
   /// <summary>
   /// Static, so shared by every kExternal instance. An id is added before its download starts and
   /// removed on failure, so a present key means loaded or still loading.
   /// </summary>
   public static Dictionary<string, ExternalFileStruct> files = new Dictionary<string, ExternalFileStruct>();

   [DllImport("NVorbis", EntryPoint = "NVorbisPluginFunction")]
   private static extern float NVorbisPluginFunction ();

   /// <summary>
   /// Tries the project URL for langId, then once more with the id from
   /// LanguageData.GetUppercaseLanguageId(langId); a path that already has a protocol is used
   /// unchanged both times. Only the second failure raises the error event and logs
   /// ERR_EXTERNAL_LOADERROR.
   /// </summary>
   public virtual IEnumerator LoadRaw (string id, string relativePath, string langId, bool errorIfExists) {
      ExternalFileStruct loadedFile;
      string url;
      ExternalFileStruct file;
      if (kExternal.files.ContainsKey(id)) {
         if (errorIfExists) {
            Debug.LogError(kLogMessages.ERR_EXTERNAL_FILEID_EXISTS + " (" + id + ")", this);
         }
         else {
            loadedFile = kExternal.files[id];
            kService.events.DoExternalLoaded(id, loadedFile.url, FileType.Raw, loadedFile, true);
         }
      }
      else {
         url = kUtils.HasProtocol(relativePath) ? relativePath : kService.dataSource.GetProjectRelativeFileUrl(relativePath, langId, false);
         file = new ExternalFileStruct();
         file.id = id;
         file.url = url;
         // Registering before the wait means a second call for the same id during the download
         // takes the exists branch and receives this entry before its content is set.
         kExternal.files.Add(id, file);
         file.SetDownload(k.downloadManager.CreateDownload(url));
         yield return StartCoroutine(file.GetDownload().WaitForDownload());
         if (string.IsNullOrEmpty(file.GetDownload().error)) {
            // The bytes come straight from the download; a null array leaves type None while the
            // loaded event still fires.
            file.SetContent(file.GetDownload().bytes);
            kService.events.DoExternalLoaded(id, url, FileType.Raw, file, false);
         }
         else {
            // The failed entry is removed first so the retry can add the id again without
            // Dictionary.Add throwing on a duplicate key.
            kExternal.files.Remove(id);
            url = kUtils.HasProtocol(relativePath) ? relativePath : kService.dataSource.GetProjectRelativeFileUrl(relativePath, LanguageData.GetUppercaseLanguageId(langId), false);
            file = new ExternalFileStruct();
            file.id = id;
            file.url = url;
            kExternal.files.Add(id, file);
            file.SetDownload(k.downloadManager.CreateDownload(url));
            yield return StartCoroutine(file.GetDownload().WaitForDownload());
            if (string.IsNullOrEmpty(file.GetDownload().error)) {
               file.SetContent(file.GetDownload().bytes);
               kService.events.DoExternalLoaded(id, url, FileType.Raw, file, false);
            }
            else {
               // After the second failure the id is gone from the cache, and the error event
               // carries the retry URL and its download error.
               kExternal.files.Remove(id);
               kService.events.DoExternalLoadError(id, url, FileType.Raw, file.GetDownload().error);
               Debug.LogError(kLogMessages.ERR_EXTERNAL_LOADERROR + " (" + url + ")", this);
            }
         }
      }
   }

   /// <summary>
   /// Fire-and-forget wrappers: the coroutine runs on this component, so CancelAllLoads stops it;
   /// an omitted langId is passed as an empty string and an omitted errorIfExists as false.
   /// </summary>
   public virtual void LoadRaw (string id, string relativePath, bool errorIfExists) {
      StartCoroutine(this.LoadRaw(id, relativePath, "", errorIfExists));
   }

   public virtual void LoadRaw (string id, string relativePath, string langId) {
      StartCoroutine(this.LoadRaw(id, relativePath, langId, false));
   }

   public virtual void LoadRaw (string id, string relativePath) {
      StartCoroutine(this.LoadRaw(id, relativePath, "", false));
   }

   /// <summary>
   /// Same two-URL flow as LoadRaw, but stores the download's text and reports FileType.Text.
   /// </summary>
   public virtual IEnumerator LoadText (string id, string relativePath, string langId, bool errorIfExists) {
      ExternalFileStruct loadedFile;
      string url;
      ExternalFileStruct file;
      if (kExternal.files.ContainsKey(id)) {
         if (errorIfExists) {
            Debug.LogError(kLogMessages.ERR_EXTERNAL_FILEID_EXISTS + " (" + id + ")", this);
         }
         else {
            loadedFile = kExternal.files[id];
            kService.events.DoExternalLoaded(id, loadedFile.url, FileType.Text, loadedFile, true);
         }
      }
      else {
         url = kUtils.HasProtocol(relativePath) ? relativePath : kService.dataSource.GetProjectRelativeFileUrl(relativePath, langId, false);
         file = new ExternalFileStruct();
         file.id = id;
         file.url = url;
         kExternal.files.Add(id, file);
         file.SetDownload(k.downloadManager.CreateDownload(url));
         yield return StartCoroutine(file.GetDownload().WaitForDownload());
         if (string.IsNullOrEmpty(file.GetDownload().error)) {
            // An empty response body still counts as success here, yet SetContent ignores it and
            // type stays None.
            file.SetContent(file.GetDownload().text);
            kService.events.DoExternalLoaded(id, url, FileType.Text, file, false);
         }
         else {
            kExternal.files.Remove(id);
            url = kUtils.HasProtocol(relativePath) ? relativePath : kService.dataSource.GetProjectRelativeFileUrl(relativePath, LanguageData.GetUppercaseLanguageId(langId), false);
            file = new ExternalFileStruct();
            file.id = id;
            file.url = url;
            kExternal.files.Add(id, file);
            file.SetDownload(k.downloadManager.CreateDownload(url));
            yield return StartCoroutine(file.GetDownload().WaitForDownload());
            if (string.IsNullOrEmpty(file.GetDownload().error)) {
               file.SetContent(file.GetDownload().text);
               kService.events.DoExternalLoaded(id, url, FileType.Text, file, false);
            }
            else {
               kExternal.files.Remove(id);
               kService.events.DoExternalLoadError(id, url, FileType.Text, file.GetDownload().error);
               Debug.LogError(kLogMessages.ERR_EXTERNAL_LOADERROR + " (" + url + ")", this);
            }
         }
      }
   }

   public virtual void LoadText (string id, string relativePath, bool errorIfExists) {
      StartCoroutine(this.LoadText(id, relativePath, "", errorIfExists));
   }

   public virtual void LoadText (string id, string relativePath, string langId) {
      StartCoroutine(this.LoadText(id, relativePath, langId, false));
   }

   public virtual void LoadText (string id, string relativePath) {
      StartCoroutine(this.LoadText(id, relativePath, "", false));
   }

   /// <summary>
   /// Same two-URL flow as LoadRaw, storing the download's texture and using k.events and
   /// k.dataSource in place of the kService ones.
   /// </summary>
   public virtual IEnumerator LoadTexture (string id, string relativePath, string langId, bool errorIfExists) {
      ExternalFileStruct loadedFile;
      string url;
      ExternalFileStruct file;
      if (kExternal.files.ContainsKey(id)) {
         if (errorIfExists) {
            Debug.LogError(kLogMessages.ERR_EXTERNAL_FILEID_EXISTS + " (" + id + ")", this);
         }
         else {
            loadedFile = kExternal.files[id];
            k.events.DoExternalLoaded(id, loadedFile.url, FileType.Texture, loadedFile, true);
         }
      }
      else {
         url = kUtils.HasProtocol(relativePath) ? relativePath : k.dataSource.GetProjectRelativeFileUrl(relativePath, langId, false);
         file = new ExternalFileStruct();
         file.id = id;
         file.url = url;
         kExternal.files.Add(id, file);
         file.SetDownload(k.downloadManager.CreateDownload(url));
         yield return StartCoroutine(file.GetDownload().WaitForDownload());
         if (string.IsNullOrEmpty(file.GetDownload().error)) {
            // A null texture from the download leaves type None while the loaded event still
            // fires.
            file.SetContent(file.GetDownload().texture);
            k.events.DoExternalLoaded(id, url, FileType.Texture, file, false);
         }
         else {
            kExternal.files.Remove(id);
            url = kUtils.HasProtocol(relativePath) ? relativePath : k.dataSource.GetProjectRelativeFileUrl(relativePath, LanguageData.GetUppercaseLanguageId(langId), false);
            file = new ExternalFileStruct();
            file.id = id;
            file.url = url;
            kExternal.files.Add(id, file);
            file.SetDownload(k.downloadManager.CreateDownload(url));
            yield return StartCoroutine(file.GetDownload().WaitForDownload());
            if (string.IsNullOrEmpty(file.GetDownload().error)) {
               file.SetContent(file.GetDownload().texture);
               k.events.DoExternalLoaded(id, url, FileType.Texture, file, false);
            }
            else {
               kExternal.files.Remove(id);
               k.events.DoExternalLoadError(id, url, FileType.Texture, file.GetDownload().error);
               Debug.LogError(kLogMessages.ERR_EXTERNAL_LOADERROR + " (" + url + ")", this);
            }
         }
      }
   }

   public virtual void LoadTexture (string id, string relativePath, bool errorIfExists) {
      StartCoroutine(this.LoadTexture(id, relativePath, "", errorIfExists));
   }

   public virtual void LoadTexture (string id, string relativePath, string langId) {
      StartCoroutine(this.LoadTexture(id, relativePath, langId, false));
   }

   public virtual void LoadTexture (string id, string relativePath) {
      StartCoroutine(this.LoadTexture(id, relativePath, "", false));
   }

   /// <summary>
   /// Tries URLs in order until one downloads: the project URL for the normalised language, the
   /// same call with its last argument true when GetOnlineBundlePath is not empty, then, for each
   /// fallback language listed for the current language, the plain and then the bundle form. The
   /// first success raises one loaded event and stops. Only when all fail is one error event
   /// raised, carrying the last URL and download error. No content is copied from the download; the
   /// clip is built now or later through GetAudioClip.
   /// </summary>
   public virtual IEnumerator LoadAudio (string id, string relativePath, string langId, bool errorIfExists, bool threeD, bool getAudioClipImmediately, ExternalAudioType audioType) {
      int i;
      bool fileLoaded;
      ExternalFileStruct loadedFile;
      string url;
      ExternalFileStruct file;
      bool hasAlternateLanguage;
      string alternateLanguage;
      JsonData alternateLanguages;
      i = 0;
      fileLoaded = false;
      // The language is normalised once up front, so the first URL and the bundle retry both use
      // the alternate, uppercase id rather than the raw langId.
      langId = LanguageData.GetUppercaseLanguageId(LanguageData.GetAlternateLanguageId(langId));
      if (kExternal.files.ContainsKey(id)) {
         if (errorIfExists) {
            Debug.LogError(kLogMessages.ERR_EXTERNAL_FILEID_EXISTS + " (" + id + ")", this);
         }
         else {
            loadedFile = kExternal.files[id];
            k.events.DoExternalLoaded(id, loadedFile.url, FileType.Audio, loadedFile, true);
         }
      }
      else {
         url = kUtils.HasProtocol(relativePath) ? relativePath : k.dataSource.GetProjectRelativeFileUrl(relativePath, langId, false);
         file = new ExternalFileStruct();
         file.id = id;
         file.url = url;
         kExternal.files.Add(id, file);
         file.SetDownload(k.downloadManager.CreateDownload(url));
         yield return StartCoroutine(file.GetDownload().WaitForDownload());
         // Besides the error string, the download itself is checked for null before it is used.
         if ((file.GetDownload() != null) && string.IsNullOrEmpty(file.GetDownload().error)) {
            file.audioClipThreeD = threeD;
            // With getAudioClipImmediately false the download stays attached to the file, so a
            // later GetAudioClip call still has its bytes.
            if (getAudioClipImmediately) {
               file.GetAudioClip(audioType);
            }

            k.events.DoExternalLoaded(id, url, FileType.Audio, file, false);
         }
         else {
            kExternal.files.Remove(id);
            // This second attempt runs only when an online bundle path is configured.
            if (!kUtils.StringEmpty(k.dataSource.GetOnlineBundlePath())) {
               url = kUtils.HasProtocol(relativePath) ? relativePath : k.dataSource.GetProjectRelativeFileUrl(relativePath, langId, true);
               file = new ExternalFileStruct();
               file.id = id;
               file.url = url;
               kExternal.files.Add(id, file);
               file.SetDownload(k.downloadManager.CreateDownload(url));
               yield return StartCoroutine(file.GetDownload().WaitForDownload());
               if ((file.GetDownload() != null) && string.IsNullOrEmpty(file.GetDownload().error)) {
                  file.audioClipThreeD = threeD;
                  if (getAudioClipImmediately) {
                     file.GetAudioClip(audioType);
                  }

                  k.events.DoExternalLoaded(id, url, FileType.Audio, file, false);
                  // fileLoaded prevents both the alternate-language search and the final error
                  // below.
                  fileLoaded = true;
               }
               else {
                  kExternal.files.Remove(id);
               }
            }

            // alternateNarrationLanguages maps a language id to an array of fallback ids. Only the
            // entry whose key equals kData.language.id, not langId, is used, and its ids are tried
            // in array order. Example: key de listing en and fr, with current language de, tries
            // the en URLs and then the fr ones.
            if ((!fileLoaded) && (kData.service != null) && kJson.JsonContainsKey(kData.service, "alternateNarrationLanguages")) {
               hasAlternateLanguage = false;
               alternateLanguage = "";
               foreach (KeyValuePair<string, JsonData> entry in (IEnumerable)kData.service["alternateNarrationLanguages"]) {
                  string languageId = entry.Key;
                  alternateLanguages = entry.Value;
                  if (kUtils.StringsEqual(languageId, kData.language.id)) {
                     for (i = 0; i < alternateLanguages.Count; i++) {
                        // Clearing the id at the top of each pass lets files.Add succeed even if
                        // an earlier pass left an entry behind.
                        kExternal.files.Remove(id);
                        alternateLanguage = kJson.JsonToString(alternateLanguages[i]);
                        url = kUtils.HasProtocol(relativePath) ? relativePath : k.dataSource.GetProjectRelativeFileUrl(relativePath, alternateLanguage, false);
                        file = new ExternalFileStruct();
                        file.id = id;
                        file.url = url;
                        kExternal.files.Add(id, file);
                        file.SetDownload(k.downloadManager.CreateDownload(url));
                        yield return StartCoroutine(file.GetDownload().WaitForDownload());
                        if ((file.GetDownload() != null) && string.IsNullOrEmpty(file.GetDownload().error)) {
                           file.audioClipThreeD = threeD;
                           if (getAudioClipImmediately) {
                              file.GetAudioClip(audioType);
                           }

                           k.events.DoExternalLoaded(id, url, FileType.Audio, file, false);
                           hasAlternateLanguage = true;
                           // break leaves only this language's loop; hasAlternateLanguage then
                           // keeps the error report below from firing.
                           break;
                        }
                        else {
                           kExternal.files.Remove(id);
                           if (!kUtils.StringEmpty(k.dataSource.GetOnlineBundlePath())) {
                              url = kUtils.HasProtocol(relativePath) ? relativePath : k.dataSource.GetProjectRelativeFileUrl(relativePath, alternateLanguage, true);
                              file = new ExternalFileStruct();
                              file.id = id;
                              file.url = url;
                              kExternal.files.Add(id, file);
                              file.SetDownload(k.downloadManager.CreateDownload(url));
                              yield return StartCoroutine(file.GetDownload().WaitForDownload());
                              if ((file.GetDownload() != null) && string.IsNullOrEmpty(file.GetDownload().error)) {
                                 file.audioClipThreeD = threeD;
                                 if (getAudioClipImmediately) {
                                    file.GetAudioClip(audioType);
                                 }

                                 k.events.DoExternalLoaded(id, url, FileType.Audio, file, false);
                                 hasAlternateLanguage = true;
                                 break;
                              }
                              else {
                                 kExternal.files.Remove(id);
                              }
                           }

                           // Both attempts for this fallback language failed, so the id is cleared
                           // before the next language is tried.
                           kExternal.files.Remove(id);
                        }
                     }
                  }
               }

               // Every fallback failed or no key matched the current language: one error event
               // with the last URL tried and that download's error.
               if (!hasAlternateLanguage) {
                  kExternal.files.Remove(id);
                  kService.events.DoExternalLoadError(id, url, FileType.Audio, file.GetDownload().error);
                  Debug.LogError(kLogMessages.ERR_EXTERNAL_LOADERROR + " (" + url + ")", this);
               }
            }
            else if (!fileLoaded) {
               // No alternate-language table is available, so the failure of the plain or bundle
               // attempt is reported.
               kExternal.files.Remove(id);
               kService.events.DoExternalLoadError(id, url, FileType.Audio, file.GetDownload().error);
               Debug.LogError(kLogMessages.ERR_EXTERNAL_LOADERROR + " (" + url + ")", this);
            }
         }
      }
   }

   /// <summary>
   /// Clears the cached content before removing the entry, so any holder of the struct sees it
   /// emptied; an unknown id does nothing.
   /// </summary>
   public virtual void Unload (string id) {
      if (kExternal.files.ContainsKey(id)) {
         kExternal.files[id].ClearContent();
         kExternal.files.Remove(id);
      }
   }

   /// <summary>
   /// Also true while a load for id is still downloading, because entries are added before the
   /// wait.
   /// </summary>
   public virtual bool IsLoaded (string id) {
      return kExternal.files.ContainsKey(id);
   }

   /// <summary>
   /// Returns null for an unknown id; during a load it returns the entry before its content is set.
   /// </summary>
   public virtual ExternalFileStruct GetLoadById (string id) {
      ExternalFileStruct result = null;
      if (kExternal.files.ContainsKey(id)) {
         result = kExternal.files[id];
      }

      return result;
   }

   /// <summary>
   /// Stops every coroutine on this component, including the download waits. Ids those loads
   /// registered stay in files with no content, so IsLoaded keeps reporting them until Unload.
   /// </summary>
   public virtual void CancelAllLoads () {
      base.StopAllCoroutines();
   }
}

/// <summary>
/// Table from file extension to Unity AudioType, built once in the static constructor; aiff and aif
/// both map to AIFF.
/// </summary>
[Serializable]
public class kExternalAudioTypeExtensions {
   public string extension = "";

   public AudioType audioType;

   public static kExternalAudioTypeExtensions[] audioTypeExtensions;

   static kExternalAudioTypeExtensions () {
      kExternalAudioTypeExtensions.audioTypeExtensions = new kExternalAudioTypeExtensions[] {new kExternalAudioTypeExtensions("mp3", AudioType.MPEG), new kExternalAudioTypeExtensions("ogg", AudioType.OGGVORBIS), new kExternalAudioTypeExtensions("wav", AudioType.WAV), new kExternalAudioTypeExtensions("aiff", AudioType.AIFF), new kExternalAudioTypeExtensions("aif", AudioType.AIFF), new kExternalAudioTypeExtensions("mod", AudioType.MOD), new kExternalAudioTypeExtensions("it", AudioType.IT), new kExternalAudioTypeExtensions("s3m", AudioType.S3M), new kExternalAudioTypeExtensions("xm", AudioType.XM)};
   }

   public kExternalAudioTypeExtensions (string extension, AudioType audioType) {
      this.extension = "";
      this.extension = extension;
      this.audioType = audioType;
   }

   /// <summary>
   /// Linear search comparing with kUtils.StringsEqual (passing true); the first listed match is
   /// returned, and an unlisted extension such as txt gives AudioType.UNKNOWN.
   /// </summary>
   public static AudioType GetAudioType (string extension) {
      int i = 0;
      for (i = 0; i < kExternalAudioTypeExtensions.audioTypeExtensions.Length; ++i) {
         if (kUtils.StringsEqual(kExternalAudioTypeExtensions.audioTypeExtensions[i].extension, extension, true)) {
            return kExternalAudioTypeExtensions.audioTypeExtensions[i].audioType;
         }
      }

      return AudioType.UNKNOWN;
   }
}

/// <summary>
/// Frame-rate meter driven by Update once OnReady has run. Each frame adds its instantaneous rate
/// 1/deltaTime to accum; once updateInterval seconds of real time have passed, fps becomes the mean
/// of those rates and fpsAverage the running mean of all interval values since the last reset.
/// </summary>
[Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Utils/Fps")]
public class kFps : kAsset {
   /// <summary>
   /// Seconds of real time, from realtimeSinceStartup, per measurement interval.
   /// </summary>
   public float updateInterval = 0.5f;

   /// <summary>
   /// Number of the interval now being measured, starting at 1; it sets the averaging weight and
   /// the warm-up length in GetAverageFPS.
   /// </summary>
   private int intervalsCount = 1;

   /// <summary>
   /// Update does nothing until OnReady clears this.
   /// </summary>
   private bool waitForStart = true;

   /// <summary>
   /// Sum of 1/deltaTime over the frames of the current interval.
   /// </summary>
   private float accum;

   private float rts;

   private int frames;

   private float timeLeft;

   private float fps;

   private float fpsAverage;

   private double lastSample;

   /// <summary>
   /// Average saved by the last ResetAverageFPS and reported during the warm-up that follows; zero
   /// until the first reset.
   /// </summary>
   float averageFpsBeforeReset;

   float newSample;

   float deltaTime;

   public virtual void Update () {
      if (!this.waitForStart) {
         this.frames++;
         this.rts = Time.realtimeSinceStartup;
         this.newSample = Time.realtimeSinceStartup;
         // realtimeSinceStartup is a float but lastSample is a double, so the difference is
         // converted back to float.
         this.deltaTime = System.Convert.ToSingle(this.newSample - this.lastSample);
         this.lastSample = this.newSample;
         this.timeLeft -= this.deltaTime;
         // accum sums per-frame rates, so fps is their mean rather than frames divided by time.
         // Example: frames of 0.01 s and 0.02 s add 100 and 50, giving 75, whereas 2 frames over
         // 0.03 s would be about 66.7. A zero deltaTime adds positive infinity.
         this.accum += 1f / this.deltaTime;
         if (this.timeLeft <= 0f) {
            // A NaN sum skips updating both values for this interval; the counters below still
            // reset.
            if (!float.IsNaN(this.accum)) {
               this.fps = this.accum / this.frames;
               if (float.IsNaN(this.fps)) {
                  this.fps = this.fpsAverage;
               }

               // An fpsAverage of zero means no average yet, so the first interval's value is
               // taken as it is.
               if (this.fpsAverage == 0f) {
                  this.fpsAverage = this.fps;
               }
               else {
                  // Lerp from fps toward the old average by (n-1)/n gives fps/n + old*(n-1)/n, the
                  // arithmetic mean of all n interval values. Example: intervals at 60, 30 and 30
                  // give 60, then 45 at n = 2, then 40 at n = 3.
                  this.fpsAverage = Mathf.Lerp(this.fps, this.fpsAverage, 1f * (this.intervalsCount - 1f) / this.intervalsCount * 1f);
               }
            }

            // Restarting at the full interval discards any overshoot past zero, so each interval
            // is timed from the frame that ended the last one.
            this.timeLeft = this.updateInterval;
            this.accum = 0f;
            this.frames = 0;
            this.intervalsCount ++;
         }
      }
   }

   public virtual float GetFPS () {
      return this.fps;
   }

   /// <summary>
   /// Saves the current average for the warm-up and restarts the running mean; with intervalsCount
   /// back at 1, the next interval's Lerp weight is 0, so its value replaces the average outright.
   /// </summary>
   public virtual void ResetAverageFPS () {
      this.averageFpsBeforeReset = this.fpsAverage;
      this.fpsAverage = this.fps;
      this.intervalsCount = 1;
   }

   /// <summary>
   /// Until four intervals have completed since start or reset (intervalsCount at most 4), the
   /// saved pre-reset average is returned, which is 0 before any reset.
   /// </summary>
   public virtual float GetAverageFPS () {
      if (this.intervalsCount <= 4) {
         return this.averageFpsBeforeReset;
      }

      return this.fpsAverage;
   }

   public virtual string GetFPSText () {
      return this.GetFPS().ToString("f2");
   }

   public virtual string GetAverageFPSText () {
      return this.GetAverageFPS().ToString("f2");
   }

   /// <summary>
   /// Matches GetAverageFPS: true once the warm-up is over or a non-zero pre-reset average exists
   /// to report meanwhile.
   /// </summary>
   public virtual bool HasFPS () {
      return (this.intervalsCount > 4) || (this.averageFpsBeforeReset != 0f);
   }

   /// <summary>
   /// Starts measuring; lastSample is set here so the first frame's deltaTime is measured from this
   /// call rather than from startup.
   /// </summary>
   public virtual void OnReady (object[] _params) {
      this.timeLeft = this.updateInterval;
      this.lastSample = Time.realtimeSinceStartup;
      this.waitForStart = false;
   }
}

/// <summary>
/// Base of the blocks kHTML.Parse returns; blocks without text, such as HTMLImage, keep this empty
/// GetText.
/// </summary>
[Serializable]
public class HTMLBlock {
   public virtual string GetText () {
      return "";
   }
}

[Serializable]
public class HTMLHeading : HTMLBlock {
   /// <summary>
   /// Number from the h1 to h4 tag, or 0 if it could not be read.
   /// </summary>
   public int level;

   public string text = "";

   public override string GetText () {
      return this.text;
   }
}

[Serializable]
public class HTMLText : HTMLBlock {
   /// <summary>
   /// Position of this line within its source paragraph after the paragraph was split at line
   /// breaks.
   /// </summary>
   public HTMLTextType type;

   public string text = "";

   public override string GetText () {
      return this.text;
   }
}

[Serializable]
public class HTMLImage : HTMLBlock {
   /// <summary>
   /// Filled from the img tag's src, width and height attributes; Parse does not set image, and
   /// width and height stay 0 when missing or not integers.
   /// </summary>
   public string src = "";

   public Texture2D image;

   public int width;

   public int height;
}

/// <summary>
/// Produced for paragraphs whose p tag has class lex-kep.
/// </summary>
[Serializable]
public class HTMLImageCaption : HTMLBlock {
   public string text = "";

   public override string GetText () {
      return this.text;
   }
}

[Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Utils/HTML")]
public class kHTML : kAsset {
   /// <summary>
   /// Markup is cut into paragraphs by adding a newline after each closing tag in
   /// kConstants.HTML_CLOSING_TAGS and splitting on newlines. A paragraph containing &lt;img
   /// becomes one HTMLImage and the rest of its text is dropped. Any other paragraph is reduced to
   /// text with rich-text tags, subscript and superscript digits and decoded entities, and becomes
   /// a heading, a caption or text blocks. Paragraphs that end up empty add nothing.
   /// </summary>
   public static HTMLBlock[] Parse (string html, bool isRTL) {
      HTMLBlock[] htmlContent = new HTMLBlock[0];
      string htmlText = html;
      int i = 0;
      int ii = 0;
      string[] htmlParagraphs = null;
      string paragraph = "";
      Dictionary<string, string> paragraphAttributes = null;
      i = 0;
      for (; i < kConstants.HTML_CLOSING_TAGS.Length; i++) {
         htmlText = htmlText.Replace(kConstants.HTML_CLOSING_TAGS[i], kConstants.HTML_CLOSING_TAGS[i] + "\n");
      }

      // The string indexer yields the newline character, so Split uses it as the only separator.
      htmlParagraphs = htmlText.Split("\n"[0]);
      foreach (string htmlParagraph in htmlParagraphs) {
         paragraph = htmlParagraph.Trim();
         int imgIndex = paragraph.IndexOf("<img");
         if (imgIndex > -1) {
            // The tag text runs from <img up to, but not including, the next />, so the image is
            // expected to be written self-closing within the same paragraph.
            string htmlTag = paragraph.Substring(imgIndex, paragraph.IndexOf("/>", imgIndex) - imgIndex);
            HTMLImage htmlImage = new HTMLImage();
            paragraphAttributes = kHTML.ParseAttributes(htmlTag);
            if (paragraphAttributes.ContainsKey("src")) {
               htmlImage.src = paragraphAttributes["src"];
            }

            if (paragraphAttributes.ContainsKey("width")) {
               try {
                  htmlImage.width = System.Convert.ToInt32(paragraphAttributes["width"]);
               }
               catch (Exception e) {
               }
            }

            if (paragraphAttributes.ContainsKey("height")) {
               try {
                  htmlImage.height = System.Convert.ToInt32(paragraphAttributes["height"]);
               }
               catch (Exception e) {
               }
            }

            // Each block is appended by building a new array, so blocks keep their source order.
            htmlContent = htmlContent.Concat(new HTMLBlock[] {htmlImage}).ToArray();
         }
         else {
            ii = 0;
            for (; ii < kConstants.HTML_TAGS.Length; ii++) {
               // The HTML_UNITY_TAGS forms are turned back into angle-bracket tags only after the
               // strip below, by swapping [ and ] for < and >, so forms written with square
               // brackets survive that strip.
               paragraph = paragraph.Replace(kConstants.HTML_TAGS[ii], kConstants.HTML_UNITY_TAGS[ii]);
            }

            // A <br /> with at most one space on each side becomes a newline; since the split on
            // closing tags is already done, these newlines later split the paragraph into text
            // lines.
            paragraph = Regex.Replace(paragraph, "[ ]?<br />[ ]?", "\n", RegexOptions.IgnoreCase);
            // The class [0-9|+|-] accepts digits, plus, minus and the | character, and StringToSub
            // converts all of them but |. Example: H<sub>2</sub>O becomes H₂O.
            MatchCollection subTags = Regex.Matches(paragraph, "<sub>[0-9|+|-]+</sub>");
            ii = 0;
            for (; ii < subTags.Count; ii++) {
               string tag = subTags[ii].Value;
               string subValue = StringToSub(tag.Replace("<sub>", "").Replace("</sub>", ""));
               paragraph = paragraph.Replace(tag, subValue);
            }

            // Same for superscripts: x<sup>-1</sup> becomes x⁻¹.
            MatchCollection supTags = Regex.Matches(paragraph, "<sup>[0-9|+|-]+</sup>");
            ii = 0;
            for (; ii < supTags.Count; ii++) {
               string tag = supTags[ii].Value;
               string supValue = StringToSup(tag.Replace("<sup>", "").Replace("</sup>", ""));
               paragraph = paragraph.Replace(tag, supValue);
            }

            // Only h1 to h4 at the very start of the paragraph count; the digit is read at index
            // 2, so <h3>Title gives level 3.
            bool isHTMLHeading = Regex.IsMatch(paragraph, "^<h[1-4]>");
            int level = 0;
            if (isHTMLHeading) {
               try {
                  level = System.Convert.ToInt32(paragraph.Substring(2, 1));
               }
               catch (Exception e) {
                  level = 0;
               }
            }

            bool isHTMLImageCaption = false;
            // Attributes are read from the first tag starting with <p up to its next >; class
            // lex-kep marks the paragraph as an image caption.
            int pIndex = paragraph.IndexOf("<p");
            if (pIndex > -1) {
               paragraphAttributes = kHTML.ParseAttributes(paragraph.Substring(pIndex, paragraph.IndexOf(">", pIndex) - pIndex));
               isHTMLImageCaption = paragraphAttributes.ContainsKey("class") && (paragraphAttributes["class"] == "lex-kep");
            }

            // Lazy match removes each remaining <...> run on its own, keeping the text between
            // tags.
            paragraph = Regex.Replace(paragraph, "<(.*?)>", "", RegexOptions.IgnoreCase);
            ii = 0;
            for (; ii < kConstants.HTML_UNITY_TAGS.Length; ii++) {
               string tag = kConstants.HTML_UNITY_TAGS[ii].Replace("[", "<").Replace("]", ">");
               paragraph = paragraph.Replace(kConstants.HTML_UNITY_TAGS[ii], tag);
            }

            // Trimming happens before kConverter.RecoupMissingTags, and the emptiness test comes
            // after it.
            paragraph = kConverter.RecoupMissingTags(paragraph.Trim());
            if (!string.IsNullOrEmpty(paragraph)) {
               // Entities are decoded last, so decoded angle brackets are not removed by the tag
               // strip above.
               paragraph = kConverter.HTMLEntitiesToChar(paragraph);
               if (isHTMLHeading) {
                  HTMLHeading htmlHeading = new HTMLHeading();
                  htmlHeading.text = paragraph;
                  htmlHeading.level = level;
                  htmlContent = htmlContent.Concat(new HTMLBlock[] {htmlHeading}).ToArray();
               }
               else if (isHTMLImageCaption) {
                  HTMLImageCaption htmlCaption = new HTMLImageCaption();
                  htmlCaption.text = paragraph;
                  htmlContent = htmlContent.Concat(new HTMLBlock[] {htmlCaption}).ToArray();
               }
               else {
                  // Split on the newlines from <br />: three lines give ParagraphBegin,
                  // ParagraphMiddle and ParagraphEnd, two give Begin and End, and one gives
                  // Paragraph. Lines are trimmed, but empty ones still become blocks.
                  string[] textLines = paragraph.Split("\n"[0]);
                  ii = 0;
                  for (; ii < textLines.Length; ii++) {
                     HTMLText textBlock = new HTMLText();
                     textBlock.text = textLines[ii].Trim();
                     if (textLines.Length > 1) {
                        if (ii == 0) {
                           textBlock.type = HTMLTextType.ParagraphBegin;
                        }
                        else if (ii == (textLines.Length - 1)) {
                           textBlock.type = HTMLTextType.ParagraphEnd;
                        }
                        else {
                           textBlock.type = HTMLTextType.ParagraphMiddle;
                        }
                     }
                     else {
                        textBlock.type = HTMLTextType.Paragraph;
                     }

                     htmlContent = htmlContent.Concat(new HTMLBlock[] {textBlock}).ToArray();
                  }
               }
            }
         }
      }

      return htmlContent;
   }

   /// <summary>
   /// Scans for =" (or =' when no =" remains) from the end of the previous value. The name runs
   /// from after the last space before the = and the value up to the next double quote, or the next
   /// single quote when no double quote follows. Example: &lt;img src="a.png" width="40" gives src
   /// a.png and width 40. A repeated name overwrites the earlier value, and the scan ends at the
   /// first pair it cannot complete, including a name with no space before it.
   /// </summary>
   static Dictionary<string, string> ParseAttributes (string htmlTag) {
      Dictionary<string, string> attributes = new Dictionary<string, string>();
      int sq = 0;
      int attrBegin = 0;
      int attrEnd = 0;
      while (true) {
         sq = htmlTag.IndexOf("=\"", attrEnd);
         if (sq < 0 || sq > htmlTag.Length) {
            sq = htmlTag.IndexOf("=\'", attrEnd);
            if (sq < 0 || sq > htmlTag.Length) {
               break;
            }
         }

         attrBegin = htmlTag.LastIndexOf(" ", sq);
         if (attrBegin < 0 || attrBegin > htmlTag.Length) {
            break;
         }

         attrBegin++;
         string attributeName = htmlTag.Substring(attrBegin, sq - attrBegin);
         // Skips the = and the opening quote so the value search starts inside the value.
         sq += 2;
         attrEnd = htmlTag.IndexOf("\"", sq);
         if (attrEnd < 0 || attrEnd > htmlTag.Length) {
            attrEnd = htmlTag.IndexOf("\'", sq);
            if (attrEnd < 0 || attrEnd > htmlTag.Length) {
               break;
            }
         }

         int attrLength = attrEnd - sq;
         attributes[attributeName] = htmlTag.Substring(sq, attrLength);
      }

      return attributes;
   }

   /// <summary>
   /// Maps each plus, minus or digit through CharToSub and copies every other character unchanged;
   /// StringToSup below does the same with CharToSup.
   /// </summary>
   private static string StringToSub (string s) {
      string ss = "";
      for (int i = 0; i < s.Length; i = i + 1) {
         if (kHTML.IsCharInString(s[i], "+-0123456789") == true) {
            ss = ss + kHTML.CharToSub(s[i]).ToString();
         }
         else {
            ss = ss + s[i].ToString();
         }
      }

      return ss;
   }

   public static bool IsCharInString (char c, string s) {
      if (s.IndexOf(c) > -1) {
         return true;
      }

      return false;
   }

   private static string StringToSup (string s) {
      string ss = "";
      for (int i = 0; i < s.Length; i = i + 1) {
         if (kHTML.IsCharInString(s[i], "+-0123456789") == true) {
            ss = ss + kHTML.CharToSup(s[i]).ToString();
         }
         else {
            ss = ss + s[i].ToString();
         }
      }

      return ss;
   }

   /// <summary>
   /// The two strings line up by position: the index of c in +-0123456789 picks the subscript
   /// character at the same index, and characters not found come back unchanged.
   /// </summary>
   static char CharToSub (char c) {
      for (int i = 0; i < "+-0123456789".Length; i = i + 1) {
         if (c == "+-0123456789"[i]) {
            c = "₊₋₀₁₂₃₄₅₆₇₈₉"[i];
            break;
         }
      }

      return c;
   }

   /// <summary>
   /// Same positional lookup, into the superscript characters.
   /// </summary>
   static char CharToSup (char c) {
      for (int i = 0; i < "+-0123456789".Length; i = i + 1) {
         if (c == "+-0123456789"[i]) {
            c = "⁺⁻⁰¹²³⁴⁵⁶⁷⁸⁹"[i];
            break;
         }
      }

      return c;
   }
}
