/*
 * Grid entry for one level: shows its number, its earned stars, a check once any star is earned,
 * and a lock overlay. A click passes the level to onClick unless the entry is locked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Five;

namespace Water {
    public class LevelsItem : MonoBehaviour {
        public Action<long> onClick;
        public RawImage previewImage;
        public long level;
        public Image[] starImages;
        public Image checkImage;
        public TextMeshProUGUI levelText;
        public RectTransform panelLocked;

        [Header("Sprites")]
        public Sprite starActive;
        public Sprite starInactive;

        public void SetUnlocked(bool unlocked) {
            panelLocked.gameObject.SetActive(!unlocked);
        }

        /// <summary>
        /// Fills the first "stars" slots with the active sprite and the rest with the inactive one;
        /// e.g. 2 stars over 3 images gives active, active, inactive. It also writes the level
        /// number, so level must be set before this is called.
        /// </summary>
        public void SetStar(int stars) {
            for (int i = 0; i < starImages.Length; i++) {
                if (i < stars) {
                    starImages[i].sprite = starActive;
                } else {
                    starImages[i].sprite = starInactive;
                }
            }

            checkImage.gameObject.SetActive(stars > 0);
            levelText.text = level.ToString();
        }

        /// <summary>
        /// Frees the preview texture only when AppController reports a custom preview for this
        /// level.
        /// </summary>
        private void OnDestroy() {
            if (AppController.Instance.HasCustomLevelPreview(level, AppController.DefaultThumbnailPrefix)
                && previewImage.texture != null) {
                Destroy(previewImage.texture);
                previewImage.texture = null;
            }
        }

        public void OnClick() {
            // The visibility of the lock overlay, set by SetUnlocked, doubles as the locked state;
            // a locked entry shows a popup instead of calling onClick.
            if (panelLocked.gameObject.activeSelf) {
                var popup = new MNPopup("Locked",
                    "Complete previous levels to unlock.");
                popup.AddAction("Ok", () => {
                    // do nothing
                });
                popup.Show();
                return;
            }

            onClick(level);
        }
    }
}
