/*
 * Runs the level selection scene as two panels: a chapter list built in Start and a per-chapter
 * level grid built on demand. Chapter cards route clicks to Item_onClick, which shows a locked
 * popup or fades to the level grid. The grid is filled with LevelsItem entries, which load the
 * Game scene additively when chosen. Panel swaps happen inside PanelFade.Show callbacks, and
 * coroutines set scroll positions one frame later.
 */
using TMPro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Five;
using Albeza;

namespace Water {
    public class LevelsController : MonoBehaviour {
        [Header("UI")]
        public TextMeshProUGUI starText;

        [Header("Category")]
        public RectTransform panelCategory;
        public LevelsCategoryItem categoryPrefab;
        public ScrollRect categoryScrollRect;
        public RectTransform categoryContent;
        public RectTransform comingSoon;

        [Header("Levels")]
        public TextMeshProUGUI levelText;
        public TextMeshProUGUI levelStarText;
        public Slider levelCompletedBar;
        public TextMeshProUGUI levelCompletedText;
        public RectTransform panelLevels;
        public ScrollRect levelScrollRect;
        public RectTransform levelContent;
        public LevelsItem levelPrefab;

        /// <summary>
        /// Entries for the chapter currently shown; ClearLevels destroys them before another
        /// chapter is built.
        /// </summary>
        private List<LevelsItem> levelItems = new List<LevelsItem>();

        void Start() {
            PanelFade.Hide(null);

            panelCategory.gameObject.SetActive(true);
            panelLevels.gameObject.SetActive(false);

            int unlocked = 0;
            // Chapters are 1-based, and chapter i covers levels (i-1)×LevelsPerChapter+1 through
            // i×LevelsPerChapter; e.g. with 10 per chapter, chapter 2 is levels 11-20.
            for (int i = 1; i <= AppController.Instance.ChapterCount; i++) {
                int starCount = 0;
                int start = ((i - 1) * AppController.LevelsPerChapter) + 1;
                int end = i * AppController.LevelsPerChapter;
                for (int j = start; j <= end; j++) {
                    starCount += AppController.Instance.GetLevelStars(j);
                }
                var isUnlocked = AppController.Instance.IsChapterUnlocked(i);
                var item = Instantiate(categoryPrefab, categoryContent);
                item.gameObject.SetActive(true);
                // Each level can earn up to 3 stars, so the tally's denominator is
                // LevelsPerChapter × 3.
                item.SetContent(i, AppController.Instance.GetLevelPreview(start, AppController.DefaultThumbnailPrefix), start + "-" + end, starCount + "/" + (AppController.LevelsPerChapter * 3), start, isUnlocked);
                item.onClick += Item_onClick;

                // Counts the unlocked chapters; SnapChapter turns the count into a scroll
                // position.
                if (isUnlocked) unlocked += 1;
            }

            levelText.text = "1-" + AppController.Instance.LevelCount;
            starText.text = AppController.Instance.CurrentStars + "/" + AppController.Instance.LevelCount * 3;
            // Keeps the coming-soon entry after all the chapter cards just instantiated.
            comingSoon.SetAsLastSibling();

            StartCoroutine(SnapChapter(unlocked));
        }

        /// <summary>
        /// Unloads assets left unreferenced once this controller is destroyed.
        /// </summary>
        private void OnDestroy() {
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Removes entries from the front until the list is empty, destroying each entry's object.
        /// </summary>
        private void ClearLevels() {
            while (levelItems.Count > 0) {
                var item = levelItems[0];
                levelItems.RemoveAt(0);
                Destroy(item.gameObject);
            }
        }

        private void AddLevel(int level) {
            var item = Instantiate(levelPrefab, levelContent);
            item.gameObject.SetActive(true);
            item.level = level;
            item.previewImage.texture = AppController.Instance.GetLevelPreview(level, AppController.DefaultThumbnailPrefix);
            item.SetStar(AppController.Instance.GetLevelStars(level));
            item.SetUnlocked(AppController.Instance.IsLevelUnlocked(level));
            // Choosing a level disables input during the fade. The fade callback re-enables it,
            // unloads this scene, sets the game info to mode "main" with that level, and loads
            // Game additively.
            item.onClick = (l) => {
                AppController.Instance.ChooseLevel(l);

                AlbezaController.Instance.DisableInput();
                PanelFade.Show(() => {
                    AlbezaController.Instance.EnableInput();
                    SceneManager.UnloadSceneAsync("Levels");
                    GameController.SetGameInfo("main", l);
                    SceneManager.LoadScene("Game", LoadSceneMode.Additive);
                });
            };
            levelItems.Add(item);
        }

        public void Home() {
            SecurePrefs.AddLong(AppController.TkHomePush, 1);
            // Input is disabled for the length of the fade and re-enabled in its callback before
            // the main scene restarts.
            AlbezaController.Instance.DisableInput();
            PanelFade.Show(() => {
                AlbezaController.Instance.EnableInput();
                SceneManager.UnloadSceneAsync("Levels");
                MainController.Instance.Start();
            });
        }

        /// <summary>
        /// Input is not disabled here; the panels swap back to chapters inside the PanelFade.Show
        /// callback, which also hides the fade.
        /// </summary>
        public void BackToChapter() {
            PanelFade.Show(
                () => {
                    PanelFade.Hide(null);
                    panelCategory.gameObject.SetActive(true);
                    panelLevels.gameObject.SetActive(false);
                    ClearLevels();
                });
        }

        public void Item_onClick(int chapter) {
            // A locked chapter shows a popup with the stars still needed and never opens the level
            // panel.
            if (!AppController.Instance.IsChapterUnlocked(chapter)) {
                var popup = new MNPopup("Locked",
                    "Collect " + AppController.Instance.GetStarsNeededInChapter(chapter) + " stars to unlock more levels.");
                popup.AddAction("Ok", () => {
                    // do nothing
                });
                popup.Show();
                return;
            }

            PanelFade.Show(
                () => {
                    PanelFade.Hide(null);
                    panelCategory.gameObject.SetActive(false);
                    panelLevels.gameObject.SetActive(true);
                    ClearLevels();

                    int start = ((chapter - 1) * AppController.LevelsPerChapter) + 1;
                    int end = chapter * AppController.LevelsPerChapter;
                    levelText.text = "LEVEL " + start + "-" + end;
                    int completed = 0;
                    int stars = 0;
                    // start advances after each AddLevel, so the loop walks the chapter's levels
                    // in order, and completed counts the levels with at least one star.
                    for (int i = 0; i < AppController.LevelsPerChapter; i++) {
                        var star = AppController.Instance.GetLevelStars(start);
                        if (star > 0) {
                            completed += 1;
                        }
                        stars += star;
                        AddLevel(start++);
                        // Started once per level with the completed count so far; each resumes a
                        // frame later and sets the scroll position.
                        StartCoroutine(SnapLevel(completed));
                    }

                    levelStarText.text = stars + "/" + (AppController.LevelsPerChapter * 3);
                    levelCompletedBar.maxValue = AppController.LevelsPerChapter;
                    levelCompletedBar.value = completed;
                    levelCompletedText.text = completed + "/" + AppController.LevelsPerChapter;
                });
        }

        private System.Collections.IEnumerator SnapChapter(int chapterUnlocked) {
            yield return null;

            // Maps the unlocked count to a normalized scroll position, where 1 is the top. E.g.
            // with 5 chapters and 3 unlocked: 1 - (1.5 / 4) = 0.625. With 1 unlocked the result is
            // 1.125, which is clamped to 1.
            categoryScrollRect.verticalNormalizedPosition = Mathf.Clamp(1f - ((chapterUnlocked - 1.5f) / (AppController.Instance.ChapterCount - 1)), 0, 1);
        }

        private System.Collections.IEnumerator SnapLevel(int levelCompleted) {
            yield return null;
            // Fewer than 4 completed shows the top, 4 or 5 shows the middle, and 6 or more shows
            // the bottom.
            if (levelCompleted < 4) {
                levelScrollRect.verticalNormalizedPosition = 1;
            } else if (levelCompleted < 6) {
                levelScrollRect.verticalNormalizedPosition = 0.5f;
            } else {
                levelScrollRect.verticalNormalizedPosition = 0;
            }
        }
    }
}
