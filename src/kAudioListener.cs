/*
 * Drives one created AudioListener that follows the current camera each frame. It keeps the global
 * listener volume equal to a local volume times a master volume. Awake gathers the music
 * ExternalAudio components and zeroes Doppler on audio sources. SetVolume, Mute and Unmute do
 * nothing until Create has made the listener. Update polls the public volume field, so setting
 * that field directly acts like calling SetVolume, and Mute and Unmute keep a restore point in
 * originalVolume.
 */
using UnityEngine;
using System;
using System.Linq;

[System.Serializable()]
[AddComponentMenu("Teltatix Assets NG/Service/System/AudioListener")]
public class kAudioListener : kAsset {

	public float volume = 0.5f;
	private float lastVolume = 0.5f;

    [HideInInspector]
    public bool hasCreated;
    
	private GameObject objectReference;
	private AudioListener listener;
	private ExternalAudio[] musics = new ExternalAudio[0];
	private float masterVolume = 1f;
	private float originalVolume;
	private kCameraControl cam;
	
	public virtual void Awake () {
	
		foreach( ExternalAudio e in FindObjectsOfType<ExternalAudio>() ) {
			
			if( e.type == ExternalAudioType.Music ) {
			
				musics = musics.Concat( new ExternalAudio[] { e } ).ToArray<ExternalAudio>();
				
			}
			
		}
		
		foreach( AudioSource e in FindObjectsOfType<AudioSource>() ) {
	
		    // Only sources present at Awake are touched; sources spawned later keep their Doppler
		    // level.
		    if( e.GetComponent<KeepDopplerFactor>() == null ) {
		    	
		        e.dopplerLevel = 0f;
		        
		    }
		    
		}
		
		// Matching lastVolume here keeps Update from calling SetVolume on the first frame.
		lastVolume = volume;
		
	} // Awake
	
	public virtual void Update() {
		
		if( volume != lastVolume ) {
			
			// Before Create, SetVolume returns without updating lastVolume, so this call repeats
			// every frame until the listener exists.
			SetVolume( volume );
			
		}

		// Move the Audio Listener when the camera moves
        cam = kService.cameraManager.GetCurrentCamera();
		if( cam && objectReference ) {
			
			objectReference.transform.position = cam.transform.position;
			objectReference.transform.rotation = cam.transform.rotation;
			
		}
		
	} // Update
	
	public virtual void Create() {
		
		if( !hasCreated ) {

            objectReference = new GameObject();
			
			if( objectReference ) {
				
				listener = objectReference.AddComponent<AudioListener>();
				// The global volume stays 0 after creation until SetVolume or Unmute runs.
				UnityEngine.AudioListener.volume = 0f;
				objectReference.name = "Audio Listener (" + gameObject.name +  ")";
				kService.temporary.Attach( objectReference );
                hasCreated = true;

            }
			
		}
		
	} // Create

	public virtual void SetVolume( float v ) {
		
		v = Mathf.Clamp( v, 0f, 1f );
		
		if( listener ) {
			
			// Example: v = 0.8 with masterVolume = 0.5 gives a global volume of 0.4, while volume
			// keeps 0.8.
			AudioListener.volume = ( v * masterVolume );
			volume = v;
			lastVolume = v;
			originalVolume = v;
			kService.control.SetVolume( v, SenderType.Value );
			
		}
		
	} // SetVolume

	public virtual void SetMasterVolume( float _masterVolume ) {
		
		masterVolume = _masterVolume;
		float restoreVolume = originalVolume;
		// masterVolume is not clamped, and reapplying the unchanged volume makes the new master
		// value take effect at once.
		SetVolume( volume );
		// While muted the volume is zero; keep the restore point used by Unmute.
		if( volume == 0f ) {
			
			originalVolume = restoreVolume;
			
		}
		
	} // SetMasterVolume
	
	public virtual float GetMasterVolume() {
		
	    return masterVolume;
	    
	} // GetMasterVolume
	
	public virtual float GetVolume() {
		
		return volume;
		
	} // GetVolume
	
	public virtual float GetOriginalVolume() {
		
		return originalVolume;
		
	} // GetOriginalVolume

	public virtual GameObject GetObject() {
		
		return objectReference;
		
	} // GetObject
	
	public virtual AudioListener GetListener() {
		
		return listener;
		
	} // GetListener
	
	public virtual void Mute() {
		
		if( listener ) {
			
			// Dividing by the master recovers the local level. With masterVolume 0 this is 0/0,
			// which gives NaN, and Unmute then falls back to 0.1 because NaN > 0 is false.
			originalVolume = ( AudioListener.volume / masterVolume );
			AudioListener.volume = 0f;
			volume = 0f;
			lastVolume = 0f;
			kService.control.SetMute( true, SenderType.Value );
			
		}
		
	} // Mute
	
	public virtual void Unmute() {
		
		if( listener ) {
			
			// A zero restore point, as after muting from volume 0, restores to 0.1 so Unmute is
			// audible.
			originalVolume = ( originalVolume > 0f ? originalVolume : 0.1f );
			AudioListener.volume = ( originalVolume * masterVolume );
			volume = originalVolume;
			lastVolume = originalVolume;
			kService.control.SetMute( false, SenderType.Value );
			
		}
		
	} // Unmute
	
	public virtual bool IsMute() {
		
		var isMute = true;
		
		if( listener ) {

			// This reads the global value, so anything else that sets AudioListener.volume to 0
			// also counts as muted; with no listener it reports muted.
			isMute = ( AudioListener.volume == 0f ? true : false );
			
		}
		
		return isMute;
		
	} // IsMute
	
	public virtual void MuteMusic( bool mute ) {
		
		kGlobals.music = mute;

        foreach( ExternalAudio g in musics ) {

            if( g ) {

                // MuteMusic(true) sets kGlobals.music to true and unmutes these sources, while
                // MuteMusic(false) mutes them.
                g.GetComponent<AudioSource>().mute = !mute; // Mute only AudioSources with external music component attached, so other music sources in scene will be not affected

            }

        }
		
	} // MuteMusic
	
	public virtual bool HasNarration( string id ) {
		
		if( k.data && kData.config != null && kData.config.narrationPhaseManager != null && kData.config.narrationPhaseManager.narrations != null && kData.config.narrationPhaseManager.narrations.Length > 0 ) {
			
            // Only the first narration entry's languages are searched, matched against the
            // alternate form of id.
            foreach( NarrationPhaseManagerConfigLanguageStruct n in kData.config.narrationPhaseManager.narrations[0].languages ) {
				
				if( n.id == LanguageData.GetAlternateLanguageId( id ) ) {
				
					return true;
					
				}
				
			}
			
		}
		
		return false;
		
	} // HasNarration
	
	public virtual void LoadCategoryMusic( string _categoryId ) {
		
		for( int i = 0; i < musics.Length; i++ ) {
			
		    if( musics[i].IsCompleted() && !musics[i].IsLoaded() ) {
		    	
		        musics[i].Load( _categoryId );
				// At most one music is loaded per call, the first that is completed and not yet
				// loaded.
				return;
				
			}
				
		}
		
	} // LoadCategoryMusic

} // kAudioListener
