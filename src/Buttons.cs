/*
 * Turns a UI button or a keyboard key into one game command: each component holds a ButtonType,
 * and OnClick switches on it to drive the menu, popup, pause, camera, level and stats singletons.
 * Clicks reach OnClick directly, through OnPress when activateOnPress is set, or through Update
 * when keyboardKey is pressed. Before dispatch, OnClick drops the click if an open popup blocks
 * this button type, or if a press has already fired it. After dispatch it plays the button sound.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

public class Buttons : MonoBehaviour
{


    /// <summary>
    /// When set, OnPress fires the command on touch-down instead of waiting for release, and then
    /// swallows the click that follows.
    /// </summary>
    [Header("Debug (ReadOnly)")]
    public bool activateOnPress = false;
    /// <summary>
    /// Set by OnPress after it fires a command, and cleared by the next OnClick that reaches the
    /// check, which then does nothing.
    /// </summary>
    [Header("Debug (ReadOnly)")]
    public bool ignoreNextClick = false;
    /// <summary>
    /// Logs every click through LogError, before any filtering, so clicks stand out in the console.
    /// </summary>
    public bool debugClicks = false;

    /// <summary>
    /// KeyCode.None turns keyboard polling off; any other key calls OnClick through the same
    /// filters as a tap.
    /// </summary>
    public KeyCode keyboardKey = KeyCode.None;
    public void Update()
    {

        if (keyboardKey != KeyCode.None)
        {
            // GetKeyDown is true only on the frame the key goes down, so holding the key fires
            // once.
            if (Input.GetKeyDown(keyboardKey))
                OnClick();
        }
    }

    /// <summary>
    /// Only acts when activateOnPress is set. On press (inState true) it fires the command at once;
    /// on release it only logs.
    /// </summary>
    public void OnPress(bool inState)
    {
        if (activateOnPress)
        {
            if (inState)
            {
                Debug.Log((inState ? "PRESS on " : "UNPRESS on ") + gameObject + " MSG " + myType);

                OnClick();
                // This is set after OnClick returns, so the press's own click is not swallowed;
                // only the click event that follows the release is dropped.
                ignoreNextClick = true;
            }
            else
            {
                Debug.Log((inState ? "PRESS on " : "UNPRESS on ") + gameObject + " MSG " + myType);
                // nop.
            }
        }
    }

    /// <summary>
    /// Used by the leaderboard popup below for all three of its buttons, so any choice leads on to
    /// the login popup.
    /// </summary>
    public void Callback_Open_Login_UI()
    {
        PopupManager.Instance.ShowPopup_Login(Callback_Null);
    }
    /// <summary>
    /// Passed to the login popup as its completion callback when nothing should follow.
    /// </summary>
    public void Callback_Null()
    {
       
    }
    /// <summary>
    /// Set to 0 or 1 only by the dbg_prev and dbg_next buttons.
    /// </summary>
    public static int testWorldIndex = 0;

    public ButtonType myType;
    /// <summary>
    /// Order matters: the popup block is checked before ignoreNextClick, so a blocked click returns
    /// without consuming a pending ignore.
    /// </summary>
    public void OnClick()
    {
        if (debugClicks)
        {
            Debug.LogError("Click on " + myType + " GO=" + this);
        }
        // While PopupManager.cancelClicks is set, only button types whose AllowedOnPopupWindow
        // returns true get through; the rest return here, before the click sound.
        if (PopupManager.cancelClicks && !myType.AllowedOnPopupWindow())
        {
            Debug.LogError("Popup Manager canceling clicks on type " + myType);
            return;
        }

        if (ignoreNextClick)
        {
            ignoreNextClick = false;
            return;
        }
        bool stopCompletionSound = false;

        switch (myType)
        {
            default:
                Debug.Log("UnHandled button click on GameObject " + gameObject + " command = " + myType);
                break;
            case ButtonType.trap:
                Debug.Log(" Unhandled button press on " + gameObject);
                break;
            case ButtonType.dbg_disable_debug:
                QuickStats.isDebugBuild = false;
                MenuManager.Instance.SetPanel(MenuPanel.PANEL_INIT);
                MenuManager.Instance.SetPanel(MenuPanel.PANEL_INTRO);
                gameObject.SetActive(false);
                break;
            case ButtonType.dragarea_test:
                break;
            case ButtonType.fire:
                Debug.LogError("moved the fire button");
                break;
            case ButtonType.mainMenu_debug:

                Debug.Log("unset");
                break;
            case ButtonType.switchWeapon:
                CameraManager.Instance.SwitchWeapon();
                break;
            case ButtonType.levelPassedContinue:
                WinLosePanel.Instance.OkClicked(true);
                break;
            case ButtonType.levelPassedRetry:
                // A retry needs energy. At energy 0 the button opens the energy flow instead;
                // otherwise it marks the level lost and reloads the last level prefab with its
                // level type.
                if (Stats.Instance.energy > 0)
                {
                    GameState.SetState(GameState.State.lost);
                    LevelManager.Instance.LoadLevelPrefab(LevelManager.Instance.lastLoadedPrefab, LevelManager.Instance.currentLevelType);
                }
                else
                {
                    Stats.Instance.EnergyClicked();
                }
                break;
            case ButtonType.intro_enterLevel:
                SoundManager.Instance.PlaySound(SoundID.fancy);
                CameraManager.Instance.sel_DoIngameBehaviour();
                break;
            case ButtonType.cached_ok:
                // The callback is read from the topmost window before PopDown and invoked after
                // it, so it runs with the window already closed. A null cached delegate would
                // throw when invoked. The cancel and close cases below follow the same pattern.
                MenuManager.ButtonCallback okCallback = PopupManager.Instance.topmostWindow.cachedOkFunction;
                PopupManager.Instance.topmostWindow.PopDown();
                okCallback();
                break;
            case ButtonType.cached_cancel:
                MenuManager.ButtonCallback cancelCallback = PopupManager.Instance.topmostWindow.cachedCancelFunction;
                PopupManager.Instance.topmostWindow.PopDown();
                cancelCallback();
                break;
            case ButtonType.cached_close:
                MenuManager.ButtonCallback closeCallback = PopupManager.Instance.topmostWindow.cachedCloseFunction;
                PopupManager.Instance.topmostWindow.PopDown();
                closeCallback();
                break;

            case ButtonType.dbg_next:
                // GameObject.Find only finds active objects by exact name, so both debug panels
                // must be active. Each click toggles only their first children, showing one page
                // and hiding the other.
                GameObject.Find("!_panel_dbg_0").transform.GetChild(0).gameObject.SetActive(false);
                GameObject.Find("!_panel_dbg_1").transform.GetChild(0).gameObject.SetActive(true);
                testWorldIndex = 1;
                break;
            case ButtonType.dbg_prev:
                GameObject.Find("!_panel_dbg_0").transform.GetChild(0).gameObject.SetActive(true);
                GameObject.Find("!_panel_dbg_1").transform.GetChild(0).gameObject.SetActive(false);
                testWorldIndex = 0;
                break;

            case ButtonType.dbg_level0:
                // Toggles the whole CameraManager object; when it comes back on, the mode is
                // forced to INGAME.
                if (CameraManager.Instance.gameObject.activeSelf)
                {
                    CameraManager.Instance.gameObject.SetActive(false);
                }
                else
                {
                    CameraManager.Instance.gameObject.SetActive(true);
                    CameraManager.Instance.SetMode(CamMode.INGAME);
                }
                break;
            // Each click flips the GunLayer bit in the culling mask with XOR, hiding or showing
            // that layer. For layer 8, 1 << 8 is 256, so a mask with that bit set loses it.
            // NameToLayer returns -1 for an unknown name, and C# masks the shift count, so 1 << -1
            // toggles bit 31. dbg_level2 does the same for NoProjector.
            case ButtonType.dbg_level1:
                ////device hide gun
                CameraManager.Instance.myCamera.cullingMask ^= 1 << LayerMask.NameToLayer("GunLayer");
                break;
            case ButtonType.dbg_level2:
                ////device matrix just level
                CameraManager.Instance.myCamera.cullingMask ^= 1 << LayerMask.NameToLayer("NoProjector");
                break;
            case ButtonType.dbg_level3:
                SelectableManager.Instance.DebugToggleSelectables();
                break;
            case ButtonType.ingame_escape_unknown_trigger:
                GameObject myRoot = GameObject.Find("Cam_Ingame_Root");
                // Flips the enabled state of the Camera on Cam_Ingame_Root; this throws if that
                // object is not found or has no Camera.
                myRoot.GetComponent<Camera>().enabled = !myRoot.GetComponent<Camera>().enabled;
                break;
            case ButtonType.pause:
                // Pausing is refused with a toast until the tutorial has reached doneFirstLevel.
                if (TutorialManager.AtLeast(TutState.doneFirstLevel))
                {
                    CameraManager.Instance.Pause();
                }
                else
                {
                    JarLoader.DisplayToastMessage("Not yet!");
                }
                break;
            case ButtonType.unpause:
                PauseUI.Instance.UnPause();
                break;
            case ButtonType.cachedPauseOK:
                PauseUI.Instance.MessageOKFunction();
                break;
            case ButtonType.cachedPauseYes:
                PauseUI.Instance.MessageYesFunction();
                break;
            case ButtonType.cachedPauseNo:
                PauseUI.Instance.MessageNoFunction();
                break;
            case ButtonType.reallyExitYes:
                PauseUI.Instance.OnClickReallyExitYes();
                break;
            case ButtonType.reallyExitNo:
                PauseUI.Instance.OnClickReallyExitNo();
                break;
            case ButtonType.pauseContinue:
                PauseUI.Instance.OnClickPauseContinue();
                break;
            case ButtonType.pauseExit:
                PauseUI.Instance.OnClickPauseExit();
                break;
            case ButtonType.pauseStoreYes:
                break;
            case ButtonType.pauseStoreNo:
                break;
            // Both debugYes and debugNo call OnClickDebugNo.
            case ButtonType.debugYes:
            case ButtonType.debugNo:
                PauseUI.Instance.OnClickDebugNo();
                break;


            case ButtonType.worldNext:
                LevelSelect.Instance.OnClickWorldNext();
                break;
            case ButtonType.worldPrevious:
                LevelSelect.Instance.OnClickWorldPrevious();
                break;
            case ButtonType.mainMenu_play:
                MenuManager.Instance.SetPanel(MenuPanel.PANEL_WEAPON);
                break;
            case ButtonType.mainMenu_back:
                // In game, Back returns to the ingame panel. In menus it unwinds the deepest open
                // state first, in this order: weapon picking, weapon mods, pending level select,
                // level select panel, intro panel, then any other panel.
                if (GameState.anyInGame)
                {
                    MenuManager.Instance.SetPanel(MenuPanel.PANEL_INGAME);
                }
                else
                {
                    // All three flags require an active WeapSelect. Mods means any focusType other
                    // than COUNT. Level select means no focus but pendingMinStats set.
                    bool isPicking = (WeapSelect.Instance != null
                    && WeapSelect.Instance.gameObject.activeInHierarchy
                    && WeapSelect.Instance.currentState == WeapSelect.State.selectingWeapons);
                    bool isMods = (WeapSelect.Instance != null
                        && WeapSelect.Instance.gameObject.activeInHierarchy
                        && !(WeapSelect.Instance.focusType == UpgradeType.COUNT));
                    bool isLevelSelect = (WeapSelect.Instance != null
                    && WeapSelect.Instance.gameObject.activeInHierarchy
                    && WeapSelect.Instance.focusType == UpgradeType.COUNT
                    && WeapSelect.pendingMinStats != null);
                    // isPicking is tested first, so weapon picking wins even when a mod focus is
                    // also set.
                    if (isPicking)
                    {
                        WeapSelect.Instance.weaponTypeWidget.UserHitBack();
                    }
                    else if (isMods)
                    {
                        WeapSelect.Instance.SelectNone();
                    }
                    else if (isLevelSelect)
                    {
                        MenuManager.Instance.SetPanel(MenuPanel.PANEL_LEVELSELECT);
                    }
                    else if (MenuManager.Instance.currentPanel == MenuPanel.PANEL_LEVELSELECT)
                    {
                        MenuManager.Instance.SetPanel(MenuPanel.PANEL_WEAPON);
                    }
                    else if (MenuManager.Instance.currentPanel == MenuPanel.PANEL_INTRO)
                    {
                        // From the intro panel, Back opens the back screen, whose exitGame button
                        // quits.
                        MenuManager.Instance.ShowBackScreen();
                    }
                    else
                    {
                        // Any other panel goes to the intro; the event is logged under the same
                        // Backscreen category as exitGame.
                        GoogleAnalytics.Instance.LogEvent("Backscreen", "User Stayed!");
                        MenuManager.Instance.SetPanel(MenuPanel.PANEL_INTRO);
                    }
                }
                break;
            case ButtonType.dlc_error_return:
                MenuManager.ReturnFromGame();
                break;



            case ButtonType.mainmenu_options:
                MenuManager.Instance.SetPanel(MenuPanel.PANEL_OPTIONS);
                // Opening options also calls UpdateNotifications with false.
                OneSignalManager.Instance.UpdateNotifications(false);
                break;
            case ButtonType.mainMenu_shop:
                MenuManager.Instance.SetPanel(MenuPanel.PANEL_SHOP);
                break;
            case ButtonType.mainmenu_inventory:
                MenuManager.Instance.SetPanel(MenuPanel.PANEL_INVENTORY);
                break;
            case ButtonType.mainmenu_dailyrewards:
                MenuManager.Instance.SetPanel(MenuPanel.PANEL_REWARDS);
                break;
            case ButtonType.mainmenu_challenge:
                MenuManager.Instance.SetPanel(MenuPanel.PANEL_CHALLENGE);
                break;

            case ButtonType.loginbutton:
                PopupManager.Instance.ShowPopup_Login(Callback_Null);
                break;

            case ButtonType.purchaseTypeSelection:
                Debug.Log("Disabled but entry left in popupmanager just incase ");
                break;

            case ButtonType.energyButton:
                Stats.Instance.EnergyClicked();
                break;
            case ButtonType.xpButton:
                Stats.Instance.XPClicked();
                break;
            case ButtonType.showLeaderboards_mainMenu:
                // Without an authenticated local user, a popup offers gold for logging in instead
                // of the leaderboard.
                if (Social.localUser != null && Social.localUser.authenticated)
                {
                    Social.ShowLeaderboardUI();
                }

                else
                {
                    PopupManager.ShowGenericPopup("Not logged in!", "Free gold for logging in!", true,
                        Callback_Open_Login_UI,
                        false, Callback_Open_Login_UI, false,
                        Callback_Open_Login_UI, AugType.none, AugType.gold, PopupEyeCandy.none


                        );
                }
                break;
            case ButtonType.showLeaderboards_inPopup:
                // The in-popup variant logs in through the most recently active LoginModule; if
                // there is none, the click only plays the sound.
                if (Social.localUser != null && Social.localUser.authenticated)
                {
                    Social.ShowLeaderboardUI();
                }
                else if (LoginModule.lastActive != null)
                {
                    LoginModule.lastActive.LoginClicked();
                }
                break;
            case ButtonType.exitGame:
                GoogleAnalytics.Instance.LogEvent("Backscreen", "User Exited!");
                Application.Quit();
                break;
            case ButtonType.rateGame:
                // Opens the Google Play store page for this app's own identifier.
                Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
                break;
            case ButtonType.moreGames:
                Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Studio");
                break;
        }
        // Every click that passes the two early returns ends here, including unhandled types, so
        // the button sound plays for all of them.
        if(!stopCompletionSound)
        {
            SoundManager.Instance.PlaySound(SoundID.buttonPressed);
        }
    }
}
