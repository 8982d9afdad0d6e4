/*
 * Builds the list of other games to show a player and loads their icons, with a file cache in the
 * app's temporary cache folder in front of the remote sources. FetchGamesList returns the
 * in-memory list while it is younger than dataCacheDuration, then tries the saved JSON file, and
 * otherwise asks PlayFabManager for the title data under titleDataKey, saves it and parses it.
 * IngestMoreGamesData turns that JSON into PlayFabMoreGamesEntry objects for the platform key
 * chosen in SingleAwake, and leaves out the entry whose id equals this app's bundle identifier.
 * FetchIcon takes an entry's iconPath and returns a texture from a cached PNG, from the CDN, or
 * from PlayFab.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using Lanretor.Util;
using Lanretor.Network;
using Lanretor.Data;
using Lanretor.Config;

namespace Lanretor.PlayFab
{
    /// <summary>
    /// Holds one game's data, parsed from a MiniJSON dictionary; icon stays null until FetchIcon
    /// fills it.
    /// </summary>
    public class PlayFabMoreGamesEntry 
    {
        public string id;
        public string name;
        public string description;
        public string storeURL;
        public string iconPath;

        public Texture2D icon;

        /// <summary>
        /// Name and description are maps from language code to text: the device language code is
        /// tried first, then the "default" key, and the field stays null if neither is present.
        /// Icon is a map keyed by the string form of AssetSize followed by "x"; with no matching
        /// key iconPath stays null, which FetchIcon reports through its error callback. A value
        /// that is not a string makes its cast throw.
        /// </summary>
        public PlayFabMoreGamesEntry(Dictionary<string, object> data)
        {
            var currentLanguage = SharedConfiguration.GetSystemLanguageCode();

            object element;

            if (data.TryGetValue("name", out element))
            {
                var names = element as Dictionary<string, object>;
                object nameElement;
                if (names.TryGetValue(currentLanguage, out nameElement)) 
                {
                    name = (string)nameElement;
                } else if (names.TryGetValue("default", out nameElement)) 
                {
                    name = (string)nameElement;
                }
            }
               
            if (data.TryGetValue("id", out element))
            {
                id = (string)element;
            }

            if (data.TryGetValue("description", out element))
            {
                var descriptions = element as Dictionary<string, object>;
                object descriptionElement;
                if (descriptions.TryGetValue(currentLanguage, out descriptionElement)) 
                {
                    description = (string)descriptionElement;
                }
                else if (descriptions.TryGetValue("default", out descriptionElement))
                {
                    description = (string)descriptionElement;
                }
            }

            if (data.TryGetValue("store_url", out element))
            {
                storeURL = (string)element;
            }

            if (data.TryGetValue("icon", out element))
            {
                var assetSize = SharedConfiguration.Instance.AssetSize;
                var iconSize = assetSize.ToString() + "x";
                var icons = element as Dictionary<string, object>;
                object iconElement;
                if (icons.TryGetValue(iconSize, out iconElement))
                {
                    iconPath = (string)iconElement;
                }
            }
        }
    }

    [AddComponentMenu("Lanretor/Managers/PlayFab More Games Manager")]
    [RequireComponent(typeof(InternetReachabilityVerifier))]
    public class PlayFabMoreGamesManager : SingletonBehaviour<PlayFabMoreGamesManager> 
    {
        /// <summary>
        /// When this is empty, FetchIcon loads icons through PlayFabManager.FetchImageContent
        /// instead of joining this base with iconPath.
        /// </summary>
        public string cdn = "https://cdn.example/cdn";
        /// <summary>
        /// Seconds for which both the in-memory list and the saved config file count as fresh.
        /// </summary>
        public double dataCacheDuration = 86400; // 24 hours
        /// <summary>
        /// Seconds a cached icon PNG is reused, measured from the file's creation time.
        /// </summary>
        public double imageCacheDuration = 691200; // 8 days
        /// <summary>
        /// Set from the cache file's creation time or from the time a network fetch began; compared
        /// with dataCacheDuration before games is reused.
        /// </summary>
        public System.DateTime lastUpdateTime;
        public string titleDataKey = "Games";
        public string cacheDirectory = "MoreGames";
        public string configFileName = "games_config.dat";

        /// <summary>
        /// Rebuilt by IngestMoreGamesData and passed to callers as this same list object, so a
        /// caller that changes it changes the manager's copy.
        /// </summary>
        public List<PlayFabMoreGamesEntry> games = new List<PlayFabMoreGamesEntry>();

        PlayFabManager _playFabManager;
        NetworkManager _networkManager;
        InternetReachabilityVerifier _reachability;
        SharedConfiguration _sharedConfiguration;

        /// <summary>
        /// Guards FetchGamesList against overlapping calls; each return path and both PlayFab
        /// callbacks reset it to false.
        /// </summary>
        bool _isFetching = false;
        /// <summary>
        /// JSON key of the platform section read by IngestMoreGamesData; it is set for Google Play
        /// and Amazon and left null for other store types.
        /// </summary>
        string _platformKey;

        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected override void SingleAwake()
        {
            base.SingleAwake();

            _reachability = GetComponent<InternetReachabilityVerifier>();

            // Each singleton reference is looked up only if it has not already been assigned.
            if (_playFabManager == null) {
                _playFabManager = PlayFabManager.Instance;
            }

            if (_networkManager == null)
            {
                _networkManager = NetworkManager.Instance;
            }

            if (_sharedConfiguration == null) {
                _sharedConfiguration = SharedConfiguration.Instance;
            }

            // Maps the build's store to the key used in the title data JSON.
            var storeConfig = _sharedConfiguration.buildConfiguration.storeConfiguration;

            switch (storeConfig) {
                case StoreType.GooglePlay:
                    _platformKey = "google_play";
                    break;
                case StoreType.AmazonApps:
                    _platformKey = "amazon_store";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Fetches the games list.
        /// </summary>
        /// <param name="resultCallback">Result callback.</param>
        /// <param name="errorCallback">Error callback.</param>
        public void FetchGamesList(System.Action<PlayFabMoreGamesManager, List<PlayFabMoreGamesEntry>> resultCallback = null, System.Action<PlayFabMoreGamesManager, string> errorCallback = null)
        {
            // A second call while a request is pending is rejected through errorCallback rather
            // than queued.
            if (_isFetching)
            {
                if (errorCallback != null)
                {
                    errorCallback(this, "More Games Manager has unfinished fetch operation");
                }
                return;
            }

            _isFetching = true;

            // Captured before the request so lastUpdateTime records when the fetch began, not when
            // its reply arrived.
            System.DateTime currentTime = System.DateTime.Now;
            double timeGap = (currentTime - lastUpdateTime).TotalSeconds;
            // The list is reused only when non-empty, so an empty parse result always goes on to
            // the file or the network. Before any load lastUpdateTime is DateTime's default, so
            // the gap is far above any duration. Example: with 86400, a list loaded 3600 seconds
            // ago is returned at once.
            if (games.Count > 0 && timeGap <= dataCacheDuration) {

                Print("Using loaded more games data");

                _isFetching = false;

                if (resultCallback != null) {
                    resultCallback(this, games); 
                }

                return;
            }

            // Created before the cache check so the later save has a folder to write into.
            string cacheDir = Application.temporaryCachePath + "/" + cacheDirectory;

            if (!System.IO.Directory.Exists(cacheDir))
            {
                System.IO.Directory.CreateDirectory(cacheDir);
            }

            // check for cached data
            string cachePath = cacheDir + "/" + configFileName;
            if (System.IO.File.Exists(cachePath))
            {
                var creationTime = System.IO.File.GetCreationTime(cachePath);
                // Freshness is measured from the file's creation time, and lastUpdateTime is set
                // to that same time so the in-memory copy expires together with the file.
                if ((currentTime - creationTime).TotalSeconds < dataCacheDuration)
                {
                    var jsonString = (string)FileHelper.LoadBinaryData(DirectoryType.TemporaryCache, cacheDirectory, configFileName);
                    // An empty or unreadable file falls through to the login check and a network
                    // fetch.
                    if (!string.IsNullOrEmpty(jsonString))
                    {
                        _isFetching = false;
                        lastUpdateTime = creationTime;
                        IngestMoreGamesData(jsonString);
                        Print("Found cached more games data");
                        if (resultCallback != null)
                        {
                            resultCallback(this, games);
                        }
                        return;
                    }

                }
            }

            // Fetch data from PlayFab title data
            if (!_playFabManager.IsLoggedIn)
            {
                _isFetching = false;
                if (errorCallback != null)
                {
                    errorCallback(this, "PlayFab is not logged in");
                }
                return;
            }

            // Check online
            if (!IsOnline())
            {
                _isFetching = false;
                if (errorCallback != null)
                {
                    errorCallback(this, "Device is offline");
                }
                return;
            }

            Print("Fetching new more games data");
            // Requests just titleDataKey; the reply maps each key to its raw JSON string.
            _playFabManager.FetchTitleData(new List<string>() {
                titleDataKey
            }, (PlayFabManager _, Dictionary<string, string> data) => {

                _isFetching = false;
                // Set even when the key is missing from the reply; games then keeps its previous
                // contents.
                lastUpdateTime = currentTime;

                string jsonData;
                if (data.TryGetValue(titleDataKey, out jsonData))
                {
                    // Saved before parsing, so a later call within dataCacheDuration reads this
                    // string back from disk.
                    FileHelper.SaveBinaryData(DirectoryType.TemporaryCache, cacheDirectory, configFileName, jsonData);

                    IngestMoreGamesData(jsonData);

                    if (resultCallback != null)
                    {
                        resultCallback(this, games);
                    }

                }
                else if (errorCallback != null)
                {
                    errorCallback(this, "Title data has no " + titleDataKey);
                }

            }, (PlayFabManager _, string error) => {
                _isFetching = false;
                if (errorCallback != null)
                {
                    errorCallback(this, error);
                }
            });
        }

        /// <summary>
        /// Clears games first so entries from an earlier load never mix with new ones. The JSON
        /// root is read as an object whose value under the platform key is an array of entry
        /// objects, such as {"google_play":[{...},{...}]}; entries are added in array order.
        /// </summary>
        void IngestMoreGamesData(string jsonData)
        {
            games.Clear();

            Dictionary<string, object> allEntries = Json.Deserialize(jsonData) as Dictionary<string, object>;

            object platformEntries;
            if (allEntries.TryGetValue(_platformKey, out platformEntries))
            {
                var platformList = platformEntries as List<object>;
                foreach (var e in platformList) 
                {
                    var gameData = e as Dictionary<string, object>;
                    var game = new PlayFabMoreGamesEntry(gameData);
                    // Drops this app's own entry by comparing its id with the bundle identifier.
                    if (game != null && game.id != Application.bundleIdentifier)
                    {
                        games.Add(game);
                    }
                }
            }
        }

        /// <summary>
        /// Fetchs the icon.
        /// </summary>
        /// <param name="gameEntry">Game entry.</param>
        /// <param name="resultCallback">Result callback.</param>
        /// <param name="errorCallback">Error callback.</param>
        public void FetchIcon(PlayFabMoreGamesEntry gameEntry, System.Action<PlayFabMoreGamesManager, Texture2D> resultCallback = null, System.Action<PlayFabMoreGamesManager, string> errorCallback = null)
        {
            // Check temporary dir for icons
            string cacheDir = Application.temporaryCachePath + "/MoreGames";
            // Icons are cached in a fixed MoreGames folder, whatever cacheDirectory holds.
            if (!System.IO.Directory.Exists(cacheDir))
            {
                Print("Creating icons directory");
                System.IO.Directory.CreateDirectory(cacheDir);
            }

            // Null when the entry had no icon for the configured asset size.
            if (gameEntry.iconPath == null)
            {
                if (errorCallback != null)
                {
                    errorCallback(this, "Game has no icon for this asset size");
                }
                return;
            }

            // Check cached icons
            string[] parts = gameEntry.iconPath.Split('/');
            // The cache file is named after the last path segment, e.g. "icons/puzzle_2x.png" is
            // stored as "puzzle_2x.png", so two paths ending in the same name share one file.
            string iconName = parts[parts.Length - 1];
            string cachePath = cacheDir + "/" + iconName;

            if (System.IO.File.Exists(cachePath))
            {
                var creationTime = System.IO.File.GetCreationTime(cachePath);
                // A file older than imageCacheDuration is ignored and overwritten by the next
                // successful download.
                if ((System.DateTime.Now - creationTime).TotalSeconds < imageCacheDuration)
                {
                    var bytes = System.IO.File.ReadAllBytes(cachePath);
                    // The 1x1 size is only a starting size; LoadImage resizes the texture to the
                    // decoded image.
                    var texture = new Texture2D(1, 1, UnityEngine.TextureFormat.ARGB32, false);
                    texture.LoadImage(bytes);
                    gameEntry.icon = texture;
                    if (resultCallback != null)
                    {
                        resultCallback(this, texture);
                    }
                    return;
                }
            }

            if (!IsOnline())
            {
                if (errorCallback != null)
                {
                    errorCallback(this, "Device is offline");
                }
                return;
            }

            // An empty cdn sends the download through PlayFab; otherwise the URL is cdn + "/" +
            // iconPath.
            if (string.IsNullOrEmpty(cdn))
            {
                _playFabManager.FetchImageContent(gameEntry.iconPath, (PlayFabManager _, Texture2D texture) => {
                    gameEntry.icon = texture;
                    // Re-encoded as PNG whatever the source format, while the file name keeps
                    // whatever extension iconPath had.
                    System.IO.File.WriteAllBytes(cachePath, texture.EncodeToPNG());
                    if (resultCallback != null)
                    {
                        resultCallback(this, texture);
                    }
                }, (PlayFabManager _, string error) => {
                    if (errorCallback != null)
                    {
                        errorCallback(this, error);
                    }
                });
            }
            else
            {
                var url = cdn + "/" + gameEntry.iconPath;
                _networkManager.LoadTexture(url, (Texture2D texture) => {
                    Print("Fetching texture: " + url);
                    // A null texture is treated as a failed download and reported through
                    // errorCallback.
                    if (texture != null)
                    {
                        gameEntry.icon = texture;
                        System.IO.File.WriteAllBytes(cachePath, texture.EncodeToPNG());
                        if (resultCallback != null)
                        {
                            resultCallback(this, texture);
                        }
                    }
                    else
                    {
                        if (errorCallback != null)
                        {
                            errorCallback(this, "Failed to fetch texture");  
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Online means the verifier is in the NetVerified state; every other status counts as
        /// offline for both fetch methods.
        /// </summary>
        bool IsOnline()
        {
            return _reachability.status == InternetReachabilityVerifier.Status.NetVerified;
        }
    }
}
