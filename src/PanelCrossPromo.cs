/*
 * Keeps the cross-promo thumbnail lined up with this rect, converting the rect to top-left screen
 * pixels each frame. The first time preloading is permitted, it preloads and shows the thumbnail,
 * then shows it again whenever the rect moves or resizes or this instance has not yet shown it.
 * The setup flag and the last rect are static and shared by every instance. Disabling a panel
 * hides the thumbnail and refreshes it when allowed, and removing ads deactivates the panel.
 */
namespace Water
{
    using UnityEngine;

    using Five;
    using Albeza;

    /// <summary>
    /// Places the cross-promo thumbnail over this rect; the thumbnail is drawn by the Albeza
    /// library, not by Unity UI.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class PanelCrossPromo : MonoBehaviour
    {
        /// <summary>
        /// Static, so once any instance has preloaded the thumbnail, no instance preloads it again.
        /// </summary>
        private static bool initialized = false;
        /// <summary>
        /// The last rect any instance passed to Show. Comparing against it skips Show calls when
        /// nothing moved.
        /// </summary>
        private static Rect lastRect;

        private RectTransform rectTransform;
        /// <summary>
        /// False after each disable until this instance has shown the thumbnail, which forces one
        /// Show even when the rect matches lastRect.
        /// </summary>
        private bool localInitialized;

        public RectTransform frame;
        public RectTransform placeholder;

        private void Awake()
        {
            if (rectTransform == null)
            {
                rectTransform = GetComponent<RectTransform>();
            }

            frame.gameObject.SetActive(false);
            placeholder.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            if (AlbezaController.IsReady && AlbezaController.Instance.HasRemoveAds)
            {
                gameObject.SetActive(false);
                return;
            }

            if (rectTransform == null)
            {
                rectTransform = GetComponent<RectTransform>();
            }
        }

        private void OnDisable()
        {
            if (initialized)
            {
                Albeza.UI.CrossPromo.Thumbnail.Hide();

                if (AlbezaController.IsReady && AlbezaController.Instance.IsAllowedToPreloadAds)
                {
                    Albeza.UI.CrossPromo.Thumbnail.Refresh();
                }
            }

            localInitialized = false;
        }

        private void Update()
        {
            // Nothing is placed while the x scale is zero, because the computed rect would have
            // zero width.
            if (transform.localScale.x == 0) return;

            if (AlbezaController.IsReady)
            {
                if (AlbezaController.Instance.HasRemoveAds)
                {
                    gameObject.SetActive(false);
                    return;
                }

                var rect = RectToScreenSpace();

                if (!initialized)
                {
                    var canPreload = true;

                    // Preloading waits for confirmed GDPR consent when GDPR applies, and for
                    // preload permission. Until both hold, the check repeats every frame.
                    if(AlbezaController.Instance.IsGDPRApplicable == true && !AlbezaController.Instance.IsGDPRConsentConfirmed)
                    {
                        canPreload = false;
                    }

                    if (!AlbezaController.Instance.IsAllowedToPreloadAds)
                    {
                        canPreload = false;
                    }

                    if (canPreload)
                    {
                        Albeza.UI.CrossPromo.Thumbnail.Preload(false);
                        initialized = true;
                        ForceShow(rect);
                        Debug.Log("Cross Promo initialized");
                    }
                }

                if (initialized)
                {
                    if (rect.x != lastRect.x || rect.y != lastRect.y || rect.width != lastRect.width || rect.height != lastRect.height || !localInitialized)
                    {
                        ForceShow(rect);
                        Debug.Log("Cross Promo adjusted");
                        localInitialized = true;
                    }
                }
            }
        }

        private void ForceShow(Rect rect)
        {
            // Position and size are passed as fractions of the screen, with the z rotation
            // negated. E.g. a 540x200 rect at (270, 100) on a 1080x1920 screen gives 0.25, about
            // 0.052, 0.5 and about 0.104.
            Albeza.UI.CrossPromo.Thumbnail.Show(rect.x / Screen.width, rect.y / Screen.height, rect.width / Screen.width, rect.height / Screen.height, -transform.rotation.eulerAngles.z);
            lastRect = rect;
        }

        /// <summary>
        /// Treats transform.position as screen pixels and flips y against Screen.height for a
        /// top-left origin. Size is the rect scaled by lossyScale, and the pivot offset moves x and
        /// y to the top-left corner. E.g. pivot (0.5, 0.5), size 200x100 and position (500, 800) on
        /// a 1920-high screen give (400, 1070, 200, 100).
        /// </summary>
        public Rect RectToScreenSpace()
        {
            var size = Vector2.Scale(rectTransform.rect.size, transform.lossyScale);
            var rect = new Rect(transform.position.x, Screen.height - transform.position.y, size.x, size.y);
            rect.x -= (rectTransform.pivot.x * size.x);
            rect.y -= ((1.0f - rectTransform.pivot.y) * size.y);
            return rect;
        }
    }
}
