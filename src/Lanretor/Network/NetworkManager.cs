using System;
using System.Collections;
using UnityEngine;
using Lanretor.Util;

namespace Lanretor.Network
{
	/// <summary>
	/// Loads content from the network
	/// </summary>
	[AddComponentMenu("Lanretor/Managers/Network Manager")]
	public class NetworkManager : SingletonBehaviour<NetworkManager>
	{
		// Calls back with the texture, or null when it could not be loaded
		public void LoadTexture (string url, Action<Texture2D> callback)
		{
			StartCoroutine(LoadTextureRoutine(url, callback));
		}

		private IEnumerator LoadTextureRoutine (string url, Action<Texture2D> callback)
		{
			WWW www = new WWW(url);
			// Wait for the download to end before reading error or texture.
			yield return www;

			if (!string.IsNullOrEmpty(www.error)) {
				Print("Failed to load texture " + url + ": " + www.error);
				// The callback must handle null.
				callback(null);
			}
			else {
				callback(www.texture);
			}
			// Freed only after the callback has run.
			www.Dispose();
		}
	}
}
