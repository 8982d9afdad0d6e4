/*
 * Builds one gift from a deserialized JSON object. It copies the id, picks localized title,
 * message and sender strings, parses the date window, builds the content and recipient filter
 * lists, and then works out how many filters a player must pass. PlayFabGiftManager constructs
 * these while ingesting configuration. It then reads StartDate, EndDate, filters and
 * requiredFilters to decide which gifts are claimable.
 */
using System;
using System.Collections.Generic;

using Lanretor.Config;

using UnityEngine;

namespace Lanretor.PlayFab
{
	[Serializable]
	public class PlayFabGift
	{
		public string giftID;

		public string title;
		public string message;
		public string sender;

		public List<PlayFabPlayerFilter> filters = new List<PlayFabPlayerFilter>();
		/// <summary>
		/// Number of entries in filters a player must pass. It is 0 when required_filters is absent
		/// or does not parse, and 0 means no filter is checked.
		/// </summary>
		public int requiredFilters;

		public string startDate;
		public string endDate;

		private DateTime _startDate;
		private DateTime _endDate;

		public List<PlayFabGameContent> contents = new List<PlayFabGameContent>();

		///////////////////////////////////////////////////////////////////////////

		public PlayFabGift(Dictionary<string, object> data) {
			
			// Current Device Language
			string deviceLanguage = SharedConfiguration.GetSystemLanguageCode();
			
			// Identifier
			object giftId_obj;
			if (data.TryGetValue("gift_id", out giftId_obj)) {
				giftID = (string)giftId_obj;
			}

			// Title
			object title_obj;
			// Localized fields are objects keyed by language code. The device's code is tried
			// first, then "default"; if neither exists the field stays null. Message and sender
			// below work the same way.
			if (data.TryGetValue("title", out title_obj)) {

				Dictionary<string, object> titleData = title_obj as Dictionary<string, object>;

				object t_obj;
				if (titleData.TryGetValue(deviceLanguage, out t_obj)) {
					title = (string)t_obj;
				}
				else if (titleData.TryGetValue("default", out t_obj)) {
					title = (string)t_obj;
				}
			
			}

			// Message
			object message_obj;
			if (data.TryGetValue("message", out message_obj)) {
				
				Dictionary<string, object> messageDict = message_obj as Dictionary<string, object>;
				
				object msg_obj;
				if (messageDict.TryGetValue(deviceLanguage, out msg_obj)) {
					message = (string)msg_obj;
				}
				else if (messageDict.TryGetValue("default", out msg_obj)) {
					message = (string)msg_obj;
				}
				
			}

			// Sender
			object sender_obj;
			if (data.TryGetValue("sender", out sender_obj)) {
				
				Dictionary<string, object> senderDict = sender_obj as Dictionary<string, object>;
				
				object s_obj;
				if (senderDict.TryGetValue(deviceLanguage, out s_obj)) {
					sender = (string)s_obj;
				}
				else if (senderDict.TryGetValue("default", out s_obj)) {
					sender = (string)s_obj;
				}
				
			}
			
			// Start Date
			object startDate_obj;
			// An absent start_date opens the window at DateTime.MinValue. A present but
			// unparseable one leaves _startDate at its default, which is also DateTime.MinValue.
			if (data.TryGetValue("start_date", out startDate_obj)) {
				startDate = (string)startDate_obj;

				DateTime date;
				if (DateTime.TryParse(startDate, out date)) {
					this._startDate = date;
				}
			}
			else {
				this._startDate = DateTime.MinValue;
			}

			// End Date
			object endDate_obj;
			// An absent end_date leaves the window open at DateTime.MaxValue. A present but
			// unparseable one leaves _endDate at its default, DateTime.MinValue, so the manager's
			// date check excludes the gift for any current date.
			if (data.TryGetValue("end_date", out endDate_obj)) {
				endDate = (string)endDate_obj;
				
				DateTime date;
				if (DateTime.TryParse(endDate, out date)) {
					this._endDate = date;
				}
			}
			else {
				this._endDate = DateTime.MaxValue;
			}

			// Contents
			object contents_obj;
			if (data.TryGetValue("contents", out contents_obj)) {

				List<object> contents_list = contents_obj as List<object>;
				foreach (var obj in contents_list) {
					Dictionary<string, object> content_dict = obj as Dictionary<string, object>;
					PlayFabGameContent content = new PlayFabGameContent(content_dict);
					this.contents.Add(content);
				}

			}

			// Filters
			object filters_obj;
			if (data.TryGetValue("recipient_filters", out filters_obj)) {
				List<object> filters_list = filters_obj as List<object>;

				foreach(object obj in filters_list) {
					Dictionary<string, object> filter_dict = obj as Dictionary<string, object>;
					PlayFabPlayerFilter filter = new PlayFabPlayerFilter(filter_dict);
					this.filters.Add(filter);
				}
			}

			// Required Filters
			object requiredFilters_obj;
			// This runs after the filter list is built because "all" resolves to filters.Count;
			// for example, three filters with "All" gives 3. The value goes through ToString, so a
			// JSON number and a numeric string both parse. A failed parse sets 0.
			if (data.TryGetValue("required_filters", out requiredFilters_obj)) {
				string requiredFilters_str = requiredFilters_obj.ToString();

				if (requiredFilters_str.ToLower().Equals("all")) {
					requiredFilters = filters.Count;
				}
				else {
					int.TryParse(requiredFilters_str, out requiredFilters);
				}
			}

		}

		///////////////////////////////////////////////////////////////////////////

		public DateTime StartDate { get { return _startDate; } }
		public DateTime EndDate { get { return _endDate; } }

	}
	
}
