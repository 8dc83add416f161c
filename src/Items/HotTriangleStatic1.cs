using UnityEngine;
using Five;

namespace Water.Items
{
	/// <summary>
	/// Hot item type that relies entirely on HotItem.
	/// </summary>
	public class HotTriangleStatic1 : HotItem
	{
	}
}
