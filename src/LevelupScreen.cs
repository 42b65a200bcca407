/*
 * Adds MAX_ENERGY energy each time the level-up screen is enabled.
 */
using UnityEngine;

public class LevelupScreen : MonoBehaviour{

	public void OnEnable(){
		Stats.Instance.AddEnergy (Stats.Instance.MAX_ENERGY);
	}
}
