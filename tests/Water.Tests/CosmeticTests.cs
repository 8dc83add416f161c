/*
 * Checks the cosmetics shop through a scripted Session. Rows for water, glasses and pencils are
 * read from the screen text as LOCKED, UNLOCKED or EQUIPPED. Buying or choosing an item is then
 * checked against coins, the tracker log and the colours and sprites applied to the menu glass,
 * the level glass, the water output and drawn strokes. The tests also check what survives a
 * restart. The last test runs in real time, because a timed unlock's countdown reads the system
 * clock.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Water.Items;
using Xunit;

namespace Water.Tests
{
    public class CosmeticTests
    {
        /// <summary>The states the rows of one type show, in catalogue order.</summary>
        private static string States(string screen, string type)
        {
            return string.Join(" ", Regex.Matches(screen, type + " state: (\\w+)").Select(m => m.Groups[1].Value));
        }

        private static Glass LevelGlass()
        {
            return Host.LiveObjects.Select(o => o.GetComponent<Glass>()).First(g => g != null && g != MainController.Instance.glass);
        }

        [Fact]
        public void BuyingEquipsAndThemesTheWaterTheGlassesAndTheStrokesAndIsKept()
        {
            using (var s = new Session())
            {
                var screen = s.Do("tap MainController.GotoCosmetic");
                // A fresh player owns only the first item of each type, and it is equipped.
                Assert.Equal("EQUIPPED LOCKED LOCKED LOCKED", States(screen, "water"));
                Assert.Equal("EQUIPPED LOCKED LOCKED LOCKED", States(screen, "glass"));
                Assert.Equal("EQUIPPED LOCKED LOCKED LOCKED", States(screen, "pencil"));
                // The price text sits just before the state line of its row, so this ties the
                // price of 2000 to a locked glass row.
                Assert.Contains("textPrice: 2000\n  glass state: LOCKED", screen);

                // Buying glass-2 for 2000 plus the other two items leaves 1000 of the 5000
                // starting coins. Each purchase equips its item, and the item it replaces becomes
                // UNLOCKED.
                screen = s.Do("tap CosmeticGlassItem.OnClick glass-2", "tap CosmeticWaterItem.OnClick water-3", "tap CosmeticPencilItem.OnClick pencil-2");
                Assert.Contains("coins: 1000", screen);
                Assert.Contains("Tracker: player.unlockCosmetic {level=1, currentTotalStar=0, cosmeticName=glass2, cosmeticType=glass, cosmeticSpendCoin=2000", s.Output);
                Assert.Equal("UNLOCKED EQUIPPED LOCKED LOCKED", States(screen, "glass"));
                Assert.Equal("UNLOCKED LOCKED EQUIPPED LOCKED", States(screen, "water"));
                Assert.Equal("UNLOCKED EQUIPPED LOCKED LOCKED", States(screen, "pencil"));
                Assert.Equal(Cosmetics.GetWater("water-3").color, WaterCamera.Instance.output.color);
                Assert.Equal("Cosmetics/Glasses/glass-2", MainController.Instance.glass.glass.sprite.name);
                Assert.Equal(Cosmetics.GetGlass("glass-2").color, MainController.Instance.glass.glass.color);

                // Choosing an item already owned equips it at no cost, so coins stay at 1000.
                screen = s.Do("tap CosmeticWaterItem.OnClick water-1");
                Assert.Equal("EQUIPPED LOCKED UNLOCKED LOCKED", States(screen, "water"));
                Assert.Equal(1000, AppController.Instance.Coins);
                Assert.Contains("scenes: Main\n", s.Do("tap CosmeticController.Back"));
                Assert.Equal(Cosmetics.GetWater("water-1").color, WaterCamera.Instance.output.color);

                // After Restart the equipped glass must still be glass-2.
                s.Restart();
                Assert.Equal("Cosmetics/Glasses/glass-2", MainController.Instance.glass.glass.sprite.name);
                // The stroke is left unreleased so that its Line is still live when the ink colour
                // is read.
                s.Do("tap MainController.LoadGame", "touch 400 1100", "drag 500 1100", "drag 600 1100");
                Assert.Equal("Cosmetics/Faces/sad-2", LevelGlass().face.sprite.name);
                Assert.Equal(Cosmetics.GetGlass("glass-2").color, LevelGlass().glass.color);
                var stroke = Host.LiveObjects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Line>()).First(l => l != null);
                Assert.Equal(Cosmetics.GetPencil("pencil-2").inkColor, stroke.lineRenderer.startColor);
                s.Do("release", "tap MainFlowView.Home");
                screen = s.Do("tap MainController.GotoCosmetic");
                // Back in the shop after playing, coins and the owned and equipped items are
                // unchanged.
                Assert.Contains("coins: 1000", screen);
                Assert.Equal("UNLOCKED EQUIPPED LOCKED LOCKED", States(screen, "glass"));
                Assert.Equal("EQUIPPED LOCKED UNLOCKED LOCKED", States(screen, "water"));
            }
        }

        [Fact]
        public void TooFewCoinsOpenTheShopAndTheExactPriceBuys()
        {
            using (var s = new Session())
            {
                // One coin short: 5000 - 1 = 4999. The buy below at exactly 5000 coins brings the
                // balance to 0, so glass-4 costs 5000.
                AppController.Instance.AddCoins(-1, "test");
                var screen = s.Do("tap MainController.GotoCosmetic", "tap CosmeticGlassItem.OnClick glass-4");
                // Too few coins opens the Shop on top of the Cosmetic screen, buys nothing and
                // logs no unlock.
                Assert.Contains("scenes: Main, Cosmetic, Shop", screen);
                Assert.Equal("EQUIPPED LOCKED LOCKED LOCKED", States(screen, "glass"));
                Assert.Equal(4999, AppController.Instance.Coins);
                Assert.DoesNotContain("player.unlockCosmetic", s.Output);

                AppController.Instance.AddCoins(1, "test");
                screen = s.Do("tap ShopController.Back", "tap CosmeticGlassItem.OnClick glass-4");
                Assert.Equal("UNLOCKED LOCKED LOCKED EQUIPPED", States(screen, "glass"));
                Assert.Equal(0, AppController.Instance.Coins);
            }
        }

        [Fact]
        public void ATimedUnlockCountsDownThenLocksAgainAndTheFreeItemIsEquipped()
        {
            using (var s = new Session())
            {
                // Real time is needed: the row's countdown reads DateTime.UtcNow in whole seconds, so start just past a second.
                Thread.Sleep(1000 - DateTime.UtcNow.Millisecond);
                // Unlocks glass-3 with a limit of 1, which its row then shows as a 1s countdown.
                Cosmetics.UnlockItemLimited(Cosmetics.Type.Glass, "glass-3", 1);
                var screen = s.Do("tap MainController.GotoCosmetic", "tap CosmeticGlassItem.OnClick glass-3");
                Assert.Equal("UNLOCKED LOCKED EQUIPPED LOCKED", States(screen, "glass"));
                Assert.Contains("panelTimerText: 1s", screen);
                Assert.Equal("Cosmetics/Glasses/glass-3", MainController.Instance.glass.glass.sprite.name);

                // Each pass sleeps 100 ms of real time so the clock can move, then advances the
                // session by 0.02 s so the screen is drawn again. The 3000 ms cap ends the loop if
                // the timer never goes away.
                var clock = Stopwatch.StartNew();
                while (screen.Contains("panelTimerText") && clock.ElapsedMilliseconds < 3000)
                {
                    Thread.Sleep(100);
                    screen = s.Do("wait 0.02");
                }

                // Once the time runs out, glass-3 is locked and no longer owned, and the free
                // glass-1 is equipped in its place.
                Assert.Equal("EQUIPPED LOCKED LOCKED LOCKED", States(screen, "glass"));
                Assert.Equal("Cosmetics/Glasses/glass-1", MainController.Instance.glass.glass.sprite.name);
                Assert.False(Cosmetics.HasItem(Cosmetics.Type.Glass, "glass-3"));
            }
        }
    }
}
