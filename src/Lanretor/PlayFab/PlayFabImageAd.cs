/*
 * Builds one image ad from a deserialized JSON object. It copies the id and target URL, picks the
 * image path for the configured asset size, and parses the date window and weight. The texture
 * field is not filled here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Lanretor.Config;
using Lanretor.Data;
using Lanretor.Util;

namespace Lanretor.PlayFab
{
	public class PlayFabImageAd
	{
		public string id;
		
		public string targetURL;
		
		public string imagePath;
		public Texture2D image;
		
		public DateTime startDate;
		public DateTime endDate;
		
		public int priorityWeight;
		
		///////////////////////////////////////////////////////////////////////////
		
		public PlayFabImageAd(Dictionary<string, object> data) {
			
			// Current Device Language
			string deviceLanguage = SharedConfiguration.GetSystemLanguageCode();
			
			// Identifier
			object id_obj;
			if (data.TryGetValue("id", out id_obj)) {
				id = (string)id_obj;
			}
			
			// Target URL
			object target_obj;
			if (data.TryGetValue("target_url", out target_obj)) {
				targetURL = (string)target_obj;
			}
			
			// Image
			object image_obj;
			if (data.TryGetValue("image", out image_obj)) {
				int assetSize = Config.SharedConfiguration.Instance.AssetSize;
				// The image object is keyed by size, so AssetSize 2 gives the key "2x". With no
				// matching key, imagePath stays null.
				string sizeKey = assetSize.ToString() + "x";
				
				Dictionary<string, object> imageData = image_obj as Dictionary<string, object>;
				object selected_obj;
				if (imageData.TryGetValue(sizeKey, out selected_obj)) {
					imagePath = (string)selected_obj;
				}
			}
			
			// Start Date
			object startDate_obj;
			if (data.TryGetValue("start_date", out startDate_obj)) {
				// A failed parse sets the field to DateTime.MinValue, the same value it has when
				// the key is absent.
				DateTime.TryParse((string)startDate_obj, out this.startDate);
			}

			// End Date
			object endDate_obj;
			if (data.TryGetValue("end_date", out endDate_obj)) {
				DateTime.TryParse((string)endDate_obj, out this.endDate);
			}

			// Weight
			object weight_obj;
			if (data.TryGetValue("weight", out weight_obj)) {
				// Going through ToString accepts both a JSON number and a numeric string such as
				// "3". Anything else leaves the weight at 0.
				string weightStr = weight_obj.ToString();
				int weightValue;
				if (int.TryParse(weightStr, out weightValue)) {
					priorityWeight = weightValue;
				}
			}

		}
		
	}
	
}
