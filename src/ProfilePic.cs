/*
 * Shows the social platform user's avatar and name, cached in PlayerPrefs so they appear before
 * the platform responds. OnEnable loads the avatar, decrypted through SimpleSerial, and the cached
 * name until a live image has been set. Once the platform's user image exists, Update shows it and
 * stores it encrypted along with the name. It then keeps the name label current and hides the
 * login button once the user is authenticated.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Text;

public class ProfilePic : MonoBehaviour
{
	#region Classes

	#endregion

	#region Members
	[Header("Public Members")]
	public UILabel nameLabel;
	public UIWidget loginButton;
	static public LoginModule lastActive;
	public UITexture playerAvatar;

	[Header("Debug (ReadOnly)")]
	public bool setDownloadedImage = false;
	#endregion

	public void OnEnable()
	{

		if( !setDownloadedImage )
		{
			string cachedAvatar = PlayerPrefs.GetString("cached_avatar",string.Empty);
			if (cachedAvatar != string.Empty)
			{
				Texture2D secretImage = SimpleSerial.DecryptTexture2D(cachedAvatar);
				if(secretImage != null) 
				{
					playerAvatar.mainTexture = secretImage;
				}
			}
			string cachedName = PlayerPrefs.GetString("cached_name",string.Empty);
			if( cachedName != null && nameLabel != null )
			{
				nameLabel.text = cachedName;
			}
		}

	}
	public void Update()
	{
		// Runs only once, because setDownloadedImage then blocks both this branch and the cache
		// load in OnEnable.
		if( !setDownloadedImage && Social.Active != null && Social.Active.localUser != null && Social.Active.localUser.image != null)
		{
			setDownloadedImage = true;
			playerAvatar.mainTexture = Social.Active.localUser.image;

			
			string secretFormat = SimpleSerial.EncryptTexture2D(playerAvatar.mainTexture as Texture2D);
			PlayerPrefs.SetString ("cached_avatar", secretFormat);
			PlayerPrefs.SetString ("cached_name", Social.Active.localUser.userName);
			PlayerPrefs.Save();

			if( nameLabel != null )
				nameLabel.text = Social.Active.localUser.userName;
		}

		if( Social.Active != null && Social.Active.localUser != null && Social.Active.localUser.userName != string.Empty && nameLabel != null )
			nameLabel.text = Social.Active.localUser.userName;

		
		if( Social.Active != null && Social.Active.localUser.authenticated && loginButton != null )
			loginButton.gameObject.SetActive(false);
	}
}
