/*
 * Collects the held state of the touch driving buttons and, each frame in vehicle mode, turns it
 * into the Vertical_TouchInput and Horizontal_TouchInput axes on InputManager. Buttons write into
 * an array indexed by the Type enum. Steering is only ramped and written when the button control
 * method is selected.
 */
using UnityEngine;

public class VehicleAccelButtonManager : MonoBehaviour
{
    public static VehicleAccelButtonManager Instance;

    public enum Type
    {
        Accelerator,
        Break,
        LeftTurn,
        RightTurn
    }

    public bool[] IsButtonDown { get; set; }
    public float TurnButtonValue { get; set; }

    void Awake()
    {
        Instance = (Instance == null) ? this : Instance;

        // Setup array
        IsButtonDown = new bool[ System.Enum.GetValues(typeof(Type)).Length ];
    }

    public void SetButtonState( Type ButtonType, bool IsDown )
    {
        IsButtonDown[(int)ButtonType] = IsDown;
    }

    void Update()
    {
        if ( !GameManager.Instance.IsInVehicleMode )
        {
            return;
        }

        // The accelerator wins when both pedals are held: the axis is 1, brake alone gives -1 and
        // neither gives 0.
        InputManager.Instance.SetAxis("Vertical_TouchInput", (!IsButtonDown[(int)Type.Accelerator] && !IsButtonDown[(int)Type.Break]) ? 0f : ((!IsButtonDown[(int)Type.Accelerator]) ? -1f : 1f) );
        if ( GameManager.Instance.SelectedControlMethod != GameManager.ControlMethods.Button )
        {
            return;
        }

        // Process turn stuff
        if ( IsButtonDown[(int)Type.LeftTurn] || IsButtonDown[(int)Type.RightTurn] )
        {
            float DeltaValueCapped = Time.deltaTime/0.5f;
            // Apply logic
            TurnButtonValue = (!IsButtonDown[(int)Type.RightTurn]) ? ((TurnButtonValue-DeltaValueCapped <= -1f) ? -1f : TurnButtonValue-DeltaValueCapped) : ((TurnButtonValue+DeltaValueCapped >= 1f) ? 1f : TurnButtonValue+DeltaValueCapped);
        }
        else if ( TurnButtonValue != 0f )
        {
            float DeltaValueCapped = Time.deltaTime/0.25f;
            // With no turn button held, the value returns to 0 twice as fast, in 0.25 s from full
            // lock, and stops at 0 without overshooting.
            TurnButtonValue = (TurnButtonValue < 0f) ? ((TurnButtonValue+DeltaValueCapped >= 0f) ? 0f : TurnButtonValue+DeltaValueCapped) : ((TurnButtonValue-DeltaValueCapped <= 0f) ? 0f : TurnButtonValue-DeltaValueCapped);
        }

        InputManager.Instance.SetAxis("Horizontal_TouchInput", TurnButtonValue);
    }
}
