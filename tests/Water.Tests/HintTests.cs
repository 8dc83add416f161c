/*
 * Drives a Session through main level 1 with scripted taps and touches to check how a hint is paid
 * for and shown. A stocked hint is spent before coins. Too few coins open the NotEnoughCoins
 * scene, whose video shows the hint without charging. A one-star finish opens the CompleteStars
 * offer. Each test builds its own Session in a using block and checks the screen text that Do
 * returns, the accumulated Output log and the live objects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Water.Tests
{
    /// <summary>Hints, the not-enough-coins popup and the complete-stars offer, in main level 1.</summary>
    public class HintTests
    {
        [Fact]
        public void HintIsPaidOnceWithCoinsAndShownAgainAfterARetry()
        {
            using (var s = new Session())
            {
                var app = AppController.Instance;
                Assert.Contains("coins: 4900", s.Do("tap MainController.LoadGame", "tap MainFlowView.Hint"));
                Assert.Contains("Tracker: player.useHint {level=1, currentTotalStar=0, hintAmountSpendCoin=100, hintOrder=1}", s.Output);
                var hint = Session.Live<Hint>().Single();
                Assert.Equal(new Vector3(2, 1, 0), hint.transform.position);

                // The box fits a stroke that lies away from the hint's origin.
                hint.SetData(new[] { new Vector2(1, 1), new Vector2(3, 1) });
                // The offset is the midpoint of (1,1) and (3,1), and the size is the stroke's 2 by
                // 0 extent with 0.1 added to each side length.
                Assert.Equal(new Vector2(2, 1), hint.boxCollider.offset);
                Assert.Equal(new Vector2(2.1f, 0.1f), hint.boxCollider.size);

                // Tapping Hint again, then retrying and tapping once more, must not charge a
                // second time. Coins stay at 4900, only one Hint object lives, and the retry
                // leaves showHintOnRetry false.
                s.Do("tap MainFlowView.Hint", "tap MainFlowView.Retry", "tap MainFlowView.Hint");
                Assert.Equal(4900, app.Coins);
                Assert.True(DrawController.Instance.IsHintShown);
                Assert.Single(Session.Live<Hint>());
                Assert.False(GameController.showHintOnRetry);
            }
        }

        [Fact]
        public void HintInStockIsSpentBeforeCoins()
        {
            using (var s = new Session())
            {
                // With one hint in stock, the stock drops to 0, coins keep the 5000 start and no
                // useHint event is logged.
                AppController.Instance.AddHints(1, "test");
                s.Do("tap MainController.LoadGame", "tap MainFlowView.Hint");
                Assert.Equal(0, AppController.Instance.Hints);
                Assert.Equal(5000, AppController.Instance.Coins);
                Assert.DoesNotContain("player.useHint", s.Output);
                Assert.Single(Session.Live<Hint>());
            }
        }

        [Fact]
        public void TooFewCoinsOffersTheShopOrAVideoThatShowsTheHint()
        {
            using (var s = new Session())
            {
                // Coins go from 5000 to 50, below the 100 a hint costs, so tapping Hint opens
                // NotEnoughCoins instead of showing the hint.
                AppController.Instance.AddCoins(-4950, "test");
                Assert.Contains("NotEnoughCoins", s.Do("tap MainController.LoadGame", "tap MainFlowView.Hint"));
                Assert.DoesNotContain("NotEnoughCoins", s.Do("tap NotEnoughCoinsController.Back"));
                Assert.Empty(Session.Live<Hint>());

                Assert.Contains("Shop", s.Do("tap MainFlowView.Hint", "tap NotEnoughCoinsController.GotoShop"));
                s.Do("tap ShopController.Back");
                // Leaving the shop returns to the popup: NotEnoughCoins is still loaded on top of
                // Main and Game.
                Assert.Equal(new[] { "Main", "Game", "NotEnoughCoins" }, Host.LoadedScenes);

                // The video path closes the popup and shows the hint. Coins stay at 50, and no
                // useHint event is logged because nothing was paid.
                Assert.DoesNotContain("NotEnoughCoins", s.Do("tap NotEnoughCoinsController.WatchVideo"));
                Assert.True(DrawController.Instance.IsHintShown);
                Assert.Single(Session.Live<Hint>());
                Assert.Equal(50, AppController.Instance.Coins);
                Assert.DoesNotContain("player.useHint", s.Output);
            }
        }

        /// <summary>A 10-unit stroke leaves a third of the ink: 1 star, and the offer of all 3 for a video.</summary>
        [Theory]
        [InlineData("WatchVideo", 3)]
        [InlineData("Back", 1)]
        public void CompleteStarsOfferRecordsThreeStarsAfterTheVideo(string button, int stars)
        {
            using (var s = new Session())
            {
                // Touch x runs from 40 to 1040, the 10-unit stroke the summary describes, leaving
                // 5 of 15 ink; the 5-second wait lets the level finish with 1 star stored.
                var screen = s.Do("tap MainController.LoadGame", "touch 40 1100", "drag 1040 1100", "release", "wait 5");
                Assert.Contains("CompleteStars", screen);
                Assert.Equal(1, AppController.Instance.GetLevelStars("main", 1));

                // Both buttons close the offer; WatchVideo raises the stored and current stars to
                // 3, while Back keeps the 1 already recorded.
                Assert.DoesNotContain("CompleteStars", s.Do("tap CompleteStarsController." + button));
                Assert.Equal(stars, AppController.Instance.GetLevelStars("main", 1));
                Assert.Equal(stars, AppController.Instance.CurrentStars);
            }
        }
    }
}
