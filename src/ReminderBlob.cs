/*
 * Shows a badge with the count ReminderManager stores for myType, refreshed on enable and every
 * quarter second of unscaled time. Counts above 9 show with a plus, so 12 shows as 9+, and a count
 * of zero or less hides the widget through alpha.
 */
using UnityEngine;

public class ReminderBlob : MonoBehaviour
{
	private const string ninePlus = "9+";
	[Header("Public Members")]
	public BlobType myType;
	public UIWidget parentWidget;
	public UILabel textLabel;

	[Header("Debug (ReadOnly)")]
	public float lastUpdateTime = 0f;
	public void OnEnable()
	{
		ForceUpdate();
	}

	public void Update()
	{
		if( Time.unscaledTime > lastUpdateTime + 0.25f )
		{
			ForceUpdate();
		}
	
    }

	public void ForceUpdate()
	{
		lastUpdateTime = Time.unscaledTime;
		int count = ReminderManager.CountBlobs( myType );
		int shownCount = Mathf.Clamp(count, 0, 9);
		if( count > 0 )
		{

			
			textLabel.text = shownCount + (count > shownCount ? "+" : string.Empty );
			parentWidget.alpha = 1f;	
		}
		else
		{
			parentWidget.alpha = 0f;	
		}

	}

}
