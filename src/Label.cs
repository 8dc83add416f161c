/*
 * Level item that only exposes a TextMeshPro text reference.
 */
using UnityEngine;
using TMPro;

namespace Water
{
	public class Label : Items.Item
	{
		public TextMeshPro text;
	}
}
