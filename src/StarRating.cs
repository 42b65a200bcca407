/*
 * Runs a five-star rating popup. Picking a star shows the OK button and starts a timer. After
 * fadeTimerTime that timer fades in the skip widget and enables its collider. OkClicked stores the
 * rating as the first or second rating, based on the static conditions, and logs it to analytics.
 * It also counts the rating, opens the app's store page for four or five stars and closes the
 * message through PauseUI. Skipping only counts, logs, saves and closes.
 */
using UnityEngine;
using System.Collections.Generic;

public class StarRating : MonoBehaviour
{
	[Header("Public Members")]
	public GameObject okButton;
	public List<GameObject> stars_on;

	public bool isSecondRating = false;
	public UIWidget skipWidget;

	public BoxCollider2D boxCollider;

	[Header("Debug (ReadOnly)")]
	public float timerValue;

	/// <summary>
	/// True right after the first finished game when it was won and no rating has been stored.
	/// </summary>
	public static bool needsFirstRating
	{
		get
		{
			return LevelManager.wonLastGame
				&& SaveDataManager.Instance.playerAnalytics.numGamesEnded == 1
				&& SaveDataManager.Instance.playerAnalytics.firstRating == -1
				&& SaveDataManager.Instance.playerAnalytics.secondRating == -1;
		}
	}
	
	/// <summary>
	/// For example 20 games ended, 12 won and 8 failed, first rating 3, no second rating and 1
	/// rating so far gives true; a first rating of -1 also passes the under-4 test.
	/// </summary>
	public static bool needsSecondRating
	{
		get
		{
			float numGamesEnded = SaveDataManager.Instance.playerAnalytics.numGamesEnded;
			float numGamesWon = SaveDataManager.Instance.playerAnalytics.numGamesWon;
			float numGamesFailed = SaveDataManager.Instance.playerAnalytics.numGamesFailed;
        	return numGamesWon > numGamesFailed
				&& numGamesEnded > 1
				&& (numGamesEnded % 10) == 0
				&& SaveDataManager.Instance.playerAnalytics.firstRating < 4
				&& SaveDataManager.Instance.playerAnalytics.secondRating == -1
				&& SaveDataManager.Instance.playerAnalytics.numRatings < 3
				;
		}
	}

	private bool hasSelectedSomething = false;
	public int lastRating = -1;

	public float lastFlashTime = 0f;
	public bool canFlash = false;
	public float fadeTimerTime = 3.5f;
	public bool flashState = true;

	public void OnEnable()
	{
		lastRating = -1;
		DisplayRating(-1);
		okButton.gameObject.SetActive(false);
		canFlash = true;
		timerValue = 0f;
		hasSelectedSomething = false;
	}

	public void Update()
	{
		if( hasSelectedSomething )
		{
			timerValue += Time.unscaledDeltaTime;
		}

		// Stays 0 until fadeTimerTime, then rises by 0.33 per second; with 3.5 s the collider
		// turns on once alpha passes 0.25, at about 4.26 s after the first pick.
		float percent = Mathf.Clamp01((timerValue - fadeTimerTime) * 0.33f);
		skipWidget.alpha = percent;
		boxCollider.enabled = skipWidget.alpha > 0.25f;
	}

	public void SetRatingSkipped()
	{	
		IncrementRatingCount();
		GoogleAnalytics.Instance.LogEvent("Rating Popup", "Skipped", string.Empty, 0);
		SaveDataManager.SaveAnalytics();
		PauseUI.Instance.MessageOKFunction();
	}

	public void SetRating1() { SetRating(1); }
	public void SetRating2() { SetRating(2); }
	public void SetRating3() { SetRating(3); }
	public void SetRating4() { SetRating(4); }
	public void SetRating5() { SetRating(5); }

	public void SetRating(int inRating)
	{	
		hasSelectedSomething = true;
		flashState = true;
		lastFlashTime = Time.unscaledTime;

		lastRating = inRating;
		DisplayRating(inRating);
		okButton.gameObject.SetActive(true);
	}

	public void IncrementRatingCount()
	{
		SaveDataManager.Instance.playerAnalytics.numRatings++;
		GoogleAnalytics.Instance.LogEvent("Rating Popup", "Num Ratings", "(All)", SaveDataManager.Instance.playerAnalytics.numRatings);
	}

	public void OkClicked()
	{	
		// The first-rating check wins when both hold; when neither holds, the rating is only
		// counted.
		if( needsFirstRating )
		{
			SaveDataManager.Instance.playerAnalytics.firstRating = lastRating;
			SaveDataManager.SaveAnalytics();
			GoogleAnalytics.Instance.LogEvent("Rating Popup", "First Time", "Score", lastRating);
		}
		else if( needsSecondRating )
		{
			SaveDataManager.Instance.playerAnalytics.secondRating = lastRating;
			SaveDataManager.SaveAnalytics();
			GoogleAnalytics.Instance.LogEvent("Rating Popup", "Second Time", "This Score", lastRating);
			GoogleAnalytics.Instance.LogEvent("Rating Popup", "Second Time", "Last Score", SaveDataManager.Instance.playerAnalytics.firstRating);
            // Improvement is logged only when a first rating exists, since -1 means none.
            if (SaveDataManager.Instance.playerAnalytics.firstRating > -1)
            {
			    GoogleAnalytics.Instance.LogEvent("Rating Popup", "Second Time", "Score Improvement", lastRating - SaveDataManager.Instance.playerAnalytics.firstRating);
            }
        }
		IncrementRatingCount();
		
		// A rating of 4 or 5 opens the store page for this app's identifier.
		if( lastRating >= 4 )
		{
			var url = "https://play.google.com/store/apps/details?id=" + Application.identifier;
			Application.OpenURL(url);
		}

		PauseUI.Instance.MessageOKFunction();
	}

	/// <summary>
	/// Lights stars whose index is below the rating, so -1 or 0 lights none; stars_on needs at
	/// least five entries.
	/// </summary>
	public void DisplayRating(int inRating)
	{
		for(int i = 0; i < 5; i++)
		{
			stars_on[i].gameObject.SetActive( i < inRating );
		}
	}



}
