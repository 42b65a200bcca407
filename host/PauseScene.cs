/*
 * The pause interface of the world scene: PauseUI with its panels, messages and settings.
 */
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Adds PauseUI and its panels under the in-game interface.</summary>
    static void PauseScreen(Transform hud)
    {
    }
}
