/*
 * Keeps sixteen inventory slots of Augment objects, saves and loads each slot's type and stack
 * size through SaveDataManager, and merges, sorts, sells and removes stacks. The first instance to
 * wake becomes the static Instance and loads the saved slots, and later copies switch themselves
 * off. An empty slot holds an augment of type none, not null. Most changes end in
 * CheckConsistency, which pads the list, moves silver and gold into Stats and clears emptied
 * stacks, and in SaveToDisk, which runs that check again before writing every slot. Other methods
 * read Chest slots for timers and free places, and build random reward augments.
 */
using UnityEngine;
using System.Collections.Generic;


public class InventoryManager: MonoBehaviour
{


	//debug stuff
	[Header("Debug (ReadOnly)")]
	public AugType lastAddedAugType;

	[Header("Public Members")]
	public List<Augment> items = new List<Augment>();
	/// <summary>
	/// Slot count. Save keys run from inventory_slot_0 to inventory_slot_15, and SaveToDisk indexes
	/// items up to this bound, so the list must hold at least this many entries.
	/// </summary>
	public const int MAX_ITEMS = 16;

	public static InventoryManager Instance;
	
	/// <summary>
	/// Duplicates deactivate before loading, so only the claiming instance reads the save data.
	/// LoadFromDisk uses AugManager.Instance, so that must already be set when this runs.
	/// </summary>
	public void Awake() {
		if(Instance == null) {
			Instance = this;
		} else  {
			gameObject.SetActive(false);
			return;
		}
		LoadFromDisk();
	}
	
	/// <summary>
	/// Edit-mode only, and only when the object's scene has a name, so that Instance points at the
	/// object being edited.
	/// </summary>
	public void OnValidate() {
		if (!Application.isPlaying) {
			if (gameObject.scene.name != null) {
				Instance = this; //the static is fucked on play edit so we use this hack to get valid inspector object refs all the time!
			}
		}
	}
	
	public void Reset() {
		if (!Application.isPlaying) {
			if (gameObject.scene.name != null) {
				Instance = this; //the static is fucked on play edit so we use this hack to get valid inspector object refs all the time!
			}
		}
	}
	
	[ContextMenu ("SelectInstance")]
	public void SelectInstance() {
	}

	/// <summary>
	/// Rebuilds all slots from saved data. A missing type key falls back to the name of none, and a
	/// missing size key falls back to that augment's maxStackSize.
	/// </summary>
	public void LoadFromDisk() {
		items = new List<Augment>(); //empty it out
		for (int i = 0; i < MAX_ITEMS; ++i) {
			string presavedAugTypeAsString = SaveDataManager.GetString("inventory_slot_" + i, AugType.none.ToString());
			AugType presavedAugType = AugEnumExtensions.FromString(AugType.none, presavedAugTypeAsString);
			
			Augment uniqueAug = AugManager.Instance.UniqueAugmentForType(presavedAugType);
			int defaultSize = uniqueAug.maxStackSize;
			uniqueAug.actualStackSize = SaveDataManager.GetInt("inventory_size_" + i, defaultSize);
			items.Add(uniqueAug);
		}
	}
	

	/// <summary>
	/// CheckConsistency runs first so the list has MAX_ITEMS entries and no cash stacks. Types are
	/// written by enum name, not by numeric value.
	/// </summary>
	public void SaveToDisk() {
		CheckConsistency();
		for (int i = 0; i < MAX_ITEMS; ++i) {
			AugType myType = items[i].myType;
			int stackSize = items[i].actualStackSize;
			
			string myTypeSaveString = myType.ToString();
			
			SaveDataManager.SetString("inventory_slot_" + i, myTypeSaveString);
			SaveDataManager.SetInt("inventory_size_" + i, stackSize);
			SaveDataManager.SaveAnalytics();
		}
	}

	[ContextMenu ("FakeLoadFromDisk")]
	public void FakeLoadFromDisk(bool allEmpty = false) {
		items = new List<Augment>(); //empty it out
		for (int i = 0; i < MAX_ITEMS; ++i) {
			int typeIndex = i % (int)AugType.COUNT;
			if (allEmpty) {
				typeIndex = 0;
			}
			
			AugType presavedAugType = (AugType) typeIndex ;
			
			Augment uniqueAug = AugManager.Instance.UniqueAugmentForType(presavedAugType);
			int defaultSize = uniqueAug.maxStackSize;
			uniqueAug.actualStackSize = defaultSize;
			items.Add(uniqueAug);
		}
	}

	/// <summary>
	/// The order matters. Stacks are merged before sorting so that partial stacks of one type
	/// collapse. Sorting by type must come before sorting by stack size, because the size pass only
	/// swaps items of the same type.
	/// </summary>
	public void SortMe() {
		CheckConsistency();
		CombineStacks();
		SortByType();
		SortByStackSize();
		SaveToDisk();
	}

	public void CheckConsistency() {
		// Pads a short list with none augments so that later loops can index every slot.
		while (items.Count < MAX_ITEMS) {
			items.Add(AugManager.Instance.UniqueAugmentForType(AugType.none));
		}

		// Compares every pair by reference. One instance in two slots would make a change to one
		// stack show in both. Two nulls also compare equal and reach the null branch. This only
		// logs and changes nothing.
		for (int i = 0; i < items.Count; i++) {
			for (int k = 0; k < items.Count; k++) {
				if (k != i) {
					if (items[k] == items[i]) {
						if (items[k] != null && items[i] != null) {
							Debug.LogError("The same instance of an item appears in the inventory twice:");
							Debug.LogError("" + i + "&" + k + " ( "+ items[i] + " & " + items[k] + " )");
						} else {
							if (items[k] == null) {
								Debug.LogError("item at index " + k + " is null! (inner)");	
							}
							
							if (items[i] == null) {
								Debug.LogError("item at index " + i + " is null! (outer)");	
							}
						}
					}
				}
			}
		}

		// Cash never stays in a slot. Its amount goes to Stats and its stack drops to 0, so the
		// next pass turns that slot into a none augment.
		bool didNeedToSave = false;
		for (int i = 0; i < items.Count; i++) {
			if (items[i] != null && items[i].myType == AugType.silver) {
				Stats.AddSilver(items[i].actualStackSize, true);
				items[i].actualStackSize = 0;
				didNeedToSave = true;
			}
			if (items[i] != null && items[i].myType == AugType.gold) {
				Stats.AddGold(items[i].actualStackSize, true);
				items[i].actualStackSize = 0;
				didNeedToSave = true;
			}
		}
		
		//fix bad pointers
		for (int i = 0; i < items.Count; i++) {
			// Any typed slot with a stack of 0 becomes a none augment. None slots keep whatever
			// size they have.
			if (items[i].myType != AugType.none && items[i].actualStackSize == 0) {
				items[i] = AugManager.Instance.UniqueAugmentForType(AugType.none);
			}
		}
		
		
		if (didNeedToSave) {
			SaveDataManager.SaveAnalytics();
		}
	}

	/// <summary>
	/// Compares every pair and swaps when the slot at i sorts higher than the slot at k. With these
	/// loop directions the result is ascending: sort values 3, 600, 1 end as 1, 3, 600.
	/// </summary>
	public void SortByType() {
		for (int i = items.Count-1; i >=0; i--) {
			for (int k = items.Count-1; k >=0; k--) {
				int a = sortValForType(items[i].myType);
				int b = sortValForType(items[k].myType);
				
				if (a > b) {
					Augment swapOne = items[i];
					Augment swapTwo = items[k];

					items[i] = swapTwo;
					items[k] = swapOne;
				}
			}
		}
	}

	/// <summary>
	/// Swaps only pairs of the same type, so each type keeps the slots that SortByType gave it.
	/// Within a type, larger stacks move forward: sizes 1, 3 become 3, 1.
	/// </summary>
	public void SortByStackSize() {
		for (int i = items.Count-1; i >=0; i--) {
			for (int k = items.Count-1; k >=0; k--) {
				int a = items[i].actualStackSize;
				int b = items[k].actualStackSize;
				if (items[i].myType == items[k].myType && a < b) {
					Augment swapOne = items[i];
					Augment swapTwo = items[k];

					items[i] = swapTwo;
					items[k] = swapOne;
				}
			}
		}
	}

	/// <summary>
	/// None returns 600, which puts empty slots after every type whose numeric value is below 600.
	/// </summary>
	int sortValForType(AugType inType) {
		if (inType == AugType.none) {
			return 600;
		}
		return (int) inType;
	}

	/// <summary>
	/// Moves as much of sourceItem as fits into droppedOn. For example, source 5 and target 8 of 10
	/// gives amountToAdd 2, leaving the source at 3 and the target at 10. Returns false without
	/// changes for the same object, different types, a target outside the list, or a full target.
	/// </summary>
	public bool CombineItems (Augment sourceItem, Augment droppedOn) {
		if (sourceItem == droppedOn) {
			return false;
		}
		if (sourceItem.myType != droppedOn.myType) {
			return false;
		}
		// Only the target must be in the list. The source may be a new item, which is how AddItem
		// merges an incoming stack.
		if (items.IndexOf(droppedOn) < 0) {
			return false;
		}

		int sourceStackSize = sourceItem.actualStackSize;
		int maxAddToTarget =  droppedOn.maxStackSize - droppedOn.actualStackSize;

		if (maxAddToTarget <= 0) {
			return false;
		}

		int amountToAdd =  Mathf.Min(sourceStackSize, maxAddToTarget);

		sourceItem.actualStackSize -= amountToAdd;
		droppedOn.actualStackSize += amountToAdd;

		if (sourceItem.actualStackSize < 0) {
			Debug.LogError("Lost too many items! ");
		}

		if (droppedOn.actualStackSize > droppedOn.maxStackSize) {
			Debug.LogError("Added too many items! ");
		}

		// An emptied source that sits in a slot is replaced by a none augment. A source outside
		// the list is left as it is.
		int indexOfSource = items.IndexOf(sourceItem);

		if (indexOfSource > -1) {
			if (sourceItem.actualStackSize <= 0) {
				items[indexOfSource] = AugManager.Instance.UniqueAugmentForType(AugType.none);
			}
		}
		
		SaveToDisk();
		return true;
	}

	/// <summary>
	/// Pours inItem into other stacks of its type, starting from the last slot, until it is empty.
	/// Returns true only when fully absorbed. After a partial merge the sizes have still changed
	/// but the result is false. An item not in the list gets -1 from both index lookups and passes
	/// the check.
	/// </summary>
	public bool CombineItemWithAny (Augment inItem) {
		int indexOfSource = items.IndexOf(inItem);
		int secondIndexOfSource = items.LastIndexOf(inItem);


		if (indexOfSource != secondIndexOfSource) {
			Debug.LogError("Trying to combine an item with any that has been added twice");
			return false;
		}
		
		for (int i = items.Count-1; i >=0; i--) {
			if (items[i] != inItem) {
				if (items[i].myType == inItem.myType) {
					if (CombineItems(inItem, items[i])) {
						if (inItem.actualStackSize <= 0) {
							SaveToDisk();
							return true;
						}
					}
				}
			}
		}

		SaveToDisk();
		return false;
	}

	/// <summary>
	/// Takes per-type charge totals before and after merging and logs any type whose total changed.
	/// None, silver and gold always count 0, so only other types are compared.
	/// </summary>
	public void CombineStacks()
	{
		List<int> chargeCountsBefore = CountChargesForAllTypes();

		for (int i = 0; i < items.Count; i++) {
			Augment thisAug = items[i];
			if (thisAug != null) {	
				if (CombineItemWithAny(thisAug)) {
					continue;
				}
				
			}
		}

		List<int> chargeCountsAfter = CountChargesForAllTypes();

		if (chargeCountsAfter.Count == chargeCountsBefore.Count) {
			for (int i = 0; i < chargeCountsBefore.Count; i++) {
				if (chargeCountsBefore[i] != chargeCountsAfter[i]) {
					Debug.LogError("There was an error recombining at index " + i + " (" + (AugType) i + ")");
					Debug.LogError("Before: " + chargeCountsBefore[i]);
					Debug.LogError("After: " + chargeCountsAfter[i]);
				}
			}
		} else {
			Debug.LogError("List size differs before and after recombination");
		}
		
		SaveToDisk();
	}


	public int GetFirstChestIndex() {
		for (int i = 0; i < items.Count; ++i) {
			if (items[i] != null && items[i].isChest) {
				return i;
			}
		}
		return -1;
	}

	public int GetNumChestsCount() {
		int chestCount = 0;
		for (int i = 0; i < items.Count; ++i) {
			if (items[i] != null && items[i].isChest) {
				chestCount++;
			}
		}
		return chestCount;
	}
	
	/// <summary>
	/// Takes one charge from the first stack of this type that has any. A stack that reaches 0 goes
	/// through DestroyItem, which saves. Otherwise nothing is written to disk here.
	/// </summary>
	public void RemoveChargeOfType(AugType inType) {
		for (int i = 0; i < items.Count; ++i) {
			if (items[i] != null && items[i].myType == inType && items[i].actualStackSize > 0) {
				items[i].actualStackSize--;
				if (items[i].actualStackSize == 0) {
					DestroyItem (items[i]);
				}
				break;
			}
		}
		
		CheckConsistency();
	}

	/// <summary>
	/// Silver and gold live in Stats, not in slots, so they count 0 here, as does none.
	/// </summary>
	public int CountChargesForType(AugType inType) {
		if (inType == AugType.none) {
			return 0;
		}

		if (inType == AugType.gold || inType == AugType.silver) {
			return 0;
		}

		int charges = 0;
		for (int i = 0; i < items.Count; ++i) {
			if (items[i] != null && items[i].myType == inType) {
				charges += items[i].actualStackSize;
			}
		}
		return charges;
	}


	/// <summary>
	/// Entry i is the total for enum value i, and the list has COUNT entries.
	/// </summary>
	public List<int> CountChargesForAllTypes() {
		List<int> chargeCounts = new List<int>();
		for (int i = 0; i < (int)AugType.COUNT; ++i) {
			chargeCounts.Add(CountChargesForType((AugType) i));
		}
		return chargeCounts;
	}

	/// <summary>
	/// Exchanges the two slot positions by reference. Passing the same item twice leaves the list
	/// unchanged. The save runs even when an item was not found.
	/// </summary>
	public void SwapItems(Augment item1, Augment item2) {
		if (items.Contains(item1) && items.Contains(item2)) {
			int index1 = items.IndexOf(item1);
			int index2 = items.IndexOf(item2);
			
			items[index2] = item1;
			items[index1] = item2;
		} else {
			Debug.LogError("InventoryManager can't swap items which don't belong to it");
		}
		
		SaveToDisk();
	}

	public int nonNullItemsCount {
		get {
			int count = 0;
			for (int i = 0; i < items.Count; ++i) {
				if (items[i] != null && items[i].myType != AugType.none) {
					count++;
				}
			}
			return count;
		}
	}

	/// <summary>
	/// Selling more than the stack clamps the quantity. For example, stack 3 and a request of 5
	/// gives size -2, so inQuantity becomes 3 and the size becomes 0. The silver paid is value
	/// times the clamped quantity, and CheckConsistency then clears the emptied slot.
	/// </summary>
	public void SellItem(Augment inItem, int inQuantity) {
		int firstIndex = items.IndexOf(inItem);
		int lastIndex = items.LastIndexOf(inItem);

		if (firstIndex != lastIndex) {
			Debug.LogError("First and last indexes don't match! Item may appear in list more than one time!");
		}
			

		inItem.actualStackSize -= inQuantity;

		if (inItem.actualStackSize < 0) {
			inQuantity += inItem.actualStackSize;
			inItem.actualStackSize = 0;
		}
		
		int purchaseValue = inItem.value * inQuantity;

		SoundManager.Instance.PlaySound(SoundID.cashbing);
		Stats.AddSilver(purchaseValue, true);

		CheckConsistency();
		
		SaveToDisk();
	}
	/// <summary>
	/// Replaces the slot with a silver stack worth defactoValue. CheckConsistency then moves that
	/// silver into Stats and empties the slot.
	/// </summary>
	public void SellItem(Augment inItem) {
		int firstIndex = items.IndexOf(inItem);
		int lastIndex = items.LastIndexOf(inItem);

		if (firstIndex != lastIndex) {
			Debug.LogError("First and last indexes don't match! Item may appear in list more than one time!");
		}

		int purchaseValue = inItem.defactoValue;

		SoundManager.Instance.PlaySound(SoundID.cashbing);

		Augment silverPrefab = AugManager.Instance.UniqueAugmentForType(AugType.silver);
		items[firstIndex] = silverPrefab;
		silverPrefab.actualStackSize = purchaseValue;

		CheckConsistency();

		SaveToDisk();
	}

	/// <summary>
	/// The slot becomes a none augment set to its maxStackSize.
	/// </summary>
	public void DestroyItem(Augment inItem) {
		int firstIndex = items.IndexOf(inItem);
		int lastIndex = items.LastIndexOf(inItem);

		if (firstIndex != lastIndex) {
			Debug.LogError("First and last indexes don't match! Item may appear in list more than one time!");
		}

		Augment empty = AugManager.Instance.UniqueAugmentForType(AugType.none);
		items[firstIndex] = empty;
		empty.actualStackSize = empty.maxStackSize;
		
		CheckConsistency();

		SaveToDisk();

	}

	public int GetFirstEmptySlot() {
		for (int i = 0; i < items.Count; i++) {
			if (items[i] != null) {
				if (items[i].myType == AugType.none) {
					return i;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Counts Chest enum slots whose stored augment type is none. This does not read the items
	/// list.
	/// </summary>
	public int GetNumEmptyChestSlotsCount() {
		int emptySlots = 0;

		for (int i = 0; i < (int)Chest.COUNT; i++) {
			Chest box = (Chest) i;
			if (box.GetAugType() == AugType.none) {
				emptySlots++;
			}
		}
		return emptySlots;	
	}

	/// <summary>
	/// Returns the smallest time left among occupied chests, or 0 when none is occupied. For
	/// example, occupied 50, empty 10 and occupied 30 give 30.
	/// </summary>
	public long GetTimeToNextUnlock() {		
		long lowestNonZero_Value = 0;
		bool lowestNonZero_Found = false;
		
		for (int i = 0; i < (int)Chest.COUNT; i++) {
			Chest box = (Chest) i;
			long timeToExpire = box.GetTimeLeft("inventorymanager_getnexttimetounlock_i=" + i);
			
			if (timeToExpire < lowestNonZero_Value || !lowestNonZero_Found) {
				if (box.GetAugType() != AugType.none) {
					lowestNonZero_Found = true;
					lowestNonZero_Value = timeToExpire;
				}
			}	
		}
		
		return lowestNonZero_Value;
		
	}
	
	/// <summary>
	/// True only when the smallest time left among occupied chests is exactly 0.
	/// </summary>
	public bool HasOneUnclaimedChest() {
		long lowestNonZero_Value = 0;
		bool lowestNonZero_Found = false;
		
		for (int i = 0; i < (int)Chest.COUNT; i++) {
			Chest box = (Chest) i;
			long timeToExpire = box.GetTimeLeft("hasOneUnclaimedChest");			
			
			if (timeToExpire < lowestNonZero_Value || !lowestNonZero_Found) {
				if (box.GetAugType() != AugType.none) {
					lowestNonZero_Found = true;
					lowestNonZero_Value = timeToExpire;
				}
			}
		}
		
		return (lowestNonZero_Found && lowestNonZero_Value == 0);
	}
	
	// smart selector for the 3 chests
	public int GetMostAppropriateChestSelectionIndex() {
		
		// Returns -1 when every chest slot is empty. Otherwise it returns the first occupied chest
		// whose time has run out, or the occupied chest with the least time left, the first one on
		// ties.
		if (GetNumEmptyChestSlotsCount() == (int)Chest.COUNT) {
			return -1; //this is the flag for 'need to go in free slot'
		}
		
		for (int i = 0; i < (int)Chest.COUNT; i++) {
			Chest box = (Chest) i;
			if (box.GetAugType() != AugType.none) {
				if (box.GetTimeLeft("inventorymanager_getmostappropriate_1") <= 0) {
					return i;
				}
			}
		}
		
		
		
		int lowestIndex = -1;
		long lowestChestTime = 0;
		for (int i = 0; i < (int)Chest.COUNT; i++) {
			Chest box = (Chest) i;
			if (box.GetAugType() != AugType.none) {
				long timeLeft = box.GetTimeLeft("inventoryManager_getmostappropriate_2");
				if (timeLeft < lowestChestTime || lowestIndex == -1) {
					lowestChestTime = timeLeft;
					lowestIndex = i;
				}
			}
		}
		
		return lowestIndex;
	}
	
	public int GetFirstEquippedSlotIndex() {
		for (int i = 0; i < (int)Chest.COUNT; i++) {
			Chest box = (Chest) i;
			if (box.GetAugType() != AugType.none) {
				return i;
			}
		}
		return -1;
	}
	
	public int GetFirstEmptyChestSlotIndex() {
		for (int i = 0; i < (int)Chest.COUNT; i++) {
			Chest box = (Chest) i;
			if (box.GetAugType() == AugType.none) {
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Adds an incoming item in this order: cash is credited to Stats at once, then the item tries
	/// to merge into an existing stack, then it takes the first empty slot. If no slot is free,
	/// SortMe merges stacks and clears emptied ones before a second try. If that also fails, the
	/// low-space popup is flagged and the item is paid out as silver worth its defactoValue.
	/// </summary>
	public bool AddItem(Augment uniqueItem) {
		if (uniqueItem.myType == AugType.superscope) {
			Debug.LogError("Converting superscope to rampage");
			uniqueItem.myType = AugType.rampage;
		}
		
		// Debug.Break only pauses the editor, so execution continues with the zero-size item.
		if (uniqueItem.actualStackSize == 0) {
			Debug.LogError("Trying to add an item with 0 stacksize to the inventory.");
			Debug.Break();
		}
		
		// Shared default augments are refused so that no slot holds a template whose stack size
		// other code would change.
		if (AugManager.Instance.defaultAugs.Contains(uniqueItem)) {
			Debug.Log("Do not add default items to the inventory. Clone them via the .CloneMe function first.");
			return false;
		}
		
		if (uniqueItem.isCash) {
			if (uniqueItem.myType == AugType.silver) {
				Stats.AddSilver(uniqueItem.actualStackSize, true);
			}
			if (uniqueItem.myType == AugType.gold) {
				Stats.AddGold(uniqueItem.actualStackSize, true);
			}
			return true;
		}
		
		CheckConsistency();
		
		//try to combine with an existing stack first
		if (CombineItemWithAny(uniqueItem)) {
		} else {
			//put it into the first slot that's empty
			int insertIndex = GetFirstEmptySlot();
			
			//if there is no empty slot, recombine everything
			if (insertIndex > -1) {
				items[insertIndex] = uniqueItem;
			} else {
				SortMe();
				
				insertIndex = GetFirstEmptySlot();
				
				if (insertIndex > -1) {
					items[insertIndex] = uniqueItem;
				} else {
					//if there is STILL no empty slot, don't add it
					//disitrbutor display warning to user here
					
					PopupChain.pendingLowSpaceMessage = true;
					if(!uniqueItem.isCash)
					{
						Stats.AddSilver(uniqueItem.defactoValue, true);
					}
								
					return false;
				}
				
			}
			
		}
		
		ReminderManager.AddBlob(BlobType.inventory);
		
		lastAddedAugType = uniqueItem.myType;
		
		SaveToDisk();
		return true;
	}
	
	public bool doesTheUserHaveAnySilver() {
		return CountChargesForType(AugType.silver) > 0;
	}
	
	/// <summary>
	/// The first slot that is not gold, including a none slot, becomes a silver stack worth the old
	/// item's defactoValue. Nothing is saved here.
	/// </summary>
	public void ConvertFirstNonGoldSlotToCash() {
		for (int i = 0; i < items.Count; ++i) {
			if (items [i].myType != AugType.gold) {
				int stackSize = items [i].defactoValue;
				Augment silverPrefab = AugManager.Instance.UniqueAugmentForType(AugType.silver);
				silverPrefab.actualStackSize = stackSize;
				items[i] = silverPrefab;

				break;
			}
		} 
	}

	/// <summary>
	/// Adds inAmount to the first silver slot only and does not save. Any conversion runs before
	/// the loop so that a silver slot exists for it to find.
	/// </summary>
	public void AddSilver(int inAmount) {
		if (!doesTheUserHaveAnySilver()) {
			ConvertFirstNonGoldSlotToCash();
		}
		for (int i = 0; i < items.Count; ++i) {
			if (items [i].myType == AugType.silver) {
				items [i].actualStackSize += inAmount;
				break;
			}
		}
	}

	/// <summary>
	/// CheckConsistency pads the list first, so any index below MAX_ITEMS can be read.
	/// </summary>
	public Augment GetNullableItem(int inIndex) {
		CheckConsistency();
		return items [inIndex];
	}

	// the reward aug's at the race end
	public List<Augment> GenerateAdrewards(bool didWin = true) {
		List<Augment> returnable = new List<Augment>();
		
		// A win gives slot chances 0.2, 1.0 and 0.1 with multiplier 0.4. A loss gives 0.02, 0.1
		// and 0.01 with 0.05. The winning middle chance is exactly 1, which GenerateSingleAdReward
		// turns into gold.
		float baseChance = didWin ? 1 : 0.1f;
		float stackSizeMultiplier = didWin ? 0.4f : 0.05f; 
		
		returnable.Add(GenerateSingleAdReward(0.2f * baseChance, stackSizeMultiplier));
		returnable.Add(GenerateSingleAdReward(1.0f * baseChance, stackSizeMultiplier));
		returnable.Add(GenerateSingleAdReward(0.1f * baseChance, stackSizeMultiplier));
		
		return returnable;
	}
	
	/// <summary>
	/// A chance of exactly 1 gives 1 gold, or 2 when Random.value exceeds 0.9. Otherwise silver
	/// comes with probability 1 - itemChance: the integer Range excludes 300, so the base is 200 to
	/// 399, then it is scaled and truncated, so 250 × 0.4 gives 100. The remaining case gives one
	/// charge of a random activatable.
	/// </summary>
	public Augment GenerateSingleAdReward(float itemChance, float stackSizeMultiplier) {
		if (itemChance == 1) {
			Augment reward = AugManager.Instance.UniqueAugmentForType(AugType.gold);
			reward.actualStackSize = (Random.value > 0.9f) ? 2 : 1;
			return reward;	
		} 
		
		if (Random.value > itemChance) {
			Augment cashPrefab = AugManager.Instance.UniqueAugmentForType(AugType.silver);
			int cashAmount = 100 + Random.Range(100, 300);
			cashAmount = (int) ((float) cashAmount * stackSizeMultiplier);
			
			cashPrefab.actualStackSize = cashAmount;
			return cashPrefab;
		}
		
		return GetRandomActivatable(true);
		
	}

	/// <summary>
	/// Built once on first use as a weighted pool. Each activatable default appears
	/// ingameLootProbability times, so a weight of 3 is three times as likely as a weight of 1.
	/// </summary>
	List<Augment> readOnlyRandomList = new List<Augment>();
	public Augment GetRandomActivatable(bool minimalSize = false) {
		if (readOnlyRandomList.Count == 0) {
			for (int i = 0; i < (int)AugType.COUNT; i++) {
				if (i != (int) AugType.none) {
					Augment aug = AugManager.Instance.DefaultAugForType((AugType) i);
					if (aug.canActivate) {
						for (int a = 0; a < aug.ingameLootProbability; a++) {
							readOnlyRandomList.Add(aug);
						}
					}
				}
			}
		}

		int randomIndex = UnityEngine.Random.Range(0, readOnlyRandomList.Count);
		
		// Entries are the shared defaults that AddItem refuses, so each pick is cloned before its
		// stack size is set.
		Augment activatable = readOnlyRandomList[randomIndex].CloneMe();
		activatable.actualStackSize = minimalSize ? 1 : activatable.defaultStackSize;
		return activatable;
	}


}
