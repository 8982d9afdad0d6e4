/// <summary>
/// Two enums: reward kinds, and claim states from Unclaimed through BeginClaim to Claimed.
/// </summary>
public enum RewardType
{
	Initial_Reward,
	FB_Login,
	FB_Lanretor,
	FB_Zalrora,
	Twitter_Lanretor,
	Twitter_Zalrora,
	WatchAd
}

public enum RewardState
{
	Unclaimed,
	BeginClaim,
	Claimed
}
