/*
 * ManualStart hides defaultBodyLabel and shows this widget. After two seconds of scaled time it
 * plays this widget's TweenAlpha in reverse and the label's TweenAlpha forward. OnDisable stops
 * the label tween, makes the label visible and hides this widget.
 */
using UnityEngine;
using System.Collections;


public class RefillTweener : MonoBehaviour
{
	public UILabel defaultBodyLabel;
	public void ManualStart()
	{
		StartCoroutine(fadeStuff());
	}

	public IEnumerator fadeStuff()
	{
		defaultBodyLabel.alpha = 0f;
		GetComponent<UIWidget>().alpha = 1f;
		yield return new WaitForSeconds(2f);
		GetComponent<TweenAlpha>().PlayReverse();
		GetComponent<TweenAlpha>().ResetToBeginning();

		defaultBodyLabel.GetComponent<TweenAlpha>().PlayForward();
		defaultBodyLabel.GetComponent<TweenAlpha>().ResetToBeginning();


	}

	public void OnDisable()
	{
		defaultBodyLabel.GetComponent<TweenAlpha>().enabled = false;
		defaultBodyLabel.alpha = 1f;
		GetComponent<UIWidget>().alpha = 0f;
	}
}
