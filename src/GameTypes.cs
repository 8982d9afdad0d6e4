// The machine a game scene runs (stored in save data as the last game played)
public enum GameMachine
{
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
