using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace Lanretor.Data
{
	public enum DirectoryType
	{
		TemporaryCache
	}

	/// <summary>
	/// Saves and loads a serializable value as a binary file in a folder under one of the app's directories
	/// </summary>
	public static class FileHelper
	{
		private static string GetPath (DirectoryType directory, string folder, string file)
		{
			string dirPath = Application.temporaryCachePath + "/" + folder;
			Directory.CreateDirectory(dirPath);
			return dirPath + "/" + file;
		}

		public static void SaveBinaryData (DirectoryType directory, string folder, string file, object data)
		{
			using (FileStream stream = File.Create(GetPath(directory, folder, file))) {
				new BinaryFormatter().Serialize(stream, data);
			}
		}

		// The saved value, or null when there is no file
		public static object LoadBinaryData (DirectoryType directory, string folder, string file)
		{
			string path = GetPath(directory, folder, file);
			if (!File.Exists(path)) {
				return null;
			}
			using (FileStream stream = File.OpenRead(path)) {
				return new BinaryFormatter().Deserialize(stream);
			}
		}
	}
}
