/*
 * Shop icon that, when clicked, equips the weapon at index WeaponID in PlayerManager.Weapons,
 * passing that weapon's RefId.
 */
using UnityEngine;

public class WeaponIconHandler : MonoBehaviour
{
	public UISprite Icon;

	public UILabel Name;

	public UILabel Price;

	public UISprite MainBG;

	public UISprite BottomBG;

	public int WeaponID;

	private void OnClick()
	{
        PlayerManager.Instance.EquipWeapon(PlayerManager.Instance.Weapons[WeaponID].RefId, false);
	}
}
