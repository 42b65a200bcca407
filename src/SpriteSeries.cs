/*
 * Cross-fades a list of widgets in a loop. The current item takes its alpha from alphaForPosition,
 * the previous item gets the complement, and all other items are hidden. fadePosition grows by
 * flickerSpeed per unscaled second, and when it passes 1 it resets and the series moves to the
 * next item.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteSeries : MonoBehaviour
{
    [Header("Public Members")]
    public AnimationCurve alphaForPosition;    
	public float flickerSpeed = 2f;
	public float fadePosition;
	public List<UIWidget> allItems;

	[Header("Debug (ReadOnly)")]
	public int itemIndex = 0;

	public void OnEnable()
	{	
		itemIndex = 0;
		fadePosition = 0f;
		foreach(UIWidget widget in allItems)
		{
			widget.alpha = 0f;
		}
		
		if( allItems.Count > 0 )
		{
			allItems[0].alpha = 1f;
		}
	}
	
	/// <summary>
	/// Wraps around, so index 0 in a list of four gives 3; with one item it equals itemIndex, and
	/// the first branch below takes priority.
	/// </summary>
	public int lastItemIndex
	{
		get 
		{
			int retVal = itemIndex - 1;
			if( retVal < 0 )
			{
				retVal = (allItems.Count - 1);
			}
			
			return retVal;
		}
	}
	
	private void Update()
	{
		// With flickerSpeed 2 each item gets about half a second of real time, whatever the time
		// scale.
		fadePosition += Time.unscaledDeltaTime * flickerSpeed;
		if( fadePosition > 1f )
		{
			fadePosition = 0f;
			itemIndex++;
			if( itemIndex >= allItems.Count )
			{
				itemIndex = 0;
			}
		}
		
		float currentAlpha = alphaForPosition.Evaluate(fadePosition);
		for(int i = 0; i < allItems.Count; i++)
		{
			if( i == itemIndex )
			{
				allItems[itemIndex].alpha = currentAlpha;
			}
			else if( i == lastItemIndex )
			{
				allItems[lastItemIndex].alpha = 1f - currentAlpha;
			}
			else
			{
				allItems[i].alpha = 0f;
			}
		}
	}

}
