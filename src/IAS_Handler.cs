using UnityEngine;

/// <summary>
/// A cross-promotion button on a screen: a tap, or a controller's confirm, opens its advert's link.
/// </summary>
public class IAS_Handler : MonoBehaviour
{
    public string AdURL;

    private void OnClick()
    {
        Application.OpenURL(AdURL);
    }

    /// <summary>
    /// Controller confirm on this button, as ButtonHandler.OnControllerSelect.
    /// </summary>
    public void OnControllerSelect()
    {
        OnClick();
    }
}
