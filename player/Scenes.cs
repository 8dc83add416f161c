/*
 * Registers a builder for each named scene with Host. Host runs a builder when it handles a queued
 * load at the end of a frame, and only after the builder returns does it send Awake and OnEnable
 * to the scene's active objects. So every builder sets fields, click handlers and parents before
 * any script has awoken, and each controller's first message sees a finished hierarchy. Where a
 * builder calls Build.Fill, the call follows the fields set by hand: those are kept, and only the
 * references still null get placeholders. Templates that the controllers copy are deactivated
 * before the build ends, so only their copies ever run.
 */
using System;
using System.Linq;
using Albeza;
using Five;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Water.Items;
using Object = UnityEngine.Object;

namespace Water.Player
{
    /// <summary>
    /// The scenes the code loads. Each builder makes the scene's objects and fills their null references with blank
    /// placeholders (Build.Fill); only what a job needs is set by hand.
    /// </summary>
    public static class Scenes
    {
        /// <summary>The Main scene's canvas of the coins and hints panels, which draws over every scene.</summary>
        public const string Hud = "hud";

        /// <summary>
        /// Must run before the first scene load. Host looks builders up by name when it handles a
        /// load and logs an error for a name it has no builder for. Registering the same name twice
        /// keeps only the later builder.
        /// </summary>
        public static void Register()
        {
            Host.RegisterScene("Main", MainScene);
            Host.RegisterScene("Game", () =>
            {
                Build.Component<GameController>("GameController");
                Build.Component<LevelController>("LevelController");
                Build.Component<DrawController>("DrawController");
            });
            Host.RegisterScene("Levels", Levels);
            Host.RegisterScene("Challenges", () =>
            {
                var challenges = Build.Component<ChallengesController>("Challenges", Build.Ui("Canvas"));
                // The label is parented to the completed marker's own transform, so it shows and
                // hides with that marker.
                Build.Text(challenges.dontDropCompleted.transform, "dontDropCompleted", "COMPLETED");
                // Each of these four actions gets a button of its own under the controller, and
                // none of those buttons is kept in a field.
                foreach (var handler in new UnityAction[] { challenges.PlayDontDropMe, challenges.PlayFlippyGlass, challenges.PlayTurnMeOn, challenges.Home }) Build.Button(challenges.transform, handler);
            });
            Host.RegisterScene("Shop", Shop);
            Host.RegisterScene("Cosmetic", Cosmetic);
            Host.RegisterScene("Settings", () =>
            {
                var settings = Build.Component<SettingsController>("Settings", Build.Ui("Canvas"));
                // The privacy button is a field of the controller, so it is labelled and wired in
                // place. The remaining actions get buttons made under the controller.
                Build.Text(settings.buttonPrivacy.transform, "buttonPrivacy", "PRIVACY");
                Build.OnClick(settings.buttonPrivacy, settings.ShowGDPR);
                foreach (var handler in new UnityAction[] { settings.Back, settings.ToggleMusic, settings.ToggleSFX, settings.RateUs, settings.SaveProgress, settings.LoadProgress, settings.LikeUs, settings.FollowUs }) Build.Button(settings.transform, handler);
            });
            Host.RegisterScene("GDPR", Gdpr);
            Host.RegisterScene("Gacha", () =>
            {
                var gacha = Build.Component<GachaController>("Gacha", Build.Ui("Canvas"));
                Build.OnClick(gacha.buttonSpin, gacha.Spin);
                Build.OnClick(gacha.buttonSpinAgain, gacha.SpinAgain);
                // The double-up button calls SpinAgain, the same handler as the spin-again button.
                Build.OnClick(gacha.buttonDoubleUp, gacha.SpinAgain);
                Build.OnClick(gacha.buttonSkip, gacha.Skip);
            });
            Host.RegisterScene("GachaBall", GachaBall);
            Host.RegisterScene("CompleteStars", () =>
            {
                var stars = Build.Component<CompleteStarsController>("CompleteStars", Build.Ui("Canvas"));
                Build.OnClick(stars.buttonWatchVideo, stars.WatchVideo);
                Build.OnClick(stars.buttonSkip, stars.Back);
            });
            Host.RegisterScene("NotEnoughCoins", () =>
            {
                var coins = Build.Component<NotEnoughCoinsController>("NotEnoughCoins", Build.Ui("Canvas"));
                Build.OnClick(coins.buttonWatchVideo, coins.WatchVideo);
                Build.OnClick(coins.buttonShop, coins.GotoShop);
                Build.Button(coins.transform, coins.Back);
            });
        }

        /// <summary>
        /// The first scene: the services (app, SDK, store, fade, audio, coin effect), the camera, the Spawner, the menu
        /// with its pipe pouring into its glass, and the coins and hints panels.
        /// </summary>
        private static void MainScene()
        {
            var app = Build.Component<AppController>("AppController");
            var albeza = Build.Component<AlbezaController>("AlbezaController");
            // The listener is added while the scene is still being built, before any Awake. So the
            // app controller is already subscribed before AlbezaController can raise the event
            // from its own lifecycle messages.
            albeza.onSecurePrefsInitialized.AddListener(app.OnSecurePrefsInitialized);
            Build.Component<IAPManager>("IAPManager");
            Build.Component<PanelFade>("PanelFade", Build.Ui("Fade"));
            Build.Component<AudioManager>("AudioManager");
            Build.Component<CurrencyEffectController>("CurrencyEffect", Build.Ui("Effects"));

            var camera = Build.Object("Main Camera");
            // Tagged so that lookups by the MainCamera tag, as Camera.main does, find this camera.
            camera.tag = "MainCamera";
            // A z of -10 keeps the camera in front of items placed at z 0, such as the pipe at (0,
            // 3).
            camera.transform.position = new Vector3(0, 0, -10);
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraEx>();
            var lineCamera = Build.Object("LineCamera").AddComponent<LineCamera>();
            lineCamera.targetCamera = Build.Object("camera", lineCamera.transform).AddComponent<Camera>();
            // The line camera's child camera draws into a 1024 by 1024 texture with no depth
            // buffer (third argument 0) instead of to the screen.
            lineCamera.targetCamera.targetTexture = new RenderTexture(1024, 1024, 0);
            Build.Component<WaterCamera>("WaterCamera");
            var spawner = Build.Object("Spawner").AddComponent<Spawner>();
            // One entry per name in Prefabs.SpawnerPrefabs, each loaded from the path Spawner/
            // plus that name. In the host, a path with no registered prefab builder loads as null,
            // and that null is kept in the entry.
            spawner.entries = Prefabs.SpawnerPrefabs.Select(n => new Spawner.Entry { name = n, prefab = Resources.Load<GameObject>("Spawner/" + n) }).ToArray();

            var main = Build.Object("MainController").AddComponent<MainController>();
            var canvas = Build.Ui("canvas", main.transform);
            main.canvas = canvas.gameObject.AddComponent<Canvas>();
            main.mainObjects = Build.Object("mainObjects", main.transform).transform;
            main.levelText = Build.Text(canvas, "levelText");
            main.titleImage = Build.Ui("titleImage", canvas, 540, 1500).gameObject.AddComponent<Image>();
            main.buttonPlay = Build.Ui("buttonPlay", canvas, 540, 500);
            Build.OnClick(main.buttonPlay, main.LoadGame);
            // The assignment inside the call stores the new button on main and hands the same
            // object to Build.OnClick, so the field and the wired button are one object.
            Build.OnClick(main.buttonChallenge = Build.Ui("buttonChallenge", canvas), main.ChooseChallenges);
            Build.OnClick(main.buttonRateUs = Build.Ui("buttonRateUs", canvas), main.ShowRateUs);
            main.panelButtons = Build.Ui("panelButtons", canvas);
            // These four menu actions get buttons under panelButtons, so deactivating that panel
            // hides them all together.
            foreach (var handler in new UnityAction[] { main.ChooseLevels, main.GotoShop, main.GotoCosmetic, main.ShowSettings }) Build.Button(main.panelButtons, handler);
            main.glassAnchor = Build.Ui("glassAnchor", canvas, 540, 0);
            main.panelGDPR = Build.Ui("panelGDPR", canvas);
            Build.Text(main.panelGDPR, "panelGDPR", "Privacy consent: ShowGDPR or FixGDPRSettings");
            Build.Button(main.panelGDPR, main.ShowGDPR);
            Build.Button(main.panelGDPR, main.FixGDPRSettings);
            main.panelCrossPromo = Build.Ui("panelCrossPromo", canvas, 540, 200);
            Build.Fill(main.panelCrossPromo.gameObject.AddComponent<PanelCrossPromo>());
            // Instantiate returns the copy's Pipe component, so main.pipe points at the copy under
            // mainObjects and not at the cached Items/Pipe prefab.
            main.pipe = Object.Instantiate(Resources.Load<Pipe>("Items/Pipe"), main.mainObjects);
            main.pipe.transform.position = new Vector3(0, 3);
            // The data is set on the copy, so the cached prefab keeps its own values for later
            // loads of Items/Pipe.
            main.pipe.data = new Pipe.Data { direction = Pipe.Direction.Bottom, velocity = 1, waterInterval = 0.05f, waterCount = 40 };
            main.glass = Object.Instantiate(Resources.Load<Glass>("Items/Glass"), main.mainObjects);
            // Comes last, so every field set above is kept and only MainController's remaining
            // null references get placeholders.
            Build.Fill(main);

            var hud = Build.Ui(Hud);
            var coins = Build.Ui("panelCoins", hud, 200, 1850).gameObject.AddComponent<PanelCoins>();
            // The coins panel is its own click target and calls its own OnClick. The hints panel
            // below gets no handler and only shows its value.
            Build.OnClick(coins, coins.OnClick);
            coins.valueText = Build.Text(coins.transform, "coins");
            var hints = Build.Ui("panelHints", hud, 880, 1850).gameObject.AddComponent<PanelHints>();
            hints.valueText = Build.Text(hints.transform, "hints");
        }

        /// <summary>
        /// Chapter cards and level tiles are copies of inactive templates; the cards sit on the chapter panel, the tiles
        /// and the chapter's totals on the level panel, so one page shows at a time. Lock panels and check marks carry a
        /// label so their state shows.
        /// </summary>
        private static void Levels()
        {
            var canvas = Build.Ui("Canvas");
            var levels = canvas.gameObject.AddComponent<LevelsController>();
            // The card template is both a child of canvas and the controller's categoryPrefab. It
            // moves under categoryContent only after Build.Fill(levels) has made that.
            var card = levels.categoryPrefab = Build.Component<LevelsCategoryItem>("chapter", canvas);
            Build.OnClick(card, card.OnClick);
            // The stars-needed text is moved under the lock panel, so it shows only while the
            // chapter's lock panel is active.
            card.starNeededText.transform.SetParent(card.panelLocked, false);
            var tile = Build.Ui("level", canvas).gameObject.AddComponent<LevelsItem>();
            // Three images, star1 to star3, made before Build.Fill(tile), so Fill keeps this array
            // instead of putting placeholders in starImages.
            tile.starImages = Enumerable.Range(1, 3).Select(i => Build.Ui("star" + i, tile.transform).gameObject.AddComponent<Image>()).ToArray();
            levels.levelPrefab = Build.Fill(tile);
            Build.OnClick(tile, tile.OnClick);
            // The tile came from AddComponent on a fresh object, so checkImage is set only by the
            // Fill above. That is why its label has to come after that call.
            Build.Text(tile.checkImage.transform, "check", "COMPLETED");
            foreach (var locked in new[] { card.panelLocked, tile.panelLocked }) Build.Text(locked, "locked", "LOCKED");
            // Fills the controller's still-null references, which the reparenting below relies on:
            // categoryContent, levelContent, panelCategory, panelLevels, comingSoon and the level
            // totals. categoryPrefab and levelPrefab are already set and are kept.
            Build.Fill(levels);
            // SetParent with false keeps each local position, so elements keep their layout
            // relative to the new page rather than their spot in the world.
            card.transform.SetParent(levels.categoryContent, false);
            tile.transform.SetParent(levels.levelContent, false);
            levels.comingSoon.SetParent(levels.categoryContent, false);
            levels.categoryContent.SetParent(levels.panelCategory, false);
            // Component is the common type, so the Transform levelContent and the text and bar
            // fields go through one loop, each moved by its transform.
            var levelPage = new Component[] { levels.levelContent, levels.levelStarText, levels.levelCompletedBar, levels.levelCompletedText };
            foreach (var c in levelPage) c.transform.SetParent(levels.panelLevels, false);
            // Back to the chapter page lives on the level page, while Home sits on the canvas and
            // shows on both pages.
            Build.Button(levels.panelLevels, levels.BackToChapter);
            Build.Button(canvas, levels.Home);

            // Deactivated last, after every child is placed. When the build ends, Host awakes only
            // behaviours active in the hierarchy, so neither template gets Awake or OnEnable; only
            // the copies made from them run.
            card.gameObject.SetActive(false);
            tile.gameObject.SetActive(false);
        }

        /// <summary>One store button per product; the bundle's button is the one the shop hides once it is bought.</summary>
        private static void Shop()
        {
            var canvas = Build.Ui("Canvas");
            var shop = canvas.gameObject.AddComponent<ShopController>();
            // The bundle's Button is made first and kept on the shop. The loop puts the bundle's
            // IAPItem on that same object, so the button the shop hides is the store item itself.
            shop.buttonBundle1 = Build.Ui("bundle.1", canvas).gameObject.AddComponent<Button>();
            shop.buttonWatchVideo = Build.Ui("buttonWatchVideo", canvas, 540, 300);
            Build.OnClick(shop.buttonWatchVideo, shop.WatchVideo);
            Build.Button(canvas, shop.Back);
            foreach (var id in new[] { "coins.1", "coins.2", "coins.3", "coins.4", "bundle.1" })
            {
                var item = (id == "bundle.1" ? shop.buttonBundle1.transform : Build.Ui(id, canvas)).gameObject.AddComponent<IAPItem>();
                // A product id is the app's identifier plus the local id: with an identifier
                // app.x, coins.2 becomes app.x.coins.2.
                item.id = Application.identifier + "." + id;
                Build.OnClick(item, item.OnClick);
                item.priceText = Build.Text(item.transform, id + " price");
                // Only the coin packs show an amount; the bundle's item gets its price text alone.
                if (id != "bundle.1") item.valueText = Build.Text(item.transform, id);
            }

            // Runs after the loop, so buttonBundle1 and buttonWatchVideo are kept as set.
            Build.Fill(shop);
        }

        /// <summary>
        /// The row templates carry their state panels, each with a label so the state shows; the countdown sits on its
        /// timer panel.
        /// </summary>
        private static void Cosmetic()
        {
            var canvas = Build.Ui("Canvas");
            var cosmetic = canvas.gameObject.AddComponent<CosmeticController>();
            // Each Row call returns the row's GameObject, which is what the prefab fields hold.
            // The handler is passed as a function because the item it binds to does not exist
            // until Row makes it.
            cosmetic.waterPrefab = Row<CosmeticWaterItem>("water", canvas, item => item.OnClick);
            cosmetic.glassPrefab = Row<CosmeticGlassItem>("glass", canvas, item => item.OnClick);
            cosmetic.pencilPrefab = Row<CosmeticPencilItem>("pencil", canvas, item => item.OnClick);
            Build.Fill(cosmetic);
            Build.Button(canvas, cosmetic.Back);
        }

        /// <summary>
        /// Makes a T under parent, wires its click to handler(item), labels its state panels and
        /// returns its GameObject deactivated as a template.
        /// </summary>
        private static GameObject Row<T>(string name, Transform parent, Func<T, UnityAction> handler) where T : MonoBehaviour
        {
            var item = Build.Component<T>(name, parent);
            Build.OnClick(item, handler(item));
            var row = item.gameObject;
            foreach (var state in new[] { "panelLocked", "panelUnlocked", "panelEquipped", "panelTimer" })
            {
                // First throws when the row has no direct child of that name. So the item must
                // already carry all four state panels, and panelTimerText, by the time this runs.
                var panel = row.transform.Cast<Transform>().First(t => t.name == state);
                // Substring(5) drops the panel prefix: panelLocked gives LOCKED and panelEquipped
                // gives EQUIPPED.
                if (state != "panelTimer") Build.Text(panel, name + " state", state.Substring(5).ToUpperInvariant());
                // The timer panel gets no label. Instead the countdown text is moved onto it and
                // the panel starts hidden.
                if (state != "panelTimer") continue;
                row.transform.Cast<Transform>().First(t => t.name == "panelTimerText").SetParent(panel, false);
                panel.gameObject.SetActive(false);
            }

            // Hidden as a template, so Host does not awake it when the build ends.
            row.SetActive(false);
            return row;
        }

        /// <summary>The consent pages, each with its buttons; the two toggles sit on the settings page.</summary>
        private static void Gdpr()
        {
            var gdpr = Build.Component<GDPRController>("GDPR", Build.Ui("Canvas"));
            Build.Button(gdpr.panelIntro, gdpr.AcceptAll);
            Build.Button(gdpr.panelIntro, gdpr.ShowSettingsIntro);
            Build.Button(gdpr.panelSettingsIntro, gdpr.ShowSettings);
            Build.Button(gdpr.panelSettings, gdpr.AcceptNewSettings);
            Build.Button(gdpr.panelSad, gdpr.Understand);
            Build.Button(gdpr.transform, gdpr.Back);
            // Every page starts hidden, and its label is its name without the panel prefix:
            // panelSettingsIntro gives SETTINGSINTRO and panelSad gives SAD.
            foreach (var page in new[] { gdpr.panelIntro, gdpr.panelSettingsIntro, gdpr.panelSettings, gdpr.panelSad })
            {
                Build.Text(page, page.name, page.name.Substring(5).ToUpperInvariant());
                page.gameObject.SetActive(false);
            }

            foreach (var toggle in new[] { gdpr.toggleAnalytics, gdpr.toggleAds })
            {
                // Moved onto the settings page, so both toggles show only while that page is
                // active.
                toggle.transform.SetParent(gdpr.panelSettings, false);
                // The toggle and its stateText share one name, ads or analytics, chosen by
                // comparing the toggle with the toggleAds field.
                toggle.name = toggle == gdpr.toggleAds ? "ads" : "analytics";
                toggle.stateText.name = toggle.name;
                Build.OnClick(toggle, toggle.OnClick);
            }
        }

        /// <summary>The box holds five balls, and the rewarded ball has three colours to show.</summary>
        private static void GachaBall()
        {
            var canvas = Build.Ui("Canvas");
            var gacha = canvas.gameObject.AddComponent<GachaBallController>();
            // Five balls, ball1 to ball5, whose first number runs 100, 200, 300, 400, 500 while
            // the second stays at 900.
            gacha.gachaBalls = Enumerable.Range(1, 5).Select(i => Build.Ui("ball" + i, canvas, i * 100, 900)).ToArray();
            // Three blank sprites fill gachaBallSprites before Build.Fill, so Fill leaves this
            // array as set.
            gacha.gachaBallSprites = new[] { new Sprite(), new Sprite(), new Sprite() };
            Build.Fill(gacha);
            Build.OnClick(gacha.buttonGet, gacha.GetGacha);
            Build.OnClick(gacha.buttonRollAgain, gacha.RollAgain);
            // The double-up button calls RollAgain, as the roll-again button does.
            Build.OnClick(gacha.buttonDoubleUp, gacha.RollAgain);
            Build.OnClick(gacha.buttonSkip, gacha.Skip);
        }
    }
}
