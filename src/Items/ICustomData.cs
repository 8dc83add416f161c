namespace Water.Items
{
	/// <summary>
	/// A piece that carries a free-form string from its level data; a flow reads it to pick out
	/// the pieces it watches.
	/// </summary>
	public interface ICustomData
	{
		string GetCustomData();
	}
}
