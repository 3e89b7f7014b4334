using UnityEngine;

/// <summary>
/// Extra behaviour on a ProductButton's object, for one kind of product: extra labels
/// (GunButtonDetails) or its own action instead of buying (ProdButAppAction, with
/// overridesBuyAction set).
/// </summary>
public class ProductButtonBehavior : MonoBehaviour
{
	[HideInInspector]
	public ProductButton productButton;
	[HideInInspector]
	public bool overridesBuyAction = false;

	/// <summary>
	/// Called once when the button gets its product.
	/// </summary>
	public virtual void InitButtonBehavior()
	{
	}

	/// <summary>
	/// Called each time the button redraws.
	/// </summary>
	public virtual void UpdateButtonBehavior()
	{
	}

	/// <summary>
	/// Called instead of buying when overridesBuyAction is set.
	/// </summary>
	public virtual void OverrideBuyClick()
	{
	}
}
