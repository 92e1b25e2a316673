/// <summary>
/// The ranking window's tabs.
/// </summary>
public enum TabState {
	FRIENDS,
	GLOBAL,
	LOCAL
}
