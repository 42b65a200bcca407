/*
 * Plays sounds from a fixed pool of channels, each with its own AudioSource on a child object. On
 * Awake the first SoundManager becomes the static Instance, maps each SoundID to its SourcePair
 * settings and builds maxAudioChannels idle channels. PlaySound picks a channel according to the
 * pair's MultiPlay rule, moves it to the requested position and starts a random clip. Each Update
 * ticks every channel, which frees it when playback ends, fires its completion callback and
 * applies time-scale pitch and fade-in. After the ticks, the manager moves itself to the active
 * game camera or the UI camera.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AudioChannel
{
	public SourcePair mySourcePair;
	public bool isPlaying;
	public SoundID currentlyPlayingID;
	public AudioSource mySource;
	public SoundManager.ClipCallback myCallback;
	public GameObject parentObject;
	public float startTime;

	public float baseVolume;
	public float basePitch = 1f;

	/// <summary>
	/// Returns the channel to idle, which is what FindAFreeChannel looks for; the source object is
	/// renamed so its state shows in the hierarchy.
	/// </summary>
	public void Clear()
	{
		isPlaying = false;
		if( mySource != null )
		{
			mySource.Stop();
		}
		if( mySource != null )
		{
			mySource.gameObject.name = "stopped " + currentlyPlayingID;
		}
		myCallback = null;
		currentlyPlayingID = SoundID.NONE;
	}

	public void Tick()
	{
		if( isPlaying )
		{	
			if(mySource == null)
			{
				Debug.LogError("Audio source is null - is the game exiting?");
				return;
			}

			if( mySource.isPlaying == false )
			{	
				// The callback is copied first because Clear nulls it, and it runs only after the
				// channel is free, so it may start another sound.
				SoundManager.ClipCallback tempCallback = myCallback;
				Clear();
				if( tempCallback != null )
				{
					tempCallback();	
				}
				
			}

			if( mySourcePair.pitchWithTimeScale1 == true )
			{
				// For example a base pitch of 1.1 at a time scale of 0.5 gives 0.55.
				mySource.pitch = basePitch * Time.timeScale;
			}

			if( mySourcePair.fadeInTime > 0f )
			{
				float timeSinceStart = Time.unscaledTime - startTime;
				// Uses unscaled time, so with a 2 s fade and 0.5 s elapsed the volume is 25% of
				// baseVolume.
				float time01 = Mathf.Clamp01(timeSinceStart / mySourcePair.fadeInTime);
				mySource.volume = baseVolume * time01;
			}
            else
            {
				mySource.volume = baseVolume;
			}
		}
	}

	/// <summary>
	/// Needs a created source and at least one clip, because the clip index uses the exclusive int
	/// Range; the pitch is a random float between pitchLow and pitchHigh.
	/// </summary>
	public void Play(SourcePair inPair, bool inLoop, SoundManager.ClipCallback inCallback)
	{	
		if( mySource.isPlaying )
		{
			mySource.Stop();
		}

		mySourcePair = inPair;
		mySource.clip = inPair.myClips[UnityEngine.Random.Range(0, inPair.myClips.Length)];
		mySource.loop = inLoop;
		isPlaying = true;
		myCallback = inCallback;
		currentlyPlayingID = inPair.myID;
		mySource.pitch = basePitch = UnityEngine.Random.Range(inPair.pitchLow, inPair.pitchHigh);
		mySource.Play();
		// Recorded for the fade-in, which Tick applies from the next frame because the volume is
		// first set to full below.
		startTime = Time.unscaledTime;
		mySource.gameObject.name = "playing " + inPair.myID;
		baseVolume = inPair.volume;
		mySource.volume = baseVolume;
	}
}

public class SoundManager : MonoBehaviour 
{	
	[Header("Public Members")]
	public int	maxAudioChannels;	
	public List<SourcePair> sourcePairs;
	public bool verifyAllSoundsAssigned = false;
	[Header("Debug (ReadOnly)")]
	public List<AudioChannel> audioChannels = new List<AudioChannel>();
	public static SoundManager Instance;
	
	private Dictionary<SoundID, SourcePair> pairForID = new Dictionary<SoundID, SourcePair>();
	
	public delegate void ClipCallback();
	
	/// <summary>
	/// A second manager renames and deactivates itself and skips setup, so only Instance owns
	/// channels.
	/// </summary>
	public void Awake()
	{
		if( Instance == null )
		{
			Instance = this;
		}
		else
		{
			name += "_multiInstance";
			gameObject.SetActive(false);
			return;
		}
		
		InitSourcePairs();
		InitAudioChannels();
	}
	
	/// <summary>
	/// No-op callback used by the shorter overloads so a callback delegate is always passed.
	/// </summary>
	public void NullCallback()
	{
	
	}
	
	public bool PlaySound(SoundID inSound)
	{
		return PlaySound(inSound, NullCallback);
	}
	
	public bool PlaySound(SoundID inSound, Vector3 soundPos)
	{
		return PlaySound(inSound, soundPos, NullCallback);
	}
	
	public bool PlaySound(SoundID inSound, ClipCallback soundCompleteCallback)
	{	
		// Without a position the sound plays at the manager, which Update keeps at the current
		// camera.
		return PlaySound(inSound, transform.position, soundCompleteCallback);
	}
	
	public bool PlaySound(SoundID inSound, Vector3 soundPos, ClipCallback soundCompleteCallback)
	{
		SourcePair pair;
		// An unknown ID leaves pair null and is logged as an error below.
		pairForID.TryGetValue(inSound, out pair);
		if( pair != null )
		{
			AudioChannel chan = FindAFreeChannel(inSound);
			if( chan != null )
			{
				chan.parentObject.transform.position = soundPos;
				chan.Play(pair, pair.loop, soundCompleteCallback);
				return true;
			}
			else
			{
				// No channel was available or the MultiPlay rule refused the sound.
				return false;
			}
		}
		else
		{
			Debug.LogError("Couldn't find a source pair for ID " + inSound);
			return false;
		}
	}
	
	
	/// <summary>
	/// SoundID.COUNT acts as a wildcard that stops every playing channel; completion callbacks are
	/// dropped because Clear nulls them.
	/// </summary>
	public void StopAll(SoundID inId)
	{
		foreach( AudioChannel chan in audioChannels )
		{
			if( chan.isPlaying )
			{
				if( chan.currentlyPlayingID == inId
				 || inId == SoundID.COUNT )
				{
					chan.Clear();
				}
			}
		}
		Update();
	}
	
	public void StopAll()
	{
		StopAll(SoundID.COUNT);
	}
	
	/// <summary>
	/// With allowMultiple the first idle channel is used. With ignore, a request for an ID that is
	/// already playing gets null. With restartSelf it gets that playing channel, and Play restarts
	/// it there. Any other MultiPlay value gets null.
	/// </summary>
	private AudioChannel FindAFreeChannel(SoundID inID)
	{	
		SourcePair pair = pairForID[inID];
		if( pair.myMultiplay == MultiPlay.allowMultiple )
		{
			foreach( AudioChannel chan in audioChannels )
			{
				if( chan.isPlaying == false )
				{
					return chan;
				}
			}
		}
		else if( pair.myMultiplay == MultiPlay.ignore 
			  || pair.myMultiplay == MultiPlay.restartSelf )
		{
			
			AudioChannel firstFreeChannel = null;
			foreach( AudioChannel chan in audioChannels )
			{	
				// The scan keeps going after a free channel is found, because a later channel may
				// already be playing this ID.
				if( chan.isPlaying == false && firstFreeChannel == null )
				{
					firstFreeChannel = chan;
				}

				if( chan.isPlaying == true 
				 && chan.currentlyPlayingID == inID )
				{
					return (pair.myMultiplay == MultiPlay.ignore) ? null : chan;
				}
			}
			
			return firstFreeChannel;
		}
		
		return null;
	}
	
	private void InitSourcePairs()
	{	
		for(int i = 0; i < sourcePairs.Count; i++)
		{
			SourcePair pair = sourcePairs[i];
			if( pairForID.ContainsKey(pair.myID) )
			{
				// When two pairs share an ID, the first one in the list wins.
				continue;
			}
			
			pairForID[pair.myID] = pair;
		}
		
		// Logs one error for each ID between NONE and COUNT that has no pair.
		if( verifyAllSoundsAssigned )
		{
			//We start at 1 instead of 0 because we don't care about null/none
			for(int j = 1; j < (int)(SoundID.COUNT); j++)
			{
				SourcePair pair;
				pairForID.TryGetValue((SoundID)j, out pair);
				if( pair == null )
				{
					Debug.LogError("No sound pair was assigned for " + (SoundID)j + " forgot something? ");
				}
			}
		}
	}
	private void InitAudioChannels()
	{
		for(int i = 0; i < maxAudioChannels; i++)
		{	
			GameObject audioParentGO = new GameObject("Sound Channel " + i );
			audioParentGO.transform.parent = transform;
			audioParentGO.transform.localPosition = Vector3.zero;
			audioParentGO.transform.localEulerAngles = Vector3.zero;
			audioParentGO.transform.localScale = Vector3.one;
			
			AudioChannel chan = new AudioChannel();
			chan.parentObject = audioParentGO;
			chan.mySource = chan.parentObject.AddComponent<AudioSource>();
			chan.mySource.loop = false;
			chan.mySource.playOnAwake = false;
			// Sets each new channel to idle so it can be picked right away.
			chan.Clear();
			audioChannels.Add(chan);	
		}
	}
	
	private void Update ()
	{
		for(int i = 0; i < audioChannels.Count; i++)
		{
			audioChannels[i].Tick();
		}

		// Keeps the manager, and so every sound played without a position, at the camera currently
		// in use.
		if( GameState.anyInGame )
		{	
			if( CameraManager.Instance != null && CameraManager.Instance.activeCameraBase != null )
			{
				transform.position = CameraManager.Instance.activeCameraBase.transform.position; 
			}
		}
		else
		{	
			if( LastUICam.Instance != null && LastUICam.Instance.myCamera != null )
			{
				transform.position = LastUICam.Instance.myCamera.transform.position;
			}
		}
	}
}
