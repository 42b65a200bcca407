/*
 * Tracks tutorial progress as a TutState stored under the key "TutState". Awake loads it into a
 * static field, the currentState setter saves every change, and AtLeast and BetweenInclusive
 * compare states by their enum order. ManualStart begins the tutorial by loading its first level.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour 
{
    public static bool ignoreDoubleLootAfterTutorial = false;
    public static TutorialManager Instance = null;
	public static TutState _currentState;
	public TutState debugState;

    public static bool showFirstClaim
    {
        get
        {
            return AtLeast(TutState.doneFirstLevel);
        }
    }

    public static TutState currentState
    {
        get
        {
            // Quick boot skips the tutorial by reporting it as finished, whatever state is stored.
            if (QuickStats.quickBoot)
            {
                return TutState.doneFirstLevel;
            }
            else
                return _currentState;
        }
        set
        {
            _currentState = value;
			SimpleSerial.SetInt( "TutState", (int)_currentState, false);
            IngameUI.mustUpdateLeftHandedness = true;
			// Reaching doneFirstLevel resets the active weapon slot to the first one.
			if( _currentState == TutState.doneFirstLevel )
			{
				WeaponDetails.Instance.activeWeaponSlot = 0;
			}
        }
    }

    /// <summary>
    /// Relies on TutState values being ordered by progress. For example, with a current value of 3,
    /// AtLeast(4) is false and BetweenInclusive(2, 4) is true.
    /// </summary>
    public static bool AtLeast(TutState inState)
    {
        int curState = (int)currentState;
        int wantState = (int)inState;
        return curState >= wantState;
    }

    public static bool BetweenInclusive(TutState inMin, TutState inMax)
    {
        int curState = (int)currentState;
        int minState = (int)inMin;
        int maxState = (int)inMax;
        return curState >= minState && curState <= maxState;
    }

    public void Awake()
    {
        if( Instance == null )
        {
            Instance = this;
            // A missing key defaults to 0, the first TutState value.
            int lastState = SimpleSerial.GetInt("TutState", 0);
            _currentState = (TutState)lastState;
        }
        else
        {
            gameObject.SetActive(false);
            return;
        }
    }

    public void ManualStart()
    {
		WeaponDetails.Instance.activeWeaponSlot = 0;
        // The setter saves loadingDemoLevel before the tutorial level for progress 0 is fetched
        // and loaded.
        currentState = TutState.loadingDemoLevel;
        LevelBlob level = LevelManager.Instance.GetLevelForProgress( 0, LevelType.tutorial, 0 );
        LevelManager.Instance.LoadLevelPrefab( level, LevelType.tutorial );
    }

	public void Update()
	{
		// Copies the static state into an inspector-visible field every frame.
		debugState = currentState;
	}
}
