// Stands in for the PlayFab SDK's PlayFab.ClientModels and PlayFab.SharedModels: the requests, results and records the game uses.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.SharedModels
{
    /// <summary>
    /// Empty here, whereas in the SDK the request base carries an AuthenticationContext and the
    /// result base carries a Request and CustomData.
    /// </summary>
    public class PlayFabRequestCommon { }
    public class PlayFabResultCommon { }
}

namespace PlayFab.ClientModels
{
    public class GetPlayerCombinedInfoRequestParams { public bool GetUserData; }
    public class GetPlayerCombinedInfoResultPayload { public Dictionary<string, UserDataRecord> UserData; public uint UserDataVersion; }
    public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string TitleId, AndroidDeviceId, OS, AndroidDevice;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }
    public class LoginWithFacebookRequest : PlayFabRequestCommon
    {
        public string TitleId, AccessToken;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }
    public class LoginResult : PlayFabResultCommon
    {
        public string SessionTicket, PlayFabId;
        public bool NewlyCreated;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }
    public class LinkFacebookAccountRequest : PlayFabRequestCommon { public string AccessToken; }
    public class LinkFacebookAccountResult : PlayFabResultCommon { }
    public class UnlinkAndroidDeviceIDRequest : PlayFabRequestCommon { public string AndroidDeviceId; }
    public class UnlinkAndroidDeviceIDResult : PlayFabResultCommon { }
    public class GenericServiceId { public string ServiceName, UserId; }
    public class AddGenericIDRequest : PlayFabRequestCommon { public GenericServiceId GenericId; }
    public class AddGenericIDResult : PlayFabResultCommon { }

    public class UserFacebookInfo { public string FacebookId, FullName; }
    public class UserAccountInfo { public UserFacebookInfo FacebookInfo; }
    public class GetAccountInfoRequest : PlayFabRequestCommon { public string PlayFabId; }
    public class GetAccountInfoResult : PlayFabResultCommon { public UserAccountInfo AccountInfo; }

    /// <summary>
    /// The SDK record also carries LastUpdated and Permission; only Value is kept here.
    /// </summary>
    public class UserDataRecord { public string Value; }
    public class GetUserDataRequest : PlayFabRequestCommon { public string PlayFabId; public uint? IfChangedFromDataVersion; }
    public class GetUserDataResult : PlayFabResultCommon { public Dictionary<string, UserDataRecord> Data; public uint DataVersion; }
    public class UpdateUserDataRequest : PlayFabRequestCommon { public Dictionary<string, string> Data; }
    public class UpdateUserDataResult : PlayFabResultCommon { public uint DataVersion; }

    public class FriendInfo { public string FriendPlayFabId; public UserFacebookInfo FacebookInfo; }
    public class GetFriendsListRequest : PlayFabRequestCommon { }
    public class GetFriendsListResult : PlayFabResultCommon { public List<FriendInfo> Friends; }

    public class PlayerLeaderboardEntry { public string PlayFabId; public int Position, StatValue; }
    public class GetLeaderboardRequest : PlayFabRequestCommon { public string StatisticName; public int StartPosition; public int? MaxResultsCount; }
    /// <summary>
    /// Here it derives from GetLeaderboardRequest, so it can be passed where a
    /// GetLeaderboardRequest is expected. In the SDK the friend request is a class of its own, as
    /// are the around-player friend request and result below.
    /// </summary>
    public class GetFriendLeaderboardRequest : GetLeaderboardRequest { public bool? IncludeFacebookFriends; }
    public class GetLeaderboardResult : PlayFabResultCommon { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetLeaderboardAroundPlayerRequest : PlayFabRequestCommon { public string StatisticName, PlayFabId; public int? MaxResultsCount; }
    public class GetFriendLeaderboardAroundPlayerRequest : GetLeaderboardAroundPlayerRequest { }
    public class GetLeaderboardAroundPlayerResult : PlayFabResultCommon { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetFriendLeaderboardAroundPlayerResult : GetLeaderboardAroundPlayerResult { }
    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class UpdatePlayerStatisticsRequest : PlayFabRequestCommon { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult : PlayFabResultCommon { }

    public class TitleNewsItem { public string Title, Body; public DateTime Timestamp; }
    public class GetTitleNewsRequest : PlayFabRequestCommon { public int? Count; }
    public class GetTitleNewsResult : PlayFabResultCommon { public List<TitleNewsItem> News; }
    public class GetTimeRequest : PlayFabRequestCommon { }
    public class GetTimeResult : PlayFabResultCommon { public DateTime Time; }
    public class GetTitleDataRequest : PlayFabRequestCommon { public List<string> Keys; }
    public class GetTitleDataResult : PlayFabResultCommon { public Dictionary<string, string> Data; }
    public class GetContentDownloadUrlRequest : PlayFabRequestCommon { public string Key; }
    public class GetContentDownloadUrlResult : PlayFabResultCommon { public string URL; }

    public class ValidateGooglePlayPurchaseRequest : PlayFabRequestCommon { public string ReceiptJson, Signature, CurrencyCode; public uint? PurchasePrice; }
    public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon { }
    public class ValidateAmazonReceiptRequest : PlayFabRequestCommon { public string UserId, ReceiptId, CurrencyCode; public int PurchasePrice; }
    public class ValidateAmazonReceiptResult : PlayFabResultCommon { }
}
