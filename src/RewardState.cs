/// <summary>
/// States of a reward slot; unknown is 0, the default.
/// </summary>
public enum RewardState
{
	unknown = 0,
	collected,
	missed,
	future,
	notCompletable,
};
