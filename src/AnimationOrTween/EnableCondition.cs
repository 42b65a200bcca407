/*
 * What to do with a disabled object when a tween starts; DoNothing is 0, the default.
 */
namespace AnimationOrTween
{
	/// <summary>
	/// What to do with the game object if it's currently disabled when the tween is triggered.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
		IgnoreDisabledState = 2,
	}
}
