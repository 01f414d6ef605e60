/*
 * Tests narration, audio and text to speech. It covers a narration clip taken from the language's
 * internal files, from an alternate language, or downloaded from an online bundle, as well as
 * narration phases stretching an animation and sentence by sentence text to speech served by a
 * local server. InternalData and Narration build the data source and narration object most tests
 * share, and TextToSpeech points the speech component at the local server. Dispose stops that
 * server and then resets the service parts the tests added.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Narration, audio and spoken texts: a scene's narration takes its clip from the language's files when the
/// player loads the narration, with the service's alternate narration languages as fallback; the narration
/// phases stretch the animation to the narration; text to speech fetches a text sentence by sentence from
/// its server and speaks the pieces one after another; the sound switch and the template events' volumes.
/// </summary>
public class AudioTests : PlayerWorld
{
    LocalServer server;

    /// <summary>
    /// The local server exists only after TextToSpeech has run, hence the null check.
    /// ServiceParts.Reset comes after the base cleanup.
    /// </summary>
    public override void Dispose()
    {
        server?.Dispose();
        base.Dispose();
        ServiceParts.Reset();
    }

    /// <summary>
    /// Builds service parts with events and a data source in internal mode. The language ids given
    /// here are upper case, yet the tests find them for the lower case language ids hu and de.
    /// </summary>
    static ServiceParts InternalData(params InternalFileLanguageStruct[] languages)
    {
        var service = new ServiceParts();
        service.Add<kEvents>();
        kDataSource dataSource = service.Add<kDataSource>();
        dataSource.accessMode = DataAccessMode.Internal;
        dataSource.internalFiles.languages = languages;
        return service;
    }

    static ExternalAudio Narration(string fileName)
    {
        var voice = new GameObject("Narration");
        // The object stays inactive while the fields are set, so the component only wakes, on
        // activation, after its file name, type and playOnAwake are in place.
        voice.SetActive(false);
        ExternalAudio audio = voice.AddComponent<ExternalAudio>();
        audio.fileName = fileName;
        audio.type = ExternalAudioType.Narration;
        audio.playOnAwake = true;
        voice.SetActive(true);
        return audio;
    }

    [Fact]
    public void PlayerLoadsTheNarrationOfTheLanguageAndPlaysIt()
    {
        RenderPlayer player = Program.CreateFirstScene(TextWriter.Null);
        Frames(1);
        AudioClip clip = AudioClip.Create("intro", 1000, 1, 1000, false);
        InternalData(new InternalFileLanguageStruct { id = "HU", audio = new[] { clip } });
        kData.language = new LanguageStruct { id = "hu" };
        ExternalAudio narration = Narration("intro.wav");
        // With SetWaitBundleLoad on, Load waits instead of finishing, so the narration is not
        // completed until LoadNarration with hu runs.
        narration.SetWaitBundleLoad(true);
        narration.Load(true);
        Assert.False(narration.IsCompleted());

        player.LoadNarration(new object[] { "hu", false });
        Assert.True(FramesUntil(() => narration.IsCompleted(), 120));

        AudioSource source = narration.GetAudioSource();
        Assert.Same(clip, source.clip);
        // playOnAwake makes the loaded clip play at once, and the clip is the very one in the hu
        // language's files.
        Assert.True(source.isPlaying);
        Assert.True(narration.IsLoaded());
    }

    [Theory]
    [InlineData("{\"alternateNarrationLanguages\":{\"de\":[\"en\",\"hu\"]}}", true)]
    [InlineData("{\"alternateNarrationLanguages\":{\"de\":[\"en\"]}}", false)]
    [InlineData("{}", false)]
    public void NarrationMissingInItsLanguageComesFromTheFirstAlternateThatHasIt(string service, bool found)
    {
        var en = new InternalFileLanguageStruct { id = "EN", audio = new[] { AudioClip.Create("other", 100, 1, 1000, false) } };
        var hu = new InternalFileLanguageStruct { id = "HU", audio = new[] { AudioClip.Create("intro", 100, 1, 1000, false) } };
        // DE has no audio. EN has a clip under another name, and only HU has intro, so narration
        // is found only when hu is among de's alternates.
        ServiceParts parts = InternalData(new InternalFileLanguageStruct { id = "DE" }, en, hu);
        parts.Add<kData>();
        kData.service = LitJson.JsonMapper.ToObject(service);
        kData.language = new LanguageStruct { id = "de" };
        ExternalAudio narration = Narration("intro");

        // With internal files, Load completes at once, since the asserts run with no frames in
        // between.
        narration.Load(true);

        Assert.True(narration.IsCompleted());
        Assert.Equal(found, narration.IsLoaded());
        AudioClip clip = narration.GetAudioSource().clip;
        if (found) Assert.Same(hu.audio[0], clip);
        else Assert.Equal("_dummy_", clip.name);
    }

    /// <summary>
    /// The test tone as a stereo file: its identification header (the first page's only packet) names two
    /// channels, and that page's checksum is made again.
    /// </summary>
    static byte[] Stereo(byte[] monoOgg)
    {
        // Works on a copy so the shared mono tone stays unchanged for other tests.
        byte[] ogg = (byte[])monoOgg.Clone();
        // An Ogg page header is 27 bytes, and byte 26 holds its segment count, so the packet
        // starts after the segment table.
        int packet = 27 + ogg[26];
        // Byte 11 of the Vorbis identification header is the channel count.
        ogg[packet + 11] = 2;
        // The page's checksum field, bytes 22 to 25, must be zero while the checksum is computed.
        Array.Clear(ogg, 22, 4);
        uint crc = 0;
        // The loop covers the header, the segment table and the first packet, whose length is the
        // first segment table entry at byte 27.
        for (int i = 0; i < packet + ogg[27]; i++)
        {
            crc ^= (uint)ogg[i] << 24;
            // A bitwise CRC-32 is taken most significant bit first, with the Ogg polynomial, a
            // zero start value and no final inversion.
            for (int bit = 0; bit < 8; bit++) crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
        }
        BitConverter.GetBytes(crc).CopyTo(ogg, 22);
        return ogg;
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void NarrationMissingFromTheProjectFolderLoadsWholeFromTheOnlineBundle(int channels)
    {
        using var bundles = new BundleServer();
        // Only the online path has the file, so the project folder request, asserted below, fails
        // first and the clip then comes from the online bundle.
        bundles.Add("/online/languages/hu/audio/intro.ogg", channels == 1 ? LocalServer.ToneOgg : Stereo(LocalServer.ToneOgg));
        Program.CreateFirstScene(TextWriter.Null);
        var parts = new ServiceParts();
        parts.Add<kEvents>();
        kDataSource dataSource = parts.Add<kDataSource>();
        dataSource.accessMode = DataAccessMode.External;
        dataSource.SetBundlePath(bundles.Url + "/proj");
        dataSource.SetOnlineBundlePath(bundles.Url + "/online");
        parts.Add<kExternal>();
        k.downloadManager = RenderPlayer.downloadManager;
        kData.language = new LanguageStruct { id = "hu" };
        ExternalAudio narration = Narration("intro");

        narration.Load(true);

        Assert.True(FramesUntil(() => narration.IsCompleted()));
        Assert.Contains("/proj/languages/hu/audio/intro.ogg", bundles.Requests);
        Assert.True(narration.IsLoaded());
        // The download stays with the external files under the narration's url, for its next load.
        Assert.True(k.external.IsLoaded(bundles.Url + "/proj/languages/hu/audio/intro.ogg"));
        AudioSource source = narration.GetAudioSource();
        Assert.True(source.isPlaying);
        Assert.Equal(channels, source.clip.channels);
        // The clip keeps the tone's 0.5 s length and the channel count it was served with.
        Assert.Equal(0.5f, source.clip.length, 3);
    }

    [Fact]
    public void NarrationPhasesStretchTheAnimationToTheNarration()
    {
        ServiceParts parts = InternalData();
        parts.Add<kData>();
        ConfigData config = parts.Add<ConfigData>();
        parts.Add<LanguageData>();
        kData.language = new LanguageStruct { id = "hu" };
        k.data.languageId = "hu";
        // The hu narration is 8 s long. Its first phase, from 0 s, stretches, and its second, from
        // 4 s, begins with its animation phase.
        k.dataSource.internalFiles.config = new[] { new TextAsset("<narration><language id=\"hu\" length=\"8\">"
            + "<phase from=\"0\" skip=\"0\" type=\"stretch\"/><phase from=\"4\" skip=\"0\" type=\"begin\"/></language></narration>") { name = "narrationphasemanager.xml" } };

        var model = new GameObject("Model");
        Animation animation = model.AddComponent<Animation>();
        var clip = new AnimationClip { name = "take", legacy = true };
        var curve = new AnimationCurve();
        curve.AddKey(new Keyframe(0, 0));
        curve.AddKey(new Keyframe(16, 1));
        clip.SetCurve("", typeof(Transform), "localPosition.x", curve);
        animation.AddClip(clip, "take");
        animation.clip = clip;
        var holder = new GameObject("Narration Phases");
        holder.SetActive(false);
        NarrationPhaseManager phases = holder.AddComponent<NarrationPhaseManager>();
        phases.animations = new[] { animation };
        // The 16 s take has animation phases starting at 0 s and 10 s.
        phases.phaseArray = new[] { 0f, 10f };
        phases.dummyAnimation = holder.AddComponent<Animation>();
        holder.SetActive(true);

        // The config is initialized before OnReady so that the phases read this narration file,
        // and one frame lets them take effect.
        config.Initialize();
        phases.OnReady();
        Frames(1);

        // The first narration phase (0-4 s) is stretched over the animation's first phase (0-10 s),
        // the second starts with its animation phase (10 s) at real speed.
        phases.GetAnimationTime(2f, true);
        // At 2 s, halfway through the 4 s first narration phase, the animation is halfway through
        // its 10 s phase, at 5 s, with speed 10 / 4 = 2.5.
        Assert.Equal(5f, animation["take"].time, 3);
        Assert.Equal(2.5f, animation["take"].speed, 3);
        phases.GetAnimationTime(5f, true);
        // At 5 s, 1 s into the second narration phase, the animation plays at real speed from 10
        // s, which gives 11 s.
        Assert.Equal(11f, animation["take"].time, 3);
    }

    [Fact]
    public void NarrationPhaseTimesWithADecimalPointAreReadOnASystemWithADecimalComma()
    {
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        // The hu-HU culture writes decimals with a comma, while the config's 2.5 uses a point.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("hu-HU");
        try
        {
            ServiceParts parts = InternalData();
            parts.Add<kData>();
            ConfigData config = parts.Add<ConfigData>();
            parts.Add<LanguageData>();
            kData.language = new LanguageStruct { id = "hu" };
            k.data.languageId = "hu";
            k.dataSource.internalFiles.config = new[] { new TextAsset("<narration><language id=\"hu\" length=\"8\">"
                + "<phase from=\"0\" skip=\"0\" type=\"stretch\"/><phase from=\"2.5\" skip=\"0\" type=\"begin\"/></language></narration>") { name = "narrationphasemanager.xml" } };
            var model = new GameObject("Model");
            Animation animation = model.AddComponent<Animation>();
            var clip = new AnimationClip { name = "take", legacy = true };
            var curve = new AnimationCurve();
            curve.AddKey(new Keyframe(0, 0));
            curve.AddKey(new Keyframe(16, 1));
            clip.SetCurve("", typeof(Transform), "localPosition.x", curve);
            animation.AddClip(clip, "take");
            animation.clip = clip;
            var holder = new GameObject("Narration Phases");
            holder.SetActive(false);
            NarrationPhaseManager phases = holder.AddComponent<NarrationPhaseManager>();
            phases.animations = new[] { animation };
            phases.phaseArray = new[] { 0f, 10f };
            phases.dummyAnimation = holder.AddComponent<Animation>();
            holder.SetActive(true);

            config.Initialize();
            phases.OnReady();
            Frames(1);

            // The first narration phase is 0-2.5 s, as the config writes it, not 0-25 s or empty.
            phases.GetAnimationTime(1.25f, true);
            // At 1.25 s, half of 2.5 s, the animation is at 5 s, with speed 10 / 2.5 = 4.
            Assert.Equal(5f, animation["take"].time, 3);
            Assert.Equal(4f, animation["take"].speed, 3);
        }
        finally
        {
            // The culture is restored even when an assert fails, so later tests parse numbers as
            // before.
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    kTextToSpeech TextToSpeech(string language)
    {
        // The local server is given the test tone, and the speech pieces the tests fetch from it
        // play as that tone.
        server = new LocalServer(LocalServer.ToneOgg);
        Program.CreateFirstScene(TextWriter.Null);
        var parts = new ServiceParts();
        k.downloadManager = RenderPlayer.downloadManager;
        parts.Add<kTemporary>().Create();
        kGlobals.textToSpeech = true;
        kTextToSpeech tts = parts.Add<kTextToSpeech>();
        // The private instance field holding the speech server address is set by reflection, so
        // requests go to the local server's tts path.
        typeof(kTextToSpeech).GetField("RENDER_TTS_URL", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tts, server.url + "tts");
        kData.language = new LanguageStruct { id = language };
        return tts;
    }

    /// <summary>
    /// Base64 of the UTF-8 text. The speech requests and the spoken clips' names carry a piece in
    /// this form.
    /// </summary>
    static string Chunk(string text) => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text));

    [Fact]
    public void TextToSpeechSpeaksATextSentenceBySentenceInTheServersLanguage()
    {
        kTextToSpeech tts = TextToSpeech("sr_la");
        AudioSource speaker = tts.GetSpeaker();

        tts.GetSpeechByType("Prvi deo. Drugi deo!", "InfoPage");

        Assert.True(FramesUntil(() => speaker.isPlaying, 2000));
        // Each sentence becomes a piece ending in one space, and the pieces play one after
        // another, the second replacing the first on the speaker.
        Assert.Equal(Chunk("Prvi deo. "), speaker.clip.name);
        Assert.True(FramesUntil(() => speaker.clip.name != Chunk("Prvi deo. "), 2000));
        Assert.Equal(Chunk("Drugi deo! "), speaker.clip.name);
        Assert.True(speaker.isPlaying);
        // The language sr_la appears as sr in the path. The request paths differ in the piece's
        // index, 0 or 1, and its length in characters, 10 or 11. They are sorted because the
        // requests may arrive in either order.
        Assert.Equal(new[] { "/tts/sr/3/0/10/" + Chunk("Prvi deo. "), "/tts/sr/3/1/11/" + Chunk("Drugi deo! ") },
            server.requests.OrderBy(r => r).ToArray());
    }

    [Theory]
    [InlineData("Pet stepeni. Dalje.", 0.5f)]
    [InlineData("Minus -5 stepeni.", 0.29f)]
    public void TextToSpeechCutsTheSilenceOffAPieceThatEndsMidSentence(string text, float expectedFirstPiece)
    {
        kTextToSpeech tts = TextToSpeech("hu");
        AudioSource speaker = tts.GetSpeaker();
        tts.GetSpeech(text);
        Assert.True(FramesUntil(() => speaker.isPlaying, 2000));
        // The first piece's playing time runs from the moment the speaker starts until that
        // piece's download entry is cleared.
        float started = Time.time;

        Assert.True(FramesUntil(() => tts.speechData[0].GetDownload() == null, 100));

        float firstLength = Time.time - started;
        // A piece that ends a sentence keeps the whole 0.5 s tone, while the mid-sentence one
        // plays about 0.29 s. Both are checked to within 0.05 s.
        Assert.InRange(firstLength, expectedFirstPiece - 0.05f, expectedFirstPiece + 0.05f);
    }

    [Theory]
    [InlineData("ControlButton", "Hint", 2)]
    [InlineData("ControlButton", "ControlButton", 1)]
    [InlineData("Hint", "Hint", 1)]
    public void TextToSpeechQueuesOnlyBehindASpokenButtonLabel(string speaking, string next, int queued)
    {
        kTextToSpeech tts = TextToSpeech("hu");
        tts.GetSpeechByType("Egy", speaking);

        tts.GetSpeechByType("Kettő", next);

        // A hint spoken after a button label waits behind it, which gives two entries. In the
        // other two cases the new text replaces the old, which leaves one entry.
        Assert.Equal(queued, tts.speechData.Length);
        Assert.Equal("Kettő ", tts.speechData[queued - 1].chunk);
    }

    static TemplateEventManager Template()
    {
        var template = new GameObject("Main Template");
        // The sound switch test takes an AudioManager from this template object, so it expects the
        // event manager to bring one.
        return template.AddComponent<TemplateEventManager>();
    }

    [Fact]
    public void SoundSwitchOfTheTemplateReachesThePlayersThatRegistered()
    {
        AudioManager manager = Template().GetComponent<AudioManager>();
        var bell = new GameObject("Bell");
        AudioSource sound = bell.AddComponent<AudioSource>();
        sound.clip = AudioClip.Create("bell", 1000, 1, 1000, false);
        ParticleAndSoundPlayer player = new GameObject("Player").AddComponent<ParticleAndSoundPlayer>();
        player.Sounds = new[] { bell };

        player.DoSounds(0);
        Assert.True(sound.isPlaying);
        sound.Stop();
        // Once sounds are switched off on the template's manager, the same DoSounds call leaves
        // the bell silent.
        manager.SetSoundsEnabled(new object[] { false });
        player.DoSounds(0);
        Assert.False(sound.isPlaying);
    }

    [Fact]
    public void SoundPlayerWithAnEmptySoundSlotPausesItsSounds()
    {
        var scene = new ServiceScene();
        GameObject window = scene.Object("Sound Player", Vector3.zero);
        kSoundPlayer player = window.AddComponent<kSoundPlayer>();
        AudioSource bell = new GameObject("Bell").AddComponent<AudioSource>();
        bell.clip = AudioClip.Create("bell", 10000, 1, 1000, false);
        // The item's first sound slot is null and its second holds the bell, which still plays
        // when the player is shown.
        player.soundList = new[] { new SoundListItem { sounds = new AudioSource[] { null, bell } } };
        scene.WakeBeforeService(window);
        scene.Start();
        player.Show();
        Assert.True(FramesUntil(() => player.GetState() == PlayerState.Playing && bell.isPlaying, 60));

        // Pausing the player stops the bell too, even though the null slot comes before it.
        player.Pause();

        Assert.Equal(PlayerState.Paused, player.GetState());
        Assert.False(bell.isPlaying);
    }

    [Fact]
    public void AudioTemplateEventPlaysItsSoundsAtAShareOfTheirFirstVolume()
    {
        var rain = new GameObject("Rain");
        AudioSource sound = rain.AddComponent<AudioSource>();
        sound.clip = AudioClip.Create("rain", 1000, 1, 1000, false);
        sound.volume = 0.8f;
        new ServiceParts().Add<kSounds>();
        // kSounds is added while the volume is 0.8, and the volume is then changed to 0.3. Fifty
        // percent gives 0.4, half of the first volume and not of the current one.
        sound.volume = 0.3f;
        TemplateEventManager template = Template();
        var eventObject = new GameObject("Event");
        eventObject.transform.SetParent(template.transform);
        TemplateEventAudio audioEvent = eventObject.AddComponent<TemplateEventAudio>();
        audioEvent.settings = new[] { new TemplateEventAudioSettings { mode = TemplateEventAudioMode.Play, setVolumePercent = true, volumePercent = 50, sounds = new[] { sound } } };
        Frames(1);

        audioEvent.StartEvent();

        Assert.Equal(0.4f, sound.volume, 4);
        Assert.True(sound.isPlaying);
        // GetVolumePercent returns the share as a fraction, 0.5 for 50 percent.
        Assert.Equal(0.5f, audioEvent.GetVolumePercent(sound), 4);
    }
}
