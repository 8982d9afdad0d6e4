/*
 * Keeps track of which game scene is chosen and drives scene changes, an additively loaded shop
 * scene, per-scene background music and saving on pause or quit. A scene change starts in
 * LoadScene, which records the target and raises OnChangeSceneStartEvent. The actual SceneManager
 * load happens later, in StartLoading, when an OnLoadSceneStartEvent arrives. Each finished load
 * while the component is enabled, the additive shop included, comes back through
 * OnLevelFinishedLoading. That handler raises the finish event, swaps the music and clears the
 * loading flag a second later. Sync events initialize or sync the coin, rewards and sound managers
 * reached through Grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lanretor.Util;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Ties a lookup key to a Unity scene name and a GameMachine value: LoadScene matches on key,
/// OnLevelFinishedLoading on sceneName, and OnInitUserData on gameMachine.
/// </summary>
[Serializable]
public class GameScene
{
    public string key;
    public string sceneName;
    public GameMachine gameMachine;
}

/// <summary>
/// Background track for a scene. Its key must equal a GameScene key, because CheckBGM pairs music
/// with scenes by key, not by scene name.
/// </summary>
[Serializable]
public class GameMusic
{
    public string key;
    public AudioClip bgm;
}

public class GameManager : BaseBehaviour
{
    public List<GameScene> gameSceneList;
    public List<GameMusic> gameMusicList;

    GameScene _gameSceneToLoad;
    /// <summary>
    /// Last game scene chosen. It starts as the first list entry, is replaced from save data on
    /// init, and is left as is when the main menu or the shop is loaded.
    /// </summary>
    GameScene _loadedGameScene;

    public GameScene LoadedGameScene{
        get{
            return _loadedGameScene;
        }
    }

    bool _isLoading = false;

    public bool IsLoading{
        get{
            return _isLoading;
        }
    }

    Action _onUnloadShop;
    public event Action OnUnloadShop{
        // Removing before adding means a handler subscribed twice is still held once, so
        // UnloadShop calls it a single time.
        add {
            _onUnloadShop -= value;
            _onUnloadShop += value;
        }
        remove {
            _onUnloadShop -= value;
        }
    }

    public bool IsRootScene{
        get{
            return SceneManager.GetActiveScene().name.Equals("_MainMenu");
        }
    }

    bool _isShopLoaded = false;
    public bool IsShopLoaded{
        get {
            return _isShopLoaded;
        }
    }

	// Use this for initialization
	void Start () {
        // Loading counts as in progress from startup until the one-second delay after the first
        // sceneLoaded callback ends.
        _isLoading = true;

        Initialize();
	}

    void Initialize(){
        shopGameScene = gameSceneList.Find( x => x.key == "gs_shop");
        mainMenuScene = gameSceneList.Find(x => x.key == "gs_main_menu");

        // Requires gameSceneList to be non-empty, because an empty list throws here. The two Find
        // calls above give null when their key is absent, and LoadScene and LoadMenu then fail on
        // .key.
        _loadedGameScene = gameSceneList[0];
    }

    void OnEnable()
    {
        EventManager.Instance.AddListener<OnSyncManagerInitEvent>(this.OnInitUserData);
		EventManager.Instance.AddListener<OnSyncManagerSyncEvent>(this.OnSyncUserData);
        EventManager.Instance.AddListener<OnLoadSceneStartEvent>(this.StartLoading);

        SceneManager.sceneLoaded += this.OnLevelFinishedLoading;
    }

	void OnDisable()
	{
        EventManager.Instance.RemoveListener<OnSyncManagerInitEvent>(this.OnInitUserData);
		EventManager.Instance.RemoveListener<OnSyncManagerSyncEvent>(this.OnSyncUserData);
        EventManager.Instance.RemoveListener<OnLoadSceneStartEvent>(this.StartLoading);

        SceneManager.sceneLoaded -= this.OnLevelFinishedLoading;
    }

    void OnInitUserData(OnSyncManagerInitEvent aEvent){
        Grid.coinManager.Initialize();
        Grid.rewardsManager.Initialize();
        Grid.soundManager.Initialize();

        // The saved integer is cast to GameMachine. If no list entry has that machine, Find
        // returns null and LoadedGameScene becomes null.
        GameMachine gameMachine = (GameMachine)AccountManager.Instance.SaveData.LastGamePlayed;
        _loadedGameScene = gameSceneList.Find(x => x.gameMachine == gameMachine);
    }

    void OnSyncUserData(OnSyncManagerSyncEvent aEvent){
        // Here the coin manager gets Sync, where the init handler calls Initialize; the other two
        // managers are initialized in both cases.
        Grid.coinManager.Sync();
        Grid.rewardsManager.Initialize();
        Grid.soundManager.Initialize();
    }

    void Update(){
        // On Android the hardware back button is reported as KeyCode.Escape, so this one check
        // covers both inputs.
        if(Input.GetKeyDown(KeyCode.Escape)){
            EventManager.Instance.TriggerEvent(new OnBackPressedEvent());
        }
    }

    void OnApplicationPause(bool pauseStatus){
        // Going to the background saves quietly, with coin data and a timestamp. Returning calls
        // only Save, which skips the coin hand-off and the session time.
        if(pauseStatus){
            SaveData(true);
        }
        else{
            AccountManager.Instance.Save();
        }
    }

    void OnApplicationQuit() {
        SaveData(false);
    }

    void SaveData(bool isQuiet){
		// Nothing is saved while the account save data is still null, for instance when the app
		// pauses before user data has been loaded.
		if (AccountManager.Instance.SaveData == null) {
			return;
		}

        // The order matters: coin state is handed over first, then the session time is stamped
        // with local time, and only then is the data written.
        Grid.coinManager.SaveData();

		AccountManager.Instance.SaveData.LastActiveSessionTime = DateTime.Now;

        if(isQuiet){
            AccountManager.Instance.QuietSave();
        }
        else{
            AccountManager.Instance.Save();
        }
    }

    void StartLoading(OnLoadSceneStartEvent aEvent){
        _isLoading = true;

		// LoadScene must already have set _gameSceneToLoad. The scene used is the one picked by
		// the most recent LoadScene call.
		SceneManager.LoadScene(_gameSceneToLoad.sceneName);
    }

    public void LoadScene(string gameSceneKey){
        GameScene gameScene = gameSceneList.Find(x => x.key == gameSceneKey);

        if(gameScene != null){
            _gameSceneToLoad = gameScene;

            // The shop opens additively on top of the current scene and returns early, so no
            // change-scene event is raised and _loadedGameScene is kept.
            if(gameScene.key == shopGameScene.key){
                LoadShop();

                return;
            }

            // Loading the menu leaves the previous game recorded. For example, loading a game key
            // and then the menu key keeps that game scene in _loadedGameScene.
            if(gameScene.key != mainMenuScene.key){
                _loadedGameScene = _gameSceneToLoad;
            }



            // This only announces the change. The load itself waits for OnLoadSceneStartEvent,
            // which StartLoading handles.
            EventManager.Instance.TriggerEvent(new OnChangeSceneStartEvent());
        }
        else{
            Debug.LogError("Invalid game scene.");
        }
    }

    public void LoadMenu(){
        LoadScene(mainMenuScene.key);
    }

    GameScene shopGameScene;
    GameScene mainMenuScene;

    public void LoadShop(){
        _isShopLoaded = true;
        // Additive mode keeps the current scene loaded underneath. _isShopLoaded turns true before
        // the load has finished.
        SceneManager.LoadScene(shopGameScene.sceneName,LoadSceneMode.Additive);
    }

    public void UnloadShop(){
        _isShopLoaded = false;
        // The unload is asynchronous, so the handlers below run before the shop scene is gone.
        SceneManager.UnloadSceneAsync(shopGameScene.sceneName);

        if(_onUnloadShop != null){
            _onUnloadShop();
        }
    }

    /// <summary>
    /// Scenes that are not in gameSceneList still raise the finish event and clear the loading
    /// flag; they just get no music check.
    /// </summary>
    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode){

        EventManager.Instance.TriggerEvent(new OnChangeSceneFinishEvent());

        GameScene gameScene = gameSceneList.Find(x => x.sceneName == scene.name);

        if(gameScene != null){
            CheckSounds(gameScene);
        }

        StartCoroutine(IsLoaded());
    }

    IEnumerator IsLoaded(){
        // IsLoading stays true for one more second after the scene reports it has loaded.
        yield return new WaitForSeconds(1.0f);
        _isLoading = false;
    }

    void CheckSounds(GameScene gameScene){
        CheckBGM(gameScene);
    }

    void CheckBGM(GameScene gameScene){
        GameMusic gameMusic = gameMusicList.Find(x => x.key == gameScene.key);

        if(gameMusic != null){
            // The track is switched only when the clip differs, so moving between scenes that
            // share a track does not restart it. Scenes with no music entry keep whatever is
            // playing.
            if(gameMusic.bgm != Grid.soundManager.BGM.clip){
                Grid.soundManager.PlayBGM(gameMusic.bgm);
            }
        }
    }
}
