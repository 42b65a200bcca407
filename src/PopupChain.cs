/*
 * Decides which menu popup to show next and chains them. Each Nag call shows at most one popup and
 * passes NagAgain as its close callback, so dismissing the popup starts the next Nag. The order of
 * priority is a pending interstitial, then reward and level popups, then a skip step, then a set
 * of random prompts. The random prompts are gated by static shown flags, persistent caps and the
 * last prompt ID kept in playerAnalytics. Nagged counts every step, and once nothing qualifies
 * doneNagging is set. NagAgain waits until any reward ad has closed and the back screen is gone,
 * and drops the call if a game is running.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
public class PopupChain : MonoBehaviour
{
	#region Members
	[Header("Public Members")]
	public bool isOnWeaponPopup = false;
	static public bool pendingLowSpaceMessage = false;

	[Header("Debug (Readonly)")]
	static public bool nag_shown_unclaimed_challenges = false;
	static public bool nag_shown_chestsready = false;
	static public bool nag_shown_rewardads = false;
	static public bool nag_shown_gotoshop = false;
	static public bool nag_shown_googlePlay = false;
	static public bool nag_shown_dailyChallenge = false;
	static public bool nag_shown_bonus_mission = false;
	/// <summary>
	/// Points at the most recently enabled chain, because OnEnable overwrites it.
	/// </summary>
	public static PopupChain lastInstance = null;
	/// <summary>
	/// Both counters rise on every Nagged call, skip steps included. The random prompts are only
	/// tried while nagsSinceLastMenu is below 1 or nagsThisSession is below 3.
	/// </summary>
	public int nagsThisSession = 0;
	public int nagsSinceLastMenu = 0;
	public int numEnables = 0;
	/// <summary>
	/// Makes Co_NagAgain log its waiting message only once for the life of this component, since
	/// nothing resets it.
	/// </summary>
	bool showedWaitingMessage2=false;
	/// <summary>
	/// True when Nag found nothing to show or the bonus mission was accepted. OnEnable and a quick
	/// boot set it back to false.
	/// </summary>
	public bool doneNagging = false;
	public bool bonusMissionPlayed = false;
	public bool interstitialPending = false;

	/// <summary>
	/// Each random prompt sets this, so the following Nag shows nothing but still counts a step.
	/// Trace with no higher-priority popups: the first prompt leaves the counts at 1/1, the skip
	/// makes them 2/2, a second prompt gives 3/3 and the next skip 4/4. After that both limits fail
	/// and the chain ends.
	/// </summary>
	public bool skipTheNextNag = false;
	#endregion

	public void OnEnable()
	{
		lastInstance = this;
		numEnables++;
		doneNagging = false;
	}

	public void Nag()
	{
		// A quick boot shows nothing and leaves doneNagging false.
		if( QuickStats.quickBoot )
		{
			doneNagging = false;			
			return;
		}

		// The interstitial is shown only when one is flagged, the menu reports it ready and ads
		// are allowed, and the flag is cleared first. No NagAgain is passed on this path.
		if( interstitialPending && MenuManager.Instance.InterstitialReady && SaveDataManager.Instance.canShowAds )
		{
			interstitialPending = false;
			MenuManager.Instance.ShowOrPreloadInterstitial();
			Nagged();
			return;
		}
		else if( RewardManager.Instance.CheckAndTriggerPopup(NagAgain) )
		{
			Nagged();
			return;
		}
		else if( Stats.Instance.CheckAndTriggerLevelPopup(NagAgain) )
		{

			Nagged();
			return;
		}
		else if( skipTheNextNag )
		{
			skipTheNextNag = false;
			Nagged();
			NagAgain();
			return;
		}
		else if( nagsSinceLastMenu < 1 || nagsThisSession < 3 )
		{

			// The previous prompt kind is 0 for bonus mission or Google Play, 1 for challenge
			// rewards, 2 for crates, 3 for shop and 4 for daily challenge. Checking it keeps the
			// same kind from being offered twice in a row.
			int lastNagId = SaveDataManager.Instance.playerAnalytics.lastNagID;
			if( TimeManager.Instance.dailyMissionTimerComplete && !bonusMissionPlayed
			   && UnityEngine.Random.value > 0.2f
			   && lastNagId != 0
			   && !nag_shown_bonus_mission
			   && SaveDataManager.Instance.playerAnalytics.bonusMissionNagCount < 4)
			{
				SaveDataManager.Instance.playerAnalytics.bonusMissionNagCount++;
				// Every prompt shifts the previous ID into secondLastNagID before storing its own
				// ID.
				SaveDataManager.Instance.playerAnalytics.secondLastNagID = SaveDataManager.Instance.playerAnalytics.lastNagID;
				SaveDataManager.Instance.playerAnalytics.lastNagID = 0;
				nag_shown_bonus_mission = true;
				skipTheNextNag = true;
				Nagged();
				PopupManager.Instance.ShowPopup_BonusMission(Callback_BonusMission, NagAgain);
				return;
			}
			else if( UnityEngine.Random.value > 0.2f
			        && lastNagId != 0
			        && !nag_shown_googlePlay
			        && !SaveDataManager.Instance.playerAnalytics.hasEverSignedIntoGooglePlay
			        && SaveDataManager.Instance.playerAnalytics.googlePlayNagCount < 2)
			{
				SaveDataManager.Instance.playerAnalytics.googlePlayNagCount++;
				SaveDataManager.Instance.playerAnalytics.secondLastNagID = SaveDataManager.Instance.playerAnalytics.lastNagID;
				SaveDataManager.Instance.playerAnalytics.lastNagID = 0;
				nag_shown_googlePlay = true;
				skipTheNextNag = true;
				Nagged();
				// Both close paths lead to Callback_Login_Closed, which does nothing, and the
				// sign-in path never calls NagAgain, so the chain stops after this prompt.
				PopupManager.ShowGenericPopup("Google Play!","Sign in to claim [ff6600]10 gold[-]?",true, Callback_Login, true, Callback_Login_Closed, true, Callback_Login_Closed, AugType.none, AugType.gold, PopupEyeCandy.side_goldpile);
				return;
			}
			else if( UnityEngine.Random.value > 0.2f 
			   && lastNagId != 1
			   && !nag_shown_unclaimed_challenges
			    && ChallengeManager.Instance.NumUnclaimed() > 0
			    && SaveDataManager.Instance.playerAnalytics.unclaimedRewardNagCount < 3)
			{
				SaveDataManager.Instance.playerAnalytics.unclaimedRewardNagCount++;
				SaveDataManager.Instance.playerAnalytics.secondLastNagID = SaveDataManager.Instance.playerAnalytics.lastNagID;
				SaveDataManager.Instance.playerAnalytics.lastNagID = 1;
				nag_shown_unclaimed_challenges = true;
				skipTheNextNag = true;
				Nagged();
				bool plural = ChallengeManager.Instance.NumUnclaimed() > 1;
				string message = plural?"You have " + ChallengeManager.Instance.NumUnclaimed() + " challenge rewards!\n\nClaim now?":"You have one unclaimed challenge reward!\n\nHave a look now?";
				PopupManager.ShowGenericPopup("Daily Challenges!",message ,true, OpenChallenges, true, NagAgain, true, NagAgain, AugType.gold, AugType.crate_large, PopupEyeCandy.side_icons);
				return;
			}
			else if( UnityEngine.Random.value > 0.2f
			        && lastNagId != 2
			        && !nag_shown_chestsready
			        && InventoryManager.Instance.HasOneUnclaimedChest()
			        && SaveDataManager.Instance.playerAnalytics.unclaimedChestNagCount < 3)
			{
				SaveDataManager.Instance.playerAnalytics.unclaimedChestNagCount++;
				SaveDataManager.Instance.playerAnalytics.secondLastNagID = SaveDataManager.Instance.playerAnalytics.lastNagID;
				SaveDataManager.Instance.playerAnalytics.lastNagID = 2;
				nag_shown_chestsready = true;
				skipTheNextNag = true;
				Nagged();
				bool plural = ChallengeManager.Instance.NumUnclaimed() > 1;
				string message = "One of your crates is ready to unlock!\nGo now?";
				PopupManager.ShowGenericPopup("Boost Crates!",message ,true, OpenInventory, true, NagAgain, true, NagAgain, AugType.gold, AugType.crate_large, PopupEyeCandy.side_chest);
				return;
			}
			else if( UnityEngine.Random.value > 0.2f 
			        && lastNagId != 3
			        && !nag_shown_gotoshop
			        && IABManager.Instance.IsBillingReady() )
			{
				SaveDataManager.Instance.playerAnalytics.secondLastNagID = SaveDataManager.Instance.playerAnalytics.lastNagID;
				SaveDataManager.Instance.playerAnalytics.lastNagID = 3;
				nag_shown_gotoshop = true;
				skipTheNextNag = true;
				Nagged();
				string message = "Take a look at today's offers?\n\nAny purchase disables all ads forever!";
				PopupManager.ShowGenericPopup("Daily Sales!",message ,true, OpenShop, true, NagAgain, true, NagAgain, Icon.none, Icon.goldPile, PopupEyeCandy.side_energy);
				return;
			}
			else if( UnityEngine.Random.value > 0.6f 
			        && lastNagId != 4
			        && !nag_shown_dailyChallenge
			        && nag_shown_unclaimed_challenges
			        && SaveDataManager.Instance.playerAnalytics.dailyChallengeNagCount < 2)
			{
				SaveDataManager.Instance.playerAnalytics.dailyChallengeNagCount++;
				SaveDataManager.Instance.playerAnalytics.secondLastNagID = SaveDataManager.Instance.playerAnalytics.lastNagID;
				SaveDataManager.Instance.playerAnalytics.lastNagID = 4;
				nag_shown_dailyChallenge = true;
				skipTheNextNag = true;
				Nagged();


				string message = "Reckon you can handle today's daily challenge?";
				PopupManager.ShowGenericPopup("Daily Challenge!",message ,true, OpenChallenges, true, NagAgain, true, NagAgain, AugType.crate_large, AugType.gold, PopupEyeCandy.side_icons);
				return;
			}

		}



		// Reached when no branch showed anything, including when every roll failed.
		doneNagging = true;
	}

	public void Nagged()
	{
		nagsSinceLastMenu++;
		nagsThisSession++;
		
	}

	public void NagAgain()
	{
		// When no ad is showing and no back screen is up, the coroutine reaches Nag synchronously
		// inside this StartCoroutine call.
		StartCoroutine(Co_NagAgain());
	}
	public IEnumerator Co_NagAgain()
	{
		while( RewardAds.Instance != null && RewardAds.Instance.isShowing )
		{
			if( !showedWaitingMessage2 )
			{
				showedWaitingMessage2=true;
				Debug.Log("Waiting for reward ads 2");
			}

			yield return new WaitForEndOfFrame();
		}

		// A game in progress ends the chain without setting doneNagging.
		if( GameState.anyInGame )
			yield break;

		while( GameState.isBackscreen )
		{
			yield return new WaitForEndOfFrame();			
		}
		Nag();
	}


	/// <summary>
	/// Counts the acceptance, logs the running total and starts the special mission, which ends the
	/// chain.
	/// </summary>
	public void Callback_BonusMission()
	{
		SaveDataManager.Instance.playerAnalytics.bonusMisisonNagsAccepted++;
		GoogleAnalytics.Instance.LogEvent("Bonus Missions","Accepted Nag",SaveDataManager.Instance.playerAnalytics.bonusMisisonNagsAccepted  + "", SaveDataManager.Instance.playerAnalytics.bonusMisisonNagsAccepted );

		LevelManager.Instance.StartSpecialMission();
		doneNagging = true;
	}

	public void Callback_Login()
	{

		// Closes every open popup before opening the login popup, whose callback does nothing.
		PopupManager.Instance.CloseAllPopups(null); 

		PopupManager.Instance.ShowPopup_Login( Callback_Null);
	}
	public void Callback_Login_Closed()
	{

	}

	public void Callback_Null()
	{}

	/// <summary>
	/// These open a menu panel without calling NagAgain, so choosing one ends the chain.
	/// </summary>
	public void OpenChallenges()
	{
		MenuManager.Instance.SetPanel( MenuPanel.PANEL_CHALLENGE );
	}
	
	public void OpenInventory()
	{
		MenuManager.Instance.SetPanel( MenuPanel.PANEL_INVENTORY );
	}

	
	public void OpenShop()
	{
		MenuManager.Instance.SetPanel( MenuPanel.PANEL_SHOP );		
	}

	public void NullReturnFunction()
	{
	
	}

	public void AceOfBaseFunction()
	{
		UnityEngine.Application.OpenURL("https://www.youtube.com/watch?v=iqu132vTl5Y");			
	}

	public void NoAceOfBassFunction()
	{
	}

}
