using System.Collections.Generic;
using Water.Items;
using Water.Flows.Views;
using Five;

namespace Water.Flows {
	/// <summary>
	/// The "turn_on" set: water turns the generators, and the level completes once their power
	/// reaches the sum of their maxPower. The bulbs show the progress.
	/// </summary>
	public class TurnOnFlow : BaseFlow {
		private List<PowerGenerator> generators = new List<PowerGenerator>();
		private List<LightBulb> bulbs = new List<LightBulb>();
		private float power;

		public override void OnItemSpawned(Item item) {
			base.OnItemSpawned(item);

			var generator = item as PowerGenerator;
			if (generator != null) {
				generators.Add(generator);
			}

			var bulb = item as LightBulb;
			if (bulb != null) {
				bulbs.Add(bulb);
			}
		}

		/// <summary>
		/// The view of this set does not log the start of a level, so the flow does it for it.
		/// </summary>
		public override void OnReady() {
			for (int i = 0; i < bulbs.Count; i++) {
				bulbs[i].ForceSad();
			}

			AppController.Instance.LogPlayChallengeEvent();
		}

		/// <summary>
		/// Only a frame in which the power grew does anything. It also pushes the timeout back, so the
		/// run stays alive while the wheel turns, until only the last seconds are left.
		/// </summary>
		public override State OnUpdate() {
			float total = 0f;
			float target = 0f;
			for (int i = 0; i < generators.Count; i++) {
				total += generators[i].Power;
				target += generators[i].data.maxPower;
			}

			if (total <= power) {
				return State.Playing;
			}
			power = total;

			GameController.Instance.TryToResetSimulationTimer();

			// Update power bar
			var view = GameController.Instance.View as TurnOnFlowView;
			if (view != null) {
				view.powerBar.value = power / target;
			}

			// Update bulbs
			for (int i = 0; i < bulbs.Count; i++) {
				if (power >= target) {
					bulbs[i].ForceHappy();
				} else {
					bulbs[i].ForceExcited();
				}
			}

			if (power >= target) {
				return Complete();
			}
			return State.Playing;
		}
	}
}
