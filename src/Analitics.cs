/// <summary>
/// The session and the events sent to Infinario.
/// </summary>
public static class Analitics {
	public static Infinario.Infinario infinario = new Infinario.Infinario();

	public static void StartSession() {
		infinario.Track("session_start");
	}
}
