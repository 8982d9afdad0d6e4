namespace Lanretor.Util
{
	// The save data is ready (sent once, after the first sync or failed login)
	public class OnSyncManagerInitEvent { }

	// The save data was synced with the cloud
	public class OnSyncManagerSyncEvent { }

	// The loading screen is closed: the scene may load now
	public class OnLoadSceneStartEvent { }

	public class OnLoadSceneFinishEvent { }

	// A scene change was asked for
	public class OnChangeSceneStartEvent { }

	// The new scene has loaded
	public class OnChangeSceneFinishEvent { }

	// The device's back key was pressed
	public class OnBackPressedEvent { }

	public class OnBuyItemEvent
	{
		public string ItemKey { get; private set; }

		public OnBuyItemEvent (string itemKey)
		{
			ItemKey = itemKey;
		}
	}

	public class OnUpdatePiggyBankEvent { }

	public class OnExitGameMachineEvent { }
}
