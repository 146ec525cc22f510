/// <summary>
/// One connected joystick as InputManager found it. RefName is its lower-cased name; "" marks an
/// empty slot.
/// </summary>
public class ControllerData
{
	public InputManager.ButtonMapType Type;
	public string RefName;
	public bool AreTriggersFlipped;
	public bool IsDS3;

	public ControllerData(InputManager.ButtonMapType InType, string InRefName, bool InAreTriggersFlipped, bool InIsDS3)
	{
		Type = InType;
		RefName = InRefName;
		AreTriggersFlipped = InAreTriggersFlipped;
		IsDS3 = InIsDS3;
	}
}
