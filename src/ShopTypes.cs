/// <summary>
/// Shop enums for item kinds, cost currency, games, bundle and promo kinds, and row layouts;
/// members take default numbers from zero, so inserting or reordering renumbers those after.
/// </summary>
public enum ItemType
{
	Coin,
	Chest,
	Membership,
	Powerup,
	Promo,
	Bundle
}

public enum CostType
{
	Soft,
	Hard
}

public enum GameType
{
	HoopHero,
	AlienWhack
}

public enum BundleType
{
	Starter,
	Giveaway
}

public enum PromoType
{
	FacebookLikeLanretor,
	FacebookLikeZalrora,
	TwitterFollowLanretor,
	TwitterFollowZalrora,
	WatchAd
}

public enum FreeItemType
{
	Coin
}

public enum GridRowType
{
	SingleLeft
}

public enum ShopRowType
{
	Header,
	ItemGrid,
	ItemSingle,
	ItemBundle
}

public enum SingleRowType
{
	Promo,
	MembershipPromo,
	Powerup
}
