/*
 * A UI toggle button whose ButtonAction picks one setting. A click flips that setting in the game,
 * sound or save-data singletons, and the check/cross sprite is then redrawn from the setting's
 * current value. UpdateCheckboxState reads the same sources that OnClick changes, so it runs on
 * enable and after each click to keep the sprite in step. Fast graphics works differently: a click
 * only opens a yes/no popup, and the public confirm callbacks do the change, save, camera refresh
 * and redraw. Tutorial, debug and graphics changes are written straight to the analytics save.
 */
using UnityEngine;

public class ToggleButtonHandler : MonoBehaviour
{
    /// <summary>
    /// Its name is set to "checkmark" or "cross"; it must be assigned, since UpdateCheckboxState
    /// writes to it with no null check.
    /// </summary>
    public UISprite CheckCrossSprite;
    public ToggleAction ButtonAction;

    private void OnEnable()
    {
        // Redraws on every enable so the box matches settings changed while the button was hidden.
        UpdateCheckboxState();
    }

    private void OnClick()
    {
        switch (ButtonAction)
        {
            case ToggleAction.AimAssist:
                // Flips the current value; the message below appears only when this flip turned
                // aim assist on.
                GameManager.Instance.SetAimAssist(!GameManager.Instance.UseAimAssist, true);

                if (GameManager.Instance.UseAimAssist)
                    MessagePopupManager.Instance.ShowMessage("目标辅助启用！", "瞄准辅助将在你瞄准敌人后自动跟随他们的移动，从而帮助你瞄准敌人.");
                break;
            case ToggleAction.Sound:
                SoundManager.Instance.SetSoundEnabled(!SoundManager.Instance.SoundEnabled, true);
                break;
            case ToggleAction.Music:
                SoundManager.Instance.SetMusicEnabled(!SoundManager.Instance.MusicEnabled, true);
                break;
            // No setting is bound to this action, so a click changes nothing and the box stays a
            // cross.
            case ToggleAction.Notifications:
                break;
            case ToggleAction.Tutorials:
                SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial = !SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial;

                // Turning tutorials back on re-arms the one-time hints so they show again; the
                // handcuff flag is set true because its meaning runs the other way. Turning
                // tutorials off leaves these flags as they are.
                if (SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial)
                {
                    SaveDataManager.Instance.PlayerAnalytics.HasBeenNotifiedAboutBikeSelect = false;
                    SaveDataManager.Instance.PlayerAnalytics.HasHadCameraDoubleTapHint = false;
                    SaveDataManager.Instance.PlayerAnalytics.DoShowHandcuffTutorial = true;
                    SaveDataManager.Instance.PlayerAnalytics.HasShownVehicleArmorTip = false;
                    SaveDataManager.Instance.PlayerAnalytics.HadHadNonLethalForceTip = false;
                    SaveDataManager.Instance.PlayerAnalytics.HasHadGunPurchasePopup = false;
                    SaveDataManager.Instance.PlayerAnalytics.HasHadResetVehicleHint = false;
                }

                // Saved on both paths so the flipped flag and any re-armed hints persist.
                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
                break;
            case ToggleAction.Debug:
                SaveDataManager.Instance.PlayerAnalytics.DebugMode = !SaveDataManager.Instance.PlayerAnalytics.DebugMode;
                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
                // Called after saving, so the handler sees the new value already stored.
                GameManager.Instance.OnDebugModeChanged();
                break;
            case ToggleAction.FastGraphics:
                // Graphics mode is not changed on click; it changes only in the confirm callbacks,
                // which redraw the checkbox.
                if (SaveDataManager.Instance.PlayerAnalytics.FastGraphicsMode)
                {
                    MessagePopupManager.Instance.ShowMessage("禁用快速图形模式？", "这可能需要几秒钟，是否确实要继续？",
                        ConfirmFastGraphicsDisable, DenyFastGraphicsDisable, "是", "否");
                }
                else
                {
                    MessagePopupManager.Instance.ShowMessage("启用快速图形模式？", "此选项将降低游戏质量以提高性能。\n\n这可能需要几秒钟，是否确实要继续？",
                        ConfirmFastGraphicsEnable, DenyFastGraphicsEnable, "是", "否");
                }
                break;
            default:
                break;
        }

        // Runs for every action; for fast graphics it redraws the unchanged value, because the
        // popup has not been answered yet.
        UpdateCheckboxState();
    }

    public void ConfirmFastGraphicsEnable()
    {
        SaveDataManager.Instance.PlayerAnalytics.FastGraphicsMode = true;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

        CameraManager.Instance.RefreshCameraMode();
        UpdateCheckboxState();

        MessagePopupManager.Instance.ShowMessage("快速图形模式启用！", "快速图形模式降低游戏质量，提高性能。建议禁用此选项，除非游戏运行缓慢！");
    }

    /// <summary>
    /// The popup takes a callback for its no button; declining leaves the setting and the sprite
    /// untouched.
    /// </summary>
    public void DenyFastGraphicsEnable()
    {

    }

    public void ConfirmFastGraphicsDisable()
    {
        SaveDataManager.Instance.PlayerAnalytics.FastGraphicsMode = false;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

        CameraManager.Instance.RefreshCameraMode();
        UpdateCheckboxState();
    }

    public void DenyFastGraphicsDisable()
    {

    }

    /// <summary>
    /// Maps ButtonAction to its setting; Notifications and any unlisted action keep newState false
    /// and so show a cross.
    /// </summary>
    public void UpdateCheckboxState()
    {
        bool newState = false;

        switch (ButtonAction)
        {
            case ToggleAction.AimAssist:
                newState = GameManager.Instance.UseAimAssist;
                break;
            case ToggleAction.Sound:
                newState = SoundManager.Instance.SoundEnabled;
                break;
            case ToggleAction.Music:
                newState = SoundManager.Instance.MusicEnabled;
                break;
            case ToggleAction.Notifications:
                break;
            case ToggleAction.Tutorials:
                newState = SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial;
                break;
            case ToggleAction.Debug:
                newState = SaveDataManager.Instance.PlayerAnalytics.DebugMode;
                break;
            case ToggleAction.FastGraphics:
                newState = SaveDataManager.Instance.PlayerAnalytics.FastGraphicsMode;
                break;
            default:
                break;
        }

        CheckCrossSprite.spriteName = (newState) ? "checkmark" : "cross";
    }

    /// <summary>
    /// Unity stores the inspector choice as its number, with AimAssist at 0 and the rest counting
    /// up, so reordering members changes which action existing buttons get.
    /// </summary>
    public enum ToggleAction
    {
        AimAssist = 0,
        Sound,
        Music,
        Notifications,
        Tutorials,
        Debug,
        FastGraphics
    }
}
