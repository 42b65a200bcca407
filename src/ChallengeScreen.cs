/*
 * Builds and runs the challenges menu. It shows a scrolling column with one header and at most one
 * icon per challenge type, plus a fixed pair of daily challenge icons: the daily reward augment
 * and a silver cash reward. ReloadIcons rebuilds the whole layout. This happens when Update finds
 * isCacheDirty raised after the bootstrap has finished, and when the saved daily challenge or its
 * day changes, which is checked once per second. Selection is kept as an index into loadedIcons or
 * a daily flag, not as icon references, because every rebuild destroys and recreates all icons.
 * StoreSelection and RestoreSelection bracket a rebuild to carry the selection across it.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An IconContainer whose IconClicked and ButtonClicked overrides receive events from the icons it
/// registers with SetNotifyIconContainer.
/// </summary>
public class ChallengeScreen : IconContainer
{
    #region Members


    /// <summary>
    /// Set by the first instance to wake; any later instance deactivates its own GameObject in
    /// Awake.
    /// </summary>
    public static ChallengeScreen Instance;
    [Header("Public Members")]
    public Info_Challenge infoPanel;
    public UIWidget dailyChallengeWidget;
    public UIWidget dummyCenterTarget;

    public UILabel challengeLabel, timerLabel;

    public UIWidget headerTemplate;

    /// <summary>
    /// Divides the scroll panel width to size the cells, and is the row length that columnCounter
    /// is compared against.
    /// </summary>
    public float numColumns = 4f;

    // target for daily challenge reward icons
    public UIWidget challengeIconHolder, challengeIconHolder2;
    public UIWidget fixedChallengesHighlight;
    public UIPanel scrollViewPanel;

    /// <summary>
    /// Update drives its alpha from scrollFadeTimer, and OnScroll resets it to 1.
    /// </summary>
    public UIScrollBar scollBarWidget;

    public float highlightAlpha = 1f;
    public float lowlightAlpha = 0.25f;

    [Header("Debug (ReadOnly)")]
    public bool isCacheDirty;
    

    /// <summary>
    /// When set, the next rebuild in Update selects the first icon whose challenge is complete but
    /// unclaimed, or the daily pair if there is none; it is cleared after that rebuild.
    /// </summary>
    public bool autoSelectUnclaimed;

    /// <summary>
    /// Icons in layout order. Their count and order depend only on which challenge types have
    /// challenges, not on challenge states, so an index into this list stays valid across rebuilds.
    /// </summary>
    public List<ItemIcon> loadedIcons;

    /// <summary>
    /// Header copies, one per challenge type per rebuild; DestroyIcons destroys them.
    /// </summary>
    public List<UIWidget> loadedStuff;

    public ItemIcon lastSelectedIcon;

    /// <summary>
    /// True while the daily pair is selected; counter and state buttons then act on the daily
    /// variants.
    /// </summary>
    public bool isDailySelected = false;

    /// <summary>
    /// Holds a position in loadedIcons, not a challenge type: the first icon whose shown challenge
    /// is complete but unclaimed, or -1 if there is none.
    /// </summary>
    public int lowestUnclaimedChallengeType = -1;
    /// <summary>
    /// Makes the first ReloadIcons after OnEnable select the daily pair.
    /// </summary>
    public bool selectFirstIcon;
    public Challenge lastSelectedChallenge;

    public bool lastSelectedChallengeIsDailyChallenge;

    /// <summary>
    /// Snapshot taken in ReloadIcons; UpdateDailyChallenge compares it with save data to detect a
    /// new daily challenge.
    /// </summary>
    public Challenge currentDailyChallenge;

    public long currentDailyChallengeDay;


    /// <summary>
    /// Recreated on every rebuild and kept out of loadedIcons, so IndexOf returns -1 for them.
    /// </summary>
    public ItemIcon dailyChallengeIcon1, dailyChallengeIcon2;
    /// <summary>
    /// While true, IconClicked and ButtonClicked skip their own handling.
    /// </summary>
    public bool isTweening;
    /// <summary>
    /// Unscaled time of the last UpdateDailyChallenge call, used to run that call at most once per
    /// real second.
    /// </summary>
    public float lastUpdateTime;
    public Color originalDailyChallengeHighlightColor = Color.white;

    /// <summary>
    /// Only the first rebuild adds the center component to the icon of the first challenge type.
    /// </summary>
    public bool isFirstIconRefresh = true;
    #endregion

    public override void OnEnable()
    {
        // Resets the flags so that the next Update rebuilds the grid, auto-selects an unclaimed
        // reward if one exists, and lets the rebuild select the daily pair; it also clears
        // challenge blobs through ReminderManager.
        base.OnEnable();
        selectFirstIcon = true;
        isTweening = false;
        isCacheDirty = true;
        autoSelectUnclaimed = true;
        lowestUnclaimedChallengeType = -1;
        
        ReminderManager.ClearBlobs( BlobType.challengeBlob );

    }

    public void InvalidateCache()
    {
        isCacheDirty = true;
    }

    public override void Awake()
    {
        base.Awake();

        // Only the first instance registers; duplicates disable themselves and stop here.
        if (Instance == null)
        {
            Instance = this;

        }
        else
        {
            gameObject.SetActive(false);
            return;
        }
    }
    
    /// <summary>
    /// -1 while the daily pair is selected, because those icons are not in loadedIcons.
    /// </summary>
    public int lastSelectedIconIndex = -1;
    public bool wasDaily;
    /// <summary>
    /// Snapshot taken by StoreSelection; -1 means no regular icon was selected.
    /// </summary>
    public int previousIndex = -1;
    /// <summary>
    /// Seconds left in the scrollbar fade. Because alpha is Clamp01 of this value, only the final
    /// second shows as a fade.
    /// </summary>
    public float scrollFadeTimer;

    /// <summary>
    /// Captures the selection as plain values. ReloadIcons destroys the icons and may itself select
    /// the daily pair, which would overwrite isDailySelected and lastSelectedIconIndex.
    /// </summary>
    public void StoreSelection()
    {
        wasDaily = isDailySelected;
        previousIndex = lastSelectedIconIndex;
    }

    /// <summary>
    /// Reapplies the stored selection to the rebuilt icons, and does nothing when neither the daily
    /// flag nor an index was stored.
    /// </summary>
    public void RestoreSelection()
    {
        if (wasDaily)
        {
            IconClicked(dailyChallengeIcon1);
        }
        else if (previousIndex > -1)
        {
            IconClicked(loadedIcons[previousIndex]);
        }
    }

    public IEnumerator DelayedSelect( int inId = 1 )
    {
		// Real-time wait, unaffected by Time.timeScale; afterwards a negative inId selects the
		// daily pair and any other value selects loadedIcons[inId].
		yield return new WaitForSecondsRealtime(0.1f);

        if ( inId > -1 )
        {
            IconClicked(loadedIcons[inId]);
        }
        else
        {
            IconClicked(dailyChallengeIcon1);
        }
    }
    
    public void Update()
    {
        if (Bootstrap.BootstrapFinished && isCacheDirty)
        {
            isCacheDirty = false;

            StoreSelection();
            ReloadIcons();
            // Restores the previous selection first, so the auto-select below (applied 0.1 s
            // later) overrides it when it applies.
            RestoreSelection();

            // An unclaimed reward found in this rebuild takes priority; otherwise the daily pair
            // is chosen on an auto-select pass or when no regular icon was selected before.
            // Example: on enable with nothing to claim, lowestUnclaimedChallengeType stays -1, so
            // DelayedSelect(-1) picks the daily pair.
            if ( autoSelectUnclaimed && lowestUnclaimedChallengeType > -1 )
            {
                StartCoroutine(DelayedSelect( lowestUnclaimedChallengeType ));
            }
            else if ( autoSelectUnclaimed || previousIndex == -1 )
            {
                StartCoroutine(DelayedSelect( -1 ));
            }
            // Both flags are reset so that later invalidations only restore the previous
            // selection.
            autoSelectUnclaimed = false;
            lowestUnclaimedChallengeType = -1;
        }

        // Starting from 1.88, the alpha stays at 1 for about 0.88 s and then falls linearly to 0
        // over the last second.
        if ( scrollFadeTimer > 0f )
        {
            scrollFadeTimer -= Time.unscaledDeltaTime;

            scollBarWidget.alpha = Mathf.Clamp01( scrollFadeTimer );
        }

        // Throttles the daily challenge refresh to once per real second.
        if (Time.unscaledTime > lastUpdateTime + 1.0f)
        {
            lastUpdateTime = Time.unscaledTime;

            UpdateDailyChallenge();
        }
    }

    public void OnScroll()
    {
        // Only a selected regular icon loses its center component; the daily pair centers on
        // dummyCenterTarget instead.
        if (isDailySelected == false && lastSelectedIcon != null)
        {
            lastSelectedIcon.RemoveCenterComponent();
        }

        scollBarWidget.alpha = 1f;
        // Restarts the fade that Update applies.
        scrollFadeTimer = 1.88f;
    }

    public void UpdateDailyChallenge()
    {
        ChallengeState cs = ChallengeExtension.GetChallengeState(currentDailyChallenge, true);
        // Incomplete shows the remaining time, complete but unclaimed shows a claim prompt, and
        // any other state shows the countdown to the next daily challenge.
        if (ChallengeState.incomplete == cs)
        {
            long timeLeft = TimeManager.Instance.dailyChallengeTimeLeft;
            timerLabel.text = "Time Left:\n" + TimeManager.FormatDay(timeLeft);
        }
        else
        {
            if (cs == ChallengeState.complete_unclaimed)
            {
                timerLabel.text = "Claim me!";
            }
            else
            {
                long timeLeft = TimeManager.Instance.dailyChallengeTimeLeft;
                timerLabel.text = "Next:\n " + TimeManager.FormatDay(timeLeft);
            }
        }

        ChallengeManager.Instance.CheckDailyChallengeDay();

        // ReloadIcons retakes both snapshot values, so this branch fires once per change.
        if (currentDailyChallenge != (Challenge)SaveDataManager.Instance.playerAnalytics.currentDailyChallenge
        || currentDailyChallengeDay != SaveDataManager.Instance.playerAnalytics.currentDailyChallengeDay)
        {
            Debug.Log("Looks like the Daily Challenge updated...");

            ReloadIcons();
        }
    }

    public void DestroyIcons()
    {
        // Walks backward with a bounds check. The null checks skip entries whose objects were
        // already destroyed in earlier rebuilds, since loadedStuff keeps those entries.
        for (int i = loadedIcons.Count - 1; i >= 0; i--)
        {
            if (i < loadedIcons.Count && loadedIcons[i] != null)
            {
                // Immediate destruction removes the old icons from the panel before ReloadIcons
                // creates their replacements in the same call.
                DestroyImmediate(loadedIcons[i].gameObject);
            }
        }

        for (int i = loadedStuff.Count - 1; i >= 0; i--)
        {
            if (i < loadedStuff.Count && loadedStuff[i] != null)
            {
                DestroyImmediate(loadedStuff[i].gameObject);
            }
        }
        if (dailyChallengeIcon1 != null)
        {
            DestroyImmediate(dailyChallengeIcon1.gameObject);
        }
        if (dailyChallengeIcon2 != null)
        {
            DestroyImmediate(dailyChallengeIcon2.gameObject);
        }
    }

    /// <summary>
    /// Destroys the old layout, then places one header per challenge type and one icon for the
    /// current tier of that type, and finally recreates the two daily icons. The tier shown is the
    /// first challenge of the type that is not yet claimed; when all are claimed, the last one is
    /// shown faded with a tick.
    /// </summary>
    void ReloadIcons()
    {
        // Listed in enum order, so IndexOf(target) below equals the challenge's integer value.
        List<Challenge> allChallenges = new List<Challenge>();
        for (int i = 0; i < ChallengeManager.MAX_ITEMS; ++i)
        {
            Challenge challenge = (Challenge)i;
            allChallenges.Add(challenge);
        }
        if (Stats.Instance != null)
        {
            Stats.Instance.CheckCompletion();
        }

        isCacheDirty = false;
        ChallengeManager.Instance.CheckDailyChallengeDay();
        currentDailyChallenge = (Challenge)SaveDataManager.Instance.playerAnalytics.currentDailyChallenge;
        currentDailyChallengeDay = SaveDataManager.Instance.playerAnalytics.currentDailyChallengeDay;
        DestroyIcons();

        loadedIcons = new List<ItemIcon>();
        string lastHeaderString = String.Empty;
        int headerCounter = 0;
        int typeCounter = 0;
        int columnCounter = 0;
        int rowCounter = 0;
        int challengeTypeCounter = 0;


        // Cells are square. Example: a panel width of 800 with 4 columns gives (200 - 8) * 0.5 =
        // 96 for both width and height.
        float cellWidth = ((scrollViewPanel.width / numColumns) - 8.0f);

        cellWidth *= 0.5f;
        float cellHeight = cellWidth;
        
        float scrollXStart = 100;
        
        // Vertical space taken by each header: the header height plus 36.
        var marginBetweenHeaderAndContainer = headerTemplate.height + 4.0f * 9.0f;

        // Offset that keeps the column below the daily challenge area: the daily widget height
        // plus 22, minus its local y, minus 178.
        float halfDailyWindowHeight = (dailyChallengeWidget.height + (2.0f * 11.0f)) - dailyChallengeWidget.transform.localPosition.y - 178.0f;
        HeaderTemplate lastHeader = null;

        int safeOutCounter = 0;
        // Every iteration advances typeCounter by exactly one, whether or not the type has
        // challenges; safeOutCounter caps the loop at 100 iterations.
        while ( typeCounter < ChallengeManager.MAX_TYPES && safeOutCounter < 100 )
        {
            safeOutCounter++;

            float yPos = 0f;
            ChallengeType currentType = (ChallengeType)typeCounter;
            bool clear = ChallengeTypeExtension.ShouldClearOnsession(currentType);
            bool triplet = false;

            string currentHeaderString = "  " + ChallengeTypeExtension.GetHeader(currentType);

            bool diffString = currentHeaderString != lastHeaderString;

            // A new row starts when the header text changes or the row is full, but only if the
            // current row already holds an icon.
            if (diffString || columnCounter >= numColumns)
            {
                if (columnCounter > 0)
                {
                    columnCounter = 0;

                    rowCounter++;
                }
            }

            // Each row lowers y by cellHeight, and each header already placed lowers it by the
            // margin. Example: cellHeight 96, row 2, 3 headers, margin 60 and
            // halfDailyWindowHeight 50 give -192 - 180 - 50 - 30 = -452.
            yPos = 0.0f - cellHeight * rowCounter - headerCounter * marginBetweenHeaderAndContainer - halfDailyWindowHeight - marginBetweenHeaderAndContainer / 2.0f;

            // A header is created for every type, including types that are later skipped for
            // having no challenges.
            GameObject aHeader = GameObject.Instantiate(headerTemplate.gameObject);
            aHeader.transform.parent = scrollViewPanel.transform;
            aHeader.transform.localPosition = new Vector3(10f, yPos, 0f);
            aHeader.transform.localScale = Vector3.one;

            HeaderTemplate aHeaderTemplate = aHeader.GetComponent<HeaderTemplate>();
            lastHeader = aHeaderTemplate;
            aHeaderTemplate.statLabel.text = "12347";
            aHeaderTemplate.headerLabel.text = currentHeaderString;
            // Prefixes the type and a running count so that the copies can be told apart in the
            // hierarchy.
            aHeaderTemplate.headerLabel.name = currentType.ToString() + "_" + loadedStuff.Count + "_" + aHeaderTemplate.headerLabel.name;
            loadedStuff.Add(aHeader.GetComponent<UIWidget>());

            headerCounter++;

            challengeTypeCounter++;

            lastHeaderString = currentHeaderString;

            aHeaderTemplate.gameObject.SetActive(true);

            // Uses the header count after this header was added, so the icon sits below its own
            // header. With the numbers above: -192 - 240 - 50 - 48 - 6 = -536. x is the same for
            // every icon: 100 + 48 = 148.
            yPos = 0.0f - cellHeight * rowCounter - headerCounter * marginBetweenHeaderAndContainer - halfDailyWindowHeight - cellWidth / 2.0f - 6.0F;
            float xPos = scrollXStart + cellWidth * 0.5f;

            List<Challenge> challengesOfType = new List<Challenge>();

            for (int i = 0; i < ChallengeManager.MAX_ITEMS; ++i)
            {
                Challenge challenge = (Challenge)i;

                if (ChallengeExtension.GetChallengeType(challenge) == currentType)
                {
                    challengesOfType.Add(challenge);
                }
            }

            bool isUnclaimed = false;

            int challengeIndex = -1;

            // Picks the first challenge of this type that is not claimed; isUnclaimed is set only
            // when that challenge is complete but unclaimed. Example: the states claimed,
            // complete_unclaimed, incomplete give index 1 with isUnclaimed true.
            for (int i = 0; i < challengesOfType.Count; ++i)
            {

                Challenge challenge = challengesOfType[i];
                ChallengeState challengeState = ChallengeExtension.GetChallengeState(challenge, false);

                if ((int)ChallengeExtension.GetChallengeType(challenge) == typeCounter)
                {
                    if (challengeState != ChallengeState.claimed && challengeIndex == -1)
                    {
                        challengeIndex = i;
                        if (challengeState == ChallengeState.complete_unclaimed)
                        {
                            isUnclaimed = true;
                        }
                    }
                }
            }

            if (challengesOfType.Count == 0)
            {
                Debug.Log("Skipping challenge type " + (ChallengeType)typeCounter);
                typeCounter++;
            }
            else
            {
                Debug.Log(" doing challenge id " + typeCounter + " relevant = " + challengesOfType.Count + " lu= " + challengeIndex);
            

                bool complete = false;

                int idToUse = challengeIndex;

                // Every tier is claimed, so the last tier is shown as done.
                if ( challengeIndex == -1 )
                {
                    idToUse = challengesOfType.Count - 1;
                    complete = true;
                    Debug.Log("seems complete");
                }

                Challenge target = challengesOfType[idToUse];
                
                int targetIndex = allChallenges.IndexOf(target);

                // Records the loadedIcons position this icon is about to take, and only for the
                // first such icon in this rebuild.
                if ( !complete && isUnclaimed && lowestUnclaimedChallengeType == -1 )
                {
                    lowestUnclaimedChallengeType = loadedIcons.Count;
                }

                Augment augment = ChallengeManager.Instance.ItemAt(targetIndex);
                ItemIcon icon = ItemIcon.CreateForItem(augment, transform, false, false, false, false);

                if ( complete )
                {
                    icon.itemSprite.alpha = 0.5f;
                    icon.ShowDayLabel(":tick:", false, false);
                }

                if (isUnclaimed)
                {
                    icon.backgroundSprite.spriteName = "NewButton_Outline";
                    icon.ShowBackground(true);
                }
                
                // The icon keeps its header so that IconClicked can copy the header's stat text
                // into the info panel.
                icon.linkedheader = lastHeader;
                icon.linkedChallenge = target;
                icon.linkedheader.ManualStart(target, clear, triplet);
                
                icon.isSelectable = true;
                icon.SetNotifyIconContainer(this);
                icon.ColorBasedOnChallenge(target, false);
                icon.ShowStack(false);

                icon.mainWidget.height = (int)cellHeight;
                icon.mainWidget.width = (int)cellWidth;
                // Lets a drag that starts on an icon scroll the panel.
                icon.gameObject.AddComponent<UIDragScrollView>();

                if (isFirstIconRefresh && typeCounter == 0)
                {
                    icon.AddCenterComponent();
                }

                icon.transform.parent = scrollViewPanel.transform;
                icon.transform.localPosition = new Vector3(xPos, yPos, 0.0f);
                icon.transform.localEulerAngles = Vector3.zero;
                icon.transform.localScale = Vector3.one;
                icon.name = ((int)ChallengeExtension.GetChallengeType(target)) + "_" + loadedIcons.Count + "_" + icon.name;

                loadedIcons.Add(icon);

                columnCounter++;

                typeCounter++;
            }
        }

        isFirstIconRefresh = false;

        // Hides the template itself; only its copies, activated below, are shown.
        headerTemplate.gameObject.SetActive(false);

        challengeLabel.text = "Challenges " + ChallengeManager.Instance.NumCompleted() + "/" + ChallengeManager.MAX_ITEMS;

        ActivateIcons();

        // The reward augment is shown at its default stack size, and the silver augment uses the
        // saved cash reward as its stack. Both daily icons link to the template's HeaderTemplate
        // and have their BoxCollider2D disabled; they are selected through BGClicked and the
        // IconClicked calls in this class.
        Augment dailyAugment = AugManager.Instance.UniqueAugmentForType(ChallengeExtension.augType(currentDailyChallenge));
        dailyAugment.actualStackSize = dailyAugment.defaultStackSize;
        dailyChallengeIcon1 = ItemIcon.CreateForItem(dailyAugment, challengeIconHolder.transform, false, true, false, false);
        dailyChallengeIcon1.ExpandToGrid(challengeIconHolder.transform, challengeIconHolder.transform,0);
        dailyChallengeIcon1.SetBasedOnHeight();
        dailyChallengeIcon1.gameObject.SetActive(true);
        dailyChallengeIcon1.SetNotifyIconContainer(this);
        dailyChallengeIcon1.ShowBackground(false);
        dailyChallengeIcon1.ColorBasedOnChallenge(currentDailyChallenge, true);
        dailyChallengeIcon1.linkedheader = headerTemplate.GetComponent<HeaderTemplate>();
        dailyChallengeIcon1.linkedheader.ManualStart(currentDailyChallenge,false,true);
        dailyChallengeIcon1.GetComponent<BoxCollider2D>().enabled = false;
        dailyChallengeIcon1.linkedChallenge = currentDailyChallenge;


        Augment silverAugment = AugManager.Instance.UniqueAugmentForType(AugType.silver);
        silverAugment.actualStackSize = SaveDataManager.Instance.playerAnalytics.dailyChallengeCashreward;
        dailyChallengeIcon2 = ItemIcon.CreateForItem(silverAugment, challengeIconHolder2.transform, false, false, false, false);
        dailyChallengeIcon2.ExpandToGrid(challengeIconHolder2.transform, challengeIconHolder2.transform,0);
        dailyChallengeIcon2.SetBasedOnHeight();
        dailyChallengeIcon2.gameObject.SetActive(true);
        dailyChallengeIcon2.SetNotifyIconContainer(this);
        dailyChallengeIcon2.ShowBackground(false);
        dailyChallengeIcon2.ColorBasedOnChallenge(currentDailyChallenge, true);
        dailyChallengeIcon2.linkedheader = headerTemplate.GetComponent<HeaderTemplate>();
        dailyChallengeIcon2.linkedheader.ManualStart(currentDailyChallenge,false,true);
        dailyChallengeIcon2.GetComponent<BoxCollider2D>().enabled = false;
        dailyChallengeIcon2.linkedChallenge = currentDailyChallenge;

        // Only the first rebuild after OnEnable selects the daily pair here.
        if (selectFirstIcon)
        {
            selectFirstIcon = false;

            IconClicked(dailyChallengeIcon1);

        }
    }

    public void ActivateIcons()
    {
        // Headers and icons are enabled only after all of them have been placed.
        for (int i = 0; i < loadedIcons.Count; ++i)
        {
            if (loadedIcons[i] != null)
                loadedIcons[i].gameObject.SetActive(true);
        }
        for (int i = 0; i < loadedStuff.Count; ++i)
        {
            if (loadedStuff[i] != null)
                loadedStuff[i].gameObject.SetActive(true);
        }
    }

    public override void ButtonClicked(InventoryButtonType inType)
    {
        // The base class is notified even while tweening; the actions below are skipped then.
        base.ButtonClicked(inType);

        if (isTweening)
            return;

        if (inType == InventoryButtonType.shop)
        {
            MenuManager.Instance.SetPanel(MenuPanel.PANEL_SHOP);
        }

        if (inType == InventoryButtonType.toggleComplete)
        {
            // Resets the selected challenge, daily or regular, to incomplete, then rebuilds and
            // reselects by the same index, which still points at the same type after the rebuild.
            if (isDailySelected)
            {
                ChallengeExtension.SetState(currentDailyChallenge, ChallengeState.incomplete, true);
                
            }
            else
            {
                ChallengeExtension.SetState(lastSelectedChallenge, ChallengeState.incomplete, false);
            }
            ReloadIcons();
            if (lastSelectedIconIndex > -1)
            {
                IconClicked(loadedIcons[lastSelectedIconIndex]);
            }
            else
            {
                IconClicked(dailyChallengeIcon1);
            }
        }

        if (inType == InventoryButtonType.gotoInventory)
        {
            MenuManager.Instance.SetPanel(MenuPanel.PANEL_INVENTORY);
        }

        if (inType == InventoryButtonType.timeForward)
        {
            // There is no rebuild here; if advancing the day changes the saved daily challenge or
            // its day, UpdateDailyChallenge rebuilds within a second.
            ChallengeManager.Instance.AdvanceDay();
            if (lastSelectedIconIndex > -1)
            {
                IconClicked(loadedIcons[lastSelectedIconIndex]);
            }
            else
            {
                IconClicked(dailyChallengeIcon1);
            }
        }

        if (inType == InventoryButtonType.addStack)
        {
            // Saved before the rebuild, because ReloadIcons can change lastSelectedIconIndex
            // through IconClicked when selectFirstIcon is set.
            int selectedIndex = lastSelectedIconIndex;

            // Counters are kept per challenge type, with separate daily and regular values chosen
            // by isDailySelected.
            ChallengeTypeExtension.AddCounter(ChallengeExtension.GetChallengeType(lastSelectedChallenge),isDailySelected);


            Stats.Instance.CheckCompletion();

            ReloadIcons();
            if (lastSelectedIconIndex > -1)
            {
                IconClicked(loadedIcons[selectedIndex]);
            }
            else
            {
                IconClicked(dailyChallengeIcon1);
            }
        }

        if (inType == InventoryButtonType.subStack)
        {
            int selectedIndex = lastSelectedIconIndex;

            // Decrements by reading the counter, subtracting one and writing it back.
            ChallengeTypeExtension.SetCounter(ChallengeExtension.GetChallengeType(lastSelectedChallenge),ChallengeTypeExtension.GetCounter(ChallengeExtension.GetChallengeType(lastSelectedChallenge),isDailySelected) - 1, isDailySelected);

            Stats.Instance.CheckCompletion();

            ReloadIcons();
            if (lastSelectedIconIndex > -1)
            {
                IconClicked(loadedIcons[selectedIndex]);
            }
            else
            {
                IconClicked(dailyChallengeIcon1);
            }
        }

        if (inType == InventoryButtonType.claim)
        {
            Debug.Log("Claim isDaily=" + isDailySelected);
            Debug.Log("Claim lastSelected=" + lastSelectedIconIndex);
            Debug.Log("Claim LastSelectedIcon=" + lastSelectedIcon);
            Debug.Log("Claim LastSelectedChallenge=" + lastSelectedChallenge);

            // A daily claim grants clones of both daily icons' augments, silver first; a regular
            // claim grants the selected icon's augment.
            List<Augment> rewardList = new List<Augment>();

            if (isDailySelected)
            {
                ChallengeExtension.SetState(currentDailyChallenge,ChallengeState.claimed, true);
                
                rewardList.Add(dailyChallengeIcon2.readOnlyAugment.CloneMe());
                rewardList.Add(dailyChallengeIcon1.readOnlyAugment.CloneMe());
            }
            else
            {
                ChallengeExtension.SetState(lastSelectedChallenge,ChallengeState.claimed, false);
                rewardList.Add(lastSelectedIcon.readOnlyAugment.CloneMe());
            }

            string headerString = "Challenge complete!";
            // lastSelectedChallenge equals currentDailyChallenge while the daily pair is selected,
            // so this label and description fit both cases. The label reads as record over wanted
            // quantity, for example 7/10.
            string labelString = ChallengeTypeExtension.GetRecord(ChallengeExtension.GetChallengeType(lastSelectedChallenge),isDailySelected) + "/" + ChallengeExtension.GetWantedQuantity(lastSelectedChallenge);

            string descriptionString = ChallengeExtension.GetFormattedDescription(lastSelectedChallenge);

            // The grid is rebuilt only when the popup invokes ClaimedCallback.
            PopupManager.Instance.ShowPopup_GenericClaim(rewardList, headerString, labelString, descriptionString,ClaimedCallback);

            
        }
    }

    /// <summary>
    /// Rebuilds so the claimed state shows, keeping the same selection through index-based restore.
    /// </summary>
    public void ClaimedCallback()
    {
        StoreSelection();
        ReloadIcons();
        RestoreSelection();
    }

    public void nullCallback()
    {
        
    }

    public void BGClicked(bool isDaily)
    {
        if (isDaily)
        {
            IconClicked(dailyChallengeIcon1);
        }
        else
        {
            // A background tap on the regular area selects the first icon, which requires
            // loadedIcons to be non-empty.
            IconClicked(loadedIcons[0]);
        }
    }

    public override void IconClicked(ItemIcon inIcon)
    {
        base.IconClicked(inIcon);
        
        if (isTweening)
            return;

        // Clears every highlight before applying the new one.
        foreach (ItemIcon icon in loadedIcons)
        {
            icon.Select(false, true);
        }

        if (dailyChallengeIcon1 != null && dailyChallengeIcon2 != null)
        {
            dailyChallengeIcon1.Select(false, true);
            dailyChallengeIcon2.Select(false, true);
        }



        lastSelectedIcon = inIcon;

        // -1 for the daily icons.
        lastSelectedIconIndex = loadedIcons.IndexOf(inIcon);
        Debug.Log("Selected icon with index " + lastSelectedIconIndex);

        // Either daily icon selects the pair.
        bool isDaily = (lastSelectedIcon == dailyChallengeIcon1) || (lastSelectedIcon == dailyChallengeIcon2);

        if (isDaily)
        {
            isDailySelected = true;
            lastSelectedChallenge = currentDailyChallenge;
            dailyChallengeIcon1.Select(true, false);
            dailyChallengeIcon2.Select(true, false);

            infoPanel.ManualStart(dailyChallengeIcon1.readOnlyAugment , dailyChallengeIcon2.readOnlyAugment , currentDailyChallenge, true);
            // Daily selection centers the scroll view on a fixed dummy target, not on an icon.
            scrollViewPanel.GetComponent<UICenterOnChild>().CenterOn(dummyCenterTarget.transform);
        }
        else
        {
            isDailySelected = false;

            inIcon.Select(true, false);
            dailyChallengeIcon1.Select(false, true);
            dailyChallengeIcon2.Select(false, true);
            lastSelectedChallenge = inIcon.linkedChallenge;

            infoPanel.ManualStart(inIcon.readOnlyAugment, null, lastSelectedChallenge, false);

            scrollViewPanel.GetComponent<UICenterOnChild>().CenterOn(inIcon.transform);
        }

        Debug.Log("Last Selected Challenge " + lastSelectedChallenge);

        // The Unity object test skips this when there is no header or the header was destroyed.
        if (lastSelectedIcon.linkedheader)
        {
            infoPanel.headerLabel.text = lastSelectedIcon.linkedheader.statLabel.text;
        }
    }
}
