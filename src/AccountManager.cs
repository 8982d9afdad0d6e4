using Lanretor.Data;
using Lanretor.PlayFab;
using Lanretor.Util;

// The player's account: the save data of the sync manager's slot, and the events sent when it is ready and synced
public class AccountManager : SingletonBehaviour<AccountManager>
{
    private bool _isInitialized;

    public bool IsInitialized
    {
        get { return _isInitialized; }
    }

    public PlayerData SaveData
    {
        get { return (PlayerData)DataManager.Instance.GetSaveData(PlayFabSyncManager.Instance.saveDataSlot); }
    }

    void Start()
    {
        PlayFabSyncManager.Instance.Initialized += OnSyncManagerInit;
        PlayFabSyncManager.Instance.Synced += OnSyncManagerSync;
    }

    void OnSyncManagerInit(PlayFabSyncManager syncManager)
    {
        _isInitialized = true;
        EventManager.Instance.TriggerEvent(new OnSyncManagerInitEvent());
    }

    void OnSyncManagerSync(PlayFabSyncManager syncManager)
    {
        EventManager.Instance.TriggerEvent(new OnSyncManagerSyncEvent());
    }

    // Saves on the device and sends the data to the cloud
    public void Save()
    {
        PlayFabSyncManager.Instance.SaveAndSync();
    }

    // Saves on the device only
    public void QuietSave()
    {
        DataManager.Instance.Save(PlayFabSyncManager.Instance.saveDataSlot, SaveData);
    }
}
