/*
 * Shows the coin balance and opens the shop when clicked. Enabled panels register in a static
 * list, so Instance returns the most recently enabled one, or null when none is active.
 */
namespace Water
{
    using System.Collections.Generic;
  
    using Five;

    public class PanelCoins : PanelCurrency
    {
        public static PanelCoins Instance
        {
            get
            {
                if (activePanelCoins.Count == 0)
                {
                    return null;
                }

                return activePanelCoins[activePanelCoins.Count - 1];
            }
        }

        protected override long GetCurrentValue()
        {
            return AppController.Instance.Coins;
        }

        /// <summary>
        /// Kept in the order the panels were enabled. OnDisable removes a panel, so Instance never
        /// returns a disabled one.
        /// </summary>
        private static List<PanelCoins> activePanelCoins = new List<PanelCoins>();

        private void OnEnable()
        {
            activePanelCoins.Add(this);
        }

        private void OnDisable()
        {
            activePanelCoins.Remove(this);
        }

        public void OnClick()
        {
            AppController.Instance.OpenShop();
        }
    }
}
