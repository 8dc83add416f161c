using Water.Items;

namespace Water.Flows {
	/// <summary>
	/// The "precise" set plays as the main one, but its glasses have data.manualSmile and leave the
	/// smile to this flow: a glass smiles once its Volume reaches 1.
	/// </summary>
	public class PreciseFlow : MainFlow {
		public override State OnUpdate() {
			for (int i = 0; i < glasses.Count; i++) {
				if (glasses[i].data.manualSmile && !glasses[i].IsSmiling && glasses[i].Volume >= 1f) {
					glasses[i].ForceSmile();
				}
			}

			return base.OnUpdate();
		}
	}
}
