/*
 * Base for currency counters. Each frame it shows the subclass's current value minus
 * valueToBeAdded, and rewrites the text only when that number changes.
 */
namespace Water
{
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class PanelCurrency : MonoBehaviour
    {
        public TextMeshProUGUI valueText;

        [HideInInspector]
        public long valueToBeAdded;
        [HideInInspector]
        public Image image;

        /// <summary>
        /// Starting at -1 makes the first Update write the text for any non-negative value.
        /// </summary>
        private long lastValue = -1;

        private void Start()
        {
            image  = GetComponentInChildren<Image>();            

            Update();
        }
        
        private void Update()
        {
            var value = GetCurrentValue() - valueToBeAdded;

            if (lastValue != value)
            {
                lastValue = value;
                valueText.text = lastValue.ToString();
            }
        }

        protected virtual long GetCurrentValue()
        {
            return 0;
        }
    }
}
