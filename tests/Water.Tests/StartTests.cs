/*
 * Drives the app through a Session that takes text commands and returns a description of the
 * screen. The tests check what a fresh start shows, that coins and level survive a restart, and
 * that taps reach only buttons that are shown and uncovered.
 */
using UnityEngine;
using Xunit;

namespace Water.Tests
{
    public class StartTests
    {
        [Fact]
        public void FreshStartShowsLevelOneAndCoinsAndKeepsThemOnTheNextStart()
        {
            using (var s = new Session())
            {
                var screen = s.Do("screen");
                Assert.Contains("levelText: LEVEL 1", screen);
                Assert.Contains("coins: 5000", screen);
                Assert.Contains("hints: 0", screen);
                Assert.Contains("panelGDPR", screen);
                AppController.Instance.AddCoins(-300, "test");
                AppController.Instance.ChooseLevel(2);

                // The restart must keep what was changed before it: 5000 coins minus 300 gives the
                // 4700 checked below, with level 2 still chosen.
                s.Restart();
                screen = s.Do("screen");
                Assert.Contains("levelText: LEVEL 2", screen);
                Assert.Contains("coins: 4700", screen);
            }
        }

        [Fact]
        public void TapPressesOnlyAButtonThatShowsAndNoSceneCovers()
        {
            using (var s = new Session())
            {
                Assert.StartsWith("no button calls", s.Do("tap IAPManager.ValidateReceipt " + Application.identifier + ".coins.4"));
                Assert.StartsWith("no button calls", s.Do("tap AppController.AddCoins 5"));
                Assert.StartsWith("MainController.ChooseChallenges: its button is hidden", s.Do("tap MainController.ChooseChallenges"));
                // The refused taps must change nothing, so coins stay 5000 and only Main is
                // loaded.
                Assert.Equal(5000, AppController.Instance.Coins);
                Assert.Equal(new[] { "Main" }, Host.LoadedScenes);

                PrizeTests.Force(AppController.FreePrizeType.Gacha);
                s.Do("tap MainController.LoadGame", "touch 400 1100", "drag 600 1100", "release", "wait 4");
                Assert.StartsWith("MainFlowView.Next: the Gacha scene covers its button", s.Do("tap MainFlowView.Next"));
                Assert.Equal(new[] { "Main", "Game", "Gacha" }, Host.LoadedScenes);
                // The level stays 1, so the tap on the covered Next had no effect.
                Assert.Equal(1, GameController.Instance.CurrentLevel);
            }
        }
    }
}
