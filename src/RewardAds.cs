/*
 * Wraps the Unity Ads SDK as a singleton. The first instance registers itself and, once save data
 * has loaded, sends the GDPR consent from playerAnalytics and initializes ads; later instances
 * deactivate their GameObject. ShowRewardAd caches the callbacks and sets isShowing, which other
 * code polls while an ad plays. HandleShowResult clears isShowing, updates persistent counters,
 * logs analytics and runs the matching callback.
 */
using UnityEngine;

using UnityEngine.Advertisements;

public class RewardAds : MonoBehaviour
{
	#region Classes
	public delegate void RewardCallback();
	#endregion

	#region Members
	/// <summary>
	/// Set only by the first Awake, so duplicates never replace it.
	/// </summary>
	public static RewardAds Instance;

	[Header("Public Members")]

	public string gameID;
	public bool isTestMode = false;

	[Header("Debug (ReadOnly)")]
	public bool isShowing = false;
	public int numShown = 0;
	public int numSkipped = 0;
	public int numUnready = 0;

	/// <summary>
	/// Only one pair of callbacks is held. While isShowing is true isAvailable refuses, so a second
	/// ShowRewardAd takes the not-available path rather than replacing them.
	/// </summary>
	public RewardCallback cachedPositiveCallback = null;
	public RewardCallback cachedNegativeCallback = null;

	/// <summary>
	/// Unscaled time of the last show request, read through timeSinceLastRewardAd.
	/// </summary>
	public float lastRewardAdTimestamp = 0;
	public AdPlacements lastAdPlacement;
	#endregion

	#region Accessors
	public const string rewardVideo = "rewardedVideo";

	public float timeSinceLastRewardAd { get { return Time.unscaledTime - lastRewardAdTimestamp; } }
	public int numAdvertsShown { get { return numShown; } }
	#endregion

	#region MonoBehaviour
	public void Awake()
	{		
		if(Instance == null) 
		{
			Instance = this;


			// Initialization waits for save data because DataLoaded reads the consent flag from
			// playerAnalytics.
			if( SaveDataManager.dataHasLoaded )
			{
				DataLoaded();
			}
			else
			{
				SaveDataManager.OnDataLoaded += DataLoaded;
			}

		}
		else
		{
			gameObject.SetActive(false);
			return;
		}


	}


	#endregion

	public bool isAvailable(AdPlacements inPlacement)
	{
		if( isShowing )
			return false;

		// The placement enum names are used directly as the SDK placement IDs.
		return Advertisement.IsReady( inPlacement.ToString() ); 

	}

	public bool isInitialized { get { return Advertisement.isInitialized; } }

	public void DataLoaded()
	{
		UpdateConsent();
		Advertisement.Initialize (gameID, isTestMode);
	}

	public void OnConsentChanged()
	{
		UpdateConsent();
	}

	public void UpdateConsent()
	{
		// Sends consent as the string true or false under the gdpr metadata key, before Initialize
		// and again on each OnConsentChanged call.
		MetaData gdprMetaData = new MetaData("gdpr");
		gdprMetaData.Set("consent", SaveDataManager.Instance.playerAnalytics.HasOptedIntoPersonalisedAds ? "true" : "false");
		Advertisement.SetMetaData(gdprMetaData);

		if( GoogleAnalytics.Instance != null )
		{
			GoogleAnalytics.Instance.LogEvent("GDPR", SaveDataManager.Instance.playerAnalytics.HasOptedIntoPersonalisedAds ? "Allowed" : "Disallowed", string.Empty, 0 );
		}
	}

	public void ShowRewardAd(AdPlacements inplacement, RewardCallback inCallback, 
	                         RewardCallback failCallback = null, RewardCallback inNotAvailableCallback = null )
	{

		Debug.Log("Initialization state: " +  Advertisement.isInitialized	);

		if( isAvailable( inplacement ) )
		{
			
			cachedPositiveCallback = inCallback;
			cachedNegativeCallback = failCallback;

			ShowOptions options = new ShowOptions();
			options.resultCallback = HandleShowResult;
			isShowing=true;

			// isShowing is set before Show, so code polling it, such as Co_NagAgain, waits from
			// this point on.
			lastRewardAdTimestamp = Time.unscaledTime;
			lastAdPlacement = inplacement;
			Advertisement.Show( inplacement.ToString(), options);
		}
		else
		{
			
			numUnready++;			
			// The event name comes from lastAdPlacement, which still holds the last placement that
			// was shown.
			GoogleAnalytics.Instance.LogEvent("Rewards",lastAdPlacement.ToString() + " Not Ready",numUnready.ToString(), 0);
			
			// Without a not-available callback, a notice popup appears whose handler,
			// MenuNullCallback, only clears isShowing.
			if( inNotAvailableCallback == null )
				PopupManager.ShowGenericPopup( "Not ready!", "No reward ads are available right now. \n Try again in a bit!", true , MenuNullCallback, 

				                              false, MenuNullCallback, 
				                              false, MenuNullCallback,
				                              Icon.exit, Icon.gold, PopupEyeCandy.none );
			else
				inNotAvailableCallback();
			
		}


		
	}

	public void HandleShowResult (ShowResult inResult)
	{
		switch (inResult) 
		{
		// Failed and Skipped both clear isShowing, count the outcome in persistent analytics and
		// run the fail callback if one was given.
		case ShowResult.Failed:
			isShowing=false;
			SaveDataManager.Instance.playerAnalytics.numRewardAdsFailed++;
			GoogleAnalytics.Instance.LogEvent("Rewards", lastAdPlacement.ToString()+"Ad Failed", SaveDataManager.Instance.playerAnalytics.numRewardAdsFailed.ToString()   ,0);

			if( cachedNegativeCallback != null )
				cachedNegativeCallback();
			break;
		case ShowResult.Skipped:
			isShowing=false;
			SaveDataManager.Instance.playerAnalytics.numRewardAdsSkipped++;
			GoogleAnalytics.Instance.LogEvent("Rewards", lastAdPlacement.ToString()+"Ad Skipped", SaveDataManager.Instance.playerAnalytics.numRewardAdsSkipped.ToString()   ,0);

			if( cachedNegativeCallback != null )
				cachedNegativeCallback();
			break;
		// Only a finished view runs the positive callback. isShowing is cleared first, so that
		// callback can start another ad.
		case ShowResult.Finished:
			SaveDataManager.Instance.playerAnalytics.numRewardAdsShown++;
			GoogleAnalytics.Instance.LogEvent("Rewards", lastAdPlacement.ToString()+"Ad Completed", SaveDataManager.Instance.playerAnalytics.numRewardAdsShown.ToString()   ,0);

			isShowing=false;
			cachedPositiveCallback();
			break;
		}
	}

	public void MenuNullCallback()
	{
		isShowing=false;
	}



}
