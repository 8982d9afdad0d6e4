using UnityEngine;

// Lists the languages; picking one asks for confirmation, confirming sets it
public class LanguageModal : BaseModal
{
    public void SelectLanguage(int language)
    {
        Grid.languageController.SelectLanguage((SupportedLanguages)language);
    }

    public override void Confirm()
    {
        base.Confirm();
        Grid.languageController.SetLanguage();
        Close();
    }
}
