/*
 * Drives a scripted Session and checks what the game reports and how some UI rules behave. Each
 * test sends commands with Do, then reads the session's accumulated Output log or live objects. It
 * asserts on tracker events, ad lines, Facebook mirroring, purchase payloads, a button's scale,
 * panel visibility and level layouts. Every test creates its own Session inside using, so the
 * session is disposed even when an assertion fails.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Albeza;
using Five;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Water.Tests
{
    public class AnalyticsTests
    {
        /// <summary>
        /// One play of a level: a stroke from x 400 to 600 at y 1100, a release, then four seconds
        /// for the result and its events to be logged. The first test shows this wins level 1 with
        /// three stars.
        /// </summary>
        private static readonly string[] PlayLevel = { "touch 400 1100", "drag 600 1100", "release", "wait 4" };

        /// <summary>
        /// Counts literal occurrences in the whole Output so far. Regex.Escape makes braces and
        /// other regex characters match as plain text, so a prefix such as "FB: " also counts every
        /// longer line that starts with it.
        /// </summary>
        private static int Count(Session s, string text) { return Regex.Matches(s.Output, Regex.Escape(text)).Count; }

        [Fact]
        public void CompletingALevelLogsTheBasicPayloadAndUserPropertiesAndMirrorsTheUnlockToFacebook()
        {
            using (var s = new Session())
            {
                s.Do("tap MainController.LoadGame");
                s.Do(PlayLevel);
                Assert.Contains("Tracker: player.successLevel {level=1, currentTotalStar=3, totalStar=3", s.Output);
                Assert.Contains("Tracker: player.unlockLevel {levelUnlock=2, level=1, currentTotalStar=3}", s.Output);
                // The pattern requires totalStar 3 and a segment class from class_a to class_e in
                // the user properties line, without fixing which class.
                Assert.Matches("user properties \\{.*user.totalStar=3, .*user.segmentClass=class_[a-e],", s.Output);
                // Only unlockLevel.N is mirrored, not player.unlockLevel.
                Assert.Equal(1, Count(s, "FB: fb_mobile_level_achieved value=0 {fb_level=1}"));
                // Counting every "FB: " prefix proves that the level-achieved event is the only
                // Facebook event sent.
                Assert.Equal(1, Count(s, "FB: "));
            }
        }

        [Theory]
        [InlineData("coins.2", "5000", "0")]
        [InlineData("bundle.1", "3000", "15")]
        public void APurchasePayloadCarriesTheCoinsAndHintsItGrants(string product, string coins, string hints)
        {
            using (var s = new Session())
            {
                IAPManager.Instance.ValidateReceipt(Application.identifier + "." + product);
                // The closing [,}] makes the hint count end right there, so for example iapHint=15
                // cannot match a longer number such as 150.
                Assert.Matches("Tracker: iap\\.purchase \\{.*iapCoin=" + coins + ", iapHint=" + hints + "[,}]", s.Output);
            }
        }

        [Fact]
        public void InterstitialsWaitSixtySecondsAfterARewardedVideoAndTheRemoteModePicksTheMethod()
        {
            using (var s = new Session())
            {
                // Waiting 60 seconds before the first level lets the interstitial timer run out,
                // so that level's end shows exactly one interstitial labelled Timer.
                s.Do("wait 60", "tap MainController.LoadGame");
                s.Do(PlayLevel);
                Assert.Equal(1, Count(s, "Ad: interstitial (Timer)"));

                // A rewarded video is watched here, so under the rule in the test's name the next
                // level end must not add an interstitial.
                s.Do("tap GachaController.Spin", "wait 10", "tap GachaController.SpinAgain");
                Assert.Contains("Ad: rewarded (spin_again) watched", s.Output);
                s.TakePrize();
                s.Do("tap MainFlowView.Next");
                s.Do(PlayLevel);
                // Checking that level 2 was completed shows that the count stays at 1 because of
                // the rewarded video, not because the level never ended.
                Assert.Contains("unlockLevel.2", s.Output);
                Assert.Equal(1, Count(s, "Ad: interstitial"));

                s.TakePrize();
                // After another 60 seconds the next level end adds the second interstitial.
                s.Do("tap MainFlowView.Next", "wait 60");
                s.Do(PlayLevel);
                Assert.Equal(2, Count(s, "Ad: interstitial"));

                // The remote value is added and onRemoteVarsUpdated is raised by hand;
                // interstitial_mode 0 must switch the controller to the Counter method.
                RemoteVars.Add("ads", "interstitial_mode", 0);
                AlbezaController.Instance.onRemoteVarsUpdated.Invoke();
                Assert.Equal(AlbezaController.InterstitialMethod.Counter, AlbezaController.Instance.interstitialMethod);
            }
        }

        [Fact]
        public void AButtonPunchDoesNotStackAndEndsAtItsScale()
        {
            using (var s = new Session())
            {
                s.Do("tap MainController.ShowSettings");
                // The transform is taken before the taps, so the same object is checked after both
                // of them.
                var button = Host.LiveObjects.Single(o => o.name == "ToggleMusic").transform;
                s.Do("tap SettingsController.ToggleMusic");
                Assert.NotEqual(Vector3.one, button.localScale);
                // The second tap comes while the first punch is still running. If punches stacked,
                // the scale would not settle back to Vector3.one, within Vector3's 1e-5 equality
                // tolerance, half a second later.
                s.Do("tap SettingsController.ToggleMusic", "wait 0.5");
                Assert.Equal(Vector3.one, button.localScale);
            }
        }

        [Fact]
        public void TheCrossPromoHidesUnderOtherScenesAndForGoodOnceAdsAreRemoved()
        {
            using (var s = new Session())
            {
                var promo = MainController.Instance.panelCrossPromo.gameObject;
                // Accepting the consent screen brings the main screen back with the promo showing.
                s.Do("tap MainController.ShowGDPR", "tap GDPRController.AcceptAll");
                Assert.True(promo.activeSelf);
                s.Do("tap MainController.ShowSettings");
                Assert.False(promo.activeSelf);
                s.Do("tap SettingsController.Back");
                Assert.True(promo.activeSelf);
                // After ApplyRemoveAds the promo stays hidden, even on the return from settings
                // that showed it again before.
                AlbezaController.Instance.ApplyRemoveAds();
                s.Do("tap MainController.ShowSettings", "tap SettingsController.Back");
                Assert.False(promo.activeSelf);
            }
        }

        [Fact]
        public void EveryLevelLayoutRoundTripsThroughSerialize()
        {
            using (var s = new Session())
            {
                s.Do("tap MainController.LoadGame");
                // Each subfolder of Resources/Levels is a level class, and each class is checked
                // from level 1 up to its level count.
                foreach (var folder in Directory.GetDirectories(Path.Combine(Host.ResourcesFolder, "Levels")))
                {
                    var levelClass = Path.GetFileName(folder);
                    for (var level = 1; level <= AppController.Instance.GetLevelCount(levelClass); level++)
                    {
                        // The previous Game scene is unloaded and the pipe waters are cleared
                        // before the next level is chosen, so the serialized layout holds only the
                        // level just loaded. The layout is then read after a session command
                        // rather than straight after LoadScene.
                        SceneManager.UnloadSceneAsync("Game");
                        Items.Pipe.ClearWaters();
                        GameController.SetGameInfo(levelClass, level);
                        SceneManager.LoadScene("Game", LoadSceneMode.Additive);
                        s.Do("screen");
                        var text = LevelController.Instance.Serialize();
                        // Trim drops whitespace at the start and end of the file, so only the
                        // layout text itself has to match.
                        Assert.Equal(File.ReadAllText(Path.Combine(folder, "level_" + level + ".txt")).Trim(), text);

                        // A bare LevelController on a new object checks that Deserialize followed
                        // by Serialize gives the same text back. The copy is then destroyed so it
                        // does not stay among the live objects for the next level.
                        var copy = new GameObject("copy").AddComponent<LevelController>();
                        copy.Deserialize(text);
                        Assert.Equal(text, copy.Serialize());
                        Object.Destroy(copy.gameObject);
                    }
                }
            }
        }
    }
}
