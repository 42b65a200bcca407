/*
 * Shows one advert on an NGUI UITexture tile. On first enable, or on every enable when
 * refreshOnEnable is set, Wait polls every 0.1 s until MIAS and GoogleAnalytics exist and a
 * matching advert is ready; ApplyAd then shows it and logs a view. Disabling stops the polling,
 * and a click logs an event and opens the advert's adURL.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UITexture))]
public class MIAS_Handler : MonoBehaviour {

	[Header("Refresh on Enable?")]
		public bool refreshOnEnable = false;

	[Header("Debug (ReadOnly)")]

		[SerializeField]
		MIAS_HandlerState myState;

		[SerializeField]
		Advert myLastAdvert;

	[Header("Ad Type?")]
		public AdType myType = AdType.SQUARE;

	[Header("Slot? (-1 for random)")]
		public int slot = -1;

	public void OnEnable()
	{
		// Only ApplyAd sets DONE, so a tile disabled while waiting starts again the next time it
		// is enabled.
		if (refreshOnEnable || myState != MIAS_HandlerState.DONE)
		StartCoroutine(Wait());
	}

	public void OnDisable()
	{
		StopAllCoroutines();
	}

	public IEnumerator Wait()
	{
		myState = MIAS_HandlerState.WAITING;

		while(MIAS.Instance == null || GoogleAnalytics.Instance == null)
		{
			yield return new WaitForSecondsRealtime(0.1f);
		}

		
		// myLastAdvert is passed as excludeMe, so a refreshed random tile prefers a different
		// advert.
		while (MIAS.Instance.getAdSlot(slot, myType, myLastAdvert) == null)
		{
			yield return new WaitForSeconds(0.1f);
		}

		ApplyAd(MIAS.Instance.getAdSlot(slot, myType, myLastAdvert));
	}

	public void ApplyAd(Advert inAd)
	{
		myState = MIAS_HandlerState.DONE;
		myLastAdvert = inAd;

		// Log impression
		MIAS.Instance.OnImpression(inAd.package, slot > -1);

		GetComponent<UITexture>().mainTexture = inAd.myTexture;
	}

	public void OnClick()
	{
		if (myLastAdvert == null || string.IsNullOrEmpty(myLastAdvert.adURL))
		{
			return;
		}

		MIAS.Instance.OnClick(myLastAdvert.package, slot > -1);
		Application.OpenURL(myLastAdvert.adURL);
	}
}
