/*
 * Once, at start, moves this object to the world point under a UI rect, plus an offset.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Water {
	public class FollowUI : MonoBehaviour {
		public RectTransform rectTransform;
		public Vector3 offset;

		private void Start() {
			transform.position = Camera.main.ScreenToWorldPoint(rectTransform.position) + offset;
		}
	}
}
