/*
 * Shows one weapon stat row in the weapon select UI: title, value, highlighted difference, stat
 * icon and progress bar. Refresh reads actual and preview values from the weapon and fills the
 * labels. It highlights the row when neither value meets the pending minimum and dims the row when
 * the focused upgrade type doesn't affect this stat. It also starts a tween and a width slide when
 * the wide state changes. Update then eases the bar toward the fraction of upgraded tiers, but
 * only after a Refresh has cached a weapon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StatLabel : MonoBehaviour
{
	/// <summary>
	/// Names for the differenceOnly argument of formatValue.
	/// </summary>
	public const bool FORMAT_FULL = false;
	public const bool FORMAT_DIFFERENCE = true;

	[Header("Public Members")]
	public bool isFirstRun = true;

	public UIWidget mainWidget;
	public UILabel lbl_Title;
	public UILabel lbl_Value;
	public UISprite spr_Arrow;
	public UILabel lbl_AddedValue;
	public List<UIWidget> mySprites;
	public UIWidget highlightWidget;
	public UIWidget bottom_focused;
	public UIWidget bottom_unfocused;
	public UIWidget valueLabelSmallTarget;
	public UIWidget valueLabelLargeTarget;
	public UIProgressBar progressBar;
	public WeaponStat mystat;
	public bool lastWeaponSelectFocusedOnMyStat;
	public bool lastAffected;
	public bool lastGreaterThanCurrent;
	public bool lastShowWide;
	private Weapon cachedWeapon;

	[ContextMenu("Editor Test")]
	public void EditorTest()
	{
		Refresh(WeapSelect.Instance.currentWeapon, true, false );
	}


	/// <summary>
	/// Without a weapon only the stat is stored, and Update stays idle until Refresh runs.
	/// </summary>
	public void Init (WeaponStat instat, Weapon inWeapon = null)
	{
		mystat = instat;	
		if (inWeapon != null) {
			Refresh (inWeapon, false, false);	
		}	
	}

	public void Update()
	{	
		if( WeapSelect.Instance != null && cachedWeapon != null )
		{	
			bool focused = WeapSelect.Instance.isFocused;
			bool affected = UpgradeTypeExtensions.AffectsStat(WeapSelect.Instance.focusType, mystat);
			float targetAlpha = 0f;
			// The bar is shown unless an upgrade type is focused that does not affect this stat.
			if( focused == false || (focused && affected == true) )
			{
				targetAlpha = 1f;
			}

			if( progressBar.alpha != targetAlpha )
			{
				progressBar.alpha = targetAlpha;
			}
			
			float weaponTiers = cachedWeapon.GetUpgradedTiersForStat(mystat, StatType.PREVIEW, false);
			float weaponTierMaxes = cachedWeapon.GetMaxTiersForStat(mystat);
			// For example 2 upgraded tiers out of 5 gives 0.4.
			float targetValue = weaponTiers / weaponTierMaxes;
			// Closes a share of the remaining gap each frame equal to deltaTime times 6, about 10%
			// per frame at 60 fps.
			progressBar.value += (targetValue - progressBar.value) * Time.deltaTime * 6f;

		}
		
	}

	public void Refresh (Weapon inWeapon, bool inFocus, bool showMaxValue = false)
	{
		for (int i = 0; i < mySprites.Count; i++) {
			// mySprites is indexed by the stat's enum value, and only that icon is shown.
			mySprites [i].gameObject.SetActive (i == (int)mystat);	
		}	
		
		cachedWeapon = inWeapon;
		// While weapons are being chosen, maxed values are shown whatever the caller passed.
		if( WeapSelect.Instance.currentState == WeapSelect.State.selectingWeapons )
		{
			showMaxValue = true;
		}

		float actualValue = inWeapon.ValueForStat (mystat, showMaxValue ? StatType.MAXED : StatType.ACTUAL );
		float previewValue = inWeapon.ValueForStat (mystat, showMaxValue ? StatType.MAXED : StatType.PREVIEW );
		
		bool affected = UpgradeTypeExtensions.AffectsStat(WeapSelect.Instance.focusType, mystat);
		bool valueGreaterThanCurrent = UpgradeTypeExtensions.AffectsStat(WeapSelect.Instance.focusType, mystat) && previewValue > actualValue; 
		
		lbl_Title.text = WeaponStatExtensions.GetDescription (mystat);
		lbl_Value.text = this.formatValue (inWeapon, actualValue, previewValue, FORMAT_FULL);
		lbl_AddedValue.text = this.formatValue (inWeapon, actualValue, previewValue, FORMAT_DIFFERENCE);
		
		// The highlight shows only when pending minimum stats exist and both the actual and
		// preview values fall below this stat's minimum.
		if(WeapSelect.pendingMinStats != null)
		{	
			if (actualValue >= WeapSelect.pendingMinStats.ValueForStat (mystat)) {
				highlightWidget.gameObject.SetActive (false);	
			} else if (previewValue >= WeapSelect.pendingMinStats.ValueForStat (mystat)) {
				highlightWidget.gameObject.SetActive (false);	
			} else {
				highlightWidget.gameObject.SetActive (true);	
			}
		}
		else
		{	
			highlightWidget.gameObject.SetActive (false);
		}


		if( inFocus == false )
		{
			mainWidget.alpha = 1f;
		}
		else if( affected == true )
		{
			mainWidget.alpha = 1f;
		}
		else
		{
			mainWidget.alpha = 0.2f;
		}

		bool showWide = inFocus && valueGreaterThanCurrent;
		// The layout animates when the focus flag and the wide state both changed, when affected
		// changed, or on the first run.
		bool reformat = lastWeaponSelectFocusedOnMyStat != inFocus && showWide != this.lastShowWide;
		if( lastAffected != affected )
		{
			reformat = true;
		}

		// Coroutines can't start on an inactive object, so the animation is skipped then and
		// isFirstRun stays true for the next active refresh.
		if (gameObject.activeInHierarchy) {
			if(isFirstRun || reformat)
			{
				isFirstRun = false;
				if(showWide)
				{
					// bottom_focused needs a TweenAlpha component.
					bottom_focused.GetComponent<TweenAlpha>().PlayForward();
					bottom_focused.GetComponent<TweenAlpha>().ResetToBeginning();
					StartCoroutine(Co_SlideLabel(true));
				}
				else
				{
					bottom_focused.GetComponent<TweenAlpha>().PlayReverse();
					bottom_focused.GetComponent<TweenAlpha>().ResetToBeginning();
					StartCoroutine(Co_SlideLabel(false));
				}
			}
		}

		// Saved for the change checks on the next Refresh.
		this.lastWeaponSelectFocusedOnMyStat = inFocus;
		this.lastAffected = affected;
		this.lastGreaterThanCurrent = valueGreaterThanCurrent;
		this.lastShowWide = showWide;
	}

	/// <summary>
	/// Over 0.28 s of unscaled time, lerps the value label's width between the two target widths,
	/// which are read each frame; true goes from the large target toward the small one, and false
	/// goes the other way.
	/// </summary>
	public IEnumerator Co_SlideLabel(bool wide)
	{
		float startTime = Time.unscaledTime;
		float transitionTime = 0.28f;
		System.Func<float> timePassed = () => Time.unscaledTime - startTime;
		System.Func<float> smallLabelWidth = () => valueLabelSmallTarget.width;
		System.Func<float> wideLabelWidth = () => valueLabelLargeTarget.width;
		float actualWidth = lbl_Value.width;

		while(timePassed() < transitionTime)
		{	
			float timeFraction = Mathf.Clamp01(timePassed() / transitionTime);
			
			float outWidth = 0f;
			if( wide )
			{
				outWidth = Mathf.Lerp(wideLabelWidth(), smallLabelWidth(), timeFraction);
			}
			else
			{
				outWidth = Mathf.Lerp(smallLabelWidth(), wideLabelWidth(), timeFraction);
			}
		
			lbl_Value.width = (int)outWidth;
			yield return new WaitForEndOfFrame();
		}
	}


	/// <summary>
	/// With differenceOnly, preview minus actual is formatted instead of preview; for example
	/// stability going from 0.5 to 0.7 shows 0.2 × 10 = "2".
	/// </summary>
	public string formatValue (Weapon inWeapon, float inActualValue, float inPreviewValue, bool differenceOnly)
	{
		bool valueIncreased = inPreviewValue > inActualValue;
		float targetValue = inPreviewValue;
		if(differenceOnly == true)
		{
			targetValue = inPreviewValue - inActualValue;
		}

		string retVal = targetValue.ToString("0.0");

		switch(mystat)
		{
		default:
			retVal = targetValue.ToString("0.0");
			break;

		case WeaponStat.chamberSize:
			retVal = targetValue.ToString("0");
			break;

		case WeaponStat.maxZoom:
			retVal = targetValue.ToString("0.0");
			break;

		case WeaponStat.stability:
			retVal = (targetValue * 10f).ToString("0");
			break;

		case WeaponStat.range:
			// The cast drops the fraction, so 12.9 shows as "12".
			retVal = ((int)targetValue).ToString (); 
			break;

		case WeaponStat.damage:
			retVal = ( (int)targetValue).ToString (); 
			break;

		case WeaponStat.speed:
			retVal = (targetValue * 10f).ToString("0");
			break;

		case WeaponStat.noise:
			retVal = (targetValue * 10f).ToString("0");
			break;
			
		case WeaponStat.NOTHING:
			// NOTHING keeps the "0.0" text made before the switch.
			break;
		}
		
		
		// Any increase is wrapped in the label's color markup, in both full and difference modes.
		return valueIncreased ? "[FF6600]" + retVal + "[-]" : retVal.ToString();
	}	

	public void OnClick ()
	{	
		WeapSelect.Instance.SetFocusByStat (mystat);
	}
}
