/// <summary>
/// Notification permission states; NotDetermined is 0 and so the default.
/// </summary>
public enum OSNotificationPermission
{
	NotDetermined,
	Denied,
	Authorized
}
