/// <summary>
/// Handler progress from UNINIT at 0 through WAITING to DONE.
/// </summary>
public enum MIAS_HandlerState
{
	UNINIT = 0,
	WAITING,
	DONE
};
