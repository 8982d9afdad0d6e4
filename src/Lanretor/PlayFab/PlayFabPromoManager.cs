using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;
using Lanretor.Util;

namespace Lanretor.PlayFab
{
	/// <summary>
	/// Reads the promo items and sets from title data and works out which sets and items are on offer now.
	/// Title data: itemsTitleDataKey holds {"items": [item, ...]}, setsTitleDataKey holds {"sets": [set, ...]}.
	/// </summary>
	[AddComponentMenu("Lanretor/Managers/PlayFab Promo Manager")]
	public class PlayFabPromoManager : SingletonBehaviour<PlayFabPromoManager>
	{
		public string itemsTitleDataKey = "PromoItems";
		public string setsTitleDataKey = "PromoSets";

		/// <summary>
		/// Rebuilt on each fetch and keyed by productID; a later duplicate replaces an earlier one.
		/// </summary>
		public Dictionary<string, PlayFabPromoItem> availablePromoItemsDict = new Dictionary<string, PlayFabPromoItem>();

		private IPlayFabPromoDelegate _delegate;

		public IPlayFabPromoDelegate Delegate {
			get { return _delegate; }
			set { _delegate = value; }
		}

		// Calls back with the server time and the sets on offer, each with its current cycle and active items
		public void FetchPromoItems (Action<PlayFabPromoManager, DateTime, List<PlayFabPromoItemSet>> resultCallback, Action<PlayFabPromoManager, string> errorCallback) {
			PlayFabManager playFabManager = PlayFabManager.Instance;

			playFabManager.FetchTime((_, time) => {
				DateTime currentDate = time.ToLocalTime();

				playFabManager.FetchTitleData(new List<string> { itemsTitleDataKey, setsTitleDataKey }, (_, data) => {
					string itemsJson, setsJson;
					// Both keys are required; if either is missing the fetch fails and the
					// previous items are kept.
					if (!data.TryGetValue(itemsTitleDataKey, out itemsJson) || !data.TryGetValue(setsTitleDataKey, out setsJson)) {
						Print("Error parsing promo data.");
						if (errorCallback != null) {
							errorCallback(this, "Error parsing promo data.");
						}
						return;
					}

					// Cleared before parsing, so a parse that throws leaves it empty or partly
					// filled.
					availablePromoItemsDict.Clear();
					foreach (object obj in (List<object>)((Dictionary<string, object>)Json.Deserialize(itemsJson))["items"]) {
						PlayFabPromoItem item = new PlayFabPromoItem(obj as Dictionary<string, object>);
						availablePromoItemsDict[item.productID] = item;
					}

					List<PlayFabPromoItemSet> activeSets = new List<PlayFabPromoItemSet>();
					foreach (object obj in (List<object>)((Dictionary<string, object>)Json.Deserialize(setsJson))["sets"]) {
						PlayFabPromoItemSet promoSet = new PlayFabPromoItemSet(obj as Dictionary<string, object>);
						if (IsSetActive(promoSet, currentDate)) {
							activeSets.Add(promoSet);
						}
					}

					Print("Active promo sets: " + activeSets.Count);
					if (resultCallback != null) {
						resultCallback(this, currentDate, activeSets);
					}
				}, (_, error) => {
					Print("Error while fetching title data for promos: " + error);
					if (errorCallback != null) {
						errorCallback(this, error);
					}
				});
			}, (_, error) => {
				Print("Error while fetching time for promo items: " + error);
				if (errorCallback != null) {
					errorCallback(this, error);
				}
			});
		}

		// Sets the set's current cycle and active items; false when it is not on offer now
		private bool IsSetActive (PlayFabPromoItemSet promoSet, DateTime date) {
			// Both ends are inclusive here; the cycle check below excludes the cycle's end.
			if (date < promoSet.startDate || date > promoSet.endDate) {
				return false;
			}

			// Current cycle: the last cycle start at or before now, from the start date at the schedule's time of day
			TimeSpan timeOfDay;
			DateTime cycleStart = promoSet.startDate;
			// A schedule that fails to parse keeps the start date's own time of day. Start 15:30
			// with schedule "09:00" gives a first cycle at 09:00 that same day.
			if (promoSet.repeatMode != PromoRepeatMode.None && TimeSpan.TryParse(promoSet.repeatSchedule, out timeOfDay)) {
				cycleStart = promoSet.startDate.Date + timeOfDay;
			}
			if (promoSet.repeatMode == PromoRepeatMode.None) {
				promoSet.currentCycleStart = cycleStart;
				promoSet.currentCycleEnd = promoSet.endDate;
			}
			else {
				// Steps one period at a time. Daily from day 1 at 09:00, at day 3 08:00 the cycle
				// runs from day 2 09:00 to day 3 09:00.
				while (NextCycleStart(promoSet.repeatMode, cycleStart) <= date) {
					cycleStart = NextCycleStart(promoSet.repeatMode, cycleStart);
				}
				promoSet.currentCycleStart = cycleStart;
				// showDuration is in seconds; 0 or less shows the set for the whole period. Daily
				// with 7200 shows it 09:00-11:00 each day.
				promoSet.currentCycleEnd = promoSet.showDuration > 0 ? cycleStart.AddSeconds(promoSet.showDuration) : NextCycleStart(promoSet.repeatMode, cycleStart);
			}
			// The end is exclusive, so between the end of showDuration and the next cycle the set
			// is hidden.
			if (date < promoSet.currentCycleStart || date >= promoSet.currentCycleEnd) {
				return false;
			}

			// Purchase limits of the set, in this cycle and in the player's lifetime
			if (_delegate != null) {
				// Limits of 0 or less mean no limit. Without a delegate, no purchase limit is
				// enforced.
				if (promoSet.purchaseLimitRepeat > 0 && _delegate.TimesPurchasedWithinTimePeriod(promoSet.setID, promoSet.currentCycleStart, promoSet.currentCycleEnd) >= promoSet.purchaseLimitRepeat) {
					Print("Promo set " + promoSet.setID + " reached its purchase limit in this cycle");
					return false;
				}
				if (promoSet.purchaseLimitLifetime > 0 && _delegate.TimesPurchasedLifetime(promoSet.setID) >= promoSet.purchaseLimitLifetime) {
					Print("Promo set " + promoSet.setID + " reached its lifetime purchase limit");
					return false;
				}
			}

			// Items that are known and not past their own purchase limit
			List<string> items = new List<string>();
			foreach (string productID in promoSet.items) {
				PlayFabPromoItem item;
				// Product IDs missing from the items title data are dropped.
				if (availablePromoItemsDict.TryGetValue(productID, out item) && (item.purchaseLimit <= 0 || _delegate == null || _delegate.TimesPurchased(productID) < item.purchaseLimit)) {
					items.Add(productID);
				}
			}

			// -1 makes Sequential start at index 0 when there is no delegate.
			promoSet.lastShownIndex = _delegate != null ? _delegate.GetLastActiveItemIndex(promoSet.setID) : -1;

			// Items already shown in this cycle stay, unless the set picks anew on each fetch
			if (promoSet.cycleMode == PromoCycleMode.PerCycle && _delegate != null) {
				List<string> shown = _delegate.GetActivePromoItems(promoSet.setID, promoSet.currentCycleStart, promoSet.currentCycleEnd);
				// Only shown items that can still be offered are kept; when none remain, a fresh
				// pick is made below.
				shown.RemoveAll(productID => !items.Contains(productID));
				if (shown.Count > 0) {
					promoSet.activeItems = shown;
					return true;
				}
			}

			// A showCount of 0 or less means all items; showCount 3 with 2 items gives 2.
			int count = Mathf.Min(promoSet.showCount > 0 ? promoSet.showCount : items.Count, items.Count);
			if (promoSet.sequenceMode == PromoSequenceMode.All) {
				// All ignores showCount.
				promoSet.activeItems = items;
			}
			else if (promoSet.sequenceMode == PromoSequenceMode.Sequential) {
				for (int i = 0; i < count; i++) {
					do {
						// Walks promoSet.items with wraparound, skipping items that are not
						// offered. For A,B,C with B not offered, last index 0 and count 2, this
						// gives C then A, ending at index 0. count is above 0 only when some item
						// is offered, so the loop ends.
						promoSet.lastShownIndex = (promoSet.lastShownIndex + 1) % promoSet.items.Count;
					} while (!items.Contains(promoSet.items[promoSet.lastShownIndex]));
					promoSet.activeItems.Add(promoSet.items[promoSet.lastShownIndex]);
				}
			}
			else {
				List<string> left = new List<string>(items);
				for (int i = 0; i < count; i++) {
					// No item is picked twice: each pick leaves `left`.
					int index = UnityEngine.Random.Range(0, left.Count);
					promoSet.activeItems.Add(left[index]);
					left.RemoveAt(index);
				}
			}
			return true;
		}

		private static DateTime NextCycleStart (PromoRepeatMode mode, DateTime cycleStart) {
			switch (mode) {
			case PromoRepeatMode.Daily: return cycleStart.AddDays(1);
			case PromoRepeatMode.Weekly: return cycleStart.AddDays(7);
			// Any other mode steps a month. AddMonths clamps to the month's last day, so a start
			// on the 31st moves to the 28th or 29th after February and stays there.
			default: return cycleStart.AddMonths(1);
			}
		}
	}
}
