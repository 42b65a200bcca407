/*
 * Stores a local position and a flag for whether it was set, with no logic.
 */
using UnityEngine;

public class Meshcore_Position : MonoBehaviour {
	public bool wasSet;
	public Vector3 originalLocalPosition = Vector3.zero;
}
