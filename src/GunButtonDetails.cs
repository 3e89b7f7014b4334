public class GunButtonDetails : ProductButtonBehavior
{
	public UILabel silenced;

	public UILabel reload;
	
	public override void InitButtonBehavior()
	{
	}
	
	public override void UpdateButtonBehavior()
	{
		// Sets "Silenced" whatever the isSilenced value is; non-gun products leave both labels
		// unchanged.
		if (productButton.product is GunEquippable)
		{
			silenced.text = "Silenced";
			reload.text = ((GunEquippable)productButton.product).reloadStyle.ToString();
		}
	}
}
