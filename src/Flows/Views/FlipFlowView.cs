using TMPro;
using UnityEngine;
using Five;
using Albeza;

namespace Water.Flows.Views {
	public class FlipFlowView : BaseFlowView {
		public TextMeshProUGUI levelText;
		public RectTransform panelCompleted;
		public TextMeshProUGUI starsText;
		public RectTransform panelRevive;
		public TextMeshProUGUI revivePriceText;

		private int RevivePrice {
			get { return RemoteVars.Get<int>("game", "flip_revive"); }
		}

		public override void Initialize() {
			// Initialize level
			levelText.text = "LEVEL " + GameController.Instance.CurrentLevel;
			panelCompleted.gameObject.SetActive(false);
			panelRevive.gameObject.SetActive(false);

			AppController.Instance.LogPlayChallengeEvent();
		}

		public override void OnCompleted() {
			starsText.text = LevelController.Instance.Flow.Stars + "/3 STARS";
			panelCompleted.gameObject.SetActive(true);

			Gacha();
		}

		/// <summary>
		/// Called by FlipFlow when the glass touched a hot piece.
		/// </summary>
		public void ShowRevive() {
			revivePriceText.text = RevivePrice.ToString();
			panelRevive.gameObject.SetActive(true);
		}

		/// <summary>
		/// Pays the revive in coins. Without enough coins the not-enough-coins popup offers a video
		/// that revives for free.
		/// </summary>
		public void Revive() {
			var app = AppController.Instance;
			if (app.Coins >= RevivePrice) {
				app.AddCoins(-RevivePrice, "revive");
				AlbezaController.Instance.SaveProgress();
				Continue();
			} else {
				app.ShowNotEnoughCoins(Continue);
			}
		}

		public void GiveUp() {
			GameController.Instance.Retry();
		}

		private void Continue() {
			panelRevive.gameObject.SetActive(false);
			((FlipFlow)LevelController.Instance.Flow).Revive();
		}
	}
}
