/*
 * Runs the settings scene. It fades in on Start, shows music and sound-effect mute state, toggles
 * both through AlbezaController, and forwards the rate, cloud save/load, privacy and social-page
 * buttons. Back fades to black, then starts the fade-out and unloads the Settings scene.
 */
namespace Water
{
    using System.Collections;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.SceneManagement;

    using Five;
    using Albeza;

    public class SettingsController : MonoBehaviour
    {
        public TextMeshProUGUI musicText;
        public TextMeshProUGUI sfxText;
        public RectTransform panelSaveLoad;
        public Button buttonPrivacy;

        private void Start()
        {
            PanelFade.Hide();

            UpdateSoundUI();

            // The privacy button shows only when IsGDPRApplicable is exactly true.
            buttonPrivacy.gameObject.SetActive(AlbezaController.Instance.IsGDPRApplicable == true);

            panelSaveLoad.gameObject.SetActive(false);
        }

        public void Back()
        {
            // Both steps run only once the screen is fully covered, so the unload happens behind
            // the fade.
            PanelFade.Show(() =>
            {
                PanelFade.Hide();
                SceneManager.UnloadSceneAsync("Settings");
            });
        }

        private void UpdateSoundUI()
        {
            // The labels are rebuilt from the current state after each toggle, e.g. muted music
            // reads "MUSIC : OFF".
            musicText.text = "MUSIC : " + (AlbezaController.Instance.IsMuted ? "OFF" : "ON");
            sfxText.text = "SFX : " + (AlbezaController.Instance.IsSFXMuted ? "OFF" : "ON");
        }

        public void ToggleMusic()
        {
            AlbezaController.Instance.ToggleMuteMusic();
            UpdateSoundUI();
        }

        public void ToggleSFX()
        {
            AlbezaController.Instance.ToggleMuteSFX();
            UpdateSoundUI();
        }

        public void ShowGDPR()
        {
            StartCoroutine(ShowGDPRCoroutine());
        }

        /// <summary>
        /// Waits frame by frame, since the additive load registers GDPRController on a later frame,
        /// then opens the GDPR settings page directly.
        /// </summary>
        private IEnumerator ShowGDPRCoroutine()
        {
            SceneManager.LoadScene("GDPR", LoadSceneMode.Additive);

            while (GDPRController.Instance == null)
            {
                yield return null;
            }

            GDPRController.Instance.ShowSettings();
        }

        public void RateUs()
        {
            AppController.Instance.ShowRateUs(null);
        }

        public void SaveProgress()
        {
            AppController.Instance.SaveToCloud();
        }

        public void LoadProgress()
        {
            // Loading from the cloud needs confirmation, and Cancel runs an empty action.
            var popup = new MNPopup("Load", "Are you sure you want to load the last saved progress?");
            popup.AddAction("Load", () =>
            {
                AppController.Instance.LoadFromCloud();
            });
            popup.AddAction("Cancel", () =>
            {
                // Do nothing
            });
            popup.Show();
        }

        /// <summary>
        /// These open external social pages through Application.OpenURL.
        /// </summary>
        public void LikeUs()
        {
            Application.OpenURL("https://www.facebook.com/samplepuzzlegame");
        }

        public void FollowUs()
        {
            Application.OpenURL("https://www.instagram.com/samplepuzzlegame");
        }
    }
}
