/*
 * Product button behaviour that replaces buying with opening the item's URL.
 */
using UnityEngine;
public class ProdButAppAction : ProductButtonBehavior
{
	private void Start()
	{
		this.overridesBuyAction = true;
	}
	public override void InitButtonBehavior()
	{
	}
	public override void UpdateButtonBehavior()
	{
	}
	/// <summary>
	/// Expects the ProductButton on the same object to hold an AppActionItem; any other product
	/// type makes the cast throw InvalidCastException.
	/// </summary>
	public override void OverrideBuyClick()
	{
		ProductButton productButton = base.gameObject.GetComponent<ProductButton>();
		AppActionItem appActionItem = (AppActionItem)productButton.product;
		Application.OpenURL(appActionItem.appActionURL);
	}
}
