using UnityEngine;
using Five;

namespace Water
{
	/// <summary>
	/// Saves what the main camera shows of a finished level, so level select can show the player's
	/// own solution.
	/// </summary>
	public class ThumbnailCapturer : SceneSingleton<ThumbnailCapturer>
	{
		public void Capture(long level, string filePrefix)
		{
			if (LineCamera.Instance == null)
			{
				return;
			}

			// The crop covers the whole view: orthographicSize is half its height in world units,
			// and the width follows the screen's aspect.
			var camera = CameraEx.Instance.Camera;
			var height = camera.orthographicSize * 2;
			var width = height * Screen.width / (float)Screen.height;
			var position = camera.transform.position;
			var bounds = new Bounds(new Vector3(position.x, position.y, 0), new Vector3(width, height, 0));

			LineCamera.Instance.Crop(bounds, texture => AppController.Instance.SaveLevelPreview(level, texture, filePrefix));
		}
	}
}
