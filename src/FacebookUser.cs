/// <summary>
/// The logged-in Facebook account, as FacebookManager.GetMe reads it.
/// </summary>
public class FacebookUser {
	public long FacebookId;
	public string Name;
	public string Picture;
}
