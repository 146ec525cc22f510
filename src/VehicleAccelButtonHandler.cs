/*
 * Forwards the NGUI press state of one on-screen driving button to VehicleAccelButtonManager. It
 * clears that button's state when the object is enabled or disabled, so a button hidden mid-press
 * is not left held.
 */
using UnityEngine;

public class VehicleAccelButtonHandler : MonoBehaviour
{
    public VehicleAccelButtonManager.Type ButtonType;

    void OnPress( bool IsDown )
    {
        VehicleAccelButtonManager.Instance.SetButtonState(ButtonType, IsDown);
    }

    void OnEnable()
    {
        // Reset back to default state
        VehicleAccelButtonManager.Instance.SetButtonState(ButtonType, false);
    }

    void OnDisable()
    {
        // Reset back to default state
        VehicleAccelButtonManager.Instance.SetButtonState(ButtonType, false);
    }
}
