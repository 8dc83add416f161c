/*
 * Drives a level view's HUD: it shows a level counter, empties the power bar, shows a countdown
 * panel near the end of simulated play, and pauses before the reward step.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Five;
using Albeza;

namespace Water.Flows.Views {
	public class TurnOnFlowView : BaseFlowView {
		public TextMeshProUGUI levelText;
		public RectTransform panelTimer;
		public TextMeshProUGUI panelTimerText;
		public Slider powerBar;

		/// <summary>
		/// Shows the level as current over the total for "turn_on", for example "3/20", and resets
		/// the power bar to empty.
		/// </summary>
		public override void Initialize() {
			// Initialize level
			levelText.text = GameController.Instance.CurrentLevel + "/" + AppController.Instance.GetLevelCount("turn_on");

			// Initialize power bar
			powerBar.value = 0f;
		}

		public void UpdateTimer(float time) {
			if (panelTimer.gameObject.activeSelf == false) {
				panelTimer.gameObject.SetActive(true);
			}
			// Rounds up, so 2.1 seconds left reads "3".
			panelTimerText.text = Mathf.CeilToInt(time).ToString();
		}

		public void HideTimer() {
			panelTimer.gameObject.SetActive(false);
		}

		public override void OnCompleted() {
			StartCoroutine(ResultCoroutine());
		}

		/// <summary>
		/// Input stays blocked for one second, so taps during the pause are ignored, and only then
		/// is Gacha called.
		/// </summary>
		private IEnumerator ResultCoroutine() {
			// Disable input
			AlbezaController.Instance.DisableInput();
			// Wait
			yield return Wait.For(1f);
			// Enable input
			AlbezaController.Instance.EnableInput();
			// Gacha
			Gacha();
		}

		/// <summary>
		/// Sets the panel's visibility every frame. It shows only while the remaining time is at or
		/// below the simulation reset threshold and the level is simulated and not yet finished.
		/// </summary>
		private void Update() {
			// Check is simulated
			if (GameController.Instance.TimeRemaining <= GameController.Instance.SimulationMinResetDuration && 
				LevelController.Instance.IsSimulated && !LevelController.Instance.IsFinished) {
				panelTimer.gameObject.SetActive(true);
				panelTimerText.text = Mathf.CeilToInt(GameController.Instance.TimeRemaining).ToString();
			} else {
				panelTimer.gameObject.SetActive(false);
			}
		}
	}
}
