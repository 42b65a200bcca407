// Levels and play through the start (J25-J34, and J01's tutorial level and menu backdrop): level
// select, starting a mission, shooting, the soldiers, damage, the kill cam, the end of a mission,
// the rating prompt, the daily special mission and the attract camera; then the rules they rest
// on: difficulty and level choice for a progress, explosion falloff, pass and fail conditions,
// a projectile's speed each second and the highlight sweep along its curve.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldJobTests : IDisposable
{
    public void Dispose()
    {
        // Time.timeScale is global, and the kill-cam tests leave it slowed. It is put back to 1
        // before the engine reset, so the next test starts at normal speed.
        Time.timeScale = 1f;
        Engine.Reset();
    }

    /// <summary>
    /// Read again on each use, because Engine.Reset and restarts replace the CameraManager
    /// instance.
    /// </summary>
    static IngameCamera Cam { get { return CameraManager.Instance.cam_ingame; } }

    /// <summary>A returning player on the level select screen, in a debug build (its level picker shows) or not.</summary>
    static void LevelSelectScreen(bool debugBuild = false)
    {
        // Only the debug boot shows the level picker. The two clicks then go from the main menu
        // through the armoury to level select, and the check stops a test early if that route
        // breaks.
        if (debugBuild) GameBoot.AsDebugBuild(GameBoot.Returning);
        else GameBoot.Returning();
        GameHost.Execute("click mainMenu_play");
        GameHost.Execute("click armoury_play");
        Assert.Equal(MenuPanel.PANEL_LEVELSELECT, MenuManager.Instance.currentPanel);
    }

    /// <summary>A returning player in a main mission, past the intro.</summary>
    static void StartMission()
    {
        GameBoot.Returning();
        GameBoot.StartMission();
    }

    /// <summary>Starts the level of the debug picker's button for the type, past the intro.</summary>
    static void StartDebugLevel(string type)
    {
        LevelSelectScreen(true);
        GameHost.Execute("click debug_levels");
        // The picker's buttons are instantiated prefabs, so their object names end in "(Clone)".
        GameHost.Execute("click debug_" + type + "(Clone)");
        GameBoot.EnterLevel();
    }

    /// <summary>Runs frames until the condition holds or the seconds pass; whether it held.</summary>
    static bool WaitFor(Func<bool> condition, float seconds)
    {
        // Runs 0.1-second frames and checks the condition before each one. The final call reports
        // the state after the last frame, so a condition that turns true on the last wait still
        // counts. For example, seconds = 1 allows at most 10 waits.
        for (float t = 0; t < seconds && !condition(); t += 0.1f) GameHost.Wait(0.1f);
        return condition();
    }

    /// <summary>Where the crosshair's line crosses the given height.</summary>
    static Vector3 InSights(float height)
    {
        Transform cam = CameraManager.Instance.myCamera.transform;
        // This intersects the camera's forward ray with the horizontal plane at the given height:
        // distance = (height − cam.y) / forward.y. For example, a camera at y 10 with forward.y
        // −0.5 reaches height 1.15 at 17.7 m. The camera must not look exactly level, because
        // forward.y is the divisor.
        return cam.position + cam.forward * ((height - cam.position.y) / cam.forward.y);
    }

    static BipedBase[] Soldiers()
    {
        // Preview copies and dead soldiers are left out, so the array shrinks after a kill. Tests
        // fetch it again after a death or a respawn.
        return UnityEngine.Object.FindObjectsOfType<BipedBase>().Where(b => b.myPreviewType == PreviewType.notPreview && !b.dead).ToArray();
    }

    /// <summary>Stands the soldier where the crosshair's line crosses the given height, moved sideways
    /// by side metres, then fires.</summary>
    static void ShootAt(BipedBase b, float height = 1.15f, float side = 0)
    {
        Vector3 p = InSights(height) + CameraManager.Instance.myCamera.transform.right * side;
        // The soldier stands on the ground at y 0, so height picks where on the body the
        // crosshair's line passes. At 1.15 m J29 sees a "Body shot" toast, and the tests use 1.65
        // m for killing shots.
        b.transform.position = new Vector3(p.x, 0, p.z);
        // Fixing Unity's random seed before each shot makes any random rolls in the shot the same
        // on every run.
        UnityEngine.Random.InitState(7);
        GameHost.Execute("click fire");
    }

    [Fact]
    public void J01_NewPlayerPlaysTheTutorialLevelBackToTheMenu()
    {
        GameBoot.NewPlayer();
        GameHost.Execute("click accept");
        // Each wait lets the tutorial advance. The steps go in order: drag, zoom, fire, switch
        // weapons, then finish the targets.
        GameHost.Wait(3);
        Assert.Equal("w0_tutorial", LevelBlob.Instance.name);
        Assert.Equal(TutState.howTodrag, TutorialManager.currentState);
        GameBoot.OnScreen("Drag to aim");

        GameHost.Execute("drag 90 0");
        GameHost.Wait(3);
        Assert.Equal(TutState.howToZoom, TutorialManager.currentState);
        GameHost.Execute("zoom 1");
        GameHost.Wait(2.5f);
        Assert.Equal(TutState.howToFire, TutorialManager.currentState);
        GameHost.Execute("click fire");
        Assert.Equal(CamMode.BULLET, CameraManager.Instance.currentMode);
        GameHost.Wait(11);
        Assert.Equal(TutState.howToSwitchWeapons, TutorialManager.currentState);
        GameHost.Execute("click switchWeapon");
        GameHost.Wait(2);
        GameHost.Execute("click spotter");
        Assert.Equal(TutState.finishThem, TutorialManager.currentState);
        GameHost.Execute("click fire");
        GameHost.Wait(12);
        Assert.Equal(CamMode.WON, CameraManager.Instance.currentMode);
        // The finished tutorial is saved as the int value of TutState.doneFirstLevel under the
        // "TutState" key.
        Assert.Equal((int)TutState.doneFirstLevel, SimpleSerial.GetInt("TutState", 0));

        // The first won game asks for a rating; skipped, the menu shows with its backdrop.
        GameHost.Execute("click levelPassedContinue");
        Assert.True(GameState.isPaused);
        GameHost.Execute("click skip");
        GameHost.Wait(2);
        Assert.Equal(MenuPanel.PANEL_INTRO, MenuManager.Instance.currentPanel);
        Assert.True(LevelBlob.Instance.isDemo);
        Assert.Equal(CamMode.RANDOM, CameraManager.Instance.currentMode);
    }

    [Fact]
    public void J25_LevelSelectShowsProgressMissionInfoWarningsAndTheDebugPicker()
    {
        LevelSelectScreen(true);
        LevelSelect select = LevelSelect.Instance;
        string screen = GameHost.Screen();
        Assert.Contains("level_main/progress: 0/20", screen);
        // The sniper row has no upper limit and shows an infinity icon. Its progress bar must
        // still hold a number, not NaN.
        Assert.Contains("level_sniper/progress: 0/ :infinity:", screen);
        Assert.False(float.IsNaN(select.levelButtons0[1].myProgressBar.value));
        Assert.Contains("missionInfo/missionTitle: Sniper Training", screen);

        // The boss row shows a damage warning, and its play button is replaced by the disabled
        // LOCKED one.
        GameHost.Execute("click level_boss");
        screen = GameHost.Screen();
        Assert.Contains("missionInfo/missionTitle: Boss Missions", screen);
        Assert.Contains("damage is required!", screen);
        Assert.Contains("missionInfo/play_disabled/label: LOCKED", screen);
        Assert.DoesNotContain("missionInfo/play/label", screen);

        GameHost.Execute("click level_main");
        screen = GameHost.Screen();
        Assert.Contains("missionInfo/progress: 0 of 20", screen);
        Assert.Contains("missionInfo/play/label: PLAY", screen);
        Assert.False(select.levelInfoWidget.warningArea.gameObject.activeSelf);

        // Raising main progress to 1 directly changes the row to 1/20 once the world is switched.
        // The debug pick then loads w1_main_1, a world 1 level.
        LevelManager.Instance.Increment(0, LevelType.main);
        GameHost.Execute("click worldNext");
        GameBoot.OnScreen("level_main/progress: 1/20");
        GameHost.Execute("click debug_levels");
        screen = GameHost.Screen();
        Assert.Contains("debugTitle: DEBUG SELECT: World 1 of 2", screen);
        Assert.Contains("debugBoss: Boss: (2 )", screen);
        GameHost.Execute("click debug_main(Clone)");
        GameHost.Wait(3);
        Assert.Equal("w1_main_1", LevelBlob.Instance.name);
        Assert.Equal(LevelType.main, LevelManager.Instance.currentLevelType);
    }

    [Fact]
    public void J26_StartingAMissionUsesEnergyLoadsItAndFliesInToThePlayer()
    {
        LevelSelectScreen();
        GameHost.Execute("click level_main");
        // Five uses of energy leave too little to play, so PLAY opens the refill popup and the
        // game stays in the menu.
        for (int i = 0; i < 5; i++) Stats.Instance.ConsumeEnergy();
        GameHost.Execute("click play");
        Assert.Equal("popup_refillScreen", PopupManager.Instance.topmostWindow.name);
        Assert.True(GameState.isMenu);
        GameBoot.ClosePopup();

        Stats.Instance.AddEnergy(5);
        GameHost.Execute("click play");
        // After adding 5 energy, PLAY costs one and leaves 4, then shows the loading panel before
        // the intro camera.
        Assert.Equal(4, Stats.Instance.energy);
        Assert.Equal(MenuPanel.PANEL_LOADING, MenuManager.Instance.currentPanel);
        GameHost.Wait(4);
        Assert.Equal(CamMode.INTRO, CameraManager.Instance.currentMode);
        Assert.Equal("w0_main_0", LevelBlob.Instance.name);
        GameBoot.OnScreen("panel_intro/missionDetail: Time: [FF6600]60[-]s");
        GameHost.Execute("click intro_enterLevel");
        Assert.Equal(CamMode.INGAME, CameraManager.Instance.currentMode);
        // Entering the level parents the main camera to the in-game camera's rotation parent, so
        // that the drag input turns the view.
        Assert.Equal(CameraManager.Instance.myCamera.transform.parent, Cam.rotationParent);
        GameBoot.OnScreen("TimerUI/objective: [FF6600]3[-] targets.");
    }

    [Fact]
    public void J27_AimZoomFireHitMissBreachReloadSwitchAndBreath()
    {
        StartMission();
        GameHost.Execute("drag 100 0");
        // A 100-pixel drag turns the target rotation by more than 10 degrees. The opposite drag
        // brings it back before the zoom.
        Assert.True(Cam.xRotationTarg > 10);
        GameHost.Execute("drag -100 0");
        GameHost.Wait(1);
        GameHost.Execute("zoom 0.5");
        GameHost.Wait(1);
        GameBoot.OnScreen("zoomSlider/zoom: 1.");
        Assert.Equal(2, IngameUI.Instance.healthLabels.Count);

        // A soldier under the crosshair: tagged, the crosshair closes in; then hit.
        BipedBase[] s = Soldiers();
        Vector3 p = InSights(1.15f);
        s[0].transform.position = new Vector3(p.x, 0, p.z);
        // A fifth of a second under the crosshair is enough for tagging. After that the
        // crosshair's closing percentage is above zero.
        GameHost.Wait(0.2f);
        Assert.Equal(s[0], Cam.currentTaggingTarget);
        Assert.True(UnityEngine.Object.FindObjectsOfType<CrossHair>().Single().actualPercent > 0);
        ShootAt(s[0]);
        string screen = GameHost.Screen();
        Assert.Contains("IngameUI/ammo: x3", screen);
        // Ammo goes from 4 to 3. The hit label shows the weapon's actual damage rounded up.
        Assert.Contains("hitLabel(Clone): " + Mathf.CeilToInt(Cam.myWeapon.defactoDamage(StatType.ACTUAL)), screen);
        Assert.True(s[0].health < s[0].startHealth);
        Assert.True(WaitFor(() => Cam.myState == ShootyState.aimingAtThings, 1));

        // A near miss into the sand; the second shot works the bolt.
        s[0].transform.position += Vector3.right * 20;
        ShootAt(s[1], 1.15f, 0.35f);
        GameBoot.OnScreen("hitLabel(Clone): MISS");
        Assert.Equal(s[1].startHealth, s[1].health);
        // Between shots the bolt weapon passes through breachOrBolt and then returns to aiming.
        Assert.True(WaitFor(() => Cam.myState == ShootyState.breachOrBolt, 1));
        Assert.True(WaitFor(() => Cam.myState == ShootyState.aimingAtThings, 2));

        // With 2 rounds left after the hit and the miss, two more shots reach x0. That forces a
        // reload, which refills the clip to the weapon's chamber size.
        GameHost.Execute("click fire");
        GameHost.Wait(1.5f);
        GameHost.Execute("click fire");
        GameBoot.OnScreen("IngameUI/ammo: x0");
        Assert.True(WaitFor(() => Cam.myState == ShootyState.reloading, 1));
        Assert.True(WaitFor(() => Cam.myState == ShootyState.aimingAtThings, 3));
        GameBoot.OnScreen("IngameUI/ammo: x" + (int)Cam.myWeapon.defactoChamberSize(StatType.ACTUAL));

        // Breath can be held before the switch. Slot 1 then holds the rifle.
        GameHost.Execute("click breath");
        Assert.Equal(BreathState.active, Cam.breathState);
        GameHost.Execute("click switchWeapon");
        GameHost.Wait(1.5f);
        Assert.Equal(1, WeaponDetails.Instance.activeWeaponSlot);
        Assert.Equal(WeaponType.rifle, Cam.myWeapon.myWeaponType);

        // The rifle: a click fires one shot, holding FIRE a burst; each shot completes.
        int refires = GameBoot.LogCount("OnFireComplete while doing refire!");
        GameHost.Execute("click fire");
        GameHost.Wait(0.5f);
        Assert.Equal(3, Cam.myWeapon.bulletsLeftInClip);
        GameHost.Execute("press fire");
        GameHost.Wait(0.3f);
        GameHost.Execute("release fire");
        GameHost.Wait(0.5f);
        Assert.True(Cam.myWeapon.bulletsLeftInClip < 2);
        Assert.Equal(refires, GameBoot.LogCount("OnFireComplete while doing refire!"));
    }

    [Fact]
    public void J28_SoldiersPatrolHearTakeCoverShootFleeEscapeRespawnAndDie()
    {
        StartMission();
        BipedBase[] s = Soldiers();
        // Exactly two soldiers start the mission. The first is on its patrol points and must move
        // within 7 s.
        Assert.Equal(2, s.Length);
        Vector3 start = s[0].transform.position;
        Assert.Equal(BipedBase.SubState.idle_patrolPoints, s[0].currentSubState);
        Assert.True(WaitFor(() => s[0].transform.position != start, 7));

        // A shot into the sand nearby: the closer one comes to look, and looks about.
        ShootAt(s[1], 0.3f, 0.35f);
        Assert.Equal(BipedBase.MacroState.INVESTIGATE, s[1].currentMacroState);
        Assert.True(WaitFor(() => s[1].currentSubState == BipedBase.SubState.investigate_look, 10));
        Assert.True(s[1].GetAIScript<AI_LookingAbout>().isRunning);

        // s[0] later takes cover and fires. Its cover point is claimed, it crouches exactly when
        // that point asks for it, and a hit indicator shows incoming fire.
        Assert.True(WaitFor(() => s[0].currentSubState == BipedBase.SubState.shooting_coverFire, 20));
        Assert.True(s[0].lastCoverPoint.isClaimed);
        Assert.Equal(s[0].lastCoverPoint.crouchWhileShooting, s[0].GetAIScript<AI_Targeting>().isCrouching);
        Assert.True(WaitFor(() => IngameUI.Instance.hitIndicators.Any(h => h.isBusy), 4));

        // Under fire it flees and escapes, and a spawner refills its group back to two soldiers.
        Assert.True(WaitFor(() => s[0].currentMacroState == BipedBase.MacroState.FLEE, 8));
        Assert.True(WaitFor(() => LevelBlob.Instance.enemyEscapeeCount >= 1, 30));
        Assert.True(WaitFor(() => LevelBlob.Instance.GetComponentsInChildren<SoldierSpawner>(true).Any(sp => sp.spawnedSoldiers.Count == 2), 3));

        // Fetched again because the escape and the respawn changed the list. A shot at head height
        // kills, ragdolls and counts one death.
        BipedBase target = Soldiers()[0];
        ShootAt(target, 1.65f);
        Assert.True(target.dead);
        Assert.True(target.isRagdolled);
        Assert.Equal(BipedBase.MacroState.CATDEAD, target.currentMacroState);
        Assert.Equal(1, LevelBlob.Instance.enemyDeathCount);
    }

    [Fact]
    public void J29_BodyAndHeadDamageBarrelSplashGibsPropsAndLabels()
    {
        StartMission();
        BipedBase[] s = Soldiers();
        float weaponDamage = Cam.myWeapon.defactoDamage(StatType.ACTUAL);
        ShootAt(s[0]);
        // A body shot removes exactly the weapon's damage.
        Assert.Equal(s[0].startHealth - weaponDamage, s[0].health, 2);
        GameBoot.OnScreen("Toaster/toast(Clone)/title: Body shot");
        GameHost.Wait(1.5f);

        // The rest along another line, away from the first soldier.
        GameHost.Execute("drag 200 0");
        GameHost.Wait(1);
        // Halving the bullet resistance multiplier halves the damage taken. For example, damage
        // 100 removes 50 health.
        s[1].bulletResistanceMultiplier = 0.5f;
        ShootAt(s[1]);
        Assert.Equal(s[1].startHealth - weaponDamage * 0.5f, s[1].health, 2);
        GameHost.Wait(1.5f);

        // The barrel: it breaks, its pieces fly, and its blast kills a soldier beside it.
        Fragmentable barrel = UnityEngine.Object.FindObjectsOfType<Fragmentable>()[0];
        barrel.transform.position = InSights(0.6f);
        // The barrel sits in the sights at 0.6 m, with the soldier 2 m beside it on the ground.
        // Only the blast can kill the soldier, and it makes the first death, because s[0] was only
        // hit in the body.
        s[1].transform.position = barrel.transform.position + new Vector3(2, -0.6f, 0);
        GameHost.Execute("click fire");
        Assert.True(barrel.dead);
        Assert.All(barrel.gibs, g => Assert.Equal(GibPhase.active, g.myPhase));
        GameHost.Wait(1);
        // One second after the break, every fragment has moved from active to phase2.
        Assert.All(barrel.gibs, g => Assert.Equal(GibPhase.phase2, g.myPhase));
        Assert.True(s[1].dead);
        Assert.Equal(1, LevelBlob.Instance.enemyDeathCount);

        PhysicsObject crate = UnityEngine.Object.FindObjectsOfType<PhysicsObject>()[0];
        GameHost.Wait(1.5f);
        crate.transform.position = InSights(3);
        GameHost.Execute("click fire");
        Assert.Equal(PhysicsObject.PhysObjectState.unvirgin, crate.myState);
        // A shot crate leaves its untouched state and stops being kinematic, so physics takes
        // over.
        Assert.False(crate.myRigidBody.isKinematic);
    }

    [Fact]
    public void J30_J31_KillingShotRunsTheKillCamThenTheWinScreenGrantsXPAndLoot()
    {
        StartDebugLevel("boss");
        // With five games already ended, OK after this win leads to the double-loot offer rather
        // than a rating prompt, unlike the first won game in J32.
        SaveDataManager.Instance.playerAnalytics.numGamesEnded = 5;
        BipedBase boss = Soldiers()[0];
        int xp = Stats.Instance.XP;

        ShootAt(boss, 1.65f);
        Assert.Equal(CamMode.BULLET, CameraManager.Instance.currentMode);
        Assert.True(MotionManager.inSequence);
        // The killing shot starts the bullet camera and a slow-motion sequence with time nearly
        // stopped. Time is still slowed when the boss dies and back to exactly 1 by the win
        // screen.
        Assert.True(Time.timeScale < 0.01f);
        Assert.True(WaitFor(() => boss.dead, 8));
        Assert.True(Time.timeScale < 1f);
        Assert.True(WaitFor(() => CameraManager.Instance.currentMode == CamMode.WON, 6));
        Assert.Equal(1f, Time.timeScale);

        string screen = GameHost.Screen();
        Assert.Contains("panel_won/result: Mission Passed", screen);
        // The XP line on the screen must equal the XP actually gained, and boss progress rises to
        // 1.
        int reward = Stats.Instance.XP - xp;
        Assert.True(reward > 0);
        Assert.Contains("panel_won/xp: XP: " + reward, screen);
        Assert.Equal(1, LevelManager.Instance.GetCompletionProgress(0, LevelType.boss));

        // OK: the one-time double-loot offer, declined; back to the menu with the loot.
        GameHost.Execute("click levelPassedContinue");
        GameBoot.OnScreen("genericTitle: Free gold!");
        GameHost.Execute("click cachedPauseNo");
        GameHost.Wait(2);
        Assert.Equal(MenuPanel.PANEL_INTRO, MenuManager.Instance.currentPanel);
        Assert.Contains(InventoryManager.Instance.items, a => a != null && a.myType != AugType.none);
    }

    [Fact]
    public void J31_TimeRunningOutFailsWithItsReasonAndOKReturnsToTheMenu()
    {
        StartMission();
        // Two timer advances run the mission out of time. The loss gives its reason and leaves
        // main progress at 0, and OK counts one failed game.
        LevelBlob.Instance.DebugAdvanceTimer();
        LevelBlob.Instance.DebugAdvanceTimer();
        GameHost.Wait(0.5f);
        Assert.Equal(CamMode.LOST, CameraManager.Instance.currentMode);
        string screen = GameHost.Screen();
        Assert.Contains("panel_lost/reason: Didn't kill enough targets!", screen);
        Assert.Contains("panel_lost/result: Mission [FF6600]FAILED[-]", screen);
        Assert.Contains("panel_lost/levelPassedRetry/label: RETRY", screen);
        Assert.Equal(0, LevelManager.Instance.GetCompletionProgress(0, LevelType.main));
        GameHost.Execute("click levelPassedContinue");
        GameHost.Wait(2);
        Assert.Equal(MenuPanel.PANEL_INTRO, MenuManager.Instance.currentPanel);
        Assert.Equal(1, SaveDataManager.Instance.playerAnalytics.numGamesFailed);
    }

    [Fact]
    public void J32_FirstWonGameAsksForARatingAndSavesIt()
    {
        // A headshot kills the boss. The player continues and gives 3 stars, and the rating counts
        // only if the game pauses for the prompt.
        void WinAndRate3()
        {
            ShootAt(Soldiers()[0], 1.65f);
            Assert.True(WaitFor(() => CameraManager.Instance.currentMode == CamMode.WON, 14));
            GameHost.Execute("click levelPassedContinue");
            GameHost.Wait(0.5f);
            Assert.True(GameState.isPaused);
            GameHost.Execute("click star3");
            GameHost.Execute("click rating_ok");
            GameHost.Wait(2);
        }
        StartDebugLevel("boss");
        WinAndRate3();
        Assert.Equal(3, SaveDataManager.Instance.playerAnalytics.firstRating);
        Assert.Equal(MenuPanel.PANEL_INTRO, MenuManager.Instance.currentPanel);
        // The first rating survives a debug-build restart, so it is saved.
        GameBoot.AsDebugBuild(() => GameBoot.Restart());
        Assert.Equal(3, SaveDataManager.Instance.playerAnalytics.firstRating);

        // The tenth game's prompt skipped, the twentieth's answer is kept too.
        GameBoot.CloseAllPopups();
        // Nineteen ended games make the next one the twentieth. Two ratings already recorded, with
        // the tenth skipped, let the next answer go to secondRating and raise the count to 3.
        SaveDataManager.Instance.playerAnalytics.numGamesEnded = 19;
        SaveDataManager.Instance.playerAnalytics.numRatings = 2;
        GameHost.Execute("click mainMenu_play");
        GameHost.Execute("click armoury_play");
        GameHost.Execute("click debug_levels");
        GameHost.Execute("click debug_boss(Clone)");
        GameBoot.EnterLevel();
        WinAndRate3();
        Assert.Equal(3, SaveDataManager.Instance.playerAnalytics.secondRating);
        Assert.Equal(3, SaveDataManager.Instance.playerAnalytics.numRatings);
    }

    [Fact]
    public void J33_DailySpecialMissionIsLockedWithItsCountdownThenPlayable()
    {
        GameBoot.Returning();
        // A special mission 3000 s ago leaves 86400 − 3000 = 83400 s, about 23 h 10 min, so the
        // timer and the popup show 23h.
        SaveDataManager.Instance.playerAnalytics.LastDailyMissionTimeStamp = TimeManager.Instance.CurrentTimeWrapper - 3000;
        GameHost.Wait(3);
        GameBoot.OnScreen("bonusMission/timer: 23h");
        GameHost.Execute("click bonusMission");
        GameHost.Wait(1);
        Assert.Equal("popup_generic", PopupManager.Instance.topmostWindow.name);
        GameBoot.OnScreen("Check back in [ff6600]23h");
        GameHost.Execute("click cached_ok");
        GameHost.Wait(1);

        // Moving the last special mission back another full day unlocks it. Tapping the button
        // then loads the special level with its barrel objective.
        SaveDataManager.Instance.playerAnalytics.LastDailyMissionTimeStamp -= 86400;
        GameHost.Execute("click bonusMission");
        GameBoot.EnterLevel();
        Assert.Equal(LevelType.special, LevelManager.Instance.currentLevelType);
        Assert.Equal("w0_special_0", LevelBlob.Instance.name);
        GameBoot.OnScreen(":barrel:");
    }

    [Fact]
    public void J34_MenuShowsTheLastWorldsDemoLevelWithTheAttractCamera()
    {
        GameBoot.Returning();
        Assert.Equal("w0_demo", LevelBlob.Instance.name);
        Assert.Equal(CamMode.RANDOM, CameraManager.Instance.currentMode);
        RandomFocusCamera attract = CameraManager.Instance.cam_random;
        FocusPoint first = attract.currentFocusPoint;
        Assert.NotNull(first);
        // Within 20 s the attract camera moves on to another focus point.
        GameHost.Wait(20);
        Assert.NotEqual(first, attract.currentFocusPoint);

        // A look target handed to the attract camera: it turns to it.
        Transform view = attract.myCamera.transform;
        Transform mark = new GameObject("mark").transform;
        mark.position = view.position + new Vector3(30, -5, 10);
        attract.OverrideLookTarget(mark);
        GameHost.Wait(0.5f);
        // Half a second after the override, the camera points within one degree of the mark.
        Assert.True(Vector3.Angle(view.forward, mark.position - view.position) < 1);

        // The menu backdrop follows the last played world, so world 1 loads w1_demo after a
        // restart.
        SaveDataManager.Instance.playerAnalytics.lastPlayedWorldID = 1;
        GameBoot.Restart();
        Assert.Equal("w1_demo", LevelBlob.Instance.name);
    }

    [Fact]
    public void Rules_DifficultyAndLevelForAProgress()
    {
        GameBoot.Returning();
        LevelManager lm = LevelManager.Instance;
        // At progress 10, difficulty is 1.3 for main levels and 1.2 for sniper levels. The level
        // picks show that main progress 3, sniper 0 and boss 3 already fall in world 1.
        Assert.Equal(1.3f, lm.DifficultyForProgress(0, LevelType.main, 10), 4);
        Assert.Equal(1.2f, lm.DifficultyForProgress(0, LevelType.sniper, 10), 4);
        Assert.Equal("w0_main_0", lm.GetLevelForProgress(0, LevelType.main, 0).name);
        Assert.Equal("w1_main_1", lm.GetLevelForProgress(0, LevelType.main, 3).name);
        Assert.Equal("w1_sniper_0", lm.GetLevelForProgress(0, LevelType.sniper, 0).name);
        Assert.Equal("w1_boss_1", lm.GetLevelForProgress(0, LevelType.boss, 3).name);

        // Soldiers' health follows the difficulty of the player's progress.
        for (int i = 0; i < 10; i++) lm.Increment(0, LevelType.main);
        GameHost.Execute("click mainMenu_play");
        GameHost.Execute("click armoury_play");
        GameHost.Execute("click level_main");
        GameHost.Execute("click play");
        GameBoot.EnterLevel();
        Assert.Equal(95f * 1.3f, Soldiers()[0].startHealth, 2);
    }

    [Fact]
    public void Rules_ExplosionDamageFallsOffWithDistanceAndResistance()
    {
        GameObject go = new GameObject("barrel");
        DamageTaker barrel = go.AddComponent<DamageTaker>();
        barrel.myDamageType = DamageTaker.DamageType.explosion;
        barrel.damageStrength = 400;
        barrel.damageRadius = 10;
        DamageTaker target = new GameObject("target").AddComponent<DamageTaker>();
        target.health = 1000;
        // Strength 400 with radius 10 gives 400 at the centre and 0 at the edge. At 5 m it gives
        // 300, three quarters rather than half, so the falloff is not linear.
        Assert.Equal(400f, target.SimulateDamageFromSource(barrel, Vector3.zero, Vector3.zero, false), 2);
        Assert.Equal(300f, target.SimulateDamageFromSource(barrel, Vector3.zero, new Vector3(5, 0, 0), false), 2);
        Assert.Equal(0f, target.SimulateDamageFromSource(barrel, Vector3.zero, new Vector3(10, 0, 0), false), 2);
        target.explosionResistanceMultiplier = 0.5f;
        // An explosion resistance multiplier of 0.5 halves the 300 at 5 m to 150. The same hit
        // with the final flag set gives 1500.
        Assert.Equal(150f, target.SimulateDamageFromSource(barrel, Vector3.zero, new Vector3(5, 0, 0), false), 2);
        Assert.Equal(1500f, target.SimulateDamageFromSource(barrel, Vector3.zero, new Vector3(5, 0, 0), true), 2);
    }

    [Fact]
    public void Rules_KillsPassEscapesAndTimeFailAndExtraTimeCountsOnce()
    {
        StartMission();
        LevelBlob blob = LevelBlob.Instance;
        blob.DebugAdvanceTimer();
        float left = blob.timeRemaining;
        // Extra time adds exactly the given seconds to what remains.
        blob.addTime(10);
        Assert.Equal(left + 10, blob.timeRemaining, 2);

        // Two escapes keep play going and the third fails the mission with its reason. After a
        // retry, three deaths win it and raise main progress to 1.
        blob.RegisterEnemyEscapee(null);
        blob.RegisterEnemyEscapee(null);
        Assert.True(GameState.isGameplay);
        blob.RegisterEnemyEscapee(null);
        Assert.True(GameState.isFailed);
        Assert.Equal("Too many targets escaped!", LevelManager.Instance.lastFailReason);

        GameHost.Wait(1);
        GameHost.Execute("click levelPassedRetry");
        GameBoot.EnterLevel();
        blob = LevelBlob.Instance;
        blob.RegisterEnemyDeath(null);
        blob.RegisterEnemyDeath(null);
        Assert.True(GameState.isGameplay);
        blob.RegisterEnemyDeath(null);
        Assert.True(GameState.isWon);
        Assert.Equal(1, LevelManager.Instance.GetCompletionProgress(0, LevelType.main));
    }

    [Fact]
    public void J30_SlowMotionEasesInAndAFinishedSequenceTakesTheNextKillCam()
    {
        StartMission();
        MotionManager motion = MotionManager.Instance;
        BipedBase[] s = Soldiers();

        // Not started at once, time slows from normal speed towards the held speed.
        motion.RegisterKillCam(s[0], 0.5f, 0.25f);
        GameHost.Wait(0.1f);
        Assert.True(Time.timeScale > 0.8f);
        GameHost.Wait(0.5f);
        Assert.True(Time.timeScale < 0.8f);
        Assert.True(WaitFor(() => !MotionManager.inSequence, 4));
        Assert.Equal(1f, Time.timeScale);

        // Back at normal speed, the next kill cam starts.
        motion.RegisterKillCam(s[1], 0.5f, 0.25f, true);
        Assert.True(MotionManager.inSequence);
        Assert.Equal(s[1], motion.currentTarget);
    }

    [Fact]
    public void Rules_AProjectileFliesItsSpeedEachSecondAtAnyFrameRate()
    {
        ShootForward shot = new GameObject("projectile").AddComponent<ShootForward>();
        // Thirty steps of 1/30 s, then sixty of 1/60 s, both move the projectile its forwardSpeed.
        // Its movement therefore scales with frame time, not with the frame count.
        for (int i = 0; i < 30; i++) Engine.Step(1f / 30f);
        Assert.Equal(shot.forwardSpeed, shot.transform.position.z, 1);
        for (int i = 0; i < 60; i++) Engine.Step(1f / 60f);
        Assert.Equal(shot.forwardSpeed * 2, shot.transform.position.z, 1);
    }

    [Fact]
    public void Rules_HighlightSweepFollowsItsCurveToTheEndThenWaits()
    {
        Highlighter sweep = new GameObject("highlighter").AddComponent<Highlighter>();
        sweep.topNodes = new System.Collections.Generic.List<Transform> { new GameObject("t0").transform, new GameObject("t1").transform };
        sweep.bottomNodes = new System.Collections.Generic.List<Transform> { new GameObject("b0").transform, new GameObject("b1").transform };
        sweep.topNodes[1].position = new Vector3(10, 0, 0);
        sweep.bottomNodes[1].position = new Vector3(10, -1, 0);
        sweep.positionCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        sweep.opacityCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
        sweep.useCurve = true;
        // After 0.5 s on a linear curve, the top point is halfway along the 10 m line, at x 5. So
        // the curve's 0..1 spans one second end to end, and after 1.2 s the sweep is waiting.
        for (int i = 0; i < 5; i++) Engine.Step(0.1f);
        Assert.Equal(5f, Shader.GetGlobalVector("_highlightTop").x, 1);
        for (int i = 0; i < 7; i++) Engine.Step(0.1f);
        Assert.Equal(Highlight.waiting, sweep.myState);
    }

    /// <summary>A soldier sent to walk to a point runs on to cover once there, shoots, flees, and its escape
    /// fails the mission when its escape action says so.</summary>
    [Fact]
    public void J28_SoldierWalkingToAPointRunsToCoverAndItsEscapeCanFailTheMission()
    {
        StartMission();
        BipedBase s = Soldiers()[0];
        // With levelFailed as its escape action, this soldier's escape ends the mission with "The
        // mission target escaped" rather than only adding to the escape count.
        s.escapedAction = BipedBase.ResponseAction.levelFailed;
        s.sel_WalkPoint();
        Assert.True(WaitFor(() => s.currentMacroState == BipedBase.MacroState.SHOOTING, 20));
        Assert.Equal(BipedBase.SubState.shooting_seekingCover, s.currentSubState);
        // Sent to walk, it switches to shooting and seeks cover first. It is within 1 m of its
        // cover point before it opens fire.
        Assert.True(WaitFor(() => s.currentSubState == BipedBase.SubState.shooting_coverFire, 10));
        Assert.True(Vector3.Distance(s.lastCoverPoint.transform.position, s.transform.position) < 1);

        Assert.True(WaitFor(() => s.hasEscaped, 35));
        Assert.True(GameState.isFailed);
        Assert.Equal("The mission target escaped", LevelManager.Instance.lastFailReason);
    }

    /// <summary>A soldier with no cover of its group shoots from where it stands; its spawner, whose patrol
    /// group has no path, still puts a standing soldier in its place after the kill.</summary>
    [Fact]
    public void J28_SoldierWithoutCoverShootsWhereItStandsAndASpawnerWithoutAPathStillRespawns()
    {
        StartMission();
        BipedBase s = Soldiers()[1];
        // No cover point belongs to the red group, so after the hit it fires from where it stands.
        // lastCoverPoint stays null and it moves less than 0.5 m.
        s.myCoverGroup = CoverGroup.red;
        ShootAt(s);
        Vector3 at = s.transform.position;
        Assert.True(WaitFor(() => s.currentSubState == BipedBase.SubState.shooting_coverFire, 3));
        Assert.Null(s.lastCoverPoint);
        Assert.True(Vector3.Distance(at, s.transform.position) < 0.5f);

        SoldierSpawner spawner = s.mySpawner;
        // A patrol group with no path and an idle default state still let the spawner refill to
        // two. The new soldier takes the idle_anim state.
        spawner.myPatrolGroup = PatrolGroup.red;
        spawner.defaultSubState = BipedBase.SubState.idle_anim;
        Assert.True(WaitFor(() => Cam.myState == ShootyState.aimingAtThings, 3));
        ShootAt(s, 1.65f);
        Assert.True(s.dead);
        Assert.True(WaitFor(() => spawner.spawnedSoldiers.Count == 2, 3));
        Assert.Equal(BipedBase.SubState.idle_anim, spawner.spawnedSoldiers[1].currentSubState);
    }

    /// <summary>A soldier put back by the level reset and killed again goes limp again and counts as a kill again.</summary>
    [Fact]
    public void J29_SoldierPutBackByTheResetAndKilledAgainRagdollsAndCountsAgain()
    {
        StartMission();
        BipedBase s = Soldiers()[0];
        ShootAt(s, 1.65f);
        Assert.True(s.ragdoll.isRagdolled);
        // The kill counter is read after the first kill, so the check shows that the second kill
        // adds exactly one.
        int kills = ChallengeType.kill_guys.GetCounter();

        // The reset revives the soldier and ends its ragdoll. A second headshot then kills it and
        // ragdolls it again.
        SelectableManager.Instance.ResetEverything();
        Assert.False(s.dead);
        Assert.False(s.ragdoll.isRagdolled);
        Assert.True(WaitFor(() => Cam.myState == ShootyState.aimingAtThings, 3));
        ShootAt(s, 1.65f);
        Assert.True(s.dead);
        Assert.True(s.ragdoll.isRagdolled);
        Assert.Equal(kills + 1, ChallengeType.kill_guys.GetCounter());
    }
}
