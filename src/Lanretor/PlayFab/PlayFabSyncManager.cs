/*
 * Syncs one save slot with the PlayFab user data. Start registers this class as the manager's data
 * source and subscribes to the login events. Any login, successful or failed, first makes sure the
 * slot holds data. After a successful login, Sync compares the cloud data with the local data. An
 * empty cloud gets the local data, and equal data needs nothing. Otherwise the delegate decides
 * which side is kept, or the local side is kept when there is no delegate. Every path ends in
 * FinishSync, which raises Initialized once and raises Synced on each successful sync.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayFab.ClientModels;
using Lanretor.Util;
using Lanretor.Data;

namespace Lanretor.PlayFab
{
	/// <summary>
	/// The choice a sync delegate gives back from ResolveConflict.
	/// </summary>
	public enum PlayFabSyncResolution
	{
		OverwriteLocalAndKeepCloud,
		OverwriteCloudAndKeepLocal
	}

	public interface IPlayFabSyncDelegate
	{
		// Called when the local save data and the cloud's differ; answer with the resolution chosen
		void ResolveConflict (PlayFabData localData, PlayFabData cloudData, Action<PlayFabSyncResolution> resolution);
	}

	/// <summary>
	/// Keeps the save data of a slot in step with the PlayFab user data
	/// </summary>
	[AddComponentMenu("Lanretor/Managers/PlayFab Sync Manager")]
	public class PlayFabSyncManager : SingletonBehaviour<PlayFabSyncManager>, IPlayFabDataSource
	{
		public int saveDataSlot = 0;

		// The PlayFabData class the save data is made of, created when the slot is empty
		public string saveDataType = "PlayerData";

		public PlayFabManager playFabManager;

		public DataManager dataManager;

		/// <summary>
		/// The data version last read from or written to the cloud, reported through
		/// GetDataVersion.
		/// </summary>
		private uint _dataVersion;

		private bool _isInitialized;

		public bool IsInitialized {
			get {
				return _isInitialized;
			}
		}

		private IPlayFabSyncDelegate _delegate;

		public IPlayFabSyncDelegate Delegate {
			get {
				return _delegate;
			}
			set {
				_delegate = value;
			}
		}

		private Action<PlayFabSyncManager> _initialized;

		public event Action<PlayFabSyncManager> Initialized {
			add {
				_initialized -= value;
				_initialized += value;
			}
			remove {
				_initialized -= value;
			}
		}

		private Action<PlayFabSyncManager> _synced;

		public event Action<PlayFabSyncManager> Synced {
			add {
				_synced -= value;
				_synced += value;
			}
			remove {
				_synced -= value;
			}
		}

		/// <summary>
		/// Fetched from the data manager on every use. It is null while the slot is empty.
		/// </summary>
		private PlayFabData SaveData {
			get {
				return dataManager.GetSaveData(saveDataSlot);
			}
		}

		private void Start ()
		{
			if (playFabManager == null) {
				playFabManager = PlayFabManager.Instance;
			}

			if (dataManager == null) {
				dataManager = DataManager.Instance;
			}

			// As the data source, this class is where PlayFabManager reads the save data from.
			playFabManager.DataSource = this;
			playFabManager.LoggedIn += OnLoggedIn;
			playFabManager.FailedToLogIn += OnFailedToLogIn;
		}

		private PlayFabData LoadOrCreateSaveData ()
		{
			PlayFabData data = SaveData;

			if (data == null) {
				Print("No save data in slot " + saveDataSlot + ". Creating " + saveDataType);
				// saveDataType must name a type that Type.GetType can find. With no assembly name,
				// that means a type in the calling assembly or mscorlib. The type must also derive
				// from PlayFabData and have a parameterless constructor.
				data = (PlayFabData)Activator.CreateInstance(Type.GetType(saveDataType));
				dataManager.Save(saveDataSlot, data);
			}
			return data;
		}

		private void OnFailedToLogIn (PlayFabManager manager, string error)
		{
			// A failed login still initializes with the local data, but it does not raise Synced.
			LoadOrCreateSaveData();
			FinishSync(false);
		}

		private void OnLoggedIn (PlayFabManager manager, Dictionary<string, UserDataRecord> userData, uint dataVersion)
		{
			LoadOrCreateSaveData();

			// A login may arrive without user data. The data is then fetched first, and the sync
			// runs from the fetch's answer.
			if (userData == null) {
				manager.FetchUserData(0, (PlayFabManager m, Dictionary<string, UserDataRecord> data, uint version) => Sync(data, version));
			}
			else {
				Sync(userData, dataVersion);
			}
		}

		private void Sync (Dictionary<string, UserDataRecord> cloudUserData, uint dataVersion)
		{
			_dataVersion = dataVersion;
			PlayFabData localData = SaveData;

			// The checks run in this order, so an empty cloud always takes the local data without
			// asking the delegate.
			if (cloudUserData.Count == 0) {
				Print("No cloud data. Sending local data.");
				UpdateCloud();
			}
			else if (localData.Equals(cloudUserData)) {
				Print("Local and cloud data are the same.");
				FinishSync();
			}
			else if (_delegate == null) {
				// With no delegate, the local data wins and is uploaded over the cloud data.
				Resolve(PlayFabSyncResolution.OverwriteCloudAndKeepLocal, cloudUserData);
			}
			else {
				// A second object of the local data's own type is built, so the delegate compares
				// like with like.
				PlayFabData cloudData = (PlayFabData)Activator.CreateInstance(localData.GetType());
				cloudData.Ingest(cloudUserData);
				_delegate.ResolveConflict(localData, cloudData, (PlayFabSyncResolution resolution) => Resolve(resolution, cloudUserData));
			}
		}

		private void Resolve (PlayFabSyncResolution resolution, Dictionary<string, UserDataRecord> cloudUserData)
		{
			Print("Resolving sync conflict: " + resolution);

			if (resolution == PlayFabSyncResolution.OverwriteLocalAndKeepCloud) {
				// The cloud wins: its records are ingested into the current save object, which is
				// then saved to the slot.
				SaveData.Ingest(cloudUserData);
				dataManager.Save(saveDataSlot, SaveData);
				FinishSync();
			}
			else {
				UpdateCloud();
			}
		}

		private void UpdateCloud ()
		{
			// The server's new version replaces the stored one. A failed upload still ends the
			// sync, but not as synced.
			playFabManager.UpdateUserData(SaveData, (PlayFabManager m, uint version) => {
				_dataVersion = version;
				FinishSync();
			}, (PlayFabManager m, string error) => FinishSync(false));
		}

		private void FinishSync (bool synced = true)
		{
			// Initialized fires only on the first finish, whether that sync succeeded or not.
			if (!_isInitialized) {
				_isInitialized = true;

				if (_initialized != null) {
					_initialized(this);
				}
			}

			if (synced && _synced != null) {
				_synced(this);
			}
		}

		// Saves the data on the device and sends it to the cloud
		public void SaveAndSync ()
		{
			// Always saves on the device. The cloud is updated only while logged in; without a
			// login, Synced is not raised.
			dataManager.Save(saveDataSlot, SaveData);

			if (playFabManager.IsLoggedIn) {
				UpdateCloud();
			}
		}

		public Dictionary<string, string> GetUserData ()
		{
			return SaveData.GetUserData();
		}

		public DateTime GetSaveDataTimestamp ()
		{
			return SaveData.GetSaveDataTimestamp();
		}

		public string GetApplicationVersion ()
		{
			return SaveData.GetApplicationVersion();
		}

		public string GetDataModelVersion ()
		{
			return SaveData.GetDataModelVersion();
		}

		public uint GetDataVersion ()
		{
			return _dataVersion;
		}
	}
}
