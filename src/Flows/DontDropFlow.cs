using System.Collections.Generic;
using UnityEngine;
using Water.Items;
using Five;

namespace Water.Flows {
	/// <summary>
	/// The "dont_drop" set: the pieces marked "dont_drop" must stay up for the whole simulation. One
	/// that falls below the screen fails the level.
	/// </summary>
	public class DontDropFlow : BaseFlow {
		private const float MinY = -9f;

		private List<Item> items = new List<Item>();

		public override void OnItemSpawned(Item item) {
			base.OnItemSpawned(item);

			var custom = item as ICustomData;
			if (custom != null && custom.GetCustomData() == "dont_drop") {
				items.Add(item);
			}
		}

		/// <summary>
		/// Reaching the maximum duration is the win here, so GameController's timeout must not retry
		/// the level first.
		/// </summary>
		public override void OnReady() {
			GameController.Instance.DisableTimer();
		}

		public override State OnUpdate() {
			// Check dropped
			for (int i = 0; i < items.Count; i++) {
				if (items[i].transform.position.y < MinY) {
					return State.Failed;
				}
			}

			if (LevelController.Instance.SimulationTime >= GameController.Instance.SimulationMaxDuration) {
				return Complete();
			}
			return State.Playing;
		}
	}
}
