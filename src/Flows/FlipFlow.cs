using Water.Items;
using Water.Flows.Views;
using Five;

namespace Water.Flows {
	/// <summary>
	/// The "flip" set: the pipes pour into the standing glass as soon as the level is ready, and the
	/// first stroke sets the glass free. A stroke drawn once the glass is full wins at once; an
	/// earlier one lets the glass fall, and when its FlipGlass touches a hot piece the run ends
	/// unless the player pays for a revive.
	/// </summary>
	public class FlipFlow : MainFlow {
		private bool isReviveOffered;

		public override void OnItemSpawned(Item item) {
			base.OnItemSpawned(item);

			var flipGlass = item.GetComponent<FlipGlass>();
			if (flipGlass != null) {
				flipGlass.onCollided.AddListener(OnCollided);
			}
		}

		public override void OnReady() {
			OpenPipes();
		}

		public override void OnSimulationStarted() {
			base.OnSimulationStarted();

			// Set the glasses free
			for (int i = 0; i < glasses.Count; i++) {
				glasses[i].rb.isKinematic = false;
			}
		}

		/// <summary>
		/// While the revive is offered the level neither completes nor times out.
		/// </summary>
		public override State OnUpdate() {
			if (isReviveOffered) {
				return State.Playing;
			}

			return base.OnUpdate();
		}

		/// <summary>
		/// Called by the view once the revive is paid. The clock starts again, so the time spent on
		/// the offer is not lost.
		/// </summary>
		public void Revive() {
			isReviveOffered = false;
			LevelController.Instance.ResetSimulationTimer();
			GameController.Instance.EnableTimer();
		}

		private void OnCollided() {
			var game = GameController.Instance;
			if (isReviveOffered || game.IsCompleted || game.IsRetrying) {
				return;
			}

			isReviveOffered = true;
			game.DisableTimer();
			((FlipFlowView)game.View).ShowRevive();
		}
	}
}
