using TMPro;
using UnityEngine;
using Five;
using Albeza;

namespace Water.Flows.Views {
	public class DontDropFlowView : BaseFlowView {
		public TextMeshProUGUI levelText;
		public RectTransform panelResult;
		public TextMeshProUGUI rewardText;
		public TextMeshProUGUI rewardVideoText;

		private bool isClaimed;

		protected override int HintPrice {
			get { return RemoteVars.Get<int>("game", "dont_drop_hint"); }
		}

		/// <summary>
		/// Shows the current level against the level count of the "dont_drop" set, e.g. "3/40".
		/// </summary>
		public override void Initialize() {
			// Initialize level
			levelText.text = GameController.Instance.CurrentLevel + "/" + AppController.Instance.GetLevelCount("dont_drop");
			panelResult.gameObject.SetActive(false);

			AppController.Instance.LogPlayChallengeEvent();
		}

		/// <summary>
		/// Offers the reward: the plain one, or the larger one after a rewarded video.
		/// </summary>
		public override void OnCompleted() {
			rewardText.text = RemoteVars.Get<int>("game", "dont_drop_reward").ToString();
			rewardVideoText.text = RemoteVars.Get<int>("game", "dont_drop_reward_video").ToString();
			panelResult.gameObject.SetActive(true);
		}

		public void Claim() {
			Reward(RemoteVars.Get<int>("game", "dont_drop_reward"));
		}

		public void ClaimVideo() {
			AppController.Instance.ShowRewardedAd(() => {
				Reward(RemoteVars.Get<int>("game", "dont_drop_reward_video"));
			}, "dont_drop_reward");
		}

		/// <summary>
		/// Only the first claim pays, so a second tap cannot take the reward twice.
		/// </summary>
		private void Reward(int coins) {
			if (isClaimed) {
				return;
			}
			isClaimed = true;

			AppController.Instance.AddCoins(coins, "dont_drop");
			CurrencyEffectController.Instance.SpawnCoins(coins, Input.mousePosition, PanelCoins.Instance);
			AlbezaController.Instance.SaveProgress();

			Gacha();
		}
	}
}
