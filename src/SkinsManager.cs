/// <summary>
/// The skins, in the order of Game.MakeCharacter's prefabs.
/// </summary>
public class SkinsManager {
	public enum Skins {
		standard,
		ammon,
		furer,
		groovy,
		speedy,
		sigmund,
		space,
		funny
	}
}
