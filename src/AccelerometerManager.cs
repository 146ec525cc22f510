using UnityEngine;

/// <summary>
/// Tilt steering: while the Tilt control method is selected and the player drives by touch, the
/// device's sideways tilt from its calibrated neutral steers through the touch axis, as
/// SteeringWheel does for the wheel.
/// </summary>
public class AccelerometerManager : MonoBehaviour
{
    public static AccelerometerManager Instance;

    // Sideways tilt (in g) from neutral that gives full lock; 0.5 is about 30 degrees
    public float MaxTilt = 0.5f;

    // The device's tilt taken as neutral
    private Vector3 CalibrationAngle;

    void Awake()
    {
        Instance = (Instance == null) ? this : Instance;
    }

    /// <summary>
    /// Takes the device's current tilt as neutral.
    /// </summary>
    public void SetCalibrationAngle()
    {
        CalibrationAngle = Input.acceleration;
    }

    void Update()
    {
        if (GameManager.Instance.SelectedControlMethod != GameManager.ControlMethods.Tilt || !GameManager.Instance.IsInVehicleMode || InputManager.Instance.IsControllerActive)
        {
            return;
        }

        // Tilting right (positive x) steers right, as the right turn button does
        InputManager.Instance.SetAxis("Horizontal_TouchInput", Mathf.Clamp((Input.acceleration.x - CalibrationAngle.x) / MaxTilt, -1f, 1f));
    }
}
