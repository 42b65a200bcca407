/*
 * Turns drags on a UI widget into a joystick vector. OnDrag moves the knob sprite and keeps it
 * inside a circle of radius extremity. Update eases the knob back to the centre while it is not
 * pressed, then writes outputValue as the knob offset divided by extremity.
 */
using UnityEngine;

public class Joystick : MonoBehaviour{
	[Header("Public Members")]
	public UISprite joystick;
	[Header("Debug (ReadOnly)")]
	public UIWidget myWidget;
	public bool isPressed;
	public float snapBackLerpSpeed = 6f;
	public Vector3 outputValue = Vector3.zero;
	public Vector3 joystickPosition = Vector3.zero;
	public float extremity = 100;

	public void OnDisable(){
		joystick.transform.localPosition = Vector3.zero;
	}
	public void OnEnable(){
		myWidget = GetComponent<UIWidget>();
		// extremity is the right edge of this widget's bounds in its own space, so a 200-wide
		// widget centred on its pivot gives 100.
		extremity = myWidget.CalculateBounds(transform).max.x;
	}
	public void OnDrag( Vector2 dragDelta ){
		joystick.transform.localPosition += new Vector3(dragDelta.x, dragDelta.y, 0);
		float tempMag = joystick.transform.localPosition.magnitude;
		// Pulls the knob back onto the circle, for example (120, 0) with extremity 100 becomes
		// (100, 0).
		if (tempMag > extremity) {
			joystick.transform.localPosition = (joystick.transform.localPosition.normalized * extremity);
		}
	}
	public void OnPress(bool inVal){
		isPressed = inVal;
	}
	public void Update(){
		if (isPressed == false) {
			float xVal = joystick.transform.localPosition.x;
			// Unscaled time keeps the snap-back moving even when Time.timeScale is 0.
			xVal += (0 - joystick.transform.localPosition.x) * Time.unscaledDeltaTime * snapBackLerpSpeed;
			float yVal = joystick.transform.localPosition.y;
			yVal += (0 - joystick.transform.localPosition.y) * Time.unscaledDeltaTime * snapBackLerpSpeed;
			joystick.transform.localPosition = new Vector3 (xVal, yVal, 0);
		}
		// Each component stays in -1..1 because the knob never leaves the circle; z is 0.
		outputValue = new Vector2 (joystick.transform.localPosition.x / extremity, joystick.transform.localPosition.y / extremity);
	}
}
