/*
 * Serializable saved state per vehicle: mileage, unlock time, damage, purchase and destruction.
 */
using System;

[Serializable]
public class VehicleStore
{
	public float MilesDriven;

	public int UnlockTimestamp = -1;

	public VehicleStatusData VehicleDamage = new VehicleStatusData();

	public bool VehiclePurchased;

	public bool IsDestroyed;
}
