/*
 * Each method switches on its type to a LocalizationConstants key and returns
 * Grid.languageController's text for that key. The default branches hold the last entries, so
 * every value gets some text.
 */
using Lanretor.Util;

// The texts of the power-ups and games in the current language, from LocalizationConstants' keys
public class PAUtils : SingletonBehaviour<PAUtils>
{
	/// <summary>
	/// The text is read at call time, so a string fetched before a language change keeps the old
	/// language.
	/// </summary>
	public string GetPowerupString (PowerupType powerupType)
	{
		switch (powerupType) {
		case PowerupType.HH_BigHoop:
			return Grid.languageController.GetText (LocalizationConstants.HH_POWERUP_BIG_HOOP);
		case PowerupType.HH_DoublePoint:
			return Grid.languageController.GetText (LocalizationConstants.HH_POWERUP_DOUBLE_SCORE);
		case PowerupType.HH_TimeBonus:
			return Grid.languageController.GetText (LocalizationConstants.HH_POWERUP_TIME_BALL);
		case PowerupType.AW_MightyMallet:
			return Grid.languageController.GetText (LocalizationConstants.AW_POWERUP_MIGHTY_MALLET);
		case PowerupType.AW_ZeroGravity:
			return Grid.languageController.GetText (LocalizationConstants.AW_POWERUP_ZERO_GRAVITY);
		// AW_LuckyWhacker lands here, and so would any value not listed above, such as an integer
		// cast to PowerupType.
		default:
			return Grid.languageController.GetText (LocalizationConstants.AW_POWERUP_LUCKY_WHACKER);
		}
	}

	public string GetPowerupDescString (PowerupType powerupType)
	{
		switch (powerupType) {
		case PowerupType.HH_BigHoop:
			return Grid.languageController.GetText (LocalizationConstants.HH_POWERUP_DESC_BIG_HOOP);
		case PowerupType.HH_DoublePoint:
			return Grid.languageController.GetText (LocalizationConstants.HH_POWERUP_DESC_DOUBLE_SCORE);
		case PowerupType.HH_TimeBonus:
			return Grid.languageController.GetText (LocalizationConstants.HH_POWERUP_DESC_TIME_BALL);
		case PowerupType.AW_MightyMallet:
			return Grid.languageController.GetText (LocalizationConstants.AW_POWERUP_DESC_MIGHTY_MALLET);
		case PowerupType.AW_ZeroGravity:
			return Grid.languageController.GetText (LocalizationConstants.AW_POWERUP_DESC_ZERO_GRAVITY);
		// The description keys follow the same order as GetPowerupString and have the same lucky
		// whacker default.
		default:
			return Grid.languageController.GetText (LocalizationConstants.AW_POWERUP_DESC_LUCKY_WHACKER);
		}
	}

	public string GetGameName (GameType gameType)
	{
		switch (gameType) {
		case GameType.HoopHero:
			return Grid.languageController.GetText (LocalizationConstants.HH_NAME);
		// Every game type other than HoopHero gets the AW_NAME text.
		default:
			return Grid.languageController.GetText (LocalizationConstants.AW_NAME);
		}
	}
}
