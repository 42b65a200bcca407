/*
 * The game's overall modes, as stored by GameState.SetState.
 */

/// <summary>
/// Overall game mode; the values match GameState.State.
/// </summary>
public enum GameMode
{
    MENU = 10,
    LOADING = 20,
    INGAME = 30,
    WON = 50,
    LOST = 60,
    LEVEL_RESET = 70
}
