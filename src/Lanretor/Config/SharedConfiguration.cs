using System;
using UnityEngine;
using Lanretor.Util;

namespace Lanretor.Config
{
	public enum StoreType
	{
		GooglePlay,
		AmazonApps
	}

	[Serializable]
	public class BuildConfiguration
	{
		public StoreType storeConfiguration = StoreType.GooglePlay;
	}

	/// <summary>
	/// Settings shared by the Lanretor managers: the build's store, the device's asset size and language
	/// </summary>
	[AddComponentMenu("Lanretor/Config/Shared Configuration")]
	public class SharedConfiguration : SingletonBehaviour<SharedConfiguration>
	{
		public BuildConfiguration buildConfiguration = new BuildConfiguration();

		// Scale of the assets to load for this screen (the "1x", "2x", "3x" keys of the content)
		public int AssetSize {
			get {
				return Screen.width >= 1080 ? 3 : Screen.width >= 720 ? 2 : 1;
			}
		}

		public static string GetSystemLanguageCode ()
		{
			switch (Application.systemLanguage) {
			case SystemLanguage.Chinese:
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.ChineseTraditional: return "zh";
			case SystemLanguage.French: return "fr";
			case SystemLanguage.German: return "de";
			case SystemLanguage.Italian: return "it";
			case SystemLanguage.Japanese: return "ja";
			case SystemLanguage.Korean: return "ko";
			case SystemLanguage.Portuguese: return "pt";
			case SystemLanguage.Russian: return "ru";
			case SystemLanguage.Spanish: return "es";
			default: return "en";
			}
		}
	}
}
