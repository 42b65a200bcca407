/// <summary>
/// Names ad placements and ad shapes; none and UNKNOWN are zero defaults.
/// </summary>
public enum AdPlacements  { none, rewardedVideo, intro, chest, doubleloot }
public enum AdType { UNKNOWN, SQUARE, TALL }
