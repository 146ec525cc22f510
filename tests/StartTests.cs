/*
 * Checks the first launch and what carries over between runs. Each test changes settings or
 * progress on a fresh game, saves, then calls TestGame.Reload and reads the same values back from
 * the managers. Only what was saved before the reload, or written to PlayerPrefs, is expected to
 * come back.
 */
using UnityEngine;
using Xunit;

// J1 start and J2 save across runs.
public class StartTests
{
    [Fact]
    public void StartShowsTheMenuWithMusicAndTrafficAndAppliesSavedSettings()
    {
        var host = TestGame.Fresh();
        Assert.Contains("screens: Menu\n", host.Run("show"));
        Assert.True(SoundManager.Instance.SourceList[(int)SoundManager.SoundList.MenuMusic].isPlaying);
        Assert.True(TrafficLaneManager.Instance.TotalAIVehicles > 0);
        // A sound played again elsewhere plays where it is asked for
        SoundManager.Instance.PlayOneShot(SoundManager.SoundList.Ricochet1, new Vector3(5, 0, 0));
        SoundManager.Instance.PlayOneShot(SoundManager.SoundList.Ricochet1, new Vector3(-5, 0, 0));
        Assert.Equal(new Vector3(-5, 0, 0), SoundManager.Instance.GetAudioDataUsingSoundRef(SoundManager.SoundList.Ricochet1)[0].Obj.transform.position);
        // A fresh save starts with button controls.
        Assert.Equal(GameManager.ControlMethods.Button, GameManager.Instance.SelectedControlMethod);

        SaveDataManager.Instance.PlayerSettings.ControlMethod = GameManager.ControlMethods.Tilt;
        SaveDataManager.Instance.PlayerSettings.IsRightHanded = false;
        // Only the settings are saved here; after the reload, Tilt is selected and the left-handed
        // objects are active in place of the right-handed ones.
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Settings);
        host = TestGame.Reload();
        Assert.Equal(GameManager.ControlMethods.Tilt, GameManager.Instance.SelectedControlMethod);
        Assert.True(GameManager.Instance.LeftHandedObjects[0].activeSelf);
        Assert.False(GameManager.Instance.RightHandedObjects[0].activeSelf);
    }

    [Fact]
    public void CashSettingsPurchasesCameraMilesAndCountdownComeBackInTheNextRun()
    {
        var host = TestGame.Fresh();
        PlayerManager.Instance.AdjustPlayerCash(1234);
        int cash = PlayerManager.Instance.GetPlayerCash();
        host.Run("tap OptionsMenu", "wait 0.5", "tap Music", "tap OptionsBack", "wait 0.5");
        Assert.False(SoundManager.Instance.MusicEnabled);
        SaveDataManager.Instance.PlayerVehicleData[1].VehiclePurchased = true;
        SaveDataManager.Instance.PlayerWeaponData[1].WeaponPurchased = true;
        SaveDataManager.Instance.SaveData();
        // Moves to the next camera angle, and the test reads the resulting value rather than
        // assuming one.
        CameraManager.Instance.NextCameraAngle();
        int angle = CameraManager.Instance.CameraAngle;
        PlayerPrefs.SetFloat("DriveDistance", 12.5f);
        // Thirty seconds let the offer countdown run before quitting, and its value is read after
        // the quit.
        host.Run("wait 30", "quit");
        float countdown = UnlockEverythingHandler.selfRef.remainingTime;

        TestGame.Reload();
        Assert.Equal(cash, PlayerManager.Instance.GetPlayerCash());
        Assert.False(SoundManager.Instance.MusicEnabled);
        Assert.True(VehicleManager.Instance.CanUseVehicle(1));
        Assert.True(PlayerManager.Instance.GetWeaponByRefId(1).IsOwned);
        Assert.Equal(angle, CameraManager.Instance.CameraAngle);
        Assert.Equal(12.5f, VehicleManager.Instance.TotalDriveDistance);
        // The countdown resumes from where it stood: it may lose up to 2 s across the reload but
        // never gains.
        Assert.InRange(UnlockEverythingHandler.selfRef.remainingTime, countdown - 2f, countdown);
    }
}
