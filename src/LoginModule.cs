/*
 * Handles the sign-in UI. Enabling stores the instance in a static so outside code can reach the
 * latest module, and LoginClicked starts sign-in through GooglePlayManager. OnManagerLoggedIn and
 * OnManagerLoginFailed are the success and failure handlers, and each closes open popups before
 * showing its result. The first success ever grants 10 gold, guarded by a flag in the player
 * analytics save data. Every button on the failure popup reopens the login popup so the player can
 * retry.
 */
using UnityEngine;

public class LoginModule : MonoBehaviour{
	/// <summary>
	/// Set on enable and not cleared on disable, so it can point at a disabled module.
	/// </summary>
	public static LoginModule lastActive;

	public void OnEnable(){
		lastActive = this;
	}
	public void LoginClicked(){
		Debug.Log ("Handling login... ");
		GooglePlayManager.Instance.SignIn ();
	}
	/// <summary>
	/// Shows the local user's image and name in a popup.
	/// </summary>
	public void TestButtonClicked(){
		PopupManager.Instance.CloseAllPopups (null);
		PopupManager.ShowGenericPopup ("Logged In "+ UnityEngine.Social.localUser.image,
		                              UnityEngine.Social.localUser.userName,
		                              true, Callback_Null,
		                              false, Callback_Null,
		                              false, Callback_Null,
		                              Icon.none,
		                              Icon.none,
		                              PopupEyeCandy.none);
	}

	public void OnManagerLoggedIn(){
		// The flag is set before the gold is added, so the 10-gold reward is granted only once.
		if (!SaveDataManager.Instance.playerAnalytics.hasEverSignedIntoGooglePlay){
			SaveDataManager.Instance.playerAnalytics.hasEverSignedIntoGooglePlay = true;
			Stats.AddGold (10, true);
		}
		PopupManager.Instance.CloseAllPopups (null);
		PopupManager.ShowGenericPopup ("Logged In - " + UnityEngine.Social.localUser.state,
		                              "Hi, "+UnityEngine.Social.localUser.userName,
		                              true, Callback_Null,
		                              false, Callback_Null,
		                              false, Callback_Null,
		                              Icon.none,
		                              Icon.none,
		                              PopupEyeCandy.none);
	}
	public void OnManagerLoginFailed(){
		PopupManager.Instance.CloseAllPopups (null);
		PopupManager.ShowGenericPopup ("Couldn't log in!",
		                               "Double check your internet connection!",
		                               true, Callback_ReshowLogin,
		                               false, Callback_ReshowLogin,
		                               false, Callback_ReshowLogin,
		                               Icon.none,
		                               Icon.none,
		                               PopupEyeCandy.none);
	}
	public void Callback_ReshowLogin(){
		PopupManager.Instance.ShowPopup_Login (Callback_Null);
	}
	public void Callback_Null(){
	}
}
