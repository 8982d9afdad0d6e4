// Stands in for the Facebook SDK for Unity (Facebook.Unity): FB, AccessToken and the result types the game uses.
// One user may be logged in on the device; FB.API answers a user's picture, friends and invitable friends from data the host
// sets (FB.Users, stand-in only); the host may make the next login dialog end cancelled or with an error.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }
    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { Texture2D Texture { get; } }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public Texture2D Texture { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
    }

    public static class ResultDictionaryExtensions
    {
        public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
        {
            if (dictionary.TryGetValue(key, out object found) && found is T t) { value = t; return true; }
            value = default(T);
            return false;
        }
    }

    public static class FB
    {
        /// <summary>Stand-in only: a Facebook user the host knows of (name, profile picture as PNG bytes or a URL, ids of friends and invitable friends).</summary>
        public class User { public string Id, Name, PictureURL; public byte[] Picture; public List<string> Friends = new List<string>(), InvitableFriends = new List<string>(); }
        /// <summary>Stand-in only: Facebook's users by id.</summary>
        public static readonly Dictionary<string, User> Users = new Dictionary<string, User>();
        /// <summary>Stand-in only: the next login dialog is cancelled by the user, or ends with this error.</summary>
        public static bool CancelNextLogIn;
        public static string NextLogInError;
        static readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        static FB() { Engine.Resetting += () => { Users.Clear(); _tokens.Clear(); IsInitialized = false; AccessToken.CurrentAccessToken = null; CancelNextLogIn = false; NextLogInError = null; }; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            Engine.NextFrame(() => { IsInitialized = true; onInitComplete?.Invoke(); });
        }
        public static void ActivateApp() { }

        /// <summary>Stand-in only: the user logs into Facebook on the device (as through the app's login dialog).</summary>
        public static AccessToken LogInUser(string id, string name, params string[] permissions)
        {
            if (!Users.ContainsKey(id)) Users[id] = new User { Id = id, Name = name };
            string token = "EAA" + Guid.NewGuid().ToString("N");
            _tokens[token] = id;
            return AccessToken.CurrentAccessToken = new AccessToken { TokenString = token, UserId = id, Permissions = permissions.ToList() };
        }
        internal static string UserIdOfToken(string token) { return token != null && _tokens.TryGetValue(token, out string id) ? id : null; }
        internal static string NameOf(string id) { return Users.TryGetValue(id, out User u) ? u.Name : null; }

        static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Engine.NextFrame(() =>
            {
                if (CancelNextLogIn || NextLogInError != null)
                {
                    callback?.Invoke(new Result { Cancelled = CancelNextLogIn, Error = NextLogInError });
                    CancelNextLogIn = false; NextLogInError = null;
                    return;
                }
                AccessToken current = AccessToken.CurrentAccessToken;
                string id = current?.UserId ?? "10" + (Users.Count + 1).ToString("D13");
                AccessToken token = LogInUser(id, NameOf(id) ?? "Player " + id, (current?.Permissions ?? new string[0]).Union(permissions).ToArray());
                callback?.Invoke(new Result());
            });
        }
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) { LogIn(permissions ?? new string[0], callback); }
        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) { LogIn(permissions ?? new string[0], callback); }
        public static void LogOut() { Engine.NextFrame(() => AccessToken.CurrentAccessToken = null); }

        static Dictionary<string, object> Graph(User u)
        {
            var data = new Dictionary<string, object> { { "id", u.Id }, { "name", u.Name } };
            if (u.PictureURL != null) data["picture"] = new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", u.PictureURL } } } };
            return data;
        }
        /// <summary>Answers "/{id}/picture", "/{id}/friends" and "/{id}/invitable_friends" ("me" is the logged-in user); other queries end with an error.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Engine.NextFrame(() =>
            {
                var result = new Result();
                string[] parts = query.Trim('/').Split('/');
                string id = parts[0] == "me" ? AccessToken.CurrentAccessToken?.UserId : parts[0];
                if (!IsLoggedIn) result.Error = "An active access token must be used to query information about the current user.";
                else if (parts.Length == 2 && parts[1] == "picture" && id != null && Users.TryGetValue(id, out User user) && user.Picture != null)
                {
                    result.Texture = new Texture2D(8, 8);
                    result.Texture.LoadImage(user.Picture);
                }
                else if (parts.Length == 2 && (parts[1] == "friends" || parts[1] == "invitable_friends") && id != null && Users.TryGetValue(id, out user))
                    result.ResultDictionary["data"] = (parts[1] == "friends" ? user.Friends : user.InvitableFriends).Select(f => (object)Graph(Users[f])).ToList();
                else result.Error = "Unsupported get request: " + query;
                callback?.Invoke(result);
            });
        }
    }
}
