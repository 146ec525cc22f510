/*
 * Lets a controller move a highlight through a screen's Buttons, tinting the selected one and
 * firing its handler on confirm. Update acts only when its screen is topmost and no popup is open,
 * or, for popup handlers, only while the popup is open. A SelectedID of -1 means nothing is
 * highlighted, and IsSetup records whether ChangeSelection has applied the tints since the last
 * reset.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Attached to screens that contain controller-iteratable options
/// </summary>
public class ScreenOptionHighlightHandler : MonoBehaviour
{
    public List<ScreenButtons> Buttons = new List<ScreenButtons>();
    public ScreenManager.ScreenType ScreenType;

    /// <summary>
    /// Set the current selected index
    /// </summary>
    private int SelectedID;

    /// <summary>
    /// if both buttons are setup, dont update until something is changed
    /// </summary>
    private bool IsSetup;

    /// <summary>
    /// Index highlighted on enable and whenever a controller becomes active; it must be a valid
    /// index into Buttons.
    /// </summary>
    public int StartingSelection;
    public bool IsPopupMessage;

    private void Awake()
    {
        // Save the default color of all the buttons, so we can return them once no longer selected
        for (int Index = 0; Index < Buttons.Count; Index++)
        {
            if (Buttons[Index].ButtonSprite != null)
            {
                // Read once in Awake, so later colour changes are not taken as the default.
                Buttons[Index].DefaultColor = Buttons[Index].ButtonSprite.color;
            }
            else if (Buttons[Index].IASTexture != null)
            {
                Buttons[Index].DefaultColor = Buttons[Index].IASTexture.color;
            }
        }
    }

    private void OnEnable()
    {
        IsSetup = false;
        SelectedID = StartingSelection;

        if (InputManager.Instance.IsControllerAvailable)
        {
            ChangeSelection();
        }
        else
        {
            // With no controller, the highlight is cleared through -1, and IsSetup is forced false
            // so Update applies StartingSelection once a controller becomes active.
            SelectedID = -1;
            ChangeSelection();
            IsSetup = false;
        }
    }

    /// <summary>
    /// Each frame, check for update instances
    /// </summary>
    private void Update()
    {
        if (IsPopupMessage)
        {
            if (!MessagePopupManager.Instance.Container.activeSelf)
            {
                return;
            }
        }
        else
        {
            if (MessagePopupManager.Instance.Container.activeSelf)
            {
                return;
            }

            if (!ScreenManager.Instance.IsScreenTopmost(ScreenType))
            {
                return;
            }
        }

        if (InputManager.Instance.IsControllerActive)
        {
            if (!IsSetup)
            {
                SelectedID = StartingSelection;
                ChangeSelection();
            }

            // ChangeSelection leaves -1 when no button can be selected.
            if (SelectedID < 0)
            {
                return;
            }

            // On a turn sensitivity option, a nonzero turn value drives the bar and skips
            // navigation and confirm for that frame.
            if (Buttons[SelectedID].IsTurnSensitivity)
            {
                float TurnAxis = InputManager.Instance.GetHorizontalTurn(InputManager.MovementType.Both);
                if (!Mathf.Approximately(TurnAxis, 0.0f))
                {
                    SensitivityBarHandler.Instance.ForceChangeProgressBar(TurnAxis);
                    return;
                }
            }

            float NavigationVal = InputManager.Instance.GetMenuNavigation();
            bool ConfirmSelect = InputManager.Instance.GetMenuConfirm();

            // We are holding down up on the stick
            if (NavigationVal > 0)
            {
                // Wraps around: with 4 buttons, moving up from index 3 goes to 0.
                SelectedID = ((SelectedID + 1) <= (Buttons.Count - 1)) ? SelectedID + 1 : 0;
                ChangeSelection();
            }
            // We are holding down down on the stick
            else if (NavigationVal < 0)
            {
                // Moving down from index 0 wraps to the last button.
                SelectedID = ((SelectedID - 1) >= 0) ? SelectedID - 1 : Buttons.Count - 1;
                ChangeSelection();
            }
            // We are hitting the '*' button or keyboard enter
            else if (ConfirmSelect)
            {
                // ButtonEvent takes priority over IASHandler when both are set.
                if (Buttons[SelectedID].ButtonEvent != null)
                {
                    Buttons[SelectedID].ButtonEvent.OnControllerSelect();
                }
                else if(Buttons[SelectedID].IASHandler != null)
                {
                    Buttons[SelectedID].IASHandler.OnControllerSelect();
                }
            }
        }
        else
        {
            // When the controller goes inactive, the highlight is cleared once and stays off until
            // a controller is active again.
            if (IsSetup)
            {
                SelectedID = -1;
                ChangeSelection();
            }

            IsSetup = false;
        }
    }

    public void ChangeSelection()
    {
        // On Android TV builds, a selected entry with no sprite and an IAS texture that has no
        // image is skipped forward. Since the loop keeps going, successive empty entries after it
        // are skipped too.
        if (SelectedID >= 0 && GameManager.Instance.IsAndroidTVBuild)
        {
            for (int Index = 0; Index < Buttons.Count; Index++)
            {
                if (Index == SelectedID && Buttons[Index].ButtonSprite == null)
                {
                    if (Buttons[Index].IASTexture != null && Buttons[Index].IASTexture.mainTexture == null)
                    {
                        int CurID = SelectedID;
                        SelectedID = ((SelectedID + 1) <= (Buttons.Count - 1)) ? SelectedID + 1 : 0;
                        // The index can only come back to itself when Buttons holds a single
                        // entry. Then every tint is cleared and IsSetup is reset.
                        if (SelectedID == CurID)
                        {
                            // This is a bit of a hack to do a double recursion. -1 ensures the next is set to 0.
                            SelectedID = -1;
                            ChangeSelection();
                            IsSetup = false;
                            return;
                        }
                    }
                }
            }
        }

        for (int Index = 0; Index < Buttons.Count; Index++)
        {
            if (Buttons[Index].ButtonSprite != null)
            {
                // Only the selected entry gets the fixed highlight tint, and all others return to
                // their Awake colours; -1 matches no entry, so every colour is restored.
                Buttons[Index].ButtonSprite.color = (Index == SelectedID) ? new Color(0.53f, 0.25f, 0.00f, 0.59f) : Buttons[Index].DefaultColor;
            }
            else if (Buttons[Index].IASTexture != null)
            {
                Buttons[Index].IASTexture.color = (Index == SelectedID) ? new Color(0.89f, 0.60f, 0.24f, 1.00f) : Buttons[Index].DefaultColor;
            }
        }

        // Marks the tints as applied so Update does not reset the selection to StartingSelection
        // every frame.
        IsSetup = true;
    }
}
