/*
 * Runs the shop scene. It fades in, shows the rewarded-video coin amount from the remote value
 * ads/rewarded_video, hides the first bundle once bought, and counts the watch-video icon when it
 * first comes on screen or is first used. A finished video credits coins, holds them back on the
 * coin panel's display, shows a popup whose Ok spawns the coin effect, counts the watch and saves
 * progress.
 */
namespace Water
{
    using TMPro;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    using Five;
    using Albeza;

    public class ShopController : MonoBehaviour
    {
        /// <summary>
        /// Set at most once per scene instance, so the video-icon counter goes up at most once per
        /// shop visit.
        /// </summary>
        private bool isButtonWatchVideoVisible;

        public TextMeshProUGUI watchVideoRewardText;
        public Button buttonBundle1;
        public RectTransform buttonWatchVideo;

        private void Start()
        {
            PanelFade.Hide();

            watchVideoRewardText.text = "+" + RemoteVars.Get<int>("ads", "rewarded_video");

            // Calling Update directly runs the bundle and visibility checks before the first
            // frame.
            Update();
        }

        public void Back()
        {
            PanelFade.Show(() =>
            {
                PanelFade.Hide();
                SceneManager.UnloadSceneAsync("Shop");
            });
        }

        public void WatchVideo()
        {
            // A tap counts as seeing the icon if the visibility check in Update has not already
            // counted it.
            if (!isButtonWatchVideoVisible)
            {
                isButtonWatchVideoVisible = true;
				
				SecurePrefs.AddLong(AppController.TkStoreVideoIcon, 1);
            }
			
			SecurePrefs.AddLong(AppController.TkStoreVideoPush, 1);

            AppController.Instance.ShowRewardedAd(() =>
            {
                var reward = RemoteVars.Get<int>("ads", "rewarded_video");

                AppController.Instance.AddCoins(reward, "watch_video");

                // The coins are already added, so subtracting the reward keeps the old balance on
                // screen.
                PanelCoins.Instance.valueToBeAdded = reward;

                var popup = new MNPopup("Reward", "You received " + reward + " coins!");
                popup.AddAction("Ok", () =>
                {
                    // The coin effect starts from the pointer position read when Ok is pressed.
                    CurrencyEffectController.Instance.SpawnCoins(reward, Input.mousePosition, PanelCoins.Instance);
                });
                popup.Show();
				
				SecurePrefs.AddLong(AppController.TkStoreVideoWatch, 1);

                AlbezaController.Instance.SaveProgress();
            }, "Shop");
        }

        private void Update()
        {
            if(buttonBundle1.gameObject.activeSelf && AppController.Instance.HasBoughtBundle1)
            {
                buttonBundle1.gameObject.SetActive(false);
            }

            if (!isButtonWatchVideoVisible)
            {
                // The button counts as seen once any part of its vertical span lies within 0 to
                // Screen.height. E.g. corners spanning y -50 to 120 pass, while -300 to -10 do
                // not.
                Vector3[] worldCorners = new Vector3[4];
                buttonWatchVideo.GetWorldCorners(worldCorners);
                float maxY = Mathf.Max(worldCorners[0].y, worldCorners[1].y, worldCorners[2].y, worldCorners[3].y);
                float minY = Mathf.Min(worldCorners[0].y, worldCorners[1].y, worldCorners[2].y, worldCorners[3].y);

                if(maxY < 0 || minY > Screen.height)
                {
                    return;
                }

                isButtonWatchVideoVisible = true;

                SecurePrefs.AddLong(AppController.TkStoreVideoIcon, 1);
            }
        }
    }
}
