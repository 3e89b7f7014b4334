using UnityEngine;

/// <summary>
/// A label that shows how many of a consumable are left; InventoryManager pushes the count through
/// UpdateInventory once registered.
/// </summary>
public class InventoryLabel : InventoryListener
{
	public UILabel label;

	public string text
	{
		get { return Label.text; }
		set { Label.text = value; }
	}

	private UILabel Label
	{
		get
		{
			if (label == null)
			{
				label = GetComponent<UILabel>();
			}
			return label;
		}
	}

	public override void UpdateInventory(int count)
	{
		text = count.ToString();
	}
}
