/*
 * Controls scene objects addressed by name, through several kAsset components: kAnimations drives
 * legacy Animation states, kObjects shows or hides renderers and text-manager entries, kRender
 * changes fog and the skybox, and kSounds plays and scales AudioSources. Each method that takes an
 * object name returns early when kUtils.StringEmpty reports it empty. Setters then act on each
 * component kUtils.GetObjectComponents yields, while the kUtils-based getters read only the single
 * component from kUtils.GetObjectComponent. Only two pieces of state persist between calls:
 * kRender's skybox copy and kSounds' volume snapshot, both taken in Awake. kContrastBar is a
 * separate OnGUI overlay whose alpha is faded in Update and then used when OnGUI draws the bars.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Deprecated/Animations")]
public class kAnimations : kAsset
{
    public kAnimations ()
    {
        
    }

    /// <summary>
    /// Makes clipName the default clip on each matching Animation, rewound to time 0, without
    /// starting playback; objects with no default clip or no state called clipName are left alone.
    /// </summary>
    public virtual void SetClip (string objectName, string clipName)
    {
        if( kUtils.StringEmpty( objectName ) || kUtils.StringEmpty( clipName ) )
            return;
        
        foreach( var i in kUtils.GetObjectComponents( objectName, typeof( Animation ) ) )
        {
            var animation = (Animation)i;
            if( animation.clip && animation[clipName] )
            {
                // Sample applies the current pose before the default clip is switched.
                animation.Sample();
                animation[clipName].time = 0;
                animation.clip = animation[clipName].clip;
            }
        }
    }

    /// <summary>
    /// Same switch as SetClip, but blends into clipName over fadeLength seconds and starts playback
    /// if the component was idle.
    /// </summary>
    public virtual void SetClipWithFade (string objectName, string clipName, float fadeLength)
    {
        if( kUtils.StringEmpty( objectName ) || kUtils.StringEmpty( clipName ) )
            return;

        foreach( var i in kUtils.GetObjectComponents( objectName, typeof( Animation ) ) )
        {
            var animation = (Animation)i;
            if( animation.clip && animation[clipName] )
            {
                if( !animation.isPlaying )
                    animation.Play();
                
                animation.Sample();
                animation[clipName].time = 0;
                // animation.clip is switched after CrossFade is started, making clipName's clip
                // the one the other methods look up through animation.clip.
                animation.CrossFade( clipName, fadeLength );
                animation.clip = animation[clipName].clip;
            }
        }
    }

    /// <summary>
    /// Plays the range startFrame..endFrame of each object's current clip as a clip named
    /// "PlayAnimation (Clone)", with the range put in ascending order and the direction taken from
    /// the given order or the speed sign. For example, frames 30 to 10 at speed 2 become frames 10
    /// to 30 played from the end at speed -2, and frames 10 to 30 at speed -2 give the same result.
    /// </summary>
    public virtual void Play (string objectName, int startFrame, int endFrame, bool loop, float speed)
    {
        if( kUtils.StringEmpty( objectName ) )
            return;
        
        foreach( var i in kUtils.GetObjectComponents( objectName, typeof( Animation ) ) )
        {
            var animation = (Animation)i;
            if( animation.clip )
            {
                animation.Stop();

                // Reverse is decided before the swap, because after the swap the given order can
                // no longer be seen.
                var reverse = startFrame > endFrame || speed < 0;
                if( startFrame > endFrame )
                {
                    var temp = startFrame;
                    startFrame = endFrame;
                    endFrame = temp;
                }
                
                // The current clip is copied and registered under a fixed name, so the lines below
                // reach the range's state through animation.clip.name.
                var clip = UnityEngine.Object.Instantiate( animation.clip );
                clip.name = "PlayAnimation (Clone)";
                // ClampForever makes a non-looping range hold its last frame instead of stopping.
                clip.wrapMode = loop ? WrapMode.Loop : WrapMode.ClampForever;
                animation.AddClip( clip, clip.name, startFrame, endFrame, loop );
                animation.clip = clip;

                // A reversed range starts at its end with a negative speed, so playback runs
                // toward time 0.
                if( reverse )
                {
                    animation[animation.clip.name].time = animation[animation.clip.name].length;
                    animation[animation.clip.name].speed = -Mathf.Abs( speed );
                }
                else
                {
                    animation[animation.clip.name].speed = Mathf.Abs( speed );
                    animation[animation.clip.name].time = 0;
                }

                animation.Play( animation.clip.name );
            }
        }
    }

    /// <summary>
    /// Looping choice at speed 1.
    /// </summary>
    public virtual void Play (string objectName, int startFrame, int endFrame, bool loop)
    {
        Play (objectName, startFrame, endFrame, loop, 1);
    }
    
    /// <summary>
    /// Non-looping playback at an integer speed; a literal int fourth argument selects this
    /// overload rather than the bool one.
    /// </summary>
    public virtual void Play (string objectName, int startFrame, int endFrame, int speed)
    {
        Play (objectName, startFrame, endFrame, false, speed);
    }
    
    /// <summary>
    /// Non-looping playback at speed 1.
    /// </summary>
    public virtual void Play (string objectName, int startFrame, int endFrame)
    {
        Play (objectName, startFrame, endFrame, false, 1);
    }

    /// <summary>
    /// Starts the current clip's state if it is not playing and enables it, which undoes the
    /// disabling done by Stop and SetSpeed.
    /// </summary>
    public virtual void Play (string objectName)
    {
        if( kUtils.StringEmpty( objectName ) )
            return;
        
        foreach( var i in kUtils.GetObjectComponents( objectName, typeof( Animation ) ) )
        {
            var animation = (Animation)i;
            if( animation.clip )
            {
                animation.Sample();
                // Looping and ping-pong states accept any time, so only other wrap modes get time
                // clamped to the starting edge for their direction: with speed -1, a time of 5.2
                // on a 4-second state becomes 4, and with speed 1, a time of -0.3 becomes 0.
                if( animation[animation.clip.name].wrapMode != WrapMode.Loop && animation[animation.clip.name].wrapMode != WrapMode.PingPong )
                {
                    if( ( animation[animation.clip.name].speed < 0 ) && ( animation[animation.clip.name].time > animation[animation.clip.name].length ) )
                        animation[animation.clip.name].time = animation[animation.clip.name].length;
                    else if( ( animation[animation.clip.name].speed >= 0 ) && ( animation[animation.clip.name].time < 0 ) )
                        animation[animation.clip.name].time = 0;
                }
                
                if (!animation.IsPlaying( animation.clip.name ))
                    animation.Play( animation.clip.name );
                
                animation[animation.clip.name].enabled = true;
            }
        }
    }
    
    /// <summary>
    /// Halts by disabling the current state after a Sample, rather than calling Animation.Stop; the
    /// state keeps its time, and Play(objectName) enables it again.
    /// </summary>
    public virtual void Stop (string objectName)
    {
        if( kUtils.StringEmpty( objectName ) )
            return;

        foreach( var i in kUtils.GetObjectComponents( objectName, typeof( Animation ) ) )
        {
            var animation = (Animation)i;
            if( animation.clip )
            {
                animation.Sample();
                animation[animation.clip.name].enabled = false;
            }
        }
    }
    
    /// <summary>
    /// Moves the current state to its starting edge (time 0 for forward speed, its length for
    /// negative speed) and shows that pose without changing whether the state is enabled.
    /// </summary>
    public virtual void Rewind (string objectName)
    {
        if( kUtils.StringEmpty( objectName ) )
            return;
        
        foreach( var i in kUtils.GetObjectComponents( objectName, typeof( Animation ) ) )
        {
            var animation = (Animation)i;
            if( animation.clip )
            {
                // An idle state is started and then disabled at once, so it exists and can be
                // sampled while staying paused.
                if (!animation.IsPlaying( animation.clip.name ))
                {
                    animation.Play( animation.clip.name );
                    animation.Sample();
                    animation[animation.clip.name].enabled = false;
                }
                // The enabled flag is saved, and the state is enabled only for the Sample call, so
                // the pose is applied but a paused state stays paused.
                var enabled = animation[animation.clip.name].enabled;
                animation[animation.clip.name].enabled = true;
                if( animation[animation.clip.name].speed >= 0 )
                    animation[animation.clip.name].time = 0;
                else
                    animation[animation.clip.name].time = animation[animation.clip.name].length;
                animation.Sample();
                if( !enabled )
                    animation[animation.clip.name].enabled = false;
            }
        }
    }
    
    /// <summary>
    /// Sets the current state's speed and also disables it, so the animation stays still until
    /// Play(objectName) is called; a negative speed makes Rewind and Play(objectName) treat the end
    /// as the start.
    /// </summary>
    public virtual void SetSpeed (string objectName, float speed)
    {
        if( kUtils.StringEmpty( objectName ) )
            return;
        
        foreach( var i in kUtils.GetObjectComponents( objectName, typeof( Animation ) ) )
        {
            var animation = (Animation)i;
            if( animation.clip )
            {
                animation.Sample();
                animation[animation.clip.name].speed = speed;
                animation[animation.clip.name].enabled = false;
            }
        }
    }
    
    /// <summary>
    /// Seeks to a frame and shows its pose, using the same start, enable, sample and restore
    /// sequence as Rewind.
    /// </summary>
    public virtual void SetFrame (string objectName, float frameNum)
    {
        if( kUtils.StringEmpty( objectName ) )
            return;
        
        foreach( var i in kUtils.GetObjectComponents( objectName, typeof( Animation ) ) )
        {
            var animation = (Animation)i;
            if( animation.clip )
            {
                if (!animation.IsPlaying( animation.clip.name ))
                {
                    animation.Play( animation.clip.name );
                    animation.Sample();
                    animation[animation.clip.name].enabled = false;
                }
                var enabled = animation[animation.clip.name].enabled;
                animation[animation.clip.name].enabled = true;
                // The formula reduces to frameNum / frameRate seconds: frame 45 at 30 fps on a
                // 2-second state gives 45 / 60 * 2 = 1.5.
                animation[animation.clip.name].time = frameNum / ( animation[animation.clip.name].length * animation.clip.frameRate ) * animation[animation.clip.name].length;
                animation.Sample();
                if( !enabled )
                    animation[animation.clip.name].enabled = false;
            }
        }
    }

    /// <summary>
    /// Reports the frame of the first Animation found for the name, or 0 for an empty name or a
    /// missing component or clip.
    /// </summary>
    public virtual int GetFrame (string objectName)
    {
        var frameNumF = (float)0;
        
        if( kUtils.StringEmpty( objectName ) )
            return Mathf.RoundToInt( frameNumF );
        
        var animation = kUtils.GetObjectComponent( objectName, typeof( Animation ) ) as Animation;
        if( animation && animation.clip )
        {
            var animTime = animation[animation.clip.name].time;
            // Time is clamped to the state's range first, so a reversed or overrun state still
            // reports a frame between 0 and length * frameRate.
            if( animTime < 0 )
                animTime = 0;
            else if( animTime > animation[animation.clip.name].length )
                animTime = animation[animation.clip.name].length;
            
            // This equals animTime * frameRate: 1.26 seconds at 30 fps gives 37.8, which rounds to
            // 38.
            frameNumF = animation[animation.clip.name].length * animation.clip.frameRate * ( animTime / animation[animation.clip.name].length );
        }
        return Mathf.RoundToInt( frameNumF );
    }
}

/// <summary>
/// Shows or hides scene objects by name, either through their Renderer components or through
/// entries of the text manager's text2Ds, text3Ds and lines collections.
/// </summary>
[Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Deprecated/Objects")]
public class kObjects : kAsset
{
    /// <summary>
    /// Acts on every Renderer returned for the name, while GetVisible reads only the first one, so
    /// mixed states report whichever renderer comes first.
    /// </summary>
    public virtual void SetVisible (string objectName, bool visible)
    {
        if( kUtils.StringEmpty( objectName ) )
            return;
        
        foreach( var i in kUtils.GetObjectComponents( objectName, typeof( Renderer ) ) )
        {
            var renderer = (Renderer)i;
            renderer.enabled = visible;
        }
    }
    
    /// <summary>
    /// Returns false for an empty name or when no Renderer is found.
    /// </summary>
    public virtual bool GetVisible (string objectName)
    {
        var visible = false;
        
        if( kUtils.StringEmpty( objectName ) )
            return visible;
        
        var renderer = kUtils.GetObjectComponent( objectName, typeof( Renderer ) ) as Renderer;
        if( renderer )
            visible = renderer.enabled;
        
        return visible;
    }
    
    public virtual void SetText2DVisible (string objectName, bool visible)
    {
        if( kUtils.StringEmpty( objectName ) )
            return;
        
        // Entries are matched by comparing objectName with each entry's object path through
        // kUtils.StringsEqual; the loop stops at the first match, so only one entry changes even
        // if several share a path.
        foreach( var i in kService.textManager.text2Ds )
        {
            if( kUtils.StringsEqual( objectName, kUtils.GetObjectPath( i.gameObject ), true ) )
            {
                i.SetVisible( visible );
                break;
            }
        }
    }
    
    public virtual bool GetText2DVisible (string objectName)
    {
        var visible = false;
        
        if( kUtils.StringEmpty( objectName ) )
            return visible;
        
        // Returns false when nothing matches, the same as when the matched entry is hidden.
        foreach( var i in kService.textManager.text2Ds )
        {
            if( kUtils.StringsEqual( objectName, kUtils.GetObjectPath( i.gameObject ), true ) )
            {
                visible = i.visible;
                break;
            }
        }
        
        return visible;
    }
    
    /// <summary>
    /// Same lookup as SetText2DVisible, over text3Ds.
    /// </summary>
    public virtual void SetText3DVisible (string objectName, bool visible)
    {
        if( kUtils.StringEmpty( objectName ) )
            return;
        
        foreach( var i in kService.textManager.text3Ds )
        {
            if( kUtils.StringsEqual( objectName, kUtils.GetObjectPath( i.gameObject ), true ) )
            {
                i.SetVisible( visible );
                break;
            }
        }
    }
    
    /// <summary>
    /// Same lookup as GetText2DVisible, over text3Ds.
    /// </summary>
    public virtual bool GetText3DVisible (string objectName)
    {
        var visible = false;
        
        if( kUtils.StringEmpty( objectName ) )
            return visible;
        
        foreach( var i in kService.textManager.text3Ds )
        {
            if( kUtils.StringsEqual( objectName, kUtils.GetObjectPath( i.gameObject ), true ) )
            {
                visible = i.visible;
                break;
            }
        }
        
        return visible;
    }
    
    /// <summary>
    /// Same lookup as SetText2DVisible, over lines.
    /// </summary>
    public virtual void SetLineVisible (string objectName, bool visible)
    {
        if( kUtils.StringEmpty( objectName ) )
            return;
        
        foreach( var i in kService.textManager.lines )
        {
            if( kUtils.StringsEqual( objectName, kUtils.GetObjectPath( i.gameObject ), true ) )
            {
                i.SetVisible( visible );
                break;
            }
        }
    }
    
    /// <summary>
    /// Same lookup as GetText2DVisible, over lines.
    /// </summary>
    public virtual bool GetLineVisible (string objectName)
    {
        var visible = false;
        
        if( kUtils.StringEmpty( objectName ) )
            return visible;
        
        foreach( var i in kService.textManager.lines )
        {
            if( kUtils.StringsEqual( objectName, kUtils.GetObjectPath( i.gameObject ), true ) )
            {
                visible = i.visible;
                break;
            }
        }
        
        return visible;
    }
}

/// <summary>
/// Wraps the global fog and skybox settings; the fog calls do nothing while
/// kGlobals.useLocalFogSettings is true.
/// </summary>
[Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Deprecated/Render")]
public class kRender : kAsset
{
    /// <summary>
    /// Copy of the scene skybox taken in Awake; it stays null when there was no skybox then, which
    /// makes SetSkyboxVisible do nothing.
    /// </summary>
    Material originalSkybox;

    public virtual void Awake ()
    {
        if( RenderSettings.skybox )
        {
            // The skybox is duplicated into a new Material with the same shader and properties, so
            // it can be reassigned after SetSkyboxVisible(false) sets RenderSettings.skybox to
            // null.
            originalSkybox = new Material( RenderSettings.skybox.shader );
            originalSkybox.CopyPropertiesFromMaterial( RenderSettings.skybox );
        }
    }

    /// <summary>
    /// The colour comes from kConverter.HexToColor; setting a colour also switches fog on.
    /// </summary>
    public virtual void SetFog (string hexColor, float density)
    {
        if( !kGlobals.useLocalFogSettings )
        {
            RenderSettings.fogColor = kConverter.HexToColor( hexColor );
            RenderSettings.fogDensity = density;
            RenderSettings.fog = true;
        }
    }

    public virtual void SetFog (int r, int g, int b, float density)
    {
        if( !kGlobals.useLocalFogSettings )
        {
            // Components are given on a 0–255 scale: 255, 128, 0 becomes (1, 0.502, 0).
            RenderSettings.fogColor = new Color( r / 255f, g / 255f, b / 255f );
            RenderSettings.fogDensity = density;
            RenderSettings.fog = true;
        }
    }

    public virtual void RemoveFog ()
    {
        if( !kGlobals.useLocalFogSettings )
            RenderSettings.fog = false;
    }

    /// <summary>
    /// Only switches fog back on; colour and density keep whatever values they last had.
    /// </summary>
    public virtual void RestoreFog ()
    {
        if( !kGlobals.useLocalFogSettings )
            RenderSettings.fog = true;
    }

    /// <summary>
    /// Showing assigns the copy taken in Awake, replacing any skybox set elsewhere since.
    /// </summary>
    public virtual void SetSkyboxVisible (bool visible)
    {
        if( originalSkybox )
            RenderSettings.skybox = visible ? originalSkybox : null;
    }
}

/// <summary>
/// Controls AudioSources by object name and scales volumes relative to a stored snapshot.
/// </summary>
[Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Deprecated/Sounds")]
public class kSounds : kAsset
{
    /// <summary>
    /// Snapshot of each AudioSource's volume keyed by its GameObject; with several sources on one
    /// GameObject, the last one visited overwrites the others.
    /// </summary>
    Dictionary<GameObject, float> originalVolumes = new Dictionary<GameObject, float>();
    
    public virtual void Awake ()
    {
        StoreOriginalVolumes();
    }

    /// <summary>
    /// Retakes the snapshot, which sources created after Awake need before SetRelativeVolume can
    /// scale them.
    /// </summary>
    public virtual void UpdateOriginalVolumes ()
    {
        StoreOriginalVolumes();
    }
    
    public virtual void SetVolume (string objectName, float volume)
    {
        if (kUtils.StringEmpty( objectName ))
            return;
        
        foreach( var i in kUtils.GetObjectComponents( objectName, typeof( AudioSource ) ) )
        {
            var audioSource = (AudioSource)i;
            audioSource.volume = volume;
        }
    }
    
    public virtual float GetVolume (string objectName)
    {
        var volume = (float)0;
        
        if (kUtils.StringEmpty( objectName ))
            return volume;
        
        var audioSource = kUtils.GetObjectComponent( objectName, typeof( AudioSource ) ) as AudioSource;
        if( audioSource )
            volume = audioSource.volume;
        
        return volume;
    }
    
    /// <summary>
    /// Scales from the snapshot rather than the current volume, so repeated calls do not compound:
    /// an original of 0.8 with 0.5 gives 0.4 every time. Sources missing from the snapshot are
    /// skipped.
    /// </summary>
    public virtual void SetRelativeVolume (string objectName, float relativeVolume)
    {
        if (kUtils.StringEmpty( objectName ))
            return;
        
        foreach( var i in kUtils.GetObjectComponents( objectName, typeof( AudioSource ) ) )
        {
            var audioSource = (AudioSource)i;
            if( originalVolumes.ContainsKey( audioSource.gameObject ) )
                audioSource.volume = originalVolumes[audioSource.gameObject] * relativeVolume;
        }
    }
    
    /// <summary>
    /// Inverse of SetRelativeVolume: 0.4 over an original of 0.8 gives 0.5. Returns 0 when there is
    /// no source, no snapshot entry or a zero original, which also avoids dividing by zero.
    /// </summary>
    public virtual float GetRelativeVolume (string objectName)
    {
        var realativeVolume = (float)0;
        
        if (kUtils.StringEmpty( objectName ))
            return realativeVolume;
        
        var audioSource = kUtils.GetObjectComponent( objectName, typeof( AudioSource ) ) as AudioSource;
        if( audioSource != null && originalVolumes.ContainsKey( audioSource.gameObject ) && originalVolumes[audioSource.gameObject] > 0 )
            realativeVolume = audioSource.volume / originalVolumes[audioSource.gameObject];
        
        return realativeVolume;
    }

    /// <summary>
    /// loop is set before Play, so the new playback uses it.
    /// </summary>
    public virtual void Play (string objectName, bool loop)
    {
        if (kUtils.StringEmpty( objectName ))
            return;
        
        foreach( var i in kUtils.GetObjectComponents( objectName, typeof( AudioSource ) ) )
        {
            var audio = (AudioSource)i;
            audio.loop = loop;
            audio.Play();
        }
    }

    public virtual void Play (string objectName)
    {
        if (kUtils.StringEmpty( objectName ))
            return;
        
        foreach( var i in kUtils.GetObjectComponents( objectName, typeof( AudioSource ) ) )
        {
            var audio = (AudioSource)i;
            audio.Play();
        }
    }

    public virtual bool IsPlaying (string objectName)
    {
        var playing = false;
        
        if (kUtils.StringEmpty( objectName ))
            return playing;
        
        var audio = kUtils.GetObjectComponent( objectName, typeof( AudioSource ) ) as AudioSource;
        if( audio )
            playing = audio.isPlaying;
        
        return playing;
    }

    public virtual void Stop (string objectName)
    {
        if (kUtils.StringEmpty( objectName ))
            return;
        
        foreach( var i in kUtils.GetObjectComponents( objectName, typeof( AudioSource ) ) )
        {
            var audio = (AudioSource)i;
            audio.Stop();
        }
    }

    public virtual void Pause (string objectName)
    {
        if (kUtils.StringEmpty( objectName ))
            return;
        
        foreach( var i in kUtils.GetObjectComponents( objectName, typeof( AudioSource ) ) )
        {
            var audio = (AudioSource)i;
            audio.Pause();
        }
    }

    /// <summary>
    /// Calls AudioSource.Play, exactly as Play(objectName) does.
    /// </summary>
    public virtual void Resume (string objectName)
    {
        if (kUtils.StringEmpty( objectName ))
            return;
        
        foreach( var i in kUtils.GetObjectComponents( objectName, typeof( AudioSource ) ) )
        {
            var audio = (AudioSource)i;
            audio.Play();
        }
    }

    /// <summary>
    /// Stops every AudioSource returned by FindObjectsOfType, not only named ones; the truth check
    /// skips destroyed entries.
    /// </summary>
    public virtual void StopAll ()
    {
        var audioSources = UnityEngine.Object.FindObjectsOfType<AudioSource>();
        foreach( var i in audioSources )
        {
            if( i )
                i.Stop();
        }
    }

    /// <summary>
    /// Clears first, so sources destroyed since the last snapshot drop out.
    /// </summary>
    void StoreOriginalVolumes ()
    {
        originalVolumes.Clear();
        var audioSources = UnityEngine.Object.FindObjectsOfType<AudioSource>();
        foreach( var i in audioSources )
        {
            originalVolumes[i.gameObject] = i.volume;
        }
    }
}

/// <summary>
/// Draws a vertical bar with a thumb at each screen edge to show a value, fading in on Show and
/// fading out on Hide or after uptime seconds without a Show.
/// </summary>
[Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/GUI/ContrastBar")]
public class kContrastBar : kGUIBase
{
    /// <summary>
    /// Rate of the alpha lerp per second of frame time; higher values fade faster.
    /// </summary>
    public float speed = 10f;
    /// <summary>
    /// Thumb height as a fraction of the bar height, clamped to 0–1 every Update.
    /// </summary>
    public float thumbRelativeHeight = 0.2f;
    /// <summary>
    /// Seconds the bar stays up after the last Show before fading out; 0 or less keeps it up until
    /// Hide.
    /// </summary>
    public float uptime = 1f;

    float currentAlpha;
    /// <summary>
    /// Stored inverted, as 1 minus the value passed to SetValue, which is what OnGUI's thumb
    /// formula uses.
    /// </summary>
    float value;
    GUIFadingState fadingState;

    /// <summary>
    /// Uptime timer; startTime is only ever reset to 0, so currentTime alone measures the time
    /// since the last reset.
    /// </summary>
    float currentTime;
    float startTime;

    Color tempColor;

    /// <summary>
    /// Starts hidden; Show enables it.
    /// </summary>
    public virtual void Awake ()
    {
        SetEnabled( false );
    }

    public virtual void Update ()
    {
        thumbRelativeHeight = Mathf.Clamp( thumbRelativeHeight, 0, 1 );
        
        // The timer runs only while no fade is in progress, so the countdown begins once fading in
        // has finished.
        if( fadingState == GUIFadingState.None )
        {
            if( uptime > 0 )
            {
                currentTime += Time.deltaTime;
                if( currentTime - startTime >= uptime )
                    Hide();
            }
        }
        
        if( fadingState != GUIFadingState.None )
        {
            switch( fadingState )
            {
            case GUIFadingState.FadingIn:
            {
                // Lerp with t = deltaTime * speed closes a fixed share of the gap each frame: at
                // 60 fps and speed 10, alpha goes 0, 0.17, 0.31 and so on. It is snapped to 1 past
                // 0.98, because the lerp alone only approaches 1.
                currentAlpha = Mathf.Lerp( currentAlpha, 1, Time.deltaTime * speed );
                if( currentAlpha > 0.98f )
                {
                    fadingState = GUIFadingState.None;
                    currentAlpha = 1f;
                }
                break;
            }
            case GUIFadingState.FadingOut:
            {
                currentAlpha = Mathf.Lerp( currentAlpha, 0, Time.deltaTime * speed );
                // Below 0.02 the bar is switched off through HideImmediate, instead of waiting for
                // the lerp to reach 0.
                if( currentAlpha < 0.02f )
                {
                    HideImmediate();
                }
                break;
            }
            }
        }
    }

    public override void Initialize ()
    {
        base.Initialize();

        if( !initialized )
        {
            initialized = true;
        }
    }

    /// <summary>
    /// Fades in only while kGlobals.contrastVisible is set, but restarts the uptime countdown
    /// either way, so repeated Show calls keep the bar visible.
    /// </summary>
    public virtual void Show ()
    {
        if( kGlobals.contrastVisible )
        {
            SetEnabled( true );
            fadingState = GUIFadingState.FadingIn;
        }

        ResetUptimeTimer();
    }
    
    public virtual void Hide ()
    {
        // Hide is ignored while the component is disabled, leaving the fading state untouched.
        if( enabled )
        {
            fadingState = GUIFadingState.FadingOut;
        }
    }

    public virtual void HideImmediate ()
    {
        SetEnabled( false );
    }

    public virtual bool IsVisible ()
    {
        return currentAlpha > 0;
    }

    /// <summary>
    /// GetValue returns the stored inverted value, not the argument: SetValue(0.3) then GetValue()
    /// gives 0.7.
    /// </summary>
    public virtual void SetValue (float _value)
    {
        value = 1 - _value;
    }
    
    public virtual float GetValue ()
    {
        return value;
    }

    void ResetUptimeTimer ()
    {
        startTime = 0;
        currentTime = 0;
    }

    public virtual void OnGUI ()
    {
        if( initialized )
        {
            if( k.service.UsingOnGUI() )
            {
                GUI.skin = kService.skinManager.GetCurrentGUISkin();
                GUI.depth = kConstants.GUI_DEPTH_CONTRASTBAR;
                var leftBar = GUI.skin.GetStyle( "Contrast Bar" );
                var rightThumb = GUI.skin.GetStyle( "Contrast Bar Thumb" );
                // Bar height is the contrast left rect height minus the bar style's top and bottom
                // margins.
                var height = kService.contrast.GetLeftRect().height - ( leftBar.margin.top + leftBar.margin.bottom );
                var top = kScreen.rect.top + leftBar.margin.top;

                var thumbHeight = height * thumbRelativeHeight;
                // With value = 1 - input, the offset equals (height - thumbHeight) * input: a
                // height of 400 and a relative height of 0.2 give an 80-pixel thumb, and
                // SetValue(0.25) puts it 80 pixels down, with 0 at the top and 1 at the bottom.
                var thumbOffset = height - thumbHeight - ( height-thumbHeight ) * value;
                // GUI.color's alpha carries the fade to all four boxes and is set back to 1
                // afterwards, so later GUI drawing is opaque.
                tempColor = GUI.color;
                tempColor.a = currentAlpha;
                GUI.color = tempColor;
                
                // The same bar and thumb are drawn at the left and right edges of kScreen.rect.
                GUI.Box( new Rect( kScreen.rect.left + leftBar.margin.left, top, leftBar.fixedWidth, height ), "", leftBar );
                GUI.Box( new Rect( kScreen.rect.left + rightThumb.margin.left, top + thumbOffset, rightThumb.fixedWidth, thumbHeight ), "", rightThumb );
                GUI.Box( new Rect( kScreen.rect.right - leftBar.margin.right - leftBar.fixedWidth, top, leftBar.fixedWidth, height ), "", leftBar );
                GUI.Box( new Rect( kScreen.rect.right - rightThumb.margin.right - rightThumb.fixedWidth, top + thumbOffset, rightThumb.fixedWidth, thumbHeight ), "", rightThumb );
                
                tempColor = GUI.color;
                tempColor.a = 1;
                GUI.color = tempColor;
            }
        }
    }

    /// <summary>
    /// Resets alpha, fading state and timer, so the next Show fades in from zero.
    /// </summary>
    public virtual void OnDisable ()
    {
        fadingState = GUIFadingState.None;
        currentAlpha = 0;
        ResetUptimeTimer();
    }
}
