using UnityEngine;
using PlayFab.ClientModels;

namespace Lanretor.PlayFab
{
	// A leaderboard entry with the player's Facebook name and picture
	public class PlayFabFacebookScore
	{
		public string playFabId;
		public string facebookId;
		public string fullName;
		public Texture2D picture;

		public PlayFabFacebookScore (PlayerLeaderboardEntry entry)
		{
			playFabId = entry.PlayFabId;
		}
	}
}
