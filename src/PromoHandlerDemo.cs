/*
 * Records which promo sets and items the promo manager reports as active, and when sets and items
 * are bought, in serializable lists. Start registers this object as the promo delegate.
 * GetPromoItems fetches the active sets, and IngestPromoSets merges them into promoData by setID.
 * The query methods search promoData in order by setID and use the first match. Dates are stored
 * with DateTime.ToString and read back with DateTime.Parse, so both steps use the current
 * culture's date format.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Lanretor.Util;
using Lanretor.PlayFab;

public class PromoHandlerDemo : BaseBehaviour, IPlayFabPromoDelegate {

    private PlayFabPromoManager _promoManager;

	/// <summary>
	/// Holds one entry per setID after ingestion; the query methods stop at the first entry with a
	/// given setID.
	/// </summary>
	public List<PromoSetData> promoData = new List<PromoSetData>();

	private void Start () {
		// Assigned in Start, so calling GetPromoItems before Start throws NullReferenceException.
		_promoManager = SingletonBehaviour<PlayFabPromoManager>.Instance;
		_promoManager.Delegate = this;
	}

	public void GetPromoItems () {

		_promoManager.FetchPromoItems (
			delegate (PlayFabPromoManager m, DateTime time, List<PlayFabPromoItemSet> promoSets) {
                IngestPromoSets(time, promoSets);
            },
			delegate (PlayFabPromoManager m, string error) {
                print("HELLO ERROR! " + error);
            }
		);
	}

    private void IngestPromoSets (DateTime currentTime, List<PlayFabPromoItemSet> promoSets) {

        // An empty result returns early and leaves the recorded data as it was.
        if (promoSets.Count < 1) {
			Print ("No active promo sets found");
            return;
        }

		foreach (PlayFabPromoItemSet promoSet in promoSets) {

			Print ("Checking active promo set: " + promoSet.setID);

            Print("The last shown index: " + promoSet.lastShownIndex);

			// This is only logged; the set is still merged below.
			if (promoSet.activeItems.Count < 1) {
				Print ("No active items in promo set: " + promoSet.setID);
			}

			foreach (string item in promoSet.activeItems) {
				Print ("set: " + promoSet.setID + " active item: " + item);
			}

			bool exists = false;

			// A known set gets its show date and index refreshed, and each active product either
			// refreshes its item's date or is added as a new item; items no longer active keep
			// their old date, which is how GetActivePromoItems later leaves them out.
			foreach (PromoSetData pd in promoData) {
				if (pd.setID.Equals (promoSet.setID)) {

					exists = true;

					//update the last shown date and index
	                pd.lastShownDate = currentTime.ToString();
					pd.lastShownItemIndex = promoSet.lastShownIndex;

					foreach (string activeProduct in promoSet.activeItems) {

						bool itemExists = false;

						foreach (PromoItemData pid in pd.items) {
							if (pid.productID.Equals (activeProduct)) {
								itemExists = true;

								//update the last shown date
								pid.lastShownDate = currentTime.ToString ();
							}
						}

						if (!itemExists) {                            
							PromoItemData pid = new PromoItemData();
							pid.productID = activeProduct;
							pid.lastShownDate = currentTime.ToString();
							pd.items.Add (pid);
						}
					}
				}
			}

			if (!exists) {
				// An unseen set is added with all of its active items stamped with the current
				// time.
				PromoSetData pd = new PromoSetData ();

				pd.setID = promoSet.setID;
                pd.lastShownDate = currentTime.ToString();
				pd.lastShownItemIndex = promoSet.lastShownIndex;

				promoData.Add (pd);

				if (promoSet.activeItems.Count > 0) {
					foreach (string activeProduct in promoSet.activeItems) {

						PromoItemData pid = new PromoItemData ();

						pid.productID = activeProduct;
						pid.lastShownDate = currentTime.ToString ();

						pd.items.Add (pid);
					}
				}
			}
		}
    }

	#region USER PURCHASE TRACKING

    public void PurchasePromoItem (string setID, string productID, DateTime purchaseDate) {

		foreach (PromoSetData promoSetData in promoData) {
			if (promoSetData.setID.Equals (setID)) {
				// The purchase is counted for the set even when productID matches none of its
				// items; an unknown setID records nothing.
				promoSetData.purchaseDates.Add (purchaseDate.ToString ());

				foreach (PromoItemData itemData in promoSetData.items) {
					if (itemData.productID.Equals (productID)) {
						itemData.purchaseDates.Add (purchaseDate.ToString ());
						break;
					}
				}
				break;
			}
		} 
    }

	public int TimesPurchasedLifetime (string setID) {
        
		foreach (PromoSetData promoSetData in promoData) {
			if (promoSetData.setID.Equals (setID)) {
				// Counts set-level purchases, so an unknown set and a never-bought set both give
				// 0.
				return promoSetData.purchaseDates.Count;
			}
		} 

		return 0;
	}

	public int TimesPurchasedWithinTimePeriod (string setID, DateTime startDate, DateTime endDate) {

		Print ("Checking if set: " + setID + " was bought within: " + startDate + " to " + endDate);

        foreach (PromoSetData promoSetData in promoData) {
			if (promoSetData.setID.Equals (setID)) {

				int count = 0;

				foreach (string purchaseDate in promoSetData.purchaseDates) {

					// Throws FormatException if the stored string cannot be parsed, for example
					// after the culture changes between saving and reading.
					DateTime parsedDate = DateTime.Parse(purchaseDate);

					Print("Parsed: " + parsedDate);

					// Both bounds are inclusive: purchases at 10:00 and 12:00 with a range of
					// 09:00 to 11:00 give 1.
					if (parsedDate >= startDate && parsedDate <= endDate) {
						count ++;
					}
				}

				Print ("Times purchased: " + count);

				return count;
			}
		} 

        return 0;
	}

	public int GetLastActiveItemIndex (string setID) {

		foreach (PromoSetData promoSetData in promoData) {
			if (promoSetData.setID.Equals (setID)) {
				return promoSetData.lastShownItemIndex;
			}
		}

		// -1 marks a set that has never been ingested.
		return -1;
	}

    public List<string> GetActivePromoItems (string setID, DateTime startDate, DateTime endDate) {

        Print("Checking period: " + startDate + " to " + endDate);
            
        foreach (PromoSetData promoSetData in promoData) {
			if (promoSetData.setID.Equals (setID)) {

				List<string> items = new List<string>();												
											
				foreach (PromoItemData item in promoSetData.items) {

					DateTime parsedDate = DateTime.Parse(item.lastShownDate);

                    Print("item date: " + parsedDate + " item: " + item.productID);

					// Inclusive range on each item's last shown date; an unknown set returns a new
					// empty list rather than null.
					if (parsedDate >= startDate && parsedDate <= endDate) {
                        Print("active: " + item.productID);
						items.Add(item.productID);
					}
				}
											
				return items;
			}
		} 

		return new List<string> ();
    }

    /// <summary>
    /// Sums item-level purchases for the product across every set; purchases recorded only at set
    /// level are not included.
    /// </summary>
    public int TimesPurchased (string productID) {

		int totalPurchases = 0;

		foreach (PromoSetData promoSetData in promoData) {
			foreach (PromoItemData item in promoSetData.items) {
				if (item.productID.Equals (productID)) {
					totalPurchases += item.purchaseDates.Count;
				}
			}
		}

		return totalPurchases;
    }

	#endregion
}

[Serializable]
public class PromoItemData {
    public string productID;
    public string lastShownDate;
	public List<string> purchaseDates = new List<string> ();
}

[Serializable]
public class PromoSetData {
	public string setID;
	public string lastShownDate;
	/// <summary>
	/// Copied from the server set's lastShownIndex on every ingest of that set.
	/// </summary>
	public int lastShownItemIndex;
	public List<string> purchaseDates = new List<string> ();
	public List<PromoItemData> items = new List<PromoItemData>();
}
