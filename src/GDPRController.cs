/*
 * Runs the consent screen in its own scene, showing one of four panels at a time, storing
 * analytics and ads consent, and then unloading itself. When both toggles are on, accepting new
 * settings takes the accept-all path. Otherwise the sad panel appears, and Understand stores
 * whatever partial choice the toggles hold.
 */
using UnityEngine;
using DG.Tweening;
using Five;
using Albeza;
using UnityEngine.SceneManagement;

namespace Water {
	public class GDPRController : SceneSingleton<GDPRController> {
		public RectTransform panelIntro;
		public RectTransform panelSettingsIntro;
		public RectTransform panelSettings;
		public RectTransform panelSad;
		public ToggleSetting toggleAnalytics;
		public ToggleSetting toggleAds;

		/// <summary>
		/// The toggles start from the consent values already stored.
		/// </summary>
		private void Start() {
			toggleAnalytics.SetState(AlbezaController.Instance.AnalyticsConsent, false);
			toggleAds.SetState(AlbezaController.Instance.AdsConsent, false);
		}

		/// <summary>
		/// Refreshes the main scene's consent UI before this scene is unloaded.
		/// </summary>
		public void Back() {
			MainController.Instance.UpdateGDPRUI();
			SceneManager.UnloadSceneAsync("GDPR");
		}

		/// <summary>
		/// Every Show method calls this first, so only one panel is visible at a time.
		/// </summary>
		public void HideAll() {
			panelIntro.gameObject.SetActive(false);
			panelSettingsIntro.gameObject.SetActive(false);
			panelSettings.gameObject.SetActive(false);
			panelSad.gameObject.SetActive(false);
		}

		public void ShowIntro() {
			HideAll();
			panelIntro.gameObject.SetActive(true);
			panelIntro.DOPunchScale(Vector3.one * 0.15f, 0.2f).SetEase(Ease.OutBack);
			// Opening the intro resets both toggles to on, which drops any earlier edits.
			toggleAnalytics.SetState(true, false);
			toggleAds.SetState(true, false);
		}

		public void ShowSettingsIntro() {
			HideAll();
			panelSettingsIntro.gameObject.SetActive(true);
			panelSettingsIntro.DOPunchScale(Vector3.one * 0.15f, 0.2f).SetEase(Ease.OutBack);
		}

		public void ShowSettings() {
			HideAll();
			panelSettings.gameObject.SetActive(true);
			panelSettings.DOPunchScale(Vector3.one * 0.15f, 0.2f).SetEase(Ease.OutBack);
		}

		public void ShowSad() {
			HideAll();
			panelSad.gameObject.SetActive(true);
			panelSad.DOPunchScale(Vector3.one * 0.15f, 0.2f).SetEase(Ease.OutBack);
		}

		public void AcceptAll() {
			AlbezaController.Instance.SetConsentEnabled(true, true);
			AlbezaController.Instance.ConfirmGDPRConsent();
			Back();
		}

		public void AcceptNewSettings() {
			if (toggleAnalytics.IsOn && toggleAds.IsOn) {
				AcceptAll();
			} else {
				ShowSad();
			}
		}

		public void Understand() {
			AlbezaController.Instance.SetConsentEnabled(toggleAnalytics.IsOn, toggleAds.IsOn);
			AlbezaController.Instance.ConfirmGDPRConsent();
			Back();
		}
	}
}
