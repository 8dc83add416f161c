namespace Water
{
    using UnityEngine;
    using UnityEngine.UI;

    using DG.Tweening;
    using Five;

    /// <summary>
    /// Flies coin or hint icons from a screen position into a currency panel. The panel holds the
    /// amount back in valueToBeAdded and counts it in as the icons land.
    /// </summary>
    public class CurrencyEffectController : Singleton<CurrencyEffectController>
    {
        private const int MaxIcons = 10;
        private const float Duration = 0.5f;
        private const float Stagger = 0.05f;

        /// <summary>
        /// A screen-space rect at the screen origin, so screen positions serve as anchored
        /// positions.
        /// </summary>
        public RectTransform container;
        public Sprite coinSprite;
        public Sprite hintSprite;

        public void SpawnCoins(long amount, Vector3 position, PanelCoins panel)
        {
            SpawnCoins(amount, position, panel, Color.white);
        }

        public void SpawnCoins(long amount, Vector3 position, PanelCoins panel, Color color)
        {
            Spawn("coin", coinSprite, amount, position, panel, color);
        }

        public void SpawnHints(long amount, Vector3 position, PanelHints panel)
        {
            SpawnHints(amount, position, panel, Color.white);
        }

        public void SpawnHints(long amount, Vector3 position, PanelHints panel, Color color)
        {
            Spawn("hint", hintSprite, amount, position, panel, color);
        }

        private void Spawn(string name, Sprite sprite, long amount, Vector3 position, PanelCurrency panel, Color color)
        {
            if (panel == null || amount <= 0)
            {
                return;
            }

            panel.valueToBeAdded = amount;

            // One icon per unit for small amounts; larger ones are shared out and the last icon
            // carries the remainder, so the panel ends exactly at 0.
            int count = (int)System.Math.Min(amount, MaxIcons);
            long share = amount / count;
            Vector2 target = panel.transform.position;

            for (int i = 0; i < count; i++)
            {
                long value = i == count - 1 ? amount - share * (count - 1) : share;

                GameObject icon = new GameObject(name, typeof(RectTransform), typeof(Image));
                icon.transform.SetParent(container, false);

                Image image = icon.GetComponent<Image>();
                image.sprite = sprite;
                image.color = color;

                RectTransform rectTransform = icon.GetComponent<RectTransform>();
                rectTransform.anchoredPosition = position;
                rectTransform.DOAnchorPos(target, Duration + i * Stagger).OnComplete(() =>
                {
                    // The panel may have gone with its scene while the icon was flying.
                    if (panel != null)
                    {
                        panel.valueToBeAdded = System.Math.Max(0, panel.valueToBeAdded - value);
                    }

                    Destroy(icon);
                });
            }
        }
    }
}
