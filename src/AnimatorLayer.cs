/// <summary>
/// The soldier animator's layers, used as layer indexes: GROUNDED is the base (legs and body),
/// METALGEAR the upper-body layer.
/// </summary>
public enum AnimatorLayer
{
    GROUNDED = 0,
    METALGEAR = 1
}
