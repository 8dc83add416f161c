/*
 * Checks the chapter and level select screens against stored progress. Chapters after the first
 * stay locked until fixed star totals are reached, levels inside a chapter open one past the
 * highest starred level, and a worse replay never lowers a level's best stars. Tests navigate by
 * tap commands and match the dumped screen text. Tile reads a level's tile component straight from
 * the live objects, and AppController.CompleteLevel seeds progress without playing.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Water.Tests
{
    public class LevelSelectTests
    {
        /// <summary>The tile of a level in the open chapter.</summary>
        private static LevelsItem Tile(long level)
        {
            // Only active objects are searched, so tiles of a chapter not currently open are
            // skipped; First throws if no shown tile carries that level number.
            return Host.LiveObjects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<LevelsItem>())
                .First(t => t != null && t.level == level);
        }

        [Fact]
        public void AFreshPlayerSeesLockedChapterTwoAndLevelTwoOpensAfterALevelOneWin()
        {
            using (var s = new Session())
            {
                var screen = s.Do("tap MainController.ChooseLevels");
                Assert.Contains("starText: 0/93", screen);
                // Each chapter shows its stars out of 30; locked chapters also show the stars they
                // need (24, 48, 72) and a LOCKED label, while chapter 1 shows neither.
                Assert.Contains("levelText: 1-31\n  levelText: 1-10\n  starText: 0/30\n  levelText: 11-20\n  starText: 0/30\n  starNeededText: 24\n  locked: LOCKED\n"
                    + "  levelText: 21-30\n  starText: 0/30\n  starNeededText: 48\n  locked: LOCKED\n  levelText: 31-40\n  starText: 0/30\n  starNeededText: 72\n  locked: LOCKED", screen);

                // Chapter 2 is still locked, so the tap only raises a popup naming the 24 stars
                // needed.
                s.Do("tap LevelsCategoryItem.OnClick 2");
                Assert.Contains("Popup: Locked: Collect 24 stars to unlock more levels.", s.Output);
                screen = s.Do("popup Ok", "tap LevelsCategoryItem.OnClick 1");
                Assert.Contains("levelText: LEVEL 1-10", screen);
                // Inside chapter 1 only level 1 is open; level 2 shows LOCKED until level 1 is
                // won.
                Assert.Contains("levelText: 1\n  levelText: 2\n  locked: LOCKED", screen);
                s.Do("tap LevelsItem.OnClick 2");
                Assert.Contains("Popup: Locked: Complete previous levels to unlock.", s.Output);
                // After OK the level list stays open, so the chapter list text is absent until
                // BackToChapter.
                Assert.DoesNotContain("levelText: 1-10", s.Do("popup Ok"));
                Assert.Contains("levelText: 11-20", s.Do("tap LevelsController.BackToChapter"));
                Assert.Contains("scenes: Main\n", s.Do("tap LevelsController.Home"));

                // The 2-unit stroke wins level 1 with 3 stars; TakePrize is called after each win
                // before navigating further.
                s.Do("tap MainController.LoadGame", "touch 400 1100", "drag 500 1100", "drag 600 1100", "release", "wait 3");
                s.TakePrize();

                // A worse replay from its tile (a 10-unit stroke: 1 star) keeps the 3 stars.
                s.Do("tap MainFlowView.Home", "tap MainController.ChooseLevels", "tap LevelsCategoryItem.OnClick 1", "tap LevelsItem.OnClick 1");
                s.Do("touch 40 1100", "drag 1040 1100", "release", "wait 5", "tap CompleteStarsController.Back");
                // The replay scores 1 star (totalStar=1), yet the star texts below still count 3,
                // so the stored best is kept.
                Assert.Contains("player.successLevel {level=1, currentTotalStar=3, totalStar=1", s.Output);
                s.TakePrize();
                s.Do("tap MainFlowView.Home", "tap MainController.ChooseLevels");
                Assert.Contains("starText: 3/93", s.Do("screen"));
                screen = s.Do("tap LevelsCategoryItem.OnClick 1");
                Assert.Contains("levelStarText: 3/30", screen);
                Assert.Contains("levelCompletedText: 1/10", screen);
                // Winning level 1 marks it COMPLETED and opens level 2, while level 3 stays
                // locked.
                Assert.Contains("check: COMPLETED\n  levelText: 1\n  levelText: 2\n  levelText: 3\n  locked: LOCKED", screen);
                // All three star images of tile 1 use the active sprite, matching its 3 stored
                // stars.
                Assert.Equal(new[] { true, true, true }, Tile(1).starImages.Select(i => i.sprite == Tile(1).starActive));
                // A won level's tile shows its saved custom preview instead of the bundled
                // thumbnail; level 2, never won, keeps the bundled texture.
                Assert.True(AppController.Instance.HasCustomLevelPreview(1, "thumbs_"));
                Assert.NotSame(Resources.Load<Texture2D>(AppController.ThumbnailPath + "level_1"), Tile(1).previewImage.texture);
                Assert.Same(Resources.Load<Texture2D>(AppController.ThumbnailPath + "level_2"), Tile(2).previewImage.texture);

                screen = s.Do("tap LevelsItem.OnClick 2");
                Assert.Contains("scenes: Main, Game", screen);
                Assert.Contains("levelText: LEVEL 2", screen);
            }
        }

        [Fact]
        public void TwentyFourStarsOpenChapterTwoWhoseFirstLevelPlays()
        {
            using (var s = new Session())
            {
                // Eight levels at 3 stars give exactly the 24 needed, so chapter 2 is listed with
                // no LOCKED line.
                for (var level = 1; level <= 8; level++) AppController.Instance.CompleteLevel(level, 3, 1);
                var screen = s.Do("tap MainController.ChooseLevels");
                Assert.Contains("starText: 24/93", screen);
                Assert.Contains("levelText: 11-20\n  starText: 0/30\n  levelText: 21-30", screen);

                screen = s.Do("tap LevelsCategoryItem.OnClick 2");
                Assert.Contains("levelText: LEVEL 11-20", screen);
                Assert.Contains("levelText: 11\n  levelText: 12\n  locked: LOCKED", screen);
                screen = s.Do("tap LevelsItem.OnClick 11");
                Assert.Contains("scenes: Main, Game", screen);
                Assert.Contains("levelText: LEVEL 11", screen);
            }
        }

        [Fact]
        public void ALevelOpensUpToOnePastTheHighestStarredOfItsChapter()
        {
            using (var s = new Session())
            {
                var app = AppController.Instance;
                // Levels 1 and 3 have stars, so 2 and 4 open. Level 5 was completed with 0 stars,
                // which doesn't count, so with 3 as the highest starred level, 5 stays locked.
                app.CompleteLevel(1, 3, 1);
                app.CompleteLevel(3, 3, 1);
                app.CompleteLevel(5, 0, 1);
                Assert.True(app.IsLevelUnlocked(2));
                Assert.True(app.IsLevelUnlocked(4));
                Assert.False(app.IsLevelUnlocked(5));

                for (var level = 6; level <= 10; level++) app.CompleteLevel(level, 3, 1);
                // Levels 1, 3 and 6 to 10 at 3 stars each give 7 × 3 = 21, below 24, so chapter 2
                // and level 11 stay closed.
                Assert.Equal(21, app.CurrentStars);
                Assert.False(app.IsChapterUnlocked(2));
                Assert.False(app.IsLevelUnlocked(11));
                // Level 2 adds 3 stars for a total of 24, which opens chapter 2 and its first
                // level 11; 12 stays closed because nothing in chapter 2 is starred yet.
                app.CompleteLevel(2, 3, 1);
                Assert.True(app.IsLevelUnlocked(11));
                Assert.False(app.IsLevelUnlocked(12));
            }
        }
    }
}
