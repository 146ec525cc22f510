/*
 * Serializable condition record for one vehicle: a float per part that starts at 1, plus engine
 * temperature, a hydrolock level and stored mesh deformation data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class VehicleStatusData
{
	public float FrontBumper = 1f;

	public float Radiator = 1f;

	public float Engine = 1f;

	public float FLWheel = 1f;

	public float FRWheel = 1f;

	public float LeftDoor = 1f;

	public float RightDoor = 1f;

	public float RLWheel = 1f;

	public float RRWheel = 1f;

	public float LeftBumper = 1f;

	public float RightBumper = 1f;

	public float FuelTank = 1f;

	public float Exhaust = 1f;

	/// <summary>
	/// EngineTemperature and Hyrolock start at zero, unlike the part values above.
	/// </summary>
	public float EngineTemperature;

	public float Hyrolock;

	/// <summary>
	/// Deformation is kept as a mesh id map and three parallel byte lists, one for each axis.
	/// </summary>
	public Dictionary<int, int> EVPMainMeshId = new Dictionary<int, int>();

	public List<byte> EVPMainMeshDamageX = new List<byte>();

	public List<byte> EVPMainMeshDamageY = new List<byte>();

	public List<byte> EVPMainMeshDamageZ = new List<byte>();
}
