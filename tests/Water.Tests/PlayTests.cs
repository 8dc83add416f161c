/*
 * Plays main levels through Session commands and checks what each outcome stores. Strokes spend
 * ink and start the simulation, and the ink left sets the stars. A win stores stars, advances the
 * level, logs playtime and writes a preview image; a timeout logs a failure and reloads the same
 * level. Touch coordinates are screen pixels, and the comments give stroke lengths in world units.
 * Playtime is read with IncrementLevelPlaytime and a zero increment, which returns the stored
 * total.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Water.Tests
{
    /// <summary>Playing a main level: win, lose, retry, next, home.</summary>
    public class PlayTests
    {
        /// <summary>A 2-unit stroke under level 1's pipe: it starts the simulation and leaves 13 of 15 ink.</summary>
        private static readonly string[] ShortStroke = { "touch 400 1100", "drag 500 1100", "drag 600 1100", "release" };

        [Fact]
        public void WinStoresStarsChoosesTheNextLevelAndSavesThePreview()
        {
            using (var s = new Session())
            {
                var app = AppController.Instance;
                // A first attempt of at least 3 seconds is retried so that its time is included in
                // the playtime the win logs.
                s.Do("tap MainController.LoadGame", "wait 3", "tap MainFlowView.Retry");
                s.Do(ShortStroke);
                var line = Session.Live<Line>().Single();
                // Three touch points give three line positions and one collider per segment, two
                // in all.
                Assert.Equal(3, line.lineRenderer.positionCount);
                Assert.Equal(2, line.colliders.Count);
                // 15 ink minus the 2-unit stroke leaves 13, compared to 3 decimal places.
                Assert.Equal(13f, DrawController.Instance.InkLeft, 3);
                Assert.True(LevelController.Instance.IsSimulated);

                Assert.Contains("starsText: 3/3 STARS", s.Do("wait 4"));
                // Drops that fell off the screen and came back from the pool fall again.
                Assert.DoesNotContain(Session.Live<Rigidbody2DStopper>(), d => !d.GetComponent<Rigidbody2D>().simulated);
                Assert.Equal(3, app.GetLevelStars("main", 1));
                Assert.Equal(3, app.CurrentStars);
                // After the win the current level is 2, level 1 is logged as unlocked, and its
                // preview is written as thumbs_1.png in the session's folder.
                Assert.Equal(2, app.CurrentLevel);
                Assert.Contains("Tracker: unlockLevel.1 ", s.Output);
                Assert.True(File.Exists(Path.Combine(s.Folder, "thumbs_1.png")));

                // The attempt before the retry (3 s and more) counts in the playtime the win logs, in minutes.
                var playtime = Regex.Match(s.Output, @"player\.successLevel .*playtimeToSuccess=([\d.]+)").Groups[1].Value;
                // 0.05 minutes is 3 seconds, the length of the first attempt before the retry.
                Assert.True(double.Parse(playtime, CultureInfo.InvariantCulture) >= 0.05, playtime);
                // The win clears level 1's stored playtime, so the zero-increment read returns 0.
                Assert.Equal(0f, app.IncrementLevelPlaytime("main", 1, 0));

                s.TakePrize();
                Assert.Contains("levelText: LEVEL 2", s.Do("tap MainFlowView.Next"));
                Assert.Contains("levelText: LEVEL 2", s.Do("tap MainFlowView.Home"));
                // Home after Next unloads the Game scene, and the main screen shows level 2 as
                // current.
                Assert.DoesNotContain("Game", Host.LoadedScenes);
            }
        }

        [Fact]
        public void TimeoutLogsTheFailureAndReloadsTheSameLevelWhilePlaytimeAddsUp()
        {
            using (var s = new Session())
            {
                var app = AppController.Instance;
                app.ChooseLevel(31);
                s.Do("tap MainController.LoadGame");
                s.Do(ShortStroke);
                // Retrying 1 second after the stroke removes the line and stops the simulation,
                // but the time already spent stays in the level's playtime.
                s.Do("wait 1", "tap MainFlowView.Retry");
                Assert.Empty(Session.Live<Line>());
                Assert.False(LevelController.Instance.IsSimulated);
                var afterRetry = app.IncrementLevelPlaytime("main", 31, 0);
                Assert.True(afterRetry >= 1f, afterRetry.ToString());

                var game = GameController.Instance;
                // The timeout lands between 4.5 and 5.5 seconds after this stroke: there is no
                // failure event at 4.5 s, and one with failOrder=1 at 5.5 s.
                s.Do(ShortStroke);
                s.Do("wait 4.5");
                Assert.DoesNotContain("player.failLevel", s.Output);
                s.Do("wait 1");
                Assert.Contains("Tracker: player.failLevel {level=31, currentTotalStar=0, levelFail=31, failOrder=1}", s.Output);
                // The failure reloads the game: a new GameController instance on the same level
                // 31, with the simulation reset.
                Assert.NotSame(game, GameController.Instance);
                Assert.Equal(31, GameController.Instance.CurrentLevel);
                Assert.False(LevelController.Instance.IsSimulated);
                var afterTimeout = app.IncrementLevelPlaytime("main", 31, 0);
                // Playtime keeps adding across the reload, rising by at least the 5.5 seconds
                // waited minus the 0.5 s margin.
                Assert.True(afterTimeout >= afterRetry + 5f, afterTimeout.ToString());

                Assert.Contains("levelText: LEVEL 31", s.Do("wait 1", "tap MainFlowView.Home"));
                // Time spent before going Home is added as well.
                Assert.True(app.IncrementLevelPlaytime("main", 31, 0) > afterTimeout);
            }
        }

        /// <summary>
        /// Stars from the ink left of 15: above two thirds 3, above one third 2, else 1. The win test leaves 13 (3 stars)
        /// and the complete-stars test 5 (1 star); a 5-unit stroke leaves 10, exactly two thirds: 2 stars.
        /// </summary>
        [Fact]
        public void StarsFollowTheInkLeft()
        {
            using (var s = new Session())
            {
                // Touch x runs from 290 to 790, the 5-unit stroke, leaving 10 ink. That is exactly
                // two thirds, not above, so the level stores 2 stars.
                s.Do("tap MainController.LoadGame", "touch 290 1100", "drag 790 1100", "release", "wait 5");
                Assert.Equal(2, AppController.Instance.GetLevelStars("main", 1));
                Assert.Equal(2, AppController.Instance.CurrentStars);
            }
        }

        [Fact]
        public void LevelLoadsAlikeUnderACommaDecimalCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // Under de-DE the comma is the decimal separator, so level 2's pipe must still
                // land at (-1.5, 4, 0) as it does under the default culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                using (var s = new Session())
                {
                    AppController.Instance.ChooseLevel(2);
                    s.Do("tap MainController.LoadGame");
                    Assert.Equal(new Vector3(-1.5f, 4, 0), Session.Live<Items.Pipe>().Single().transform.position);
                }
            }
            finally
            {
                // The original culture is restored in finally, so later tests run under it even if
                // an assertion fails.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void StrokeIsRefusedInsideADisabledZoneAndWithNoInkLeft()
        {
            using (var s = new Session())
            {
                AppController.Instance.ChooseLevel(3);
                // On level 3 this stroke starts inside a disabled zone: no line is made, the
                // simulation doesn't start and all 15 ink remains.
                s.Do("tap MainController.LoadGame", "touch 540 1560", "drag 700 1560", "drag 900 1300", "release");
                Assert.Empty(Session.Live<Line>());
                Assert.False(LevelController.Instance.IsSimulated);
                Assert.Equal(15f, DrawController.Instance.InkLeft);

                // 10 + 6 units asked, 15 given: the stroke is cut where the ink runs out.
                s.Do("touch 40 1100", "drag 1040 1100", "drag 1040 500", "release");
                Assert.Equal(0f, DrawController.Instance.InkLeft);
                // The horizontal part uses 10 ink, leaving 5 of the 6 the downward part asks for,
                // so the third point stops at y = -3.6.
                Assert.Equal(-3.6f, Session.Live<Line>().Single().lineRenderer.GetPosition(2).y, 3);
                // With no ink left, a new stroke adds no line.
                s.Do("touch 40 900", "drag 500 900", "release");
                Assert.Single(Session.Live<Line>());
            }
        }
    }
}
