namespace Water.Flows {
	/// <summary>
	/// The "precise" set, which AppController.LoadFlow names: it plays as the main one.
	/// </summary>
	public class PreciseFlow : MainFlow {
	}
}
