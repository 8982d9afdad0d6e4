/*
 * Each toggle flips a flag in the save data, then calls soundManager.Initialize, which reads the
 * flags back so the change is heard at once. Show also sets the restore button's visibility.
 */
using Lanretor.Util;
using UnityEngine;

// Music and sound switches, and the restore purchases button (App Store only)
public class SettingsModal : BaseModal
{
    public GameObject restorePurchasesButton;

    public override void Show()
    {
        base.Show();
        ToggleRestorePurchases();
    }

    public void ToggleMusic()
    {
        SingletonBehaviour<AccountManager>.Instance.SaveData.IsMusicEnabled = !SingletonBehaviour<AccountManager>.Instance.SaveData.IsMusicEnabled;
        Grid.soundManager.Initialize();
    }

    public void ToggleSFX()
    {
        SingletonBehaviour<AccountManager>.Instance.SaveData.IsSFXEnabled = !SingletonBehaviour<AccountManager>.Instance.SaveData.IsSFXEnabled;
        Grid.soundManager.Initialize();
    }

    public void ToggleRestorePurchases()
    {
        if (restorePurchasesButton != null)
        {
            // Checked on every Show, so the button is shown only when running on iPhone.
            restorePurchasesButton.SetActive(Application.platform == RuntimePlatform.IPhonePlayer);
        }
    }
}
