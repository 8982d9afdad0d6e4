using System;
using System.Collections.Generic;

namespace Lanretor.PlayFab
{
	// What PlayFabManager sends when it updates the user data by itself
	public interface IPlayFabDataSource
	{
		Dictionary<string, string> GetUserData ();
		DateTime GetSaveDataTimestamp ();
		string GetApplicationVersion ();
		string GetDataModelVersion ();
		uint GetDataVersion ();
	}
}
