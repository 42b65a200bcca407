/// <summary>
/// Toast lifecycle from none through fade-in, showing and fade-out to finished.
/// </summary>
public enum ToastState
{
	none,
	fadein,
	showing,
	fadeout,
	finished
}
