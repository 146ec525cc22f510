/*
 * Copies the attack button's press state into PlayerManager.IsAttackButtonDown and passes drags on
 * to PlayerDragListener. Ending a drag or disabling the button releases the attack.
 */
using UnityEngine;

public class WeaponAttackButtonHandler : MonoBehaviour
{
    private bool IsPressDown;


    /// <summary>
    /// Releasing on disable stops the attack from staying held if the button is hidden while
    /// pressed.
    /// </summary>
    private void OnDisable()
    {
        SetPress(false);
    }
    private void OnPress(bool IsDown)
    {
        SetPress(IsDown);
    }
    private void OnDrag(Vector2 Delta)
    {
        PlayerDragListener.Instance.ExtDrag(Delta);
    }
    private void OnDragEnd()
    {
        SetPress(false);
        PlayerDragListener.Instance.ExtDragEnd();
    }
    private void SetPress(bool PressState)
    {
        IsPressDown = PressState;
        PlayerManager.Instance.IsAttackButtonDown = IsPressDown;
    }
}
