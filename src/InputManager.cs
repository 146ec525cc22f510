using UnityEngine;
using System.Collections.Generic;

//Manger class that connects input data to controls based on the controller type
public class InputManager : MonoBehaviour 
{
    //So other classes can access the InputManager
    public static InputManager Instance;

    //Looking for connected controllers
    private bool HasGaveControllerWarning;
    /// <summary>
    /// Set nowhere in this class; reading it always gives false unless another script assigns it.
    /// </summary>
    private bool DebugKeyboardConnected;

    //Timing input variables for parsed input
    private float LastMenuNavigation;   //Used for mainly smooth ui navigation
    private bool LastMenuConfirm,   //Controls if a script needs to be ran on_down instead of per frame being pressed
                 LastBackscreenKey,
                 LastTopButton,
                 LastRightButton,
                 LastBottomButton,
                 LastLeftButton,
                 LastLeftBumperButton,
                 LastRightBumperButton;

    //Extra axis values set from keyboard / touch input
    public List<InputData> InputExtra = new List<InputData>();

    //Controllers
    //MISC: Controllers that are currently connected to the PC
    [HideInInspector]
    public bool IsControllerAvailable { get; set; }
    [HideInInspector]
    public bool IsControllerActive { get; set; }
    [HideInInspector]
    public ControllerData MainController { get; set; }

    //Button mapping type (how the unity controller handles it's buttons)
    public enum ButtonMapType
    {
        Xbox,       //MS XInput compatable Controllers
        Sony,       //PS3 Controller only really
        Amazon,     //Fire TV Controller Maping
        Keyboard,
        Default     //Special exception list
    };

    //Input Type
    public enum InputType
    {
        Key,
        Axis
    };

    //Local Connected Controller List
    private List<ControllerData> ConnectedControllers = new List<ControllerData>();

    //Input List
    public List<ButtonMapping> ButtonMap = new List<ButtonMapping>();
    /// <summary>
    /// Per-frame cache of resolved values keyed by button RefName, cleared at the start of Update.
    /// Scripts that read before this Update in a frame get values cached during the previous frame.
    /// </summary>
    private Dictionary<string, float> ControllerInputCache = new Dictionary<string, float>();
    
    private void Awake()
    {
        // Keeps the first instance. A later InputManager's Awake leaves Instance pointing at the
        // first one.
        Instance = Instance == null ? this : Instance;
    }

    //MISC: Gets the connected controllers and returns them as a string array in their reference name
    private string[] GetConnectedJoystickNames()
    {
        return Input.GetJoystickNames();
    }

    private void Update()
    {
        //FOR HELP BUTTON
        if (GetKeyDown(KeyCode.H))
        {
            // Opens on key down in both touch and controller mode.
            ShowKeyboardControlHelpPopup();
        }

        //Get Controllers
        ControllerInputCache.Clear();

        //CONTROLLER CODE: Detects if the controllers active state has changed
        string[] ConnectedNames = GetConnectedJoystickNames();
        // A count change rebuilds everything. After that, ConnectedControllers has one entry per
        // name, so the loop below can index both lists by i.
        if (ConnectedNames.Length != ConnectedControllers.Count)    //Rebuild Controller structures if the amount of controllers has changed
        {
            RefreshControllers();
        }

        // Cleared every frame and set again only by the loop below. MainController keeps its old
        // reference if nothing matches.
        IsControllerAvailable = false;   //Local caching of controller availability
        
        //Constantly assigning correct controls due to players being able to unplug / hotswap controllers
        if (ConnectedControllers.Count > 0)
        {
            for (int i = 0; i < ConnectedControllers.Count; i++)
            {
                // A different name at the same index (a swapped device) also forces a rebuild. The
                // lists then match again, so only later indices can still pick a MainController
                // this frame.
                if (ConnectedNames[i].ToLowerInvariant() != ConnectedControllers[i].RefName)
                {
                    RefreshControllers();
                }
                else
                {
                    // Empty names are skipped. Only the first non-empty entry becomes
                    // MainController.
                    if (ConnectedControllers[i].RefName != string.Empty && !IsControllerAvailable)
                    {
                        MainController = ConnectedControllers[i];
                        IsControllerAvailable = true;
                    }
                }
            }
        }
        else    //Controller error
        {
            //Only shown once
            if (GameManager.Instance.IsAndroidTVBuild && !HasGaveControllerWarning)
            {
                HasGaveControllerWarning = true;
                MessagePopupManager.Instance.ShowMessage("没有连接输入设备！", "这是这个游戏的android版！\n请连接控制器或安卓遥控器作为输入设备！");
            }
        }

        //Requires a "Main" device to be plugged into PC so we don't always get into 
        //controller support just because a device is present on startup
        if (IsControllerAvailable)
        {
            //Enable Controller (if not enabled)
            if (!IsControllerActive)    //Off -> On
            {
                // Presence alone doesn't switch modes. The controller must report real input,
                // except on Android TV builds, where IsControllerInUse is always true.
                bool ReadyForControllerSupport = IsControllerInUse();

                //Controller detection, only when the screen is not being touched
                if (Input.touchCount <= 0 && ReadyForControllerSupport)
                {
                    SetControllerActiveState(true);
                }
            }
            else if (Input.touchCount > 0)  //Controller -> Touch
            {
                SetControllerActiveState(false);
            }
        }
        else if (IsControllerActive)    //Controller uninitialized, but was controller mode
        {
            SetControllerActiveState(false);
        }
    }

    //MISC: Refreshs the local list of connected controllers
    public void RefreshControllers()
    {
        // Availability and MainController stay cleared until the next Update picks a main
        // controller again.
        ConnectedControllers.Clear();
        IsControllerAvailable = false;
        MainController = null;

        string[] ConnectedNames = GetConnectedJoystickNames();

        bool HasKeyboard = false;

        for (int i = 0; i < ConnectedNames.Length; i++)
        {
            //Get reference name (and convert it to lower case so all logic can use them)
            string ReferenceName = ConnectedNames[i].ToLowerInvariant();

            // Names are lower-cased before every Contains check, so those checks must use
            // lower-case literals.
            ConnectedControllers.Add(new ControllerData(GetControllerType(ReferenceName), ReferenceName, AreTriggersFlipped(ReferenceName), IsControllerDS3(ReferenceName)));

            if (ReferenceName.Contains("keyboard"))
            {
                HasKeyboard = true;
            }
        }

        //Alert players of controls
        if (HasKeyboard)
        {
            // Shows on every rebuild that finds a keyboard, which means whenever the joystick list
            // changes count or order.
            ShowKeyboardControlHelpPopup();
        }
    }

    //Shows a popup listing the keyboard controls
    public void ShowKeyboardControlHelpPopup()
    {
        MessagePopupManager.Instance.ShowMessage("检测到键盘控制器", "[FFFF00]W[-],[FFFF00]A[-],[FFFF00]S[-],[FFFF00]D[-] or [FFFF00]arrow keys[-] to accelerate and turn\n[FFFF00]Q[-] and [FFFF00]C[-] 要切换车内警报器或脚踏水并切换回车键/出口车辆");
    }

    //Switches between controller and touch UI modes
    public void SetControllerActiveState(bool IsActive)
    {
        IsControllerActive = IsActive;

        //Update UI if active
        if (IsControllerActive)
        {
            //UPDATE UI
            GameManager.Instance.SetControllerUIMode();

            //Updfate the overrides
            if (ScreenManager.Instance.IsScreenActive(ScreenManager.ScreenType.ControlSelectAdvanced))
            {
                // Entering controller mode leaves the advanced control selection screen for the
                // in-game screen.
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame, true);    //Hides control selection if we toggle off touch mode
            }
        }
        else
        {
            //Change back to touch mode
            GameManager.Instance.SetTouchUIMode();
        }
    }

    //Function that takes the refname string of any controller and returns the controller type based on a set list
    public ButtonMapType GetControllerType(string ControllerRef)
    {
        //Xbox 360 / onlive controller support Note: Nvidia shield controller is also applied becasue it reads input exactly like a Xinput / Xbox 360 Controller)
        if (ControllerRef.Contains("xbox") || ControllerRef.Contains("x-box") || ControllerRef.Contains("onlive") || ControllerRef.Contains("nvidia") || ControllerRef.Contains("madcatz gamepad"))
        {
            // Checks run in order and the first match wins. For example, a name containing both
            // "xbox" and "keyboard" is Xbox.
            return ButtonMapType.Xbox;
        }
        //PS3 Controller support (Needed for MotionInJoy as well)
        else if (ControllerRef.Contains("playstation") || ControllerRef.Contains("motioninjoy"))
        {
            return ButtonMapType.Sony;
        }
        //Amazon Fire TV controller support
        else if (ControllerRef.Contains("amazon"))
        {
            return ButtonMapType.Amazon;
        }
        //Keyboard Controller (yes, it is considered a controller by unity)
        else if (ControllerRef.Contains("keyboard"))
        {
            return ButtonMapType.Keyboard;
        }

        //No known controller has been found
        else
        {
            // Unmatched names, including empty strings, fall through to Default.
            return ButtonMapType.Default;
        }
    }

    //Function that detects if a controller is a DS3 controller
    //MISC: This only applies to Sony based controller types
    public bool IsControllerDS3(string ControllerRef)
    {
       // "motioninjoy" also makes GetControllerType return Sony, so such devices are always Sony
       // and DS3.
       return (ControllerRef.Contains("playstation3") || ControllerRef.Contains("motioninjoy") || ControllerRef.Contains("playstation(r)3")); 
    }

    //Function that detects if a controller's triggers are flipped axes
    public bool AreTriggersFlipped(string ControllerRef)
    {
        //Allows support with these controller's triggers
        if (ControllerRef.Contains("nvidia controller v01") || ControllerRef.Contains("x-box") || ControllerRef.Contains("xbox") || ControllerRef.Contains("onlive"))
        {
            // "nvidia controller v01" is narrower than the "nvidia" test in GetControllerType.
            // Other nvidia names get Xbox mapping without flipped triggers.
            return true;
        }

        else
        {
            return false;
        }
    }

    //This function gets the key names for the main controller / uses the keyboard defaults otherwise
    public KeyCode[] GetButtonKeyNames(string ButtonRef)
    {
        //Search List
        for(int i = 0; i < ButtonMap.Count; i++)
        {
            //Load Controller Specific Source
            if(ButtonRef == ButtonMap[i].RefName)
            {
                KeyCode[] ButtonName;

                //Primary condsider
                //Use controller button names
                if (IsControllerAvailable)
                {
                    // Update and RefreshControllers only set IsControllerAvailable to true
                    // together with a MainController.
                    switch(MainController.Type)
                    {
                        case InputManager.ButtonMapType.Xbox:
                        {
                            ButtonName = ButtonMap[i].XboxKeyName;
                            break;
                        }
                        case InputManager.ButtonMapType.Sony:
                        {
                            // DS3 pads use their own table. Other Sony pads use SonyKeyName.
                            ButtonName = (!MainController.IsDS3 ? ButtonMap[i].SonyKeyName : ButtonMap[i].Sony_DS3KeyName);
                            break;
                        }
                        case InputManager.ButtonMapType.Amazon:
                        {
                            ButtonName = ButtonMap[i].AmazonKeyName;
                            break;
                        }
                        default:
                        {
                            // The Keyboard map type lands here and uses DefaultKeyName.
                            // KeyboardKeyName is only used when no controller is available.
                            ButtonName = ButtonMap[i].DefaultKeyName;
                            break;
                        }
                    }
                }

                //Use keyboard button names
                else
                {
                    ButtonName = ButtonMap[i].KeyboardKeyName;
                }

                //Return value
                return ButtonName;
            }
        }
        // Null when no ButtonMap entry has this RefName.
        return null;
    }

    //Figure the button axis name/s to grab
    public string[] GetButtonAxisNames(string ButtonRef)
    {
        //Run through the data list and get a match
        for (int i = 0; i < ButtonMap.Count; i++)
        {
            //Match Names
            if (ButtonRef == ButtonMap[i].RefName)
            {
                string[] ButtonName;

                //Primary condsider
                //Use controller button names
                if (IsControllerAvailable)
                {
                    switch (MainController.Type)
                    {
                        case InputManager.ButtonMapType.Xbox:
                        {
                            ButtonName = ButtonMap[i].XboxAxisName;
                            break;
                        }
                        case InputManager.ButtonMapType.Sony:
                        {
                            // Same DS3 split as the key names.
                            ButtonName = (!MainController.IsDS3 ? ButtonMap[i].SonyAxisName : ButtonMap[i].Sony_DS3AxisName);
                            break;
                        }
                        case InputManager.ButtonMapType.Amazon:
                        {
                            ButtonName = ButtonMap[i].AmazonAxisName;
                            break;
                        }
                        default:
                        {
                            ButtonName = ButtonMap[i].DefaultAxisName;
                            break;
                        }
                    }
                }

                //Use keyboard button names
                else
                {
                    ButtonName = ButtonMap[i].KeyboardAxisName;
                }

                //Return value
                return ButtonName;
            }
        }

        //Error catch
        return null;
    }

    //Figure out the input type (key down or axis)
    public InputType GetButtonInputType(string ButtonRef)
    {
        //Run through the data list and get a match
        for (int i = 0; i < ButtonMap.Count; i++)
        {
            //Match Names
            if (ButtonMap[i].RefName == ButtonRef)
            {
                InputType ButtonInputType;

                //Primary condsider
                //Use controller button names
                if (IsControllerAvailable)
                {
                    switch (MainController.Type)
                    {
                        case InputManager.ButtonMapType.Xbox:
                        {
                            ButtonInputType = ButtonMap[i].XboxInputType;
                            break;
                        }
                        case InputManager.ButtonMapType.Sony:
                        {
                            // Input type has no DS3 variant, unlike key and axis names.
                            ButtonInputType = ButtonMap[i].SonyInputType;
                            break;
                        }
                        case InputManager.ButtonMapType.Amazon:
                        {
                            ButtonInputType = ButtonMap[i].AmazonInputType;
                            break;
                        }
                        default:
                        {
                            ButtonInputType = ButtonMap[i].DefaultInputType;
                            break;
                        }
                    }
                }

                //Use keyboard button names
                else
                {
                    ButtonInputType = ButtonMap[i].KeyboardInputType;
                }

                //Return value
                return ButtonInputType;
            }
        }
        // Names with no ButtonMap entry are treated as Key input.
        return InputType.Key;
    }

    //A function that accesses the ControllerInputCache dictionary
    public float GetControllerInputValue(string ButtonName, bool ForceRun = false)
    {
        //Final value
        float ButtonValue = 0;

        //MISC: Cached array used for calculation
        float[] InputValues = new float[0];

        //Run for inputs that haven't already been run 
        if (!ControllerInputCache.ContainsKey(ButtonName))
        {
            //SET INPUT TYPE
            InputType Type = GetButtonInputType(ButtonName);
            switch (Type)
            {
                //Axis Control
                case InputType.Axis:
                {
                    //Get Names of all axes to read
                    string[] Axes = GetButtonAxisNames(ButtonName);
                    // Each listed axis is read through GetAxis, so touch/keyboard extra values
                    // with the same name are added and clamped to -1..1.
                    InputValues = new float[Axes.Length];

                    for (int i = 0; i < Axes.Length; i++)
                    {
                        InputValues[i] = GetAxis(Axes[i]);
                    }
                    break;
                }

                //Digital Button Mapped Control
                default:
                {
                    //Get button names
                    KeyCode[] Keys = GetButtonKeyNames(ButtonName);
                    InputValues = new float[Keys.Length];

                    for (int i = 0; i < Keys.Length; i++)
                    {
                        // Digital keys read as 0 or 1.
                        InputValues[i] = GetKey(Keys[i]) ? 1 : 0;
                    }
                    break;
                }
            }

            //Apply Calculation Input
            ButtonValue = Mathf.Max(InputValues);

            // The result is the largest source. Keys {0, 1} give 1, and axes {-0.8, 0.3} give 0.3,
            // so a negative axis never beats another source reading 0. An empty mapping gives 0.
            ControllerInputCache.Add(ButtonName, ButtonValue);
        }
        else
        {
            // Later reads in the same frame reuse the first value. This includes IsControllerInUse
            // and every press-edge getter.
            ControllerInputCache.TryGetValue(ButtonName, out ButtonValue);
        }
        return ButtonValue;
    }

    //Detects if the controller is actually in use
    public bool IsControllerInUse()
    {
        //For external hardware like android tv hardware
        if (GameManager.Instance.IsAndroidTVBuild)
        {
            // Android TV builds treat any listed controller as in use, without waiting for input.
            return true;
        }

        // Triggers, select and start are ignored here, so pressing only those never switches into
        // controller mode.
        for (int i = 0; i < ButtonMap.Count; i++)
        {
            //Check First part of whitelist
            if (!ButtonMap[i].RefName.Contains("trigger") && ButtonMap[i].RefName != "btn_select" && ButtonMap[i].RefName != "btn_start")
            {
                //We got something, return true!
                if (!Mathf.Approximately(GetControllerInputValue(ButtonMap[i].RefName), 0))
                {
                    return true;
                }
            }
        }
        return false;
    }

    //GAMEPLAY
    //Get Forward and Back Movement
    //X - Above 0 = Accelerate, Below 0 = Backwards
    public enum MovementType
    {
        Rotation,
        Movement,
        Both
    }
    public float GetAcceleration(MovementType Type = MovementType.Both)
    {
        float Accelerating = 0, Reversing = 0;

        // Rotation reads only the Extra axis and skips controller buttons entirely.
        if (Type != MovementType.Rotation)
        {
            //Accelerate
            Accelerating = Mathf.Clamp01(Mathf.Max(GetControllerInputValue("right_trigger"), GetControllerInputValue("btn_bottom"), GetControllerInputValue("dpad_up")));

            //Decelerate
            Reversing = Mathf.Clamp01(Mathf.Max(GetControllerInputValue("left_trigger"), GetControllerInputValue("btn_left"), GetControllerInputValue("dpad_down")));
        }
        // A non-zero touch value replaces the controller value rather than adding to it. Touch 0.2
        // with trigger 1 gives 0.2. Accelerate and reverse both at 1 give 0.
        float VerticalTouchAxis = 0;
        switch (Type)
        {
            case MovementType.Rotation:     //Controls camera only
            {
                VerticalTouchAxis = GetAxis("Vertical_Extra");
                break;
            }
            case MovementType.Movement:     //Controls vehicle only
            {
                VerticalTouchAxis = GetAxis("Vertical_TouchInput");
                break;
            }
            case MovementType.Both:         //Touch Joystick support (emulates analog stick)
            {
                VerticalTouchAxis = Mathf.Clamp(GetAxis("Vertical_TouchInput") + GetAxis("Vertical_Extra"), -1, 1);
                break;
            }
        }

        //Final result, prefer touch input over controller inputs (if they exist them both)
        return !Mathf.Approximately(VerticalTouchAxis, 0) ? VerticalTouchAxis : Accelerating - Reversing;    
    }

    //Get Navigating the Menu
    public float GetMenuNavigation()
    {
        float ReturnValue = 0;

        //Read in all analog and digital input that suits this event
        float LeftAnalogX = GetControllerInputValue("left_analog_horizontal"), 
              LeftAnalogY = GetControllerInputValue("left_analog_vertical"),
              DpadLeft = GetControllerInputValue("dpad_left"),
              DpadRight = GetControllerInputValue("dpad_right"),
              DpadUp = GetControllerInputValue("dpad_up"),
              DpadDown = GetControllerInputValue("dpad_down");

        // Equal readings (normally both 0) add that value. Otherwise left subtracts and right
        // adds.
        if (DpadLeft == DpadRight)
        {
            ReturnValue += DpadLeft;
        }
        else if (DpadLeft > 0)
        {
            ReturnValue -= DpadLeft;
        }
        else if (DpadRight > 0)
        {
            ReturnValue += DpadRight;
        }

        // Up counts as negative and down as positive here.
        if (DpadUp == DpadDown)
        {
            ReturnValue += DpadUp;
        }
        else if (DpadUp > 0)
        {
            ReturnValue -= DpadUp;
        }
        else if (DpadDown > 0)
        {
            ReturnValue += DpadDown;
        }

        // The vertical stick wins over the horizontal one, so only one stick axis is ever added.
        if (!Mathf.Approximately(LeftAnalogY, 0))
        {
            ReturnValue += LeftAnalogY;
        }
        else if (!Mathf.Approximately(LeftAnalogX, 0))
        {
            ReturnValue += LeftAnalogX;
        }
        //Apply Final Result
        ReturnValue = Mathf.Clamp(ReturnValue, -1, 1);

        //Only return the value when it changes so it is only used once
        if (LastMenuNavigation != ReturnValue)
        {
            // A value is returned only on the frame it changes, otherwise 0. Holding 1 for three
            // frames returns 1, 0, 0, and releasing returns 0 as well.
            LastMenuNavigation = ReturnValue;
            return ReturnValue;
        }

        return 0;
    }

    //MISC: "Emulates KeyDown event for problematic function in other classes"
    public bool GetMenuConfirm()
    {
        //Read in all analog and digital input that suits this event
        bool Confirmed = (GetControllerInputValue("btn_start") > 0 || GetControllerInputValue("btn_bottom") > 0 || GetKey(KeyCode.Return));

        // True only on the frame the state goes from released to pressed. The stored state is
        // shared, so if two callers poll in one frame, only the first sees true.
        if (Confirmed != LastMenuConfirm)
        {
            LastMenuConfirm = Confirmed;
            return Confirmed;
        }

        return false;
    }

    //MISC: "Emulates KeyDown event for problematic function in other classes"
    public bool GetBackscreenKey()
    {
        //Read in all analog and digital input that suits this event
        bool IsPressed = GetControllerInputValue("btn_select") > 0;
        
        // Same press-edge rule as GetMenuConfirm, with its own stored state. The getters below
        // follow it too.
        if (IsPressed != LastBackscreenKey)
        {
            LastBackscreenKey = IsPressed;
            return IsPressed;
        }

        return false;
    }

    //MISC: "Emulates KeyDown event for problematic function in other classes"
    public bool GetTopButton()
    {
        //Read in all analog and digital input that suits this event
        bool IsPressed = GetControllerInputValue("btn_top") > 0;

        if (IsPressed != LastTopButton)
        {
            LastTopButton = IsPressed;
            return IsPressed;
        }

        return false;
    }

    //MISC: "Emulates KeyDown event for problematic function in other classes"
    public bool GetRightButton()
    {
        //Read in all analog and digital input that suits this event
        bool IsPressed = GetControllerInputValue("btn_right") > 0;

        if (IsPressed != LastRightButton)
        {
            LastRightButton = IsPressed;
            return IsPressed;
        }

        return false;
    }

    //MISC: "Emulates KeyDown event for problematic function in other classes"
    public bool GetBottomButton()
    {
        //Read in all analog and digital input that suits this event
        bool IsPressed = GetControllerInputValue("btn_bottom") > 0;

        if (IsPressed != LastBottomButton)
        {
            LastBottomButton = IsPressed;
            return IsPressed;
        }

        return false;
    }
            
    //MISC: "Emulates KeyDown event for problematic function in other classes"
    public bool GetLeftButton()
    {
        //Read in all analog and digital input that suits this event
        bool IsPressed = GetControllerInputValue("btn_left") > 0;

        if (IsPressed != LastLeftButton)
        {
            LastLeftButton = IsPressed;
            return IsPressed;
        }

        return false;
    }

    //MISC: "Emulates KeyDown event for problematic function in other classes"
    public bool GetLeftBumperButton()
    {
        //Read in all analog and digital input that suits this event
        bool IsPressed = GetControllerInputValue("left_bumper") > 0;

        if (IsPressed != LastLeftBumperButton)
        {
            LastLeftBumperButton = IsPressed;
            return IsPressed;
        }

        return false;
    }

    //MISC: "Emulates KeyDown event for problematic function in other classes"
    public bool GetRightBumperButton()
    {
        //Read in all analog and digital input that suits this event
        bool IsPressed = GetControllerInputValue("right_bumper") > 0;

        if (IsPressed != LastRightBumperButton)
        {
            LastRightBumperButton = IsPressed;
            return IsPressed;
        }

        return false;
    }
    
    //Handbrake as a control
    public float GetHandbrake()
    {
        //Read in all analog and digital input that suits this event
        return GetControllerInputValue("left_bumper");
    }

    //GAMEPLAY
    //Lean Forwards
    //Z - Above 0 = Forwards, Below 0 = Backwards
    public float GetWheelie()
    {
        //Read in all analog and digital input that suits this event
        float WheelieValue = GetControllerInputValue("left_analog_vertical");

        //Touch Input
        float TouchInputAxis = GetAxis("Lean_TouchInput");
        
        //Final result, prefer touch input over valued imputs (if they exist them both)
        return !Mathf.Approximately(TouchInputAxis, 0) ? TouchInputAxis : WheelieValue;
    }

    //Nitro as a control (rather then button)
    //Z - Above 0-1
    public float GetNitro()
    {
        //Read in all analog and digital input that suits this event
        return GetControllerInputValue("right_bumper");
    }

    //GAMEPLAY 
    //Turning Left to right
    //X - Above 0 = Right, Below 0 = Left
    public float GetHorizontalTurn(MovementType Type = MovementType.Both)
    {
        float HorizontalAnalogValue = 0;
        
        if (Type != MovementType.Rotation)
        {
            HorizontalAnalogValue = GetControllerInputValue("left_analog_horizontal");

            float DPadLeft = GetControllerInputValue("dpad_left"),
                  DPadRight = GetControllerInputValue("dpad_right");

            // Same d-pad rule as menu navigation, added on top of the stick without clamping.
            // Stick 0.6 plus d-pad right 1 returns 1.6 when there is no touch input.
            if (DPadLeft == DPadRight)
            {
                HorizontalAnalogValue += DPadLeft;
            }
            else if (DPadLeft > 0)
            {
                HorizontalAnalogValue -= DPadLeft;
            }
            else if (DPadRight > 0)
            {
                HorizontalAnalogValue += DPadRight;
            }
        }
        
        float HorizontalTouchAxis = 0;
        switch (Type)
        {
            case MovementType.Rotation:     //Controls camera only
            {
                HorizontalTouchAxis = GetAxis("Horizontal_Extra");
                break;
            }
            case MovementType.Movement:     //Controls vehicle only
            {
                HorizontalTouchAxis = GetAxis("Horizontal_TouchInput");
                break;
            }
            case MovementType.Both:         //Touch Joystick support (emulates analog stick)
            {
                // Touch and extra joystick are summed and clamped. 0.8 + 0.5 gives 1.
                HorizontalTouchAxis = Mathf.Clamp(GetAxis("Horizontal_TouchInput") + GetAxis("Horizontal_Extra"), -1, 1);
                break;
            }
        }

        //Final result, prefer touch input over controller inputs (if they exist them both)
        return !Mathf.Approximately(HorizontalTouchAxis, 0) ? HorizontalTouchAxis : HorizontalAnalogValue;
    }

    #region Unity Input
    //My custom Input data class
    //NOTE: The only changes are clamping on the final result of the returns

    //Gets an extra axis input value from our local extra input list
    private float GetExtraAxisVal(string AxisName)
    {
        // Linear search where the first matching name wins. Names never set read as 0.
        foreach (InputData CurrentKey in InputExtra)
        {
            if (CurrentKey.InputName == AxisName)
            {
                return CurrentKey.Value;
            }
        }
        return 0;
    }

    //Sets an extra axis input keyboard / touch input value
    //NOTE: This is different from controller input
    public void SetAxis(string AxisName, float Value)
    {
        // Entries are never removed, so an axis keeps its last value until set again.
        foreach (InputData CurrentKey in InputExtra)
        {
            //Already set, just override
            if (CurrentKey.InputName == AxisName)
            {
                CurrentKey.Value = Value;
                return;
            }
        }
        //Creates a new instance
        InputExtra.Add(new InputData(AxisName, Value));
    }

    //Get an axis input
    public float GetAxis(string AxisName)
    {
        // Unity's axis and the extra value are summed then clamped, so 0.7 + 0.6 gives 1. Each
        // name must also exist in Unity's input axis settings, or Input.GetAxis throws.
        return Mathf.Clamp(Input.GetAxis(AxisName) + GetExtraAxisVal(AxisName), -1, 1);
    }

    //Used for DPAD input
    public float GetAxisRaw(string AxisName)
    {
        return Mathf.Clamp(Input.GetAxisRaw(AxisName) + GetExtraAxisVal(AxisName), -1, 1);
    }

    //Get a button input
    public bool GetButton(string ButtonName)
    {
        return Input.GetButton(ButtonName);
    }

    //Get a button input's down action
    public bool GetButtonDown(string ButtonName)
    {
        return Input.GetButtonDown(ButtonName);
    }

    //Get a keyboard input
    public bool GetKey(KeyCode KeyName)
    {
        return Input.GetKey(KeyName);
    }

    //Get a keyboard input; down action
    public bool GetKeyDown(KeyCode KeyName)
    {
        return Input.GetKeyDown(KeyName);
    }
    #endregion
}
