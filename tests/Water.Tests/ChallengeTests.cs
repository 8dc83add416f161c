/*
 * Plays the challenge modes through a scripted Session. Most tests start from a player who has
 * unlocked the challenges, open one mode and drive it with touch strokes and waits. They then
 * check the screen text, the logged start events, coins, stars and completion counters. The last
 * test starts fresh and checks the tutorial shown by the win that unlocks the challenges.
 */
using System.Text.RegularExpressions;
using Five;
using Water.Flows.Views;
using Water.Items;
using Xunit;

namespace Water.Tests
{
    public class ChallengeTests
    {
        /// <summary>
        /// A short stroke from x 300 to 400 at y 1300. In the dont-drop test it knocks a piece
        /// down; in the flippy glass tests its result depends on whether the glass was first left
        /// to fill.
        /// </summary>
        private static readonly string[] Stroke = { "touch 300 1300", "drag 400 1300", "release" };

        private static int Starts(Session s, string levelClass)
        {
            // Counts the start events logged for one level class. The trailing space keeps a
            // longer class name that begins with this one from being counted.
            return Regex.Matches(s.Output, "player.playChallenges." + levelClass + " ").Count;
        }

        /// <summary>A player who has won the first 30 levels with 3 stars, so that the challenges button shows.</summary>
        private static Session Unlocked()
        {
            // The levels are completed directly through AppController, and Restart then rebuilds
            // the main screen with that progress. The caller owns the returned Session and must
            // dispose it.
            var s = new Session();
            for (var level = 1; level <= 30; level++) AppController.Instance.CompleteLevel(level, 3, 1);
            s.Restart();
            return s;
        }

        [Fact]
        public void KeepingTheBoardUpWinsTheRewardAndCountsOnTheChallengesScreen()
        {
            using (var s = Unlocked())
            {
                var screen = s.Do("tap MainController.ChooseChallenges");
                // Before any win the dont-drop counter reads 0/3 and nothing is marked COMPLETED.
                Assert.Contains("dontDropText: 0/3", screen);
                Assert.DoesNotContain("COMPLETED", screen);
                Assert.Contains("levelText: 1/3", s.Do("tap ChallengesController.PlayDontDropMe"));
                Assert.Equal(1, Starts(s, "dont_drop"));
                // A stroke drawn across the board at y 700 keeps it up, and 5.5 seconds later the
                // reward of 5 is offered.
                s.Do("touch 390 700", "drag 540 700", "drag 690 700", "release");
                Assert.Contains("rewardText: 5", s.Do("wait 5.5"));
                s.Do("tap DontDropFlowView.Claim", "wait 2");
                // A fresh player has 5000 coins, as ADroppedPieceFailsAndReloadsTheLevel shows, so
                // claiming gives 5000 + 5 = 5005.
                Assert.Equal(5005, AppController.Instance.Coins);
                s.TakePrize();
                Assert.Contains("dontDropText: 1/3", s.Do("tap DontDropFlowView.Home", "tap MainController.ChooseChallenges"));
            }
        }

        [Fact]
        public void TurningThePinwheelLightsTheBulbAndCountsOnTheChallengesScreen()
        {
            using (var s = Unlocked())
            {
                s.Do("tap MainController.ChooseChallenges", "tap ChallengesController.PlayTurnMeOn");
                Assert.Equal(1, Starts(s, "turn_on"));
                var bulb = LevelController.Instance.GetComponentInChildren<LightBulb>();
                // The bulb starts with its sad face. Three seconds after a stroke it must be
                // happy, with the power bar at or above 1.
                Assert.True(bulb.faceSad.activeSelf);
                s.Do(Stroke);
                s.Do("wait 3");
                Assert.True(bulb.faceHappy.activeSelf);
                // This cast holds only while the turn-on flow's view is the active one.
                Assert.True(((TurnOnFlowView)GameController.Instance.View).powerBar.value >= 1f);
                Assert.True(AppController.Instance.IsChallengeCompleted("turn_on"));
                s.TakePrize();
                Assert.Contains("turnOnText: 1/1", s.Do("tap TurnOnFlowView.Home", "tap MainController.ChooseChallenges"));
            }
        }

        [Fact]
        public void AStrokeOnceTheGlassIsFullWinsTheFlippyGlass()
        {
            using (var s = Unlocked())
            {
                // The 2-second wait lets the glass fill before the stroke.
                // AHotTouchOffersAReviveThatGivingUpReloadsAndPayingContinues skips this wait and
                // gets the revive offer instead.
                s.Do("tap MainController.ChooseChallenges", "tap ChallengesController.PlayFlippyGlass", "wait 2");
                Assert.Equal(1, Starts(s, "flip"));
                s.Do(Stroke);
                Assert.Equal(3, AppController.Instance.GetLevelStars("flip", 1));
                s.TakePrize();
                Assert.Contains("flipText: 3", s.Do("tap FlipFlowView.Home", "tap MainController.ChooseChallenges"));
            }
        }

        [Fact]
        public void ADroppedPieceFailsAndReloadsTheLevel()
        {
            using (var s = Unlocked())
            {
                // Choosing level 2 first makes the play button open level 2, which the level
                // counter checks below.
                AppController.Instance.ChooseLevel("dont_drop", 2);
                s.Do("tap MainController.ChooseChallenges", "tap ChallengesController.PlayDontDropMe");
                s.Do(Stroke);
                // No reward text two seconds after the stroke means the dropped piece failed the
                // level.
                Assert.DoesNotContain("rewardText", s.Do("wait 2"));
                // A second start event shows that the level was reloaded. It is still level 2, and
                // coins are unchanged at 5000.
                Assert.Equal(2, Starts(s, "dont_drop"));
                Assert.Equal(2, AppController.Instance.GetLevelCurrent("dont_drop"));
                Assert.Equal(5000, AppController.Instance.Coins);
            }
        }

        [Fact]
        public void AHotTouchOffersAReviveThatGivingUpReloadsAndPayingContinues()
        {
            using (var s = Unlocked())
            {
                s.Do("tap MainController.ChooseChallenges", "tap ChallengesController.PlayFlippyGlass");
                // A stroke right away, without the fill wait, is a hot touch. The revive offer at
                // 100 coins is still open 6.5 seconds later.
                s.Do(Stroke);
                Assert.Contains("revivePriceText: 100", s.Do("wait 0.5"));
                Assert.Contains("revivePriceText: 100", s.Do("wait 6"));
                // Giving up closes the offer and reloads the level, which logs a second start and
                // costs nothing.
                Assert.DoesNotContain("revivePriceText", s.Do("tap FlipFlowView.GiveUp"));
                Assert.Equal(2, Starts(s, "flip"));
                Assert.Equal(5000, AppController.Instance.Coins);

                s.Do(Stroke);
                // Paying for the revive costs 100 coins, so 5000 - 100 = 4900, and the level then
                // goes on to a three-star win.
                s.Do("wait 0.5", "tap FlipFlowView.Revive");
                Assert.Equal(4900, AppController.Instance.Coins);
                Assert.Contains("starsText: 3/3 STARS", s.Do("wait 1"));
                Assert.Equal(3, AppController.Instance.GetLevelStars("flip", 1));
            }
        }

        [Theory]
        [InlineData("PlayChallenges", "scenes: Main, Challenges\n")]
        [InlineData("Skip", "scenes: Main, Game")]
        public void TheWinThatUnlocksTheChallengesOpensTheirTutorialOnce(string button, string scenes)
        {
            using (var s = new Session())
            {
                // With challenge_min_level at 2, the win of level 1 opens the challenges tutorial
                // on the result screen.
                RemoteVars.Add("ui", "challenge_min_level", 2);
                s.Do("tap MainController.LoadGame");
                s.Do(Stroke);
                Assert.Contains("tutorialChallenges: Challenges unlocked: PlayChallenges or Skip", s.Do("wait 4"));
                // The expected text for PlayChallenges ends in a newline, so Challenges must be
                // the last scene listed. With Skip, the Game scene stays loaded after Main.
                Assert.Contains(scenes, s.Do("tap TutorialChallengesController." + button));
                Assert.True(SecurePrefs.GetBool(AppController.TutorialChallengesPrefsKey));

                // Raising the minimum to 3 makes the level 2 win the unlocking one under the same
                // rule, so only the saved prefs key can keep the tutorial from showing again.
                RemoteVars.Add("ui", "challenge_min_level", 3);
                // The two buttons leave the player on different screens, so each path needs its
                // own way back to playing level 2.
                if (button == "Skip")
                {
                    s.TakePrize();
                    s.Do("tap MainFlowView.Next");
                }
                else s.Do("tap ChallengesController.Home", "tap MainController.LoadGame");
                s.Do(Stroke);
                s.Do("wait 4");
                // Three stars on level 2 confirm that the win happened, so the hidden tutorial is
                // not just a result screen that never appeared.
                Assert.Equal(3, AppController.Instance.GetLevelStars(2));
                Assert.False(((MainFlowView)GameController.Instance.View).tutorialChallenges.gameObject.activeSelf);
            }
        }
    }
}
