/*
 * Tests the free prize offered after a win. A stored cycle of 18 prize types, read in order from a
 * stored index, chooses the spin wheel, the gacha ball or a time-limited cosmetic. Force
 * overwrites that cycle so a test gets a known prize. The tests then check the coins and hints
 * each prize scene grants, the icon trackers it sets and how the cycle repeats.
 */
using System.Linq;
using Five;
using UnityEngine;
using Xunit;
using Prize = Water.AppController.FreePrizeType;

namespace Water.Tests
{
    public class PrizeTests
    {
        /// <summary>Makes every draw of the stored cycle the given prize.</summary>
        internal static void Force(Prize prize)
        {
            // Stores 18 copies of the prize's integer value, comma-separated, and resets the index
            // to 0, so every following draw returns that prize.
            SecurePrefs.SetString(AppController.FreePrizeCyclePrefsKey, string.Join(",", Enumerable.Repeat((int)prize, 18)));
            SecurePrefs.SetInt(AppController.FreePrizeCycleIndexPrefsKey, 0);
        }

        /// <summary>
        /// The same 2-unit stroke under level 1's pipe as in PlayTests, with enough wait to reach
        /// the win.
        /// </summary>
        private static readonly string[] Win = { "tap MainController.LoadGame", "touch 400 1100", "drag 600 1100", "release", "wait 4" };

        [Fact]
        public void AfterAWinTheWheelGrantsTheSliceItsFinalAnglePointsAt()
        {
            // GachaController's slices, from index 0.
            int[] coins = { 0, 150, 50, 0, 250, 100, 25 }, hints = { 1, 0, 0, 3, 0, 0, 0 };
            using (var s = new Session())
            {
                var app = AppController.Instance;
                Force(Prize.Gacha);
                Assert.Contains("scenes: Main, Game, Gacha", s.Do(Win));
                Assert.Equal(1, SecurePrefs.GetLong(AppController.TkSpinWheelIcon));
                for (var spin = 0; spin < 3; spin++)
                {
                    // Every spin after the first needs SpinAgain before Spin.
                    if (spin > 0) s.Do("tap GachaController.SpinAgain", "wait 1");
                    long before = app.Coins, hintsBefore = app.Hints;
                    s.Do("tap GachaController.Spin", "wait 3");
                    // The wheel turns clockwise: the angle it has turned from zero picks the slice, counted from the end.
                    var turned = Mathf.RoundToInt(360 - Session.Live<GachaController>().Last().wheel.eulerAngles.z) % 360;
                    // For example, a final z of 300 gives turned = 60 and 60 * 7 / 360 = 1 by
                    // integer division, so the slice is 5 and grants 100 coins; turned = 0 gives
                    // slice 6.
                    var slice = 6 - turned * 7 / 360;
                    Assert.Equal(before + coins[slice], app.Coins);
                    Assert.Equal(hintsBefore + hints[slice], app.Hints);
                }

                Assert.Contains("scenes: Main, Game\n", s.Do("tap GachaController.Skip"));
            }
        }

        [Fact]
        public void TheBallGrantsOneOfItsRewardsAndDoubleUpGrantsItAgain()
        {
            using (var s = new Session())
            {
                var app = AppController.Instance;
                // The remote variable double_up set to 1 makes the DoubleUp button appear after
                // the ball opens.
                RemoteVars.Add("ads", "double_up", 1);
                Force(Prize.GachaBall);
                Assert.Contains("scenes: Main, Game, GachaBall", s.Do(Win));
                s.Do("tap GachaBallController.GetGacha", "wait 4");
                // Hints start at 0 and coins at 5000, so the deltas must match exactly one of the
                // ball's rewards, coins or hints but not both.
                long coins = app.Coins - 5000, hints = app.Hints;
                Assert.Contains(coins + "/" + hints, new[] { "25/0", "50/0", "100/0", "150/0", "250/0", "0/1", "0/3" });
                Assert.True(Session.Live<GachaBallController>().Last().buttonDoubleUp.gameObject.activeSelf);

                s.Do("tap GachaBallController.RollAgain", "wait 1");
                // Tapping RollAgain here grants the same reward a second time: coins reach 5000
                // plus twice the first amount, or hints reach twice theirs.
                if (coins > 0) Assert.Equal(5000 + 2 * coins, app.Coins);
                else Assert.Equal(2 * hints, app.Hints);
                Assert.True(Session.Live<GachaBallController>().Last().buttonRollAgain.gameObject.activeSelf);
                Assert.Contains("scenes: Main, Game\n", s.Do("tap GachaBallController.Skip"));
            }
        }

        [Fact]
        public void ACosmeticPrizeLendsAnUnownedItemAtTheMinPriceForTheDurationThenFallsBackToTheWheel()
        {
            using (var s = new Session())
            {
                // The remote minimum glass price is set to 3000. The two forced draws then lend
                // glass-3 and glass-4, while glass-2 stays unowned.
                RemoteVars.Add("ads", "free_prize_glass_min_price", 3000);
                s.Do("tap MainController.LoadGame");
                for (var draw = 0; draw < 2; draw++)
                {
                    Force(Prize.CosmeticGlass);
                    // The cycle is forced again before each draw, Gacha is called on the view
                    // directly, and OK closes the announcement.
                    GameController.Instance.View.Gacha();
                    s.Do("popup Ok");
                }

                foreach (var id in new[] { "glass-3", "glass-4" })
                {
                    Assert.Contains("You unlocked " + id + " for 24 hours!", s.Output);
                    Assert.True(Cosmetics.HasItem(Cosmetics.Type.Glass, id));
                    // Each loan has between 24 hours minus 5 seconds and 24 hours left.
                    Assert.InRange(Cosmetics.GetUnlockLimitedDuration(Cosmetics.Type.Glass, id), 24 * 3600 - 5, 24 * 3600);
                }

                Assert.False(Cosmetics.HasItem(Cosmetics.Type.Glass, "glass-2"));
                Assert.Equal(2, SecurePrefs.GetLong(AppController.TkGlassPrizeIcon));
                // A third glass draw finds nothing eligible left to lend, opens the wheel instead
                // and counts TkSpinWheelIcon.
                Force(Prize.CosmeticGlass);
                GameController.Instance.View.Gacha();
                Assert.Contains("scenes: Main, Game, Gacha", s.Do("screen"));
                Assert.Equal(1, SecurePrefs.GetLong(AppController.TkSpinWheelIcon));
            }
        }

        [Fact]
        public void TheCycleHoldsTwelveWheelsThreeBallsAndOneOfEachCosmeticAndRepeatsInOrder()
        {
            using (new Session())
            {
                // 36 draws from a fresh session make two full passes over the 18-entry cycle.
                var draws = Enumerable.Range(0, 36).Select(i => AppController.Instance.GetCurrentFreePrizeType()).ToList();
                var counts = draws.Take(18).GroupBy(p => p).ToDictionary(g => g.Key, g => g.Count());
                Assert.Equal(12, counts[Prize.Gacha]);
                Assert.Equal(3, counts[Prize.GachaBall]);
                Assert.Equal(1, counts[Prize.CosmeticWater]);
                Assert.Equal(1, counts[Prize.CosmeticGlass]);
                Assert.Equal(1, counts[Prize.CosmeticPen]);
                // 12 + 3 + 1 + 1 + 1 = 18. The second pass repeats the first in the same order,
                // and that order differs from freePrizeCycleTemplate's.
                Assert.Equal(draws.Take(18), draws.Skip(18));
                Assert.NotEqual(AppController.freePrizeCycleTemplate, draws.Take(18));
            }
        }
    }
}
