/*
 * Chapter card in level selection: shows a preview, the level range, a star tally and a lock
 * overlay with the stars required. It reports its chapter number through onClick.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Five;

namespace Water {
    public class LevelsCategoryItem : MonoBehaviour {
        public Action<int> onClick;
        public RawImage previewImage;
        public TextMeshProUGUI levelText;
        public TextMeshProUGUI starText;
        public RectTransform panelLocked;
        public TextMeshProUGUI starNeededText;

        private int chapter;
        private int startLevel;

        public void SetContent(int chapter, Texture2D preview, string title, string star, int startLevel, bool isUnlocked) {
            this.chapter = chapter;
            this.startLevel = startLevel;
            previewImage.texture = preview;
            levelText.text = title;
            starText.text = star;
            panelLocked.gameObject.SetActive(!isUnlocked);
            starNeededText.text = AppController.Instance.GetStarsNeededInChapter(chapter).ToString();
        }

        /// <summary>
        /// The texture is destroyed only when AppController reports a custom preview for the
        /// chapter's first level; otherwise it is left untouched.
        /// </summary>
        private void OnDestroy() {
            if (AppController.Instance.HasCustomLevelPreview(startLevel, AppController.DefaultThumbnailPrefix)
                && previewImage.texture != null) {
                Destroy(previewImage.texture);
                previewImage.texture = null;
            }
        }

        /// <summary>
        /// Invokes the delegate directly, so a handler must be attached before the card is clicked;
        /// LevelsController subscribes with +=.
        /// </summary>
        public void OnClick() {
            onClick(chapter);
        }
    }
}
