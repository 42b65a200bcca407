/*
 * The game's current mode (menu, loading, in game, won, lost, returning to the menu) and the
 * pause flag, with the tests the rest of the game asks of them. Both SetState forms store the
 * same value.
 */

public static class GameState
{
    /// <summary>
    /// The same values as GameMode.
    /// </summary>
    public enum State
    {
        menu = 10,
        loading = 20,
        ingame = 30,
        won = 50,
        lost = 60,
        levelReset = 70
    }

    private static int currentState = (int)GameMode.MENU;

    /// <summary>
    /// True while the game is paused (CameraManager.Pause / UnPause).
    /// </summary>
    public static bool isPaused { get; private set; }

    public static void SetState(State inState)
    {
        SetState((GameMode)inState);
    }

    /// <summary>
    /// Leaving a level (menu, returning to the menu, loading) ends its pause.
    /// </summary>
    public static void SetState(GameMode inMode)
    {
        currentState = (int)inMode;
        if (inMode == GameMode.MENU || inMode == GameMode.LEVEL_RESET || inMode == GameMode.LOADING)
            isPaused = false;
    }

    public static void Pause(bool inPause)
    {
        isPaused = inPause;
    }

    /// <summary>
    /// In a level: playing, won or lost.
    /// </summary>
    public static bool anyInGame
    {
        get
        {
            return currentState == (int)GameMode.INGAME
                || currentState == (int)GameMode.WON
                || currentState == (int)GameMode.LOST;
        }
    }

    public static bool isMenu
    {
        get { return currentState == (int)GameMode.MENU; }
    }

    /// <summary>
    /// Playing a level and not paused.
    /// </summary>
    public static bool isGameplay
    {
        get { return currentState == (int)GameMode.INGAME && !isPaused; }
    }

    public static bool isWon
    {
        get { return currentState == (int)GameMode.WON; }
    }

    public static bool isFailed
    {
        get { return currentState == (int)GameMode.LOST; }
    }

    public static bool isWonOrFailed
    {
        get { return isWon || isFailed; }
    }

    /// <summary>
    /// Leaving a level for the menu.
    /// </summary>
    public static bool isReturningToMenu
    {
        get { return currentState == (int)GameMode.LEVEL_RESET; }
    }

    /// <summary>
    /// The menu shows the back screen.
    /// </summary>
    public static bool isBackscreen
    {
        get { return MenuManager.Instance.currentPanel == MenuPanel.PANEL_BACKSCREEN; }
    }
}
