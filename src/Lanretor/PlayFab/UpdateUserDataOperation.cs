/*
 * Holds one pending user-data update together with its success and error callbacks, and isEmpty
 * tells whether a request is held.
 */
using System.Collections.Generic;
using System;

namespace Lanretor.PlayFab
{
	public struct UpdateUserDataOperation
	{
		public Dictionary<string, string> userData;
		public Action<PlayFabManager, uint> resultCallback;
		public Action<PlayFabManager,string> errorCallback;
		public bool isEmpty;

		public UpdateUserDataOperation(Dictionary<string, string> userData, Action<PlayFabManager,uint> resultCallback, Action<PlayFabManager,string> errorCallback) {
			this.userData = userData;
			this.resultCallback = resultCallback;
			this.errorCallback = errorCallback;
			this.isEmpty = false;
		}

		/// <summary>
		/// Drops the data and callback references and sets isEmpty so the value reads as holding no
		/// request.
		/// </summary>
		public void Clear() {
			this.userData = null;
			this.resultCallback = null;
			this.errorCallback = null;
			this.isEmpty = true;
		}
	}

}
