/*
 * Covers the settings, rating, cloud save, consent and quit flows, mostly through popups answered
 * with popup commands. Values that must last are checked after Session.Restart, or by reading
 * SecurePrefs keys and AlbezaController flags directly. Session.Folder holds the files the session
 * writes, such as secure_prefs.json.
 */
using System.IO;
using Albeza;
using Five;
using UnityEngine;
using Xunit;

namespace Water.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SoundTogglesFlipTheirLabelsAndAreKeptAfterARestart()
        {
            using (var s = new Session())
            {
                // Only music turns off here; SFX stays on until its own toggle is tapped.
                var screen = s.Do("tap MainController.ShowSettings", "tap SettingsController.ToggleMusic");
                Assert.Contains("musicText: MUSIC : OFF\n  sfxText: SFX : ON\n  buttonPrivacy: PRIVACY", screen);
                Assert.Contains("sfxText: SFX : OFF", s.Do("tap SettingsController.ToggleSFX"));
                Assert.DoesNotContain("musicText", s.Do("tap SettingsController.Back"));

                // After Restart both labels still read OFF and AlbezaController reports both
                // muted, so the toggles were stored.
                s.Restart();
                Assert.Contains("musicText: MUSIC : OFF\n  sfxText: SFX : OFF", s.Do("tap MainController.ShowSettings"));
                Assert.True(AlbezaController.Instance.IsMuted && AlbezaController.Instance.IsSFXMuted);
            }
        }

        [Theory]
        [InlineData("RATE NOW!", true)]
        [InlineData("No, thanks", true)]
        [InlineData("Remind me later", false)]
        public void RateUsStoresTheAnswer(string answer, bool rated)
        {
            using (var s = new Session())
            {
                // All three answers store RatePrefsKey; RATE NOW! and No, thanks store true, while
                // Remind me later stores false.
                s.Do("tap MainController.ShowSettings", "tap SettingsController.RateUs", "popup " + answer);
                Assert.Contains("Popup: Enjoying Happy Cup?", s.Output);
                Assert.True(SecurePrefs.HasKey(AppController.RatePrefsKey));
                Assert.Equal(rated, SecurePrefs.GetBool(AppController.RatePrefsKey));
            }
        }

        [Fact]
        public void ACloudSaveLoadedLaterRestoresLevelAndCoinsButKeepsTheConsent()
        {
            using (var s = new Session())
            {
                // A load before any save finds nothing and reports that no save data was found.
                s.Do("tap MainController.ShowSettings", "tap SettingsController.LoadProgress", "popup Load", "popup Ok");
                Assert.Contains("No save data was found.", s.Output);
                s.Do("tap SettingsController.SaveProgress", "popup Ok", "tap SettingsController.Back");
                Assert.Contains("Save successful!", s.Output);

                // After the save, the level and coins are changed and consent is accepted, so the
                // later load shows which values it restores.
                AppController.Instance.ChooseLevel(2);
                AppController.Instance.AddCoins(-300, "test");
                var screen = s.Do("tap MainController.ShowGDPR", "tap GDPRController.AcceptAll");
                Assert.DoesNotContain("panelGDPR", screen);

                s.Do("tap MainController.ShowSettings", "tap SettingsController.LoadProgress", "popup Load");
                Assert.Contains("Data loaded successfully!", s.Output);
                screen = s.Do("popup Ok");
                // Loading the save brings back level 1 and 5000 coins, but the consent accepted
                // after saving stays set.
                Assert.StartsWith("[screen] scenes: Main\n  levelText: LEVEL 1\n  coins: 5000", screen);
                var albeza = AlbezaController.Instance;
                Assert.True(albeza.AnalyticsConsent && albeza.AdsConsent && albeza.IsGDPRConsentConfirmed);
            }
        }

        [Fact]
        public void PartialConsentIsStoredAsTheTogglesShowAndBothOnAcceptsAll()
        {
            using (var s = new Session())
            {
                // The consent flow opens on INTRO, and both toggles start ON.
                Assert.Contains("INTRO", s.Do("tap MainController.ShowGDPR"));
                Assert.Contains("analytics: ON\n  ads: ON", s.Do("tap GDPRController.ShowSettingsIntro", "tap GDPRController.ShowSettings"));
                // Turning ads off and accepting shows the sad panel; Understand returns to the
                // Main scene alone.
                Assert.Contains("panelSad: SAD", s.Do("tap ToggleSetting.OnClick ads", "tap GDPRController.AcceptNewSettings"));
                Assert.Equal("[screen] scenes: Main", s.Do("tap GDPRController.Understand").Split('\n')[0]);
                var albeza = AlbezaController.Instance;
                Assert.True(albeza.AnalyticsConsent && !albeza.AdsConsent && albeza.IsGDPRConsentConfirmed);

                // Opened from Settings, the consent screen shows the stored toggles. Turning ads
                // back on and accepting returns to Settings with both consents on.
                Assert.Contains("analytics: ON\n  ads: OFF", s.Do("tap MainController.ShowSettings", "tap SettingsController.ShowGDPR"));
                Assert.Equal("[screen] scenes: Main, Settings", s.Do("tap ToggleSetting.OnClick ads", "tap GDPRController.AcceptNewSettings").Split('\n')[0]);
                Assert.True(albeza.AnalyticsConsent && albeza.AdsConsent);
            }
        }

        [Fact]
        public void QuitAsksFirstAndYesSavesProgressAndEnds()
        {
            using (var s = new Session())
            {
                var prefs = Path.Combine(s.Folder, "secure_prefs.json");
                // Escape opens the quit popup; NO leaves the app running.
                s.Do("key Escape", "popup NO");
                Assert.Contains("Popup: Quit: Are you sure you want to quit? [NO] [YES]", s.Output);
                Assert.False(Host.QuitRequested);
                // The prefs file is deleted first, so its reappearance shows that answering YES
                // wrote it.
                File.Delete(prefs);
                s.Do("key Escape", "popup YES");
                Assert.True(Host.QuitRequested);
                Assert.True(File.Exists(prefs));
            }
        }
    }
}
