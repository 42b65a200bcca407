/*
 * Plays the configured sound each time the object is enabled, at this object's position when
 * usePosition is set and at the sound manager otherwise. With onlyOnce set, only the first enable
 * plays it.
 */
using UnityEngine;

public class SoundOnenable : MonoBehaviour
{
	public SoundID mSound = SoundID.fancy2;
	public bool onlyOnce = true;
	public bool usePosition = false;
	private bool playedOnce = false;

	public void OnEnable()
	{	
		if( onlyOnce == true && playedOnce == true )
		{
			return;
		}
		
		// Set even when no SoundManager exists, so with onlyOnce that enable still uses up the
		// single play.
		playedOnce = true;

		if( usePosition == false )
		{
			if( SoundManager.Instance != null )
			{
				SoundManager.Instance.PlaySound(mSound);
			}
		}
		else
		{	
			if( SoundManager.Instance != null )
			{
				SoundManager.Instance.PlaySound(mSound, transform.position );
			}
		}
	}
	

}
