using System;
using UnityEngine;
using UnityEngine.UI;

// Puts the text of its key in the current language on its Text, now and on each change of language
public class Localizer : MonoBehaviour
{
    public string key;
    public Text text;

    Action _onLocalizeText;
    public event Action OnLocalizeText
    {
        add {
            _onLocalizeText -= value;
            _onLocalizeText += value;
        }
        remove {
            _onLocalizeText -= value;
        }
    }

    void OnEnable()
    {
        Grid.languageController.ChangeLanguage += Localize;
        Localize();
    }

    void OnDisable()
    {
        Grid.languageController.ChangeLanguage -= Localize;
    }

    void Localize()
    {
        string value = Grid.languageController.GetText(key);
        if (value != null && text != null)
        {
            text.text = value;
        }

        if (_onLocalizeText != null)
        {
            _onLocalizeText();
        }
    }
}
