/// <summary>
/// Holds a gun's reload, sound and explosion settings and whether it is silenced, and reports
/// itself to StoreManager as the Gun equip type; overrideUseDesc makes BuyGunPanel show productDesc
/// instead of its default text.
/// </summary>
public class GunEquippable : EquipableItem
{
	public enum ReloadType
	{
		Manual,
		SemiAuto,
		FullAuto
	}
	
	public float reloadTime = 1.3f;
	
	public float waitToReloadTime;
	
	public bool isSilenced;
	
	public GunEquippable.ReloadType reloadStyle;
	
	public string shotSoundPath = "Sounds/Game/Gun_Shot";
	public string reloadSoundPath = "Sounds/Game/shotgun-reload";

	public bool usesArrowDecal;
	public bool isExplosive;
	public float explosionRadius = 5.0f;
	public string explosionSoundPath = "Sounds/Game/explosion_1";
	public float explosionVolume = 1.0f;

	public bool overrideUseDesc;

	public override StoreManager.EquipType equipType ()
	{
		return StoreManager.EquipType.Gun;
	}
}
