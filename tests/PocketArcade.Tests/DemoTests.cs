/*
 * Builds a preload holder with the Facebook, configuration, network, purchase, data and PlayFab
 * managers plus a GameManagerDemo. It seeds a logged-in Facebook user, PlayFab title news and the
 * Games, Ads and Gifts title data, then drives each public demo method once. The test first waits
 * until the sync manager is initialized and PlayFab has taken the Facebook id. It then covers
 * scene loading, a save with its conflict choice, and a batch of fetches and prints. The batch
 * gets one simulated second before its sprites and log lines are checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using Lanretor.Config;
using Lanretor.Data;
using Lanretor.Monetization;
using Lanretor.Network;
using Lanretor.PlayFab;
using Lanretor.Social;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PocketArcade.Tests
{
    /// <summary>Issue 4, job 6: GameManagerDemo beside the preload holder, each public method driven once.</summary>
    public class DemoTests : EngineTest
    {
        [Fact]
        public void GameManagerDemo_JoinsTheManagers_AndEveryPublicMethodDoesItsJob()
        {
            // Writes a blank square PNG of side w into the data folder and returns its path; the
            // sprite widths asserted at the end are these sides.
            string Png(string name, int w) { string p = Path.Combine(DataRoot, name); File.WriteAllBytes(p, new Texture2D(w, w).EncodeToPNG()); return p; }
            // The folder must exist before Png writes into it.
            Directory.CreateDirectory(DataRoot);
            FB.LogInUser("fb-me", "Me");
            FB.Users["fb-me"].Picture = new Texture2D(100, 100).EncodeToPNG();
            FB.Users["fb-me"].InvitableFriends.Add("inv-1");
            FB.Users["inv-1"] = new FB.User { Id = "inv-1", Name = "Ivy" };
            PlayFabTitle.News.Add(new TitleNewsItem { Title = "Octo Claw", Body = "Now open", Timestamp = DateTime.UtcNow });
            // One JSON game entry whose id, default name and 3x icon all come from the id, e.g. g1
            // gives icon g1.png, looked up in the more-games cdn folder set below.
            string Game(string id) => "{\"id\":\"" + id + "\",\"name\":{\"default\":\"" + id + "\"},\"icon\":{\"3x\":\"" + id + ".png\"}}";
            PlayFabTitle.TitleData["Games"] = "{\"google_play\":[" + Game("g1") + "," + Game("g2") + "," + Game("g3") + "]}";
            // The single ad runs from 2000 to 2100 so it is live now, and its image key maps
            // through ContentUrls to a 50-pixel PNG.
            PlayFabTitle.TitleData["Ads"] = "{\"ads\":[{\"id\":\"a\",\"image\":{\"3x\":\"ad\"},\"start_date\":\"2000-01-01\",\"end_date\":\"2100-01-01\",\"weight\":1}]}";
            PlayFabTitle.ContentUrls["ad"] = Png("ad.png", 50);
            PlayFabTitle.TitleData["Gifts"] = "{\"gifts\":[{\"gift_id\":\"w\",\"title\":{\"default\":\"Welcome\"},\"required_filters\":\"all\",\"recipient_filters\":[{\"type\":\"days_login\",\"value\":\"0\"},{\"type\":\"purchase_count\",\"value\":\"0\"}]}]}";
            bool twoBuilt = false;
            // The builder sets twoBuilt so the test can tell that loading scene Two actually ran.
            Engine.RegisterScene("Two", () => { new GameObject("Two root"); twoBuilt = true; });

            GameManagerDemo demo = null;
            PlayFabSyncManager sync = null;
            Engine.Build(() =>
            {
                var go = new GameObject("_holder");
                foreach (Type t in new[] { typeof(FacebookManager), typeof(SharedConfiguration), typeof(NetworkManager), typeof(PurchaseManager), typeof(DataManager), typeof(PlayFabManager),
                    typeof(InternetReachabilityVerifier), typeof(PlayFabMoreGamesManager), typeof(PlayFabAdManager), typeof(PlayFabGiftManager) }) go.AddComponent(t);
                sync = go.AddComponent<PlayFabSyncManager>();
                // The sync manager uses the SaveDataDemo type, and the more-games cdn points at
                // DataRoot, where the g1 to g3 icons are written later.
                sync.saveDataType = "SaveDataDemo";
                go.GetComponent<PlayFabMoreGamesManager>().cdn = DataRoot;
                demo = new GameObject("Demo").AddComponent<GameManagerDemo>();
                demo.profilePicture = demo.gameObject.AddComponent<Image>();
                demo.icon1 = new GameObject("1").AddComponent<Image>(); demo.icon2 = new GameObject("2").AddComponent<Image>(); demo.icon3 = new GameObject("3").AddComponent<Image>();
                demo.ad = new GameObject("ad").AddComponent<Image>();
            });
            // Start-up logs three comparisons; these checks pin their outcomes.
            Assert.Contains(Engine.Logs, l => l.EndsWith("a is not equal to b"));
            Assert.Contains(Engine.Logs, l => l.EndsWith("a is equal to c"));
            Assert.Contains(Engine.Logs, l => l.EndsWith("b is not equal to c"));
            var pm = PlayFabManager.Instance;
            // No demo method may run before sync is ready and PlayFab has logged in through the
            // seeded Facebook user; five simulated seconds is the limit.
            Assert.True(Engine.RunUntil(() => sync.IsInitialized && pm.FacebookId == "fb-me", 5f));
            // The PlayFab manager must be the purchase manager's validator.
            Assert.Same(pm, PurchaseManager.Instance.Validator);

            // Two steps let each scene load finish; loading scene one afterwards removes Two's
            // root.
            demo.LoadScene();
            Engine.Step(2);
            Assert.True(twoBuilt && GameObject.Find("Two root") != null);
            demo.LoadSceneOne();
            Engine.Step(2);
            Assert.Null(GameObject.Find("Two root"));

            int synced = 0;
            sync.Synced += s => synced++;
            // Modify then Save triggers one sync; the saved coin count must then sit as text under
            // Coins in the player's PlayFab user data.
            demo.ModifyData();
            demo.Save();
            Assert.True(Engine.RunUntil(() => synced == 1, 5f));
            Assert.Equal(demo.SaveData.Coins.ToString(), PlayFabTitle.UserData(pm.PlayFabId)["Coins"]);
            PlayFabSyncResolution resolution = PlayFabSyncResolution.OverwriteCloudAndKeepLocal;
            // With identical local and cloud data the demo picks the cloud copy; resolution starts
            // on the other value so a callback that never ran would fail.
            demo.ResolveConflict(demo.SaveData, demo.SaveData, r => resolution = r);
            Assert.Equal(PlayFabSyncResolution.OverwriteLocalAndKeepCloud, resolution);

            // A PlayFab friend is added so PrintFriends has someone to log.
            string friend = PlayFabTitle.AddPlayer();
            PlayFabTitle.AddFriend(pm.PlayFabId, friend);
            bool failed = false;
            PurchaseManager.Instance.PurchaseFailed += (m, p, reason) => failed = true;
            // Init with null plus three steps readies the purchase manager before PurchaseProduct
            // runs.
            PurchaseManager.Instance.Init(null);
            Engine.Step(3);
            demo.PurchaseProduct(0);
            demo.FetchProfilePicture();
            demo.PrintFriends();
            demo.PrintInvitableFriends();
            demo.PrintNews();
            demo.PrintTime();
            demo.FetchMoreGames();
            demo.ShowAd();
            demo.FetchGifts();
            // The icons are written after FetchMoreGames is called but before time advances, so
            // they exist when the fetches complete during the one-second run.
            Png("g1.png", 10); Png("g2.png", 20); Png("g3.png", 30);
            Engine.Run(1f);

            Assert.True(failed); // the stand-in store declines an unpaid purchase
            Assert.Equal(100, demo.profilePicture.sprite.rect.width);
            // Each sprite is as wide as its PNG: icons 10, 20 and 30, the ad 50.
            Assert.Equal(new[] { 10, 20, 30, 50 }, new[] { demo.icon1, demo.icon2, demo.icon3, demo.ad }.Select(i => (int)i.sprite.rect.width));
            // The time line ends with the current time, so only its prefix is checked.
            foreach (string line in new[] { "the name fetched: Me", "The friend: " + friend, "(inv-1) Ivy", "The title: Octo Claw", "The body: Now open", "The time is: ", "The gift: Welcome" })
                Assert.Contains(Engine.Logs, l => l.Contains(line));
        }
    }
}
