/// <summary>
/// Window states in the pop-up and pop-down cycle; inactive is 0.
/// </summary>
public enum WindowState
{
    inactive,
    poppingup,
    active,
    poppingdown,
}
