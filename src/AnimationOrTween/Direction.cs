/*
 * Tween play direction, signed so that Reverse is -1 and Forward is +1.
 */
namespace AnimationOrTween
{
	/// <summary>
	/// For which direction are we playing the tween in?
	/// </summary>

	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
