/*
 * List row that holds its weapon and passes itself to the list's callback when clicked, unless
 * PopupManager is blocking clicks; SetFocused shows or hides its selection widget.
 */
using UnityEngine;

public class WeaponListButton : MonoBehaviour {
	public UIWidget 		myWidget;
	public UILabel 			myTitle;
	public UILabel 			myInfo;
	public UISprite 		myIcon;
	public UIProgressBar 	myProgress;

	public TweenAlpha 		selectionTweener;
	public TweenColor 		selectionTweener2;
	public CallbackFunction myCallback;
	public UISprite ownedSprite;
	public Weapon myCachedWeapon;
	public UIWidget mySelection;
	public UIWidget myBackground;
	public UITexture myTexture;

	bool isHighlighted;

    public void OnClick(){
        if(!PopupManager.cancelClicks){
			myCallback(this);
            SoundManager.Instance.PlaySound(SoundID.buttonPressed);
        }
	}

	public delegate void CallbackFunction(WeaponListButton inButton);

	public void SetFocused(bool inVal){

        mySelection.alpha = inVal ? 1 : 0;

		if(inVal != isHighlighted){
		}
		isHighlighted = inVal;
	}

}
