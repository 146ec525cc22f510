using System;
using UnityEngine;

/// <summary>
/// One logical input, looked up by RefName, with its binding per controller family. Every family
/// has a type, key list and optional axis list.
/// </summary>
[Serializable]
public class ButtonMapping
{
	/// <summary>
	/// Matched by name; ChangeControls tests the controller's RefName for "keyboard".
	/// </summary>
	public string RefName;

	//Naming changed to make it easier when copy/pasting things
	[Space]
	public InputManager.InputType KeyboardInputType;				//Joystick type
	/// <summary>
	/// An array lets one action take several keys.
	/// </summary>
	public KeyCode[] KeyboardKeyName;							//The reference name for Keyboard control
	public string[] KeyboardAxisName;							//Optional axis mapping
		
	[Space]
	public InputManager.InputType XboxInputType;					//Joystick type
	public KeyCode[] XboxKeyName;								//The reference name for Xbox controller reference
	public string[] XboxAxisName;								//Optional axis mapping

	[Space]
	public InputManager.InputType SonyInputType;					//Joystick type
	public KeyCode[] SonyKeyName;								//The reference name for PS3/PS4 controller reference
	public string[] SonyAxisName;								//Optional axis mapping

	[Space]
	public InputManager.InputType Sony_DS3InputType;				//Joystick type
	public KeyCode[] Sony_DS3KeyName;							//The reference name for PS3 controller reference
	public string[] Sony_DS3AxisName;							//Optional axis mapping

	[Space]
	public InputManager.InputType AmazonInputType;				//Joystick type
	public KeyCode[] AmazonKeyName;								//The reference name for the Amazon controller reference
	public string[] AmazonAxisName;								//Optional axis mapping
		
	[Space]
	public InputManager.InputType DefaultInputType;				//Joystick type
	/// <summary>
	/// The fallback mapping for controllers not matched by any family above.
	/// </summary>
	public KeyCode[] DefaultKeyName;								//The reference name for Default reference
	public string[] DefaultAxisName;								//Optional axis mapping
}
