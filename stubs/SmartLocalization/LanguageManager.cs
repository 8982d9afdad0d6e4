// Stand-in for SmartLocalization's LanguageManager: loads the current language's strings from the language files that ship
// with the game (Resources/SmartLocalizationLanguage/Language.<code>.txt beside the program, one "key=value" a line).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        static LanguageManager _instance;
        readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        static LanguageManager() { Engine.Resetting += () => _instance = null; }

        public static LanguageManager Instance { get { return _instance ?? (_instance = new LanguageManager()); } }
        public static void SetDontDestroyOnLoad() { }

        /// <summary>The culture code of the loaded language (null before one is loaded).</summary>
        public string LoadedLanguage { get; private set; }

        public void ChangeLanguage(string languageCode)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", "SmartLocalizationLanguage", "Language." + languageCode + ".txt");
            _texts.Clear();
            if (File.Exists(file))
                foreach (string line in File.ReadAllLines(file))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0) _texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
                }
            else Debug.LogError("LanguageManager: no language file for " + languageCode);
            LoadedLanguage = languageCode;
        }

        public bool HasKey(string key) { return key != null && _texts.ContainsKey(key); }
        public string GetTextValue(string key) { return HasKey(key) ? _texts[key] : null; }
    }
}
