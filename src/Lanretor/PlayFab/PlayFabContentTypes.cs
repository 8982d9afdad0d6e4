using System;
using System.Collections.Generic;

namespace Lanretor.PlayFab
{
	public enum PlayFabPlayerFilterType
	{
		Unknown,
		PlayerID,
		FirstLogin,
		LastLogin,
		DaysSinceFirstLogin,
		Platform,
		DeviceType,
		PurchaseCount
	}

	// What the gift manager asks the game about the player
	public interface IPlayFabGiftDelegate
	{
		bool HasClaimedGift (string giftID);
		string GetPlayFabId ();
		int GetPurchaseCount ();
		DateTime GetFirstLoginDate ();
	}

	// What the promo manager asks the game about the promos shown and bought
	public interface IPlayFabPromoDelegate
	{
		int TimesPurchasedWithinTimePeriod (string setID, DateTime startDate, DateTime endDate);
		int TimesPurchasedLifetime (string setID);
		int TimesPurchased (string productID);
		List<string> GetActivePromoItems (string setID, DateTime startDate, DateTime endDate);
		int GetLastActiveItemIndex (string setID);
	}

	public enum PromoItemType
	{
		Virtual,
		Real
	}

	// How a promo set's cycles repeat between its start and end dates (a cycle begins at the repeat_schedule time of day)
	public enum PromoRepeatMode
	{
		None,
		Daily,
		Weekly,
		Monthly
	}

	// Which of a set's items a cycle shows: all, the next showCount after the last shown, or showCount at random
	public enum PromoSequenceMode
	{
		All,
		Sequential,
		Random
	}

	// Whether the items picked stay for the whole cycle or are picked anew on each fetch
	public enum PromoCycleMode
	{
		PerCycle,
		PerFetch
	}
}
