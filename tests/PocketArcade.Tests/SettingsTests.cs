/*
 * Checks language switching, the music and sound toggles followed by SoundManager, and the
 * scheduling of local notifications. Each test builds its own holder; the settings test also
 * builds SettingsModalGroup and its modals inside the build callback. The notification test drives
 * pause, resume and quit through Engine and reads the scheduled list from UTNotifications.Manager.
 */
using System;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PocketArcade.Tests
{
    /// <summary>Issue 5, jobs 8 and 10: sound, settings, language and local notifications.</summary>
    public class SettingsTests : EngineTest
    {
        [Fact]
        public void Language_ComesFromSaveData_AndSettingOneSavesItAndLoadsItsFile()
        {
            var h = GameHolder.Build();
            var language = h.Get<LanguageController>();
            Assert.Equal("en", LanguageManager.Instance.LoadedLanguage);
            Assert.Equal("Here are %d coins to get you started.", h.initialModal.descriptionHolder.text);
            // English is loaded by default, and an unknown key gives null.
            Assert.Null(language.GetText("no_such_key"));
            int changes = 0;
            language.ChangeLanguage += () => changes++;

            // Selecting a language only fills in the confirmation text; nothing changes until
            // SetLanguage.
            language.SelectLanguage(SupportedLanguages.Spanish);
            Assert.Equal("Do you want to change your language to Spanish?", language.confirmationDescription.text);
            language.SetLanguage();
            // SetLanguage is expected to load "es", raise ChangeLanguage once, save the enum value
            // and refresh text already on screen.
            Assert.Equal(("es", 1, (int)SupportedLanguages.Spanish), (LanguageManager.Instance.LoadedLanguage, changes, h.Save.LanguageSetting));
            Assert.Equal("Ronda", language.GetText("round"));
            Assert.Equal("Aquí tienes %d monedas para empezar.", h.initialModal.descriptionHolder.text);
        }

        [Fact]
        public void Settings_SwitchMusicAndSound_WhichTheSoundManagerFollows()
        {
            SettingsModalGroup group = null;
            var h = GameHolder.Build(more =>
            {
                group = GameHolder.Child<SettingsModalGroup>(more.go);
                group.modalCanvas = group.gameObject.AddComponent<Canvas>();
                group.settingsModal = GameHolder.Modal<SettingsModal>(group);
                group.settingsModal.restorePurchasesButton = new GameObject("Restore");
                group.removeAdsModal = GameHolder.Modal<RemoveAdsModal>(group);
                group.languageModal = GameHolder.Modal<LanguageModal>(group);
                group.confirmationModal = GameHolder.Modal<RemoveAdsModal>(group);
            });
            var sound = h.Get<SoundManager>();
            var hit = new AudioClip();
            sound.sounds.Add(new GameSound { key = "hit", clip = hit });
            group.Show();
            // The settings modal opens with the restore purchases button hidden.
            Assert.True(GameHolder.Shown(group.settingsModal) && !group.settingsModal.restorePurchasesButton.activeSelf);
            group.settingsModal.ToggleMusic();
            // Turning music off mutes the BGM source and clears the saved music flag.
            Assert.True(sound.BGM.mute && !h.Save.IsMusicEnabled);

            sound.PlaySFX("hit");
            sound.PlaySingleClip("hit");
            // PlaySFX and PlaySingleClip both go through sfxSource, so the clip is recorded twice.
            Assert.Equal(new[] { hit, hit }, sound.sfxSource.Played);
            Assert.Equal(hit, sound.sfxSource.clip);
            group.settingsModal.ToggleSFX();
            sound.PlaySFX("hit");
            // With sound effects off, PlaySFX records nothing and the count stays at 2.
            Assert.Equal(2, sound.sfxSource.Played.Count);
            group.languageModal.Show();
            group.languageModal.SelectLanguage((int)SupportedLanguages.Japanese);
            group.languageModal.Confirm();
            // Confirming in the language modal saves the selected language.
            Assert.Equal((int)SupportedLanguages.Japanese, h.Save.LanguageSetting);
            group.settingsModal.Close();
            // Closing takes one step before the modal no longer counts as shown.
            Engine.Step();
            Assert.False(GameHolder.Shown(group.settingsModal));
        }

        [Fact]
        public void Notifications_AreScheduledOnPauseAndQuit_AndCancelledOnResume()
        {
            var h = GameHolder.Build();
            // With a coin limit of 10, pausing should schedule ids 0, 2, 3 and 4, with id 0 due
            // about 600 seconds later, within 5 seconds.
            h.Get<CoinManager>().coinLimit = 10;
            var center = UTNotifications.Manager.Instance;
            Engine.Pause(true);
            Assert.Equal(new[] { 0, 2, 3, 4 }, center.Notifications.Select(n => n.id));
            Assert.True(Math.Abs((center.Notifications[0].time - DateTime.Now).TotalSeconds - 600) < 5);
            Engine.Pause(false);
            // Resuming cancels every scheduled notification.
            Assert.Empty(center.Notifications);
            // With a daily reward claimed today and a streak of 1, quitting is expected to
            // schedule five notifications.
            h.Save.DailiesEarned = 1;
            h.Save.DailyRewardClaimDate = DateTime.Now;
            Engine.Quit();
            Assert.Equal(5, center.Notifications.Count);
        }
    }
}
