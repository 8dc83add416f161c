using UnityEngine;
using Five;

namespace Water.Items
{
	/// <summary>
	/// Pinned shape with no behaviour beyond PinShapeBase.
	/// </summary>
	public class PinShape5 : PinShapeBase
	{
	}
}
