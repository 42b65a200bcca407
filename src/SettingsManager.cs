/*
 * Stores the left-handed preference behind a static property that reads it from the player's save
 * data and writes it back along with a UI refresh flag and a save.
 */
using UnityEngine;

public class SettingsManager : MonoBehaviour
{
  public static bool _leftHanded;
  public static bool checkedLeftHanded = false;

  public static bool leftHanded {
    get {
      // Before the tutorial reaches doneFirstLevel the setting always reads false; while
      // checkedLeftHanded is false, each read reloads the saved value.
      if (!TutorialManager.AtLeast (TutState.doneFirstLevel))
        return false;
      if (!SettingsManager.checkedLeftHanded)
        SettingsManager._leftHanded = SaveDataManager.Instance.playerSettings.leftHanded;
      return SettingsManager._leftHanded;
    }
    set {
      IngameUI.mustUpdateLeftHandedness = true;
      SettingsManager._leftHanded = value;
      SaveDataManager.Instance.playerSettings.leftHanded = value;
      SaveDataManager.Instance.SaveSingle
        (SaveDataManager.SaveDataTypes.SavedData_Settings);
      PlayerPrefs.Save ();
    }
  }
}
