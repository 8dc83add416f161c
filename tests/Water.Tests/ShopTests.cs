/*
 * Checks the shop. Tapping a product alone grants nothing; coins and items arrive only through
 * IAPManager.ValidateReceipt. AppController holds a new amount at once, while the coin panel
 * counts up to it over about a second. Id builds a product id from the application identifier and
 * the product name.
 */
using Five;
using UnityEngine;
using Xunit;

namespace Water.Tests
{
    public class ShopTests
    {
        private static string Id(string product) { return Application.identifier + "." + product; }

        [Fact]
        public void APurchaseGrantsNothingUntilItsReceiptIsValidated()
        {
            using (var s = new Session())
            {
                var screen = s.Do("tap MainController.GotoShop");
                Assert.Contains("scenes: Main, Shop", screen);
                // Opening the shop counts TkOpenStore, and the listed coin packs show their
                // amounts.
                Assert.Equal(1, SecurePrefs.GetLong(AppController.TkOpenStore));
                Assert.Contains("coins.2: 5000", screen);
                Assert.Contains("coins.4: 24000", screen);

                // The tap only logs the store's unpaid answer; coins stay at 5000.
                s.Do("tap IAPItem.OnClick coins.2");
                Assert.Contains("IAP: " + Id("coins.2") + ": the store stand-in answers unpaid", s.Output);
                Assert.Equal(5000, AppController.Instance.Coins);

                // Validating coins.2 adds 5000 to AppController at once, while the panel still
                // shows 5000 with 5000 pending in valueToBeAdded until the one-second wait drains
                // it.
                IAPManager.Instance.ValidateReceipt(Id("coins.2"));
                Assert.Equal(10000, AppController.Instance.Coins);
                Assert.Equal(5000, PanelCoins.Instance.valueToBeAdded);
                Assert.Contains("coins: 5000", s.Do("screen"));
                Assert.Contains("coins: 10000", s.Do("wait 1"));
                Assert.Equal(0, PanelCoins.Instance.valueToBeAdded);

                Assert.Contains("scenes: Main\n", s.Do("tap ShopController.Back"));
            }
        }

        [Fact]
        public void TheBundleGrantsOnceRemovesAdsAndHidesItsButton()
        {
            using (var s = new Session())
            {
                s.Do("tap MainController.GotoShop");
                // The bundle brings coins from 5000 to 8000, sets hints to 15 and turns on
                // remove-ads; its shop button is then hidden, so the tap is refused.
                IAPManager.Instance.ValidateReceipt(Id("bundle.1"));
                s.Do("wait 1");
                Assert.Equal(8000, AppController.Instance.Coins);
                Assert.Equal(15, AppController.Instance.Hints);
                Assert.True(Albeza.AlbezaController.Instance.HasRemoveAds);
                Assert.StartsWith("IAPItem.OnClick: its button is hidden", s.Do("tap IAPItem.OnClick bundle.1"));

                // A second validation of the bundle grants nothing more.
                IAPManager.Instance.ValidateReceipt(Id("bundle.1"));
                Assert.Equal(8000, AppController.Instance.Coins);
                Assert.Equal(15, AppController.Instance.Hints);
            }
        }

        [Fact]
        public void TheVideoRewardFliesToThePanelAndIsKept()
        {
            using (var s = new Session())
            {
                // The video adds 100 coins at once, but the panel shows them only after OK and the
                // one-second count; the watch is counted in TkStoreVideoWatch.
                s.Do("tap MainController.GotoShop", "tap ShopController.WatchVideo");
                Assert.Contains("You received 100 coins!", s.Output);
                Assert.Equal(5100, AppController.Instance.Coins);
                Assert.Contains("coins: 5000", s.Do("popup Ok"));
                Assert.Contains("coins: 5100", s.Do("wait 1"));
                Assert.Equal(1, SecurePrefs.GetLong(AppController.TkStoreVideoWatch));

                // After Restart the panel still shows 5100, so the reward was stored.
                s.Restart();
                Assert.Contains("coins: 5100", s.Do("screen"));
            }
        }
    }
}
