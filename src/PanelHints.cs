/*
 * Shows the hint count. Enabled panels register in a static list, so Instance returns the most
 * recently enabled one, or null when none is active.
 */
namespace Water
{
    using System.Collections.Generic;

    using Five;

    public class PanelHints : PanelCurrency
    {
        public static PanelHints Instance
        {
            get
            {
                if (activePanelHints.Count == 0)
                {
                    return null;
                }

                return activePanelHints[activePanelHints.Count - 1];
            }
        }

        protected override long GetCurrentValue()
        {
            return AppController.Instance.Hints;
        }

        private static List<PanelHints> activePanelHints = new List<PanelHints>();

        private void OnEnable()
        {
            activePanelHints.Add(this);
        }

        private void OnDisable()
        {
            activePanelHints.Remove(this);
        }
    }
}
