/*
 * Board store item whose ownership and equippability can come from an owning bundle.
 */
using UnityEngine;
public class BoardItem : Store3DItem
{
	public string boardName;
	public ProductBundle belongsToBundle;
	public override StoreManager.EquipType equipType()
	{
		return StoreManager.EquipType.Board;
	}
	/// <summary>
	/// When belongsToBundle is set, only the bundle's ownership counts, so owning the board
	/// directly does not make this return true.
	/// </summary>
	public bool isBoardOwned()
	{
		if (this.belongsToBundle != null)
		{
			return StoreManager.instance.isOwned(this.belongsToBundle);
		}
		return StoreManager.instance.isOwned(this);
	}
	public override bool isEquippable()
	{
		if ((base.isDefault || StoreManager.instance.isOwned(this)) && this is EquipableItem)
		{
			return true;
		}
		return this.belongsToBundle != null && this.belongsToBundle.isOwned();
	}
}
