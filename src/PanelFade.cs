/*
 * Full-screen fade singleton. Show raises the alpha by 3 per second to opaque while blocking
 * input, then runs its callback. Hide snaps to opaque, unblocks input, fades out at the same rate,
 * deactivates the object and then runs its callback. Starting one direction stops the other, and
 * isFading is true while either coroutine runs.
 */
namespace Water
{
    using System;
    using System.Collections;
    using UnityEngine;

    using Five;

    public class PanelFade : Singleton<PanelFade>
    {       
        public bool isFading
        {
            get { return showCoroutine != null || hideCoroutine != null; }
        }

        private Coroutine showCoroutine;
        private Coroutine hideCoroutine;

        [SerializeField]
        private CanvasGroup canvasGroup;

        public CanvasGroup CanvasGroup
        {
            get { return canvasGroup; }
        }
        
        protected override void Awake()
        {
            base.Awake();

            canvasGroup.alpha = 0.0f;
        }

        private void ShowFade(Action action)
        {
            if (hideCoroutine != null)
            {
                StopCoroutine(hideCoroutine);
                hideCoroutine = null;
            }

            canvasGroup.blocksRaycasts = true;

            // Reactivating from hidden starts the fade at alpha 0.
            if (!gameObject.activeSelf)
            {
                canvasGroup.alpha = 0.0f;
                gameObject.SetActive(true);
            }

            // A Show that arrives while another Show is running is ignored along with its action,
            // so only the first callback runs.
            if(showCoroutine == null)
            {
                showCoroutine = StartCoroutine(ShowCoroutine(action));
            }
        }

        private void HideFade(Action action = null)
        {
            // Calling Hide on an inactive panel does nothing, and its action is never run.
            if (!gameObject.activeSelf)
            {
                return;
            }

            if (showCoroutine != null)
            {
                StopCoroutine(showCoroutine);
                showCoroutine = null;
            }

            // Alpha snaps to 1 even if a Show was only partway done. Raycasts are unblocked at
            // once, so input passes through during the fade-out.
            canvasGroup.alpha = 1.0f;
            canvasGroup.blocksRaycasts = false;

            if (hideCoroutine == null)
            {
                hideCoroutine = StartCoroutine(HideCoroutine(action));
            }
        }

        private IEnumerator ShowCoroutine(Action action = null)
        {           
            // At 3 per second a full fade takes about a third of a second, e.g. about 20 frames at
            // 60 fps.
            while(canvasGroup.alpha < 1.0f)
            {
                yield return null;

                canvasGroup.alpha += 3.0f * Time.deltaTime;
            }

            canvasGroup.alpha = 1.0f;
            showCoroutine = null;

            if (action != null)
            {
                action();
            }            
        }

        private IEnumerator HideCoroutine(Action action = null)
        {
            while(canvasGroup.alpha > 0.0f)
            {
                yield return null;

                canvasGroup.alpha -= 3.0f * Time.deltaTime;
            }

            // The object is deactivated and hideCoroutine cleared before the callback, so isFading
            // is already false when the callback runs.
            canvasGroup.alpha = 0.0f;
            gameObject.SetActive(false);
            hideCoroutine = null;

            if(action != null)
            {
                action();
            }
        }

        public static void Show(Action action = null)
        {
            PanelFade.Instance.ShowFade(action);
        }

        public static void Hide(Action action = null)
        {
            PanelFade.Instance.HideFade(action);
        }
    }
}
