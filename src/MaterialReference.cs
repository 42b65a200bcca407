/*
 * Cycles a mesh renderer's shared material through a list. SpawnOrIncrement advances the
 * registered instance, or creates one from the Resources prefab "MaterialReference" when none
 * exists yet.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialReference : MonoBehaviour{
	public static MaterialReference Instance;
	public List<Material> references = new List<Material>();
	public int materialSlot = -1;

	public void Awake(){
		Instance = this;
	}

	public void IncrementMaterial(){
		materialSlot ++;
		// Starting at -1, the first call picks slot 0, and reaching Count wraps back to 0. The
		// list needs at least one material.
		if (materialSlot == references.Count) {
			materialSlot = 0;
		}
		gameObject.GetComponent<MeshRenderer> ().sharedMaterial = references [materialSlot];
	}

	public static void SpawnOrIncrement(){
		if (Instance != null) {
			Instance.IncrementMaterial ();
		} else {
			// Spawning does not advance the material; the new instance registers itself in Awake.
			GameObject.Instantiate (Resources.Load ("MaterialReference"));
		}
	}
}
