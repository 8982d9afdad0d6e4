/// <summary>
/// The power-ups. The HH_ and AW_ prefixes match the two games' localization keys.
/// </summary>
public enum PowerupType
{
	HH_BigHoop,
	HH_DoublePoint,
	HH_TimeBonus,
	AW_MightyMallet,
	AW_ZeroGravity,
	AW_LuckyWhacker
}
