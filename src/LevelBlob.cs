/*
 * Holds one level's authored settings and its progress at runtime: kill and escape counters, a
 * countdown timer and the instruction text shown to the player. InstantiateIntoScene clones the
 * prefab while it is inactive and calls ManualStart on the clone, which picks the barrel group,
 * makes the clone the static Instance, records the start time and resets totalDamageDealt.
 * RegisterEnemyDeath and RegisterEnemyEscapee bump the counters, mark the instruction text dirty
 * and call LevelManager to pass or fail when a threshold is reached exactly. Update advances the
 * timer only while the camera is in-game and the alert has started, and fails the level once no
 * time remains. The blob also tracks flare monitors and finds its owning World through
 * LevelDetails.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelBlob : MonoBehaviour
{
	[Header ("Public Members")]
	public Transform startTransform;
	public bool isSpecialLevel;
	/// <summary>
	/// Zero or less means no kill goal: GetInstructionString returns placeholder text and
	/// RegisterEnemyDeath never passes the level.
	/// </summary>
	public int numEnemyKillsToComplete;
	/// <summary>
	/// Escapes fail the level only when this is above zero and the escape count equals it exactly.
	/// </summary>
	public int numEnemyEscapeesToFail;
	public bool usesTimer;
	public float additionalLookDegrees;
	public string optionalBossTitle;
	public SoldierSpawner.PartChoserArray defaultSoldierSetup;

	[Header ("optional")]
	public float introCamHeightOffset;
	public Transform tutorialCamZoomedtarget; 
	public Transform tutorialCamAimPoint;
	public Transform tutorialCamAimPoint2;
	public Transform tutorialRiflePoint;
	public Transform tutorialRifleAimPoint;


	[Header ("Debug (ReadOnly)")]
	public bool detailsFilledInEditor = false;
	public bool debugDisableTimer;
	public MinStats cachedMinStats = null;
	public bool isDemo;
	public int enemyDeathCount = 0;
	public int enemyEscapeeCount = 0;
	public float scaledTimeWhenStarted = 0;
	public float timeWhenAlerted = 0;
	public float timePassed = 0;

	/// <summary>
	/// Seconds given for the countdown, raised by addTime.
	/// </summary>
	public float allotedTime = 21;



	[Header ("Auto Set")]
	public BipedBase introBiped;

	public static LevelBlob _Instance;

	public float overrideMaxLookSpan = -1;

	/// <summary>
	/// Set by both counters and by consistencyCheck; GetInstructionString returns its cached text
	/// only when this is false, the cache is non-empty and useCache is requested.
	/// </summary>
	public bool instructionStringDirty = true;
	public string enableBarrelGroup = string.Empty;

	[SerializeField] MinStats myMinstats = new MinStats ();

	public LevelType cachedMinstatsType	 = LevelType.count;
	public int cachedMinstatsLevel = -1;
	string cachedInstructionString = string.Empty;

	/// <summary>
	/// Boss and every other type except main return the serialized MinStats object itself, with no
	/// copy. Main levels scale each minimum by 1 + 0.028 × progress and truncate the result:
	/// minSpeed 30 at progress 10 gives 30 × 1.28 = 38.4, stored as 38.
	/// </summary>
	public MinStats CacheDefactoMinStats (LevelType inType, int inProgress)
	{
		cachedMinstatsType = inType;
		cachedMinstatsLevel = inProgress;
		if (inType == LevelType.boss)
		{
			cachedMinStats = myMinstats;
			return cachedMinStats;
		}
		if (inType == LevelType.main)
		{
			MinStats tmpMins = new MinStats ();
			tmpMins.minDamage = myMinstats.minDamage * (1 + (inProgress * 0.028f));
			tmpMins.minRange = myMinstats.minRange * (1 + (inProgress * 0.028f));
			tmpMins.minSpeed = myMinstats.minSpeed * (1 + (inProgress * 0.028f));

			tmpMins.minDamage = (int) (tmpMins.minDamage);
			tmpMins.minRange = (int) (tmpMins.minRange);
			tmpMins.minSpeed = (int) (tmpMins.minSpeed);
			cachedMinStats = tmpMins;
			return cachedMinStats;
		}
		cachedMinStats = myMinstats;
		return cachedMinStats;
	}
		
	public static LevelBlob Instance
	{
		get
		{
			// Unity's overloaded comparison makes a destroyed blob read as null here.
			if (_Instance != null)
			{
				return _Instance;
			}
			return null;
		}
		set {
			_Instance = value;
		}
	}

	public void addTime (float inVal)
	{
		allotedTime += inVal;
	}

	public float timeRemaining
	{
		get {
			if (usesTimer)
			{
				// Clamped to the range 0 to allotedTime: with 21 seconds allotted and 25 passed, 0
				// remains. Levels without a timer get the constant below, and every use in this
				// class checks usesTimer first.
				float tmpTimeRemaining = allotedTime - timePassed;
				tmpTimeRemaining = Mathf.Clamp (tmpTimeRemaining, 0, allotedTime);
				return tmpTimeRemaining;
			}
			return 0.6666f;
		}
	}

	public string timerString
	{
		get
		{
			// playing the game
			if (canShowTimer)
			{
				// Whole seconds, truncated: 4.9 remaining shows "4".
				return ((int)timeRemaining).ToString ();
			}
			if (usesTimer)
			{
				// A timed level outside gameplay or outside the INGAME and BULLET camera modes
				// shows a placeholder.
				return "--:--";
			}

			return string.Empty;
		}
	}

	public int enemiesRemaining
	{
		get
		{
			int tmpEnemiesRemaining = numEnemyKillsToComplete - enemyDeathCount;
			// The clamp keeps extra kills past the goal from showing a negative count.
			tmpEnemiesRemaining = Mathf.Clamp (tmpEnemiesRemaining, 0, numEnemyKillsToComplete);
			return tmpEnemiesRemaining;
		}
	}

	public string extendedInstructionString
	{
		get {
			if (numEnemyEscapeesToFail == 1)
			{
				return "Don't let the target escape!";
			}
			return "Time: [FF6600]" + allotedTime + "[-]s";
		}
	}

	public string uncachedInstructionString
	{
		get {
			return GetInstructionString (0, false, false);
		}
	}

	/// <summary>
	/// Builds a count line followed by one icon per required kill, with the first kills shown as
	/// spent. For example, 3 required and 1 death gives "[FF6600]2[-] more targets." then a blank
	/// line then ":deadskull:  :skull:  :skull:  ". Special level types use barrel icons, and the
	/// bracketed codes are colour tags.
	/// </summary>
	public string GetInstructionString (int overrideKills = 0, bool justTheSkulls = false, bool useCache = false){

		if (cachedInstructionString != string.Empty && instructionStringDirty == false && useCache)
		{
			return cachedInstructionString;
		}
		// The dirty flag is cleared and the cache rewritten on every rebuild, even when useCache
		// is false.
		instructionStringDirty = false;

		if (numEnemyKillsToComplete > 0)
		{
			string tmpStr = string.Empty;
			if (!justTheSkulls)
			{
				if (enemyDeathCount > 0)
				{
					tmpStr += ("[FF6600]" + enemiesRemaining + "[-] more target" + ((enemiesRemaining > 1)?"s":string.Empty) + ".");
				}
				else
				{
					tmpStr += ("[FF6600]" + enemiesRemaining + "[-] target" + ((enemiesRemaining > 1)?"s":string.Empty) + ".");
				}
			}

			tmpStr += "\n\n";

			// A positive overrideKills lets a caller draw a spent-icon count other than the
			// current deaths.
			int tmpLocalSkullCount = (overrideKills > 0)?overrideKills:enemyDeathCount;

			if (LevelManager.Instance != null && LevelManager.Instance.currentLevelType == LevelType.special)
			{
				
				for (int ii=0;ii<numEnemyKillsToComplete;ii++)
				{

					if (ii < tmpLocalSkullCount)
					{
						tmpStr += ":barrel_asplode:  ";						
					}
					else
					{
						tmpStr += ":barrel:  ";
					}
				}
			}
			else
			{
				for (int ii=0;ii<numEnemyKillsToComplete;ii++)
				{

					if (ii < tmpLocalSkullCount)
					{
						tmpStr += ":deadskull:  ";						
					}
					else
					{
						tmpStr += ":skull:  ";
					}
				}
			}

			cachedInstructionString = tmpStr;
			return tmpStr;

		}
		else
		{
			// With no kill goal the text is neither cached nor built.
			return "TODO: Add instructions";
		}
	}


	public bool KillShotWouldEndGame
	{
		get
		{
			if (numEnemyKillsToComplete > 0 && enemiesRemaining == 1)
			{
				return true;
			}
			return false;
		}
	}

	public bool canShowTimer
	{
		get
		{
			if (!GameState.isGameplay)
			{
				return false;
			}

			if (CameraManager.Instance == null)
			{
				return false;
			}
			// The timer is visible only in the INGAME and BULLET camera modes.
			if (CameraManager.Instance.currentMode != CamMode.INGAME && CameraManager.Instance.currentMode != CamMode.BULLET)
			{
				return false;
			}

			if (!usesTimer)
			{
				return false;
			}
			return true;
		}
	}

	public bool canTickTimer
	{
		get
		{
			if (debugDisableTimer)
			{
				return false;
			}
			if (!canShowTimer)
			{
				return false;
			}
			// Ticking needs INGAME specifically, so time stops in BULLET mode and before the alert
			// starts.
			if (CameraManager.Instance.currentMode != CamMode.INGAME)
			{
				return false;
			}

			if (!CameraManager.Instance.hasAlertStarted)
			{
				return false;
			}

			return true;
		}
	}

	public void DebugAdvanceTimer ()
	{
		timePassed += 30;
	}

	public void Update ()
	{
		if (usesTimer)
		{
			if (canTickTimer)
			{
				// Unscaled delta keeps the countdown at real-time speed whatever Time.timeScale
				// is.
				timePassed += Time.unscaledDeltaTime;
			}

			// call this outside of canTickTimer inthe case of countdown hitting zero outside of ingame (bullet overlay / between burst shots)
			if (timeRemaining <= 0 && !GameState.isWonOrFailed)
			{
				LevelManager.Instance.InitLevelFailed (FailReason.didntKillEnoughTargets);
			}	
		}
	}

	public float levelDamageBoost
	{
		get {
			// Thresholds are checked from lowest up, so the first match wins: 7 seconds left gives
			// 1.5 and 12 seconds gives 1.2.
			if (usesTimer)
			{
				// You run out of time, you do extra damage...
				if (timeRemaining < 5)
				{
					return 2;
				}
				if (timeRemaining < 10)
				{
					return 1.5f;
				}
				if (timeRemaining < 15)
				{
					return 1.2f;
				}
			}
			return 1;
		}
	}

	/// <summary>
	/// Static, so it is shared by every blob, and ManualStart resets it for each level.
	/// </summary>
	public static float totalDamageDealt = 0;

	public void ManualStart ()
	{
		// consistencyCheck here always returns true and marks the instruction text dirty.
		if (!consistencyCheck ())
		{
			return;
		}

		// In demo, we have a bunch of static barrels ready in the scene, each set deactivated
		// some set them active globally on load, and some dont. 
		// Any level that uses 2+ sets has a special group we need to activate
		// We reject/deactivate all other barrel sets (matched by prefab name):
		if (enableBarrelGroup != null)
		{
			// Only a child of barrel_groups whose name equals enableBarrelGroup stays active, and
			// every other child is deactivated.
			GameObject tmpBarrelsParent = GameObject.Find ("barrel_groups");
			if (tmpBarrelsParent == null)
			{
				Debug.LogError ("Couldn't find barrel group parent by name barrel_groups (selective enable)");
			}
			else
			{
				foreach (Transform ch in tmpBarrelsParent.transform)
				{
					ch.gameObject.SetActive (ch.name == enableBarrelGroup);
				}
			}
		}
		else
		{
			GameObject tmpBarrelsParent = GameObject.Find ("barrel_groups");
			if (tmpBarrelsParent == null)
			{
				Debug.LogError ("Couldn't find barrel group parent by name barrel_groups (disable)");
			}
			else
			{
				foreach (Transform ch in tmpBarrelsParent.transform)
				{
					ch.gameObject.SetActive (false);
				}
			}
		}
	
		// The static Instance moves to this blob only after the barrel setup, and only if the
		// check passed.
		Instance = this;
		scaledTimeWhenStarted = Time.time;
		totalDamageDealt = 0;

		// Activation comes last: the clone was created inactive, so Unity runs its components'
		// Awake only now, after the setup above.
		gameObject.SetActive (true);
	}

	public void UnloadAndCleanup ()
	{
		// Destroys the object at once instead of at the end of the frame.
		DestroyImmediate (this.gameObject);
	}

	public void RegisterIntroBiped (BipedBase inBiped)
	{
		
		// The first registered intro biped wins, and later ones are logged and ignored.
		if (introBiped != null)
		{
			Debug.LogError ("Attempt to register multiple intro bipeds...");
			return;
		}
		introBiped = inBiped;
	}

	public void RegisterEnemyDeath (DamageTaker inDamageTaker) {
		enemyDeathCount++;
		instructionStringDirty = true;
		// The equality test passes the level once, when the count reaches the goal, and further
		// deaths do not call it again.
		if (numEnemyKillsToComplete > 0 && enemyDeathCount == numEnemyKillsToComplete)
		{
			LevelManager.Instance.InitLevelPassed ();
		}

	}

	public void RegisterEnemyEscapee (BipedBase inBiped) {
		enemyEscapeeCount++;
		instructionStringDirty = true;
		if (numEnemyEscapeesToFail > 0 && enemyEscapeeCount == numEnemyEscapeesToFail)
		{
			LevelManager.Instance.InitLevelFailed (FailReason.tooManyTargetsEscaped);
		}
	}

	public List<FlareMonitor> activeMonitors = new List<FlareMonitor> ();

	public void RegisterFlare (FlareMonitor inMonitor)
	{
		// Duplicate registrations are ignored, and every call reapplies the flare states.
		if (!activeMonitors.Contains (inMonitor))
		{
			activeMonitors.Add (inMonitor);
		}
		UpdateFlares (null);
	}

	public void UpdateFlares (FlareMonitor RemoveMe)
	{
		
		// Walking backwards lets RemoveAt drop null or removed monitors without shifting entries
		// not yet visited; only monitors left at indices 0 and 1 receive SetState(true).
		for (int ii = activeMonitors.Count - 1; ii >= 0; ii--)
		{
			if (activeMonitors[ii] == null || activeMonitors[ii] == RemoveMe)
			{
				activeMonitors.RemoveAt (ii);
			}
			if (ii < activeMonitors.Count && activeMonitors[ii] != null && ii < 2) // ignore everthing after the first two
			{
				activeMonitors[ii].SetState((ii < 2));
			}
		}
	}


	public string GetSceneString
	{
		get
		{
			// Each of these three getters searches every world, and a blob that is not found
			// resolves to world 0.
			World tmpWorld = LevelDetails.Instance.WorldFromPrefabOrInstance (this);
			return tmpWorld.sceneString;
		}
	}

	public string GetBundleString
	{
		get
		{
			World tmpWorld = LevelDetails.Instance.WorldFromPrefabOrInstance (this);
			return tmpWorld.bundleString;
		}
	}

	public bool GetIsAssetBundle
	{
		get
		{
			World tmpWorld = LevelDetails.Instance.WorldFromPrefabOrInstance (this);
			return tmpWorld.isAssetBundle;
		}
	}

	public void InstantiateIntoScene (Transform parentInScene = null)
	{
		// The source is deactivated before cloning, so the clone starts inactive and the source
		// stays inactive afterwards.
		gameObject.SetActive (false);
		GameObject tmpCloneLevel = (GameObject.Instantiate (gameObject, parentInScene) as GameObject);
		LevelBlob cloneBlob = tmpCloneLevel.GetComponent<LevelBlob> ();

		// The clone is detached to the scene root and its name is reset, removing the "(Clone)"
		// suffix Unity adds, so name lookups in LevelDetails still match the prefab.
		tmpCloneLevel.transform.parent = null;
		tmpCloneLevel.name = gameObject.name;

		cloneBlob.ManualStart ();
	}

	public bool consistencyCheck ()
	{
		instructionStringDirty = true;
		return true;
	}

}
