/*
 * Shows the not-enough-coins popup. The panel fades in, then the title and the two buttons pop in
 * one after another. Watching a rewarded ad runs the stored callback and then unloads the popup
 * scene.
 */
namespace Water
{
    using DG.Tweening;
    using System;
    using System.Collections;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.SceneManagement;

    using Five;

    public class NotEnoughCoinsController : SceneSingleton<NotEnoughCoinsController>
    {
        /// <summary>
        /// Set through SetCallback and run only after the rewarded ad completes. When it is null,
        /// the popup just unloads.
        /// </summary>
        private Action callback;

        public CanvasGroup canvasGroup;
        public TextMeshProUGUI titleText;
        public Button buttonWatchVideo, buttonShop;

        public void SetCallback(Action callback)
        {
            this.callback = callback;
        }

        private IEnumerator Start()
        {
            titleText.transform.localScale = Vector3.zero;
            buttonWatchVideo.transform.localScale = Vector3.zero;
            buttonShop.transform.localScale = Vector3.zero;

            canvasGroup.alpha = 0.0f;
            canvasGroup.DOFade(1.0f, 0.2f);

            // The pop-ins wait until the DOTween fade passes 0.9 alpha, and each one then starts
            // 0.1 s after the one before.
            while (canvasGroup.alpha < 0.9f)
            {
                yield return null;
            }

            titleText.transform.DOScale(1.0f, 0.33f).SetEase(Ease.OutBack);

            yield return Wait.For(0.1f);

            buttonWatchVideo.transform.DOScale(1.0f, 0.33f).SetEase(Ease.OutBack);

            yield return Wait.For(0.1f);

            buttonShop.transform.DOScale(1.0f, 0.33f).SetEase(Ease.OutBack);
        }

        public void Back()
        {
            SceneManager.UnloadSceneAsync("NotEnoughCoins");
        }

        public void WatchVideo()
        {
            AppController.Instance.ShowRewardedAd(() =>
            {
                if (callback != null)
                {
                    callback();
                }

                Back();
            }, "not_enough_coins");
        }

        public void GotoShop()
        {
            AppController.Instance.OpenShop();
        }
    }
}
