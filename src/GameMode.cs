/*
 * The game's overall modes, as stored by GameState.SetState (LevelManager passes the same values
 * as plain ints).
 */

/// <summary>
/// Overall game mode; the values match GameState.State and LevelManager's int states.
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
