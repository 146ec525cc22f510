using UnityEngine;

public class SteeringWheel : MonoBehaviour
{
    public float Speed = 0.25f; 

    /// <summary>
    /// Both lerp times are in seconds; TimeToStartLerp is not read anywhere.
    /// </summary>
    public float TimeToStartLerp = 0.1f; // After this time period, resume lerping to zero.
    public float TotalLerpTime = 0.5f; // The duration of this lerp back to 0
    
    /// <summary>
    /// Steering output is WantedWheelRotation divided by this, giving -1 to 1.
    /// </summary>
    public float MaxAcumAngle = 720f; // 720deg => 2 rotations left to right
    public float WantedWheelRotation;

    bool IsPressed;
    bool LerpToZero;
    float TimeToLerp; // The times lerp has been active
    float LerpStartAcum; // The acumulated angle acted as our start lerp value when lerping on our way back to 0

    public float TimeToResetAngle;

    private void OnEnable()
    {
        WantedWheelRotation = 0;
    }

    private void OnDrag(Vector2 Delta)
    {
        // Clearing the click notification stops a drag on the wheel from also counting as a click.
        UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;

        /*
         * hardcoded quarter assumption could be a problem if the pivot is moved
         */

        Vector2 PosOnScreen = UICamera.currentCamera.ScreenPointToRay(UICamera.lastEventPosition).origin;

        // If left of the wheel, flip what the y axis of drag does
        if (PosOnScreen.x < transform.position.x)
        {
            Delta.y = -Delta.y;
        }

        // If above the wheel, flip what the x axis of drag does
        if (PosOnScreen.y > transform.position.y)
        {
            Delta.x = -Delta.x;
        }

        // The flips make circular dragging turn the wheel the same way in every quadrant around
        // its centre. Example: Delta (4, 0) at Speed 0.25 gives 1 degree.
        float RotationDeg = (Delta.x * Speed) + (Delta.y * Speed);

        // Abs(acum+change) < 720
        if (Mathf.Abs(WantedWheelRotation + RotationDeg) < MaxAcumAngle)
        {
            // A drag step that would reach the limit is dropped whole, not clamped, so the wheel
            // can stop just short of 720.
            transform.localRotation = Quaternion.Euler(0, 0, RotationDeg) * transform.localRotation;
            WantedWheelRotation += RotationDeg;
        }

        // we've dragged the wheel so we dont want to lerp to 0
        LerpToZero = false;
        TimeToLerp = 0;
        // we've changed the acum angle since we last ended our lerp
        LerpStartAcum = WantedWheelRotation;
    }

    /// <summary>
    /// If tap or drag has ended, lerp the wheel to its OG position
    /// </summary>
    /// <param name="isPressed"></param>
    private void OnPress(bool isPressed)
    {
        IsPressed = isPressed;

        if (!isPressed)
        {
            LerpToZero = true;
        }
    }

    private void Update()
    {
        if (GameManager.Instance.SelectedControlMethod != GameManager.ControlMethods.Steering)
        {
            return;
        }

        // TimeToLerp runs from 0 to 1 over TotalLerpTime; after that the wheel is left at zero
        // until the next drag.
        if (!IsPressed && LerpToZero && (TimeToLerp <= 1.0f))
        {
            // Lerp wheel and accumulated
            TimeToLerp += (Time.deltaTime / TotalLerpTime);
            WantedWheelRotation = Mathf.Lerp(WantedWheelRotation, 0, TimeToLerp);

            // asssignling the smooth wheel rotation to the steer wheel
            transform.localRotation = Quaternion.Euler(0, 0, WantedWheelRotation);

            // The final value comes from LerpStartAcum, so the lerp is linear from the release
            // angle; the line above only shapes the displayed rotation.
            WantedWheelRotation = Mathf.Lerp(LerpStartAcum, 0, TimeToLerp);
        }

        // Axis update for input manager so we can do p movement with the wheel
        InputManager.Instance.SetAxis("Horizontal_TouchInput", -WantedWheelRotation / MaxAcumAngle);
    }
}
