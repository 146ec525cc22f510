/*
 * When enabled, runs a countdown in unscaled time that animates a meter and cycling dots on a Fuel
 * or Water label, then switches to a ready label and arrow. A click before the countdown ends does
 * nothing. After it ends, a click unpauses, returns to the ingame screen and zeroes the touch
 * axes, and for Water it also respawns at the hospital.
 */
using UnityEngine;

/// <summary>
/// A class designed to give the player their fuel back when they hit the refuel button.
/// </summary>
public class RefuelingButton : MonoBehaviour
{
    public enum Type
    {
        Fuel,
        Water
    }

    /// <summary>
    /// Set in OnEnable, so it refers to the most recently enabled button.
    /// </summary>
    public static RefuelingButton Instance;

    public UILabel FuelingLabel;
    public UISprite FuelingSprite;

    public UnityEngine.Color LabelWaitColor;
    public UnityEngine.Color LabelReadyColor;

    private int CurWaitDots = 0;
    private float TimeSinceLastLabelUpdate = 0f;

    public UIWidget RefuelMeter;

    public Type SelectedType;

    public float TotalReadyTime = 5f;
    /// <summary>
    /// Counts down from TotalReadyTime; clicks act only once this is zero or below.
    /// </summary>
    private float RemainingReadyTime = 5f;

    private void OnClick()
    {
        RefuelButtonClick();
    }

    /// <summary>
    /// When the button is pressed and ready, resume the game and update the UI
    /// </summary>
    public void RefuelButtonClick()
    {
        if (RemainingReadyTime <= 0)
        {
            // Resume the game
            GameManager.Instance.SetPausedState(false);
            // Restores normal speed. The countdown never depended on timeScale because it reads
            // unscaled time.
            Time.timeScale = 1.0F;
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
            // Zeroing these axes stops stale touch or acceleration input from carrying over into
            // play.
            InputManager.Instance.SetAxis("Vertical_TouchInput", 0.0F);
            InputManager.Instance.SetAxis("Horizontal_TouchInput", 0.0F);
            InputManager.Instance.SetAxis("Acceleration", 0.0F);
            switch (SelectedType)
            {
                // Fuel needs nothing beyond resuming.
                case Type.Fuel:
                    break;

                case Type.Water:
                    GameManager.Instance.RespawnAtHospital();
                    break;
                default:
                    break;
            }
        }
    }

    private void OnEnable()
    {
        Instance = this;
        // Restarting the timer on every enable makes each visit wait the full TotalReadyTime.
        RemainingReadyTime = TotalReadyTime;

        CurWaitDots = 0;
        TimeSinceLastLabelUpdate = 0.0f;

        FuelingLabel.text = SelectedType == Type.Fuel ? "加油" : "复活";
        FuelingLabel.color = LabelWaitColor;
        FuelingSprite.spriteName = SelectedType == Type.Fuel ? "Gas Station" : "angry_1";
    }

    private void Update()
    {
        // Ticks before the check, so the frame that crosses zero goes straight to the ready
        // branch.
        RemainingReadyTime -= Time.unscaledDeltaTime;
        TimeSinceLastLabelUpdate += Time.unscaledDeltaTime;
        if (RemainingReadyTime > 0)
        {
            // Fills from left to right: with TotalReadyTime 5 and 2 seconds left, the right anchor
            // sits at 0.6.
            RefuelMeter.rightAnchor.Set(1.0f - (RemainingReadyTime / TotalReadyTime), 0);
            RefuelMeter.ResetAndUpdateAnchors();

            // The label animates roughly five times a second.
            if (TimeSinceLastLabelUpdate > 0.2f)
            {
                TimeSinceLastLabelUpdate = 0.0f;

                string spaceString = string.Empty;
                // Cycles through 1, 2, 3 and 0 dots. Trailing spaces pad the suffix to three
                // characters so the label length stays constant.
                CurWaitDots = ((CurWaitDots + 1) > 3) ? 0 : CurWaitDots + 1;
                for (int i = 0; i < CurWaitDots; i++)
                {
                    spaceString += ".";
                }

                for (int i = 0; i < 3 - CurWaitDots; i++)
                {
                    spaceString += " ";
                }

                FuelingLabel.text = ((SelectedType == Type.Fuel) ? "加油" : "复活") + spaceString;
                if (FuelingSprite.spriteName != (SelectedType == Type.Fuel ? "Gas Station" : "angry_1"))
                {
                    FuelingSprite.spriteName = SelectedType == Type.Fuel ? "Gas Station" : "angry_1";
                }

                if (FuelingLabel.color != LabelWaitColor)
                {
                    FuelingLabel.color = LabelWaitColor;
                }
            }
        }
        else
        {
            // The colour check makes this block run once, on the first frame after the countdown
            // ends.
            if (FuelingLabel.color != LabelReadyColor)
            {
                FuelingLabel.text = "继续>";
                FuelingSprite.spriteName = "arrow_right";
                FuelingLabel.color = LabelReadyColor;
                // RemainingReadyTime is zero or negative here, so the anchor lands at 1 or just
                // past it, e.g. -0.01 of 5 gives 1.002.
                RefuelMeter.rightAnchor.Set(1.0f - (RemainingReadyTime / TotalReadyTime), 0);
                RefuelMeter.ResetAndUpdateAnchors();
            }
        }
    }
}
