/*
 * Mirrors the main camera's orthographic size onto a second camera that renders into a
 * RenderTexture. It copies a world-space region of that texture into a new Texture2D, which is
 * handed to a callback at the end of the frame.
 */
using UnityEngine;
using Five;
using Albeza;

namespace Water {
    public class LineCamera : SceneSingleton<LineCamera> {
        public Camera targetCamera;

        private void Update() {
            this.targetCamera.orthographicSize = CameraEx.Instance.Camera.orthographicSize;
        }

        public void Crop(Bounds bounds, System.Action<Texture2D> callback) {
            StartCoroutine(CropCoroutine(bounds, callback));
        }

        private System.Collections.IEnumerator CropCoroutine(Bounds bounds, System.Action<Texture2D> callback) {
            yield return Wait.ForEndOfFrame;

            // The vertical extent (2 × ortho size) scales both axes, and offsetting by half of it
            // puts world 0 at the texture centre. E.g. size 5 gives 10 units, so bounds.min.x = -2
            // maps to (-2 + 5) / 10 = 0.3 of the width.
            float screenSizeInUnit = targetCamera.orthographicSize * 2;
            var newTexture = new Texture2D(
                (int)((bounds.size.x / screenSizeInUnit) * targetCamera.targetTexture.width),
                (int)((bounds.size.y / screenSizeInUnit) * targetCamera.targetTexture.height),
                TextureFormat.RGBA32,
                false
            );
            newTexture.filterMode = FilterMode.Point;

            float x = bounds.min.x + screenSizeInUnit * .5f;
            float y = bounds.min.y + screenSizeInUnit * .5f;
            var rect = new Rect(
                (x / screenSizeInUnit) * targetCamera.targetTexture.width,
                (y / screenSizeInUnit) * targetCamera.targetTexture.height,
                newTexture.width,
                newTexture.height
            );

            // ReadPixels reads from the active RenderTexture, so the camera's target is made
            // active first; Apply then uploads the copied pixels.
            RenderTexture.active = targetCamera.targetTexture;
            newTexture.ReadPixels(rect, 0, 0);
            newTexture.Apply();

            callback(newTexture);
        }
    }
}
