#region Namespaces

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Audio;

#endregion

/// <summary>
/// This is the main management script of the game, It takes care of a lot of things ranging from ingame object
/// loading/management to UI handlling.
/// </summary>
public class GameManager : MonoBehaviour
{
    #region Variables

    #region Public

    // The currently active instance of this manager. Singleton setter is in Awake();
    public static GameManager Instance;

    // Main Audio Mixer
    public AudioMixer MainAudioMixer;

    // The selected controlls between D-Pad (0), Steering (1), Tilt (2)
    public ControlMethods SelectedControlMethod;

    // Aim Assist on/off
    public bool UseAimAssist;

    // Gets called when you return to main menu or die
    public enum CleanupReason
    {
        QuitToMenu,
        FlipVehicle,
        QuitToVehicleSelect
    }

    // The Control methods.
    public enum ControlMethods
    {
        Button,
        Steering,
        Tilt
    }

    // The time before we paused the game.
    float TimescaleBeforePause;

    // The muted state before we paused the game.
    bool MutedStateBeforePause;

    // Containers of the different types of control modes
    public GameObject ButtonPressControlsContainer;
    public GameObject ButtonSteerControlsContainer;
    public GameObject TiltControlsContainer;

    // Ask the player the first time what control system wants to use when entering the game. (Usually disabled for testing)ab
    public bool AskControlSelectionFirstLaunch;

    // Always ask control selection
    public bool AlwaysAskControlSelection;

    // Always ask selection
    public bool AlwaysAskVehicleSelection;

    // True if this is an AndroidTV build
    public bool IsAndroidTVBuild;

    // True if this is a premium android build (no ads and always unlocked)
    public bool IsPremiumBuild;

    // The main NGUI UI Root object
    public UIRoot NGUIUIRoot;

    // The main NGUIUI camera
    public Camera NGUIUICamera;

    // Our player instance
    public PlayerHandler Player;

    // The fireman model in the main menus
    public GameObject FiremanMenuModel;

    // Has the last reward been completed?
    bool WasLastRewardCompleted;

    // Local copy of right handed mode state
    bool IsRightHandedMode = true;

    /// <summary>
    /// The objects that must be set to visible if right handed mode is enabled
    /// </summary>
    public List<GameObject> RightHandedObjects = new List<GameObject>();

    /// <summary>
    /// The objects that must be set to visible if left handed mode is enabled
    /// </summary>
    public List<GameObject> LeftHandedObjects = new List<GameObject>();

    // Small label below the handed mode button that says which mode you're in
    public UILabel HandedModeLabel;

    // Track when the player leaves for the rate prompt
    bool HasPlayerLeftForRate = true;

    // Track if we still need to track TrackReturningRatePromptPlaySameSession
    bool TrackReturningRatePromptPlaySameSession;

    // The tween that flashes the ingame bike select button
    public UITweener BikeSelectFlash;

    // The URL of the developer page on the playstore "More Games"
    public string MoreGamesURL = "https://play.google.com/store/apps/developer?id=Game+Pickle";   

    // Max time before a next interstitial
    public float MaxInterstitialWaitTime = 3f;

    #endregion

    #region Unity Inspector

    // The map objects container.
    public List<GameObject> MapObjects = new List<GameObject>();

    // The spawn positions.
    public List<SpawnTransforms> SpawnPositions = new List<SpawnTransforms>();

    // The controller input disable objects.
    public List<GameObject> ControllerInputDisableObjects = new List<GameObject>();

    // The controller input enable objects.
    public List<GameObject> ControllerInputEnableObjects = new List<GameObject>();

    // Minimum time before an interstitial ad is shown again
    public float MinTimeBetweenInterstitials = 120;

    /// <summary>
    /// The vehicle mode UI list.
    /// </summary>
    public List<GameObject> VehicleModeUI = new List<GameObject>();

    /// <summary>
    /// The walk mode UI list.
    /// </summary>
    public List<GameObject> WalkingModeUI = new List<GameObject>();

    // Holds the sensitivity for the Camera movement.
    public float RotationSensitivity = 2;

    // The game start instatiated prefab list.
    public List<GameObject> GameStartInstantiatedPrefabs = new List<GameObject>();

    // The debug button object list.
    public List<GameObject> DebugButtons = new List<GameObject>();

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets a value indicating whether the game is paused.
    /// </summary>
    /// <value><c>true</c> if this instance is paused; otherwise, <c>false</c>.</value>
    public bool IsPaused { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="GameManager"/> is muted.
    /// </summary>
    /// <value><c>true</c> if is muted; otherwise, <c>false</c>.</value>
    public bool IsMuted { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether an interstitial is wanted.
    /// </summary>
    /// <value><c>true</c> if an interstitial is wanted; otherwise, <c>false</c>.</value>
    public bool InterstitialWanted { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the game was paused before the backscreen opened.
    /// </summary>
    /// <value><c>true</c> if the game was paused; otherwise, <c>false</c>.</value>
    public bool WasPausedBeforeBackscreen { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the backscreen is open.
    /// </summary>
    /// <value><c>true</c> if the backscreen is open; otherwise, <c>false</c>.</value>
    public bool IsBackscreenOpen { get; set; }

    /// <summary>
    /// Gets or sets the active map I.
    /// </summary>
    /// <value>The active map I.</value>
    public int ActiveMapID { get; set; }

    /// <summary>
    /// Gets or sets the time since podwater splash.
    /// </summary>
    /// <value>The time since underwater splash.</value>
    public float TimeSinceUnderwaterSplash { get; set; }

    /// <summary>
    /// Flags if we respawn at the hospital on the next play
    /// </summary>
    public bool RespawnHospitalNextPlay { get; set; }

    /// <summary>
    /// Track how long since we entered the level (usefull for tracking when to spawn rate popup and safe zone perks)
    /// </summary>
    public float TimeSinceLevelEnter { get; set; }

    /// <summary>
    /// Track how long the game was paused
    /// </summary>
    public float TimeSincePaused { get; set; }

    /// <summary>
    /// Track the time since the last mission completed 
    /// </summary>
    public float TimeSinceMission { get; set; }

    /// <summary>
    /// Is vehicle mode active (if not walking mode)
    /// </summary>
    public bool IsInVehicleMode { get; set; }

    /// <summary>
    /// Gets or sets the time since the vehicle mode was swapped last.
    /// </summary>
    /// <value>The time since vehicle mode switch.</value>
    public float TimeSinceSwitchedVehicleMode { get; set; }

    /// <summary>
    /// Track the time since the last time we've showed an intersitial (so we don't flood the user)
    /// </summary>
    public float TimeSinceLastInterstitial { get; set; }

    /// <summary>
    /// Gets or sets the epoch start time.
    /// </summary>
    /// <value>The epoch start.</value>
    public DateTime EpochStart { get; set; }

    /// <summary>
    /// Gets or sets the active graphics tier of the game
    /// </summary>
    /// <value>The the active graphics tier</value>
    public GraphicsTier ActiveGraphicsTier { get; set; }

    #endregion

    #endregion

    #region Events

    /// <summary>
    /// Debug Mode has changed
    /// </summary>
    public void OnDebugModeChanged()
    {
        bool DebugMode = SaveDataManager.Instance.PlayerAnalytics.DebugMode;
        foreach (GameObject DebugObject in DebugButtons)
        {
            DebugObject.SetActive(DebugMode);
        }
    }

    /// <summary>
    /// Sets the touch UI mode.
    /// </summary>
    public void SetTouchUIMode()
    {
        if (ControllerInputDisableObjects.Count > 0)
        {
            foreach (GameObject Obj in ControllerInputDisableObjects)
            {
                Obj.SetActive(true);
            }
        }
        if (ControllerInputEnableObjects.Count > 0)
        {
            foreach (GameObject Obj in ControllerInputEnableObjects)
            {
                Obj.SetActive(false);
            }
        }

        SetControlMethod(SaveDataManager.Instance.PlayerSettings.ControlMethod);
    }

    /// <summary>
    /// Sets the controless UI mode.
    /// </summary>
    public void SetControllerUIMode()
    {
        if (ControllerInputDisableObjects.Count > 0)
        {
            foreach (GameObject Obj in ControllerInputDisableObjects)
            {
                Obj.SetActive(false);
            }
        }
        if (ControllerInputEnableObjects.Count > 0)
        {
            foreach (GameObject Obj in ControllerInputEnableObjects)
            {
                Obj.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Forces the hide viewmodel.
    /// </summary>
    public void ForceHideViewmodel()
    {
        Player.gameObject.SetActive(false);
    }

    // Force the game to either go into or exit vehicle mode
    public void SetVehicleMode(bool WantVehicleMode, Transform ForcePosition = null)
    {
        // Disable all accelerator buttons of the vehicle
        VehicleAccelButtonManager.Instance.SetButtonState(VehicleAccelButtonManager.Type.Accelerator, false);
        VehicleAccelButtonManager.Instance.SetButtonState(VehicleAccelButtonManager.Type.Break, false);
        VehicleAccelButtonManager.Instance.SetButtonState(VehicleAccelButtonManager.Type.LeftTurn, false);
        VehicleAccelButtonManager.Instance.SetButtonState(VehicleAccelButtonManager.Type.RightTurn, false);

        // Disable all controllers of the vehicle
        InputManager.Instance.SetAxis("Vertical_TouchInput", 0);
        InputManager.Instance.SetAxis("Horizontal_TouchInput", 0);
        InputManager.Instance.SetAxis("Lean_TouchInput", 0);
        InputManager.Instance.SetAxis("Acceleration", 0);

        // A destroyed active vehicle can neither be entered nor left while driving. Because of the
        // early return, the UI, camera and player state stay untouched in that case.
        bool IsActiveVehicleDestroyed = VehicleManager.Instance.GetActiveVehicleSaveData().IsDestroyed;
        if ((IsInVehicleMode && IsActiveVehicleDestroyed) || (WantVehicleMode && IsActiveVehicleDestroyed))
            return;

        // The vehicle's own exit point is the default. A ForcePosition overrides it only when
        // leaving the vehicle, for example for the hospital respawn in LevelEnterCoroutine.
        Transform ExitTransform = VehicleManager.Instance.GetActiveVehicle().ExitTransform;
        if (!WantVehicleMode && ForcePosition != null)
            ExitTransform = ForcePosition;

        // The spawn check only applies to an ordinary exit. Entering a vehicle, or a forced
        // position, always switches mode even if the exit point is blocked.
        if (WantVehicleMode || ForcePosition != null || PlayerManager.Instance.CanSpawnAtPosition(ExitTransform.position))
        {
            IsInVehicleMode = WantVehicleMode;
            TimeSinceSwitchedVehicleMode = 0;

            foreach (GameObject Obj in VehicleModeUI)
            {
                Obj.SetActive(WantVehicleMode);
            }
            foreach (GameObject Obj in WalkingModeUI)
            {
                Obj.SetActive(!WantVehicleMode);
            }

            CameraManager.Instance.SetCameraMode(WantVehicleMode ? CameraManager.CameraMode.IngameDriving : CameraManager.CameraMode.IngameWalking);

            if (ExitTransform != null)
            {
                Player.SetSpawnPosition(ExitTransform.position, ExitTransform.forward);
            }
            else
            {
                Debug.LogError("Exit Transform for this vehicle has not been set in the inspector of VehicleManager1.cs!");
            }
            Player.gameObject.SetActive(!WantVehicleMode);

            // Toggle the player model from the car prefab. Disable only if fast graphics mode is activated (not needed as we hide it already whilst in vehicle mode)
            if (ActiveGraphicsTier != GraphicsTier.Tier1 && !SaveDataManager.Instance.PlayerAnalytics.FastGraphicsMode && VehicleManager.Instance.GetActiveVehicle().PlayerModelContainer != null)
                VehicleManager.Instance.GetActiveVehicle().PlayerModelContainer.SetActive(WantVehicleMode);

            // If we've got into a vehicle, ofcourse disable our AI lane ref if any
            if (WantVehicleMode)
            {
                // Play the enter car sound
                SoundManager.Instance.PlaySound(SoundManager.SoundList.EnterVehicle, VehicleManager.Instance.GetActiveVehicle().Container.transform.position, 1, 1, false);

                // Remove the player traffic lane monitor transform
                TrafficLaneManager.Instance.RemoveMonitoredTransform(Instance.Player.CameraTransform);

                // Toggle damage UI
                VehicleManager.Instance.UpdateAllVehicleDamageUI();
            }
            // If we've gotten out of the vehicle update our traffic lanes current tile
            else
            {
                // Play the exiting car sound
                SoundManager.Instance.PlaySound(SoundManager.SoundList.ExitVehicle,Player.CameraTransform.position,1,1,false);

                // Add the player traffic lane monitor transform
                TrafficLaneManager.Instance.AddMonitoredTransform(Instance.Player.CameraTransform);                

                // Damage player if you jump out while vehicle is going too fast
                float PlayerCurrentSpeedInMPH = VehicleManager.Instance.GetSpeed();
                // Leaving at 12.5 or more on the speed scale deals speed / 20 damage. For example,
                // 40 gives 2 damage and 12.5 gives 0.625.
                if (PlayerCurrentSpeedInMPH >= 12.5f)
                {
                    PlayerManager.Instance.DamagePlayer(PlayerCurrentSpeedInMPH / 20, false, FuelManager.DamageReasons.JumpedOutVehicle);
                }
            }
        }
        else
        {
            IngameMessageManager.Instance.ShowMessage("司机门被堵住了！不能在这里下车。", 5, 1);
        }
    }

    #endregion

    #region Main

    // Use this for initialization
    void Awake()
    {
        // Set the singleton
        Instance = Instance == null ? this : Instance;

        // Make sure we don't time out
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Run in background
        Application.runInBackground = true;

        // Set target framerate
        Application.targetFrameRate = 60;

        // Set epoch start time
        EpochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // See what graphics tier we need to show
        ActiveGraphicsTier = Graphics.activeTier;

        // Set time since last interstitial
        TimeSinceLastInterstitial = MinTimeBetweenInterstitials;
    }    

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// Continue after we've succesfully purchased an item.
    /// </summary>
    /// <param name="sku">Sku.</param>
    public void OnOwnedItemReported(string sku)
    {
        // Both unlock-everything SKUs mark the unlock once. The first timestamp is kept on
        // repeated reports.
        switch (sku)
        {
            case "allvehicles_highprice":
            case "allvehicles_activeprice":
                if (!SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything)
                {
                    SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything = true;
                    SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverythingTimestamp = (int)((DateTime.UtcNow - EpochStart).TotalSeconds);
                }
                break;
            case "removeads_activeprice":
            case "removeads_highprice":
                break;
            default:
                break;
        }

        // Every reported SKU, including unknown ones, disables ads and counts as a purchase.
        DisableAds();

        // Check if this is the first time the user bought something. Once this boolean is true
        // Things like the neverending fuel bar are hidden and thus should not be updated
        bool IsFirstTimePurchase = !SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything;

        // Set that the user has purchased anything
        SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything = true;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

        // If this is indeed the first time the user bought sth. Update the usergame status
        if (IsFirstTimePurchase)
        {
            CameraManager.Instance.ForceUpdateUI();
        }
    }

    /// <summary>
    /// Disables the ads.
    /// </summary>
    public void DisableAds()
    {
        FuelManager.Instance.FuelContainer.SetActive(false);
    }

    /// <summary>
    /// Fires when the purchase failed.
    /// </summary>
    /// <param name="ProductId">Product identifier.</param>
    /// <param name="Error">Error</param>
    public void OnPurchaseFailed(string ProductId, string Error)
    {

        if (Error == "-9001")
        {
            Error = "Sorry but this item is unavailable for purchase. Please try again later! [FFFF00](Error code -9001)[-]";
        }
        if (Error == "-1003")
        {
            Error = "The app is misconfigured for billing and returned a signature verification failed error! Check the play store for updates! [FFFF00](Error code -1003)[-]";
        }

        // Creates a message that the purchase failed
        MessagePopupManager.Instance.ShowMessage("购买失败！", Error);
    }

    /// <summary>
    /// Fires when the user triggered a cancel purchase action.
    /// </summary>
    /// <param name="ProductId">Product identifier.</param>
    public void OnPurchaseCancelled(string ProductId)
    {
        MessagePopupManager.Instance.ShowMessage("取消购买！", "你取消了购买！");
    }

    // Use this for initialization
    void Start()
    {
        // Set the main menu as blur.
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Menu);

        // Preset the control method
        SetControlMethod(SaveDataManager.Instance.PlayerSettings.ControlMethod);

        // Preset the handed mode
        SetHandedMode(SaveDataManager.Instance.PlayerSettings.IsRightHanded);

        // Set Aim Assist By Save file
        SetAimAssist(SaveDataManager.Instance.PlayerSettings.UseAimAssist, false);

        // Set rotation sensitivity by save file
        float TmpSensitivity = SaveDataManager.Instance.PlayerSettings.RotationSensitivity;
        // Sensitivity values saved outside the range 10 to 30 fall back to 17.
        RotationSensitivity = TmpSensitivity >= 10 && TmpSensitivity <= 30 ? TmpSensitivity : 17;

        // Disable ads if needed
        if (SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything || IsAndroidTVBuild || IsPremiumBuild)
        {
            DisableAds();
        }

        // Apply the selected map.
        Instance.SetMap(0);

        // Add more after a certain frame count.
        StartCoroutine(SpawnStartupObjects());

        // Debug mode changes
        OnDebugModeChanged();

        // Limit the amount of ads being shown
        if (SaveDataManager.Instance.PlayerAnalytics.RewardAdsWatchedToday > 0)
        {
            // The reward-ad counter resets once 12 hours (43200 seconds) have passed since the
            // first ad in the window. The window is a rolling 12 hours measured in UTC seconds
            // since EpochStart, not a calendar day. -1 marks "no window started".
            if (SaveDataManager.Instance.PlayerAnalytics.FirstRewardAdWatchedTodayTimestamp + 12 * 60 * 60 <= (int)((DateTime.UtcNow - EpochStart).TotalSeconds))
            {
                SaveDataManager.Instance.PlayerAnalytics.RewardAdsWatchedToday = 0;
                SaveDataManager.Instance.PlayerAnalytics.FirstRewardAdWatchedTodayTimestamp = -1;
                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
            }
        }
    }

    // Store the amount the player should get rewarded
    float RewardAmount = 1000;

    /// <summary>
    /// Fires when the reward ad has completed
    /// </summary>
    /// <param name="CoinReward"></param>
    public void OnRewardAdCompleted(float CoinReward)
    {
        // The amount is only stored here. The payout happens in OnRewardAdClosed, so an ad that
        // completes but is never closed pays nothing.
        RewardAmount = CoinReward;
        WasLastRewardCompleted = true;
    }

    /// <summary>
    /// Fires when the reward ad has been closed
    /// </summary>
    /// <param name="Sender"></param>
    /// <param name="Args"></param>
    public void OnRewardAdClosed(object Sender, EventArgs Args)
    {
        // This overload lets the method be attached to an (object, EventArgs) event. It forwards
        // to the parameterless version.
        OnRewardAdClosed();
    }

    /// <summary>
    /// Triggers when the reward ad has closed
    /// </summary>
    public void OnRewardAdClosed()
    {
        // Only a completed ad pays out. The flag is cleared afterwards, so a later close without a
        // new completion counts as cancelled.
        if (WasLastRewardCompleted)
        {
            RewardAdCompleted();
        }
        else
        {
            RewardAdCancelled();
        }
        WasLastRewardCompleted = false;
    }

    /// <summary>
    /// When a reward ad has been watched
    /// </summary>
    public void RewardAdCompleted()
    {
        // Each ad already watched in the current window cuts the reward by 25%. With a base of
        // 1000, the first ad pays 1000, the second 750, the third 562.5 (rounded to 563) and the
        // fourth about 422.
        float FinalRewardAmount = RewardAmount;

        // Decrease the amount the further you are in the day, to keep a check on the Idle time
        for (int i = 0; i < SaveDataManager.Instance.PlayerAnalytics.RewardAdsWatchedToday; i++)
        {
            FinalRewardAmount *= 0.75f;
        }

        // Track the first time
        if (SaveDataManager.Instance.PlayerAnalytics.RewardAdsWatchedToday <= 0)
        {
            SaveDataManager.Instance.PlayerAnalytics.FirstRewardAdWatchedTodayTimestamp = (int)((DateTime.UtcNow - EpochStart).TotalSeconds);
        }
        // Increase the amount of rewards watched
        SaveDataManager.Instance.PlayerAnalytics.RewardAdsWatchedToday++;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

        int IntegerReward = Mathf.RoundToInt(FinalRewardAmount);
        PlayerManager.Instance.AdjustPlayerCash(IntegerReward);
        MessagePopupManager.Instance.ShowMessage("金钱得到了回报！", "你刚刚得到了奖励 [FFFF00]+" + IntegerReward.ToString() + "[-] 观看奖励广告！", 0.5f);
    }

    /// <summary>
    /// When the reward ad wasn't watched
    /// </summary>
    public void RewardAdCancelled()
    {
        MessagePopupManager.Instance.ShowMessage("奖赏广告取消。。", "抱歉，您必须观看完整的广告才能获得奖励！没有钱得到奖励。");
    }

    /// <summary>
    /// Creates the startup objects asynchronously.
    /// </summary>
    /// <returns>The startup objects.</returns>
    IEnumerator SpawnStartupObjects()
    {
        // Short wait so the app doesn't crash at startup.
        for (int i = 0; i < 15; i++)
        {
            yield return null;
        }

        // Create the instantiate objects with a short wait between.
        foreach (var Prefab in GameStartInstantiatedPrefabs)
        {
            var NewGameObject = Instantiate(Prefab);
            yield return null;
            // Batch optimisations
            if (NewGameObject.CompareTag("InstantiateStatic"))
            {
                StaticBatchingUtility.Combine(NewGameObject);
            }
            yield return null;
        }

        // Turn on the physical objects.
        UnfreezeManager.Instance.ShowAllPhysicalObjects();

        yield return null;

        SpawnAITraffic();

        yield break;
    }

    public void SpawnAITraffic()
    {
        // Spawn traffic
        int MaxTraffic = ActiveGraphicsTier != GraphicsTier.Tier1 ? !SaveDataManager.Instance.PlayerAnalytics.FastGraphicsMode ? 175 : 100 : !SaveDataManager.Instance.PlayerAnalytics.FastGraphicsMode ? 75 : 50;

        int Tries = 0;
        while (TrafficLaneManager.Instance.TotalAIVehicles < MaxTraffic)
        {
            TrafficLaneManager.Instance.SpawnRandomTrafficVehicle();
            Tries++;
        }
    }

    public bool IsTrackingNextBikeSelectActions { get; set; }

    /// <summary>
    /// Track the amount of bikes browsed
    /// </summary>
    public int TotalBrowsedBikes { get; set; }

    /// <summary>
    /// Track the amount of bike purchase attempts of this session
    /// </summary>
    public int TotalBikePurchaseAttempts { get; set; }

    /// <summary>
    /// Track the amount of bikes that have been purchased while playing this game except for saving
    /// </summary>
    public int TotalBikesPurchased { get; set; }

    /// <summary>
    /// Track the amount of bikes the user has had a look at during a rate prompt, Go to the bike select and give us statistics
    /// </summary>
    public void GoBikeSelectAfterAsked()
    {
        IsTrackingNextBikeSelectActions = true;
        Instance.ReturnToGameFromBikeSelect = true;
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect);
        Instance.SetPausedState(true);
        SoundManager.Instance.FadeOutAudio(SoundManager.SoundList.MenuMusic, true);
        SoundManager.Instance.FadeInAudio(SoundManager.SoundList.ShopMusic, 1, 1, true);
    }

    /// <summary>
    /// Track the amount of bikes the user has had a look at during a rate prompt. Dont bother them otherwise and let them play
    /// </summary>
    public void NoBikeSelectAfterAsked()
    {
        Instance.SetPausedState(false);
    }

    /// <summary>
    /// Ask the user if they want to go to weapons (Gets called when the user can afford a new gun)
    /// </summary>
    public void GoWeaponMenuAfterAsked()
    {
        ScreenManager.Instance.ShowWeaponSelection();
    }

    /// <summary>
    /// Let the user play forever if no weapons wanted at the moment
    /// </summary>
    public void NoWeaponMenuAfterAsked()
    {
        Instance.SetPausedState(false);
    }

    /// <summary>
    /// Handles the notification opened.
    /// </summary>
    /// <param name="Result">Result.</param>
    void HandleNotificationOpened(OSNotificationOpenedResult Result)
    {
    }

    /// <summary>
    /// Handles the notification received.
    /// </summary>
    /// <param name="Notification">Notification.</param>
    void HandleNotificationReceived(OSNotification Notification)
    {
    }

    /// <summary>
    /// Sets the control method.
    /// </summary>
    /// <param name="InMethod">In method.</param>
    public void SetControlMethod(ControlMethods InMethod)
    {
        SelectedControlMethod = InMethod;

        // Only apply if using touchscreen mode
        if (!InputManager.Instance.IsControllerActive)
        {
            switch (SelectedControlMethod)
            {
                // Button is the default case, so any unlisted value shows the button controls.
                default:
                    ButtonPressControlsContainer.SetActive(true);
                    ButtonSteerControlsContainer.SetActive(false);
                    TiltControlsContainer.SetActive(false);
                    break;
                case ControlMethods.Steering:
                    ButtonPressControlsContainer.SetActive(false);
                    ButtonSteerControlsContainer.SetActive(true);
                    TiltControlsContainer.SetActive(false);
                    break;
                case ControlMethods.Tilt:
                    ButtonPressControlsContainer.SetActive(false);
                    ButtonSteerControlsContainer.SetActive(false);
                    TiltControlsContainer.SetActive(true);
                    break;
            }
        }

        // Hide the cotrol selection screen as thats what the game calls
        ScreenManager.Instance.HideScreen(ScreenManager.ScreenType.ControlSelectAdvanced);
    }

    /// <summary>
    /// Toggles the right handed mode state
    /// </summary>
    public void ToggleHandedMode()
    {
        SetHandedMode(!IsRightHandedMode);
    }

    /// <summary>
    /// Sets the right handed mode state
    /// </summary>
    public void SetHandedMode(bool WantRightHandedMode, bool IsUserAction = true)
    {
        IsRightHandedMode = WantRightHandedMode;
        foreach (GameObject Obj in RightHandedObjects)
        {
            Obj.SetActive(IsRightHandedMode);
        }
        foreach (GameObject Obj in LeftHandedObjects)
        {
            Obj.SetActive(!IsRightHandedMode);
        }
        HandedModeLabel.text = "切换到 " + (!IsRightHandedMode ? "右边" : "左边") + " 手动模式";

        // Changes at startup come from the save, so they are applied without saving again.
        if (IsUserAction)
        {
            SaveDataManager.Instance.PlayerSettings.IsRightHanded          = WantRightHandedMode;
            SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Settings);
        }
    }

    /// <summary>
    /// Sets Aim assist enabled
    /// </summary>
    /// <param name="WantEnabled"></param>
    public void SetAimAssist(bool WantEnabled, bool IsUserAction = true)
    {
        UseAimAssist = WantEnabled;
        // Loading from the save passes false, so the setting is not written back.
        if (IsUserAction)
        {
            SaveDataManager.Instance.PlayerSettings.UseAimAssist = WantEnabled;
            SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Settings);
        }
    }

    /// <summary>
    /// Sets the notifications enabled
    /// </summary>
    /// <param name="WantEnabled"></param>
    public void SetNotifcationsEnabled(bool WantEnabled)
    {
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="GameManager"/> is back button busy.
    /// </summary>
    /// <value><c>true</c> if is back button busy; otherwise, <c>false</c>.</value>
    public bool IsBackButtonBusy { get; set; }

    // Update is called once per frame
    void Update()
    {

        // Make sure we stop listening to any rate prompt
        if (HasPlayerLeftForRate && SaveDataManager.Instance.PlayerAnalytics.TrackReturningRatePromptPlay)
        {
            TrackReturningRatePromptPlaySameSession = false;
            SaveDataManager.Instance.PlayerAnalytics.TrackReturningRatePromptPlay = false;
            SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
        }

        // Unscaled time keeps total play time and the pause and interstitial timers running while
        // the time scale is 0.
        float TimeDelta = Time.unscaledDeltaTime;
        SaveDataManager.Instance.PlayerAnalytics.TotalPlayTime += TimeDelta;
        TimeSincePaused += TimeDelta;
        TimeSinceLastInterstitial += TimeDelta;

        // Situations where we need (scaled) delta time
        if (ScreenManager.Instance.IsIngame())
        {
            //框架上一帧到下一帧时间
            //当前时间尺度
            float DeltaTime = Time.deltaTime;

            TimeSinceLevelEnter += DeltaTime;
            TimeSinceUnderwaterSplash += DeltaTime;
            TimeSinceSwitchedVehicleMode += DeltaTime;
            // The mission timer stays at 0 throughout a mission and counts up only afterwards. The
            // prompts below wait for it.
            if (!PoliceMissionManager.Instance.IsInMission)
            {
                TimeSinceMission += DeltaTime;
            }
            else
            {
                TimeSinceMission = 0;
            }

            SaveDataManager.Instance.PlayerAnalytics.TotalIngamePlayTime += TimeDelta;

            // This prompt is shown once: with 5000 or more cash, no mission running, bike select
            // never opened, and 720 seconds (12 minutes) of in-game play.
            if (!SaveDataManager.Instance.PlayerAnalytics.HasBeenNotifiedAboutBikeSelect &&
                PlayerManager.Instance.GetPlayerCash() >= 5000 &&
                !PoliceMissionManager.Instance.IsInMission &&
                !SaveDataManager.Instance.PlayerAnalytics.HasEverOpenedBikeSelect &&
                SaveDataManager.Instance.PlayerAnalytics.TotalIngamePlayTime >= 720)
            {
                Instance.SetPausedState(true);
                MessagePopupManager.Instance.ShowMessage("还有更多的车辆要试！", "更好的车辆在碰撞中受到的伤害更小，速度更快！\n[FFFF00]现在要转到车辆选择吗？[-]", GoBikeSelectAfterAsked, NoBikeSelectAfterAsked, "是的，展示车辆！", "不，谢谢",0.5f);
                SaveDataManager.Instance.PlayerAnalytics.HasBeenNotifiedAboutBikeSelect = true;
                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
            }

            // Ask the user if we should leave them play with the current gun they have or go to weapons
            if (!SaveDataManager.Instance.PlayerAnalytics.HasHadGunPurchasePopup &&
                !SaveDataManager.Instance.PlayerAnalytics.HasPurchasedGun &&
                PlayerManager.Instance.GetPlayerCash() >= 2300 &&
                !IsInVehicleMode &&
                TimeSinceSwitchedVehicleMode >= 3 &&
                !MessagePopupManager.Instance.Container.activeSelf &&
                TimeSinceMission >= 2
                )
            {
                Instance.SetPausedState(true);
                MessagePopupManager.Instance.ShowMessage("准备好新枪了吗？", "你有足够的钱买一把新枪！\n\n[FFFF00]想现在打开武器菜单并查看武器吗？[-]", GoWeaponMenuAfterAsked, NoWeaponMenuAfterAsked, "是的，展示武器", "不，谢谢",0.5f);
                SaveDataManager.Instance.PlayerAnalytics.HasHadGunPurchasePopup = true;
                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
            }

            // Rate prompt on critere
            if (!SaveDataManager.Instance.PlayerAnalytics.HasHadRatePopup &&
                SaveDataManager.Instance.PlayerAnalytics.TotalJobsCompleted >= 2 &&
                TimeSinceLevelEnter >= 10 &&
                TimeSincePaused >= 10 &&
                TimeSinceLastInterstitial >= 20 &&
                TimeSinceMission >= 10 &&
                !PoliceMissionManager.Instance.IsInMission &&
                !MessagePopupManager.Instance.Container.activeSelf)
            {
                Instance.SetPausedState(true);
                MessagePopupManager.Instance.ShowMessage("喜欢这个游戏吗？", "我们希望你玩得开心！到目前为止你喜欢这个游戏吗？", IsFunYesClick, IsFunNoClick, "是的", "不",0.5f);
                SaveDataManager.Instance.PlayerAnalytics.HasHadRatePopup = true;
                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
            }
        }

        // Back button handling
        if (!IsBackButtonBusy && InputManager.Instance.GetBackscreenKey())
        {
            // The back button is handled in priority order: pause in game, then leave bike select,
            // then return from the unlock screen to bike select. In all other cases the backscreen
            // is toggled.
            if (ScreenManager.Instance.IsIngame() && !IsPaused)
            {
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Pause);
                SetPausedState(true);
            }
            else if (ScreenManager.Instance.IsScreenActive(ScreenManager.ScreenType.BikeSelect))
            {
                CloseBikeSelectAction();
            }
            else if (ScreenManager.Instance.IsScreenActive(ScreenManager.ScreenType.UnlockEverything))
            {
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect);
            }
            else
            {
                ToggleBackscreen();
            }
        }

        // Controller input in vehicle or something
        if (InputManager.Instance.IsControllerActive && ScreenManager.Instance.IsIngame())
        {
            if (InputManager.Instance.GetLeftButton())
            {
                CameraManager.Instance.NextCameraAngle();

            }
            if (InputManager.Instance.GetTopButton())
            {
                Instance.SetVehicleMode(!Instance.IsInVehicleMode);
            }
            if (InputManager.Instance.GetRightButton() && Instance.IsInVehicleMode)
            {
                // On a vehicle without a siren, the siren type is still forced to None before the
                // message is shown.
                if (VehicleManager.Instance.HasActiveVehicleGotSiren())
                {
                    if (!VehicleManager.Instance.IsActiveVehicleSirenOn())
                    {
                        VehicleManager.Instance.ChangeSirenType(VehicleManager.SirenTypes.Stinger, true);
                    }
                    else
                    {
                        VehicleManager.Instance.ChangeSirenType(VehicleManager.SirenTypes.None, true);
                    }
                }
                else
                {
                    VehicleManager.Instance.ChangeSirenType(VehicleManager.SirenTypes.None, true);
                    MessagePopupManager.Instance.ShowMessage("车辆未连接警报器！","这辆车没有警报器！");
                }
            }
        }

    }

    /// <summary>
    /// Is fun triggers the rate prompt.
    /// </summary>
    public void IsFunYesClick()
    {
        MessagePopupManager.Instance.ShowMessage("给我们评分？", "想 [FFFF00]访问play商店以留下评分？[-] 让我们知道您喜欢什么，并为我们提供新功能的想法！", LeaveRatingYesClick, LeaveRatingNoClick,"是（开放游戏商店）","不，谢谢", 0);
    }

    /// <summary>
    /// Not fun 
    /// </summary>
    public void IsFunNoClick()
    {
        Instance.SetPausedState(false);
    }

    /// <summary>
    /// Leave Rating Yes Clicked
    /// </summary>
    public void LeaveRatingYesClick()
    {
        SetPausedState(false);

        // Check for returning player
        HasPlayerLeftForRate = false;
        SaveDataManager.Instance.PlayerAnalytics.TrackReturningRatePromptPlay = true;
        TrackReturningRatePromptPlaySameSession = true;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
            
        OpenRateLink();
    }
        
    /// <summary>
    /// Leave rating no clicked
    /// </summary>
    public void LeaveRatingNoClick()
    {
        SetPausedState(false);
    }

    /// <summary>
    /// Fix given degrees to -180 to 180 range
    /// </summary>
    /// <param name="Input"></param>
    public float FixDegrees(float Input)
    {
        float Value = Input;

        while (Value < 0)
        {
            Value += 360;
        }

        while (Value > 360)
        {
            Value -= 360;
        }

        while (Value > 180)
        {
            Value -= 360;
        }

        return Value;
    }

    /// <summary>
    /// Calculate armor price
    /// </summary>
    /// <returns></returns>
    public int GetArmorPrice()
    {
        float RawPrice = 1000f;
        // The price grows by 10% per armor already bought, compounded. Purchase counts of 0, 1, 2
        // and 3 give prices of 1000, 1100, 1210 and 1331.
        for (int i = 0; i < SaveDataManager.Instance.PlayerAnalytics.TotalArmorPurchases; i++)
        {
            RawPrice += RawPrice * 0.1f;
        }
        return Mathf.RoundToInt(RawPrice);
    }

    /// <summary>
    /// Purchase a armor pack
    /// </summary>
    public void PurchaseArmor()
    {
        int TotalArmorPrice = GetArmorPrice();
        // Cash is checked before it is deducted, so the balance never goes negative from a
        // purchase. On a shortfall, the message shows the missing amount, for example a price of
        // 1100 against 800 cash gives "300".
        if (PlayerManager.Instance.GetPlayerCash() >= TotalArmorPrice)
        {
            PlayerManager.Instance.AdjustPlayerCash(-TotalArmorPrice);
            // The purchase counter is incremented only after payment, so the next call to
            // GetArmorPrice returns the higher price.
            SaveDataManager.Instance.PlayerAnalytics.TotalArmorPurchases++;
            FuelManager.Instance.SetArmor(1f, true);
        }
        else
        {
            MoreCoinsScreenManager.Instance.ShowMessage("[b]没有足够的钱购买[/b]\n防弹衣 [b][FFAA00](需要 " + (TotalArmorPrice - PlayerManager.Instance.GetPlayerCash()).ToString("N0") + " 更多)[-][/b]");
        }
    }

    /// <summary>
    /// Return to main menu.
    /// </summary>
    public void GoMainMenu()
    {
        Instance.ReturnToGameFromBikeSelect = false;
        Instance.CleanupLevel(CleanupReason.QuitToMenu);
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Menu);
    }

    /// <summary>
    /// Gets or sets if we should return to game when selecting a bike from ingame.
    /// </summary>
    /// <value><c>true</c> if return to game from bike select; otherwise, <c>false</c>.</value>
    public bool ReturnToGameFromBikeSelect { get; set; }

    /// <summary>
    /// Ingames the show bike select action.
    /// </summary>
    public void IngameShowBikeSelectAction()
    {
        Instance.ReturnToGameFromBikeSelect = true;
        ForceHideViewmodel();
        Instance.CleanupLevel(CleanupReason.QuitToVehicleSelect);
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect);        
    }

    /// <summary>
    /// Closes the bike select action.
    /// </summary>
    public void CloseBikeSelectAction()
    {
        SoundManager.Instance.FadeOutAudio(SoundManager.SoundList.ShopMusic, true);
        // Closing drops the browsed car, so the next EnterGame drives the active one again.
        BikeSelectionHandler.Instance.SetActiveSelected(VehicleManager.Instance.ActiveVehicleId);
        // The menu is only skipped and play resumed when coming from the game with an intact
        // active vehicle. Otherwise the player returns to the main menu.
        if (ReturnToGameFromBikeSelect && !SaveDataManager.Instance.PlayerVehicleData[VehicleManager.Instance.ActiveVehicleId].IsDestroyed)
        {
            Instance.EnterGame();
        }
        else
        {
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Menu);
            SoundManager.Instance.FadeInAudio(SoundManager.SoundList.MenuMusic, 1, 1, true);
        }
        SoundManager.Instance.PlaySound(SoundManager.SoundList.CancelSelect, 1f, 0.75f);

        // The browse statistics are reset on every exit from bike select, whether by closing or by
        // confirming.
        Instance.IsTrackingNextBikeSelectActions = false;
        Instance.TotalBrowsedBikes = 0;
        Instance.TotalBikePurchaseAttempts = 0;
        Instance.TotalBikesPurchased = 0;
    }

    /// <summary>
    /// Sets the active map.
    /// </summary>
    /// <param name="MapID">Map I.</param>
    public void SetMap(int MapID)
    {
        ActiveMapID = MapID;
        // All maps are deactivated before the chosen one is activated, so exactly one map is
        // active. MapID must be a valid index into MapObjects.
        foreach (GameObject MapObj in MapObjects)
        {
            MapObj.SetActive(false);
        }
        MapObjects[MapID].SetActive(true);

        // Refresh the low poly map (disable some props and shizzle that isn't currently on screen)
        if (TrafficLaneManager.Instance != null)
            TrafficLaneManager.Instance.SetActiveMap(MapID);
    }

    /// <summary>
    /// Enters the game.
    /// </summary>
    public void EnterGame()
    {
        StartCoroutine(LevelEnterCoroutine(RespawnHospitalNextPlay));
    }

    public void RespawnAtHospital()
    {
        StartCoroutine(LevelEnterCoroutine(true));
    }

    #region Analytics Data Tracking vars

    public int AnalyticsTotalRefuels { get; set; }

    public int AnalyticsTotalHealthRefills { get; set; }

    public int AnalyticsTotalInterstitialImpressions { get; set; }

    public int AnalyticsTotalBannerImpressions { get; set; }

    #endregion

    /// <summary>
    /// Calls on application quit.
    /// </summary>
    void OnApplicationQuit()
    {
    }

    /// <summary>
    /// Level Enter coroutine co
    /// </summary>
    /// <param name="SpawnAtHospital"></param>
    /// <returns></returns>
    IEnumerator LevelEnterCoroutine(bool SpawnAtHospital = false)
    {
        // The hospital flag is consumed on entry. SpawnAtHospital already holds the value, so the
        // next EnterGame spawns normally unless the flag is set again.
        RespawnHospitalNextPlay = false;        

        VehicleManager.Instance.HideAllVehicles();
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Loading);
        
        // WaitForSecondsRealtime is used because the game may still be paused with a time scale of
        // 0 while loading.
        yield return new WaitForSecondsRealtime(0.5f);//进入引擎开始加载的时刻

        // When an interstitial is due, half a second less is waited, which leaves room for the ad.
        // Without the ad, the load takes 3 seconds of real time.
        bool ShowInterstitial = TimeSinceLastInterstitial >= MinTimeBetweenInterstitials && InterstitialWanted && !IsAndroidTVBuild;
        if (!ShowInterstitial)
        {
            yield return new WaitForSecondsRealtime(0.5f);//一个时间尺度3s：进入一次游戏一共3s
        }

        // Do a short delay per frame to make sure the any lag doesn't interfere with WWW
        yield return new WaitForSecondsRealtime(2);

        for (int i = 0; i < 10; i++)
        {
           yield return new WaitForEndOfFrame();
        }

        yield return null;
        // The level timer starts at zero right before the vehicle spawns. The rate prompt and
        // other timers count from this point.
        TimeSinceLevelEnter = 0;

        // Make sure the vehicle is selected and spawn in
        VehicleManager.Instance.OnVehicleChanged(BikeSelectionHandler.Instance != null ? BikeSelectionHandler.Instance.ActiveSelectedID : VehicleManager.Instance.ActiveVehicleId,true,true);

        yield return null;

        // Get the currently selected vehicle
        VehicleData Vehicle = VehicleManager.Instance.GetActiveVehicle();

        if (PlayerHandler.Instance != null)
        {
            // Make sure player does not keep being knockedback after respawn
            PlayerHandler.Instance.PlayerKnockback(Vector3.zero);
        }        

        // If active vehicle isn't destroyed, spawn it in
        if (!VehicleManager.Instance.GetActiveVehicleSaveData().IsDestroyed)
        {
            if (!SpawnAtHospital)
            {
                VehicleManager.Instance.SpawnVehicle(Vehicle, SpawnPositions[ActiveMapID].MainSpawnTransform.position, SpawnPositions[ActiveMapID].MainSpawnTransform.rotation);

            }
            else
            {
                VehicleManager.Instance.SpawnVehicle(Vehicle, SpawnPositions[ActiveMapID].HospitalVehicleSpawnTransform.position, SpawnPositions[ActiveMapID].HospitalVehicleSpawnTransform.rotation);
            }
        }
        VehicleManager.Instance.SetBulletCollider(true);

        // Make sure this vehicle refuels to the correct amount if it was lowly damaged and reenabled
        VehicleManager.Instance.SaveDriveDistance(true);

        //Make sure the accelerator sensor is calibrated
        AccelerometerManager.Instance.SetCalibrationAngle();

        yield return null;

        // Set vehicle mode or spawn Player
        if (!SpawnAtHospital)
        {
            Instance.SetVehicleMode(true);
        }
        else
        {
            Instance.SetVehicleMode(false, SpawnPositions[ActiveMapID].HospitalPlayerSpawnTransform);
        }
        
        // Update the limits and various settings of the assigned camera
        CameraManager.Instance.SetCameraAngle(CameraManager.Instance.CameraAngle, false);

        // Set the initial camera position directly
        CameraManager.Instance.SetInitialCamera(Vehicle.Camera3rdPersonTransform);

        // Set the main menu as blur.
        if (!AlwaysAskControlSelection)
        {
            // Selecting a control method hides this screen (see SetControlMethod).
            if (AskControlSelectionFirstLaunch && !SaveDataManager.Instance.PlayerAnalytics.HasSelectedControls)
            {
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.ControlSelectAdvanced);
            }
            else
            {
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
                Instance.SetPausedState(false);
            }
        }
        else if (!InputManager.Instance.IsControllerActive)
        {
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.ControlSelectAdvanced);
        }
        yield return null;
        FiremanMenuModel.SetActive(false);
    }

    /// <summary>
    /// Track if the player has been stuck (Used to track if we should reward a mystery box for achieving this partially for adventurers!)
    /// </summary>
    public bool HasBeenStuck { get; set; }

    /// <summary>
    /// Sets the state of the bike select flashing effect
    /// </summary>
    /// <param name="IsFlashing"></param>
    public void SetIngameBikeSelectFlashState(bool IsFlashing)
    {
        if (IsFlashing)
        {
            //Start flashing
            BikeSelectFlash.PlayForward();
        }
        else
        {
            //Reset flash and turn off
            BikeSelectFlash.ResetToBeginning();
            BikeSelectFlash.enabled = false;
            //Reset the color back to white
            BikeSelectFlash.GetComponent<UIWidget>().color = Color.white;
        }
    }

    /// <summary>
    /// Triggers when user clicks a vehicle once the confirm select button is clicked
    /// </summary>
    public void OnVehicleSelected()
    {
        SoundManager.Instance.FadeOutAudio(SoundManager.SoundList.ShopMusic, true);
        SoundManager.Instance.PlaySound(SoundManager.SoundList.ConfirmSelect, 1f, 0.75f);

        Instance.IsTrackingNextBikeSelectActions = false;
        Instance.TotalBrowsedBikes = 0;
        Instance.TotalBikePurchaseAttempts = 0;
        Instance.TotalBikesPurchased = 0;

        Instance.EnterGame();
    }

    /// <summary>
    /// Gets more coins to repair.
    /// </summary>
    public void IngameRepairGetMoreCoins()
    {
        MoreCoinsScreenManager.Instance.ShowMessage("[b]多拿点钱！[/b]\n没有足够的钱修理汽车");
    }

    /// <summary>
    /// Nos the thanks clicked to pay repair.
    /// </summary>
    public void IngameRepairNoThanks_NotEnoughMoney()
    {
        Instance.SetPausedState(false);
    }

    /// <summary>
    /// Nos the thanks clicked to pay repair.
    /// </summary>
    public void IngameRepairNoThanks()
    {
        Instance.SetPausedState(false);
    }

    /// <summary>
    /// Cleanups the level.
    /// </summary>
    public void CleanupLevel(CleanupReason Reason)
    {        
        SetPausedState(false);

        // Cleanup always forces vehicle mode. This hides the walking player and its UI before the
        // vehicles are frozen and their containers disabled.
        Instance.SetVehicleMode(true);

        CameraManager.Instance.SetCameraMode(CameraManager.CameraMode.Menu);
        CameraManager.Instance.MainCameraWaterDetectionHandler.SetUnderwaterMode(false);

        // Every vehicle is stopped and hidden, not only the active one, so none keeps moving while
        // the menu is shown.
        for (int i = 0; i < VehicleManager.Instance.Vehicles.Count; i++)
        {
            Rigidbody CarRigidbody = VehicleManager.Instance.Vehicles[i].SelfRigidbody;

            CarRigidbody.velocity = Vector3.zero;
            CarRigidbody.angularVelocity = Vector3.zero;
            CarRigidbody.drag = 0;

            // If it has a car script take some more precausions
            if (VehicleManager.Instance.Vehicles[i].CarScript != null)
            {
                VehicleManager.Instance.Vehicles[i].CarScript.ResetVehicle();
            }

            // Removes active bullet colliders
            VehicleManager.Instance.Vehicles[i].Container.SetActive(false);
        }

        // Fix bullet colliders
        VehicleManager.Instance.SetBulletCollider(false);

        // Fail missions if not completed
        if (PoliceMissionManager.Instance.IsInMission)
        {
            // The fail reason depends on why the level was left. Cleanup() runs in both branches,
            // so mission state is always reset.
            switch (Reason)
            {
                case CleanupReason.QuitToMenu:
                    PoliceMissionManager.Instance.MissionFailed(PoliceMissionManager.FailReason.QuitToMenu);
                    break;
                case CleanupReason.QuitToVehicleSelect:
                    PoliceMissionManager.Instance.MissionFailed(PoliceMissionManager.FailReason.QuitToVehicleSelect);
                    break;
                case CleanupReason.FlipVehicle:
                    PoliceMissionManager.Instance.MissionFailed(PoliceMissionManager.FailReason.RespawnedVehicle);
                    break;
                default:
                    break;
            }
            
            // Make sure to end the mission after this
            PoliceMissionManager.Instance.Cleanup();
        }
        else
        {
            PoliceMissionManager.Instance.Cleanup();
        }

        // Reset the joystick
        if (Joystick_NGUI.Instance != null)
        {
            Joystick_NGUI.Instance.ResetPosition();
        }
        if (InputManager.Instance != null)
        {
            InputManager.Instance.SetAxis("Vertical_TouchInput", 0);
            InputManager.Instance.SetAxis("Lean_TouchInput", 0);
            InputManager.Instance.SetAxis("Horizontal_TouchInput", 0);
            InputManager.Instance.SetAxis("Acceleration", 0);
        }

        // The cameras are reset in a coroutine because re-enabling them must wait one frame after
        // they are disabled.
        StartCoroutine(CameraCleanup());
    }

    /// <summary>
    /// Cleans up cameras command buffers and urp props clutter
    /// </summary>
    IEnumerator CameraCleanup()
    {
        // Remove all current command buffers (mostly needed to prevent a very big glitch caused by urp's failure in command buffer management?)
        // And because command buffers just don't work anymore once the camera has been toggled
        CameraManager.Instance.MainCamera.RemoveAllCommandBuffers();
        CameraManager.Instance.MainUICamera.RemoveAllCommandBuffers();

        // Cleanup any URP rendering staff that's left after cleanup above
        CameraManager.Instance.MainCamera.enabled = false;
        CameraManager.Instance.MainUICamera.enabled = false;

        // Wait a tick
        yield return null;

        // Turn the main camera back on so its ready for when the player next visits the game world
        CameraManager.Instance.MainCamera.enabled = true;
        CameraManager.Instance.MainUICamera.enabled = true;

        yield break;
    }

    private void OnApplicationFocus(bool IsFocused)
    {
        // Touch axes and the joystick are reset on every focus change, so no held input remains
        // after returning.
        if (Joystick_NGUI.Instance != null)
        {
            Joystick_NGUI.Instance.ResetPosition();
        }
        if (InputManager.Instance != null)
        {
            InputManager.Instance.SetAxis("Vertical_TouchInput", 0);
            InputManager.Instance.SetAxis("Lean_TouchInput", 0);
            InputManager.Instance.SetAxis("Horizontal_TouchInput", 0);
            InputManager.Instance.SetAxis("Acceleration", 0);
        }

        // Leaving the app after choosing to rate marks the player as having left. Update then
        // clears the return tracking.
        if (!IsFocused && SaveDataManager.Instance.PlayerAnalytics.TrackReturningRatePromptPlay)
        {
            HasPlayerLeftForRate = true;
        }
    }

    /// <summary>
    /// Called when the player's vehicle died
    /// </summary>
    public void CarDestroyed()
    {
        // For now just respawn vehicle
        VehicleManager.Instance.FlipVehicle();
    }

    /// <summary>
    /// Seamseless teleport between real world and enviroment
    /// </summary>
    /// <param name="MovementAmount"></param>
    public void SeamlessTeleport(Vector3 MovementAmount)
    {
        VehicleData ActiveVehicle = VehicleManager.Instance.GetActiveVehicle();
        if (ActiveVehicle.CarScript != null)
        {
            // Save the velocity so we can set that again later
            Vector3 PreSavedVelocity = ActiveVehicle.CarScript.SelfRigidbody.velocity;
            Vector3 PreSavedAngularenVelocity = ActiveVehicle.CarScript.SelfRigidbody.angularVelocity;

            // Remove the angular velocity because that phucks up the car like crazy
            ActiveVehicle.CarScript.SelfRigidbody.angularVelocity = Vector3.zero;

            // Disable the physics of the car for now
            ActiveVehicle.CarScript.SelfRigidbody.isKinematic = true;

            // Offset the car with the given amount
            Vector3 NewPos = ActiveVehicle.CarScript.transform.position + MovementAmount;

            // Do a raycast through the air to prevent the car from falling through world collision
            RaycastHit OutHit;
            // The ray is cast down from 10 units above the target. The car is placed on the hit
            // point, and the camera's shift is recalculated from the adjusted position.
            if (Physics.Raycast(NewPos + Vector3.up * 10, Vector3.down, out OutHit))
            {
                NewPos = OutHit.point;
                MovementAmount = NewPos - ActiveVehicle.CarScript.transform.position;
            }

            // Set final vehicle position
            ActiveVehicle.CarScript.SelfRigidbody.position = NewPos;
            ActiveVehicle.CarScript.transform.position = NewPos;

            // And re-enable physics
            ActiveVehicle.CarScript.SelfRigidbody.isKinematic = false;
            ActiveVehicle.CarScript.SelfRigidbody.velocity = PreSavedVelocity;

            // Re-add the angular velocity because turning native wheel colliders can be funky
            ActiveVehicle.CarScript.SelfRigidbody.angularVelocity = PreSavedAngularenVelocity;
        }

        // Pass for teleport effect
        CameraManager.Instance.SeamlessTeleport(MovementAmount);
    }

    /// <summary>
    /// Toggles the backscreen.
    /// </summary>
    public void ToggleBackscreen()
    {
        SetBackscreenState(!IsBackscreenOpen);
    }

    /// <summary>
    /// Sets the state of the backscreen.
    /// </summary>
    /// <param name="BackscreenState">If set to <c>true</c> backscreen state.</param>
    public void SetBackscreenState(bool BackscreenState)
    {
        // An unchanged state returns early. Without this, reopening an open backscreen would
        // overwrite WasPausedBeforeBackscreen with true, and closing it would leave the game
        // paused.
        if (IsBackscreenOpen == BackscreenState)
            return;

        IsBackscreenOpen = BackscreenState;

        if (IsBackscreenOpen)
        {
            // The pause state is remembered before the backscreen forces a pause. Closing the
            // backscreen then returns to that state, so an already-paused game stays paused after
            // the backscreen is dismissed.
            WasPausedBeforeBackscreen = IsPaused;
            SetPausedState(true);
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Backscreen,false);
        }
        else
        {
            SetPausedState(WasPausedBeforeBackscreen);
            ScreenManager.Instance.HideScreen(ScreenManager.ScreenType.Backscreen);
        }
    }

    /// <summary>
    /// Toggles the paused state.
    /// </summary>
    public void TogglePausedState()
    {
        SetPausedState(!IsPaused);
    }

    /// <summary>
    /// Do an explosion at given position, damaging everything around
    /// Only during ingame
    /// </summary>
    /// <param name="Pos">Position of the explosion</param>
    /// <param name="Obj">The particle system to spawn</param>
    /// <param name="Radius">The effect radius</param>
    /// <param name="Damage">Damage multiplier</param>
    public void DoExplosionAtPosition(Vector3 Pos, GameObject Obj, float Radius = 15, float Damage = 5, bool DamagePlayerVehicle = true,
        bool DamageEnemies = true, bool DamagePlayer = true, bool DamageProps = true, bool DamageAIVehicles = true)
    {
        StartCoroutine(DoExplosionAtPositionAsync(Pos, Obj, Radius, Damage, DamagePlayerVehicle, DamageEnemies, DamagePlayer, DamageProps, DamageAIVehicles));
    }
    /// <summary>
    /// Do an explosion at given position, damaging everything around. This can be given a custom callback after the explosion has occured for use case flexibility
    /// Only during ingame
    /// </summary>
    /// <param name="Pos">Position of the explosion</param>
    /// <param name="Obj">The particle system to spawn</param>
    /// <param name="Radius">The effect radius</param>
    /// <param name="Damage">Damage multiplier</param>
    public IEnumerator DoExplosionAtPositionAsync(Vector3 Pos, GameObject Obj, float Radius, float Damage, bool DamagePlayerVehicle,
        bool DamageEnemies, bool DamagePlayer, bool DamageProps, bool DamageAIVehicles)
    {
        // The effect object is activated first. Each damage group follows a frame later, so the
        // damage is spread over several frames after the visual.
        Obj.SetActive(true);
        yield return null;

        // Damage enemies
        if (DamageEnemies && PoliceMissionManager.Instance.IsInMission)
        {
            List<GameObject> CurEnemies = EnemyCharacterManager.Instance.CurrentActiveEnemies;

            for (int i = 0; i < CurEnemies.Count; i++)
            {
                // Damage enemies within the radius
                if (Vector3.Distance(CurEnemies[i].transform.position, Pos) <= Radius)
                {
                    CurEnemies[i].GetComponent<EnemyCharacterHandler>().HitEnemy(Mathf.RoundToInt(Damage));
                }
            }
        }

        yield return null;
        // Should we damage player?
        if (DamagePlayer && !IsInVehicleMode)
        {
            Vector3 PlayerPos = PlayerHandler.Instance.GetPosition();
            
            float DistanceFromExplosion = Vector3.Distance(PlayerPos, Pos);
            if (DistanceFromExplosion <= Radius)
            {
                // Damage falls off linearly from 1 at the centre to 0 at the edge. With a radius
                // of 15, a distance of 6 gives a multiplier of 0.6, so the player takes 0.6 * 15 *
                // 5 = 45 damage at the default Damage of 5.
                float DamageMultiplier = 1 - (DistanceFromExplosion / Radius);

                PlayerManager.Instance.DamagePlayer(DamageMultiplier * 15 * Damage, false, FuelManager.DamageReasons.Explosion);
                PlayerHandler.Instance.PlayerKnockback((PlayerPos - Pos).normalized * DamageMultiplier);
            }
        }

        yield return null;
        // Damage the player vehicle
        if (DamagePlayerVehicle && !VehicleManager.Instance.GetActiveVehicleSaveData().IsDestroyed)
        {
            Vector3 PlayerVehiclePos = VehicleManager.Instance.GetActiveVehicle().Container.transform.position;

            float DistanceFromExplosion = Vector3.Distance(PlayerVehiclePos, Pos);
            if (DistanceFromExplosion <= Radius)
            {
                float DamageMultiplier = 1 - (DistanceFromExplosion / Radius);

                // Deal damage
                Transform CurrentTransform = VehicleManager.Instance.GetActiveVehicle().Container.transform;
                // The explosion is taken into the car's local space to find its direction relative
                // to the car.
                Vector3 Relative = CurrentTransform.InverseTransformPoint(Pos);
                float DamageDegree = Vector3.Angle(Vector3.forward, Relative);

                // Vector3.Angle only returns 0 to 180 degrees. For hits on the left (negative
                // local x), the value is mirrored to 360 minus the angle, so a hit at 90 degrees
                // on the left becomes 270 and DamageVehicle receives a full 0 to 360 heading.
                if (Relative.x < 0)
                {
                    DamageDegree -= 360;
                    DamageDegree = Mathf.Abs(DamageDegree);
                }

                VehicleManager.Instance.DamageVehicle(DamageDegree, DamageMultiplier);

                // Knock car over
                VehicleManager.Instance.GetActiveVehicle().SelfRigidbody.AddExplosionForce(100000 * Damage, Pos, Radius);
            }
        }

        yield return null;
        // Should we topple props?
        if (DamageProps)
        {
            for (var i = 0; i < UnfreezeManager.Instance.UnfreezeRigidbodies.Length; i++)
            {
                var CurObject = UnfreezeManager.Instance.UnfreezeRigidbodies[i];

                float ObjectDistanceFromExplosion = Vector3.Distance(CurObject.transform.position, Pos);
                if (ObjectDistanceFromExplosion <= Radius)
                {
                    CurObject.OnWeaponAttack(Pos, 5000 * Damage, Radius);
                }

                // The coroutine yields once every 30 props (at i = 30, 60, ...) to spread the work
                // over several frames. Props can therefore move or be removed between checks.
                if (i % 30 == 0 && i != 0)
                {
                    yield return null;
                }
            }
        }

        yield return null;
        // Damage AI vehicles
        if (DamageAIVehicles)
        {
            // Hurt AI vehicles in the radius
            List<VehicleTrafficData> AITrafficCarData = TrafficLaneManager.Instance.GetCarData();

            for (var i = 0; i < AITrafficCarData.Count; i++)
            {
                var CurCar = AITrafficCarData[i].CarHandler;

                float CarDistFromExplosion = Vector3.Distance(AITrafficCarData[i].CarHandler.transform.position, Pos);
                if (CarDistFromExplosion <= Radius)
                {
                    float DamageMultiplier = 1 - (CarDistFromExplosion / Radius);

                    CurCar.OnWeaponAttack(DamageMultiplier * Damage * 2);
                    CurCar.SelfRigidbody.AddExplosionForce(70000 * Damage, Pos, Radius);
                }

                // The coroutine yields every 30 traffic cars, like the prop loop. The car list is
                // re-read through its Count on each iteration.
                if (i % 30 == 0 && i != 0)
                {
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Shows the money packs.
    /// </summary>
    public void ShowMoneyPacks()
    {
        MoreCoinsScreenManager.Instance.ShowMessage("[b]多拿点钱！[/b]\n用于购买车辆和武器");
    }

    /// <summary>
    /// Sets the paused state.
    /// </summary>
    /// <param name="PauseState">If set to <c>true</c> is paused.</param>
    public void SetPausedState(bool PauseState)
    {
        // Returning early on an unchanged state keeps the saved time scale and mute state intact.
        // A second pause would otherwise record a time scale of 0 and a forced mute as the
        // "before" values, and unpausing would then leave the game frozen and silent.
        if (IsPaused == PauseState)
            return;

        IsPaused = PauseState;

        if (PauseState)
        {
            // The mute state and time scale are captured before anything is changed, so that
            // unpausing restores exactly what was active before. SetMutedState(true) must come
            // after this capture, not before.
            MutedStateBeforePause = IsMuted;
            TimescaleBeforePause = Time.timeScale;
            SetMutedState(true);

            Time.timeScale = 0;

            // Hide the police prompt if any
            PoliceMissionManager.Instance.TempHidePrompt();
        }
        else
        {
            // The mute state and time scale are restored from the values captured when pausing,
            // not forced to unmuted and 1. A slowed time scale or a deliberate mute therefore
            // survives a pause.
            SetMutedState(MutedStateBeforePause);
            Time.timeScale = TimescaleBeforePause;
            // Resetting this counter here is what holds back the rate prompt in Update until 10
            // unpaused seconds have passed, because it requires TimeSincePaused >= 10.
            TimeSincePaused = 0;

            // Unhide the police prompt if any
            PoliceMissionManager.Instance.TempUnhidePrompt();
        }
    }

    /// <summary>
    /// Sets the state of the muted.
    /// </summary>
    /// <param name="MutedState">If set to <c>true</c> muted state.</param>
    public void SetMutedState(bool MutedState)
    {
        // Returning early on an unchanged state avoids a redundant mixer write. IsMuted remains
        // the single source that SetPausedState reads back.
        if (IsMuted == MutedState) return;

        IsMuted = MutedState;

        // The "MasterVolume" parameter must be exposed on MainAudioMixer under exactly this name.
        // 0 dB is full volume and -80 dB is silence.
        MainAudioMixer.SetFloat("MasterVolume", !IsMuted ? 0 : -80f);
    }

    /// <summary>
    /// Open More Games link.
    /// </summary>
    public void OpenMoreGamesLink()
    {
        Application.OpenURL(MoreGamesURL);
    }

    /// <summary>
    /// Open the game on the store page
    /// </summary>
    public void OpenRateLink()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
    }

    #endregion
}
