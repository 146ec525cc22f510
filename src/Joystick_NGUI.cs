using UnityEngine;

//Converts a UISprite into a defined area joystick that feeds the InputManager's touch input axes
//MISC: Currently maps Horizontal_TouchInput / Vertical_TouchInput
public class Joystick_NGUI : MonoBehaviour
{
    public static Joystick_NGUI Instance;

    //Expose Public Automatic UI Variables to the class
    public GameObject JoystickObject;
    private UISprite JoystickSprite;

    //Interpolation values
    private Vector2 CurPos = Vector2.zero;
    private Vector2 _PercentMovement = Vector2.zero;
    public float LerpSpeed = 10;

    //Joystick Distance Variables
    public float MoveDistance = 50;

    //_PercentMovement.x Below 0 = Left and above 0 = Right
    public Vector3 PercentMovement
    {
        get
        {
            return _PercentMovement;
        }
        private set
        {
            _PercentMovement = value;
        }
    }
    bool _isStalled;
    public bool isStalled
    {
        get { return _isStalled; }
        set { _isStalled = value; }
    }
    //Disables joystick for both touch and button grab functions when true
    private bool isEnabled = true;

    //Update current UISprite data in the running script
    void Awake()
    {
        //Update Sprite animation info
        JoystickSprite = JoystickObject.GetComponent<UISprite>();
        
        if (!JoystickSprite)
        {
            Debug.LogWarning("Failed to find the Joystick UISprite!", gameObject);
        }
    }
    void OnEnable()
    {
        // The first enabled joystick registers. Disabling any instance clears Instance, even one
        // that never registered.
        Instance = Instance == null ? this : Instance;
    }
    void OnDisable()
    {
        Instance = null;
    }

    void ToggleJoystickControl(bool active)
    {
        isEnabled = active;
        // Hides the knob sprite and stops drags, but the last values written to InputManager stay
        // until ResetPosition or SetPosition runs.
        JoystickSprite.enabled = active;
    }
    //Called for Drag State
    //Track finger
    void OnDrag(Vector2 Movement)
    {
        //Deactivated Control Check
        if (!isEnabled)
            return;
        
        //Update Curpos
        CurPos += Movement;
        
        //Update Joystick Position
        SetPosition(CurPos);
    }
    
    //Called for OnDragEnd
    //Reset Joystick back to its core position
    void OnDragEnd()
    {
        //Deactivated Control Check
        if (!isEnabled)
            return;

        //Reset UI
        ResetPosition();
    }

    //Function that resets the position of the joystick back to default
    public void ResetPosition()
    {
        SetPosition(Vector2.zero);
        // CurPos accumulates raw drag deltas without clamping, so it is zeroed here to make the
        // next drag start from centre.
        CurPos = Vector2.zero;
    }

    //Set posistion of the UI object
    public void SetPosition(Vector2 Position, bool isPercentage = false)
    {
        //Adjust position
        if (isPercentage)      //Range 0-1
        {
            Position = new Vector2(Position.x * MoveDistance, Position.y * MoveDistance);
        }
        //Stall Check
        if (isStalled)
        {
            // While stalled, y at or below 0 becomes 0, so only upward travel passes. This relies
            // on MoveDistance being positive.
            Position = new Vector2(Position.x, Position.y / MoveDistance > 0 ? Position.y : 0);
        }
        Vector3 AdjustedMovement = (Vector2.zero - Position).normalized;
        Vector2 ClampValues = new Vector2((AdjustedMovement * MoveDistance).x, (AdjustedMovement * MoveDistance).y);

        // Each axis is limited by the unit direction scaled by MoveDistance, keeping the knob on a
        // circle. With MoveDistance 50, (100, 0) becomes (50, 0) and (60, 80) becomes (30, 40).
        // Zero stays zero.
        Position = new Vector2(Mathf.Clamp(Position.x, -Mathf.Abs(ClampValues.x), Mathf.Abs(ClampValues.x)), Mathf.Clamp(Position.y, -Mathf.Abs(ClampValues.y), Mathf.Abs(ClampValues.y)));     //Position clamp
        
        // Fraction of full travel in -1..1, for example (30, 40) over 50 is (0.6, 0.8). This is
        // what the touch axes receive.
        PercentMovement = new Vector2(Position.x / MoveDistance, Position.y / MoveDistance);

        JoystickSprite.transform.localPosition = Position;

        //Apply Control
        InputManager.Instance.SetAxis("Horizontal_TouchInput", PercentMovement.x);
        InputManager.Instance.SetAxis("Vertical_TouchInput", PercentMovement.y);
    }
}
