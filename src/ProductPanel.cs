using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The sniper game's store: a list of ProductButtons, one per visible product, each made from the
/// product's buttonPrefab (or defaultButtonPrefab) and stacked downwards under listRoot.
/// </summary>
public class ProductPanel : MenuModalDialog
{
	public bool pauseWhenShown = false;

	public GameObject defaultButtonPrefab;
	public Transform listRoot;
	public float buttonSpacing = 110f;

	private List<ProductButton> productButtons = new List<ProductButton>();

	protected override void Awake()
	{
		ObjectBroker.Register(this);
		base.Awake();
	}

	public void Show()
	{
		if (InAppPurchase.instance != null)
		{
			InAppPurchase.instance.OnIapPanelOpen();
		}

		base.Show(pauseWhenShown);

		if (productButtons.Count == 0)
		{
			BuildList();
		}
		RefreshButtons();
	}

	public void CloseClicked()
	{
		Dismiss();
	}

	public void RefreshButtons()
	{
		foreach (ProductButton button in productButtons)
		{
			button.UpdateButton();
		}
	}

	private void BuildList()
	{
		Transform parent = (listRoot != null) ? listRoot : transform;
		float y = 0f;

		foreach (StoreItem item in StoreManager.instance.GetStoreItems())
		{
			// Cloud prices may hide an item or change its text.
			StoreManager.instance.UpdateCloudPrices(item);
			if (!item.isVisible || (item.isHiddenIfOwned && item.isOwned()))
			{
				continue;
			}

			GameObject prefab = (item.buttonPrefab != null) ? item.buttonPrefab : defaultButtonPrefab;
			if (prefab == null)
			{
				continue;
			}

			GameObject go = NGUITools.AddChild(parent.gameObject, prefab);
			go.name = "Product_" + item.productKey;
			go.transform.localPosition = new Vector3(0f, y, 0f);
			y -= buttonSpacing;

			ProductButton button = go.GetComponent<ProductButton>();
			if (button == null)
			{
				UtilScript.LogError("ProductPanel - button prefab for " + item.productKey + " has no ProductButton");
				Destroy(go);
				continue;
			}
			button.Init(item, this);
			productButtons.Add(button);
		}
	}
}
