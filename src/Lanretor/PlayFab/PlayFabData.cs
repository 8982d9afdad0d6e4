using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;
using PlayFab.ClientModels;
using MiniJSON;

namespace Lanretor.PlayFab
{
	/// <summary>
	/// Save data kept on the device (DataManager) and in the PlayFab user data (PlayFabSyncManager)
	/// </summary>
	[Serializable]
	public abstract class PlayFabData
	{
		/// <summary>
		/// BinaryFormatter stores these by field name, so renaming or removing one breaks existing
		/// save files.
		/// </summary>
		private string _dataModelVersion;
		private string _applicationVersion;
		private DateTime _dataTimestamp;
		/// <summary>
		/// Not saved. True while loading or ingesting, so NotifyPropertyChanged leaves the
		/// timestamp alone.
		/// </summary>
		[NonSerialized]
		private bool _reading;

		public string DataModelVersion {
			get {
				return _dataModelVersion;
			}
		}

		public DateTime DataTimestamp {
			get {
				return _dataTimestamp;
			}
		}

		protected PlayFabData ()
		{
			// Only new data is stamped now. BinaryFormatter does not run constructors, so loaded
			// data keeps its saved stamp.
			_dataTimestamp = DateTime.Now;
			_applicationVersion = Application.version;
			// Runs before the subclass's constructor body.
			Init();
		}

		// Defaults first, so fields a save of an older data model lacks (OptionalField) or never holds (NonSerialized) are set
		[OnDeserializing]
		private void OnDeserializing (StreamingContext context)
		{
			Init();
		}

		protected abstract void Init ();

		protected virtual void PreSerialize ()
		{
		}

		protected virtual void PostDeserialize ()
		{
		}

		internal void Serializing (string dataModelVersion)
		{
			PreSerialize();
			_dataModelVersion = dataModelVersion;
			_applicationVersion = Application.version;
		}

		// The loaded data is brought to the current data model by PostDeserialize, keeping the time it was saved with
		internal void Deserialized (string dataModelVersion)
		{
			_reading = true;
			// Changes made while upgrading do not count as newer data.
			PostDeserialize();
			_reading = false;
			_dataModelVersion = dataModelVersion;
		}

		protected void NotifyPropertyChanged (string propertyName)
		{
			// Any change made outside loading or ingesting restamps the data with now.
			if (!_reading) {
				_dataTimestamp = DateTime.Now;
			}
		}

		// Takes in the cloud records keeping the time their Metadata carries
		internal void Ingest (Dictionary<string, UserDataRecord> userData)
		{
			_reading = true;
			IngestUserData(userData);
			_reading = false;
		}

		public abstract Dictionary<string, string> GetUserData ();

		public virtual void IngestUserData (Dictionary<string, UserDataRecord> userData)
		{
			UserDataRecord metadata;
			if (userData.TryGetValue("Metadata", out metadata)) {
				Dictionary<string, object> values = Json.Deserialize(metadata.Value) as Dictionary<string, object>;
				// Metadata must hold both Timestamp and AppVersion, or the lookup throws; a
				// timestamp that fails to parse becomes DateTime.MinValue.
				DateTime.TryParse(Convert.ToString(values["Timestamp"]), out _dataTimestamp);
				_applicationVersion = Convert.ToString(values["AppVersion"]);
			}
		}

		// Whether the cloud records hold the same values as this data
		public virtual bool Equals (Dictionary<string, UserDataRecord> userData)
		{
			// Only the keys this data writes are compared, so extra cloud records do not make it
			// unequal.
			foreach (KeyValuePair<string, string> pair in GetUserData()) {
				UserDataRecord record;
				if (!userData.TryGetValue(pair.Key, out record) || record.Value != pair.Value) {
					return false;
				}
			}
			return true;
		}

		public DateTime GetSaveDataTimestamp ()
		{
			return _dataTimestamp;
		}

		public string GetApplicationVersion ()
		{
			return _applicationVersion;
		}

		public string GetDataModelVersion ()
		{
			return _dataModelVersion;
		}
	}
}
