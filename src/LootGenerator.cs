using System;
using System.Collections.Generic;
using UnityEngine;

public static class LootGenerator
{
	public static Augment[] GenerateLoot (Chest inChest, int inNumItems, bool inAdvantageMiddle = false)
	{
		Augment[] array = new Augment[inNumItems];
		for (int i = 0; i < inNumItems; i++) {
			List<AugType> list = new List<AugType> ();
			for (int j = 1; j < 13; j++) {
				AugType augType = (AugType)j;
				Augment augment = AugManager.Instance.DefaultAugForType (augType);
				int num = 0;
				switch (ChestExtension.GetAugType (inChest)) {
				default:
					num = augment.ingameLootProbability;
					break;
				case AugType.crate_large:
					num = augment.largeChestLootProbability;
					break;
				case AugType.crate_med:
					num = augment.medChestLootProbability;
					break;
				case AugType.crate_small:
					num = augment.smallChestLootProbability;
					break;
				}
				for (int k = 0; k < num; k++) {
					list.Add (augType);
				}
			}
			int index = UnityEngine.Random.Range (0, list.Count);
			int index2 = index;
			if (i == 1 && inAdvantageMiddle) {
				index2 = UnityEngine.Random.Range (0, list.Count);
			}
			AugType augType2 = list [index];
			AugType augType3 = list [index2];
			int defactoValue = AugManager.Instance.DefaultAugForType (augType2).defactoValue;
			int defactoValue2 = AugManager.Instance.DefaultAugForType (augType3).defactoValue;
			Augment augment2 = (defactoValue <= defactoValue2) ? AugManager.Instance.UniqueAugmentForType (augType3) : AugManager.Instance.UniqueAugmentForType (augType2);
			if (augment2.isCash) {
				if (augment2.myType == AugType.gold) {
					augment2.actualStackSize = UnityEngine.Random.Range (1, 3);
				}
				if (augment2.myType == AugType.silver) {
					augment2.actualStackSize = UnityEngine.Random.Range (20, 50);
				}
			}
			array [i] = augment2;
		}
		return array;
	}

	public static Augment[] GenerateLoot (int inNumItems, bool inAdvantageMiddle = false)
	{
		return LootGenerator.GenerateLoot (Chest.COUNT, inNumItems, inAdvantageMiddle);
	}
}
