using UnityEngine;

/// <summary>
/// A label that shows a consumable's count (coins by default) and follows its changes.
/// </summary>
public class ConsumablesWidgetNGUI : MonoBehaviour
{
	public InventoryManager.ComsumableType consumableType = InventoryManager.ComsumableType.Coins;
	public UILabel countLabel;

	void Start()
	{
		if (countLabel == null)
		{
			countLabel = GetComponentInChildren<UILabel>();
		}
		if (countLabel != null && InventoryManager.instance != null)
		{
			InventoryManager.instance.RegisterConsumableText(consumableType, countLabel);
		}
	}
}
