using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Water.Items;
using Five;
using Albeza;

namespace Water.Flows.Views {
	/// <summary>
	/// The screen over a level: GameController instantiates it from Resources Views/&lt;class&gt;,
	/// calls Initialize at once and OnCompleted on a win. Its buttons call the public handlers.
	/// </summary>
	public class BaseFlowView : MonoBehaviour {
		/// <summary>
		/// Coins a hint costs once no hint is left in stock.
		/// </summary>
		protected virtual int HintPrice {
			get { return RemoteVars.Get<int>("hint", "price"); }
		}

		public virtual void Initialize() {
		}

		public virtual void OnCompleted() {
		}

		/// <summary>
		/// Plays the level that the win chose for this class, behind the same fade as a retry. Past
		/// the last level of a challenge set it starts over from level 1, as the challenges screen does.
		/// </summary>
		public void Next() {
			var app = AppController.Instance;
			var gameClass = GameController.Instance.CurrentGameClass;
			if (app.GetLevelCurrent(gameClass) > app.GetLevelCount(gameClass)) {
				app.ChooseLevel(gameClass, 1);
			}
			GameController.SetGameInfo(gameClass, app.GetLevelCurrent(gameClass));

			// Disable input
			AlbezaController.Instance.DisableInput();
			PanelFade.Show(() => {
				// Enable input
				AlbezaController.Instance.EnableInput();
				Pipe.ClearWaters();
				SceneManager.UnloadSceneAsync("Game");
				SceneManager.LoadScene("Game", LoadSceneMode.Additive);
			});
		}

		public void Retry() {
			GameController.Instance.Retry();
		}

		public void Home() {
			GameController.Instance.Home();
		}

		/// <summary>
		/// A hint already on screen costs nothing. Otherwise a hint in stock is spent, else the coin
		/// price, and with neither the not-enough-coins popup offers a video that shows it for free.
		/// </summary>
		public void Hint() {
			if (DrawController.Instance.IsHintShown) {
				return;
			}

			var app = AppController.Instance;
			int price = HintPrice;
			if (app.Hints > 0) {
				app.AddHints(-1, "hint");
			} else if (app.Coins >= price) {
				app.AddCoins(-price, "hint");
				Tracker.Instance.Log("player.useHint", Tracker.PayloadBasic(), AppController.PayloadHint(price));
			} else {
				app.ShowNotEnoughCoins(() => DrawController.Instance.Hint());
				return;
			}

			DrawController.Instance.Hint();
		}

		/// <summary>
		/// Hands out the free prize that the stored cycle draws: the wheel, the gacha ball, or a timed
		/// cosmetic. A cosmetic draw with nothing left to give falls back to the wheel.
		/// </summary>
		public void Gacha() {
			var app = AppController.Instance;
			switch (app.GetCurrentFreePrizeType()) {
				case AppController.FreePrizeType.GachaBall:
					SecurePrefs.AddLong(AppController.TkGachaIcon, 1);
					app.NewGachaBall();
					return;
				case AppController.FreePrizeType.CosmeticWater:
					if (GiveCosmetic(Cosmetics.Type.Water, Cosmetics.allWaters, AppController.TkWaterPrizeIcon)) {
						return;
					}
					break;
				case AppController.FreePrizeType.CosmeticGlass:
					if (GiveCosmetic(Cosmetics.Type.Glass, Cosmetics.allGlasses, AppController.TkGlassPrizeIcon)) {
						return;
					}
					break;
				case AppController.FreePrizeType.CosmeticPen:
					if (GiveCosmetic(Cosmetics.Type.Pencil, Cosmetics.allPencils, AppController.TkPencilPrizeIcon)) {
						return;
					}
					break;
			}

			SecurePrefs.AddLong(AppController.TkSpinWheelIcon, 1);
			app.NewGacha();
		}

		/// <summary>
		/// Lends a random item of the type that the player does not own and that is priced at least
		/// ads/free_prize_&lt;type&gt;_min_price, for ads/free_prize_duration seconds. Returns false
		/// when there is no such item.
		/// </summary>
		private bool GiveCosmetic(Cosmetics.Type type, CosmeticItem[] items, string trackerKey) {
			var minPrice = RemoteVars.Get<int>("ads", "free_prize_" + type.ToString().ToLowerInvariant() + "_min_price");
			var candidates = new List<CosmeticItem>();
			for (int i = 0; i < items.Length; i++) {
				if (!Cosmetics.HasItem(type, items[i].id) && items[i].GetPrice() >= minPrice) {
					candidates.Add(items[i]);
				}
			}

			if (candidates.Count == 0) {
				return false;
			}

			var item = candidates[Random.Range(0, candidates.Count)];
			var duration = RemoteVars.Get<int>("ads", "free_prize_duration");
			Cosmetics.UnlockItemLimited(type, item.id, duration);
			SecurePrefs.AddLong(trackerKey, 1);
			AlbezaController.Instance.SaveProgress();

			var popup = new MNPopup("Free prize", "You unlocked " + item.id + " for " + duration / 3600 + " hours!");
			popup.AddAction("Ok", delegate { });
			popup.Show();
			return true;
		}
	}
}
