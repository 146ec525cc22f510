/*
 * Saved state per weapon: purchase flag, unlock time starting at -1, and remaining reloads.
 */
using System;

[Serializable]
public class WeaponStore
{
	public bool WeaponPurchased;

	public int UnlockTimestamp = -1;

	public int RemainingReloadsAvailable;
}
