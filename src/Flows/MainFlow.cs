using System.Collections.Generic;
using Water.Items;
using Albeza;

namespace Water.Flows {
	/// <summary>
	/// The "main" set: the pipes open with the simulation, and the level completes once every glass
	/// smiles. Failing is left to GameController's timeout.
	/// </summary>
	public class MainFlow : BaseFlow {
		protected List<Glass> glasses = new List<Glass>();

		public override void OnItemSpawned(Item item) {
			base.OnItemSpawned(item);

			var glass = item as Glass;
			if (glass != null) {
				glasses.Add(glass);
			}
		}

		public override State OnUpdate() {
			// Check glasses
			for (int i = 0; i < glasses.Count; i++) {
				if (!glasses[i].IsSmiling) {
					return State.Playing;
				}
			}

			return Complete();
		}

		public void LogFailureEvent() {
			Tracker.Instance.Log("player.failLevel", Tracker.PayloadBasic(), AppController.PayloadFail(level));
		}
	}
}
