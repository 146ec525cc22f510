using System;
using UnityEngine;

/// <summary>
/// Serializable so the three points can be assigned in the inspector as one field.
/// </summary>
[Serializable]
public class SpawnTransforms
{
    /// <summary>
    /// The main player / vehicle spawn point
    /// </summary>
	public Transform MainSpawnTransform;

    /// <summary>
    /// The hospital player spawn point
    /// </summary>
    public Transform HospitalPlayerSpawnTransform;

    /// <summary>
    /// The hospital vehicle spawn point
    /// </summary>
    public Transform HospitalVehicleSpawnTransform;
}
