/*
 * Runs the main menu scene. On Start it hides the fade panel, applies the chosen water colour,
 * fills and opens the pipe, sets the level label and which buttons show, and starts the menu
 * music. Every frame it shows or hides the cross-promo panel based on remove-ads status, a running
 * fade and the number of loaded scenes, and it keeps the glass and table placed between the title
 * and the play button. Navigation fades to black, clears the waters, hides this menu and loads the
 * target scene additively, so the menu stays loaded underneath it.
 */
namespace Water
{
    using Facebook.Unity;
    using System.Collections;
    using TMPro;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    using Water.Items;

    using Five;
    using Albeza;

    public class MainController : SceneSingleton<MainController>
    {
        /// <summary>
        /// Gates a single gameplay-ready tracking event in Start and is cleared right after
        /// logging, so later calls to Start skip it.
        /// </summary>
        private bool firstLaunch;

        [Header("UI")]
		public Canvas backgroundCanvas;
        public Canvas canvas;
        public Transform mainObjects;
        public Pipe pipe;
        public Glass glass;
        public Transform table;
        public Image titleImage;
        public TextMeshProUGUI levelText;
        public Transform buttonPlay;
        public Transform buttonChallenge;
        public Transform buttonRateUs;
        public RectTransform panelGDPR;
        public RectTransform panelCrossPromo;
        public RectTransform panelButtons;
        public GridLayoutGroup panelButtonsGrid;
        [Header("Sounds")]
        public AudioClip bgm;
        [Header("Misc")]
        public RectTransform glassAnchor;

        [HideInInspector]
        public bool isEditMode;

        public void Start()
        {
            PanelFade.Hide();

            UpdateObjects();

			backgroundCanvas.worldCamera = CameraEx.Instance.Camera;

            pipe.waterCount = 40;
            pipe.Open();

            // The challenge button shows only once the level read from the remote value
            // ui/challenge_min_level is unlocked.
            buttonChallenge.gameObject.SetActive(AppController.Instance.IsLevelUnlocked(RemoteVars.Get<int>("ui", "challenge_min_level")));

            buttonRateUs.gameObject.SetActive(false);

            SetMainUIEnabled(true);

            // The capturer is added to the camera only when no instance is registered, so coming
            // back to this scene does not add a second one.
            if (ThumbnailCapturer.Instance == null)
            {
                CameraEx.Instance.gameObject.AddComponent<ThumbnailCapturer>();
            }

            levelText.text = "LEVEL " + AppController.Instance.CurrentLevel;

            glass.ResetState();

            UpdateGDPRUI();

            AudioManager.Instance.PlayMusic(bgm);

            if (firstLaunch)
            {
                Tracker.Instance.Log("ui.gameplayReady", Tracker.PayloadBasic());
                firstLaunch = false;
            }
        }

        private void Update()
        {
            // With ads removed, the promo panel is hidden, the button panel is centred
            // horizontally and its grid constraint count is set to 10, which gives the freed space
            // to the buttons.
            if (AlbezaController.Instance.HasRemoveAds)
            {
                panelCrossPromo.gameObject.SetActive(false);
                panelButtons.anchoredPosition = new Vector2(0, panelButtons.anchoredPosition.y);
                panelButtonsGrid.constraintCount = 10;
            }
            else
            {
                // The promo is hidden while a fade runs or while another scene is loaded on top
                // (sceneCount above 1). It comes back only when no fade runs and this is the only
                // loaded scene.
                if (panelCrossPromo.gameObject.activeSelf && (PanelFade.Instance.isFading || SceneManager.sceneCount > 1))
                {
                    panelCrossPromo.gameObject.SetActive(false);
                }
                else if (!panelCrossPromo.gameObject.activeSelf && !PanelFade.Instance.isFading && SceneManager.sceneCount == 1)
                {
                    panelCrossPromo.gameObject.SetActive(true);
                }
            }

            // The anchor's y is the midpoint of the title and the play button, e.g. a title at
            // 1600 and a button at 800 give 1200, and x is left unchanged. That point is turned
            // from a screen position into a world position for the glass, and the table goes 0.864
            // units below the glass.
            glassAnchor.position = new Vector2(glassAnchor.position.x, (titleImage.transform.position.y + buttonPlay.position.y) * 0.5f);
            glass.transform.position = CameraEx.Instance.Camera.ScreenToWorldPoint(glassAnchor.position).ToVector2();
            table.position = glass.transform.position + Vector3.down * 0.864f;
        }

		/// <summary>
		/// LoadScene turns these off before an additive load so the menu objects do not draw behind
		/// the new scene.
		/// </summary>
		public void SetMainUIEnabled(bool enabled)
        {
            canvas.gameObject.SetActive(enabled);
            mainObjects.gameObject.SetActive(enabled);
        }

        /// <summary>
        /// The panel shows only when a consent (analytics or ads) is missing, no GDPR scene
        /// controller is present, and IsGDPRApplicable is exactly true. Any other value keeps the
        /// panel hidden.
        /// </summary>
        public void UpdateGDPRUI()
        {
            panelGDPR.gameObject.SetActive(false);

            if (!AlbezaController.Instance.AnalyticsConsent || !AlbezaController.Instance.AdsConsent)
            {
                if (GDPRController.Instance == null)
                {
                    if (AlbezaController.Instance.IsGDPRApplicable == true)
                    {
                        panelGDPR.gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Input is off during the fade-in and turned back on in the completion callback, once the
        /// screen is fully covered. That callback then clears the waters, hides the menu and adds
        /// the scene on top, so this scene stays loaded.
        /// </summary>
        private void LoadScene(string name)
        {
            AlbezaController.Instance.DisableInput();

            PanelFade.Show(() =>
            {
                AlbezaController.Instance.EnableInput();

                Pipe.ClearWaters();
                SetMainUIEnabled(false);
                SceneManager.LoadScene(name, LoadSceneMode.Additive);
            });
        }

        public void LoadGame()
        {
            // The mode "main" and the current level are stored before the scene load starts.
            GameController.SetGameInfo("main", AppController.Instance.CurrentLevel);
            LoadScene("Game");
        }

        public void ChooseLevels()
        {
            LoadScene("Levels");
        }

        public void ChooseChallenges()
        {
            LoadScene("Challenges");
        }

        public void GotoShop()
        {
            AppController.Instance.OpenShop();
        }

        public void GotoCosmetic()
        {
            AppController.Instance.OpenCosmetic();
			
			SecurePrefs.AddLong(AppController.TkCollectionPush, 1);
        }

        public void ShowRateUs()
        {
            // The rate-us button is hidden only when the callback reports success. A false result
            // leaves it as it is.
            AppController.Instance.ShowRateUs((result) =>
            {
                if (result)
                {
                    buttonRateUs.gameObject.SetActive(false);
                }
            });
        }

        public void ShowSettings()
        {
            AppController.Instance.OpenSettings();
        }

        public void ShowGDPR()
        {
            StartCoroutine(ShowGDPRCoroutine());
        }

        /// <summary>
        /// An additive LoadScene finishes on a later frame, so the coroutine waits frame by frame
        /// for GDPRController to register before opening the intro. FixGDPRSettings does the same
        /// but opens the settings page.
        /// </summary>
        private IEnumerator ShowGDPRCoroutine()
        {
            SceneManager.LoadScene("GDPR", LoadSceneMode.Additive);

            while (GDPRController.Instance == null)
            {
                yield return null;
            }

            GDPRController.Instance.ShowIntro();
        }

        public void FixGDPRSettings()
        {
            StartCoroutine(FixGDPRSettingsCoroutine());
        }

        private IEnumerator FixGDPRSettingsCoroutine()
        {
            SceneManager.LoadScene("GDPR", LoadSceneMode.Additive);

            while (GDPRController.Instance == null)
            {
                yield return null;
            }

            GDPRController.Instance.ShowSettings();
        }
        
        /// <summary>
        /// Start calls this to apply the used water cosmetic's colour to the water camera and to
        /// refresh the glass theme.
        /// </summary>
        public void UpdateObjects()
        {
            WaterCamera.Instance.SetColor(Cosmetics.GetUsedWater().color);
			glass.UpdateTheme();
        }

		private void OnApplicationPause(bool pause)
        {
            // On resume, the thumbnail is refreshed only when AlbezaController is ready,
            // preloading is allowed and ads are not removed.
            if(!pause && AlbezaController.IsReady && AlbezaController.Instance.IsAllowedToPreloadAds && !AlbezaController.Instance.HasRemoveAds)
            {
                Albeza.UI.CrossPromo.Thumbnail.Refresh();
            }
        }
    }
}
