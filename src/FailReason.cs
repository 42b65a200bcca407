/// <summary>
/// Reasons a level can be failed, with fixed values 0 to 5.
/// </summary>
public enum FailReason
{
	TODO				= 0,
    targetEscaped		= 1,
	tooManyTargetsEscaped = 2,
    protectedTarget		= 3,
	didntKillEnoughTargets = 4,
	targetWasAlerted = 5
};
