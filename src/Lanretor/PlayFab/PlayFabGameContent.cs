/*
 * Builds a game content record from a loosely typed dictionary by copying each recognised key into
 * a public field. A key that is absent leaves its field at the default value. The name comes from
 * a nested per-language dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab.ClientModels;

using Lanretor.Config;

namespace Lanretor.PlayFab
{
	public class PlayFabGameContent
	{
		public string contentID;
		
		public string name;
		public string type;
		public int quantity;
		
		public Dictionary<string, object> customData;
		
		///////////////////////////////////////////////////////////////////////////

		public PlayFabGameContent(Dictionary<string, object> data) {

			// Content ID
			object contentID_obj;
			if (data.TryGetValue("content_id", out contentID_obj)) {
				contentID = (string)contentID_obj;
			}


			// Name
			object name_obj;
			if (data.TryGetValue("name", out name_obj)) {
				
				Dictionary<string, object> nameDict = name_obj as Dictionary<string, object>;
				
				string deviceLanguage = SharedConfiguration.GetSystemLanguageCode();
				object n_obj;
				// The name prefers the entry keyed by the device's language code and falls back to
				// "default"; if neither key exists, name stays null.
				if (nameDict.TryGetValue(deviceLanguage, out n_obj)) {
					name = (string)n_obj;
				}
				else if (nameDict.TryGetValue("default", out n_obj)) {
					name = (string)n_obj;
				}
				
			}

			// Type
			object type_obj;
			if (data.TryGetValue("type", out type_obj)) {
				type = (string)type_obj;
			}

			// Quantity
			object quant_obj;
			if (data.TryGetValue("quantity", out quant_obj)) {
				// Going through ToString lets both numeric and string values parse; text that
				// fails to parse leaves quantity at 0.
				string quantityStr = quant_obj.ToString();
				int.TryParse(quantityStr, out quantity);
			}

			// Custom Data
			object customData_obj;
			if (data.TryGetValue("custom_data", out customData_obj)) {
				// The as-cast gives null when custom_data is present but isn't a string-keyed
				// dictionary.
				customData = customData_obj as Dictionary<string, object>;
			}

		}
		
	}
	
}
