/*
 * Builds a debug level menu for the current world. Refresh destroys earlier buttons, then for each
 * of the four level types clones that type's template button once per level, stacks the clones
 * downward and points each clone at its world, type and index. The templates are hidden a tenth of
 * a second later. spawnedButtons keeps the clones so the next Refresh can destroy them. The switch
 * helpers map each LevelType to its template, label and title, falling back to the main ones for
 * any other type.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugLevelSelect : MonoBehaviour {

    [Header("Public Members")]
    public UILabel titleLabel;
    public UILabel mainLabel;
    public UILabel bossLabel;
    public UILabel rifleLabel;
    public UILabel sniperLabel;

    public DebugLevelButton buttonMain;
    public DebugLevelButton buttonBoss;
    public DebugLevelButton buttonRifle;
    public DebugLevelButton buttonSniper;

    /// <summary>
    /// Instance is set in Awake, so a later instance replaces an earlier one.
    /// </summary>
    public static DebugLevelSelect Instance;

    [Header("Debug (ReadOnly)")]
    public List<DebugLevelButton> spawnedButtons = new List<DebugLevelButton>();

    private void Awake() {
        Instance = this;
    }

    public void ClearSpawned() {
        // Entries whose objects are already destroyed are skipped, and the list itself is emptied
        // after the loop.
        for(int i = spawnedButtons.Count -1; i >= 0; i--) {
            if(i < spawnedButtons.Count) {
                DebugLevelButton button = spawnedButtons[i];
                if(button != null) {
                    Destroy(button.gameObject);
                }
            }
        }
        spawnedButtons.Clear();
    }

    public void Refresh() {
        ClearSpawned();
        titleLabel.text = "DEBUG SELECT: World " + LevelSelect.Instance.currentWorld + " of " + LevelSelect.Instance.maxWorlds;
        SpawnButtonsForType(LevelSelect.Instance.currentWorld, LevelType.main);
        SpawnButtonsForType(LevelSelect.Instance.currentWorld, LevelType.boss);
        SpawnButtonsForType(LevelSelect.Instance.currentWorld, LevelType.rifle);
        SpawnButtonsForType(LevelSelect.Instance.currentWorld, LevelType.sniper);

        // Invoke finds the method by name, so renaming DisableSourceButtons stops this call. The
        // delay follows Time.timeScale.
        Invoke("DisableSourceButtons", 0.1f);
    }

    public void DisableSourceButtons() {
        SourceButtonForType(LevelType.main).gameObject.SetActive(false);
        SourceButtonForType(LevelType.boss).gameObject.SetActive(false);
        SourceButtonForType(LevelType.rifle).gameObject.SetActive(false);
        SourceButtonForType(LevelType.sniper).gameObject.SetActive(false);
    }

    public void SpawnButtonsForType(int currentWorld, LevelType inType) {
        // The count comes from this world's level list for the type, and each clone's zero-based
        // position in that list becomes its myIndex.
        int count = LevelDetails.Instance.WorldAtIndex(currentWorld).ArrayForType(inType).Count;
        if(count > 0) {
            LabelForType(inType).text = TitleForType(inType) + "(" + count + " )";
            // Each clone sits 50 units below the previous one, so the third clone (i = 2) is 100
            // units below the template.
            float spacing = 50;
            for(int i = 0; i < count; i++) {
                DebugLevelButton sourceButton = SourceButtonForType(inType);
                GameObject newButton = Instantiate(sourceButton.gameObject);

                DebugLevelButton listener = newButton.GetComponent<DebugLevelButton>();
                // Clearing the clone's NGUI anchors detaches it from the template's anchor
                // targets, so the manual placement below holds.
                listener.GetComponent<UISprite>().SetAnchor((Transform)null);
                listener.GetComponent<UISprite>().ResetAndUpdateAnchors();
                newButton.transform.parent = sourceButton.transform.parent;
                // Setting the parent keeps the world transform, so position, rotation and scale
                // are copied back in local space afterwards.
                newButton.transform.localPosition = sourceButton.transform.localPosition;
                newButton.transform.localEulerAngles = sourceButton.transform.localEulerAngles;
                newButton.transform.localScale = sourceButton.transform.localScale;
                // This overwrites the plain copy above with the downward offset.
                newButton.transform.localPosition = sourceButton.transform.localPosition + Vector3.down * spacing * i;

                listener.myWorld = currentWorld;
                listener.myType = inType;
                listener.myIndex = i;
                // The label numbers levels from 1 while myIndex stays zero-based, so i = 0 is
                // labelled Lvl 1.
                listener.myLabel.text = "Wrld " + LevelSelect.Instance.currentWorld + " Lvl " + (i + 1);

                spawnedButtons.Add(listener);
                newButton.gameObject.SetActive(true);
            }

        }
        else {
            // With no levels, only the label is updated and no button is spawned.
            LabelForType(inType).text = TitleForType(inType) + "(0)";
        }
    }


    public DebugLevelButton SourceButtonForType(LevelType inType) {
        switch(inType) {
            // The default case shares the main case, so an unlisted LevelType gets the main
            // template.
            default:
            case LevelType.main:
                return buttonMain;
            case LevelType.boss:
                return buttonBoss;
            case LevelType.rifle:
                return buttonRifle;
            case LevelType.sniper:
                return buttonSniper;
        }
    }

    public UILabel LabelForType(LevelType inType) {
        switch(inType) {
            // Any other type falls back to the main label.
            default:
            case LevelType.main:
                return mainLabel;
            case LevelType.boss:
                return bossLabel;
            case LevelType.rifle:
                return rifleLabel;
            case LevelType.sniper:
                return sniperLabel;
        }
    }

    public string TitleForType(LevelType inType) {
        switch(inType) {
            // Any other type falls back to the main title.
            default:
            case LevelType.main:
                return "Main: ";
            case LevelType.boss:
                return "Boss: ";
            case LevelType.rifle:
                return "Rifle: ";
            case LevelType.sniper:
                return "Sniper: ";
        }
    }
}
