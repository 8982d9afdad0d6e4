/*
 * Builds one holder object carrying the Facebook, configuration, network, purchase, data and
 * PlayFab managers, plus an optional sync manager, all against fake PlayFab, Facebook and store
 * back ends. Each test calls Scene first, because that is what fills pm, sync and the login record
 * list. Most calls are callback based. Wait turns them into a value by stepping the engine until
 * the callback delivers one or the 5f limit runs out. The tests cover login and account linking,
 * user data queuing and versioning, save sync and conflicts, leaderboards, profile caching, title
 * content, receipt validation and EncryptedInt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Facebook.Unity;
using Lanretor.Config;
using Lanretor.Data;
using Lanretor.Monetization;
using Lanretor.Network;
using Lanretor.PlayFab;
using Lanretor.Social;
using Lanretor.Util;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace PocketArcade.Tests
{
    /// <summary>Issue 3: PlayFabManager and the managers beside it on one object, as the preload scene holds them.</summary>
    public class PlayFabTests : EngineTest
    {
        PlayFabManager pm;
        PlayFabSyncManager sync;
        /// <summary>
        /// Gets one entry for each LoggedIn event, holding the user data that login reported. That
        /// data may be empty or null.
        /// </summary>
        readonly List<Dictionary<string, UserDataRecord>> logins = new List<Dictionary<string, UserDataRecord>>();

        /// <summary>
        /// The component types are added in this order before PlayFabManager. A sync manager is
        /// added only when a save type is given. The LoggedIn handler is attached after Build, and
        /// the assertion then runs the engine until a login has been recorded and, when a sync
        /// manager exists, it reports IsInitialized.
        /// </summary>
        void Scene(bool logIn = true, string saveType = null)
        {
            Engine.Build(() =>
            {
                var go = new GameObject("_holder");
                foreach (Type t in new[] { typeof(FacebookManager), typeof(SharedConfiguration), typeof(NetworkManager), typeof(PurchaseManager), typeof(DataManager) }) go.AddComponent(t);
                pm = go.AddComponent<PlayFabManager>();
                pm.logInOnStart = logIn;
                if (saveType != null) { sync = go.AddComponent<PlayFabSyncManager>(); sync.saveDataType = saveType; }
            });
            pm.LoggedIn += (m, data, version) => logins.Add(data);
            if (logIn) Assert.True(Engine.RunUntil(() => logins.Count > 0 && (sync == null || sync.IsInitialized), 5f));
        }

        /// <summary>
        /// T is a reference type so that null can mean "no answer yet". A callback that delivers
        /// null therefore makes the wait run out and fails the test.
        /// </summary>
        T Wait<T>(Action<Action<T>> call) where T : class
        {
            T got = null;
            call(x => got = x);
            Assert.True(Engine.RunUntil(() => got != null, 5f));
            return got;
        }

        /// <summary>
        /// Encodes a blank texture of the given size. Later tests tell pictures apart by their
        /// decoded width.
        /// </summary>
        static byte[] Png(int w, int h) { var t = new Texture2D(w, h); return t.EncodeToPNG(); }

        // Job 1
        [Fact]
        public void LogInOnStart_CreatesTheDeviceAccount_AndCarriesItsUserData()
        {
            Scene();
            Assert.True(pm.IsLoggedIn);
            // A fresh login creates a device-linked account whose user data starts empty.
            Assert.True(PlayFabTitle.HasDevice(pm.PlayFabId, SystemInfo.deviceUniqueIdentifier));
            Assert.Empty(logins.Single());
        }

        [Fact]
        public void FacebookSession_WithoutAccount_FallsBackToDevice_ThenLinksFacebookAndUnlinksDevice()
        {
            FB.LogInUser("fb-ann", "Ann");
            Scene();
            // The extra steps let the Facebook link and the device unlink finish after the first
            // login.
            Engine.Step(3);
            Assert.Equal("fb-ann", pm.FacebookId);
            Assert.False(PlayFabTitle.HasDevice(pm.PlayFabId, SystemInfo.deviceUniqueIdentifier));
            Assert.Null(logins.Single()); // the link path reports no user data
        }

        [Fact]
        public void FacebookLogIn_ClaimedByAnotherAccount_LogsInWithThatAccount()
        {
            // This account is created first and already claims the Facebook id. Logging in with
            // that id must therefore switch pm to this account instead of linking the device
            // account.
            string other = PlayFabTitle.AddPlayer("fb-bo");
            Scene();
            string deviceAccount = pm.PlayFabId;
            FB.LogInUser("fb-bo", "Bo");
            pm.facebookManager.LogInWithReadPermissions();
            Assert.True(Engine.RunUntil(() => pm.PlayFabId == other, 5f));
            Assert.NotEqual(deviceAccount, other);
            Assert.Equal("fb-bo", pm.FacebookId);
        }

        // Job 2
        [Fact]
        public void UpdateUserData_QueuesWhileOneRuns_AddsMetadata_AndFetchSkipsUnchangedVersions()
        {
            // This version is later expected inside the Metadata record as AppVersion.
            Application.version = "2.1";
            Scene();
            var versions = new List<uint>();
            pm.UpdateUserData(new Dictionary<string, string> { { "A", "1" } }, (m, v) => versions.Add(v));
            pm.UpdateUserData(new Dictionary<string, string> { { "B", "2" } }, (m, v) => versions.Add(v));
            // The second update is queued while the first is still running. The callbacks report
            // data versions 1 and 2, in that order.
            Assert.True(pm.IsUpdatingUserData);
            Assert.True(Engine.RunUntil(() => versions.Count == 2, 5f));
            Assert.Equal(new uint[] { 1, 2 }, versions);
            var cloud = PlayFabTitle.UserData(pm.PlayFabId);
            Assert.Equal("1", cloud["A"]);
            Assert.Contains("\"AppVersion\":\"2.1\"", cloud["Metadata"]);

            // Versions are traced: after two updates the data version is 2. Asking with 2 returns
            // an empty dictionary, while asking with 1 returns the records, including B set to
            // "2".
            Assert.Empty(Wait<Dictionary<string, UserDataRecord>>(done => pm.FetchUserData(2, (m, d, v) => done(d))));
            Assert.Equal("2", Wait<Dictionary<string, UserDataRecord>>(done => pm.FetchUserData(1, (m, d, v) => done(d)))["B"].Value);
            Assert.NotNull(Wait<UserAccountInfo>(done => pm.FetchAccountInfo(pm.PlayFabId, (m, info) => done(info))));
        }

        // Job 3
        [Theory]
        [InlineData("PlayerData")]
        [InlineData("SaveDataDemo")]
        public void SyncManager_CreatesTheSaveAfterLogIn_AndSaveAndSyncWritesFileAndCloud(string saveType)
        {
            Scene(saveType: saveType);
            // After login the sync manager has written the new save to the cloud, so a Coins
            // record exists there.
            Assert.NotNull(PlayFabTitle.UserData(pm.PlayFabId)["Coins"]);
            int synced = 0;
            sync.Synced += s => synced++;
            // dynamic is used because the slot holds a different save type for each row. The
            // single SaveAndSync must update both the cloud record and the file read back by Load.
            dynamic data = DataManager.Instance.GetSaveData(sync.saveDataSlot);
            data.Coins = 42;
            sync.SaveAndSync();
            Assert.True(Engine.RunUntil(() => synced == 1, 5f));
            Assert.Equal("42", PlayFabTitle.UserData(pm.PlayFabId)["Coins"]);
            Assert.Equal(42, ((dynamic)DataManager.Instance.Load(sync.saveDataSlot)).Coins);
        }

        /// <summary>
        /// Records the cloud copy's coins and timestamp, then answers at once with the preset
        /// resolution.
        /// </summary>
        class Resolver : IPlayFabSyncDelegate
        {
            public PlayFabSyncResolution answer;
            public int cloudCoins = -1;
            public DateTime cloudTime;
            public void ResolveConflict(PlayFabData local, PlayFabData cloud, Action<PlayFabSyncResolution> resolution)
            {
                cloudCoins = ((PlayerData)cloud).Coins;
                cloudTime = cloud.DataTimestamp;
                resolution(answer);
            }
        }

        [Theory]
        [InlineData(PlayFabSyncResolution.OverwriteLocalAndKeepCloud, 0)]
        [InlineData(PlayFabSyncResolution.OverwriteCloudAndKeepLocal, 10)]
        public void Conflict_IsResolvedAsTheDelegateChooses(PlayFabSyncResolution answer, int expected)
        {
            Scene(saveType: "PlayerData");
            var resolver = new Resolver { answer = answer };
            sync.Delegate = resolver;
            // Local slot 0 is saved with 10 coins. The cloud is then given 0 coins with a known
            // timestamp, and the new login sees the two differ and asks the resolver.
            var local = (PlayerData)DataManager.Instance.GetSaveData(0);
            local.Coins = 10;
            DataManager.Instance.Save(0, local);
            int synced = 0;
            sync.Synced += s => synced++;
            var stamp = new DateTime(2020, 1, 2, 3, 4, 5);
            pm.UpdateUserData(new Dictionary<string, string> { { "Coins", "0" } }, stamp.ToString(), "1", "5");
            pm.LogIn();
            Assert.True(Engine.RunUntil(() => synced == 1, 5f));
            Assert.Equal((0, stamp), (resolver.cloudCoins, resolver.cloudTime)); // the cloud record's time, kept on disk when the cloud wins
            // The disk copy carries the cloud timestamp only when the cloud wins, that is, when
            // expected is 0.
            Assert.Equal(expected == 0, DataManager.Instance.Load(0).DataTimestamp == stamp);
            Assert.Equal(expected, ((PlayerData)DataManager.Instance.Load(0)).Coins);
            Assert.Equal(expected.ToString(), PlayFabTitle.UserData(pm.PlayFabId)["Coins"]);
        }

        [Fact]
        public void PlayerData_UserDataRoundTrip_KeepsEveryPart()
        {
            var a = new PlayerData { Coins = 7, DailiesEarned = 2, HasPurchasedInApp = true };
            a.SetPowerUp(PowerupType.HH_BigHoop, 3);
            a.CollectPrize("duck"); a.CollectPrize("duck");
            a.SetGameReward(RewardType.WatchAd, RewardState.Claimed);
            a.SetStat("HH_Max_Score", 99);
            // Turns the save into cloud-style records, as a login would deliver them.
            var records = a.GetUserData().ToDictionary(p => p.Key, p => new UserDataRecord { Value = p.Value });

            var b = new PlayerData();
            // Equals compares a save with the cloud records. A fresh save differs until it ingests
            // them.
            Assert.False(b.Equals(records));
            b.IngestUserData(records);
            Assert.True(b.Equals(records));
            var demo = new SaveDataDemo();
            var part = demo.GetUserData().ToDictionary(p => p.Key, p => new UserDataRecord { Value = p.Value });
            // Dropping one key makes the comparison fail, even though every remaining value
            // matches.
            part.Remove("Settings");
            Assert.False(demo.Equals(part)); // the cloud lacks a value
            Assert.Equal((7, 2, true, 3, 99), (b.Coins, b.DailiesEarned, b.HasPurchasedInApp, b.GetPowerUp(PowerupType.HH_BigHoop), b.GetStat("HH_Max_Score")));
            // Collecting "duck" twice gives one entry with quantity 2.
            Assert.Equal(2, b.CollectedPrizes.Single(p => p.Key == "duck").Qty);
            Assert.Equal(RewardState.Claimed, b.GetGameReward(RewardType.WatchAd));
        }

        [Fact]
        public void DataManager_LoadsAVersion1Save_TakingPowerUpsFromItsOldList()
        {
            // Only DataManager is needed, so login is turned off.
            Scene(logIn: false);
            var old = new PlayerData();
            // Private fields are set by reflection to rebuild an old model-version-1 save:
            // power-ups in the old list, no food crane items, and a fixed timestamp. It is then
            // written with BinaryFormatter to the slot-0 file.
            void Set(string field, object value) => typeof(PlayerData).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(old, value);
            Set("_powerUps", new List<EncryptedInt> { new EncryptedInt(4), new EncryptedInt(6) });
            Set("_foodCraneItems", null);
            typeof(PlayFabData).GetField("_dataModelVersion", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(old, "1");
            typeof(PlayFabData).GetField("_dataTimestamp", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(old, new DateTime(2021, 6, 1));
            Directory.CreateDirectory(Application.persistentDataPath);
            using (var file = File.Create(Application.persistentDataPath + "/SaveData0.dat")) new BinaryFormatter().Serialize(file, old);

            var loaded = (PlayerData)DataManager.Instance.GetSaveData(0);
            // List positions map to power-up types: 4 at position 0 and 6 at position 1.
            Assert.Equal(4, loaded.GetPowerUp((PowerupType)0));
            Assert.Equal(6, loaded.GetPowerUp((PowerupType)1));
            Assert.NotNull(loaded.FoodCraneItems);
            // Loading upgrades the model to version "6", fills in the missing list and keeps the
            // saved timestamp.
            Assert.Equal("6", loaded.DataModelVersion);
            Assert.Equal(new DateTime(2021, 6, 1), loaded.DataTimestamp); // the time it was saved with
            loaded.FoodCraneItems.Add(new ItemSpawnData("duck", Vector3.one, Quaternion.identity));
            DataManager.Instance.Save(0, loaded);   // a save of this model keeps its food crane items
            Assert.Single(((PlayerData)DataManager.Instance.Load(0)).FoodCraneItems);
        }

        // Job 4
        [Fact]
        public void FeaturedScores_AreTheTop6_OrTheTop3AndThoseAroundAPlayerBelowThem()
        {
            Scene();
            // Eight other players score 100 to 800. With the player unranked, the featured list is
            // simply the top six.
            for (int i = 1; i <= 8; i++) PlayFabTitle.SetStatistic(PlayFabTitle.AddPlayer(), "Hoop", i * 100);
            List<int> Featured() => Wait<List<PlayerLeaderboardEntry>>(done => pm.FetchLeaderboardFeaturedScores("Hoop", false, (m, e) => done(e))).Select(e => e.StatValue).ToList();

            Assert.Equal(new[] { 800, 700, 600, 500, 400, 300 }, Featured());
            bool submitted = false;
            pm.SubmitLeaderboardScore("Hoop", new EncryptedInt(50), m => submitted = true);
            Assert.True(Engine.RunUntil(() => submitted, 5f));
            // After submitting 50 the player ranks ninth. The list becomes the top three plus the
            // two entries just above the player and the player's own 50.
            Assert.Equal(new[] { 800, 700, 600, 200, 100, 50 }, Featured());
            // Asks for two entries starting at zero-based rank 5. In the order 800 to 100, that
            // gives 300 and 200.
            Assert.Equal(new[] { 300, 200 }, Wait<List<PlayerLeaderboardEntry>>(done => pm.FetchLeaderboardScores("Hoop", false, 5, 2, (m, e) => done(e))).Select(e => e.StatValue));
            Assert.EndsWith("does not have Facebook Info", Wait<string>(done => pm.FetchLeaderboardFeaturedFacebookScores("Hoop", null, (m, e) => done(e)))); // a player without Facebook
        }

        [Fact]
        public void FeaturedFacebookScores_TakeNamesFromTheFriendsList_AndCacheThem()
        {
            FB.LogInUser("fb-me", "Me Myself");
            Scene();
            Engine.Step(3);
            string friend = PlayFabTitle.AddPlayer("fb-fay");
            FB.Users["fb-fay"] = new FB.User { Id = "fb-fay", Name = "Fay" };
            PlayFabTitle.AddFriend(pm.PlayFabId, friend);
            // This account has Facebook but is not a friend, so it must not appear in the featured
            // scores.
            PlayFabTitle.AddPlayer("fb-stranger");
            PlayFabTitle.SetStatistic(friend, "Hoop", 300);
            PlayFabTitle.SetStatistic(pm.PlayFabId, "Hoop", 200);

            var scores = Wait<List<PlayFabFacebookScore>>(done => pm.FetchLeaderboardFeaturedFacebookScores("Hoop", (m, s) => done(s), null));
            // Friend and player are ordered by score, 300 before 200. Names come from the Facebook
            // users, and the friend's name is cached in a file named by its PlayFab id.
            Assert.Equal(new[] { "Fay", "Me Myself" }, scores.Select(s => s.fullName));
            Assert.Equal(new[] { "fb-fay", "fb-me" }, scores.Select(s => s.facebookId));
            Assert.Equal("Fay", File.ReadAllText(Application.temporaryCachePath + "/ProfileNames/" + friend + ".txt"));
            Assert.Equal(friend, Wait<List<FriendInfo>>(done => pm.FetchFriendsList((m, f) => done(f))).Single().FriendPlayFabId);
        }

        // Job 5
        [Fact]
        public void ProfileNameAndPicture_AreFetchedOnce_ThenReadFromTheCache()
        {
            FB.LogInUser("fb-me", "Me Myself");
            Scene();
            Engine.Step(3);
            string friend = PlayFabTitle.AddPlayer("fb-fay");
            // Each picture has a distinct width, so the returned texture shows which account it
            // came from.
            FB.Users["fb-fay"] = new FB.User { Id = "fb-fay", Name = "Fay", Picture = Png(40, 30) };
            FB.Users["fb-me"].Picture = Png(20, 10);
            PlayFabTitle.AddFriend(pm.PlayFabId, friend);

            Assert.Equal("Fay", Wait<string>(done => pm.FetchProfileName(friend, (m, n) => done(n))));
            Assert.Equal(20, Wait<Texture2D>(done => pm.FetchProfilePicture(pm.PlayFabId, 20, 10, (m, t) => done(t))).width);
            var score = new PlayFabFacebookScore(new PlayerLeaderboardEntry { PlayFabId = friend }) { facebookId = "fb-fay" };
            // The score overload also stores the texture on the score object.
            Assert.Equal(40, Wait<Texture2D>(done => pm.FetchProfilePicture(score, 40, 30, (m, t) => done(t))).width);
            Assert.Equal(40, score.picture.width);

            // Name and picture change on the Facebook side, yet the repeated fetches must still
            // return "Fay" and width 20. This shows they come from the cache.
            FB.Users["fb-fay"].Name = "Fay Renamed";
            FB.Users["fb-me"].Picture = Png(99, 99);
            Assert.Equal("Fay", Wait<string>(done => pm.FetchProfileName(friend, (m, n) => done(n))));
            Assert.Equal(20, Wait<Texture2D>(done => pm.FetchProfilePicture(pm.PlayFabId, 20, 10, (m, t) => done(t))).width);
            // An unknown id and a friend without Facebook each produce an error message instead of
            // a name.
            Assert.Equal("Could not find friend account info", Wait<string>(done => pm.FetchProfileName("NOBODY", null, (m, e) => done(e))));
            string plain = PlayFabTitle.AddPlayer();
            PlayFabTitle.AddFriend(pm.PlayFabId, plain);
            Assert.EndsWith("does not have Facebook Info", Wait<string>(done => pm.FetchProfileName(plain, null, (m, e) => done(e))));
        }

        // Job 6
        [Fact]
        public void TitleContent_NewsTimeDataAndImage_ComeFromTheTitle()
        {
            var now = new DateTime(2017, 5, 1, 12, 0, 0, DateTimeKind.Utc);
            // Title content is set up before Scene, so it is already in place when the tests fetch
            // it.
            PlayFabTitle.ServerTime = now;
            PlayFabTitle.News.Add(new TitleNewsItem { Title = "Hoop Hero is out", Timestamp = now });
            PlayFabTitle.TitleData["Games"] = "[]";
            PlayFabTitle.TitleData["Other"] = "x";
            string banner = Path.Combine(DataRoot, "banner.png");
            Directory.CreateDirectory(DataRoot);
            File.WriteAllBytes(banner, Png(64, 32));
            // The content key maps to a local file path, which FetchImageContent then loads as a
            // 64-pixel-wide texture.
            PlayFabTitle.ContentUrls["ads/banner"] = banner;
            Scene();

            Assert.Equal("Hoop Hero is out", Wait<List<TitleNewsItem>>(done => pm.FetchNews(5, (m, n) => done(n), null)).Single().Title);
            Assert.Equal(now, Wait<object>(done => pm.FetchTime((m, t) => done(t), null)));
            // Only the requested key comes back. Other stays out even though the title holds it.
            Assert.Equal(new[] { "Games" }, Wait<Dictionary<string, string>>(done => pm.FetchTitleData(new List<string> { "Games" }, (m, d) => done(d), null)).Keys);
            Assert.Equal(64, Wait<Texture2D>(done => pm.FetchImageContent("ads/banner", (m, t) => done(t), null)).width);
            Assert.Contains("not found", Wait<string>(done => pm.FetchContentURL("ads/none", null, (m, e) => done(e))));
        }

        // Job 7
        [Fact]
        public void Purchase_IsDeclinedUnlessPaid_AndAPaidOneIsValidatedAfterLogIn()
        {
            // Login is held back so the paid purchase can be shown waiting for validation.
            Scene(logIn: false);
            var purchases = PurchaseManager.Instance;
            purchases.Validator = pm;
            var completed = new List<ValidationResult>();
            var failed = new List<PurchaseFailureReason>();
            purchases.PurchaseCompleted += (p, product, result) => completed.Add(result);
            purchases.PurchaseFailed += (p, product, reason) => failed.Add(reason);
            // Init delivers the manager once products are loaded with their localized prices.
            Assert.Equal("$0.99", Wait<PurchaseManager>(done => purchases.Init(done)).Products.Single(p => p.definition.id == "coins_small").metadata.localizedPriceString);

            // Without an approved payment the store declines the purchase.
            purchases.Purchase("coins_small");
            Engine.Step(2);
            Assert.Equal(new[] { PurchaseFailureReason.PaymentDeclined }, failed);

            UnityPurchasing.ApproveNextPayment("coins_small");
            purchases.Purchase("coins_small");
            Engine.Step(5);
            Assert.Empty(completed); // pending until login
            // The approved purchase completes only after this login lets PlayFabManager validate
            // it.
            pm.LogIn();
            Assert.True(Engine.RunUntil(() => completed.Count == 1, 5f));
            Assert.Equal(ValidationResult.Success, completed[0]);
        }

        [Theory]
        [InlineData(StoreType.GooglePlay, "GooglePlay")]
        [InlineData(StoreType.AmazonApps, "AmazonApps")]
        public void Receipt_IsValidatedForTheConfiguredStore_AndCannotBeUsedTwice(StoreType store, string appStore)
        {
            // The store name is set before Scene builds the store, while the store setting in the
            // configuration is changed afterwards.
            UnityPurchasing.AppStore = appStore;
            Scene();
            SharedConfiguration.Instance.buildConfiguration.storeConfiguration = store;
            var purchases = PurchaseManager.Instance;
            purchases.Validator = pm;
            Product bought = null;
            purchases.PurchaseCompleted += (p, product, result) => bought = product;
            Wait<PurchaseManager>(done => purchases.Init(done));
            UnityPurchasing.ApproveNextPayment("remove_ads");
            purchases.Purchase("remove_ads");
            Assert.True(Engine.RunUntil(() => bought != null, 5f));

            // The receipt was already accepted during the purchase, so validating the same product
            // again is refused.
            Assert.Equal(ValidationResult.ReceiptAlreadyUsed, Wait<object>(done => pm.ValidatePurchase(bought, (p, r) => done(r))));
        }

        [Fact]
        public void TamperedGooglePlayReceipt_IsInvalid_AndThePurchaseFails()
        {
            Scene();
            var purchases = PurchaseManager.Instance;
            var failed = new List<PurchaseFailureReason>();
            purchases.PurchaseFailed += (p, product, reason) => failed.Add(reason);
            // Wraps pm so the receipt is altered before validation and the result can be checked.
            var tamper = new TamperingValidator { inner = pm };
            purchases.Validator = tamper;
            Wait<PurchaseManager>(done => purchases.Init(done));
            UnityPurchasing.ApproveNextPayment("coins_large");
            purchases.Purchase("coins_large");
            Assert.True(Engine.RunUntil(() => failed.Count == 1, 5f));
            Assert.Equal(ValidationResult.InvalidReceipt, tamper.result);
            Assert.Equal(PurchaseFailureReason.SignatureInvalid, failed[0]);
        }

        class TamperingValidator : IPurchaseValidator
        {
            public PlayFabManager inner;
            public ValidationResult result = ValidationResult.Success;
            public void ValidatePurchase(Product product, Action<Product, ValidationResult> callback)
            {
                // Swaps the product id inside the receipt text through reflection. Validation of
                // the altered receipt then returns InvalidReceipt, and the purchase fails with
                // SignatureInvalid.
                typeof(Product).GetProperty("receipt").SetValue(product, product.receipt.Replace("coins_large", "coins_small"));
                inner.ValidatePurchase(product, (p, r) => { result = r; callback(p, r); });
            }
        }

        // Job 8
        [Fact]
        public void EncryptedInt_ComparesByValue_AndKeepsItObscured()
        {
            EncryptedInt a = new EncryptedInt(10), b = new EncryptedInt(20), c = new EncryptedInt(10);
            // Equality follows the stored value, not the instance.
            Assert.True(a == c && a != b && !(b == c));
            a.Value += 5;
            Assert.Equal(15, a.Value);
            // Reads every private instance field. None of them may hold the plain value 15.
            var fields = typeof(EncryptedInt).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Select(f => f.GetValue(a));
            Assert.DoesNotContain(15, fields);
        }
    }
}
