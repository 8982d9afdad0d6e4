using System.Collections.Generic;

namespace Lanretor.Social
{
	public enum FacebookPictureType
	{
		Small,
		Normal,
		Album,
		Large,
		Square
	}

	// A friend from the graph API's friends list
	public class FacebookFriend
	{
		public string id;
		public string name;

		public FacebookFriend (object data)
		{
			Dictionary<string, object> values = data as Dictionary<string, object>;
			id = (string)values["id"];
			name = (string)values["name"];
		}
	}

	// A friend who may be invited, with the url of the picture
	public class FacebookInvitableFriend
	{
		public string id;
		public string name;
		public string pictureURL;

		public FacebookInvitableFriend (object data)
		{
			Dictionary<string, object> values = data as Dictionary<string, object>;
			id = (string)values["id"];
			name = (string)values["name"];

			object picture;
			if (values.TryGetValue("picture", out picture)) {
				pictureURL = (string)((Dictionary<string, object>)((Dictionary<string, object>)picture)["data"])["url"];
			}
		}
	}
}
