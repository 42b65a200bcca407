/*
 * Restarts every child rotation tween and fades the body label in when ManualStart is called;
 * disabling stops the tweens, leaves the label fully visible and hides the root widget.
 */
using UnityEngine;

public class ClockTweener : MonoBehaviour 
{
	public UILabel defaultBodyLabel;
	public void ManualStart()
	{
		TweenRotation[] tr = GetComponentsInChildren<TweenRotation>();
		
		Debug.Log(string.Format("Clearing {0} tweeners.", tr.Length));
		
		foreach(TweenRotation t in tr)
		{
			t.ResetToBeginning ();
			t.PlayForward ();
		}
		
		
		// The alpha is zeroed before the fade is restarted, so the label starts from invisible.
		defaultBodyLabel.alpha = 0;
		defaultBodyLabel.GetComponent<TweenAlpha> ().ResetToBeginning ();
		defaultBodyLabel.GetComponent<TweenAlpha> ().PlayForward ();
		
		GetComponent<UIWidget> ().alpha = 1;
	}
	
	public void OnDisable()
	{
		TweenRotation[] tr = GetComponentsInChildren<TweenRotation>();
		foreach(TweenRotation t in tr)
		{
			t.enabled = false;
		}
		
		defaultBodyLabel.GetComponent<TweenAlpha> ().enabled = false;
		defaultBodyLabel.alpha = 1;
		
		
		GetComponent<UIWidget> ().alpha = 0;
	}
}
