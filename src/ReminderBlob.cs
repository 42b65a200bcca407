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
		int numb = ReminderManager.CountBlobs( myType );
		int numb2 = Mathf.Clamp(numb, 0, 9);
		if( numb > 0 )
		{

			
			textLabel.text = numb2 + (numb > numb2 ? "+" : string.Empty );
			parentWidget.alpha = 1f;	
		}
		else
		{
			parentWidget.alpha = 0f;	
		}

	}

}
