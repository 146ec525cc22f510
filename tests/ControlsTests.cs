/*
 * xUnit tests that drive the whole game through a GameHost script of taps, holds, drags, keys and
 * simulated waits. Each test reads the "show" text the host returns, or the state of the game's
 * singletons, PlayerPrefs and saved data. TestGame.Fresh starts a first launch with no save, and
 * TestGame.Reload restarts over what was saved, so persistence is checked by reading values after
 * a reload. The commands in one Run call execute in order, so a wait between a tap and a check
 * decides whether a transition has finished.
 */
using UnityEngine;
using Xunit;

// J5 control methods, J16 camera, J17 pause and back key, J18 options, J19 popups and messages, J22 prompts,
// J24 controller and keyboard, J25 debug tools.
public class ControlsTests
{
    /// <summary>
    /// These are properties, not fields, so after Fresh or Reload they resolve to the new instances
    /// rather than the ones from before.
    /// </summary>
    static GameManager Game { get { return GameManager.Instance; } }
    static AnalyticsStore Analytics { get { return SaveDataManager.Instance.PlayerAnalytics; } }
    static MessagePopupManager Popup { get { return MessagePopupManager.Instance; } }

    // A fresh first launch, in game with the given control method picked.
    static GameHost InGame(string controls = "SelectJoystickControls")
    {
        // The four seconds let the map load until the control picker is up; the half second lets
        // the picker close after the choice.
        var host = TestGame.Fresh();
        host.Run("tap StartGameMap2", "wait 4", "tap " + controls, "wait 0.5");
        return host;
    }

    /// <summary>
    /// A full press and release with a settle time, returning the screen text so a caller can
    /// assert on the result of the key straight away.
    /// </summary>
    static string Key(GameHost host, string key) { return host.Run("key " + key + " down", "wait 0.1", "key " + key + " up", "wait 0.3", "show"); }

    /// <summary>
    /// The tests compare the result against -80 when a channel is muted and 0 when it is back on.
    /// </summary>
    static float Mixer(string name) { float value; Game.MainAudioMixer.GetFloat(name, out value); return value; }

    [Fact]
    public void ControlPickerSwitchesTheContainersSavesAndTiltSteersFromItsCalibration()
    {
        var host = TestGame.Fresh();
        Assert.Contains("screens: ControlSelectAdvanced\n", host.Run("tap StartGameMap2", "wait 4", "show"));
        // The first tilt is read as neutral when tilt controls are picked. The test expects the
        // 0.25 change from that 0.1 to read as a turn of 0.5.
        host.Run("tilt 0.1 0 -1", "tap SelectTiltControls", "wait 0.5", "tilt 0.35 0 -1", "wait 0.1");
        Assert.True(Game.TiltControlsContainer.activeSelf);
        Assert.False(Game.ButtonPressControlsContainer.activeSelf);
        Assert.Equal(0.5f, InputManager.Instance.GetHorizontalTurn(InputManager.MovementType.Movement), 3);

        // Unpausing takes the device's tilt as neutral again
        host.Run("tap PauseGame", "wait 0.3", "tap UnPauseGame", "wait 0.1");
        Assert.Equal(0f, InputManager.Instance.GetHorizontalTurn(InputManager.MovementType.Movement), 3);

        // ChangeControls reopens the picker mid-game, and picking again goes straight back in game
        // with the new container shown.
        Assert.Contains("screens: ControlSelectAdvanced\n", host.Run("tap ChangeControls", "wait 0.3", "show"));
        Assert.Contains("screens: Ingame\n", host.Run("tap SelectSteeringControls", "wait 0.3", "show"));
        Assert.True(Game.ButtonSteerControlsContainer.activeSelf);
        // After the reload the steering choice must still be selected, which proves the pick was
        // saved.
        TestGame.Reload();
        Assert.Equal(GameManager.ControlMethods.Steering, Game.SelectedControlMethod);
    }

    [Fact]
    public void CameraAngleIsSavedAndDragOrbitsRaisesAndZooms()
    {
        var host = InGame();
        var camera = CameraManager.Instance;
        // After the welcome message, each angle shows its own
        Assert.Contains("第一人称照相机", host.Run("wait 7", "tap NextCameraAngle", "wait 0.3", "show"));
        Assert.Equal(1, PlayerPrefs.GetInt("CameraAngle"));
        Assert.Equal(VehicleManager.Instance.GetActiveVehicle().Camera1stPersonTransform.position, camera.MainCamera.transform.position);
        // The extra wait lets the first angle's message pass. The second tap brings the angle back
        // to 0.
        Assert.Contains("全景照相机", host.Run("wait 1.5", "tap NextCameraAngle", "wait 0.3", "show"));
        Assert.Equal(0, camera.CameraAngle);

        host.Run("wait 1");
        float yaw = camera.MainCamera.transform.eulerAngles.y;
        // Dragging across and down must both turn the camera and raise it, and a scroll of 5 must
        // zoom it.
        host.Run("drag DragArea 120 -60", "wait 1");
        Assert.NotEqual(yaw, camera.MainCamera.transform.eulerAngles.y, 0);
        Assert.True(camera.ManualHeightChange > 0);
        UICamera.Scroll(GameObject.Find("DragArea"), 5);
        Assert.True(camera.ManualZoomChange > 0);

        // Off the vehicle the camera follows the walking player, so its position matches the
        // player's camera point rather than a vehicle mount.
        host.Run("tap ExitVehicle", "wait 0.5", "tap NextCameraAngle");
        Assert.Equal(CameraManager.CameraMode.IngameWalking, camera.CurrentCameraMode);
        Assert.Equal(Game.Player.GetCameraPosition(), camera.MainCamera.transform.position);
        // The next run drives in first person
        TestGame.Reload().Run("tap StartGameMap2", "wait 4.5");
        Assert.Equal(VehicleManager.Instance.GetActiveVehicle().Camera1stPersonTransform.position, GameScene.Cameras.MainCamera.transform.position);
    }

    [Fact]
    public void PauseMutesAndStopsTimeThenBackKeyFlipAndMainMenuFollowTheScreen()
    {
        var host = InGame();
        // A scale other than 1 is set first, so the checks show that unpausing restores the
        // earlier scale rather than a fixed 1.
        Time.timeScale = 0.5f;
        host.Run("tap PauseGame", "wait 0.3");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(-80f, Mixer("MasterVolume"));
        host.Run("tap UnPauseGame", "wait 0.3");
        Assert.Equal(0.5f, Time.timeScale);
        Assert.Equal(0f, Mixer("MasterVolume"));
        // Set to act on release, the pause button acts when the press lets go
        var pause = GameHost.Target("PauseGame").GetComponent<ButtonHandler>();
        // With release mode the hold alone leaves time running and only the release pauses; click
        // mode is restored afterwards so later taps act as before.
        pause.ButtonEventType = ButtonHandler.EventType.OnRelease;
        host.Run("hold PauseGame", "wait 0.3");
        Assert.Equal(0.5f, Time.timeScale);
        host.Run("release PauseGame", "wait 0.3");
        Assert.Equal(0f, Time.timeScale);
        pause.ButtonEventType = ButtonHandler.EventType.OnClick;
        host.Run("tap UnPauseGame", "wait 0.3");

        // The first Escape opens Pause, and a second Escape on Pause lays the Backscreen over it;
        // resuming from Backscreen leaves the game paused.
        Assert.Contains("screens: Pause\n", Key(host, "Escape"));
        Assert.Contains("screens: Pause, Backscreen\n", Key(host, "Escape"));
        host.Run("tap BackscreenResume", "wait 0.3");
        Assert.True(Game.IsPaused);
        host.Run("tap UnPauseGame", "hold Accelerator", "wait 1");
        var car = VehicleManager.Instance.GetActiveVehicle().Container.transform;
        Assert.NotEqual(Vector3.zero, car.position);

        // Accepting the flip prompt returns the car to within 0.5 of the first spawn point after
        // four seconds.
        Assert.Contains("popup: 再生车辆?", host.Run("release Accelerator", "tap FlipVehicle", "show"));
        host.Run("tap PopupMessageYesButton", "wait 4");
        Assert.True(Vector3.Distance(Game.SpawnPositions[0].MainSpawnTransform.position, car.position) < 0.5f);
        Assert.Contains("popup: 退出菜单?", host.Run("tap PauseGame", "wait 0.3", "tap GoMainMenu", "show"));
        Assert.Contains("screens: Menu\n", host.Run("tap PopupMessageYesButton", "wait 0.3", "show"));
        Assert.Equal(CameraManager.CameraMode.Menu, CameraManager.Instance.CurrentCameraMode);

        // From the bike screen Escape goes back to the menu, and a further Escape there brings up
        // the Backscreen. Its Rate and Quit buttons both still act in one run.
        Assert.Contains("screens: BikeSelect\n", host.Run("tap UnlockAllButtonPage", "wait 0.3") + Key(host, "Escape"));
        Assert.Contains("screens: Menu\n", Key(host, "Escape"));
        Assert.Contains("screens: Menu, Backscreen\n", Key(host, "Escape"));
        host.Run("tap BackscreenRate", "tap BackscreenQuit");
        Assert.EndsWith("id=" + Application.identifier, Application.LastOpenedURL);
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void OptionsToggleTheMixerDebugAndFastGraphicsAndSaveHandAndSensitivity()
    {
        var host = TestGame.Fresh();
        // Each tap flips a default, so sound and music end muted, debug buttons shown, the first
        // tutorial off and notifications crossed.
        host.Run("tap OptionsMenu", "wait 0.3", "tap Sound", "tap Music", "tap Debug", "tap Tutorials", "tap Notifications");
        Assert.Equal(-80f, Mixer("SoundVolume"));
        Assert.Equal(-80f, Mixer("MusicVolume"));
        Assert.True(Game.DebugButtons[0].activeSelf);
        Assert.False(Analytics.DoShowInitialTutorial);
        Assert.Equal("cross", GameObject.Find("Notifications").GetComponent<ToggleButtonHandler>().CheckCrossSprite.spriteName);
        Assert.Contains("popup: 目标辅助启用！", host.Run("tap AimAssist", "show"));

        // Fast graphics asks first: No leaves it off, and only Yes turns it on and shows the
        // checkmark.
        host.Run("tap PopupMessageOkButton", "tap FastGraphics", "tap PopupMessageNoButton");
        Assert.False(Analytics.FastGraphicsMode);
        host.Run("tap FastGraphics", "tap PopupMessageYesButton");
        Assert.True(Analytics.FastGraphicsMode);
        Assert.Equal("checkmark", GameObject.Find("FastGraphics").GetComponent<ToggleButtonHandler>().CheckCrossSprite.spriteName);

        Assert.Contains("HandedModeLabel: 切换到 右边 手动模式", host.Run("tap PopupMessageOkButton", "tap ToggleHandedMode", "show"));
        // A drag far beyond the bar pins the sensitivity at its top value of 30.
        Assert.Contains("screens: Menu\n", host.Run("drag SensitivityBar 1000 0", "tap OptionsBack", "wait 0.3", "show"));
        Assert.Equal(30f, Game.RotationSensitivity);

        // From the pause screen, Options goes back there; a saved sensitivity out of 10..30 starts at 17
        host.Run("tap StartGameMap2", "wait 4", "tap SelectJoystickControls", "wait 0.5", "tap PauseGame", "wait 0.3", "tap OptionsMenu", "wait 0.3");
        // From 30, the 80-pixel drag to the left lands on 22 in the saved settings, and Back
        // returns to Pause because Options was opened from there.
        Assert.Contains("screens: Pause\n", host.Run("drag SensitivityBar -80 0", "tap OptionsBack", "wait 0.3", "show"));
        Assert.Equal(22f, SaveDataManager.Instance.PlayerSettings.RotationSensitivity, 3);
        SaveDataManager.Instance.PlayerSettings.RotationSensitivity = 31;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Settings);
        TestGame.Reload();
        Assert.Equal(17f, Game.RotationSensitivity);
        // The single handed-mode toggle and the Sound toggle from earlier both still hold after
        // the reload.
        Assert.False(SaveDataManager.Instance.PlayerSettings.IsRightHanded);
        Assert.False(SoundManager.Instance.SoundEnabled);
    }

    [Fact]
    public void PopupsRunTheirCallbacksAfterTheClickBlockAndInGameMessagesQueueAndFade()
    {
        var host = TestGame.Fresh();
        string said = "";
        // The last argument is a click block of half a second, so the No and Yes taps within it
        // change nothing.
        Popup.ShowMessage("Q", "?", () => said += "y", () => said += "n", 0.5f);
        host.Run("tap PopupMessageNoButton", "wait 0.3", "tap PopupMessageYesButton");
        Assert.Equal("", said);
        // Once the block has passed, No runs only its own callback and hides the popup.
        host.Run("wait 0.5", "tap PopupMessageNoButton");
        Assert.Equal("n", said);
        Assert.False(Popup.Container.activeSelf);

        // A callback that opens another popup leaves it open; an OK form runs its one callback
        Popup.ShowMessage("Q", "?", () => Popup.ShowMessage("OK", "!", () => said += "k"), () => said += "x");
        Assert.Contains("popup: OK | !", host.Run("tap PopupMessageYesButton", "show"));
        host.Run("tap PopupMessageOkButton");
        Assert.Equal("nk", said);

        host = InGame();
        var messages = IngameMessageManager.Instance;
        // The wait lets the welcome message finish, so the queue starts empty.
        host.Run("wait 7");
        messages.ShowMessage("A", 1f, 0.5f);
        messages.ShowMessage("B", 1f, 0.5f);
        messages.ShowMessage("B", 1f, 0.5f);
        messages.ShowMessage("C", 1f, 0.5f);
        // A quarter second in, the first message is still fading in, so its alpha lies partway.
        host.Run("wait 0.25");
        Assert.InRange(messages.MessageContainer.alpha, 0.3f, 0.7f);
        // At 1.5 seconds apart the checks fall on A, B, C and then nothing. So the second of the
        // two queued B messages is never shown on its own.
        Assert.Contains("MessageLabel: A", host.Run("wait 0.5", "show"));
        Assert.Contains("MessageLabel: B", host.Run("wait 1.5", "show"));
        Assert.Contains("MessageLabel: C", host.Run("wait 1.5", "show"));
        Assert.DoesNotContain("MessageLabel", host.Run("wait 1.5", "show"));
    }

    [Fact]
    public void BikeGunAndRatePromptsComeOnceWhenTheirTermsAreMet()
    {
        var host = InGame();
        PlayerManager.Instance.AdjustPlayerCash(5000);
        // Cash and play time are set so the bike prompt becomes due within the 1.1-second wait
        // that follows.
        Analytics.TotalIngamePlayTime = 719;
        Assert.Contains("popup: 还有更多的车辆要试！", host.Run("wait 1.1", "show"));
        Assert.True(Game.IsPaused);
        // The gun prompt waits until the player is out of the vehicle, and it is not yet up 2.5
        // seconds after leaving.
        host.Run("wait 1", "tap PopupMessageNoButton", "tap ExitVehicle", "wait 2.5");
        Assert.False(Popup.Container.activeSelf);
        Assert.Contains("popup: 准备好新枪了吗？", host.Run("wait 1", "show"));
        host.Run("wait 1", "tap PopupMessageYesButton");
        Assert.True(ScreenManager.Instance.IsWeaponSelectionActive);

        host = InGame();
        // With two jobs done, the rate prompt is not up after eight seconds but is up three
        // seconds later. Two Yes taps lead to the store page and leave the game unpaused.
        Analytics.TotalJobsCompleted = 2;
        host.Run("wait 8");
        Assert.False(Popup.Container.activeSelf);
        Assert.Contains("popup: 喜欢这个游戏吗？", host.Run("wait 3", "show"));
        host.Run("wait 1", "tap PopupMessageYesButton", "tap PopupMessageYesButton");
        Assert.Equal("https://play.google.com/store/apps/details?id=" + Application.identifier, Application.LastOpenedURL);
        Assert.False(Game.IsPaused);
        // The rate prompt's flag survives the reload, so it will not come again.
        TestGame.Reload();
        Assert.True(Analytics.HasHadRatePopup);

        // Not for a player who has opened the vehicle shop, which is kept over a quit.
        host = TestGame.Fresh();
        // Opening and closing the bike screen marks the vehicle shop as seen. The quit and reload
        // show that the mark is saved.
        host.Run("tap StartGameMap1", "wait 1", "tap CloseBikeSelect", "wait 0.5", "quit");
        host = TestGame.Reload();
        host.Run("tap StartGameMap2", "wait 4", "tap SelectJoystickControls", "wait 0.5");
        PlayerManager.Instance.AdjustPlayerCash(5000);
        Analytics.TotalIngamePlayTime = 719;
        Assert.DoesNotContain("还有更多的车辆要试！", host.Run("wait 1.1", "show"));
    }

    [Fact]
    public void AControllerSwitchesTheUiNavigatesMenusAndWorksTheGameButtons()
    {
        var host = TestGame.Fresh();
        // A second joystick name makes a controller present, but the game only switches its UI
        // once a real button is pressed.
        Input.SetJoystickNames(new[] { "", "Xbox Wireless Controller" });
        // A trigger alone doesn't count as using the controller
        Input.SetAxis("LeftTrigger", 1f);
        host.Run("wait 0.1");
        Assert.False(InputManager.Instance.IsControllerActive);
        Input.SetAxis("LeftTrigger", 0f);
        // One button press swaps the controller-only objects on and the touch-only objects off.
        Key(host, "JoystickButton11");
        Assert.True(Game.ControllerInputEnableObjects[0].activeSelf);
        Assert.False(Game.ControllerInputDisableObjects[0].activeSelf);

        // Down to StartGameMap2, confirm; the picker takes a confirm on its first row
        Assert.Contains("screens: ControlSelectAdvanced\n", Key(host, "JoystickButton0") + host.Run("wait 4", "show"));
        Assert.Contains("screens: Ingame\n", Key(host, "JoystickButton0"));
        // In game, controller buttons change the camera angle, switch the siren, leave the vehicle
        // and open Pause.
        Key(host, "JoystickButton2");
        Assert.Equal(1, CameraManager.Instance.CameraAngle);
        Key(host, "JoystickButton1");
        Assert.Equal(VehicleManager.SirenTypes.Stinger, VehicleManager.Instance.GetActiveVehicle().ActiveSirenType);
        Key(host, "JoystickButton3");
        Assert.False(Game.IsInVehicleMode);
        Assert.Contains("screens: Pause\n", Key(host, "JoystickButton6"));
        // On Android TV, a screen whose one button is an ad with no picture yet selects nothing
        var errors = new System.IO.StringWriter();
        var stderr = System.Console.Error;
        System.Console.SetError(errors);
        Game.IsAndroidTVBuild = true;
        var ad = new GameObject("OnlyAd");
        // The object stays inactive while its handler is filled in, so the handler starts only at
        // SetActive(true), with its screen type and button already set.
        ad.SetActive(false);
        ad.transform.SetParent(ScreenManager.Instance.ScreenObj[(int)ScreenManager.ScreenType.Pause].transform);
        var onlyAd = ad.AddComponent<ScreenOptionHighlightHandler>();
        onlyAd.ScreenType = ScreenManager.ScreenType.Pause;
        onlyAd.Buttons.Add(new ScreenButtons { IASTexture = ad.AddComponent<UITexture>() });
        ad.SetActive(true);
        host.Run("wait 0.1");
        System.Console.SetError(stderr);
        Assert.DoesNotContain("Exception", errors.ToString());

        // A single touch hands control back to the touch UI.
        Input.SetTouches(new[] { new Touch() });
        host.Run("wait 0.1");
        Assert.False(InputManager.Instance.IsControllerActive);
        Assert.True(Game.ControllerInputDisableObjects[0].activeSelf);
    }

    [Fact]
    public void AKeyboardShowsItsHelpAndDrivesAsAController()
    {
        var host = TestGame.Fresh();
        // Pressing H, or a joystick whose name marks it as a keyboard, shows the keyboard help
        // popup.
        Assert.Contains("popup: 检测到键盘控制器", Key(host, "H"));
        host.Run("tap PopupMessageOkButton");
        Input.SetJoystickNames(new[] { "Bluetooth Keyboard" });
        Assert.Contains("popup: 检测到键盘控制器", host.Run("wait 0.1", "show"));
        host.Run("tap PopupMessageOkButton");
        // S moves the menu focus down, and Return confirms both the map and then the picker's
        // first row.
        Key(host, "S");
        Assert.Contains("screens: ControlSelectAdvanced\n", Key(host, "Return") + host.Run("wait 4", "show"));
        Key(host, "Return");
        Assert.Contains("popup: 检测到键盘控制器", host.Run("tap ChangeControls", "show"));
        // Holding W for two seconds must bring the vehicle above speed 5, so keys drive like a
        // controller.
        host.Run("tap PopupMessageOkButton", "key W down", "wait 2", "key W up");
        Assert.True(VehicleManager.Instance.GetSpeed() > 5);

        // Options by the keyboard: the sensitivity row follows the turn keys
        Key(host, "Escape");
        // Two S presses on Pause reach Options, the next S reaches the sensitivity row, and one
        // second of D raises it.
        Key(host, "S"); Key(host, "S");
        Assert.Contains("screens: Options\n", Key(host, "Return"));
        Key(host, "S");
        host.Run("key D down", "wait 1", "key D up");
        Key(host, "S");
        Assert.Contains("screens: Pause\n", Key(host, "Return"));
        // Closing with Return from the row below applies the new sensitivity and returns to Pause.
        Assert.Equal(27.2f, Game.RotationSensitivity, 1);
    }

    [Fact]
    public void DebugButtonsGiveMoneyDriveJobsAndWipeTheSaveAndTheLoggerOpensByItsTapPattern()
    {
        var host = TestGame.Fresh();
        // The Debug toggle in Options makes the debug buttons appear once in game.
        host.Run("tap OptionsMenu", "wait 0.3", "tap Debug", "tap OptionsBack", "wait 0.3", "tap StartGameMap2", "wait 4", "tap SelectJoystickControls", "wait 0.5");
        int cash = PlayerManager.Instance.GetPlayerCash();
        Assert.Contains("popup: 我可以得到更多的钱", host.Run("tap DebugGetMoreMoney", "show"));
        Assert.Equal(cash + 10000, PlayerManager.Instance.GetPlayerCash());
        // Completing with no mission gives an error popup. Asking for a mission while one is
        // active gives another. Completing the accepted one adds one job.
        Assert.Contains("popup: 不是在执行任务!", host.Run("tap PopupMessageOkButton", "tap DebugCompleteMission", "show"));
        host.Run("tap PopupMessageOkButton", "tap DebugPromptMission", "wait 0.5", "tap AcceptMission", "wait 0.5");
        Assert.Contains("popup: 已经在执行任务了！", host.Run("tap DebugPromptMission", "show"));
        host.Run("tap PopupMessageOkButton", "tap DebugCompleteMission", "wait 0.5");
        Assert.Equal(1, Analytics.TotalJobsCompleted);

        // A second logger goes and leaves the log to the first
        new GameObject("DebugLogger2").AddComponent<DebugLogger>();
        host.Run("wait 0.1");
        // Taps in the screen's bands: 1 right-bottom, 2 left-bottom, 3 right-top, 4 left-top
        foreach (char band in "1234223432344234")
        {
            Assert.DoesNotContain("gui: Close", host.Run("show"));
            // Bands 1 and 3 tap at 0.6 of the width and 2 and 4 at 0.1. Bands 3 and 4 tap at 0.6
            // of the height and 1 and 2 at 0.1. For example, band 3 taps at (0.6 × width, 0.6 ×
            // height).
            Input.SetMousePosition(new Vector3((band == '1' || band == '3' ? 0.6f : 0.1f) * Screen.width, (band > '2' ? 0.6f : 0.1f) * Screen.height, 0));
            Input.SetMouseButton(0, true);
            host.Run("wait 0.05");
            Input.SetMouseButton(0, false);
            host.Run("wait 0.05");
        }
        // The seven identical logs show once, with a clamp note in place of the repeats.
        for (int i = 0; i < 7; i++) Debug.Log("again");
        var overlay = host.Run("wait 0.1", "show");
        Assert.Contains("gui: Close", overlay);
        Assert.Contains("Log again", overlay);
        Assert.Contains("Repeated message clamped! x 5", overlay);
        GUI.ClickText("Clear");
        Assert.DoesNotContain("Log again", host.Run("wait 0.1", "show"));

        // The nuke button quits. After the reload the job count is back to zero and debug mode is
        // off, so the whole save was wiped.
        host.Run("tap DebugNukeDataAndPurchases");
        Assert.True(Application.QuitRequested);
        TestGame.Reload();
        Assert.Equal(0, Analytics.TotalJobsCompleted);
        Assert.False(Analytics.DebugMode);
    }
}
