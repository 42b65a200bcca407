/*
 * Keeps a reminder count for each type in the saved playerAnalytics.blobCount array, indexed by
 * the BlobType value. Adding increments the count by one and clearing sets it to zero, and both
 * save the analytics at once.
 */
using UnityEngine;

public class ReminderManager : MonoBehaviour
{



	static public void AddBlob( BlobType inType )
	{

		SaveDataManager.Instance.playerAnalytics.blobCount[(int)inType] = CountBlobs(inType)+1;
		SaveDataManager.SaveAnalytics();		
	}
	static public int CountBlobs( BlobType inType )
	{
		return SaveDataManager.Instance.playerAnalytics.blobCount[(int)inType];
	}

	static public void ClearBlobs( BlobType inType )
	{
		SaveDataManager.Instance.playerAnalytics.blobCount[(int)inType] = 0;
		SaveDataManager.SaveAnalytics();		
	}
}
