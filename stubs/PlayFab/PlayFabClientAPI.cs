// Stands in for the PlayFab SDK (PlayFab namespace): PlayFabClientAPI against one in-memory title, PlayFabSettings, PlayFabError.
// Every answer comes on a later frame, as the real SDK's do. PlayFabTitle (stand-in only) is the title the host sets up.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using MiniJSON;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        Unknown, NotAuthenticated, AccountNotFound, LinkedAccountAlreadyClaimed, AccountAlreadyLinked, InvalidFacebookToken,
        InvalidReceipt, ReceiptAlreadyUsed, ReceiptCancelled, ReceiptDoesNotContainInAppItems, ReceiptContainsMultipleInAppItems,
        InvalidBundleID, InvalidCurrencyCode, InvalidOrMissingKey, ContentNotFound
    }

    /// <summary>
    /// Carries only the code and message; the SDK's PlayFabError also has the HTTP status, error
    /// details, the caller's custom data and a method that builds an error report.
    /// </summary>
    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;
    }

    public static class PlayFabSettings { public static string TitleId = "STANDIN"; }

    /// <summary>Stand-in only: the one title on the server, which the host fills and which Engine.Reset clears.</summary>
    public static class PlayFabTitle
    {
        internal class Account
        {
            public string PlayFabId, FacebookId;
            public readonly HashSet<string> DeviceIds = new HashSet<string>(), Friends = new HashSet<string>();
            public readonly Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
            public uint DataVersion;
            public readonly Dictionary<string, int> Statistics = new Dictionary<string, int>();
        }
        internal static readonly List<Account> Accounts = new List<Account>();
        internal static Account Player;
        internal static readonly HashSet<string> UsedReceipts = new HashSet<string>();
        public static readonly Dictionary<string, string> TitleData = new Dictionary<string, string>();
        public static readonly List<TitleNewsItem> News = new List<TitleNewsItem>();
        public static readonly Dictionary<string, string> ContentUrls = new Dictionary<string, string>();
        /// <summary>The server's clock; the machine's UTC time when not set.</summary>
        public static DateTime? ServerTime;

        static PlayFabTitle() { Engine.Resetting += Clear; }
        static void Clear()
        {
            Accounts.Clear(); UsedReceipts.Clear(); TitleData.Clear(); News.Clear(); ContentUrls.Clear();
            Player = null; ServerTime = null;
        }
        internal static DateTime Now { get { return ServerTime ?? DateTime.UtcNow; } }

        internal static Account NewAccount()
        {
            var a = new Account { PlayFabId = (0x1000 + Accounts.Count).ToString("X8") };
            Accounts.Add(a);
            return a;
        }
        /// <summary>Another player of the title, with a linked Facebook account when a Facebook id is given; returns the PlayFab id.</summary>
        public static string AddPlayer(string facebookId = null) { Account a = NewAccount(); a.FacebookId = facebookId; return a.PlayFabId; }
        public static void SetStatistic(string playFabId, string name, int value) { Find(playFabId).Statistics[name] = value; }
        public static void AddFriend(string playFabId, string friendPlayFabId) { Find(playFabId).Friends.Add(friendPlayFabId); }
        /// <summary>The user data a player's account holds on the server.</summary>
        public static Dictionary<string, string> UserData(string playFabId) { return Find(playFabId).Data.ToDictionary(p => p.Key, p => p.Value.Value); }
        public static bool HasDevice(string playFabId, string deviceId) { return Find(playFabId).DeviceIds.Contains(deviceId); }
        internal static Account Find(string playFabId) { return Accounts.FirstOrDefault(a => a.PlayFabId == playFabId); }
    }

    class PlayFabException : Exception
    {
        public readonly PlayFabErrorCode Code;
        public PlayFabException(PlayFabErrorCode code, string message) : base(message) { Code = code; }
    }

    public static class PlayFabClientAPI
    {
        static PlayFabTitle.Account Player { get { return PlayFabTitle.Player ?? throw new PlayFabException(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method"); } }

        static void Answer<T>(Func<T> work, Action<T> resultCallback, Action<PlayFabError> errorCallback)
        {
            Engine.NextFrame(() =>
            {
                T result;
                try { result = work(); }
                catch (PlayFabException e) { errorCallback?.Invoke(new PlayFabError { Error = e.Code, ErrorMessage = e.Message }); return; }
                resultCallback?.Invoke(result);
            });
        }

        public static bool IsClientLoggedIn() { return PlayFabTitle.Player != null; }

        static LoginResult LogIn(PlayFabTitle.Account account, bool created, GetPlayerCombinedInfoRequestParams info)
        {
            PlayFabTitle.Player = account;
            var result = new LoginResult { PlayFabId = account.PlayFabId, SessionTicket = account.PlayFabId + "-" + Guid.NewGuid().ToString("N"), NewlyCreated = created };
            if (info != null && info.GetUserData)
                result.InfoResultPayload = new GetPlayerCombinedInfoResultPayload { UserData = new Dictionary<string, UserDataRecord>(account.Data), UserDataVersion = account.DataVersion };
            return result;
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() =>
            {
                PlayFabTitle.Account a = PlayFabTitle.Accounts.FirstOrDefault(x => x.DeviceIds.Contains(request.AndroidDeviceId));
                bool created = a == null;
                if (created)
                {
                    if (request.CreateAccount != true) throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
                    a = PlayFabTitle.NewAccount();
                    a.DeviceIds.Add(request.AndroidDeviceId);
                }
                return LogIn(a, created, request.InfoRequestParameters);
            }, resultCallback, errorCallback);
        }

        static string FacebookUserOf(string token)
        {
            return Facebook.Unity.FB.UserIdOfToken(token) ?? throw new PlayFabException(PlayFabErrorCode.InvalidFacebookToken, "Invalid Facebook token");
        }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() =>
            {
                string facebookId = FacebookUserOf(request.AccessToken);
                PlayFabTitle.Account a = PlayFabTitle.Accounts.FirstOrDefault(x => x.FacebookId == facebookId);
                bool created = a == null;
                if (created)
                {
                    if (request.CreateAccount != true) throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
                    a = PlayFabTitle.NewAccount();
                    a.FacebookId = facebookId;
                }
                return LogIn(a, created, request.InfoRequestParameters);
            }, resultCallback, errorCallback);
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() =>
            {
                PlayFabTitle.Account player = Player;
                string facebookId = FacebookUserOf(request.AccessToken);
                if (PlayFabTitle.Accounts.Any(x => x != player && x.FacebookId == facebookId))
                    throw new PlayFabException(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "Linked account already claimed");
                if (player.FacebookId != null && player.FacebookId != facebookId)
                    throw new PlayFabException(PlayFabErrorCode.AccountAlreadyLinked, "Account already linked");
                player.FacebookId = facebookId;
                return new LinkFacebookAccountResult();
            }, resultCallback, errorCallback);
        }

        public static void UnlinkAndroidDeviceID(UnlinkAndroidDeviceIDRequest request, Action<UnlinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() => { Player.DeviceIds.Remove(request.AndroidDeviceId); return new UnlinkAndroidDeviceIDResult(); }, resultCallback, errorCallback);
        }

        /// <summary>
        /// The customData argument is ignored here; the SDK hands it back on the result's
        /// CustomData.
        /// </summary>
        public static void AddGenericID(AddGenericIDRequest request, Action<AddGenericIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData)
        {
            // Fails only when no player is logged in, and stores nothing: the generic id is not
            // linked to the account, so no later call can find the player by it.
            Answer(() => { PlayFabTitle.Account p = Player; return new AddGenericIDResult(); }, resultCallback, errorCallback);
        }

        static UserFacebookInfo FacebookInfo(PlayFabTitle.Account a)
        {
            return a.FacebookId == null ? null : new UserFacebookInfo { FacebookId = a.FacebookId, FullName = Facebook.Unity.FB.NameOf(a.FacebookId) };
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() =>
            {
                PlayFabTitle.Account a = request.PlayFabId == null ? Player : PlayFabTitle.Find(request.PlayFabId);
                PlayFabTitle.Account p = Player;
                if (a == null) throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
                return new GetAccountInfoResult { AccountInfo = new UserAccountInfo { FacebookInfo = FacebookInfo(a) } };
            }, resultCallback, errorCallback);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() =>
            {
                PlayFabTitle.Account a = request.PlayFabId == null ? Player : PlayFabTitle.Find(request.PlayFabId);
                PlayFabTitle.Account p = Player;
                if (a == null) throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
                bool changed = request.IfChangedFromDataVersion == null || a.DataVersion > request.IfChangedFromDataVersion;
                return new GetUserDataResult { Data = changed ? new Dictionary<string, UserDataRecord>(a.Data) : new Dictionary<string, UserDataRecord>(), DataVersion = a.DataVersion };
            }, resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            var data = new Dictionary<string, string>(request.Data);
            Answer(() =>
            {
                PlayFabTitle.Account a = Player;
                foreach (var pair in data) a.Data[pair.Key] = new UserDataRecord { Value = pair.Value };
                return new UpdateUserDataResult { DataVersion = ++a.DataVersion };
            }, resultCallback, errorCallback);
        }

        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() => new GetFriendsListResult
            {
                Friends = Player.Friends.Select(PlayFabTitle.Find).Select(f => new FriendInfo { FriendPlayFabId = f.PlayFabId, FacebookInfo = FacebookInfo(f) }).ToList()
            }, resultCallback, errorCallback);
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() =>
            {
                PlayFabTitle.Account a = Player;
                foreach (StatisticUpdate s in request.Statistics) a.Statistics[s.StatisticName] = s.Value;
                return new UpdatePlayerStatisticsResult();
            }, resultCallback, errorCallback);
        }

        // The board of a statistic, best first; the player is listed with 0 when asked around and without a score.
        static List<PlayerLeaderboardEntry> Board(string name, bool friendsOnly, bool withPlayer)
        {
            PlayFabTitle.Account p = Player;
            var ranked = PlayFabTitle.Accounts
                .Where(a => !friendsOnly || a == p || p.Friends.Contains(a.PlayFabId))
                .Where(a => a.Statistics.ContainsKey(name) || withPlayer && a == p)
                .OrderByDescending(a => a.Statistics.TryGetValue(name, out int v) ? v : 0).ToList();
            return ranked.Select((a, i) => new PlayerLeaderboardEntry
            {
                PlayFabId = a.PlayFabId, Position = i, StatValue = a.Statistics.TryGetValue(name, out int v) ? v : 0
            }).ToList();
        }
        static List<PlayerLeaderboardEntry> Around(string name, bool friendsOnly, int? max)
        {
            List<PlayerLeaderboardEntry> board = Board(name, friendsOnly, true);
            int count = max ?? 10, at = board.FindIndex(e => e.PlayFabId == PlayFabTitle.Player.PlayFabId);
            int start = Math.Max(0, Math.Min(at - count / 2, board.Count - count));
            return board.Skip(start).Take(count).ToList();
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() => new GetLeaderboardResult { Leaderboard = Board(request.StatisticName, false, false).Skip(request.StartPosition).Take(request.MaxResultsCount ?? 10).ToList() }, resultCallback, errorCallback);
        }

        public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() => new GetLeaderboardResult { Leaderboard = Board(request.StatisticName, true, false).Skip(request.StartPosition).Take(request.MaxResultsCount ?? 10).ToList() }, resultCallback, errorCallback);
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() => new GetLeaderboardAroundPlayerResult { Leaderboard = Around(request.StatisticName, false, request.MaxResultsCount) }, resultCallback, errorCallback);
        }

        public static void GetFriendLeaderboardAroundPlayer(GetFriendLeaderboardAroundPlayerRequest request, Action<GetFriendLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() => new GetFriendLeaderboardAroundPlayerResult { Leaderboard = Around(request.StatisticName, true, request.MaxResultsCount) }, resultCallback, errorCallback);
        }

        public static void GetTitleNews(GetTitleNewsRequest request, Action<GetTitleNewsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() => new GetTitleNewsResult { News = PlayFabTitle.News.OrderByDescending(n => n.Timestamp).Take(request.Count ?? 10).ToList() }, resultCallback, errorCallback);
        }

        public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() => new GetTimeResult { Time = PlayFabTitle.Now }, resultCallback, errorCallback);
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() => new GetTitleDataResult
            {
                Data = PlayFabTitle.TitleData.Where(p => request.Keys == null || request.Keys.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value)
            }, resultCallback, errorCallback);
        }

        public static void GetContentDownloadUrl(GetContentDownloadUrlRequest request, Action<GetContentDownloadUrlResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() =>
            {
                PlayFabTitle.Account p = Player;
                if (!PlayFabTitle.ContentUrls.TryGetValue(request.Key, out string url)) throw new PlayFabException(PlayFabErrorCode.ContentNotFound, "Content not found: " + request.Key);
                return new GetContentDownloadUrlResult { URL = url };
            }, resultCallback, errorCallback);
        }

        static void CheckReceipt(string receiptId, string currencyCode)
        {
            if (currencyCode == null || currencyCode.Length != 3 || !currencyCode.All(char.IsUpper)) throw new PlayFabException(PlayFabErrorCode.InvalidCurrencyCode, "Invalid currency code");
            if (!PlayFabTitle.UsedReceipts.Add(receiptId)) throw new PlayFabException(PlayFabErrorCode.ReceiptAlreadyUsed, "Receipt already used");
        }

        // A Google Play receipt is genuine when its signature is the one the store made for its json (the SHA-256 of the json, base64).
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() =>
            {
                PlayFabTitle.Account p = Player;
                var json = Json.Deserialize(request.ReceiptJson ?? "") as Dictionary<string, object>;
                string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(request.ReceiptJson ?? "")));
                if (json == null || request.Signature != signature || !json.ContainsKey("orderId")) throw new PlayFabException(PlayFabErrorCode.InvalidReceipt, "Invalid receipt");
                if (!json.ContainsKey("productId")) throw new PlayFabException(PlayFabErrorCode.ReceiptDoesNotContainInAppItems, "Receipt has no in-app item");
                if ((string)json.GetValueOrDefault("packageName") != Application.bundleIdentifier) throw new PlayFabException(PlayFabErrorCode.InvalidBundleID, "Invalid bundle id");
                if (Convert.ToInt32(json.GetValueOrDefault("purchaseState", 0L)) == 1) throw new PlayFabException(PlayFabErrorCode.ReceiptCancelled, "Receipt cancelled");
                CheckReceipt((string)json["orderId"], request.CurrencyCode);
                return new ValidateGooglePlayPurchaseResult();
            }, resultCallback, errorCallback);
        }

        public static void ValidateAmazonIAPReceipt(ValidateAmazonReceiptRequest request, Action<ValidateAmazonReceiptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() =>
            {
                PlayFabTitle.Account p = Player;
                // Accepts any receipt whose user id and receipt id are both non-empty; Amazon is
                // never asked whether the receipt is genuine. Only the currency-code format and
                // reuse of a receipt id are checked after this.
                if (string.IsNullOrEmpty(request.UserId) || string.IsNullOrEmpty(request.ReceiptId)) throw new PlayFabException(PlayFabErrorCode.InvalidReceipt, "Invalid receipt");
                CheckReceipt(request.ReceiptId, request.CurrencyCode);
                return new ValidateAmazonReceiptResult();
            }, resultCallback, errorCallback);
        }
    }
}
