/*
 * Shows a store product's localized price and, when a value text is set, a remote integer keyed by
 * the id with the app-identifier prefix removed. A click starts the purchase.
 */
using UnityEngine;
using Five;
using TMPro;

namespace Water
{
	public class IAPItem : MonoBehaviour
	{
		public string id;
		public TextMeshProUGUI priceText;
		public TextMeshProUGUI valueText;

		private void Start()
		{
			this.priceText.text = IAPManager.Instance.GetProductCompletePrice(this.id);
			
			if (this.valueText != null)
			{
				this.valueText.text = RemoteVars.Get<int>("iap", this.id.Replace(Application.identifier + ".", string.Empty)).ToString();
			}
		}

		public void OnClick()
		{
			IAPManager.Instance.Purchase(this.id);
		}
	}
}
