/*
 * Hides its object six seconds after being enabled. Whenever it is disabled, it hands control to
 * the GDPR screen or the popup chain.
 */
using UnityEngine;
using System.Collections;

public class ContinueNagging : MonoBehaviour 
{
	public static bool useGDPRAdvert = false;
	
	public void OnEnable()
	{
		StartCoroutine( HideInSeconds( 6 ) );
	}
	
	public IEnumerator HideInSeconds( float inWait )
	{
		yield return new WaitForSeconds( inWait );	
		this.gameObject.SetActive(false);
	}
	
	public void OnDisable()
	{
		StopAllCoroutines();
		
		// The flag is one-shot: it is cleared before use, so later disables go to the popup chain.
		if( useGDPRAdvert )
		{
			useGDPRAdvert = false;
			GDPRScreen.lastInstance.ContinueClicked_2();
		}
		else
		{
			PopupChain.lastInstance.NagAgain();
		}
	}
}
