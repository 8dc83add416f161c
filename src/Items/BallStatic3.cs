/*
 * Level item type that relies entirely on the base Item behaviour.
 */
using UnityEngine;
using Five;

namespace Water.Items
{
	public class BallStatic3 : Item
	{
	}
}
