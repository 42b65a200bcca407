/*
 * Drives a pop-up panel with a primary and a secondary weapon slot, each with a name, an icon,
 * highlight tweens and a WeaponList picker. UpdateLabels animates the highlights when the active
 * slot in WeaponDetails changes and, when asked, reloads the names and icons from WeapSelect or
 * the stored prefabs. SelectedWeapon toggles the chosen slot's picker and, once both pickers are
 * closed, writes the chosen weapon into WeaponDetails and equips it through WeapSelect. Which
 * picker is open is tracked in primaryListActive and secondaryListActive.
 */
using UnityEngine;

public class WeaponTypeWidget : BasicSpringWidget
{
	[Header("Public Members")]
	public UISprite primarySprite;

	public UILabel primaryName;

	public TweenAlpha primaryAlphaTweener;

	public TweenScale primaryScaleTweener;

	public WeaponList primaryWeaponList;

	/// <summary>
	/// True while SelectedWeapon has started the primary picker, so the next selection of slot 0
	/// closes it instead of opening it.
	/// </summary>
	public bool primaryListActive = false;

	public UISprite secondarySprite;

	public UILabel secondaryName;

	public TweenAlpha secondaryAlphaTweener;

	public TweenScale secondaryScaleTweener;

	public WeaponList secondaryWeaponList;

	public bool secondaryListActive = false;

	[Header("Debug (ReadOnly)")]
	public int lastSelectedID = -1;

	/// <summary>
	/// Makes the first UpdateLabels call set the tweens of both slots, whatever lastSelectedID
	/// holds.
	/// </summary>
	public bool isFirstUpdate = true;

	public void Awake()
	{
		// Both pickers start stopped, which matches the ListActive flags starting false.
		if (primaryWeaponList != null)
		{
			primaryWeaponList.ManualStop(false);
		}
		if (secondaryWeaponList != null)
		{
			secondaryWeaponList.ManualStop(false);
		}
	}

	public override void SetState(BasicSpringWidget.PopState inState)
	{
		base.SetState(inState);
		// Only the moving states play a sound; the settled states add nothing to the base
		// handling.
		switch (inState)
		{
		case BasicSpringWidget.PopState.down:
			break;
		case BasicSpringWidget.PopState.poppingUp:
			SoundManager.Instance.PlaySound(SoundID.assrifle_empty);
			break;
		case BasicSpringWidget.PopState.up:
			break;
		case BasicSpringWidget.PopState.poppingDown:
			SoundManager.Instance.PlaySound(SoundID.assrifle_empty);
			break;
		}
	}

	public void UpdateLabels(bool inDirty = false)
	{
		int activeWeaponSlot = WeaponDetails.Instance.activeWeaponSlot;
		// Slot 0 has just become active, or this is the first call, so its highlight plays
		// forward. With lastSelectedID 1 and slot 0 now active, this block and the slot 1 reverse
		// block run, and the other two are skipped.
		if (activeWeaponSlot == 0 && (lastSelectedID != 0 || isFirstUpdate))
		{
			primaryAlphaTweener.Play(true);
			primaryAlphaTweener.ResetToBeginning();
			primaryScaleTweener.Play(true);
			primaryScaleTweener.ResetToBeginning();
		}
		// Slot 0 has just lost focus, so its tweens play in reverse.
		if (activeWeaponSlot != 0 && (lastSelectedID == 0 || isFirstUpdate))
		{
			primaryAlphaTweener.Play(false);
			primaryAlphaTweener.ResetToBeginning();
			primaryScaleTweener.Play(false);
			primaryScaleTweener.ResetToBeginning();
		}
		if (activeWeaponSlot == 1 && (lastSelectedID != 1 || isFirstUpdate))
		{
			secondaryAlphaTweener.Play(true);
			secondaryAlphaTweener.ResetToBeginning();
			secondaryScaleTweener.Play(true);
			secondaryScaleTweener.ResetToBeginning();
		}
		if (activeWeaponSlot != 1 && (lastSelectedID == 1 || isFirstUpdate))
		{
			secondaryAlphaTweener.Play(false);
			secondaryAlphaTweener.ResetToBeginning();
			secondaryScaleTweener.Play(false);
			secondaryScaleTweener.ResetToBeginning();
		}
		// State is recorded after the tweens, so repeated calls with an unchanged slot leave them
		// alone.
		isFirstUpdate = false;
		lastSelectedID = activeWeaponSlot;
		if (inDirty)
		{
			// The slot being edited shows WeapSelect's current weapon, which may be an unsaved
			// choice; the other slot shows the prefab stored for it.
			Weapon primaryWeapon = ((WeapSelect.Instance.activeSlot == 0) ? WeapSelect.Instance.currentWeapon : WeaponDetails.Instance.activeWeaponPrefab(0));
			primaryName.text = primaryWeapon.myName;
			primarySprite.spriteName = IconEnumExtensions.spriteName(primaryWeapon.myWeaponType.GetMyIcon());
			Weapon secondaryWeapon = ((WeapSelect.Instance.activeSlot == 1) ? WeapSelect.Instance.currentWeapon : WeaponDetails.Instance.activeWeaponPrefab(1));
			secondaryName.text = secondaryWeapon.myName;
			secondarySprite.spriteName = IconEnumExtensions.spriteName(secondaryWeapon.myWeaponType.GetMyIcon());
		}
		// Outside weapon selection, no picker is left open.
		if (WeapSelect.Instance.currentState != WeapSelect.State.selectingWeapons)
		{
			DisableListsNoCallback();
		}
	}

	public void DisableListsNoCallback()
	{
		if (primaryWeaponList != null)
		{
			primaryWeaponList.ManualStop(false);
		}
		if (secondaryWeaponList != null)
		{
			secondaryWeaponList.ManualStop(false);
		}
		// Clearing both flags means the next SelectedWeapon call on either slot opens its picker
		// again.
		primaryListActive = false;
		secondaryListActive = false;
	}

	/// <summary>
	/// Runs SelectedWeapon on the active slot, then equips the weapon stored for the active slot,
	/// so WeapSelect ends on the stored weapon instead of an unsaved choice.
	/// </summary>
	public void UserHitBack()
	{
		SelectedWeapon(WeapSelect.Instance.activeSlot);
		WeapSelect.Instance.SetGun(WeaponDetails.Instance.GetActiveWeaponString(), true);
	}

	public void SelectWeaponClicked()
	{
		SelectedWeapon(WeapSelect.Instance.activeSlot);
	}

	/// <summary>
	/// Each call toggles the picker for inSlot, closing the other slot's picker first, and makes
	/// inSlot the active slot in both WeapSelect and WeaponDetails.
	/// </summary>
	public void SelectedWeapon(int inSlot)
	{
		if (inSlot == 0)
		{
			if (secondaryListActive)
			{
				secondaryWeaponList.ManualStop(false);
				secondaryListActive = false;
			}
			if (primaryListActive)
			{
				primaryWeaponList.ManualStop(false);
				primaryListActive = false;
			}
			else
			{
				primaryWeaponList.ManualStart(this);
				primaryListActive = true;
			}
			WeapSelect.Instance.activeSlot = 0;
			WeaponDetails.Instance.activeWeaponSlot = 0;
		}
		if (inSlot == 1)
		{
			if (primaryListActive)
			{
				primaryWeaponList.ManualStop(false);
				primaryListActive = false;
			}
			if (secondaryListActive)
			{
				secondaryWeaponList.ManualStop(false);
				secondaryListActive = false;
			}
			else
			{
				secondaryWeaponList.ManualStart(this);
				secondaryListActive = true;
			}
			WeapSelect.Instance.activeSlot = 1;
			WeaponDetails.Instance.activeWeaponSlot = 1;
		}
		// Nothing is saved while a picker is open; the weapon is applied only on the call that
		// closes the picker.
		if (secondaryListActive || primaryListActive)
		{
			return;
		}
		// Choosing a weapon already held in the other slot swaps the two stored strings, so one
		// weapon never fills both slots. With primary A, secondary B and slot 0 choosing B, the
		// swap gives B and A, and the write below sets slot 0 to B again.
		if (WeapSelect.Instance.currentWeapon.isOwned)
		{
			string primaryWeaponString = WeaponDetails.Instance.GetActiveWeaponString(0);
			string secondaryWeaponString = WeaponDetails.Instance.GetActiveWeaponString(1);
			if (WeapSelect.Instance.activeSlot == 0 && WeapSelect.Instance.currentWeapon.myPayload == secondaryWeaponString)
			{
				WeaponDetails.Instance.SetWeaponString(0, secondaryWeaponString);
				WeaponDetails.Instance.SetWeaponString(1, primaryWeaponString);
			}
			if (WeapSelect.Instance.activeSlot == 1 && WeapSelect.Instance.currentWeapon.myPayload == primaryWeaponString)
			{
				WeaponDetails.Instance.SetWeaponString(0, secondaryWeaponString);
				WeaponDetails.Instance.SetWeaponString(1, primaryWeaponString);
			}
		}
		// An owned weapon is stored in the active slot and equipped from the stored prefab; an
		// unowned one is only equipped for display and never stored.
		if (WeapSelect.Instance.currentWeapon.isOwned)
		{
			WeaponDetails.Instance.SetWeaponString(WeapSelect.Instance.activeSlot, WeapSelect.Instance.currentWeapon.myPayload);
			WeapSelect.Instance.SetGun(WeaponDetails.Instance.activeWeaponPrefab().myPayload, true);
		}
		else
		{
			WeapSelect.Instance.SetGun(WeapSelect.Instance.currentWeapon.myPayload, true);
		}
	}
}
