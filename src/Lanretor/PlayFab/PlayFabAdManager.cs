/*
 * Chains three PlayFab calls, each started from the previous one's success: the time, then the
 * title data, then the chosen ad's image. A failure at any step goes to errorCallback, and
 * resultCallback runs only once the image has arrived and been set on the ad.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;
using Lanretor.Util;

namespace Lanretor.PlayFab
{
	/// <summary>
	/// Picks an image ad from title data (titleDataKey holds {"ads": [ad, ...]}) by weight among those inside their dates,
	/// and loads its image for the device's asset size from PlayFab content.
	/// </summary>
	[AddComponentMenu("Lanretor/Managers/PlayFab Ad Manager")]
	public class PlayFabAdManager : SingletonBehaviour<PlayFabAdManager>
	{
		public string titleDataKey = "Ads";

		public void FetchImageAd (Action<PlayFabAdManager, PlayFabImageAd> resultCallback, Action<PlayFabAdManager, string> errorCallback) {
			PlayFabManager playFabManager = PlayFabManager.Instance;

			playFabManager.FetchTime((_, time) => {
				// Each ad's start and end dates are checked against this fetched time in local
				// time, not against the device clock, with both ends inclusive.
				DateTime currentDate = time.ToLocalTime();

				playFabManager.FetchTitleData(new List<string> { titleDataKey }, (_, data) => {
					List<PlayFabImageAd> ads = new List<PlayFabImageAd>();
					int totalWeight = 0;
					string jsonData;
					// A title data without the key leaves the list empty, which ends in the no-ad
					// error below.
					if (data.TryGetValue(titleDataKey, out jsonData)) {
						foreach (object obj in (List<object>)((Dictionary<string, object>)Json.Deserialize(jsonData))["ads"]) {
							PlayFabImageAd imageAd = new PlayFabImageAd(obj as Dictionary<string, object>);
							if (currentDate >= imageAd.startDate && currentDate <= imageAd.endDate) {
								ads.Add(imageAd);
								totalWeight += imageAd.priorityWeight;
							}
						}
					}

					if (ads.Count == 0) {
						Print("No image ad to show");
						if (errorCallback != null) {
							errorCallback(this, "No image ad to show");
						}
						return;
					}

					// Pick by weight
					int pick = UnityEngine.Random.Range(0, totalWeight);
					// This is the fallback when no weight exceeds the remaining pick, as when
					// every weight is zero and Range(0, 0) gives 0.
					PlayFabImageAd selected = ads[ads.Count - 1];
					foreach (PlayFabImageAd imageAd in ads) {
						// Example: with weights 5, 3 and 2 the total is 10. A pick of 7 passes the
						// first ad and drops to 2, and since 2 is less than 3 the second ad is
						// chosen.
						if (pick < imageAd.priorityWeight) {
							selected = imageAd;
							break;
						}
						pick -= imageAd.priorityWeight;
					}

					Print("Showing image ad: " + selected.id);
					playFabManager.FetchImageContent(selected.imagePath, (_, texture) => {
						selected.image = texture;
						if (resultCallback != null) {
							resultCallback(this, selected);
						}
					}, (_, error) => {
						if (errorCallback != null) {
							errorCallback(this, error);
						}
					});
				}, (_, error) => {
					if (errorCallback != null) {
						errorCallback(this, error);
					}
				});
			}, (_, error) => {
				if (errorCallback != null) {
					errorCallback(this, error);
				}
			});
		}
	}
}
