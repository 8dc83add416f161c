/*
 * Central controller that keeps the player's progress, currencies and analytics counters in
 * SecurePrefs, decides which levels and chapters are open, and loads level data, thumbnails and
 * flow objects from Resources. OnSecurePrefsInitialized has to run once SecurePrefs is ready,
 * because it seeds the starting coins, the player class and the RemoteVars values that many
 * members here read later. Start subscribes handlers that fill analytics payloads and user
 * properties from the same counters that AddCoins, AddHints, OpenShop and ShowRewardedAd update.
 * Purchases arrive through OnReceiptValidated, and other methods open the shop, gacha and settings
 * as additive scenes. Free prizes come from random picks or from a shuffled cycle saved in prefs,
 * depending on a remote mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using Facebook.Unity;
using Five;
using Albeza;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using File = System.IO.File;
using Path = System.IO.Path;

namespace Water
{
    /// <summary>
    /// Game-wide controller reached through the Singleton base, so every member works on one shared
    /// set of prefs, remote values and the cached level count.
    /// </summary>
    public class AppController : Singleton<AppController>
    {
        /// <summary>
        /// The int value of each member is what the free prize cycle string stores (Gacha 0,
        /// GachaBall 1, CosmeticWater 2, CosmeticGlass 3, CosmeticPen 4), so reordering or
        /// inserting members changes how saved cycles decode.
        /// </summary>
        public enum FreePrizeType {  Gacha, GachaBall, CosmeticWater, CosmeticGlass, CosmeticPen}
        
        /// <summary>
        /// Resource folder prefixes. LoadLevel and GetLevelCount append a level class to the levels
        /// prefix with Path.Combine, for example "Levels/" plus "main".
        /// </summary>
        public const string ResourcesLevelsPath = "Levels/";
        public const string ResourcesViewsPath = "Views/";
        public const string ResourcesItemsPath = "Items/";
        public const string ResourcesCosmeticsGlassPath = "Cosmetics/Glasses/";
        public const string ResourcesCosmeticsFacePath = "Cosmetics/Faces/";
        public const string ResourcesCosmeticsPencilPath = "Cosmetics/Pencils/";
        /// <summary>
        /// Joined to the file name by plain concatenation in GetLevelPreview, so the trailing slash
        /// is needed.
        /// </summary>
        public const string ThumbnailPath = "Levels/main/Thumbs/";

        /// <summary>
        /// Serves both as the SecurePrefs flag that guards the one-time bundle grant and as the key
        /// HasBoughtBundle1 reads.
        /// </summary>
        public const string IAPBundle1Bought = "iap_bundle_1";

        /// <summary>
        /// Prefix of PNG files in the persistent data folder, so level 12 uses "thumbs_12.png".
        /// </summary>
        public const string DefaultThumbnailPrefix = "thumbs_";

        /// <summary>
        /// Holds one of "class_a" to "class_e", picked at random on first init and reported as the
        /// user's segment class.
        /// </summary>
        public const string PlayerClassPrefsKey = "player_class";
        public const string RatePrefsKey = "rate";
        public const string RateCounterPrefsKey = "rate_counter";
        /// <summary>
        /// Key in CloudPrefs under which the whole serialized SecurePrefs blob is saved and loaded.
        /// </summary>
        public const string CloudDataPrefsKey = "data";
        /// <summary>
        /// The cycle is stored as comma-separated enum ints, and the index key holds the position
        /// of the next prize to hand out.
        /// </summary>
        public const string FreePrizeCyclePrefsKey = "free_prize_cycle";
        public const string FreePrizeCycleIndexPrefsKey = "free_prize_cycle_index";
        public const string TutorialStarsPrefsKey = "tutorial_stars";
        public const string TutorialChallengesPrefsKey = "tutorial_challenges";
        /// <summary>
        /// With 10 levels per chapter and 24 stars per chapter, chapter 3 (levels 21 to 30) opens
        /// at 48 total stars.
        /// </summary>
        public const int LevelsPerChapter = 10;
        public const int StarsNeededEachChapter = 24;

        /// <summary>
        /// The shuffle source for each new free prize cycle: 18 entries, 12 Gacha, 3 GachaBall and
        /// one of each cosmetic. Changing the counts changes how often each prize comes up.
        /// </summary>
        public static FreePrizeType[] freePrizeCycleTemplate = new[]
        {
           FreePrizeType.Gacha, FreePrizeType.Gacha, FreePrizeType.Gacha, FreePrizeType.Gacha, FreePrizeType.Gacha,
            FreePrizeType.Gacha, FreePrizeType.Gacha, FreePrizeType.Gacha, FreePrizeType.Gacha, FreePrizeType.Gacha,
            FreePrizeType.Gacha, FreePrizeType.Gacha, FreePrizeType.GachaBall, FreePrizeType.GachaBall, FreePrizeType.GachaBall,
            FreePrizeType.CosmeticWater, FreePrizeType.CosmeticGlass, FreePrizeType.CosmeticPen
        };

       

        #region Albeza Tracker Constants

        /// <summary>
        /// Each constant is used as a SecurePrefs key for a running counter, which the
        /// user-properties handler in Start reads back when it fills analytics properties.
        /// </summary>
        public const string TkCoinSpend = "tracker_coin_spend";
        public const string TkCoinFromIAP = "tracker_coin_from_iap";
        public const string TkCoinFromSpin = "tracker_coin_from_spin";
        public const string TkCoinFromVideoStore = "tracker_coin_from_video_store";
        public const string TkHintUsage = "tracker_hint_usage";
        public const string TkHintFromIAP = "tracker_hint_from_iap";
        public const string TkHintFromSpin = "tracker_hint_from_spin";
        public const string TkClickNoAds = "tracker_click_no_ads";
        public const string TkOpenStore = "tracker_open_store";
        public const string TkSpinWheelIcon = "tracker_spinwheel_icon";
        public const string TkSpinWheelPush = "tracker_spinwheel_push";
        public const string TkSpinWheelWatch = "tracker_spinwheel_watch";
        public const string TkSpinWheelAgainPush = "tracker_spinwheel_again_push";
        public const string TkSpinWheelAgainWatch = "tracker_spinwheel_again_watch";
        public const string TkGachaIcon = "tracker_gacha_icon";
        public const string TkGachaPush = "tracker_gacha_push";
        public const string TkGachaWatch = "tracker_gacha_watch";
        public const string TkGachaAgainPush = "tracker_gacha_again_push";
        public const string TkGachaAgainWatch = "tracker_gacha_again_watch";
        public const string TkCollectStarIcon = "tracker_collect_star_icon";
        public const string TkCollectStarPush = "tracker_collect_star_push";
        public const string TkCollectStarWatch = "tracker_collect_star_watch";
        public const string TkWaterPrizeIcon = "tracker_water_prize_icon";
        public const string TkWaterPrizePush = "tracker_water_prize_push";
        public const string TkWaterPrizeWatch = "tracker_water_prize_watch";
        public const string TkGlassPrizeIcon = "tracker_glass_prize_icon";
        public const string TkGlassPrizePush = "tracker_glass_prize_push";
        public const string TkGlassPrizeWatch = "tracker_glass_prize_watch";
        public const string TkPencilPrizeIcon = "tracker_pencil_prize_icon";
        public const string TkPencilPrizePush = "tracker_pencil_prize_push";
        public const string TkPencilPrizeWatch = "tracker_pencil_prize_watch";
        public const string TkStoreVideoIcon = "tracker_store_video_icon";
        public const string TkStoreVideoPush = "tracker_store_video_push";
        public const string TkStoreVideoWatch = "tracker_store_video_watch";
        public const string TkHomePush = "tracker_home_push";
        public const string TkCollectionPush = "tracker_collection_push";
        #endregion

        /// <summary>
        /// Playtime arrives in seconds and is sent in minutes, so 90 seconds becomes 1.5 after
        /// Tracker.Decimal.
        /// </summary>
        public static Dictionary<string, object> PayloadLevel(int totalStar, double playtimeToSuccess)
        {
            return new Dictionary<string, object>
            {
                {"totalStar", totalStar},
                {"playtimeToSuccess", Tracker.Decimal(playtimeToSuccess / 60)}
            };
        }

        /// <summary>
        /// Like the other payload builders that add an order field, it takes that value from
        /// Tracker.AddOrder under the same name as its payload key.
        /// </summary>
        public static Dictionary<string, object> PayloadRetryLevel()
        {
            return new Dictionary<string, object>
            {
                {"retryOrder", Tracker.AddOrder("retryOrder", 1)}
            };
        }

        /// <summary>
        /// Sent with a fail event: the level that failed plus a failure order value.
        /// </summary>
        public static Dictionary<string, object> PayloadFail(long levelFail)
        {
            return new Dictionary<string, object>
            {
                {"levelFail", levelFail},
                {"failOrder", Tracker.AddOrder("failOrder", 1)}
            };
        }

        /// <summary>
        /// The coin cost of the hint goes with an order value from Tracker.AddOrder.
        /// </summary>
        public static Dictionary<string, object> PayloadHint(int hintAmountSpendCoin)
        {
            return new Dictionary<string, object>
            {
                {"hintAmountSpendCoin", hintAmountSpendCoin},
                {"hintOrder", Tracker.AddOrder("hintOrder", 1)}
            };
        }

        public static Dictionary<string, object> PayloadChallengeLevel(long levelChallenge)
        {
            return new Dictionary<string, object>
            {
                {"levelChallenge", levelChallenge}
            };
        }

        /// <summary>
        /// Cosmetic purchase payload: item name, type and coin price, plus a purchase order value.
        /// </summary>
        public static Dictionary<string, object> PayloadCosmetic(string name, string type, int price)
        {
            return new Dictionary<string, object>
            {
                {"cosmeticName", name},
                {"cosmeticType", type},
                {"cosmeticSpendCoin", price},
                {"cosmeticOrder", Tracker.AddOrder("cosmeticOrder", 1)}
            };
        }

        /// <summary>
        /// CompleteLevel passes level + 1 here, so the payload names the level that just became
        /// reachable.
        /// </summary>
        public static Dictionary<string, object> PayloadUnlockLevel(long levelUnlock)
        {
            return new Dictionary<string, object>
            {
                {"levelUnlock", levelUnlock}
            };
        }

        /// <summary>
        /// Formats a duration for display. Over 60 seconds it gives zero-padded "hh:mm:ss", so 3725
        /// becomes "01:02:05". At 60 seconds or less it gives a plain count such as "45s".
        /// </summary>
        public static string SecondsToTimer(long seconds)
        {
            var timerBuilder = new StringBuilder();
            if (seconds > 60)
            {
                // The modulo drops whole days, so 90061 seconds (one day plus 3661) shows as
                // "01:01:01".
                var hours = seconds % 86400 / 3600;
                var minutes = seconds % 3600 / 60;
                var remainingSeconds = seconds % 60;

                if (hours < 10)
                {
                    timerBuilder.Append("0");
                }

                timerBuilder.Append(hours);
                timerBuilder.Append(":");

                if (minutes < 10)
                {
                    timerBuilder.Append("0");
                }

                timerBuilder.Append(minutes);
                timerBuilder.Append(":");

                if (remainingSeconds < 10)
                {
                    timerBuilder.Append("0");
                }

                timerBuilder.Append(remainingSeconds);
            }
            else
            {
                // Exactly 60 takes this branch and shows "60s".
                timerBuilder.Append(seconds);
                timerBuilder.Append("s");
            }

            return timerBuilder.ToString();
        }

        public int LevelCount
        {
            // Read once in Awake from the "count" asset of the main class, so it does not change
            // during the session.
            get { return levelCount; }
        }

        public int ChapterCount
        {
            // Rounded up so a partial last chapter still counts, for example 95 levels give 10
            // chapters.
            get { return Mathf.CeilToInt((float) LevelCount / LevelsPerChapter); }
        }

        public long CurrentLevel
        {
            // The level the player last chose in the main class. Reading it also writes 1 when
            // nothing is stored yet.
            get { return GetLevelCurrent("main"); }
        }

        public long CurrentStars
        {
            // Total stars across main levels. Only CompleteLevel adds to it, and only for the main
            // class.
            get { return SecurePrefs.GetLong("star"); }
        }

        public long Coins
        {
            get { return SecurePrefs.GetLong("coins"); }
        }

        public long Hints
        {
            get { return SecurePrefs.GetLong("hints"); }
        }

        public bool HasBoughtBundle1
        {
            get { return SecurePrefs.GetBool(IAPBundle1Bought); }
        }

        /// <summary>
        /// Played by OnButtonExClicked on every button press.
        /// </summary>
        public AudioClip soundClick;

        /// <summary>
        /// Time.time of the last rewarded ad that finished. Starting at 0 means interstitials are
        /// also held back during the first 60 seconds of play.
        /// </summary>
        private float lastRewardedAdWatched = 0;
        private int levelCount;

        /// <summary>
        /// base.Awake runs first so the singleton setup finishes before the level count is loaded.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            levelCount = GetLevelCount("main");
        }

        private void Start()
        {
            // Single touch input only, so extra fingers do not send more touches to the game.
            Input.multiTouchEnabled = false;
            // Purchases that pass receipt validation are credited in OnReceiptValidated.
            IAPManager.Instance.onReceiptValidated += OnReceiptValidated;

            // Forwards the "unlockLevel.N" events that CompleteLevel logs to the Facebook SDK as a
            // level-achieved app event.
            Tracker.onEventLogged += delegate(string eventId, Dictionary<string, string> payload)
            {
                if (eventId.StartsWith("unlockLevel"))
                {
                    // "unlockLevel.12" splits into "unlockLevel" and "12", and the second token is
                    // sent as the level.
                    var tokens = eventId.Split('.');
                    if (tokens.Length >= 2)
                    {
                        var level = tokens[1];
                        FB.LogAppEvent(
                            "fb_mobile_level_achieved",
                            0f,
                            new Dictionary<string, object>()
                            {
                                { "fb_level", level }
                            }
                        );
                        
                        Debug.Log("AppEventName.AchievedLevel " + level);
                    }
                }
            };
            

            // Fills the user properties from SecurePrefs each time the tracker asks for them, so
            // they always show the stored counters as they are at that moment.
            Tracker.onUserPropertiesUpdated += delegate(Dictionary<string, string> userProperties)
            {
                userProperties["user.level"] = CurrentLevel.ToString();
				userProperties["user.coinCurrent"] = Coins.ToString();
                userProperties["user.coinSpend"] = SecurePrefs.GetLong(TkCoinSpend).ToString();
                userProperties["user.coinFromIAP"] = SecurePrefs.GetLong(TkCoinFromIAP).ToString();
                userProperties["user.coinFromSpin"] = SecurePrefs.GetLong(TkCoinFromSpin).ToString();
                userProperties["user.coinFromVideoStore"] = SecurePrefs.GetLong(TkCoinFromVideoStore).ToString();
                userProperties["user.hint"] = Hints.ToString();
                userProperties["user.hintUsage"] = SecurePrefs.GetLong(TkHintUsage).ToString();
                userProperties["user.hintFromIAP"] = SecurePrefs.GetLong(TkHintFromIAP).ToString();
                userProperties["user.hintFromSpin"] = SecurePrefs.GetLong(TkHintFromSpin).ToString();
                userProperties["user.totalStar"] = CurrentStars.ToString();
                userProperties["user.clickNoAds"] = SecurePrefs.GetLong(TkClickNoAds).ToString();
                userProperties["user.ui.openStore"] = SecurePrefs.GetLong(TkOpenStore).ToString();
                // A string rather than a counter, set once in OnSecurePrefsInitialized.
                userProperties["user.segmentClass"] = SecurePrefs.GetString(PlayerClassPrefsKey);
                userProperties["user.ui.spinwheelsVideo.icon"] = SecurePrefs.GetLong(TkSpinWheelIcon).ToString();
                userProperties["user.ui.spinwheelsVideo.pushIcon"] = SecurePrefs.GetLong(TkSpinWheelPush).ToString();
                userProperties["user.ui.spinwheelsVideo.watchVideo"] = SecurePrefs.GetLong(TkSpinWheelWatch).ToString();
                userProperties["user.ui.spinwheelsAgainVideo.pushIcon"] = SecurePrefs.GetLong(TkSpinWheelAgainPush).ToString();
                userProperties["user.ui.spinwheelsAgainVideo.watchVideo"] = SecurePrefs.GetLong(TkSpinWheelAgainWatch).ToString();
                userProperties["user.ui.gachaVideo.icon"] = SecurePrefs.GetLong(TkGachaIcon).ToString();
                userProperties["user.ui.gachaVideo.pushIcon"] = SecurePrefs.GetLong(TkGachaPush).ToString();
                userProperties["user.ui.gachaVideo.watchVideo"] = SecurePrefs.GetLong(TkGachaWatch).ToString();
                userProperties["user.ui.gachaAgainVideo.pushIcon"] = SecurePrefs.GetLong(TkGachaAgainPush).ToString();
                userProperties["user.ui.gachaAgainVideo.watchVideo"] = SecurePrefs.GetLong(TkGachaAgainWatch).ToString();
                userProperties["user.ui.collectStarVideo.icon"] = SecurePrefs.GetLong(TkCollectStarIcon).ToString();
                userProperties["user.ui.collectStarVideo.pushIcon"] = SecurePrefs.GetLong(TkCollectStarPush).ToString();
                userProperties["user.ui.collectStarVideo.watchVideo"] = SecurePrefs.GetLong(TkCollectStarWatch).ToString();
                userProperties["user.ui.pencilPrizeVideo.icon"] = SecurePrefs.GetLong(TkPencilPrizeIcon).ToString();
                userProperties["user.ui.pencilPrizeVideo.pushIcon"] = SecurePrefs.GetLong(TkPencilPrizePush).ToString();
                userProperties["user.ui.pencilPrizeVideo.watchVideo"] = SecurePrefs.GetLong(TkPencilPrizeWatch).ToString();
                userProperties["user.ui.waterPrizeVideo.icon"] = SecurePrefs.GetLong(TkWaterPrizeIcon).ToString();
                userProperties["user.ui.waterPrizeVideo.pushIcon"] = SecurePrefs.GetLong(TkWaterPrizePush).ToString();
                userProperties["user.ui.waterPrizeVideo.watchVideo"] = SecurePrefs.GetLong(TkWaterPrizeWatch).ToString();
                userProperties["user.ui.glassPrizeVideo.icon"] = SecurePrefs.GetLong(TkGlassPrizeIcon).ToString();
                userProperties["user.ui.glassPrizeVideo.pushIcon"] = SecurePrefs.GetLong(TkGlassPrizePush).ToString();
                userProperties["user.ui.glassPrizeVideo.watchVideo"] = SecurePrefs.GetLong(TkGlassPrizeWatch).ToString();
                userProperties["user.ui.storeVideo.icon"] = SecurePrefs.GetLong(TkStoreVideoIcon).ToString();
                userProperties["user.ui.storeVideo.pushIcon"] = SecurePrefs.GetLong(TkStoreVideoPush).ToString();
                userProperties["user.ui.storeVideo.watchVideo"] = SecurePrefs.GetLong(TkStoreVideoWatch).ToString();
                userProperties["user.ui.homePage"] = SecurePrefs.GetLong(TkHomePush).ToString();
                userProperties["user.ui.collectionIcon"] = SecurePrefs.GetLong(TkCollectionPush).ToString();
            };

            // Adds the current main level and the star total to every basic payload.
            Tracker.onPayloadBasicCreated += delegate(Dictionary<string, object> payload)
            {
                payload["level"] = CurrentLevel;
				payload["currentTotalStar"] = CurrentStars;
            };

            // For purchase events, adds how many coins and hints the product grants, using the
            // same product-to-RemoteVars mapping as OnReceiptValidated. Unknown products report 0
            // and 0.
            Tracker.onPayloadIAPCreated += delegate(Dictionary<string, object> payload)
            {
                object iapIdObject;
                if (payload.TryGetValue("iapID", out iapIdObject))
                {
                    var id = (string) iapIdObject;
                    // Store ids carry the application identifier as a prefix, and removing it
                    // leaves ids such as "coins.2" or "bundle.1".
                    id = id.Replace(Application.identifier + ".", string.Empty);
                    var coin = 0;
                    var hint = 0;
                    if (id.StartsWith("coins."))
                    {
                        coin = RemoteVars.Get<int>("iap", id);
                    }
                    else if (id == "bundle.1")
                    {
                        coin = RemoteVars.Get<int>("iap", id + ".coins");
                        hint = RemoteVars.Get<int>("iap", id + ".hints");
                    }

                    payload["iapCoin"] = coin;
                    payload["iapHint"] = hint;
                }
            };

            // Applied whenever remote values refresh: interstitial_mode 0 selects the counter
            // method and any other value selects the timer method.
            AlbezaController.Instance.onRemoteVarsUpdated.AddListener(delegate
            {
                var mode = RemoteVars.Get<int>("ads", "interstitial_mode");
                if (mode == 0)
                {
                    AlbezaController.Instance.interstitialMethod = AlbezaController.InterstitialMethod.Counter;
                }
                else
                {
                    AlbezaController.Instance.interstitialMethod = AlbezaController.InterstitialMethod.Timer;
                }
            });
        }

        private void Update()
        {
            // Escape (the Android back button in Unity) opens a quit confirmation. "YES" saves
            // progress before the app quits, so the latest state is kept.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                var popup = new MNPopup("Quit", "Are you sure you want to quit?");
                popup.AddAction("NO", delegate { });
                popup.AddAction("YES", delegate
                {
                    AlbezaController.Instance.SaveProgress();
                    Application.Quit();
                });
                popup.Show();
            }
            
            if(Time.frameCount % 30 == 0) System.GC.Collect();
        }

        /// <summary>
        /// Builds a full store product id, for example "coins.1" becomes the application identifier
        /// followed by ".coins.1".
        /// </summary>
        private string IapId(string id)
        {
            return Application.identifier + "." + id;
        }

        /// <summary>
        /// Needs SecurePrefs to be ready because it seeds values that are read right away. It
        /// registers the purchasable products, grants starting coins, assigns a player class and
        /// sets the remote value entries.
        /// </summary>
        public void OnSecurePrefsInitialized()
        {
            // Four consumable coin packs and one non-consumable bundle. These ids must match the
            // prefixes checked in OnReceiptValidated and in the IAP payload handler.
            AlbezaController.Instance.iapItems = new[]
            {
                new AlbezaController.IAPItem
                {
                    id = IapId("coins.1"),
                    type = AlbezaController.IAPType.Consumable
                },
                new AlbezaController.IAPItem
                {
                    id = IapId("coins.2"),
                    type = AlbezaController.IAPType.Consumable
                },
                new AlbezaController.IAPItem
                {
                    id = IapId("coins.3"),
                    type = AlbezaController.IAPType.Consumable
                },
                new AlbezaController.IAPItem
                {
                    id = IapId("coins.4"),
                    type = AlbezaController.IAPType.Consumable
                },
                new AlbezaController.IAPItem
                {
                    id = IapId("bundle.1"),
                    type = AlbezaController.IAPType.NonConsumable
                }
            };

            // Starting balance of 5000 coins, given only when no coin key exists, so it is not
            // granted again on later launches.
            if (!SecurePrefs.HasKey("coins")) SecurePrefs.AddLong("coins", 5000);

            if (!SecurePrefs.HasKey(PlayerClassPrefsKey))
            {
                // The int overload of Random.Range excludes the upper bound, so this picks 0 to 4
                // and maps each value to one of five classes.
                var randClass = Random.Range(0, 5);
                var classKey = "class_a";
                switch (randClass)
                {
                    case 0:
                        classKey = "class_a";
                        break;
                    case 1:
                        classKey = "class_b";
                        break;
                    case 2:
                        classKey = "class_c";
                        break;
                    case 3:
                        classKey = "class_d";
                        break;
                    case 4:
                        classKey = "class_e";
                        break;
                }

                SecurePrefs.SetString(PlayerClassPrefsKey, classKey);

                // A player who gets a class assigned while already past level 1 is flagged for the
                // special free prize sequence in GetCurrentFreePrizeType. The flag lives only in
                // memory.
                if (CurrentLevel > 1)
                {
                    isOldUser = 1;
                }
            }

            // Local values for every group and key that RemoteVars.Get reads in this class. For
            // example interstitial_mode 1 selects the timer method, and free_prize_duration is 24
            // hours in seconds.
            RemoteVars.Add("ads", "interstitial_mode", 1);
            RemoteVars.Add("ads", "rewarded_video", 100);
            RemoteVars.Add("ads", "free_prize_mode", 0);
            RemoteVars.Add("ads", "free_prize_duration", 24 * 3600);
            RemoteVars.Add("ads", "free_prize_water_min_price", 0);
            RemoteVars.Add("ads", "free_prize_glass_min_price", 2000);
            RemoteVars.Add("ads", "free_prize_pencil_min_price", 1000);
            RemoteVars.Add("ads", "complete_stars", 1);
            RemoteVars.Add("ads", "double_up", 0);
            RemoteVars.Add("hint", "price", 100);
            RemoteVars.Add("iap", "coins.1", 900);
            RemoteVars.Add("iap", "coins.2", 5000);
            RemoteVars.Add("iap", "coins.3", 11000);
            RemoteVars.Add("iap", "coins.4", 24000);
            RemoteVars.Add("iap", "bundle.1.coins", 3000);
            RemoteVars.Add("iap", "bundle.1.hints", 15);
            RemoteVars.Add(RatePrefsKey, "level", 33);
            RemoteVars.Add(RatePrefsKey, "iter", 20);
            RemoteVars.Add("ui", "challenge_min_level", 31);
            RemoteVars.Add("game", "level_postfix", "_a");
            RemoteVars.Add("game", "sim_max_duration", 5.0f);
            RemoteVars.Add("game", "sim_min_reset_duration", 3.0f);
            RemoteVars.Add("game", "dont_drop_hint", 100);
            RemoteVars.Add("game", "dont_drop_reward", 5);
            RemoteVars.Add("game", "dont_drop_reward_video", 15);
            RemoteVars.Add("game", "flip_revive", 100);

            // Runs after the prefs and remote values above are in place.
            Cosmetics.Init();
        }

        /// <summary>
        /// Credits a validated purchase. Coin packs add their remote coin amount every time. The
        /// bundle grants coins and hints only once but reapplies ad removal on every call. Progress
        /// is saved after the grant.
        /// </summary>
        private void OnReceiptValidated(string id)
        {
            var spawnCoin = 0;
            id = id.Replace(Application.identifier + ".", string.Empty);
            if (id.StartsWith("coins."))
            {
                spawnCoin = RemoteVars.Get<int>("iap", id);
                AddCoins(spawnCoin, "iap");

                // The coin animation only plays when a coin panel exists to fly to, and the credit
                // itself is already stored either way.
                var panelCoins = PanelCoins.Instance;
                if (panelCoins != null)
                {
                    CurrencyEffectController.Instance.SpawnCoins(spawnCoin, Input.mousePosition, panelCoins);
                }
            }
            else if (id == "bundle.1")
            {
                // The flag set at the end of this block keeps a repeated or restored bundle
                // receipt from granting currency twice.
                if (!SecurePrefs.GetBool(IAPBundle1Bought))
                {
                    spawnCoin = RemoteVars.Get<int>("iap", id + ".coins");
                    var hints = RemoteVars.Get<int>("iap", id + ".hints");
                    AddCoins(spawnCoin, "iap");
                    AddHints(hints, "iap");

                    AlbezaController.Instance.SaveProgress();

                    var panelCoins = PanelCoins.Instance;
                    if (panelCoins != null)
                    {
                        CurrencyEffectController.Instance.SpawnCoins(spawnCoin, Input.mousePosition, panelCoins);
                    }

                    var panelHints = PanelHints.Instance;
                    if (panelHints != null)
                    {
                        CurrencyEffectController.Instance.SpawnHints(hints, Input.mousePosition, panelHints);
                    }
                    
                    // The flag is set after the grant and effects, so the check above sees it from
                    // the next receipt on.
                    SecurePrefs.SetBool(IAPBundle1Bought, true);
                }

                // Runs even when the bundle was already granted, so restoring the purchase still
                // removes ads.
                AlbezaController.Instance.ApplyRemoveAds();
                AlbezaController.Instance.SaveProgress();
            }
            
            AlbezaController.Instance.SaveProgress();
        }

        /// <summary>
        /// Button feedback: a short inverse punch of 15 percent of the current scale over 0.2 s. It
        /// is skipped while the transform is already tweening, so repeated taps do not stack
        /// punches and change the resting scale.
        /// </summary>
        public void OnButtonExClicked(Transform transform)
        {
            if (!DOTween.IsTweening(transform, true))
                transform.DOPunchScale(transform.localScale * -0.15f, 0.2f, 1, 1f);

            AudioManager.Instance.Play(soundClick);
        }

        public void ChooseLevel(long level)
        {
            ChooseLevel("main", level);
        }

        /// <summary>
        /// Stores the chosen level as the class's current level, which GetLevelCurrent and
        /// CurrentLevel read.
        /// </summary>
        public void ChooseLevel(string levelClass, long level)
        {
            SecurePrefs.SetLong(GetLevelPrefsKey(levelClass), level);
        }

        /// <summary>
        /// A level is open when its chapter has enough stars and it is at most one past the highest
        /// level in that chapter that has stars. For example, in chapter 2 with stars on 11, 12 and
        /// 13, levels 11 to 14 are open and level 15 is closed.
        /// </summary>
        public bool IsLevelUnlocked(long level)
        {
            var chapter = GetLevelChapter(level);
            if (!IsChapterUnlocked(chapter))
            {
                return false;
            }

            // The first level of each chapter (1, 11, 21 and so on) is open as soon as the chapter
            // is.
            if (level % LevelsPerChapter == 1)
            {
                return true;
            }

            var firstInChapter = (chapter - 1) * LevelsPerChapter + 1;
            var lastInChapter = chapter * LevelsPerChapter;
            // Starting one below the first level when that level has no stars makes the first
            // level the only open one in an untouched chapter.
            var highestCompleted = firstInChapter;
            if (GetLevelStars(highestCompleted) == 0)
            {
                highestCompleted--;
            }

            // Takes the highest level with stars, not the end of an unbroken run, so a completed
            // level 15 opens 16 even if 14 has no stars.
            for (var i = firstInChapter; i <= lastInChapter; i++)
            {
                if (GetLevelStars(i) > 0)
                {
                    highestCompleted = Mathf.Max(i, highestCompleted);
                }
            }

            if (level > highestCompleted + 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares the total star count with the chapter's threshold. Chapter 1 needs 0, so it is
        /// always open.
        /// </summary>
        public bool IsChapterUnlocked(int chapter)
        {
            return CurrentStars >= GetStarsNeededInChapter(chapter);
        }

        /// <summary>
        /// Looks for a saved thumbnail PNG in the persistent data folder, using the same path that
        /// SaveLevelPreview writes.
        /// </summary>
        public bool HasCustomLevelPreview(long level, string filePrefix = DefaultThumbnailPrefix)
        {
            return File.Exists(Path.Combine(AlbezaController.Instance.PersistentDataPath, filePrefix + level + ".png"));
        }

        /// <summary>
        /// A stored 0 means no level has been chosen yet, so the level is set to 1 and that value
        /// is returned.
        /// </summary>
        public long GetLevelCurrent(string levelClass)
        {
            var level = SecurePrefs.GetLong(GetLevelPrefsKey(levelClass));
            if (level == 0)
            {
                level = SecurePrefs.AddLong(GetLevelPrefsKey(levelClass), 1);
            }

            return level;
        }

        /// <summary>
        /// Reads the level count for a class from the "count" text asset in its folder under
        /// Levels. The text must parse as an int.
        /// </summary>
        public int GetLevelCount(string levelClass)
        {
            var asset = Resources.Load<TextAsset>(Path.Combine(Path.Combine(ResourcesLevelsPath, levelClass), "count"));
            return int.Parse(asset.text);
        }

        /// <summary>
        /// Loads a level's text asset and tries the remote postfix variant first, for example
        /// "level_5_b", then falls back to "level_5" when that variant is missing.
        /// </summary>
        public TextAsset LoadLevel(string levelClass, long level)
        {
            // An empty postfix or "_a" means the plain file name, so "_a" never needs files of its
            // own.
            var postfix = RemoteVars.Get<string>("game", "level_postfix");
            if (string.IsNullOrEmpty(postfix) || postfix == "_a")
            {
                postfix = string.Empty;
            }
            var textAsset = Resources.Load<TextAsset>(Path.Combine(Path.Combine(ResourcesLevelsPath, levelClass),
                "level_" + level + postfix));
            if (textAsset == null)
            {
                textAsset = Resources.Load<TextAsset>(
                    Path.Combine(Path.Combine(ResourcesLevelsPath, levelClass), "level_" + level));
            }

            return textAsset;
        }

        /// <summary>
        /// Maps a level class name to its flow object and returns null for any name not listed.
        /// </summary>
        public Flows.BaseFlow LoadFlow(string levelClass)
        {
            switch (levelClass)
            {
                case "main":
                    return new Flows.MainFlow();
                case "dont_drop":
                    return new Flows.DontDropFlow();
                case "precise":
                    return new Flows.PreciseFlow();
                case "turn_on":
                    return new Flows.TurnOnFlow();
                case "flip":
                    return new Flows.FlipFlow();
            }

            return null;
        }

        /// <summary>
        /// Each class has its view prefab under the Views folder, named after the class.
        /// </summary>
        public Flows.Views.BaseFlowView LoadView(string levelClass)
        {
            return Resources.Load<Flows.Views.BaseFlowView>(Path.Combine(ResourcesViewsPath, levelClass));
        }

        /// <summary>
        /// Returns the player's saved PNG for the level if one exists. Otherwise it loads the
        /// bundled thumbnail with the same postfix-then-plain fallback as LoadLevel.
        /// </summary>
        public Texture2D GetLevelPreview(long level, string filePrefix = DefaultThumbnailPrefix)
        {
            var customFilePath = Path.Combine(AlbezaController.Instance.PersistentDataPath, filePrefix + level + ".png");
            if (File.Exists(customFilePath))
            {
                var bytes = File.ReadAllBytes(customFilePath);
                // The 4x4 size is only a starting size, because LoadImage resizes the texture to
                // the decoded PNG.
                var texture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
                texture.LoadImage(bytes);
                return texture;
            }

            var postfix = RemoteVars.Get<string>("game", "level_postfix");
            if (string.IsNullOrEmpty(postfix) || postfix == "_a")
            {
                postfix = string.Empty;
            }
            var thumbnail = Resources.Load<Texture2D>(ThumbnailPath + "level_" + level + postfix);
            if (thumbnail == null)
            {
                thumbnail = Resources.Load<Texture2D>(ThumbnailPath + "level_" + level);
            }

            return thumbnail;
        }

        /// <summary>
        /// Writes the texture as PNG to the path that HasCustomLevelPreview and GetLevelPreview
        /// check, replacing any earlier file.
        /// </summary>
        public void SaveLevelPreview(long level, Texture2D texture, string filePrefix = DefaultThumbnailPrefix)
        {
            var fileName = filePrefix + level + ".png";
            var filePath = Path.Combine(AlbezaController.Instance.PersistentDataPath, fileName);
            File.WriteAllBytes(filePath, texture.EncodeToPNG());
        }

        public int GetLevelStars(long level)
        {
            return GetLevelStars("main", level);
        }

        /// <summary>
        /// Stars for main level 7 are stored under "legacy_level_7", and for a challenge class such
        /// as "flip" under "level_flip_7". A level with nothing stored reads as 0 stars.
        /// </summary>
        public int GetLevelStars(string levelClass, long level)
        {
            return SecurePrefs.GetInt(GetLevelPrefsKey(levelClass, level.ToString()));
        }

        /// <summary>
        /// Level 10 is in chapter 1, and level 11 is in chapter 2.
        /// </summary>
        public int GetLevelChapter(long level)
        {
            return Mathf.CeilToInt((float) level / LevelsPerChapter);
        }

        public void CompleteLevel(long level, int stars, float totalActivePlaytime)
        {
			CompleteLevel("main", level, stars, totalActivePlaytime);
        }

        /// <summary>
        /// Records a finished level. Stars only go up, and for the main class the total grows by
        /// the difference, so replaying a 1-star level with 3 stars adds 2. It then logs analytics
        /// for main levels or marks a challenge class done.
        /// </summary>
        public void CompleteLevel(string levelClass, long level, int stars, float totalActivePlaytime)
        {
            var prevStars = GetLevelStars(levelClass, level);
            if (stars > prevStars)
            {
                if (levelClass == "main")
                {
                    SecurePrefs.AddLong("star", Mathf.Max(0, stars - prevStars));
                }

                SecurePrefs.SetInt(GetLevelPrefsKey(levelClass, level.ToString()), stars);
            }

            // The "unlockLevel.N" event logged here is the one the Start handler forwards to the
            // Facebook SDK.
            if (levelClass == "main")
            {
                // Fires while no stars were stored before this call, so it also fires on a 0-star
                // completion that leaves the stored value at 0.
                if (prevStars == 0)
                {
                    Tracker.Instance.Log("unlockLevel." + level, Tracker.PayloadBasic());
                    Tracker.Instance.Log("player.unlockLevel", PayloadUnlockLevel(level + 1), Tracker.PayloadBasic());
                }

                if (stars > 0)
                {
                    Tracker.Instance.Log("player.successLevel", Tracker.PayloadBasic(),
                        PayloadLevel(stars, totalActivePlaytime));
                }
            }
            else
            {
                // Reaching the class's last level or beyond marks the whole challenge class
                // completed.
                if (level >= GetLevelCount(levelClass))
                {
                    SetChallengeCompleted(levelClass, true);
                }
            }
        }

        /// <summary>
        /// Stored under "level_&lt;class&gt;_completed". The main class maps to
        /// "legacy_level_completed".
        /// </summary>
        public void SetChallengeCompleted(string levelClass, bool completed)
        {
            SecurePrefs.SetBool(GetLevelPrefsKey(levelClass, "completed"), completed);
        }

        public bool IsChallengeCompleted(string levelClass)
        {
            return SecurePrefs.GetBool(GetLevelPrefsKey(levelClass, "completed"));
        }

        /// <summary>
        /// Logs under the game controller's current class and level, so it must be called while
        /// those reflect the challenge being played.
        /// </summary>
        public void LogPlayChallengeEvent()
        {
            Tracker.Instance.Log("player.playChallenges." + GameController.Instance.CurrentGameClass,
                Tracker.PayloadBasic(), PayloadChallengeLevel(GameController.Instance.CurrentLevel));
        }

        /// <summary>
        /// Builds prefs keys: "main" maps to "legacy_level" and other classes to
        /// "level_&lt;class&gt;", followed by "_&lt;subKey&gt;" when given. With no subKey the key
        /// holds the current level, with a level number it holds stars, and "completed" and
        /// "&lt;level&gt;_playtime" are used for the other values.
        /// </summary>
        private string GetLevelPrefsKey(string levelClass, string subKey = null)
        {
            var keyBuilder = new StringBuilder();
            switch (levelClass)
            {
                case "main":
                    keyBuilder.Append("legacy_level");
                    break;
                default:
                    keyBuilder.Append("level_" + levelClass);
                    break;
            }

            if (!string.IsNullOrEmpty(subKey))
            {
                keyBuilder.Append("_");
                keyBuilder.Append(subKey);
            }

            return keyBuilder.ToString();
        }

        /// <summary>
        /// Chapter 1 needs 0 stars, chapter 2 needs 24, and chapter 3 needs 48.
        /// </summary>
        public int GetStarsNeededInChapter(int chapter)
        {
            return (chapter - 1) * StarsNeededEachChapter;
        }

        /// <summary>
        /// Changes the coin balance and returns the new value. Negative amounts are counted as
        /// spending. The reasons "iap", "spin" and "watch_video" add the signed amount to their
        /// source counter, and other reasons change only the balance.
        /// </summary>
        public long AddCoins(long coins, string reason)
        {
            if (coins < 0)
            {
                SecurePrefs.AddLong(TkCoinSpend, -coins);
            }

            if (reason == "iap")
            {
                SecurePrefs.AddLong(TkCoinFromIAP, coins);
            }
            else if (reason == "spin")
            {
                SecurePrefs.AddLong(TkCoinFromSpin, coins);
            }
            else if (reason == "watch_video")
            {
                SecurePrefs.AddLong(TkCoinFromVideoStore, coins);
            }

            return SecurePrefs.AddLong("coins", coins);
        }

        /// <summary>
        /// Same pattern as AddCoins for hints: negative amounts count as usage, and the reasons
        /// "iap" and "spin" add to their source counters.
        /// </summary>
        public long AddHints(long hints, string reason)
        {
            if (hints < 0)
            {
                SecurePrefs.AddLong(TkHintUsage, -hints);
            }

            if (reason == "iap")
            {
                SecurePrefs.AddLong(TkHintFromIAP, hints);
            }
            else if (reason == "spin")
            {
                SecurePrefs.AddLong(TkHintFromSpin, hints);
            }

            return SecurePrefs.AddLong("hints", hints);
        }

        /// <summary>
        /// Adds time to the stored playtime for one level of a class, under
        /// "&lt;level&gt;_playtime", and returns the new total.
        /// </summary>
        public float IncrementLevelPlaytime(string levelClass, long level, float time)
        {
            return SecurePrefs.AddFloat(GetLevelPrefsKey(levelClass, level + "_playtime"), time);
        }

        /// <summary>
        /// Sets the stored playtime of the level back to zero.
        /// </summary>
        public void ResetLevelPlaytime(string levelClass, long level)
        {
            SecurePrefs.SetFloat(GetLevelPrefsKey(levelClass, level + "_playtime"), 0);
        }

        /// <summary>
        /// Input stays disabled while the fade runs and is turned back on in the fade callback,
        /// right before the shop scene loads on top of the current one. The open-store counter goes
        /// up right away, not after the load.
        /// </summary>
        public void OpenShop()
        {
            AlbezaController.Instance.DisableInput();
            PanelFade.Show(delegate
            {
                AlbezaController.Instance.EnableInput();
                SceneManager.LoadScene("Shop", LoadSceneMode.Additive);
            });
            SecurePrefs.AddLong(TkOpenStore, 1);
        }
        
        /// <summary>
        /// Same fade and input pattern as OpenShop, for the cosmetic scene, without a counter.
        /// </summary>
        public void OpenCosmetic()
        {
            AlbezaController.Instance.DisableInput();
            PanelFade.Show(delegate
            {
                AlbezaController.Instance.EnableInput();
                SceneManager.LoadScene("Cosmetic", LoadSceneMode.Additive);
            });
        }

        public void ShowNotEnoughCoins(Action callback)
        {
            StartCoroutine(ShowNotEnoughCoinsCoroutine(callback));
        }

        /// <summary>
        /// LoadScene finishes loading in a later frame, so the loop checks once per frame until the
        /// scene is loaded before handing the callback to the controller in that scene.
        /// </summary>
        private IEnumerator ShowNotEnoughCoinsCoroutine(Action callback)
        {
            SceneManager.LoadScene("NotEnoughCoins", LoadSceneMode.Additive);
            while (true)
            {
                if (SceneManager.GetSceneByName("NotEnoughCoins").isLoaded)
                {
                    break;
                }

                yield return null;
            }

            NotEnoughCoinsController.Instance.SetCallback(callback);
        }

        /// <summary>
        /// An already loaded copy is unloaded first, then a fresh one is loaded additively, so each
        /// call starts a new gacha scene.
        /// </summary>
        public void NewGacha()
        {
            if (SceneManager.GetSceneByName("Gacha").isLoaded)
            {
                SceneManager.UnloadSceneAsync("Gacha");
            }

            SceneManager.LoadScene("Gacha", LoadSceneMode.Additive);
        }
        
        /// <summary>
        /// Same unload-then-reload pattern as NewGacha, for the ball variant.
        /// </summary>
        public void NewGachaBall()
        {
            if (SceneManager.GetSceneByName("GachaBall").isLoaded)
            {
                SceneManager.UnloadSceneAsync("GachaBall");
            }

            SceneManager.LoadScene("GachaBall", LoadSceneMode.Additive);
        }

        /// <summary>
        /// The rate key ends up true after either of the first two outcomes and false after the
        /// third. The fourth leaves it unchanged. The optional callback gets true only for the
        /// first two.
        /// </summary>
        public void ShowRateUs(Action<bool> callback = null)
        {
            AlbezaController.Instance.ShowRateUs("com.games.happy.cup.belteren",
                "Enjoying Happy Cup?",
                "Please kindly leave a rate for us.", "RATE NOW!", "No, thanks", "Remind me later",
                delegate
                {
                    SecurePrefs.SetBool(RatePrefsKey, true);
                    if (callback != null) callback(true);
                },
                delegate
                {
                    SecurePrefs.SetBool(RatePrefsKey, true);
                    if (callback != null) callback(true);
                },
                delegate
                {
                    SecurePrefs.SetBool(RatePrefsKey, false);
                    if (callback != null) callback(false);
                },
                delegate
                {
                    if (callback != null) callback(false);
                });
        }

        /// <summary>
        /// Same fade and input pattern as OpenShop, for the settings scene.
        /// </summary>
        public void OpenSettings()
        {
            AlbezaController.Instance.DisableInput();
            PanelFade.Show(delegate
            {
                AlbezaController.Instance.EnableInput();
                SceneManager.LoadScene("Settings", LoadSceneMode.Additive);
            });
        }

        /// <summary>
        /// Interstitials are skipped for 60 seconds after a rewarded ad finishes, measured in
        /// Time.time.
        /// </summary>
        public void ShowInterstitialAd()
        {
            if (Time.time - lastRewardedAdWatched < 60)
            {
                return;
            }

            AlbezaController.Instance.ShowInterstitialAd();
        }

        /// <summary>
        /// The no-ads counter goes up when no rewarded ad is ready, but the show call is still
        /// made. The time and callback run only through the completion delegate.
        /// </summary>
        public void ShowRewardedAd(Action callback, string source)
        {
            if (!AlbezaController.Instance.IsRewardedAdAvailable)
            {
                SecurePrefs.AddLong(TkClickNoAds, 1);
            }

            AlbezaController.Instance.ShowRewardedAd(delegate
            {
                lastRewardedAdWatched = Time.time;
                callback();
            }, source);
        }

        /// <summary>
        /// Reads the SecurePrefs blob from CloudPrefs and, after the player confirms, replaces all
        /// local prefs with it and reloads the Main scene. Nothing happens before SecurePrefs is
        /// initialized.
        /// </summary>
        public void LoadFromCloud()
        {
            if (!SecurePrefs.IsInitialized)
            {
                return;
            }

            var data = CloudPrefs.GetBytes(CloudDataPrefsKey);
            if (data != null && data.Length > 0)
            {
                var popup = new MNPopup("Load", "Data loaded successfully!");
                popup.AddAction("Ok", delegate
                {
                    try
                    {
                        // The consent values are read before Deserialize and written back after
                        // it, so loading a save keeps this device's current consent choices.
                        var analyticsConsent = AlbezaController.Instance.AnalyticsConsent;
                        var adsConsent = AlbezaController.Instance.AdsConsent;
                        SecurePrefs.Deserialize(data);
                        SecurePrefs.SetBool("gdpr_analytics", analyticsConsent);
                        SecurePrefs.SetBool("gdpr_ads", adsConsent);
                        // Reloading Main starts the game again from the loaded prefs.
                        PanelFade.Show(delegate { SceneManager.LoadScene("Main"); });
                    }
                    catch (Exception e)
                    {
                        // A blob that fails to parse is logged and reported to the player, and the
                        // game keeps running without reloading.
                        Debug.LogError("Error parsing save file: " + e.Message);
                        var failed = new MNPopup("Load", "The save data could not be read.");
                        failed.AddAction("Ok", delegate { });
                        failed.Show();
                    }
                });
                popup.Show();
            }
            else
            {
                var popup = new MNPopup("Load", "No save data was found.");
                popup.AddAction("Ok", delegate { });
                popup.Show();
            }
         }

        /// <summary>
        /// Writes the serialized SecurePrefs to CloudPrefs. The result of Synchronize decides
        /// whether the player sees success or the disabled-sync message.
        /// </summary>
        public void SaveToCloud()
        {
            if (!SecurePrefs.IsInitialized)
            {
                return;
            }
                
            var data = SecurePrefs.Serialize();
            CloudPrefs.SetBytes(CloudDataPrefsKey, data);
            if (CloudPrefs.Synchronize())
            {
                var popup = new MNPopup("Save", "Save successful!");
                popup.AddAction("Ok", delegate { });
                popup.Show();
            }
            else
            {
                var popup = new MNPopup("Error", "iCloud is currently disabled. Please enable iCloud to save progress.");
                popup.AddAction("Ok", delegate { });
                popup.Show();
            }
        }

        /// <summary>
        /// Shuffles a copy of the template by swapping each position with a random position. It
        /// stores the result as comma-separated ints, such as "0,2,0,1,...", and returns the same
        /// string.
        /// </summary>
        private string RenewFreePrizeCycle()
        {
            var cycle = new List<FreePrizeType>(freePrizeCycleTemplate);
            for (var i = 0; i < cycle.Count; i++)
            {
                var randIndex = Random.Range(0, cycle.Count);
                var temp = cycle[i];
                cycle[i] = cycle[randIndex];
                cycle[randIndex] = temp;
            }

            var valueCycle = new string[cycle.Count];
            for (var i = 0; i < cycle.Count; i++)
            {
                valueCycle[i] = ((int)cycle[i]).ToString();
            }

            var cycleStr = string.Join(",", valueCycle);
            SecurePrefs.SetString(FreePrizeCyclePrefsKey, cycleStr);
            return cycleStr;
        }

        /// <summary>
        /// In-memory state for the flagged-player sequence: 0 is normal, 1 means the next prize is
        /// a random cosmetic, and 2 means the next one is a GachaBall. It is not saved, so it
        /// resets on relaunch.
        /// </summary>
        private int isOldUser = 0;
        
        
        /// <summary>
        /// Picks the next free prize. A flagged player first gets one random cosmetic and then one
        /// GachaBall. When free_prize_mode is 1, each prize is random among all five types.
        /// Otherwise it walks the saved cycle.
        /// </summary>
        public FreePrizeType GetCurrentFreePrizeType()
        {
            if (isOldUser == 1)
            {
                isOldUser = 2;
                FreePrizeType[] listPrize = new FreePrizeType[]
                {
                    FreePrizeType.CosmeticWater,
                    FreePrizeType.CosmeticGlass,
                    FreePrizeType.CosmeticPen,
                };
                return listPrize[Random.Range(0, listPrize.Length)];
            }
            else if (isOldUser == 2)
            {
                // Returns to normal selection after the GachaBall, so from the third call on the
                // remote mode decides.
                isOldUser = 0;
                return FreePrizeType.GachaBall;
            }
            
            if (RemoteVars.Get<int>("ads", "free_prize_mode") == 1)
            {
                FreePrizeType[] listPrize = new FreePrizeType[]
                {
                    FreePrizeType.Gacha,
                    FreePrizeType.GachaBall,
                    FreePrizeType.CosmeticWater,
                    FreePrizeType.CosmeticGlass,
                    FreePrizeType.CosmeticPen,
                };
                return listPrize[Random.Range(0, listPrize.Length)];
            }
            
            // A new cycle is only made when none is stored. When the index wraps, the same stored
            // order is replayed.
            var cycleStr = SecurePrefs.GetString(FreePrizeCyclePrefsKey);
            if (string.IsNullOrEmpty(cycleStr))
            {
                cycleStr = RenewFreePrizeCycle();
            }

            var valueCycle = cycleStr.Split(',');
            var cycle = new List<FreePrizeType>(valueCycle.Length);
            for (var i = 0; i < valueCycle.Length; i++)
            {
                var valueInt = 0;
                // Entries that do not parse become 0, which is Gacha.
                if (!int.TryParse(valueCycle[i], out valueInt))
                {
                    valueInt = 0;
                }

                cycle.Add((FreePrizeType)valueInt);
            }

            var nextIndex = SecurePrefs.GetInt(FreePrizeCycleIndexPrefsKey);
            // Starts again at the beginning once the saved index passes the end, for example after
            // 18 prizes from the template.
            if (nextIndex >= cycle.Count)
            {
                nextIndex = 0;
            }
            
            FreePrizeType prizeType = cycle[nextIndex];
            // The advanced index is saved right away, so the next call hands out the following
            // entry even across sessions.
            nextIndex++;
            SecurePrefs.SetInt(FreePrizeCycleIndexPrefsKey, nextIndex);

            return prizeType;
        }
    }
}
