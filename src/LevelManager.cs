/*
 * Singleton that tracks which level is loaded, turns saved completion counts into a level choice
 * and a difficulty, and drives loading, unloading and the win or lose outcome. Progress per group
 * and type is stored through SimpleSerial. GetLevelForProgress and DifficultyForProgress read it,
 * and InitLevelPassed increments it, so each win moves the next pick forward. LoadLevelPrefab and
 * PreloadLastPlayedLevelAsBackdrop both go through LoadLevel. LoadLevel records the current world,
 * type and index, cleans up the old level, then either instantiates directly in test mode or hands
 * off to SceneLoader with success and failure callbacks. The outcome methods check GameState so
 * that a level resolves only once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour
{
	public const string LEVELCOMPLETION = "levelcompletion";
	public bool flipFlop;
	[Header("Debug (Readonly)")]
	public string lastFailReason = "value_not_set";
	public int currentLevelIndex;
	public int currentLevelWorld;
	public LevelBlob lastLoadedPrefab;
	/// <summary>
	/// Scale factors for DifficultyForProgress: each world group adds 10% to the multiplier and
	/// each completed level adds 3%.
	/// </summary>
	public float worldMultiplier2 = 0.1f;
	public float progressMultiplier2 = 0.03f;
	/// <summary>
	/// Health of a biped at difficulty 1; DefaultBipedHealth multiplies it by the computed
	/// difficulty.
	/// </summary>
	public float baseBipedHealth1 = 95;
	public LevelType currentLevelType = LevelType.main;
	/// <summary>
	/// Static, so it survives the instance; InitLevelFailed sets it false and InitLevelPassed sets
	/// it true.
	/// </summary>
	public static bool wonLastGame;

	public LevelManager ()
	{
	}

	public void Awake ()
	{
		// The first instance becomes the shared Instance; any later copy deactivates its own
		// GameObject, so later copies stay inactive.
		if (LevelManager.Instance == null) {
			LevelManager.Instance = this;
		} else {
			this.gameObject.SetActive (false);
			return;
		}
	}

	public static bool isTestLoad {
		get {
			// True when no Bootstrap is present, for example when a level scene is played on its
			// own; LoadLevel then instantiates directly instead of going through SceneLoader.
			return Bootstrap.Instance == null;
		}
	}

	public static bool isSpecialMode {
		get {
			return LevelManager.Instance.currentLevelType == LevelType.special;
		}
	}

	public int GetCompletionProgress (int inGroup, LevelType inType)
	{
		// The key joins the prefix, the group and the type's integer value with underscores, so
		// group 0 and a type valued 2 read "levelcompletion_0_2". An unsaved key reads as 0, so a
		// fresh save starts at the first level.
		return SimpleSerial.GetInt (LEVELCOMPLETION + "_" + inGroup.ToString () + "_" + ((int)inType).ToString (), 0);
	}

	public void SetCompletionProgress (int inGroup, LevelType inType, int newValue)
	{
		SimpleSerial.SetInt (LEVELCOMPLETION + "_" + inGroup.ToString () + "_" + ((int)inType).ToString (), newValue, true);
	}

	public void Increment (int inGroup, LevelType inType)
	{
		// Read-modify-write on the saved count, so one call advances the next level pick by
		// exactly one step.
		int completionProgress = this.GetCompletionProgress (inGroup, inType);
		this.SetCompletionProgress (inGroup, inType, completionProgress + 1);
	}

	public int groupFromWorld (int inWorld)
	{
		// Every world maps to group 0, so all progress lookups share group 0.
		return 0;
	}

	public int worldFromGroup (int inGroup, LevelType inType, int inProgress)
	{
		// For group 0 the world alternates with progress: main progress 3 gives world 1, sniper is
		// shifted by one so progress 3 gives world 0, and special and demo always use world 0; any
		// other group gives world 0.
		if (inGroup == 0) {
			if (inType == LevelType.special || inType == LevelType.demo) {
				return 0;
			}
			if (inType == LevelType.sniper) {
				return (1 + inProgress) % 2;
			}
			return inProgress % 2;
		} else {
			return 0;
		}
	}

	public LevelBlob GetLevelForProgress (int inWorldGroup, LevelType inType, int currentProgress)
	{
		int worldIndex = 0;
		if (inWorldGroup == 0) {
			worldIndex = this.worldFromGroup (inWorldGroup, inType, currentProgress);
		}
		World world = LevelDetails.Instance.WorldAtIndex (worldIndex);
		List<LevelBlob> levels = (inType == LevelType.main) ? world.mainLevels : world.ArrayForType (inType);
		int levelIndex = currentProgress;
		// Boss uses two progress steps per level, so progress 5 picks level 2. Main plays its
		// first ten levels in order and other types their first six; after that the index comes
		// from RandomIndexFromProgress.
		if (inType == LevelType.boss) {
			levelIndex = currentProgress / 2;
		} else if (inType == LevelType.main) {
			if (levelIndex >= 10) {
				levelIndex = this.RandomIndexFromProgress (currentProgress, 0, levels.Count);
			}
		} else if (levelIndex >= 6) {
			levelIndex = this.RandomIndexFromProgress (currentProgress, 0, levels.Count);
		}
		// Wraps an index past the end of the list, so progress 7 on a four-level list gives index
		// 3.
		if (levelIndex >= levels.Count) {
			levelIndex %= levels.Count;
		}
		return levels [levelIndex];
	}

	public int RandomIndexFromProgress (int inProgress, int min, int max)
	{
		// A fixed seed makes the sequence repeatable. The result is the inProgress-th draw, so a
		// given progress always picks the same level, and progress 0 returns 0.
		System.Random random = new System.Random (224488);
		int result = 0;
		for (int i = 0; i < inProgress; i++) {
			result = random.Next (min, max);
		}
		return result;
	}

	public float DifficultyForProgress (int inWorldGroup, LevelType inType, int inProgress)
	{
		// Multipliers grow linearly: group 0 and progress 10 give wM 1 and pM 1.3, so difficulty
		// is 1.3 and biped health is 123.5 at the default 95. Sniper and rifle ignore progress and
		// use a flat 1.2 times wM.
		float wM = 1 + inWorldGroup * worldMultiplier2;
		float pM = 1 + inProgress * progressMultiplier2;
		if (inType == LevelType.sniper || inType == LevelType.rifle) {
			return 1 * wM * 1.2f;
		} else {
			return 1 * wM * pM;
		}
	}

	public float DefaultBipedHealth (int inWorldGroup, LevelType inType, int inProgress)
	{
		return this.DifficultyForProgress (inWorldGroup, inType, inProgress) * baseBipedHealth1;
	}

	public float DifficultyForLevel (LevelBlob inBlob, LevelType inType)
	{
		// Starts from the current level. A given blob overrides the world and index through
		// LevelDetails, but the type stays currentLevelType. The difficulty itself comes from the
		// saved progress of that group and type.
		int world = this.currentLevelWorld;
		LevelType type = this.currentLevelType;
		int levelIndex = this.currentLevelIndex;
		if (inBlob != null) {
			world = LevelDetails.Instance.WorldIndexFromPrefabOrInstance (inBlob);
			type = this.currentLevelType;
			levelIndex = LevelDetails.Instance.GetLevelIndexFromInstanceOrPrefab (world, inBlob, inType);
		}
		if (levelIndex == -1) {
			Debug.LogError ("This blob probably hasn't been set up properly yet");
		}
		int completionProgress = this.GetCompletionProgress (this.groupFromWorld (world), type);
		return this.DifficultyForProgress (this.groupFromWorld (world), type, completionProgress);
	}

	public float DefaultBipedHealth (LevelBlob inBlob)
	{
		return this.DifficultyForLevel (null, this.currentLevelType) * this.baseBipedHealth1;
	}

	public void StartSpecialMission ()
	{
		// Marks the bonus mission as played on the last popup chain, then loads the special level
		// that group 0 progress selects.
		PopupChain.lastInstance.bonusMissionPlayed = true;
		int group = 0;
		LevelType levelType = LevelType.special;
		int completionProgress = LevelManager.Instance.GetCompletionProgress (group, levelType);
		LevelBlob levelPrefab = LevelManager.Instance.GetLevelForProgress (group, levelType, completionProgress);
		this.LoadLevelPrefab (levelPrefab, levelType);
	}

	private void LoadLevel (LevelBlob inBlobPrefab, LevelType inLevelType, SceneLoader.CallbackFunction inCallFunction, SceneLoader.FailFunction inFailFunction)
	{
		// World, type and index are recorded here because DifficultyForLevel and InitLevelPassed
		// read these fields to refer to the loaded level.
		this.lastLoadedPrefab = inBlobPrefab;
		this.currentLevelWorld = LevelDetails.Instance.WorldIndexFromPrefabOrInstance (inBlobPrefab);
		this.currentLevelType = inLevelType;
		this.currentLevelIndex = LevelDetails.Instance.GetLevelIndexFromInstanceOrPrefab (this.currentLevelWorld, inBlobPrefab, inLevelType);
		// Demo levels, used as menu backdrops, keep the current game state and music and are not
		// counted as played.
		if (!inBlobPrefab.isDemo) {
			GameState.SetState (GameMode.LOADING);
			SoundManager.Instance.StopAll (SoundID.music_main);
		}
		// One load at a time: a busy SceneLoader makes this return without loading and without
		// calling either callback.
		if (SceneLoader.Instance.isLoading) {
			Debug.Log ("LoadLevel( prefab ) - Aborting due to busy SceneLoader");
			return;
		}
		if (!isTestLoad) {
			this.UnloadCurrentLevelAndCleanup ();
		}
		if (!inBlobPrefab.isDemo) {
			Stats.Instance.ClearSessionStats ();
			SaveDataManager.Instance.playerAnalytics.numLevelsPlayed++;
			GoogleAnalytics.Instance.LogEvent ("Stats", "LevelsPlayed", string.Empty, (long)SaveDataManager.Instance.playerAnalytics.numLevelsPlayed);
		}
		// In test mode the level is instantiated under the Bootstrap test object and the success
		// callback runs at once. Otherwise SceneLoader's coroutine is started on this component
		// and receives both callbacks.
		if (isTestLoad) {
			inBlobPrefab.InstantiateIntoScene (Bootstrap.testInstance.transform);
			inCallFunction ();
		} else {
			base.StartCoroutine (SceneLoader.Instance.CoLoadScene (inBlobPrefab, inCallFunction, inFailFunction));
		}
	}

	public void LoadLevelPrefab (LevelBlob inPrefab, LevelType inType)
	{
		// Goes through Instance, so the load runs on the singleton even when this is called on
		// another copy.
		LevelManager.Instance.LoadLevel (inPrefab, inType, new SceneLoader.CallbackFunction (this.LevelLoadingCallback), new SceneLoader.FailFunction (this.LevelLoadingFailedCallback));
	}

	public void PreloadLastPlayedLevelAsBackdrop ()
	{
		if (SceneLoader.Instance.isLoading) {
			Debug.Log ("PreloadLastPlayedLevelAsBackdrop - Aborting due to busy SceneLoader");
			return;
		}
		if (MenuManager.Instance != null) {
			MenuManager.Instance.tempLoadingPanel.gameObject.SetActive (true);
		}
		this.UnloadCurrentLevelAndCleanup ();
		// The backdrop is the first demo level of the last played world; the menu's test flag
		// forces world 2.
		int worldID = SaveDataManager.Instance.playerAnalytics.lastPlayedWorldID;
		if (MenuManager.Instance != null && MenuManager.Instance.testLoadBackdrop3ToFail) {
			worldID = 2;
		}
		LevelBlob backdropPrefab = LevelDetails.Instance.GetLevelPrefab (worldID, LevelType.demo, 0);
		this.LoadLevel (backdropPrefab, LevelType.demo, new SceneLoader.CallbackFunction (this.BackdropLoadingCallback), new SceneLoader.FailFunction (this.BackdropLoadingFailedCallback));
	}

	public void LevelLoadingCallback ()
	{
		Debug.Log ("Default Level Loading Callback");
		// Success path for normal levels: resets the popup nag count, enters INGAME, then notifies
		// the menu and the camera.
		if (PopupChain.lastInstance != null) {
			PopupChain.lastInstance.nagsSinceLastMenu = 0;
		}
		GameState.SetState (GameMode.INGAME);
		if (MenuManager.Instance != null) {
			MenuManager.Instance.OnLevelLoaded ();
		}
		CameraManager.Instance.LoadingComplete ();
	}

	public void LevelLoadingFailedCallback (string inReason)
	{
		// Falls back to the MENU state; MenuManager.Instance is used without a null check here.
		GameState.SetState (GameMode.MENU);
		MenuManager.Instance.OnLevelLoadingFailed (inReason);
	}

	[ContextMenu("BDL")]
	public void BackdropLoadingCallback ()
	{
		// A backdrop is not expected in test mode, so this logs an error and pauses the editor.
		if (LevelManager.isTestLoad) {
			Debug.LogError (" got backdrop callback in test mode! ");
			Debug.Break ();
		}
		if (MenuManager.Instance != null) {
			MenuManager.Instance.tempLoadingPanel.gameObject.SetActive (false);
		}
		if (MenuManager.Instance != null) {
			MenuManager.Instance.OnBackdropLoaded ();
		}
		CameraManager.Instance.LoadingComplete ();
	}

	public void BackdropLoadingFailedCallback (string inReason)
	{
		MenuManager.Instance.OnBackdropLoadingFailed (inReason);
	}

	public void UnloadCurrentLevelAndCleanup ()
	{
		// SelectableManager.Instance is used unchecked, so it must exist; every other manager is
		// cleaned only if present. LEVEL_RESET is entered only when a game was in progress.
		SelectableManager.Instance.ResetEverything ();
		if (GameState.anyInGame) {
			GameState.SetState (GameMode.LEVEL_RESET);
		}
		if (CameraManager.Instance != null) {
			CameraManager.Instance.Cleanup ();
		}
		if (LevelBlob.Instance != null) {
			LevelBlob.Instance.UnloadAndCleanup ();
		}
		if (FocusManager.Instance != null) {
			FocusManager.Instance.Cleanup ();
		}
		if (CoverManager.Instance != null) {
			CoverManager.Instance.Cleanup ();
		}
		if (ExitManager.Instance != null) {
			ExitManager.Instance.Cleanup ();
		}
		if (PathManager.Instance != null) {
			PathManager.Instance.Cleanup ();
		}
		if (IngameUI.Instance != null) {
			IngameUI.Instance.Cleanup ();
		}
		if (MotionManager.Instance != null) {
			MotionManager.Instance.ClearAll ();
		}
		if (AugManager.Instance != null) {
			AugManager.Instance.Cleanup ();
		}
		if (Toaster.Instance != null) {
			Toaster.Instance.Cleanup ();
		}
	}

	public void InitLevelFailed (FailReason inReason)
	{
		// Maps each listed reason to its message; a reason not listed here returns without failing
		// the level.
		switch (inReason) {
		case FailReason.protectedTarget:
			this.InitLevelFailed ("Protected target was damaged");
			break;
		case FailReason.TODO:
			this.InitLevelFailed ("The text for this fail reason hasn't been finalised");
			break;
		case FailReason.targetEscaped:
			this.InitLevelFailed ("The mission target escaped");
			break;
		case FailReason.tooManyTargetsEscaped:
			this.InitLevelFailed ("Too many targets escaped!");
			break;
		case FailReason.didntKillEnoughTargets:
			this.InitLevelFailed ("Didn't kill enough targets!");
			break;
		case FailReason.targetWasAlerted:
			this.InitLevelFailed ("The target was alerted");
			break;
		}
	}

	public static void StopIngameMusic ()
	{
		if (SoundManager.Instance != null) {
			SoundManager.Instance.StopAll (SoundID.music_main);
			SoundManager.Instance.StopAll (SoundID.music_timer);
			SoundManager.Instance.StopAll (SoundID.music_sunnyday);
		}
	}

	public void InitLevelFailed (string inReason)
	{
		LevelManager.StopIngameMusic ();
		if (MenuManager.Instance != null) {
			MenuManager.Instance.PreloadInterstitial ();
		}
		// Only the first outcome counts: after a win or an earlier fail this logs an error and
		// changes nothing. Otherwise the fail is counted, analytics are saved, the reason is
		// stored and the state becomes LOST.
		if (GameState.isWon) {
			Debug.LogError ("Attempt to call LevelFailed after LevelPassed or already Failed");
		} else if (GameState.isFailed) {
			Debug.LogError ("Attempt to call LevelFailed after it has already failed!");
		} else {
			SaveDataManager.Instance.playerAnalytics.numLevelsFailed++;
			GoogleAnalytics.Instance.LogEvent ("Stats", "LevelsFailed", string.Empty, (long)SaveDataManager.Instance.playerAnalytics.numLevelsFailed);
			SaveDataManager.SaveAnalytics ();
			LevelManager.Instance.lastFailReason = inReason;
			CameraManager.Instance.SetPendingFail ();
			GameState.SetState (GameMode.LOST);
			LevelManager.wonLastGame = false;
		}
	}

	public void InitLevelPassed ()
	{
		LevelManager.StopIngameMusic ();
		if (MenuManager.Instance != null) {
			MenuManager.Instance.PreloadInterstitial ();
		}
		// Same one-outcome guard as InitLevelFailed.
		if (GameState.isWonOrFailed) {
			Debug.LogError ("Attempt to call LevelPassed after LevelFailed or already Passed");
		} else {
			// The first pass marks the tutorial's first level as done and refreshes the in-game
			// progress bars.
			if (!TutorialManager.AtLeast (TutState.doneFirstLevel)) {
				TutorialManager.currentState = TutState.doneFirstLevel;
				IngameUI.mustUpdateLeftHandedness = true;
				IngameUI.Instance.UpdateProgressBars ();
				TutorialManager.ignoreDoubleLootAfterTutorial = true;
			}
			SaveDataManager.Instance.playerAnalytics.numlevelsCompleted++;
			GoogleAnalytics.Instance.LogEvent ("Stats", "LevelsComplete", string.Empty, (long)SaveDataManager.Instance.playerAnalytics.numlevelsCompleted);
			SaveDataManager.SaveAnalytics ();
			CameraManager.Instance.SetPendingCompletion ();
			GameState.SetState (GameMode.WON);
			LevelManager.wonLastGame = true;
			// Advances saved progress for the current group and type, so the next
			// GetLevelForProgress call picks the following level.
			this.Increment (this.groupFromWorld (LevelManager.Instance.currentLevelWorld), LevelManager.Instance.currentLevelType);
		}
	}

	public void RegisterEscapee (BipedBase inBiped)
	{
	}

	public void RegisterEnemyDeath (DamageTaker inSelectable)
	{
	}

	/// <summary>
	/// Set by the first Awake; most methods here reach the singleton through it.
	/// </summary>
	public static LevelManager Instance = null;
}
