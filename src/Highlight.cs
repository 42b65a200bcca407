/// <summary>
/// Highlight states: off is 0, then running and waiting.
/// </summary>
public enum Highlight
{
	off = 0,
	running,
	waiting
};
