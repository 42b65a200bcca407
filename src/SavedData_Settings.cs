/*
 * The player's saved options, stored as one blob by SaveDataManager (playerSettings).
 */
using System;

/// <summary>
/// Saved player options (SaveDataManager.playerSettings).
/// </summary>
[Serializable]
public class SavedData_Settings
{
    /// <summary>
    /// Mirrors the in-game controls for left-handed play.
    /// </summary>
    public bool leftHanded;
}
