/*
 * Holds the settings for one sound, which SoundManager looks up by myID. These are the clips to
 * pick from, looping, the MultiPlay rule, fade-in time, the random pitch range, pitch following
 * time scale, and volume.
 */
using UnityEngine;

[System.Serializable]
public class SourcePair
{	
	[HideInInspector]
	public string name;
	public SoundID myID;
	public AudioClip[] myClips;
	
	[Space]
	public bool loop;
	public MultiPlay myMultiplay;

	[Space]
	public float fadeInTime;

	[Space]
	public float pitchLow = 1f;
	public float pitchHigh = 1f;
	[Space]
	public bool pitchWithTimeScale1 = true;

	[Space]
	public float volume = 1f;
}
