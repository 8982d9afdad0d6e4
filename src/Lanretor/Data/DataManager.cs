using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Lanretor.Util;
using Lanretor.PlayFab;

namespace Lanretor.Data
{
	/// <summary>
	/// Keeps each save data by slot, in a file under the persistent data path
	/// </summary>
	[AddComponentMenu("Lanretor/Managers/Data Manager")]
	public class DataManager : SingletonBehaviour<DataManager>
	{
		// The data model this build writes; PostDeserialize brings older saves to it
		public string dataModelVersion = "6";

		/// <summary>
		/// Holds the data per slot; both Load and Save put it here, so later GetSaveData calls skip
		/// the file.
		/// </summary>
		private Dictionary<int, PlayFabData> _saveData = new Dictionary<int, PlayFabData>();

		private string GetPath (int slot)
		{
			// One file per slot: slot 2 gives <persistentDataPath>/SaveData2.dat.
			return Application.persistentDataPath + "/SaveData" + slot + ".dat";
		}

		// The slot's data: the one in memory, else the one saved on the device, else null
		public PlayFabData GetSaveData (int slot)
		{
			PlayFabData data;
			if (!_saveData.TryGetValue(slot, out data)) {
				// Load caches only when a file exists; with no file nothing is cached, so the next
				// call checks the disk again.
				data = Load(slot);
			}
			return data;
		}

		public PlayFabData Load (int slot)
		{
			string path = GetPath(slot);

			if (!File.Exists(path)) {
				return null;
			}

			PlayFabData data;
			using (FileStream file = File.OpenRead(path)) {
				data = (PlayFabData)new BinaryFormatter().Deserialize(file);
			}
			// Brought to the current model before it is cached, so callers never see an older
			// model.
			data.Deserialized(dataModelVersion);
			_saveData[slot] = data;
			Print("Loaded save data from slot " + slot + ": " + path);
			return data;
		}

		public void Save (int slot, PlayFabData data)
		{
			string path = GetPath(slot);
			// Stamped before writing, so the file records the model it holds.
			data.Serializing(dataModelVersion);
			// File.Create throws when the folder is missing.
			Directory.CreateDirectory(Path.GetDirectoryName(path));

			using (FileStream file = File.Create(path)) {
				new BinaryFormatter().Serialize(file, data);
			}
			// The caller's instance itself is cached, so its later changes show in GetSaveData
			// without a reload.
			_saveData[slot] = data;
			Print("Saved save data to slot " + slot + ": " + path);
		}
	}
}
