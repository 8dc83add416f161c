using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Five;

namespace Water.Flows.Views {
	public class MainFlowView : BaseFlowView {
		public TextMeshProUGUI levelText;
		public RectTransform panelCompleted;
		public TextMeshProUGUI starsText;
		public TutorialChallengesController tutorialChallenges;

		private bool wereChallengesUnlocked;

		/// <summary>
		/// Shows "LEVEL n", hides the completion panel and the challenges tutorial, and remembers
		/// whether the challenges were unlocked before this level, so a win can tell whether it
		/// unlocked them.
		/// </summary>
		public override void Initialize() {
			// Initialize level
			levelText.text = "LEVEL " + GameController.Instance.CurrentLevel;
			panelCompleted.gameObject.SetActive(false);
			tutorialChallenges.gameObject.SetActive(false);

			wereChallengesUnlocked = AreChallengesUnlocked();
		}

		/// <summary>
		/// Shows the stars earned. With fewer than 3 and ads/complete_stars at 1 the complete-stars
		/// popup offers a video for all 3 first.
		/// </summary>
		public override void OnCompleted() {
			var stars = LevelController.Instance.Flow.Stars;
			ShowStars(stars);
			panelCompleted.gameObject.SetActive(true);

			if (stars < 3 && RemoteVars.Get<int>("ads", "complete_stars") == 1) {
				StartCoroutine(CompleteStarsCoroutine());
			} else {
				OnResult();
			}
		}

		private void ShowStars(int stars) {
			starsText.text = stars + "/3 STARS";
		}

		/// <summary>
		/// Waits until the additive scene reports loaded, because its controller exists only after
		/// that. A watched video records 3 stars for the level.
		/// </summary>
		private IEnumerator CompleteStarsCoroutine() {
			SceneManager.LoadScene("CompleteStars", LoadSceneMode.Additive);
			while (!SceneManager.GetSceneByName("CompleteStars").isLoaded) {
				yield return null;
			}

			CompleteStarsController.Instance.SetCallback(watched => {
				if (watched) {
					var game = GameController.Instance;
					AppController.Instance.CompleteLevel(game.CurrentGameClass, game.CurrentLevel, 3, 0);
					ShowStars(3);
				}
				OnResult();
			});
		}

		/// <summary>
		/// The win that unlocks the challenges opens their tutorial, once ever; the prize then waits
		/// for its Skip. Otherwise the prize and an interstitial follow straight away.
		/// </summary>
		private void OnResult() {
			if (!wereChallengesUnlocked && AreChallengesUnlocked() && !SecurePrefs.GetBool(AppController.TutorialChallengesPrefsKey)) {
				tutorialChallenges.tutorialController.prefsKey = AppController.TutorialChallengesPrefsKey;
				tutorialChallenges.onSkip.AddListener(Reward);
				tutorialChallenges.gameObject.SetActive(true);
				return;
			}

			Reward();
		}

		private void Reward() {
			Gacha();
			AppController.Instance.ShowInterstitialAd();
		}

		private bool AreChallengesUnlocked() {
			return AppController.Instance.IsLevelUnlocked(RemoteVars.Get<int>("ui", "challenge_min_level"));
		}
	}
}
