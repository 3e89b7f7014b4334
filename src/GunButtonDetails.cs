public class GunButtonDetails : ProductButtonBehavior
{
	public UILabel silenced;

	public UILabel reload;
	
	public override void InitButtonBehavior()
	{
	}
	
	public override void UpdateButtonBehavior()
	{
		// Reads "Silenced" only for a silenced gun; non-gun products leave both labels unchanged.
		if (productButton.product is GunEquippable)
		{
			silenced.text = ((GunEquippable)productButton.product).isSilenced ? "Silenced" : "";
			reload.text = ((GunEquippable)productButton.product).reloadStyle.ToString();
		}
	}
}
