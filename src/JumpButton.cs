/*
 * Tracks whether the jump button is held, clearing the flag on every enable and disable.
 */
using UnityEngine;

public class JumpButton : MonoBehaviour {
	[Header("Debug (ReadOnly)")]
	public bool isPressed;

	public void OnPress(bool inVal){
		isPressed = inVal;
	}
	public void OnDisable(){
		isPressed = false;
	}
	public void OnEnable(){
		isPressed = false;
	}
}
