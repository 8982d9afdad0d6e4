/*
 * Holds the player's language choice and applies it to SmartLocalization's LanguageManager. On
 * user-data init, the saved integer is checked against SupportedLanguages and applied. Changing
 * language takes two steps: SelectLanguage stores a pending choice and fills the confirmation
 * text, then SetLanguage commits it to save data and applies it. Each apply fires the
 * ChangeLanguage event.
 */
using System;
using Lanretor.Util;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class LanguageController : MonoBehaviour
{
	SupportedLanguages _language;
	SupportedLanguages _tempLanguage;

	public Text confirmationDescription;

	public Action _changeLanguage;
	public event Action ChangeLanguage
	{
		// Removing before adding keeps each handler stored once, even if it is subscribed twice.
		add {
			_changeLanguage -= value;
			_changeLanguage += value;
		}
		remove {
			_changeLanguage -= value;
		}
	}

    void Start()
    {
        LanguageManager.SetDontDestroyOnLoad();
    }

    void OnEnable()
    {
        EventManager.Instance.AddListener<OnSyncManagerInitEvent>(this.OnInitUserData);
    }

    void OnDisable()
    {
        EventManager.Instance.RemoveListener<OnSyncManagerInitEvent>(this.OnInitUserData);
    }

    void OnInitUserData(OnSyncManagerInitEvent aEvent)
    {
        int syncedLanguage = AccountManager.Instance.SaveData.LanguageSetting;

		// Any stored integer that names no SupportedLanguages member falls back to English.
		if (Enum.IsDefined(typeof(SupportedLanguages), syncedLanguage))
		{
            _language = (SupportedLanguages)syncedLanguage;
		}
        else{
            _language = SupportedLanguages.English;
        }

        InitLanguage(_language);
    }

    public string GetText(string key)
    {
        // Returns null both for a missing key and for an empty value, so callers test a single
        // case.
        if (!LanguageManager.Instance.HasKey(key))
        {
            return null;
        }

        string value = LanguageManager.Instance.GetTextValue(key);

        if (value.Length < 1)
        {
            return null;
        }

        return value;
    }

	public void SelectLanguage(SupportedLanguages language)
	{
		_tempLanguage = language;
        // The enum member's name is inserted as is, for example "Japanese", and this sentence is
        // not taken from the localization table.
        confirmationDescription.text = "Do you want to change your language to "+_tempLanguage+"?";
    }

	public void SetLanguage()
	{
		// Commits whatever _tempLanguage last held, which is the enum's default value if
		// SelectLanguage was never called.
		_language = _tempLanguage;
        // Stored as the enum's integer, the same form that OnInitUserData reads back and
        // validates.
        AccountManager.Instance.SaveData.LanguageSetting = (int)_language;
        InitLanguage(_language);
	}

	public SupportedLanguages Language
	{
		get
		{
			return _language;
		}
	}

	public void InitLanguage(SupportedLanguages language)
	{
        // Maps each supported language to a culture code; any other value falls through to
        // English.
        switch (language)
        {
            case SupportedLanguages.English:
                LanguageManager.Instance.ChangeLanguage("en");
                break;
            case SupportedLanguages.Chinese:
                LanguageManager.Instance.ChangeLanguage("zh-CHS");
                break;
            case SupportedLanguages.Japanese:
                LanguageManager.Instance.ChangeLanguage("ja");
                break;
            case SupportedLanguages.Spanish:
                LanguageManager.Instance.ChangeLanguage("es");
                break;
            case SupportedLanguages.Portuguese:
                LanguageManager.Instance.ChangeLanguage("pt-BR");
                break;
            case SupportedLanguages.Russian:
                LanguageManager.Instance.ChangeLanguage("ru");
                break;
            default:
                LanguageManager.Instance.ChangeLanguage("en");
                break;
        }

		// Listeners are called after the culture switch has been requested.
		if (_changeLanguage != null) {
			_changeLanguage ();
		}
	}
}
