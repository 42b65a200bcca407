/*
 * A button that cycles through its subPanels while a reward ad is ready and offers a reward video
 * when clicked. OnEnable runs Invoked_Update every 2.2 seconds after a 1 second delay, and each
 * call advances one sub-panel if the placement is available. A click is ignored while popups
 * cancel clicks or an ad is showing. Otherwise it goes to the win/lose panel's double-loot offer
 * after a win or loss, or to this button's own popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardAdButton : MonoBehaviour {
	public UIWidget mainWidget=null;
	public UIWidget disabledWidget=null;
	
	public AdPlacements myplacement = AdPlacements.none;
	
	[Header("Public Members")]
	public float duration = 3f;
	
	public List<UIWidget> subPanels = new List<UIWidget>();
	
	[Header("Debug (ReadOnly)")]
	public int panelState = 0;
	
	public float panelStartTimeStamp = 0f;
	
	public void Awake()
	{
		SetState(0);
	}
	public void OnEnable()
	{
		InvokeRepeating( "Invoked_Update", 1f, 2.2f );
	}
	public void OnDisable()
	{
		CancelInvoke();
	}

	public void IncState()
	{
		SetState( panelState + 1);
	}
	
	/// <summary>
	/// States past the end wrap to 0, so with three sub-panels IncState goes 0, 1, 2, 0. A negative
	/// state hides every sub-panel, shows disabledWidget and halves mainWidget's alpha.
	/// </summary>
	public void SetState( int inState )
	{
		panelState = inState;
		if( panelState >= subPanels.Count )
		{
			panelState = 0;
		}
		
		for( int n=0;n<subPanels.Count;n++ )
		{
			subPanels[n].gameObject.SetActive( n == panelState );
		}
		
		disabledWidget.gameObject.SetActive(panelState < 0);
		mainWidget.alpha = panelState < 0 ? 0.5f :  1f;
		
		panelStartTimeStamp = Time.unscaledTime;

		
	}
	public void Invoked_Update()
	{
		if( RewardAds.Instance.isAvailable(myplacement) )
		{
			
			float timePassed = Time.unscaledTime - panelStartTimeStamp;
			
			
			float t = Mathf.Clamp01(  timePassed /duration);

					IncState();
		}



	}





	public void OnClick()
	{
		if( PopupManager.cancelClicks  )
			return;
		
		if( RewardAds.Instance == null )
			return;
		
		if( RewardAds.Instance.isShowing )
			return;
		
		SoundManager.Instance.PlaySound(SoundID.buttonPressed);

		if( GameState.isWonOrFailed )
		{
			WinLosePanel.Instance.AskAboutDoubleLoot();
		}
		else
		{
			AskAboutDoubleLoot();
		}
	}
	
	public void AskAboutDoubleLoot()
	{
		
		PopupManager.ShowGenericPopup( 
		                              "Freebies!"
		                              
		                              , "Watch a short video to recieve a free reward?"
		                              
		                              , true
		                              ,CB_DoWatch
		                              , true
		                              ,CB_DontWatch
		                              , true
		                              ,CB_DontWatch
		                              ,Icon.none
		                              , Icon.monitor, PopupEyeCandy.none);
	}
	public void CB_DoWatch()
	{
		
		
		// The double-loot placement goes through WinLosePanel. Other placements show the ad here
		// and grant generated rewards on success.
		if( myplacement == AdPlacements.doubleloot )
		{
			WinLosePanel.Instance.Callback_Do_Watch_Adverts();
			
		}
		else
		{
			RewardAds.Instance.ShowRewardAd( myplacement, PositiveCallback);
		}
		
	}
	public void CB_DontWatch()
	{
		
	}

	
	
	public void PositiveCallback()
	{
		
		
		
		
		List<Augment> rewards = InventoryManager.Instance.GenerateAdrewards( true );
		PopupManager.Instance.ShowPopup_GenericClaim( rewards ,"Ka-Ching!" , string.Empty, "Thanks, enjoy your loot!" );
	}
}
