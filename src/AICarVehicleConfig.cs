using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-vehicle tuning values kept as one serialisable block so they can be edited in the inspector.
/// </summary>
[System.Serializable]

public class AICarVehicleConfig
{
    public List<Transform> WheelTransforms = new List<Transform>(); // This list holds "wheel meshes" for the vehicle.
    public List<Vector3> FrontWheelsInitalRotations = new List<Vector3>(); // This list holds initial rotations for front wheel meshes.
    public List<Vector3> RearWheelsInitialRotations = new List<Vector3>(); // This list holds initial rotations for rear  wheel meshes.
    public List<WheelCollider> FrontWheels = new List<WheelCollider>(); // This list holds front "wheel colliders" for the vehicle.
    public List<WheelCollider> RearWheels = new List<WheelCollider>(); // This list holds rear "wheel colliders" for the vehicle.
    public Vector3 CenterOfMass; // This is a static value of the vehicles center of mass.
    public float RigidbodyDrag = 0.05f; // This is the actual rigidbody drag set for the vehicle as explained in the documentation.
    public float ForwardStiffness; // This is a preset value for forward sitffness.
    public float SidewaysStiffness; // This is a preset value for sideways stiffness.

    [Header("Control Related Config")]

    // These two variables are only used for wanted maximum steering for the vehicle.
    public float MaxSteer = 20f;
    public float MaxSpeed = 80f;

    /// <summary>
    /// Example with the defaults: at SpeedPercent 0.85 the scaled term is 1 - (0.15 / 0.3) = 0.5,
    /// which clamps up to 0.9, so the steer factor stays between 0.9 and 1.
    /// </summary>
    public float SpeedPercentLimitSteer = 0.7f; // If the actual speed percent is lower then this value, the steering will be limited to MaxSteer. Otherwise, steering is between [1f - MaxSteerLimit] * MaxSteerLimit.
    public float MaxSteerLimit = 0.9f; // Limits the steering value to be stronger based on the speed.

    // These two variables are used for breaking and friction.
    public float Slip = 1f;
    public float Drag = 1f;

    /// <summary>
    /// Brake torque is scaled by this value as well, so changing it changes braking strength along
    /// with drive.
    /// </summary>
    public float ForceAmount = 5500f; // This is the "motorTorque" value in each wheels which needs this constant variable to pass through.
    public float DamageTaken; // This is the total damage the vehicle has taken.
}
