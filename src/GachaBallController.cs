/*
 * Plays a capsule-machine reward. The box drops in, the player presses get, the box and balls
 * shake, a ball drops out, and a random coin or hint reward is granted. A rewarded ad then either
 * starts a new draw or, when the remote double-up flag is set, grants the same reward once more.
 * GetGacha picks the reward field, and both the draw coroutine and RollAgain read it. isDoubleUp
 * decides which follow-up button appears.
 */
using DG.Tweening;
using Five;
using Albeza;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Water {
	public class GachaBallController : SceneSingleton<GachaBallController> {
		private Sequence sequence;
		private Coroutine gachaCoroutine;
		private Reward reward;
		private bool isDoubleUp;
		public CanvasGroup canvasGroup;
		public Button buttonGet;
		public Button buttonRollAgain;
		public Button buttonDoubleUp;
		public Button buttonSkip;

		public RectTransform gachaBox;
		public RectTransform[] gachaBalls;
		public RectTransform gachaBallStartPos;
		public RectTransform gachaBallEndPos;
		public RectTransform rewardedGachaBall;
		public Image rewardedGachaBallImage;
		public Sprite[] gachaBallSprites;

		public RectTransform ballParent;

		/// <summary>
		/// First raises the box by half its height and scales it to zero, then fades the canvas in.
		/// After alpha passes 0.9, a sequence pops the box to full size, bounces it back to its
		/// stored position over 0.5 s, and grows the get button from 0.25 s.
		/// </summary>
		private IEnumerator Start() {
			// Get box original pos
			Vector2 originalPos = gachaBox.anchoredPosition;
			gachaBox.anchoredPosition = new Vector2(gachaBox.anchoredPosition.x, gachaBox.anchoredPosition.y + gachaBox.rect.size.y / 2f);

			// Hide reward buttons
			buttonGet.transform.localScale = Vector3.zero;
			gachaBox.localScale = Vector3.zero;
			buttonRollAgain.gameObject.SetActive(false);
			buttonDoubleUp.gameObject.SetActive(false);
			buttonSkip.gameObject.SetActive(false);
			buttonRollAgain.transform.localScale = Vector3.zero;
			buttonDoubleUp.transform.localScale = Vector3.zero;
			buttonSkip.transform.localScale = Vector3.zero;

			// Is it double up
			isDoubleUp = RemoteVars.Get<int>("ads", "double_up") == 1;

			// Fade in image
			canvasGroup.alpha = 0f;
			canvasGroup.DOFade(1f, 0.2f);
			while (canvasGroup.alpha < 0.9f) {
				yield return null;
			}

			sequence = DOTween.Sequence();
			// Pop up box
			sequence.Insert(0f, gachaBox.DOScale(1f, 0f));
			sequence.Insert(0f, gachaBox.DOAnchorPos(originalPos, 0.5f).SetEase(Ease.OutBounce, 1f));

			// Show get button
			sequence.Insert(0.25f, buttonGet.transform.DOScale(1f, 0.33f).SetEase(Ease.OutBack));
		}

		/// <summary>
		/// Stops any running draw before starting another. Each of the seven rewards has a
		/// one-in-seven chance; for example, index 5 gives one hint.
		/// </summary>
		public void GetGacha() {
			if (gachaCoroutine != null) {
				StopCoroutine(gachaCoroutine);
			}
			Reward[] rewards = new Reward[] {
				new Reward { coins = 25 },
				new Reward { coins = 50 },
				new Reward { coins = 100 },
				new Reward { coins = 150 },
				new Reward { coins = 250 },
				new Reward { hints = 1 },
				new Reward { hints = 3 }
			};
			reward = rewards[Random.Range(0, rewards.Length)];
			gachaCoroutine = StartCoroutine(GetGachaCoroutine());
		}

		public void RollAgain() {
			// Counts the button press here. The watch counter is added only inside the ad
			// callback.
			SecurePrefs.AddLong(AppController.TkGachaAgainPush, 1);
			AppController.Instance.ShowRewardedAd(() => {
				// Hide double up
				buttonDoubleUp.gameObject.SetActive(false);
				// Without double-up, a new draw starts. With it, the current reward is granted
				// again, isDoubleUp is cleared and the roll-again button returns, so the next
				// press starts a new draw.
				if (!isDoubleUp) {
					// New gacha
					AppController.Instance.NewGachaBall();
				} else {
					// Add reward
					if (reward.coins > 0) {
						AppController.Instance.AddCoins(reward.coins, "spin");
						CurrencyEffectController.Instance.SpawnCoins(reward.coins, rewardedGachaBallImage.transform.position, PanelCoins.Instance, Color.white);
					}
					if (reward.hints > 0) {
						AppController.Instance.AddHints(reward.hints, "spin");
						CurrencyEffectController.Instance.SpawnHints(reward.hints, rewardedGachaBallImage.transform.position, PanelHints.Instance, Color.white);
					}

					isDoubleUp = false;
					// Re-enable the roll-again button
					buttonRollAgain.gameObject.SetActive(true);
					buttonRollAgain.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
				}
				SecurePrefs.AddLong(AppController.TkGachaAgainWatch, 1);
			}, "spin_again_gacha_ball");
		}

		/// <summary>
		/// Input stays off during the 0.2 s fade and is turned back on just before the scene
		/// unloads.
		/// </summary>
		public void Skip() {
			AlbezaController.Instance.DisableInput();
			canvasGroup.DOFade(0f, 0.2f).OnComplete(() => {
				AlbezaController.Instance.EnableInput();
				SceneManager.UnloadSceneAsync("GachaBall");
			});
		}

		/// <summary>
		/// Each reward in GetGacha sets exactly one of these fields, and zero means none of that
		/// currency.
		/// </summary>
		private struct Reward {
			public int coins;
			public int hints;
		}

		/// <summary>
		/// Input stays locked through the whole animation and the reward grant.
		/// </summary>
		private IEnumerator GetGachaCoroutine() {
			// Disable input
			AlbezaController.Instance.DisableInput();

			// Completing the intro sequence puts the box at its final place and scale if get was
			// pressed before the drop finished.
			if (sequence != null) {
				sequence.Complete();
			}

			// Every ball is moved under ballParent before it is animated.
			for (int i = 0; i < gachaBalls.Length; i++) {
				RectTransform ball = gachaBalls[i];
				ball.SetParent(ballParent);
			}

			// Hide buttons
			buttonGet.transform.DOKill();
			buttonRollAgain.transform.DOKill();
			buttonSkip.transform.DOKill();
			buttonGet.transform.DOScale(0f, 0.33f).SetEase(Ease.InBack);
			buttonRollAgain.transform.DOScale(0f, 0.33f).SetEase(Ease.InBack);
			buttonSkip.transform.DOScale(0f, 0.33f).SetEase(Ease.InBack);

			// Four wiggles of ±5 to 10 degrees, each half taking 0.05 to 0.075 s, then a return to
			// zero. This runs alongside the ball shake and is not waited on.
			Sequence boxSequence = DOTween.Sequence();
			// Shake up
			for (int i = 0; i < 4; i++) {
				float randomAngle = Random.Range(5f, 10f);
				float randomDuration = Random.Range(0.05f, 0.075f);
				boxSequence.Append(gachaBox.DORotate(new Vector3(0f, 0f, randomAngle), randomDuration));
				boxSequence.Append(gachaBox.DORotate(new Vector3(0f, 0f, -randomAngle), randomDuration));
			}
			// Reset rotation
			boxSequence.Append(gachaBox.DORotate(Vector3.zero, 0.05f));

			// Punch sizes come from the first ball's height, so gachaBalls must not be empty. A
			// ball 80 units tall gives a range of 10 to 20.
			float maxPunchPower = gachaBalls[0].rect.size.y / 4f;
			float minPunchPower = maxPunchPower / 2f;
			float delayDuration = 0.15f;
			Vector2[] originalPos = new Vector2[gachaBalls.Length];
			for (int i = 0; i < gachaBalls.Length; i++) {
				originalPos[i] = gachaBalls[i].anchoredPosition;
			}
			Sequence ballSequence = DOTween.Sequence();
			// Shake up
			int totalShake = 5;
			// Passes 0 to 4 start at 0, 0.15, 0.3, 0.45 and 0.6 s. Each pass punches a ball
			// sideways by half its power and upward by up to four times a second power (signY is
			// never negative), and tilts it. The extra pass at 0.75 s returns each ball to its
			// stored y over 0.1 s, so the sequence ends near 0.85 s.
			for (int i = 0; i < totalShake + 1; i++) {
				for (int j = 0; j < gachaBalls.Length; j++) {
					RectTransform ball = gachaBalls[j];
					float sign = Random.Range(-1f, 1f);
					float signY = Random.Range(0f, 1f);
					float punchPower = Random.Range(minPunchPower, maxPunchPower);
					float punchPowerY = Random.Range(minPunchPower, maxPunchPower);

					if (i < totalShake) {
						ballSequence.Insert(i * delayDuration, ball.DOPunchAnchorPos(new Vector2(sign * punchPower / 2f, signY * punchPowerY * 4f), 0.2f));
						ballSequence.Insert(i * delayDuration, ball.DORotate(new Vector3(0f, 0f, sign * punchPower * 2f), 0.2f));
					} else {
						ballSequence.Insert(i * delayDuration, ball.DOAnchorPosY(originalPos[j].y, 0.1f).SetEase(Ease.Linear));
					}
				}
			}

			// Wait for the animation to end
			bool isComplete = false;
			ballSequence.OnComplete(() => {
				isComplete = true;
			});
			while (!isComplete) {
				yield return null;
			}
			// The flag is reset so the same wait can track the dropping ball's tween.
			isComplete = false;

			// Wait for a quarter of second
			yield return Wait.For(0.25f);

			// Get rewarded ball
			rewardedGachaBall.anchoredPosition = gachaBallStartPos.anchoredPosition;
			rewardedGachaBallImage.gameObject.SetActive(true);
			// The ball's sprite is picked separately and does not depend on the reward.
			int selectedIndex = Random.Range(0, gachaBallSprites.Length);
			rewardedGachaBallImage.sprite = gachaBallSprites[selectedIndex];
			rewardedGachaBall.DOAnchorPos(gachaBallEndPos.anchoredPosition, 0.75f).SetEase(Ease.OutBounce, 0f).OnComplete(() => {
				isComplete = true;
			});
			while (!isComplete) {
				yield return null;
			}
			yield return Wait.For(0.5f);

			// Disable reward ball
			rewardedGachaBallImage.gameObject.SetActive(false);
			// Add reward
			if (reward.coins > 0) {
				AppController.Instance.AddCoins(reward.coins, "spin");
				CurrencyEffectController.Instance.SpawnCoins(reward.coins, rewardedGachaBallImage.transform.position, PanelCoins.Instance, Color.white);
			}
			if (reward.hints > 0) {
				AppController.Instance.AddHints(reward.hints, "spin");
				CurrencyEffectController.Instance.SpawnHints(reward.hints, rewardedGachaBallImage.transform.position, PanelHints.Instance, Color.white);
			}
			// Enable input
			AlbezaController.Instance.EnableInput();

			// Wait for a second and a half
			yield return Wait.For(1.5f);

			// The follow-up button appears 1.5 s after the reward, and skip appears one second
			// after that.
			if (!isDoubleUp) {
				// Enable reroll button
				buttonRollAgain.gameObject.SetActive(true);
				buttonRollAgain.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
			} else {
				// Enable double up button
				buttonDoubleUp.gameObject.SetActive(true);
				buttonDoubleUp.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
			}

			// Wait for a second
			yield return Wait.For(1f);

			// Enable skip button
			buttonSkip.gameObject.SetActive(true);
			buttonSkip.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
		}
	}
}
