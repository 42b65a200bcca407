/*
 * Builds loot for chests or in-game drops by weighted random choice over augment types. For each
 * item, every type from 1 up to COUNT minus 1 is added to a list as many times as its probability
 * for the chest kind. A uniform pick from that list therefore follows the weights, and cash
 * rewards get a random stack size.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LootGenerator
{
	public static Augment[] GenerateLoot (Chest inChest, int inNumItems, bool inAdvantageMiddle = false)
	{
		Augment[] loot = new Augment[inNumItems];
		for (int i = 0; i < inNumItems; i++) {
			List<AugType> weightedTypes = new List<AugType> ();
			for (int j = 1; j < (int)AugType.COUNT; j++) {
				AugType augType = (AugType)j;
				Augment augment = AugManager.Instance.DefaultAugForType (augType);
				int weight = 0;
				switch (ChestExtension.GetAugType (inChest)) {
				default:
					weight = augment.ingameLootProbability;
					break;
				case AugType.crate_large:
					weight = augment.largeChestLootProbability;
					break;
				case AugType.crate_med:
					weight = augment.medChestLootProbability;
					break;
				case AugType.crate_small:
					weight = augment.smallChestLootProbability;
					break;
				}
				// Weights 3 and 1 give the list [A, A, A, B], so A comes out three times in four.
				for (int k = 0; k < weight; k++) {
					weightedTypes.Add (augType);
				}
			}
			int firstPick = UnityEngine.Random.Range (0, weightedTypes.Count);
			int secondPick = firstPick;
			// Only the second item gets a second draw, and only when inAdvantageMiddle is set; the
			// pick with the higher defactoValue wins, and ties go to the second pick.
			if (i == 1 && inAdvantageMiddle) {
				secondPick = UnityEngine.Random.Range (0, weightedTypes.Count);
			}
			AugType firstType = weightedTypes [firstPick];
			AugType secondType = weightedTypes [secondPick];
			int firstValue = AugManager.Instance.DefaultAugForType (firstType).defactoValue;
			int secondValue = AugManager.Instance.DefaultAugForType (secondType).defactoValue;
			Augment reward = (firstValue <= secondValue) ? AugManager.Instance.UniqueAugmentForType (secondType) : AugManager.Instance.UniqueAugmentForType (firstType);
			if (reward.isCash) {
				if (reward.myType == AugType.gold) {
					// The integer Range excludes its max, so gold gets 1 or 2 and silver gets 20
					// to 49.
					reward.actualStackSize = UnityEngine.Random.Range (1, 3);
				}
				if (reward.myType == AugType.silver) {
					reward.actualStackSize = UnityEngine.Random.Range (20, 50);
				}
			}
			loot [i] = reward;
		}
		return loot;
	}

	public static Augment[] GenerateLoot (int inNumItems, bool inAdvantageMiddle = false)
	{
		// Calls the chest overload with Chest.COUNT as the chest.
		return LootGenerator.GenerateLoot (Chest.COUNT, inNumItems, inAdvantageMiddle);
	}
}
