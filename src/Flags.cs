/*
 * Holds only string constants: four coin-pack identifiers, four skin identifiers and one
 * special-offer identifier.
 */
using UnityEngine;
using Parse;

public class Flags {
	public const string IN_APP_140_COINS = "140coins";
	public const string IN_APP_800_COINS = "800coins";
	public const string IN_APP_1700_COINS = "1700coins";
	public const string IN_APP_4500_COINS = "4500";

	public const string IN_APP_SKIN_GROOVY = "skin.groovy";
	public const string IN_APP_SKIN_SIGMUND = "skin.sigmund";
	public const string IN_APP_SKIN_SPACE = "skin.space";
	public const string IN_APP_SKIN_SPEEDY = "skin.speedy";
	public const string IN_APP_SPECIAL_OFFER = "special.offer";
}
