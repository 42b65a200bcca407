/*
 * Builds a scrolling list of all weapons, grouped by WeaponType under headers, plus a side column
 * with one StatLabel per WeaponStat, by cloning template objects placed in the scene. ManualStart
 * waits two frames in ShowFirst, spawns the clones once per instance, then clicks the button for
 * this slot's active weapon. Clicking a weapon sets it in WeapSelect, highlights its row,
 * refreshes this list and the parent widget, and shows either a select button or preview and buy
 * buttons depending on ownership.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeaponList : MonoBehaviour {
	[Header("Public Members")]
	public WeaponListButton defaultButton;
	public WeaponListHeader defaultHeader;
	public StatLabel defaultStatlabel;
	public UIScrollView scrollView;
	public UIWidget selectButton;
	public UIWidget previewButton;
	public UIWidget buyButton;
	public UILabel buyButtonLabel;
	public UILabel upgradesLabel;
	/// <summary>
	/// Weapon slot whose active weapon is centred and selected when the list opens.
	/// </summary>
	public int mySlot;
	public UIWidget sidePanel;

	public StatLabel testLabel;
	
	[Header("Debug (ReadOnly)")]
	public bool hasSpawnedButtons;
	public bool hasSpawnedSideLabels;
	public List<WeaponListHeader> spawnedHeaders = new List<WeaponListHeader>();
	public List<WeaponListButton> spawnedButtons = new List<WeaponListButton>();
	public List<StatLabel> spawnedLabels = new List<StatLabel>();
	public WeaponTypeWidget cachedParentWidget;



	public int currentSlot{get{ return WeaponDetails.Instance.activeWeaponSlot;}}


	[ContextMenu("ManualStart")]
	public void ManualStart(WeaponTypeWidget inParentWidget){
		cachedParentWidget = inParentWidget;
		gameObject.SetActive(true);
		// The side panel stays hidden until a weapon is clicked.
		sidePanel.gameObject.SetActive(false);

		StartCoroutine(ShowFirst());
	}
	
	/// <summary>
	/// The spawn flags stop a reopened list from cloning a second set of rows and labels. Every
	/// button whose payload matches the slot's active weapon string is clicked.
	/// </summary>
	public IEnumerator ShowFirst(){
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		if(!hasSpawnedButtons){ 
			hasSpawnedButtons = true;
			SpawnButtons();
		}	
		if(!hasSpawnedSideLabels){
			hasSpawnedSideLabels = true;
			SpawnSideLabels(); 
		}
		UpdateLabels();

		foreach(WeaponListButton button in spawnedButtons){
			if(button.myCachedWeapon.myPayload == WeaponDetails.Instance.GetActiveWeaponString(mySlot)){
				WeaponClicked(button);	
			}
		}

	}

	public void ManualStop(bool instant = false){
		gameObject.SetActive(false);
	}

	public void SpawnSideLabels(){
		int ySpacing = 8;
		float yPos = -ySpacing;

		// Labels stack downward from -8, each moving the cursor by the 8 spacing plus its own
		// height; a label 20 high leaves the next one at -36.
		System.Action<WeaponStat> SpawnLabel = delegate(WeaponStat inStat) {
			StatLabel thisLabel = (StatLabel)Instantiate(defaultStatlabel);
			thisLabel.transform.parent = defaultStatlabel.transform.parent;
			thisLabel.transform.localPosition = new Vector3(defaultStatlabel.transform.localPosition.x, yPos, defaultStatlabel.transform.localPosition.z);
			thisLabel.transform.localScale = defaultStatlabel.transform.localScale;
			thisLabel.transform.localEulerAngles = defaultStatlabel.transform.localEulerAngles;
			thisLabel.mystat = inStat;
			yPos -= ySpacing;
			yPos -= thisLabel.mainWidget.height;
			spawnedLabels.Add(thisLabel);
		};

		// One label for every WeaponStat value below the NOTHING sentinel, in enum order.
		for(int i = 0; i < (int)WeaponStat.NOTHING; i++){
			WeaponStat thisStat = (WeaponStat)i;
			SpawnLabel(thisStat);
		}
	
		// The template is hidden after cloning so only the spawned copies show.
		defaultStatlabel.gameObject.SetActive(false);
	}

	public void UpdateLabels(){
		foreach(StatLabel stats in spawnedLabels){
			stats.Refresh(WeapSelect.Instance.currentWeapon, false);
		}
		foreach(WeaponListButton but in spawnedButtons){
			but.ownedSprite.gameObject.SetActive(!but.myCachedWeapon.isOwned);
			but.myProgress.value = but.myCachedWeapon.GetUpgradeProgress();
			but.myTexture.mainTexture = but.myCachedWeapon.myTexture;
		}
	}

	/// <summary>
	/// Walks each WeaponType in enum order, placing a header and then its weapons down one column,
	/// with yPos as the running cursor.
	/// </summary>
	public void SpawnButtons(){
		WeaponType lastType = WeaponType.COUNT;
		int wCount = (int)WeaponType.COUNT;
		int ySpacing = 8;
		float yPos = -ySpacing;

		// A header adds 16 of space above itself and 8 below. Its vertical line spans the type's
		// buttons minus half a button: 3 buttons 40 high give (int)(2.5 × 48) + 8 = 128.
		System.Action<WeaponType> SpawnHeader = delegate(WeaponType inType) {
			yPos -= ySpacing;
			yPos -= ySpacing;

			WeaponListHeader thisHeader = (WeaponListHeader)Instantiate(defaultHeader);
			thisHeader.transform.parent = defaultHeader.transform.parent;
			thisHeader.transform.localPosition = new Vector3(defaultHeader.transform.localPosition.x, yPos, thisHeader.transform.localPosition.z);
			thisHeader.transform.localEulerAngles = defaultHeader.transform.localEulerAngles;
			thisHeader.transform.localScale = defaultHeader.transform.localScale;

Debug.Log("making header for type " + inType);

            thisHeader.myLabel.text = inType.GetDescription() + "s";
			yPos -= thisHeader.myWidget.height;
			yPos -= ySpacing;
			spawnedHeaders.Add(thisHeader);

			if(inType != WeaponType.COUNT){
				List<Weapon> buildArray = WeaponDetails.Instance.ArrayForType(inType);
				float lineSpanInButtons = buildArray.Count - 0.5f;
				thisHeader.myVLine.height = (int)(lineSpanInButtons * (defaultButton.myWidget.height + ySpacing)) + ySpacing;
			}else{
				// The trailing COUNT header is transparent and only adds space after the last row.
				thisHeader.GetComponent<UIWidget>().alpha = 0;
			}
		};	

		System.Action<Weapon> SpawnButton = delegate(Weapon inWeapon){
			WeaponListButton thisButton = (WeaponListButton)Instantiate(defaultButton);
			thisButton.transform.parent = defaultButton.transform.parent;
			thisButton.transform.localPosition = new Vector3(defaultButton.transform.localPosition.x, yPos, thisButton.transform.localPosition.z);
			thisButton.transform.localEulerAngles = defaultButton.transform.localEulerAngles;
			thisButton.transform.localScale = defaultButton.transform.localScale;
			
			thisButton.myTitle.text = inWeapon.myName;
			thisButton.myProgress.value = inWeapon.GetUpgradeProgress();
			thisButton.myCachedWeapon = inWeapon;
			thisButton.myIcon.spriteName = inWeapon.myWeaponType.GetMyIcon().spriteName();
			thisButton.myCallback = WeaponClicked;

			yPos -= thisButton.myWidget.height;
			yPos -= ySpacing;
			spawnedButtons.Add(thisButton);

			// The row for the weapon active in this slot is centred in the scroll view as soon as
			// it exists.
			if(WeaponDetails.Instance.activeWeaponPrefab(mySlot).myPayload == inWeapon.myPayload){
				scrollView.GetComponent<UICenterOnChild>().CenterOn(thisButton.transform);
			}else{

			}
		};	

		List<Weapon> blankList = new List<Weapon>();

		for(int i = 0; i < wCount; i++){
			WeaponType thisType = (WeaponType)i;

			List<Weapon> buildArray = WeaponDetails.Instance.ArrayForType(thisType);

			if(thisType != lastType){
				// Types with no weapons get no header.
				if(buildArray != null && buildArray.Count > 0){
					SpawnHeader(thisType);
				}
			}

			if(buildArray != null){
				for(int j = 0; j < buildArray.Count; j++){
					SpawnButton(buildArray[j]);
				}
			}

			lastType = thisType;
		}
		SpawnHeader(WeaponType.COUNT);

		// Templates are hidden only after all clones have copied their transforms.
		defaultHeader.gameObject.SetActive(false);
		defaultButton.gameObject.SetActive(false);
	}

	public void WeaponClicked(WeaponListButton inButton){
		buyButtonLabel.text = "x"+inButton.myCachedWeapon.goldCost;
		Debug.Log("DBG Weapon button clicked: "+inButton+" ("+inButton.myCachedWeapon.myPayload+")");
		scrollView.GetComponent<UICenterOnChild>().CenterOn(inButton.transform);
		// The weapon is set in WeapSelect before the labels refresh, because the stat labels read
		// WeapSelect.Instance.currentWeapon.
		WeapSelect.Instance.SetGun(inButton.myCachedWeapon.myPayload, false);
		UpdateSelections(inButton);
		UpdateLabels();
		sidePanel.gameObject.SetActive(true);
		cachedParentWidget.UpdateLabels(true);
		upgradesLabel.text = ""+inButton.myCachedWeapon.GetUpgradeProgressString();

		// Owned weapons can be selected; any other weapon offers preview and buy.
		if(inButton.myCachedWeapon.isOwned){
				previewButton.gameObject.SetActive(false);
				buyButton.gameObject.SetActive(false);
				selectButton.gameObject.SetActive(true);
		}else{
				previewButton.gameObject.SetActive(true);
				selectButton.gameObject.SetActive(false);
				buyButton.gameObject.SetActive(true);
		}


	}

	public void UpdateSelections(WeaponListButton targetButton){
		for(int i = 0; i < spawnedButtons.Count; i++){
			// Only the clicked button is shown as selected; every other button is cleared.
			spawnedButtons[i].SetFocused(spawnedButtons[i] == targetButton);
		}
	}
}
