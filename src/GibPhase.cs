/// <summary>
/// Where a gib is in its Fragmentable's break: at rest (inactive), drifting apart in the slow
/// first phase (active), or thrown by the explosion (phase2).
/// </summary>
public enum GibPhase
{
    inactive,
    active,
    phase2
}
