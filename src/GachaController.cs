/*
 * Runs a prize wheel. Start sets a random starting angle, and Spin turns the wheel several full
 * turns plus a random angle. The prize is read from the sum of the two angles. After the wheel
 * stops, the prize is granted and progress saved, then a spin-again or double-up button and a skip
 * button appear. coins and hints keep the last prize so that SpinAgain can grant it again.
 */
using System.Collections;
using DG.Tweening;
using Five;
using Albeza;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Water {
	public class GachaController : MonoBehaviour {
		public RectTransform wheel;
		public Button buttonSpin;
		public Button buttonSpinAgain;
		public Button buttonDoubleUp;
		public Button buttonSkip;
		/// <summary>
		/// Holds whole degrees from 0 to 359, and the wheel starts rotated back by this amount.
		/// </summary>
		private float startRotation;
		private bool isDoubleUp;
		private int coins;
		private int hints;
		[Header("Sounds")]
		public AudioClip soundSpin;

		private void Start() {
			// Random start position
			startRotation = Random.Range(0, 360);
			wheel.rotation = Quaternion.Euler(0f, 0f, -startRotation);

			// Hide reward buttons
			buttonSpinAgain.gameObject.SetActive(false);
			buttonDoubleUp.gameObject.SetActive(false);
			buttonSkip.gameObject.SetActive(false);
			buttonSpinAgain.transform.localScale = Vector3.zero;
			buttonDoubleUp.transform.localScale = Vector3.zero;
			buttonSkip.transform.localScale = Vector3.zero;

			// Is it double up
			isDoubleUp = RemoteVars.Get<int>("ads", "double_up") == 1;
		}

		public void Spin() {
			// Disable input
			AlbezaController.Instance.DisableInput();
			StartCoroutine(SpinCoroutine());
		}

		/// <summary>
		/// When the ad completes without double-up, a new wheel starts. With double-up, the last
		/// prize is paid again once and isDoubleUp is cleared, so the spin-again button leads to a
		/// new wheel next time.
		/// </summary>
		public void SpinAgain() {
			SecurePrefs.AddLong(AppController.TkSpinWheelAgainPush, 1);
			AppController.Instance.ShowRewardedAd(() => {
				// Hide double up
				buttonDoubleUp.gameObject.SetActive(false);
				if (!isDoubleUp) {
					// New gacha
					AppController.Instance.NewGacha();
				} else {
					// Add reward
					if (hints > 0) {
						AppController.Instance.AddHints(hints, "spin");
						CurrencyEffectController.Instance.SpawnHints(hints, wheel.position, PanelHints.Instance, Color.white);
					}
					if (coins > 0) {
						AppController.Instance.AddCoins(coins, "spin");
						CurrencyEffectController.Instance.SpawnCoins(coins, wheel.position, PanelCoins.Instance, Color.white);
					}

					isDoubleUp = false;
					// Re-enable the spin-again button
					buttonSpinAgain.gameObject.SetActive(true);
					buttonSpinAgain.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
				}
				SecurePrefs.AddLong(AppController.TkSpinWheelAgainWatch, 1);
			}, "spin_again");
		}

		private IEnumerator SpinCoroutine() {
			yield return Wait.For(0.3f);
			// Finishes any tween on the spin button before shrinking it away.
			buttonSpin.transform.DOComplete();
			buttonSpin.transform.DOScale(0f, 0.2f);
			// Tick
			float tickTime = 0f;
			float lastRotation = wheel.eulerAngles.z;
			int rotation = Random.Range(0, 360);
			// Adds 8 or 9 full turns plus rotation degrees over 5 to 7 s, so the wheel ends at
			// -(startRotation + rotation) modulo 360. Each update adds the change in angle, and a
			// tick plays at a random volume every 50 degrees.
			wheel.DORotate(new Vector3(0f, 0f, -(Random.Range(8, 10) * 360 + rotation)), Random.Range(5f, 7f), RotateMode.LocalAxisAdd).SetEase(Ease.InOutQuint).OnUpdate(() => {
				float deltaRotation = Mathf.Abs(wheel.rotation.eulerAngles.z - lastRotation);
				lastRotation = wheel.rotation.eulerAngles.z;
				tickTime += deltaRotation;
				if (tickTime >= 50f) {
					AudioManager.Instance.Play(soundSpin, Random.Range(0.5f, 1f));
					tickTime = 0f;
				}
			});
			int totalPrizes = 7;
			float degreesPerPrize = 360f / totalPrizes;
			// Seven slices of about 51.4 degrees are counted in reverse. A start of 100 and a roll
			// of 200 give 300 / 51.4 = 5.8, which floors to 5, so the index is 7 - 5 - 1 = 1 and
			// pays 150 coins. Taking the sum modulo 360 keeps the index from 0 to 6.
			int prizeIndex = totalPrizes - Mathf.FloorToInt(((startRotation + rotation) % 360f) / degreesPerPrize) - 1;

			// The prize is set while the wheel is still turning, but it is granted only once the
			// wheel stops.
			hints = 0;
			coins = 0;
			switch (prizeIndex) {
				case 0:
					hints = 1;
					break;
				case 1:
					coins = 150;
					break;
				case 2:
					coins = 50;
					break;
				case 3:
					hints = 3;
					break;
				case 4:
					coins = 250;
					break;
				case 5:
					coins = 100;
					break;
				case 6:
					coins = 25;
					break;
			}

			// Waits until no tween on the wheel is running.
			while (DOTween.IsTweening(wheel)) {
				yield return null;
			}

			// Add reward
			if (hints > 0) {
				AppController.Instance.AddHints(hints, "spin");
				CurrencyEffectController.Instance.SpawnHints(hints, wheel.position, PanelHints.Instance, Color.white);
			}
			if (coins > 0) {
				AppController.Instance.AddCoins(coins, "spin");
				CurrencyEffectController.Instance.SpawnCoins(coins, wheel.position, PanelCoins.Instance, Color.white);
			}
			AlbezaController.Instance.SaveProgress();

			// Enable input
			AlbezaController.Instance.EnableInput();

			// Wait for a second and a half
			yield return Wait.For(1.5f);

			if (!isDoubleUp) {
				// Enable reroll button
				buttonSpinAgain.gameObject.SetActive(true);
				buttonSpinAgain.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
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

		public void Skip() {
			SceneManager.UnloadSceneAsync("Gacha");
		}
	}
}
