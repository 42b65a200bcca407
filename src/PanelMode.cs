/// <summary>
/// Modes a panel can open in; inventory is 0, the default.
/// </summary>
public enum PanelMode
{
    inventory,
    reward,
    challenge,
    chest,
}
