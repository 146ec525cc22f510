using System;

/// <summary>
/// Plain serialisable record of one AI car's wanted inputs and derived readings; it does no work
/// itself, so every value here only has meaning once a controller fills it in.
/// </summary>
[Serializable]
public class AICarInputs
{
    // Holds data on what the AI wants to do
    public float InputAcceleration; // This controls the overall acceleration of the vehicle based on if it hasn't reached it's max speed or isn't reversing.
    /// <summary>
    /// InputBrake is a 0 to 1 factor that gets multiplied by a torque, so values above 1 brake
    /// harder than the full-brake setting.
    /// </summary>
    public float InputBrake; // This controls the brake force based on various variables (like speed & randomness). 
    public float InputHorizontal; // This controls the steering of the vehicle based on it's position to the wanted spot. It also adjusts itself with obstacle avoidance (LiDAR).
    public float InputVertical; // Left over, but it was supposed to be handled by a seperate controller. However, for an unknown reason I decided not to.
    public float InputNitro; // Due to the YGGDRASIL not having any nitro in its pack, this will be left at 0 to avoid any strange bugs including mathematical calculations.
    public bool IsHandbrakeActive;
    public float Speed; // This is a value that is spit out by the vehicle in MPH. It is calculated using a matrix speed value in Z axis.
    /// <summary>
    /// Any consumer of SpeedPercent should clamp it, since the raw Speed can go negative when
    /// reversing.
    /// </summary>
    public float SpeedPercent; // This is a calculated value between 0f and 1f representing Speed against MaxSpeed.
    public float WantedRPM; // This is identical to the "Wheel Collider" wanted RPM. It is calculated based on whether it wants to accelerator or break.
    public float RPMPercent; // This is a calculated value based on the RPM percentage against the ForceAmount value which is set to 5500f by default on all vehicles.
    public float RaycastHorizontalAdjustment; // This returns the total adjustment using LiDAR. This is merged with the vehicles controller value when steering.
    public float RaycastSpeedAdjustment; // This returns the total speed adjustment using LiDAR. This is used when the vehicle is about to crash.
    public bool WantToReverse; // This flag is used to determine whether the vehicle wants to reverse based on the values it's getting back from the LiDAR. 
    /// <summary>
    /// Whoever drives this timer also decides its range; nothing in this class bounds it.
    /// </summary>
    public float WantToReverseTimer; // This timer is an infinite timer from 1f until 3f used to calculate when the vehicle wants to reverse based on the values from the LiDAR.
}
