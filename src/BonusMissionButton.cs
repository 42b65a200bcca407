/*
 * Menu button for the daily special mission. While enabled it repeatedly advances a cyclic set of
 * sub-panels and refreshes the countdown label from TimeManager, and disabling cancels this. A
 * click starts the special mission once the daily timer has completed; otherwise it shows a locked
 * popup with the time left.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class SpecialMissionButton
{

}

// Uses a cyclic list of UIWidget to cycle through the promotional stuff

public class BonusMissionButton : MonoBehaviour
{
    public UIWidget mainWidget;
    public UIWidget disabledWidget;
    public UILabel timerLabel;
    public AdPlacements myplacement;

    [Header("Public Members")]

    public float duration = 3;

    [Header("Debug (ReadOnly)")]

    public int panelState = 0;
    public float panelStartTimeStamp;

    public List<UIWidget> subPanels = new List<UIWidget>();

    public void Awake()
    {
        SetState(0);
    }

    public void OnEnable()
    {
        // First call after 1 s, then every 2.2 s. The method is found by its name string, so
        // renaming Invoked_Update silently stops the cycle.
        InvokeRepeating("Invoked_Update", 1, 2.2f);
    }

    public void OnDisable()
    {
        CancelInvoke();
    }

    public void IncState()
    {
        SetState(panelState + 1);
    }

    /// <summary>
    /// Indices at or above the panel count wrap to 0, so with three panels IncState goes from 2 to
    /// 0. A negative state shows no sub-panel, shows disabledWidget, and sets alpha to half.
    /// </summary>
    public void SetState(int inState)
    {
        panelState = inState;
        if (panelState >= subPanels.Count)
        {
            panelState = 0;
        }

        for (int i = 0; i < subPanels.Count; i++)
        {
            subPanels[i].gameObject.SetActive(i == panelState);
        }

        //disabled panel
        disabledWidget.gameObject.SetActive(panelState < 0);
        mainWidget.alpha = panelState < 0 ? 0.5f : 1;


        panelStartTimeStamp = Time.unscaledTime;
    }

    public void Invoked_Update()
    {
        IncState();
        long timeDiff = TimeManager.Instance.dailyMissionTimeLeft;
        timerLabel.text = TimeManager.FormatDay(timeDiff);
    }

    public bool ShouldShow()
    {
        return TimeManager.Instance.dailyMissionTimerComplete;
    }


    public void OnClick()
    {
        // Clicks are ignored while they are cancelled, while reward ads are missing or showing, or
        // while the menu is on its init panel.
        if (PopupManager.cancelClicks) return;

        if (RewardAds.Instance == null) return;

        if (RewardAds.Instance.isShowing) return;

        if (MenuManager.Instance.currentPanel == MenuPanel.PANEL_INIT) return;

        if (ShouldShow())
        {
            LevelManager.Instance.StartSpecialMission();
        }
        else
        {

            string mystring = "Check back in [ff6600]" + TimeManager.FormatDay(TimeManager.Instance.dailyMissionTimeLeft);

            PopupManager.ShowGenericPopup("Locked!", mystring, true,
                CB_Null,
                false,
                CB_Null,
                false,
                CB_Null,
                Icon.time, Icon.none,
                PopupEyeCandy.none
                );
        }

    }

    public void PositiveCallback()
    {
        List<Augment> rewardsAdded = InventoryManager.Instance.GenerateAdrewards(true);

        PopupManager.Instance.ShowPopup_GenericClaim(rewardsAdded, "Ka-Ching!", string.Empty, "Thanks, enjoy your loot!");

    }

    public void CB_Null()
    {

    }

}
