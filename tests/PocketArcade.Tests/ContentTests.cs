using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lanretor.Config;
using Lanretor.Data;
using Lanretor.Monetization;
using Lanretor.Network;
using Lanretor.PlayFab;
using Lanretor.Social;
using PlayFab;
using UnityEngine;
using Xunit;

namespace PocketArcade.Tests
{
    /// <summary>Issue 4, jobs 1-4: the Lanretor content managers on the preload holder, reading the title data the host sets.</summary>
    public class ContentTests : EngineTest, IPlayFabGiftDelegate
    {
        GameObject holder;
        PlayFabManager pm;

        void Scene(bool logIn = true)
        {
            Engine.Build(() =>
            {
                holder = new GameObject("_holder");
                // All managers are added in one build, so they are all on the holder before any of
                // them starts.
                foreach (Type t in new[] { typeof(FacebookManager), typeof(SharedConfiguration), typeof(NetworkManager), typeof(PurchaseManager), typeof(DataManager), typeof(PlayFabManager),
                    typeof(InternetReachabilityVerifier), typeof(PlayFabGiftManager), typeof(PlayFabMoreGamesManager), typeof(PlayFabPromoManager), typeof(PlayFabAdManager), typeof(PromoHandlerDemo) }) holder.AddComponent(t);
                pm = holder.GetComponent<PlayFabManager>();
                // Tests that check the not-logged-in error build with logIn false and log in
                // themselves.
                pm.logInOnStart = logIn;
            });
            if (logIn) Assert.True(Engine.RunUntil(() => pm.IsLoggedIn, 5f));
        }

        // Runs a fetch that answers (manager, result) or (manager, error) and returns what came back.
        static object Fetch<M, R>(Action<Action<M, R>, Action<M, string>> call)
        {
            object got = null;
            // Completion is detected by got becoming non-null, so a null result or error would
            // only end by timing out.
            call((m, r) => got = r, (m, e) => got = e);
            Assert.True(Engine.RunUntil(() => got != null, 5f));
            return got;
        }

        string Png(string name, int w)
        {
            string path = Path.Combine(DataRoot, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new Texture2D(w, w).EncodeToPNG());
            return path;
        }

        /// <summary>
        /// These delegate answers feed the gift filters: "claimed" counts as claimed, there are
        /// zero purchases, and the first login was five days ago.
        /// </summary>
        public bool HasClaimedGift(string giftID) { return giftID == "claimed"; }
        public string GetPlayFabId() { return pm.PlayFabId; }
        public int GetPurchaseCount() { return 0; }
        public DateTime GetFirstLoginDate() { return DateTime.Now.AddDays(-5); }

        [Fact]
        public void Gifts_KeepThoseForThisVersionInDateUnclaimedAndPassingFilters_ThenComeFromMemoryAndTheCachedFile()
        {
            Scene(logIn: false);
            var gm = PlayFabGiftManager.Instance;
            gm.Delegate = this;
            Func<object> fetch = () => Fetch<PlayFabGiftManager, List<PlayFabGift>>((ok, err) => gm.FetchClaimableGifts((m, d, g) => ok(m, g), err));
            // The login check comes before the reachability check.
            Assert.Equal("PlayFab is not logged in", fetch());
            pm.LogIn();
            Assert.True(Engine.RunUntil(() => pm.IsLoggedIn, 5f));
            InternetReachabilityVerifier.Network = InternetReachabilityVerifier.Status.Offline;
            Assert.Equal("Device is offline", fetch());
            InternetReachabilityVerifier.Network = InternetReachabilityVerifier.Status.NetVerified;

            // The default end year 2100 keeps a gift in date; "old" ends in 2001 and drops out.
            string G(string id, string extra, string end = "2100") => "{\"gift_id\":\"" + id + "\",\"title\":{\"default\":\"" + id + "\"},\"start_date\":\"2000-01-01\",\"end_date\":\"" + end + "-01-01\"" + extra + "}";
            // "welcome" needs all its filters and passes 5 days >= 3. "mine" needs one filter and
            // passes through its player_id list despite zero purchases. "buyers" fails its only
            // filter, "newer" is dropped by min_version, and "claimed" is dropped by the delegate.
            PlayFabTitle.TitleData["Gifts"] = "{\"gifts\":[" + string.Join(",",
                G("welcome", ",\"contents\":[{\"content_id\":\"coins\",\"quantity\":100}],\"required_filters\":\"all\",\"recipient_filters\":[{\"type\":\"days_login\",\"rule\":\">=\",\"value\":\"3\"},{\"type\":\"platform\",\"value\":\"android\"}]"),
                G("mine", ",\"required_filters\":1,\"recipient_filters\":[{\"type\":\"purchase_count\",\"rule\":\">\",\"value\":\"0\"},{\"type\":\"player_id\",\"value\":\"X, " + pm.PlayFabId + "\"}]"),
                G("buyers", ",\"required_filters\":1,\"recipient_filters\":[{\"type\":\"purchase_count\",\"rule\":\">\",\"value\":\"0\"}]"),
                G("newer", ",\"min_version\":\"1.2\""), G("claimed", ""), G("old", "", "2001")) + "]}";
            gm.FetchClaimableGifts(null, null);
            // The first fetch is still running, so this one is refused.
            Assert.Equal("Promo Manager has unfinished fetch operation", fetch());
            Engine.Step(3);
            // The title data is emptied before the next fetch, yet the two gifts come back,
            // showing the result is served from memory.
            PlayFabTitle.TitleData["Gifts"] = "{\"gifts\":[]}";
            var gifts = (List<PlayFabGift>)fetch();
            Assert.Equal(new[] { "welcome", "mine" }, gifts.Select(g => g.title));
            Assert.Equal(100, gifts[0].contents.Single().quantity);
            gm.gifts.Clear();
            // With the in-memory list cleared, the gifts are read back from the cached file.
            Assert.Equal(2, ((List<PlayFabGift>)fetch()).Count);
            Assert.Contains(Engine.Logs, l => l.EndsWith("Found cached gift data"));
        }

        [Fact]
        public void MoreGames_ListsTheStoresOtherGames_AndLoadsIconsFromTheCdnOrPlayFab_ThenFromTheCache()
        {
            Scene(logIn: false);
            var mg = PlayFabMoreGamesManager.Instance;
            Func<object> fetch = () => Fetch<PlayFabMoreGamesManager, List<PlayFabMoreGamesEntry>>((ok, err) => mg.FetchGamesList(ok, err));
            Assert.Equal("PlayFab is not logged in", fetch());
            pm.LogIn();
            Assert.True(Engine.RunUntil(() => pm.IsLoggedIn, 5f));
            // Only the "3x" entry points at a file, and the icon widths below come from it.
            string Game(string id) => "{\"id\":\"" + id + "\",\"name\":{\"default\":\"" + id + "\"},\"icon\":{\"2x\":\"x\",\"3x\":\"icons/" + id + ".png\"}}";
            PlayFabTitle.TitleData["Games"] = "{\"google_play\":[" + Game("com.lanretor.pocketarcade") + "," + Game("hoop") + "," + Game("whack") + "],\"amazon_store\":[" + Game("kindle") + "]}";

            var games = (List<PlayFabMoreGamesEntry>)fetch();
            // This game's own package ID is left out, and only the google_play list is read.
            Assert.Equal(new[] { "hoop", "whack" }, games.Select(g => g.name));
            mg.cdn = DataRoot;
            Png("icons/hoop.png", 16);
            // With cdn set, the icon path is read relative to it: DataRoot/icons/hoop.png, 16
            // wide.
            Assert.Equal(16, ((Texture2D)Fetch<PlayFabMoreGamesManager, Texture2D>((ok, err) => mg.FetchIcon(games[0], ok, err))).width);
            mg.cdn = "";
            // With an empty cdn, the icon path is resolved through a PlayFab content URL.
            PlayFabTitle.ContentUrls["icons/whack.png"] = Png("whack.png", 24);
            Assert.Equal(24, ((Texture2D)Fetch<PlayFabMoreGamesManager, Texture2D>((ok, err) => mg.FetchIcon(games[1], ok, err))).width);

            File.Delete(Path.Combine(DataRoot, "whack.png"));
            InternetReachabilityVerifier.Network = InternetReachabilityVerifier.Status.Offline;
            // The source file is gone and the device is offline, yet the icon still comes back 24
            // wide from the cache.
            Assert.Equal(24, ((Texture2D)Fetch<PlayFabMoreGamesManager, Texture2D>((ok, err) => mg.FetchIcon(games[1], ok, err))).width);
            mg.games.Clear();
            Assert.Equal(2, ((List<PlayFabMoreGamesEntry>)fetch()).Count); // from the cached file, offline
        }

        [Fact]
        public void Promos_ShowTheNextItemPerDailyCycle_KeepItWithinTheCycle_AndDropSetsPastTheirPurchaseLimit()
        {
            // The schedule is 10:00 daily with show_duration 43200 s (12 h), so the window is
            // 10:00 to 22:00 and 15:00 falls inside it.
            PlayFabTitle.ServerTime = new DateTime(2017, 3, 5, 15, 0, 0, DateTimeKind.Local);
            PlayFabTitle.TitleData["PromoItems"] = "{\"items\":[{\"product_id\":\"p1\",\"type\":\"real\",\"purchase_limit\":1},{\"product_id\":\"p2\",\"type\":\"virtual\",\"virtual_currency\":\"CO\",\"virtual_price\":100},{\"product_id\":\"p3\",\"type\":1}]}";
            PlayFabTitle.TitleData["PromoSets"] = "{\"sets\":[{\"set_id\":\"daily\",\"items\":[\"p1\",\"p2\",\"p3\"],\"start_date\":\"2017-01-01\",\"end_date\":\"2018-01-01\",\"repeat_mode\":1,\"repeat_schedule\":\"10:00\","
                + "\"show_duration\":43200,\"show_count\":1,\"sequence_mode\":1,\"cycle_mode\":0,\"purchase_limit_repeat\":1},{\"set_id\":\"gone\",\"items\":[\"p2\"],\"start_date\":\"2016-01-01\",\"end_date\":\"2016-02-01\"}]}";
            Scene();
            var handler = holder.GetComponent<PromoHandlerDemo>();
            string Active()
            {
                Engine.Logs.Clear();
                handler.GetPromoItems();
                Engine.Step(4);
                return string.Join(",", Engine.Logs.Where(l => l.Contains("active item: ")).Select(l => l.Substring(l.LastIndexOf(' ') + 1)));
            }
            Assert.Equal("p1", Active());
            Assert.Equal("p1", Active()); // the same item within the cycle
            handler.PurchasePromoItem("daily", "p1", PlayFabTitle.ServerTime.Value);
            // p1 has purchase_limit 1, so once bought the set shows nothing for the rest of this
            // cycle.
            Assert.Equal("", Active());
            Assert.Contains(Engine.Logs, l => l.EndsWith("No active promo sets found"));
            PlayFabTitle.ServerTime = PlayFabTitle.ServerTime.Value.AddDays(1);
            Assert.Equal("p2", Active()); // next cycle: p1 is past its own limit, the next one after it is shown
            PlayFabTitle.ServerTime = PlayFabTitle.ServerTime.Value.AddDays(1);
            Assert.Equal("p3", Active());
            PlayFabTitle.ServerTime = PlayFabTitle.ServerTime.Value.AddDays(1);
            // The sequence wraps past p3, and p1, over its limit, is skipped.
            Assert.Equal("p2", Active()); // p1 passed over
            // p1 stays in the set's item list; it is only skipped when choosing.
            Assert.Equal(new[] { "p1", "p2", "p3" }, handler.promoData.Single().items.Select(i => i.productID));
            Assert.Equal(PromoItemType.Virtual, PlayFabPromoManager.Instance.availablePromoItemsDict["p2"].type);
        }

        [Fact]
        public void ImageAd_IsPickedByWeightAmongThoseInDate_WithTheImageForTheAssetSize()
        {
            string Ad(string id, int weight, string end) => "{\"id\":\"" + id + "\",\"image\":{\"1x\":\"ads/small.png\",\"3x\":\"ads/" + id + ".png\"},\"start_date\":\"2000-01-01\",\"end_date\":\"" + end + "\",\"weight\":" + weight + "}";
            PlayFabTitle.TitleData["Ads"] = "{\"ads\":[" + Ad("never", 0, "2100-01-01") + "," + Ad("old", 100, "2001-01-01") + "," + Ad("sale", 5, "2100-01-01") + "]}";
            PlayFabTitle.ContentUrls["ads/sale.png"] = Png("sale.png", 32);
            Scene();
            var ad = (PlayFabImageAd)Fetch<PlayFabAdManager, PlayFabImageAd>((ok, err) => PlayFabAdManager.Instance.FetchImageAd(ok, err));
            // "never" has weight 0 and "old" ended in 2001 despite its weight of 100, so "sale" is
            // picked with its 3x image, 32 wide.
            Assert.Equal(("sale", 32), (ad.id, ad.image.width));
        }
    }
}
