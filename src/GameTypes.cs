// The machine a game scene runs (stored in save data as the last game played); 0 is left to the scenes that run none
public enum GameMachine
{
	HoopHero = 1,
	AlienWhack,
	UFOCatcher,
	OctoClaw
}

public enum ModalGroupType
{
	InitialReward,
	Review,
	GrantPermission,
	NoCoinsWarning,
	NoPowerupsWarning,
	PurchaseShopItem
}

public enum SupportedLanguages
{
	English,
	Chinese,
	Japanese,
	Spanish,
	Portuguese,
	Russian
}

public enum MembershipType
{
}

public enum ChestType
{
}
