/*
 * Shows one upgrade type of the current weapon as a button with a title, a star row for its tier
 * and an icon. Refresh sets all of these, and when flash is set it starts a coroutine that
 * alternates the stars between the actual tier and a preview tier until the next Refresh stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponUpgradeButton : MonoBehaviour
{
	[Header("Public Members")]
	public UILabel titleLabel;

	public UILabel starLabel;

	public UIWidget mainWidget;

	public UIWidget highlightWidget;

	public List<UIWidget> mySprites;

	public bool isMainMenuButton = false;

	[Header("Debug (ReadOnly)")]
	public UpgradeType myType;

	public Coroutine flashRoutine = null;

	public void OnClick()
	{
		if (!PopupManager.cancelClicks)
		{
			// Clicks are ignored while PopupManager.cancelClicks is set.
			WeapSelect.Instance.SetFocus(myType, !isMainMenuButton);
			SoundManager.Instance.PlaySound(SoundID.assrifle_empty);
		}
	}

	public void Refresh(UpgradeType inType, UpgradeType focusedType, int actualTier, int shownTier, int maxTiers, bool flash)
	{
		myType = inType;
		// The highlight shows only when this type is the focused one and WeapSelect is in focused
		// mode.
		bool active = inType == focusedType && WeapSelect.Instance.isFocused;
		highlightWidget.gameObject.SetActive(active);
		titleLabel.text = WeapSelect.Instance.currentWeapon.UpgradeForType(inType).upgradeName;
		starLabel.text = GenerateString(actualTier, maxTiers);
		for (int i = 0; i < mySprites.Count; i++)
		{
			// mySprites is indexed by the UpgradeType value; only the matching icon stays visible.
			mySprites[i].gameObject.SetActive(i == (int)inType);
		}
		if (flashRoutine != null)
		{
			StopCoroutine(flashRoutine);
		}
		if (flash)
		{
			if (flashRoutine != null)
			{
				StopCoroutine(flashRoutine);
			}
			flashRoutine = StartCoroutine(Co_Flash(actualTier, shownTier, maxTiers));
		}
	}

	public string GenerateString(int shownTier, int maxTiers)
	{
		string stars = string.Empty;
		// Tiers count from zero: shownTier 1 with maxTiers 3 gives two lit stars and one unlit
		// star, and -1 gives all unlit.
		for (int i = 0; i < maxTiers; i++)
		{
			if (i <= shownTier)
			{
				stars += ":star_lit:";
			}
			else
			{
				stars += ":star_unlit:";
			}
		}
		return stars;
	}

	public IEnumerator Co_Flash(int actualtier, int previewTier, int maxTiers)
	{
		// Starts on the preview when it differs from the actual tier, then toggles every 0.4 s of
		// real time, unaffected by timeScale, until the coroutine is stopped.
		bool previewState = !(previewTier == actualtier);
		while (true)
		{
			starLabel.text = GenerateString((previewState ? previewTier : actualtier), maxTiers);
			previewState = !previewState;
			yield return new WaitForSecondsRealtime(0.4f);
		}
	}
}
