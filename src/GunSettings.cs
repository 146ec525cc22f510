/// <summary>
/// Groups inspector-editable options for one gun; fragmentation, warm-up time and the barrel spin
/// handler default to off, zero or empty.
/// </summary>
[System.Serializable]
public class GunSettings
{
	public MuzzleFlash GunMuzzleFlash;
	
	public bool IsAutomaticWeapon;

	public bool DoBulletsFragmentation = false;
	
	public float WeaponWarmupTime = 0;
	
	public MinigunBarrelSpinHandler WeaponBarrelSpinHandler = null;
}
