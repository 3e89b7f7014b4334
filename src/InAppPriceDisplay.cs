using UnityEngine;

/// <summary>
/// Shows the store's localized price of the in-app product ProductIdentifier (an Apple or Google
/// product id, or a product key) in a label, once the billing service has sent the prices. Until
/// then the label keeps what it shows.
/// </summary>
public class InAppPriceDisplay : MonoBehaviour
{
	public UILabel priceLabel;

	public string ProductIdentifier;

	void Awake()
	{
		if (priceLabel == null)
		{
			priceLabel = GetComponent<UILabel>();
		}
	}

	void Update()
	{
		if (priceLabel == null || string.IsNullOrEmpty(ProductIdentifier) || InAppPurchase.instance == null)
		{
			return;
		}

		string price = string.Empty;
		StoreItem item = (StoreManager.instance != null) ? StoreManager.instance.GetProductAmbiguousKey(ProductIdentifier) : null;
		if (item != null)
		{
			price = InAppPurchase.instance.GetPrice(item);
		}
		else
		{
			price = InAppPurchase.instance.GetPrice(ProductIdentifier);
		}

		if (!string.IsNullOrEmpty(price) && priceLabel.text != price)
		{
			priceLabel.text = price;
		}
	}
}
