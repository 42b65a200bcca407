/*
 * When clicked, looks up the level prefab for its world, type and index in LevelDetails and loads
 * it through LevelManager.
 */
using UnityEngine;

public class DebugLevelButton : MonoBehaviour {
    public UILabel myLabel;

    public int myWorld;
    public LevelType myType = LevelType.main;
    public int myIndex = 1;

    public void OnClick() {
        LevelBlob levelBlob = LevelDetails.Instance.GetLevelPrefab(myWorld, myType, myIndex);
        LevelManager.Instance.LoadLevelPrefab(levelBlob, myType);
    }
}
