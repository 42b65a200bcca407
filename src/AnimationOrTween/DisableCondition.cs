/*
 * End-of-tween disable rule whose values match Direction's signs: -1 after reverse, 0 never, +1
 * after forward.
 */
namespace AnimationOrTween
{
	/// <summary>
	/// What should happen when the animation finishes
	/// </summary>

	public enum DisableCondition
	{
		DisableAfterReverse = -1,	// Disable after the play direction is reversed (tween finishes in reverse)
		DoNotDisable = 0,			// Do not disable after finish
		DisableAfterForward = 1,	// Disable if the tween finishes (tween plays forward)
	}
}
