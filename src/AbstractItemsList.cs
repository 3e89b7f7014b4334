/*
 * Base for store list components: subclasses load item buttons all at once, by category or by
 * subcategory, and unload them, and callers can subscribe to onFinishedLoading. Equipped buttons
 * are tracked per equip type in typeToEquipped. The cancel, reset, resize and subcategory hooks do
 * nothing unless a subclass overrides them.
 */
using System.Collections.Generic;
using UnityEngine;
public abstract class AbstractItemsList : MonoBehaviour
{
	public delegate void OnFinishedLoading();
	public AbstractItemsList.OnFinishedLoading onFinishedLoading;
	public List<ItemButton> storeItemButtons;
	public Dictionary<StoreManager.EquipType, ItemButton> typeToEquipped = new Dictionary<StoreManager.EquipType, ItemButton>();
	public void UpdateAffordability()
	{
		if (this.storeItemButtons != null)
		{
			using (List<ItemButton>.Enumerator enumerator = this.storeItemButtons.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ItemButton current = enumerator.Current;
				}
			}
		}
	}
	public abstract void LoadListItems(List<int> predefinedList = null);
	public abstract void LoadListItemsByCategory(params StoreManager.CategoryType[] categories);
	public virtual void LoadListItemsBySubCategory(string[] subCategory)
	{
	}
	public virtual void ListItemResized()
	{
	}
	public abstract void UnloadListItems();
	public virtual void CancelLoad()
	{
	}
	public virtual void ResetIsLoading()
	{
	}
}
