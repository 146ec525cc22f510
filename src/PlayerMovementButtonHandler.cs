/*
 * Turns presses of an on-screen movement button into touch axis values: a press sets the vertical
 * or horizontal axis to 1 or -1 by button type, and a release sets it back to 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayerMovementButtonHandler : MonoBehaviour
{
    public enum Type
    {
        MoveForward = 0,
        MoveBackward = 1,
        MoveLeft = 2,
        MoveRight = 3
    }
    public Type ButtonType;

    void OnPress(bool IsDown)
    {
        switch (ButtonType)
        {
            case Type.MoveForward:
            case Type.MoveBackward:
                // For example, Forward gives 1 and Backward gives -1 while held, and a release of
                // either gives 0.
                InputManager.Instance.SetAxis("Vertical_TouchInput", IsDown == false ? 0.0f : ButtonType == Type.MoveForward ? 1.0f : -1.0f);
                break;

            case Type.MoveLeft:
            case Type.MoveRight:
                InputManager.Instance.SetAxis("Horizontal_TouchInput", IsDown == false ? 0.0f : ButtonType == Type.MoveRight ? 1.0f : -1.0f);
                break;
        }
    }
}
