/*
 * Plays sound effects and music through one SoundManager instance that Awake sets up. Every effect
 * request ends in the PlaySoundFromResources overload that takes a string path and a source. It
 * loads the clip from Resources, optionally through clipCache, and borrows a pooled AudioSource
 * when it gets none or a busy one. CleanUpSound then returns that pooled source after the clip's
 * length. Music runs on musicSource: LoadRandomMusic fills intro, loop, loop2 and outro clips and
 * IntroRoutine sequences them, while Menu pause events pause and resume registered sources and
 * KeychainPrefs stores the on/off settings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;  // for Lists && Dictionaries
using System;

public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; any later SoundManager destroys its own GameObject.
	/// </summary>
	public static SoundManager instance;

	#region params
	public AudioSource musicSource;
	// music
	AudioClip musicIntro;
	AudioClip musicLoop;
	AudioClip musicLoop2;
	AudioClip musicOutro;
	AudioClip musicOutro2;

	/// <summary>
	/// Awake loads these Resources paths into clipCache through ExplicitLoad; each path must be
	/// unique because Dictionary.Add throws on a duplicate key.
	/// </summary>
	public string[] explicitlyLoadedSounds;

	/// <summary>
	/// False while IntroRoutine waits on an intro clip, true once it reaches the loop step.
	/// </summary>
	bool introDonePlaying;
	/// <summary>
	/// Set by SwitchToLoop2 so that IntroRoutine, on finishing the intro, does not replace loop2
	/// with the main loop.
	/// </summary>
	bool loop2Playing;

	/// <summary>
	/// Both events start with an empty delegate, so SetSoundEnabled can invoke them without a null
	/// check even with no subscribers.
	/// </summary>
	public static Action OnSoundMute = delegate {};
	public static Action OnSoundUnMute = delegate {};
	#endregion

	#region private
	/// <summary>
	/// sourceAvail holds idle AudioSource components on this GameObject; sourceUsed holds those
	/// GetAvailAudioSource has lent out until CleanUpSound moves them back.
	/// </summary>
	List<AudioSource> sourceAvail = new List<AudioSource>();	
	List<AudioSource> sourceUsed = new List<AudioSource>();
	
	// clip cache
	Dictionary<string, AudioClip> clipCache = new Dictionary<string, AudioClip>();
	
	// Clips in this list are not unloaded by `CleanUpSound`.
	public List<AudioClip> precachedAudioClips = new List<AudioClip>();

	/// <summary>
	/// sourcesToPauseOnPause holds registered sources; sourcesPlayingOnPause holds the subset that
	/// was playing at the last pause, which unpause resumes and then clears.
	/// </summary>
	List<AudioSource> sourcesToPauseOnPause = new List<AudioSource>();
	List<AudioSource> sourcesPlayingOnPause = new List<AudioSource>();

	List<AudioClip> explicitlyLoadedClips = new List<AudioClip>();
	#endregion

	// add a SoundManager automatically if there's none in the scene.
	public static void AddIfNeeded()
	{
		if( instance == null )
		{
			GameObject go = new GameObject();
			go.AddComponent<SoundManager>();
			go.AddComponent<SoundList>();

			// Note that Awake() gets called in this function, which sets instance to this.
		}
	}
	
	void Awake()
	{
		// Check for duplicate instance
		if( instance != null )
		{
			// Destroys the whole GameObject, so any other components added alongside the duplicate
			// go with it.
			Destroy( gameObject );
			return;
		}

		instance = this;

		// explicitly load clips 
		ExplicitLoad();

		// A clip assigned to musicSource in the scene becomes the default loop used by
		// IntroRoutine and PlayMenuLoop until LoadRandomMusic replaces it.
		if( musicSource != null && musicSource.clip != null )
		{
			musicLoop = musicSource.clip;
		}
	}
	
	void Start()
	{
		Menu.OnPauseListener += PauseListener;
		Menu.OnUnPauseListener += UnPauseListener;
	}

	void OnDestroy()
	{		
		// Unsubscribing stops Menu's pause events from calling into this destroyed instance.
		Menu.OnPauseListener -= PauseListener;
		Menu.OnUnPauseListener -= UnPauseListener;
	}
	
	public void RegisterSourceForPause( AudioSource source )
	{
		// The Contains check keeps the list free of duplicates, so each source is paused and
		// recorded only once.
		if( !sourcesToPauseOnPause.Contains( source ) )
		{
			sourcesToPauseOnPause.Add( source );
		}
	}
	
	public void UnRegisterSourceForPause( AudioSource source )
	{
		if( sourcesToPauseOnPause.Contains( source ) )
		{
			sourcesToPauseOnPause.Remove( source );
		}
	}
	
	void PauseListener()
	{
		// Destroyed sources are gathered here and removed after the loop, because removing from a
		// List while a foreach enumerates it throws InvalidOperationException.
		List<AudioSource> nullSources = new List<AudioSource>();
		
		foreach( AudioSource source in sourcesToPauseOnPause )
		{
			if( source==null )
			{
				nullSources.Add( source );
			}
			// Only sources that are playing are recorded, so unpausing does not start sources that
			// were already stopped.
			if( source!=null && source.isPlaying )
			{
				source.Pause();
				sourcesPlayingOnPause.Add( source );
			}
		}
		
		if( nullSources.Count > 0 )
		{
			RemoveNullSources( nullSources );
		}
	}	
	
	void UnPauseListener()
	{
		List<AudioSource> nullSources = new List<AudioSource>();
		
		foreach( AudioSource source in sourcesPlayingOnPause )
		{
			if( source==null )
			{
				nullSources.Add( source );
			}
			else
			{
				source.Play();
			}
		}
		
		// Cleared after resuming so that the next pause builds a fresh list.
		sourcesPlayingOnPause.Clear();
		
		if( nullSources.Count > 0 )
		{
			RemoveNullSources( nullSources );
		}
	}
	
	void RemoveNullSources( List<AudioSource> nullSources )
	{
		foreach( AudioSource source in nullSources )
		{
			// Removes each destroyed source from both lists so later pause and unpause passes skip
			// it.
			sourcesPlayingOnPause.Remove( source );
			sourcesToPauseOnPause.Remove( source );
		}
	}

	public void ExplicitLoad ()
	{
		if (explicitlyLoadedSounds == null)
			return;

		foreach (string file in explicitlyLoadedSounds)
		{
			// A path with no asset stores null here; PlaySoundFromResources treats a null cache
			// entry as a miss and loads the clip again.
			AudioClip explicitlyClip = Resources.Load(file, typeof(AudioClip)) as AudioClip;
			clipCache.Add(file, explicitlyClip);
		}
	}

	public void ExplicitUnload ()
	{
		foreach (string file in explicitlyLoadedSounds)
		{
			// Only paths still present in clipCache are removed and unloaded.
			if (clipCache.ContainsKey(file))
			{
				AudioClip clip = clipCache[file];
				clipCache.Remove(file);
				Resources.UnloadAsset(clip);
			}
		}
	}

	private AudioSource GetAvailAudioSource()
	{
		// The pool grows on demand by adding another AudioSource component, and sources are never
		// removed, so the pool ends up as large as the most sounds borrowed at once.
		if (sourceAvail.Count == 0)
		{
			AudioSource newAudioSource = gameObject.AddComponent<AudioSource>();

			sourceAvail.Add(newAudioSource);
		}

		// Takes the first idle source and moves it to sourceUsed, where it stays until
		// CleanUpSound returns it.
		AudioSource source = sourceAvail[0];
		sourceAvail.Remove(source);
		sourceUsed.Add(source);

		return source;
	}
	
	string Rnd(string[] arry)
	{
		// The integer Random.Range excludes its maximum, so three paths give an index of 0, 1 or
		// 2; callers check for an empty array before calling.
		return arry[UnityEngine.Random.Range(0, arry.Length) ];
	}
	
	/// <summary>
	/// The random path is chosen now, at call time, not when the delay ends.
	/// </summary>
	public void PlaySoundFromResourcesDelayed( string[] path, AudioSource source, float wait, bool cached=false, float vol=1.0f, bool addRandomness=true )
	{
		if( path==null||path.Length==0 )
		{
			return;
		}
		
		string usePath = Rnd( path );
		
		StartCoroutine( PlayDelayed( usePath, source, wait, cached, vol, addRandomness ) );
	}
	
	public void PlaySoundFromResourcesDelayed( string path, AudioSource source, float wait, bool cached=false, float vol=1.0f, bool addRandomness=true )
	{
		StartCoroutine( PlayDelayed( path, source, wait, cached, vol, addRandomness ) );
	}	
	
	IEnumerator PlayDelayed( string path, AudioSource source, float wait, bool cached, float vol,bool addRandomness=true )
	{
		// WaitForSeconds counts scaled time, so the delay stretches with Time.timeScale.
		yield return new WaitForSeconds( wait );
		
		PlaySoundFromResources( path, source, cached, vol, addRandomness );
	}

	/// <summary>
	/// Returns the length of the audio clip that plays, or zero if there is none.
	/// </summary>
	/// <param name="path">Path.</param>
	/// <param name="cached">If set to <c>true</c> cached.</param>
	/// <param name="vol">Vol.</param>
	public float PlaySoundFromResources( string[] path, bool cached=false, float vol=1.0f, bool addRandomness=true )
	{
		if( path==null||path.Length==0 )
		{
			return 0f;
		}
		
		string usePath = Rnd( path );
		
		return PlaySoundFromResources( usePath, null, cached, vol, addRandomness );
	}
	
	/// <summary>
	/// Returns the length of the audio clip that plays, or zero if there is none.
	/// </summary>
	/// <param name="path">Path.</param>
	/// <param name="cached">If set to <c>true</c> cached.</param>
	/// <param name="vol">Vol.</param>
	public float PlaySoundFromResources( string path, bool cached=false, float vol=1.0f, bool addRandomness=true )
	{
		// don't need to check audioSource because this calls version that makes an AudioSource when it's null
		return PlaySoundFromResources( path, null, cached, vol, addRandomness );
	}	
		
	/// <summary>
	/// Returns the length of the audio clip that plays, or zero if there is none.
	/// </summary>
	/// <param name="path">Path.</param>
	/// <param name="source">Source.</param>
	/// <param name="cached">If set to <c>true</c> cached.</param>
	/// <param name="vol">Vol.</param>
	public float PlaySoundFromResources( string[] path, AudioSource source,
	                                   bool cached=false, float vol=1.0f, bool addRandomness=true,
	                                   bool playOneShot=false, float pitchVal=1 )
	{
		if( path==null||path.Length==0 )
		{
			return 0f;
		}
		
		string usePath = Rnd( path );
		
		return PlaySoundFromResources( usePath, source, cached, vol, addRandomness, playOneShot, pitchVal, false );
	}
	
	/// <summary>
	/// Returns the length of the audio clip that plays, or zero if there is none.
	/// </summary>
	/// <param name="path">Path.</param>
	/// <param name="source">Source.</param>
	/// <param name="cached">If set to <c>true</c> cached.</param>
	/// <param name="vol">Vol.</param>
	public float PlaySoundFromResources( string path, AudioSource source,
	                                   bool cached=false, float vol=1.0f, bool addRandomness=true,
	                                   bool playOneShot=false, float pitchVal=1.0f, bool looping=false)
	{
		// Returns 0 when sound is muted, so callers that wait on the returned length do not wait
		// at all.
		if( string.IsNullOrEmpty(path) || !SoundEnabled() )
		{
			return 0f;
		}
		AudioClip clip = null;
		// A cached lookup happens only when cached is true; a miss or a null entry falls through
		// to Resources.Load.
		if( cached && clipCache.ContainsKey(path) )
		{
			clip = clipCache[path];
		}
		if( clip == null )
		{
			clip = Resources.Load( path, typeof( AudioClip ) ) as AudioClip;
			
			// Only cached requests keep the clip; uncached clips are unloaded by CleanUpSound
			// after they play.
			if( cached && clip != null )
			{
				clipCache[path] = clip;
			}
		}
		
		// A missing asset logs an error and returns 0 without touching any source.
		if( clip == null && path.Length>0 )
		{
			Debug.LogError( "Could not find sound at path " + path );
			return 0f;
		}
		
		// A pooled source is borrowed when none is given or the given one is busy, so a sound
		// already playing there is not cut off. Only borrowed sources get CleanUpSound, so an idle
		// caller-supplied source never enters the pool and its clip is never unloaded here.
		if( source == null )
		{
			source = GetAvailAudioSource();
			
			StartCoroutine( CleanUpSound( source, clip, cached ) );
		}
		else if( source.isPlaying )
		{
			source = GetAvailAudioSource();
			
			StartCoroutine( CleanUpSound( source, clip, cached ) );
		}
		
		// add some randomness to pitch/volume
		if( addRandomness )
		{
			// With vol 1 and pitchVal 1, volume lands between 0.75 and 1.25 and pitch between 0.95
			// and 1.3, so the pitch range is weighted upward.
			source.volume = vol * UnityEngine.Random.Range(0.75f, 1.25f);
			source.pitch = UnityEngine.Random.Range(pitchVal-0.05f, pitchVal+0.3f);
		}
		else
		{
			source.volume = vol;
			source.pitch = pitchVal;
		}

		if (playOneShot)
		{
			// PlayOneShot leaves source.clip and source.loop as they were, so the looping argument
			// has no effect on this path.
			source.PlayOneShot(clip);
		}
		else
		{
			source.loop = looping;
			source.clip = clip;
			source.Play();
		}

		// The explicit bool conversion uses Unity's object check, which is false for a missing or
		// destroyed clip.
		if ((bool)clip)
			return clip.length;
		else
			return 0f;
	}	
	/// <summary>
	/// Waits the clip length scaled by GameController.timeScale, counted in scaled time. It then
	/// returns the source to the pool and unloads the clip unless it was played cached or is listed
	/// in precachedAudioClips.
	/// </summary>
	IEnumerator CleanUpSound( AudioSource source, AudioClip clip, bool cached )
	{
		yield return new WaitForSeconds( clip.length * GameController.timeScale );
		
		sourceAvail.Add( source );
		sourceUsed.Remove( source );
		
		if( !cached && !precachedAudioClips.Contains( clip ) )
		{
			Resources.UnloadAsset( clip );
		}
	}
	
	/// <summary>
	/// Loads the five music parts from Sounds/Music/usePath, and any part not found there comes
	/// from Sounds/Music/Default instead.
	/// </summary>
	public void LoadRandomMusic(string usePath = "")
	{
		musicIntro = TryLoadingMusicClip(usePath, "intro");
		musicLoop = TryLoadingMusicClip(usePath, "loop");
		musicLoop2 = TryLoadingMusicClip(usePath, "loop2");
		musicOutro = TryLoadingMusicClip(usePath, "outro");
		musicOutro2 = TryLoadingMusicClip(usePath, "outro2");
	}

	private AudioClip TryLoadingMusicClip(string path, string name)
	{
		// For example, usePath "Beach" and name "loop" load "Sounds/Music/Beach/loop".
		var clip = Resources.Load("Sounds/Music/" + path + "/" + name) as AudioClip;
		
		// If the default folder also lacks the part, this returns null; the intro, loop2 and outro
		// players check for null and skip that part.
		if (clip == null)
		{
			//Fallback to default music
			clip = Resources.Load("Sounds/Music/Default/" + name) as AudioClip;
		}

		return clip;
	}
	
	// there is certain music which is meant to be played after the current music has concluded
	// these music methods make this happen
	public void StartMusic()
	{
		// Started by name so that SetMusicEnabled can stop it with StopCoroutine("IntroRoutine").
		StartCoroutine("IntroRoutine");
	}
	
	IEnumerator IntroRoutine()
	{
		// Reset on every start so that the main loop follows the intro unless SwitchToLoop2 is
		// called during the intro.
		loop2Playing = false;

        if(! MusicEnabled() || musicSource == null)
        {
            yield break;
        }
		
		if (musicIntro != null)
		{
			introDonePlaying = false;

			musicSource.clip = musicIntro;
			musicSource.Play();	
			musicSource.loop = false;

			// The wait uses real time, so Time.timeScale does not stretch it: a 4.5 s intro
			// started at realtime 10 hands over to the loop at about 14.5.
			float endTime = Time.realtimeSinceStartup + musicIntro.length;
			
			while (Time.realtimeSinceStartup < endTime)
			{
				yield return new WaitForEndOfFrame();
			}

		}

		introDonePlaying = true;
		
		// Both conditions are checked again because music may have been disabled, or loop2
		// started, while the intro played.
		if (MusicEnabled() && loop2Playing == false)
		{
			musicSource.clip = musicLoop;
			musicSource.Play();		
			musicSource.loop = true;
		}
	}
	
	public void SwitchToLoop2()
	{
		// Without a loop2 clip nothing changes. When music is disabled, the clip and loop flag are
		// still set but Play is skipped.
		if (musicLoop2 != null)
		{
			loop2Playing = true;
			
			musicSource.clip = musicLoop2;
					
			if( MusicEnabled() )
			{
				musicSource.Play();	
			}
	
			musicSource.loop = true;
		}
	}
	
	public void PlayMusicOutro()
	{
		if( !MusicEnabled() )
		{
			return;
		}
		// An outro plays once and replaces whatever clip musicSource held.
		if (musicOutro != null)
		{
			musicSource.clip = musicOutro;
			musicSource.Play();	
			musicSource.loop = false;
		}
	}

	public void PlayMusicOutro2()
	{
		if( !MusicEnabled() )
		{
			return;
		}
		
		if (musicOutro2 != null)
		{
			musicSource.clip = musicOutro2;
			musicSource.Play();	
			musicSource.loop = false;
		}
	}

	public void PlayMenuLoop()
	{
		// musicSource.loop is left as it was, so whether the menu loop repeats depends on the last
		// music call.
		if( MusicEnabled() && musicSource != null )		
		{
			musicSource.clip = musicLoop;
			musicSource.Play();
		}
		else
		{
			Debug.Log( "music not enabled" );
		}
	}


	public bool MusicEnabled()
	{
		// Defaults to 1, so music counts as on until a value has been saved.
		return KeychainPrefs.GetInt(musicParam, 1) == 1;
	}
    public void SetMusicEnabled( bool enabled )
    {
		KeychainPrefs.SetInt( musicParam, enabled ? 1 : 0);

		// Enabling restarts the whole intro sequence. Disabling stops the coroutine before
		// stopping the source, so the coroutine cannot start the loop afterwards.
		if(enabled)
		{
			StartMusic();	
		}
		else
		{
			StopCoroutine("IntroRoutine");
			musicSource.Stop();
		}
    }

	public bool SoundEnabled()
	{
		return KeychainPrefs.GetInt(soundParam, 1) == 1;
	}

    public void SetSoundEnabled(bool enabled)
    {
		// The events fire before the preference is written, so a subscriber that calls
		// SoundEnabled() still sees the previous value.
		if( enabled )
		{
			OnSoundUnMute();
		}
		else
		{
			OnSoundMute();			
		}

		KeychainPrefs.SetInt(soundParam, enabled ? 1 : 0);
    }



	/// <summary>
	/// KeychainPrefs keys read by MusicEnabled/SoundEnabled and written by the matching setters.
	/// </summary>
	public static string musicParam       = "MusicOnPref";
	public static string soundParam = "SoundOnPref";

}
