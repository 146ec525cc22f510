/*
 * Wraps one drivable vehicle built on the EVP vehicle controller. It caches its sibling
 * components, records its spawn pose, and offers reset, flip and repair actions along with speed
 * readouts and bar ratings. Awake stores the spawn pose, and Start moves the vehicle back to it
 * and deactivates the object. Speeds are multiplied by the metres-per-second-to-miles-per-hour
 * factor 2.23694 and then by 0.75. Each rating maps a controller setting onto five bars,
 * highlighted with NGUI colour markup.
 */
using UnityEngine;

public class VehicleHandler : MonoBehaviour
{
	public Rigidbody SelfRigidbody { get; set; }
	public EVP.VehicleController SelfVehicleController { get; set; }
    public EVP.VehicleDamage SelfVehicleDamage { get; set; }
    public WaterCollisionHandler SelfWaterCollisionHandler { get; set; }
    public EVP.VehicleAudio SelfVehicleAudio { get; set; }
    public EVP.VehicleTireEffects SelfVehicleTireEffects { get; set; }
    public ConfigurableJoint SelfJoint { get; set; }

    private Vector3 SpawnPosition;
    private Quaternion SpawnRotation;

    public float CurrentSpeed { get; private set; }
    public float MapSize = 4496f;

    /// <summary>
    /// Components are looked up on this object only and stay null when missing. The speed and
    /// rating methods check the controller for null and return 0 or "Unknown" instead.
    /// </summary>
    void Awake()
    {
        SelfRigidbody = GetComponent<Rigidbody>();
        SelfVehicleController = GetComponent<EVP.VehicleController>();
        SelfVehicleDamage = GetComponent<EVP.VehicleDamage>();
        SelfWaterCollisionHandler = GetComponent<WaterCollisionHandler>();
        SelfVehicleAudio = GetComponent<EVP.VehicleAudio>();
        SelfVehicleTireEffects = GetComponent<EVP.VehicleTireEffects>();

        SpawnPosition = transform.position;
        SpawnRotation = transform.rotation;
        SelfJoint = GetComponent<ConfigurableJoint>();
    }

    void Start()
    {
        // Awake has already stored the spawn pose, so this only zeroes the velocities and
        // reapplies that pose.
        ResetVehicle();

        // Hide all vehicles (They get re-enabled when activated)
        gameObject.SetActive(false);
    }

    public void FlipVehicle()
    {
        // Reset Velocities
        if (SelfRigidbody != null)
        {
            SelfRigidbody.velocity = Vector3.zero;
            SelfRigidbody.angularVelocity = Vector3.zero;
        }

        // Flip Vehicle
        float fixedDegrees = GetFixedDegrees( transform.rotation.eulerAngles.y );
        // Keeps only the heading and zeroes pitch and roll, setting an overturned vehicle upright
        // where it is; for example, a yaw of 270 becomes -90, which is the same heading.
        transform.rotation = Quaternion.Euler( new Vector3(0f, fixedDegrees, 0f) );
    }

    public void ResetVehicle()
    {
        // Reset Velocities
        if (SelfRigidbody != null)
        {
            SelfRigidbody.velocity = Vector3.zero;
            SelfRigidbody.angularVelocity = Vector3.zero;

            // Reset Position
            transform.position = SpawnPosition;
            transform.rotation = SpawnRotation;
        }
    }

    public void RepairVehicle()
    {
        if (SelfVehicleDamage != null)
        {
            SelfVehicleDamage.Repair();
        }
    }

    public float GetSpeed()
    {
        if (SelfVehicleController != null)
        {
            // Example: a controller speed of 20 gives 20 * 2.23694 * 0.75, about 33.55.
            return SelfVehicleController.speed * 2.23694f * 0.75f;
        }
        return 0;
    }

    public float GetMaxSpeed()
    {
        if (SelfVehicleController != null)
        {
            return SelfVehicleController.maxSpeedForward * 2.23694f * 0.75f;
        }
        return 0;
    }

    public float GetRawMaxSpeed()
    {
        if (SelfVehicleController != null)
        {
            // Returns the unconverted controller value, unlike GetMaxSpeed.
            return SelfVehicleController.maxSpeedForward;
        }
        return 0;
    }

    public bool IsAnyDrivableWheelsGrounded()
    {
        // Returns on the first driven wheel whose WheelCollider is grounded, and false when none
        // is, including when there are no wheels.
        for ( int i = 0; i < SelfVehicleController.wheels.Length; ++i )
        {
            if ( SelfVehicleController.wheels[i].drive && SelfVehicleController.wheels[i].wheelCollider.isGrounded )
            {
                return true;
            }
        }

        return false;
    }

    public string GetMaxSpeedRating()
    {
        if (SelfVehicleController != null)
        {
            float maxSpeed = GetMaxSpeed();
            // The bands apply to the converted value. For example, a maxSpeedForward of 80 gives
            // about 134.2, which falls in the <= 150 band with two highlighted bars.
            if (maxSpeed <= 100)
            {
                return ":bar::bar::bar::bar::bar:";
            }
            else if (maxSpeed <= 130)
            {
                return "[FFFF00]:bar:[-]:bar::bar::bar::bar:";
            }
            else if (maxSpeed <= 150)
            {
                return "[FFFF00]:bar::bar:[-]:bar::bar::bar:";
            }
            else if (maxSpeed <= 160)
            {
                return "[FFFF00]:bar::bar::bar:[-]:bar::bar:";
            }
            else if (maxSpeed <= 190)
            {
                return "[FFFF00]:bar::bar::bar::bar:[-]:bar:";
            }
            else
            {
                return "[FFFF00]:bar::bar::bar::bar::bar:[-]";
            }
        }
        else
        {
            return "Unknown";
        }
    }

    public string GetAccelerationRating()
    {
        if (SelfVehicleController != null)
        {
            float acceleration = SelfVehicleController.forceCurveShape;

            // Get drive wheel count
            int drivableWheels = 0;
            for ( int i = 0; i < SelfVehicleController.wheels.Length; ++i )
            {
                if ( SelfVehicleController.wheels[i].drive )
                {
                    ++drivableWheels;
                }
            }

            // Apply modifier based on number of drivable wheels
            if ( drivableWheels >= 4 )
            {
                // Vehicles with four or more driven wheels rate higher; for example, a
                // forceCurveShape of 0.4 becomes 0.7, which shows two bright bars and one pale
                // bar.
                acceleration *= 1.75f;
            }

            // These bands step by half a bar, and the half step is drawn in the paler FFFFAA
            // colour.
            if (acceleration <= 0.2f)
            {
                return ":bar::bar::bar::bar::bar:";
            }
            else if (acceleration <= 0.3f)
            {
                return "[FFFFAA]:bar:[-]:bar::bar::bar::bar:";
            }
            else if (acceleration <= 0.4f)
            {
                return "[FFFF00]:bar:[-]:bar::bar::bar::bar:";
            }
            else if (acceleration <= 0.5f)
            {
                return "[FFFF00]:bar:[-][FFFFAA]:bar:[-]:bar::bar::bar:";
            }
            else if (acceleration <= 0.6f)
            {
                return "[FFFF00]:bar::bar:[-]:bar::bar::bar:";
            }
            else if (acceleration <= 0.7f)
            {
                return "[FFFF00]:bar::bar:[-][FFFFAA]:bar:[-]:bar::bar:";
            }
            else if (acceleration <= 0.75f)
            {
                return "[FFFF00]:bar::bar::bar:[-]:bar::bar:";
            }
            else if (acceleration <= 0.8f)
            {
                return "[FFFF00]:bar::bar::bar:[-][FFFFAA]:bar:[-]:bar:";
            }
            else if (acceleration <= 0.85f)
            {
                return "[FFFF00]:bar::bar::bar::bar:[-]:bar:";
            }
            else if (acceleration <= 0.9f)
            {
                return "[FFFF00]:bar::bar::bar::bar:[-][FFFFAA]:bar:[-]";
            }
            else
            {
                return "[FFFF00]:bar::bar::bar::bar::bar:[-]";
            }
        }
        else
        {
            return "Unknown";
        }
    }

    public string GetHandlingRating()
    {
        if (SelfVehicleController != null)
        {
            float handling = SelfVehicleController.tireFriction;
            // Handling peaks in the middle, so both low and high friction score fewer bars. For
            // example, 1.8 gives five bars, 1.95 gives four, 2.3 gives one and 2.4 gives none.
            if ( handling <= 1f || handling > 2.35f )
            {
                return ":bar::bar::bar::bar::bar:";
            }
            else if ( handling <= 1.15f || handling > 2.25f )
            {
                return "[FFFF00]:bar:[-]:bar::bar::bar::bar:";
            }
            else if ( handling <= 1.4f || handling > 2.2f )
            {
                return "[FFFF00]:bar::bar:[-]:bar::bar::bar:";
            }
            else if ( handling <= 1.6f || handling > 2.05f )
            {
                return "[FFFF00]:bar::bar::bar:[-]:bar::bar:";
            }
            else if ( handling <= 1.75f || handling > 1.9f )
            {
                return "[FFFF00]:bar::bar::bar::bar:[-]:bar:";
            }
            else if ( handling <= 1.9f )
            {
                return "[FFFF00]:bar::bar::bar::bar::bar:[-]";
            }
        }

        // This is also the result when no controller was found.
        return "Unknown";
    }

    public string GetStrengthRating()
    {
        // Reads the strength of the vehicle currently selected in BikeSelectionHandler, taken from
        // VehicleManager's list rather than from this handler's own vehicle.
        float strength = VehicleManager.Instance.Vehicles[BikeSelectionHandler.Instance.ActiveSelectedID].Strength;

        if (strength <= 0.8f)
        {
            return ":bar::bar::bar::bar::bar:";
        }
        else if (strength <= 1f)
        {
            return "[FFFF00]:bar:[-]:bar::bar::bar::bar:";
        }
        else if (strength <= 1.2f)
        {
            return "[FFFF00]:bar::bar:[-]:bar::bar::bar:";
        }
        else if (strength <= 2f)
        {
            return "[FFFF00]:bar::bar::bar:[-]:bar::bar:";
        }
        else if (strength <= 2.5f)
        {
            return "[FFFF00]:bar::bar::bar::bar:[-]:bar:";
        }
        else
        {
            return "[FFFF00]:bar::bar::bar::bar::bar:[-]";
        }
    }

    public float GetRollDegrees()
    {
        if (SelfRigidbody != null)
        {
            // Local Euler angles come back between 0 and 360, so the remap lets a slight negative
            // roll read as -5 instead of 355.
            return GetFixedDegrees(SelfRigidbody.transform.localEulerAngles.z);
        }
        return 0;
    }

    public float GetPitchDegrees()
    {
        if (SelfRigidbody != null)
        {
            return GetFixedDegrees(SelfRigidbody.transform.localEulerAngles.x);
        }
        return 0;
    }

    public float GetFixedDegrees( float Angle )
    {
        // Maps an angle into (-180, 180]: 350 becomes -10, -370 becomes -10, 360 becomes 0 and 180
        // stays 180.
        while (Angle < 0)
        {
            Angle += 360;
        }
        while (Angle > 360)
        {
            Angle -= 360;
        }

        if (Angle > 180)
        {
            Angle -= 360;
        }

        return Angle;
    }

}
