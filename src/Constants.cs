/// <summary>
/// Holds shared App42 user ids, credentials and device type, plus byte codes for toast, tile and
/// raw notifications.
/// </summary>
public class Constants
{
	public static string UserId = "User1";
	public static string RemoteUserid = string.Empty;
	public const string ApiKey ="YOUR_APP42_API_KEY";
	public const string SecretKey ="YOUR_APP42_SECRET_KEY";
	public const string deviceType = "WP7";
}
public class NotificationType
{
	public const byte TOAST=0, TILE=1,RAW=2;
}
