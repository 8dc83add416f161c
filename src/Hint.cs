/*
 * Draws a hint path through the given points and sizes a box collider to their bounding box plus
 * 0.1 on each axis, never below 0.1. An empty array gives a 0.1 by 0.1 box at the origin.
 */
using UnityEngine;
using Five;

namespace Water
{
	public class Hint : MonoBehaviour
	{
		public LineRenderer lineRenderer;
		public BoxCollider2D boxCollider;

		public void SetData(Vector2[] points)
		{
			var bound = new Bounds();
			var positions = new Vector3[points.Length];

			for (var i = 0; i < positions.Length; i++)
			{
				positions[i] = points[i].ToVector3();
				if (i == 0)
				{
					// Centring on the first point keeps the default origin out of the bounds.
					bound.center = positions[i];
				}
				bound.Encapsulate(positions[i]);
			}

			this.lineRenderer.positionCount = positions.Length;
			this.lineRenderer.SetPositions(positions);

			this.boxCollider.offset = bound.center;
			this.boxCollider.size = new Vector2(Mathf.Max(0.1f, bound.size.x + 0.1f), Mathf.Max(0.1f, bound.size.y + 0.1f));
		}
	}
}
