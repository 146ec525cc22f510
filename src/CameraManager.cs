/*
 * Drives the main camera through four modes. SetCameraMode picks each mode's physics timestep,
 * frame-time caps, grayscale effect, traffic monitoring of the camera, and menu music or ambience.
 * The driving follow view (angle 0) is placed in FixedUpdate by CalculateWantedPosition and then
 * CalculateWantedRotation, which share smoothing state: LastPosition, LastTargetAngle,
 * LookChangePercent and the last height and distance. First-person, walking and the menu sweep are
 * placed in LateUpdate, which also retunes fixedDeltaTime from the measured frame rate and counts
 * down the timer started by manual input. SetFollowTarget must supply a target before driving mode
 * runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;

public class CameraManager : MonoBehaviour
{
    // 单例，只能一个实例
    public static CameraManager Instance;

    // Q:相机控制
    public Camera MainCamera;
    public Grayscale CCTVGrayscale;
    public int CameraAngle;
    private float LastTargetAngle;
    private bool IsHalfFOVMode;

    // Q:相机联动对象
    private Transform ActiveFollowTarget;

    // Q:状态机
    public enum CameraMode
    {
        Menu,
        Cutscene,
        IngameDriving,
        IngameWalking
    }

    public WaterDetectionHandler MainCameraWaterDetectionHandler { get; set; }

    public CameraMode CurrentCameraMode { get; set; }

    public Transform SkyboxTransform;

    // Q:相机距离等
    public float ManualZoomChange = 0f;
    public float ManualHeightChange = 0f;
    private float ManualAngleChange = 0f;
    private float ManualControlTimer = 0f;
    public float WaitTimeForAutoControl = 5f;   // Q:摄像机从手动模式切换为自动模式前的等待时间

    // Q:位置
    private Vector3 LastPosition = Vector3.zero;

    // Q:速度指示器
    private Vector3 LastVelocity = Vector3.zero;

    // Q:位置信息缓存
    private Vector3 OriginalCameraPosition;
    private Quaternion OriginalCameraRotation;
    private float CurMenuCamProgress;
    private float ActiveFOVFull = 60f;
    public float LerpSpeed = 10f;

    private bool IsMenuCamInc = true;

    public UIPanel MainUIPanel;
    public UIPanel IngameUIPanel;
    public Camera MainUICamera;
    public UIWidget CrosshairWidget;
    public UILabel DebugTimescaleLabel;

    private float BaseFixedDeltaTime;
    private float TimeSinceLastFDTUpdate;
    private int FramesSinceLastFDTUpdate;

    // Q:相机副速度
    private Vector3 VelocityOverride;
    private bool UseVelocityOverride;

    private float LookChangePercent = 0f;
    private bool VeloFromTireSkid = false;
    private float LastWantedHeightAdjustment;
    private float LastFPDistance;

    private void Awake()
    {
        // The first instance to wake stays the singleton; later ones leave Instance unchanged.
        Instance = Instance == null ? this : Instance;

        MainCameraWaterDetectionHandler = MainCamera.GetComponent<WaterDetectionHandler>();

        // Captured before any mode moves the camera, so that Menu mode can restore the starting
        // shot.
        OriginalCameraPosition = MainCamera.transform.position;
        OriginalCameraRotation = MainCamera.transform.rotation;
    }

    private void Start()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySound(SoundManager.SoundList.MenuMusic);
        }

        // The saved angle is loaded as stored, without a range check.
        if (PlayerPrefs.HasKey("CameraAngle"))
        {
            CameraAngle = PlayerPrefs.GetInt("CameraAngle");
        }

        SetQuality();
        SetCameraMode(CameraMode.Menu);
    }

    // 设置画质
    private void SetQuality()
    {
        // Only graphics tiers 2 and 3 change the quality level: it becomes 0 in fast-graphics mode
        // and 1 otherwise. Other tiers keep the current level.
        switch (GameManager.Instance.ActiveGraphicsTier)
        {
            case UnityEngine.Rendering.GraphicsTier.Tier2:
            case UnityEngine.Rendering.GraphicsTier.Tier3:
                int WantedQualityLevel = (SaveDataManager.Instance.PlayerAnalytics.FastGraphicsMode ? 0 : 1);
                QualitySettings.SetQualityLevel(WantedQualityLevel);
                break;
        }
    }

    public void ForceUpdateUI()
    {
        MainUIPanel.Refresh();
        MainUIPanel.RebuildAllDrawCalls();
        MainUIPanel.ResetAndUpdateAnchors();

        IngameUIPanel.ResetAndUpdateAnchors();

        bool WasActive = IngameUIPanel.cachedGameObject.activeSelf;

        // The panel is toggled off and on twenty times and ends active. The check below makes it
        // inactive again only if it started that way.
        for (int i = 0; i < 20; i++)
        {
            NGUITools.SetActive(IngameUIPanel.cachedGameObject, false);
            NGUITools.SetActive(IngameUIPanel.cachedGameObject, true);
        }


        if (!WasActive)
        {
            NGUITools.SetActive(IngameUIPanel.cachedGameObject, false);
        }
    }

    public void SetCameraFarViewDistance(float WantedDistance)
    {
        MainCamera.farClipPlane = WantedDistance;
    }

    public void SetSkyboxScale(Vector3 WantedScale)
    {
        SkyboxTransform.localScale = WantedScale;
    }

    public void UpdateFOV(bool UseHalfed)
    {
        // Only the part of the field of view above 60 is halved. A full value of 80 would give 80,
        // or 70 when halved.
        float ExtraFOVAmount = (ActiveFOVFull - 60f);

        IsHalfFOVMode = UseHalfed;
        MainCamera.fieldOfView = 60f + (ExtraFOVAmount * (UseHalfed ? 0.5f : 1f));
    }

    public void RefreshCameraMode()
    {
        SetQuality();
        SetCameraMode(CurrentCameraMode);
    }

    public void SetCameraMode(CameraMode RequestedMode)
    {
        // Every mode resets the near plane to 0.1 and restores the full field of view.
        // SetCameraAngle later narrows both for the first-person view.
        CurrentCameraMode = RequestedMode;
        MainCamera.nearClipPlane = 0.1f;

        UpdateFOV(false);

        bool FastGraphics = SaveDataManager.Instance.PlayerAnalytics.FastGraphicsMode;

        // Cutscene has no case here. It keeps the previous mode's timestep, caps and effects, and
        // gets only the near-plane and FOV reset above.
        switch (RequestedMode)
        {
            case CameraMode.Menu:
                // Menu runs physics at 20 Hz with a 0.1 s frame-time cap, so particles, capped at
                // half that below, get 0.05 s.
                Time.fixedDeltaTime = 1f / 20f;
                Time.maximumDeltaTime = 1f / 10f;

                MainCamera.transform.position = OriginalCameraPosition;
                MainCamera.transform.rotation = OriginalCameraRotation;

                switch (GameManager.Instance.ActiveGraphicsTier)
                {
                    case UnityEngine.Rendering.GraphicsTier.Tier2:
                    case UnityEngine.Rendering.GraphicsTier.Tier3:
                        CCTVGrayscale.enabled = !FastGraphics;
                        break;
                    default:
                        CCTVGrayscale.enabled = false;
                        break;
                }

                // Clearing first leaves the camera as the only monitored transform while the menu
                // is shown. The driving and walking cases remove it again.
                TrafficLaneManager.Instance.ClearMonitoredTransforms();
                TrafficLaneManager.Instance.AddMonitoredTransform(MainCamera.transform);

                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.UnPauseSound(SoundManager.SoundList.MenuMusic);
                    SoundManager.Instance.StopSound(SoundManager.SoundList.BirdAmbience);
                }
                break;
            case CameraMode.IngameDriving:
                switch (GameManager.Instance.ActiveGraphicsTier)
                {
                    case UnityEngine.Rendering.GraphicsTier.Tier2:
                    case UnityEngine.Rendering.GraphicsTier.Tier3:
                        Time.fixedDeltaTime = 1f / 50f;
                        // 1 / 22.22 is 0.045 s, a tighter cap than the 0.05 s used without fast
                        // graphics.
                        Time.maximumDeltaTime = (FastGraphics ? (1f / 22.22222222222222f) : 0.05f);
                        break;
                    default:
                        Time.fixedDeltaTime = 0.03f;
                        Time.maximumDeltaTime = (FastGraphics ? (1f / 22.22222222222222f) : 0.05f);
                        break;
                }

                CCTVGrayscale.enabled = false;

                TrafficLaneManager.Instance.RemoveMonitoredTransform(MainCamera.transform);
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PauseSound(SoundManager.SoundList.MenuMusic);
                    SoundManager.Instance.PlaySound(SoundManager.SoundList.BirdAmbience);
                }
                break;
            case CameraMode.IngameWalking:
                switch (GameManager.Instance.ActiveGraphicsTier)
                {
                    case UnityEngine.Rendering.GraphicsTier.Tier2:
                    case UnityEngine.Rendering.GraphicsTier.Tier3:
                        Time.fixedDeltaTime = 0.03f;
                        // 1 / 13.33 is 0.075 s, compared with 0.1 s without fast graphics.
                        Time.maximumDeltaTime = (FastGraphics ? (1f / 13.33333333333333f) : (1f / 10f));
                        break;
                    default:
                        Time.fixedDeltaTime = 1f / 25f;
                        Time.maximumDeltaTime = 0.05f;
                        break;
                }

                CCTVGrayscale.enabled = false;

                TrafficLaneManager.Instance.RemoveMonitoredTransform(MainCamera.transform);
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PauseSound(SoundManager.SoundList.MenuMusic);
                    SoundManager.Instance.PlaySound(SoundManager.SoundList.BirdAmbience);
                }
                break;
        }

        // The mode's own timestep is recorded before the Tier1 and fast-graphics overrides below.
        // As a result, UpdateFixedDeltaTime can lower fixedDeltaTime back toward this base instead
        // of stopping at the 1/25 s override.
        BaseFixedDeltaTime = Time.fixedDeltaTime;
        Time.maximumParticleDeltaTime = Time.maximumDeltaTime * 0.5f;

        if (GameManager.Instance.ActiveGraphicsTier == UnityEngine.Rendering.GraphicsTier.Tier1)
        {
            Time.fixedDeltaTime = 1f / 25f;
        }
        if (FastGraphics)
        {
            Time.fixedDeltaTime = 1f / 25f;
        }

    }

    private void UpdateFixedDeltaTime()
    {
        // Within 5 s of an interstitial the frame counters are frozen, so that window is left out
        // of the rate sample.
        if (GameManager.Instance.TimeSinceLastInterstitial <= 5f)
        {
            return;
        }

        TimeSinceLastFDTUpdate += Time.unscaledDeltaTime;
        FramesSinceLastFDTUpdate += 1;

        // About once per second of unscaled time, the number of frames counted in that span serves
        // as the frame rate.
        if (TimeSinceLastFDTUpdate >= 1.0f)
        {
            float CurrentFixedDeltaTime = Time.fixedDeltaTime;

            // MinWantedFrequency is the higher threshold. The timestep shrinks only at or above it
            // and grows only below OptimalWantedFrequency, so rates in between leave it unchanged.
            int MinWantedFrequency, OptimalWantedFrequency;

            if (GameManager.Instance.ActiveGraphicsTier != UnityEngine.Rendering.GraphicsTier.Tier1)
            {
                MinWantedFrequency = 40;
                OptimalWantedFrequency = 35;
            }
            else
            {
                MinWantedFrequency = 30;
                OptimalWantedFrequency = 25;
            }


            if (FramesSinceLastFDTUpdate < OptimalWantedFrequency)
            {
                // Below 25 fps (20 on Tier1) the step grows by 1.5 ms per sample, otherwise by 0.5
                // ms, and both stop at 0.04 s. Example: 22 fps on Tier2 takes it from 0.020 to
                // 0.0215.
                if (FramesSinceLastFDTUpdate < (GameManager.Instance.ActiveGraphicsTier != UnityEngine.Rendering.GraphicsTier.Tier1 ? 25 : 20))
                {
                    if (CurrentFixedDeltaTime + 0.0015f <= 0.04f)
                    {
                        CurrentFixedDeltaTime += 0.0015f;
                        Time.fixedDeltaTime = CurrentFixedDeltaTime;
                    }
                }
                else
                {
                    if (CurrentFixedDeltaTime + (1f / 2000f) <= 0.04f)
                    {
                        CurrentFixedDeltaTime += (1f / 2000f);
                        Time.fixedDeltaTime = CurrentFixedDeltaTime;
                    }
                }
            }
            else
            {
                // Shrinking is by 0.5 ms per sample and never goes below the mode's base timestep.
                if (FramesSinceLastFDTUpdate >= MinWantedFrequency && (CurrentFixedDeltaTime - (1f / 2000f) >= BaseFixedDeltaTime))
                {
                    CurrentFixedDeltaTime -= (1f / 2000f);
                    Time.fixedDeltaTime = CurrentFixedDeltaTime;
                }
            }


            if (SaveDataManager.Instance.PlayerAnalytics.DebugMode)
            {
                DebugTimescaleLabel.text = CurrentFixedDeltaTime.ToString("F3");
            }

            // Resetting both counters starts a fresh one-second sample.
            TimeSinceLastFDTUpdate = 0f;
            FramesSinceLastFDTUpdate = 0;
        }

    }

    private void FixedUpdate()
    {
        switch (CurrentCameraMode)
        {
            case CameraMode.IngameDriving:
                switch (CameraAngle)
                {
                    case 0:
                        // Angle 0 is placed here, in step with physics. Position is computed
                        // before rotation, so the rotation looks from the new position. The height
                        // offset, however, uses the LookChangePercent left from the previous step.
                        MainCamera.transform.position = CalculateWantedPosition(MainCamera.transform, ActiveFollowTarget, new Vector3(0f, 1.5f, 0f));
                        MainCamera.transform.rotation = CalculateWantedRotation(MainCamera.transform, ActiveFollowTarget, new Vector3(0f, 1.5f, 0f));
                        break;
                    default:
                        break;
                }
                break;
            default:
                break;
        }
    }
    
    private void LateUpdate()
    {
        UpdateFixedDeltaTime();

        switch (CurrentCameraMode)
        {
            case CameraMode.Menu:
                // The menu yaw ping-pongs between 38 and 220 degrees at 5 degrees a second, so one
                // full sweep takes 36.4 s. The field starts at 0 and the clamp lifts it to 38 on
                // the first frame.
                float CamIncSpeed = (IsMenuCamInc ? Time.deltaTime : (-Time.deltaTime)) * 5f;
                CurMenuCamProgress += CamIncSpeed;
                CurMenuCamProgress = Mathf.Clamp(CurMenuCamProgress, 38f, 220f);

                if (!IsMenuCamInc && CurMenuCamProgress <= 38f)
                {
                    IsMenuCamInc = true;
                }
                else if (IsMenuCamInc && CurMenuCamProgress >= 220f)
                {
                    IsMenuCamInc = false;
                }

                Quaternion WantedRotation = MainCamera.transform.localRotation;
                WantedRotation.eulerAngles = new Vector3(OriginalCameraRotation.eulerAngles.x, CurMenuCamProgress, OriginalCameraRotation.eulerAngles.z);
                // Lerp at 5 × deltaTime eases the camera toward the target yaw instead of
                // snapping, and keeps the original pitch and roll.
                MainCamera.transform.localRotation = Quaternion.Lerp(MainCamera.transform.localRotation, WantedRotation, Time.deltaTime * 5f);
                break;

            case CameraMode.IngameDriving:
                switch (CameraAngle)
                {
                    case 0:
                        // See FixedUpdate
                        break;
                    case 1:
                        // First person snaps position to the vehicle's mount point but eases
                        // rotation at 8 × deltaTime.
                        MainCamera.transform.position = VehicleManager.Instance.GetActiveVehicle().Camera1stPersonTransform.position;
                        MainCamera.transform.rotation = Quaternion.Lerp(MainCamera.transform.rotation, VehicleManager.Instance.GetActiveVehicle().Camera1stPersonTransform.rotation, 8f * Time.deltaTime);
                        break;
                }
                break;
            case CameraMode.IngameWalking:
                MainCamera.transform.position = GameManager.Instance.Player.GetCameraPosition();
                MainCamera.transform.rotation = GameManager.Instance.Player.GetCameraRotation();
                break;
        }

        // The manual timer runs on unscaled time. When it expires only the yaw offset is cleared,
        // so manual zoom and height stay.
        if (ManualControlTimer > 0f)
        {
            ManualControlTimer -= Time.unscaledDeltaTime;
            if (ManualControlTimer <= 0f)
            {
                ResetManualCameraMovement();
            }
        }
    }

    public Vector3 CalculateWantedPosition(Transform self, Transform target, Vector3 offset)
    {
        // Position
        Vector3 FocusPoint = target.position + offset;
        // The focus point and LastPosition are both flattened, so the heading comes only from
        // horizontal movement between calls.
        FocusPoint.y = 0f;

        Vector3 MovementDelta = LastPosition;
        MovementDelta.y = 0f;


        // The blend weight toward the override is 0 without an override, 1 × dt for a tire-skid
        // override and 5 × dt for any other, and Lerp clamps it at 1. With no override the result
        // is just this step's horizontal movement.
        Vector3 MovementVelocity = Vector3.Lerp(FocusPoint - MovementDelta, VelocityOverride, ((!UseVelocityOverride || VeloFromTireSkid) ? (UseVelocityOverride ? 1f : 0f) : 5f) * Time.unscaledDeltaTime); // Cheap hack
        MovementVelocity.y = 0f;

        // Saved with y already zeroed, the same as FocusPoint, so next frame's movement delta is
        // purely horizontal.
        LastPosition = FocusPoint;

        VehicleData ActiveVehicle = VehicleManager.Instance.GetActiveVehicle();

        if (MovementVelocity.magnitude > 0.1f) // Prevents spinning to origin
        {
            LastVelocity = MovementVelocity;
            // Atan2(x, z) gives a yaw with +Z as 0, so movement along +X gives 90 degrees.
            LastTargetAngle = (Mathf.Atan2(LastVelocity.x, LastVelocity.z) * Mathf.Rad2Deg);
        }

        float WantedCameraHeight = target.position.y + offset.y;

        float HeightAdjustment = ManualHeightChange;

        // Angle 0 adds the vehicle's own height adjustment, and angles 2, 3 and 4 add fixed
        // heights. Any other angle gets only the manual change.
        switch (CameraAngle)
        {
            case 0:
                HeightAdjustment += ActiveVehicle.CameraHeightAdjustment;
                break;
            case 2:
                HeightAdjustment += 6.5f;
                break;
            case 3:
            case 4:
                HeightAdjustment += 9f;
                break;
        }

        if (CameraAngle == 0)
        {
            // For angle 0 the height moves from its last value at 1 unit a second, or at 20 while
            // a manual height change is non-zero. SetCameraAngle seeds that last value.
            HeightAdjustment = Mathf.MoveTowards(LastWantedHeightAdjustment, HeightAdjustment, (ManualHeightChange != 0f ? 20f : 1f) * Time.unscaledDeltaTime);
        }

        WantedCameraHeight += HeightAdjustment;
        LastWantedHeightAdjustment = HeightAdjustment;

        // Rotation
        float CurrentRotationAngle = self.eulerAngles.y;
        // Yaw eases toward the travel heading at 2 × dt. The manual yaw offset counts only while
        // the manual timer is running.
        CurrentRotationAngle = Mathf.LerpAngle(CurrentRotationAngle, LastTargetAngle + (ManualControlTimer <= 0f ? 0f : ManualAngleChange), 2f * Time.unscaledDeltaTime);
        Quaternion WantedRotation = Quaternion.Euler(0f, CurrentRotationAngle, 0f);

        Vector3 PositionOffset;

        float CamDistance = ActiveVehicle.CameraDistance + ManualZoomChange;
        if (CameraAngle == 0)
        {
            // Distance is eased the same way as height, starting from LastFPDistance, which
            // SetCameraAngle seeds to 9 for angle 0.
            CamDistance = Mathf.MoveTowards(LastFPDistance, CamDistance, (ManualZoomChange != 0f ? 20f : 1f) * Time.unscaledDeltaTime);
        }
        LastFPDistance = CamDistance;

        switch (CameraAngle)
        {
            // Follow camera
            case 0:
                PositionOffset = WantedRotation * (Vector3.back * CamDistance);
                break;
            // Behind camera
            case 2:
                // Angle 2 uses a fixed offset from the vehicle's third-person transform: 4.5 units
                // to its left and 6.5 behind.
                PositionOffset = (-ActiveVehicle.Camera3rdPersonTransform.right * 4.5f) + (-ActiveVehicle.Camera3rdPersonTransform.forward * 6.5f);
                break;
            // BirdsEye camera
            case 3:
            case 4:
                PositionOffset = WantedRotation * (Vector3.back * 15f);
                break;
            default:
                // Any angle without its own case gets a zero offset.
                PositionOffset = WantedRotation * (Vector3.back * 0f);
                break;
        }

        Vector3 ActiveCameraPosition = target.position;
        ActiveCameraPosition += PositionOffset;

        // LookChangePercent spans -1 to 0.3, so the height shifts by -3 to +0.9.
        ActiveCameraPosition.y = WantedCameraHeight + (LookChangePercent * 3f);

        return ActiveCameraPosition;
    }

    public Quaternion CalculateWantedRotation(Transform self, Transform target, Vector3 offset)
    {
        float CurrentRotationAngle = self.eulerAngles.y;
        // Aims slightly above the focus point: 1.5 units up, or 0.75 for angle 2.
        Vector3 WantedLookPosition = target.position + offset + (Vector3.up * (CameraAngle != 2 ? 1.5f : 0.75f)) - self.position;
        Quaternion WantedRotation = Quaternion.LookRotation(WantedLookPosition);

        float CurrentVelocityPitch = target.rotation.eulerAngles.x;
        // This is the difference between the target's yaw and the camera's, from 0 to 180 degrees.
        // Above 90 the target faces back toward the camera, and the two pitch ranges swap their
        // effect.
        float CurrentAngleDifference = Mathf.Abs(Mathf.DeltaAngle(target.rotation.eulerAngles.y, CurrentRotationAngle));

        float LookSpeedMultiplier = 1f * 2f;

        float LookSpeed = LookSpeedMultiplier * Time.unscaledDeltaTime;

        // The dead band around level pitch is 15 degrees while LookChangePercent is 0 and 5 once
        // it is non-zero. A tilt must pass 15 to start the change but only has to drop under 5 to
        // ease back.
        float ExtraAngleTolerance = (LookChangePercent != 0f ? 5f : 15f);
        if (CurrentAngleDifference <= 90f)
        {
            // Euler x from the tolerance up to 180 is one side of level, and from 180 up to 360
            // minus the tolerance is the other. Each side pulls LookChangePercent toward 0.3 or -1
            // at 2 units a second.
            if (CurrentVelocityPitch >= ExtraAngleTolerance && CurrentVelocityPitch <= 180f)
            {
                LookChangePercent = Mathf.MoveTowards(LookChangePercent, 0.3f, LookSpeed);
            }
            else if (CurrentVelocityPitch <= (360f - ExtraAngleTolerance) && CurrentVelocityPitch > 180f)
            {
                LookChangePercent = Mathf.MoveTowards(LookChangePercent, -1f, LookSpeed);
            }
            else
            {
                LookChangePercent = Mathf.MoveTowards(LookChangePercent, 0f, LookSpeed);
            }
        }
        else
        {
            if (CurrentVelocityPitch >= ExtraAngleTolerance && CurrentVelocityPitch <= 180f)
            {
                LookChangePercent = Mathf.MoveTowards(LookChangePercent, -1f, LookSpeed);
            }
            else if (CurrentVelocityPitch <= (360f - ExtraAngleTolerance) && CurrentVelocityPitch > 180f)
            {
                LookChangePercent = Mathf.MoveTowards(LookChangePercent, 0.3f, LookSpeed);
            }
            else
            {
                LookChangePercent = Mathf.MoveTowards(LookChangePercent, 0f, LookSpeed);
            }
        }

        // The final pitch tweak is LookChangePercent × 10 degrees, so it ranges from -10 to +3.
        return WantedRotation * Quaternion.Euler(new Vector3(LookChangePercent * 10f, 0f, 0f));
    }

    public void MoveAngleDelta(float Delta)
    {
        // The yaw offset is unclamped and scaled by frame time: Delta 0.01 at 0.02 s turns it by
        // 0.57 degrees.
        ManualAngleChange -= Delta * 2850f * Time.deltaTime;
        // Each manual input restarts the countdown that LateUpdate uses to drop the yaw offset.
        ManualControlTimer = WaitTimeForAutoControl;
        // 侦测手动相机操作
        OnManualCameraAction();
    }

    public void MoveZoomDelta(float Delta)
    {
        // Example: Delta 0.01 at 0.02 s adds 0.018 before the clamp to -2..10.
        ManualZoomChange += Delta * 90f * Time.deltaTime;
        ManualZoomChange = Mathf.Clamp(ManualZoomChange, -2f, 10f);
        ManualControlTimer = WaitTimeForAutoControl;
        // 侦测手动相机操作
        OnManualCameraAction();
    }

    public void MoveHeightDelta(float Delta)
    {
        ManualHeightChange -= Delta * 50f * Time.deltaTime;
        ManualHeightChange = Mathf.Clamp(ManualHeightChange, -2f, 5f);      //限制变化范围
        ManualControlTimer = WaitTimeForAutoControl;
        // 侦测手动相机操作
        OnManualCameraAction();
    }

    private void OnManualCameraAction()
    {
        // The hint is shown once, and the flag is saved straight away so the hint does not come
        // back on the next load.
        if (!SaveDataManager.Instance.PlayerAnalytics.HasHadCameraDoubleTapHint)
        {
            IngameMessageManager.Instance.ShowMessage("提示：您已经手动旋转了相机，您可以通过双击屏幕来重置它！", 5f, 0.5f);
            SaveDataManager.Instance.PlayerAnalytics.HasHadCameraDoubleTapHint = true;
            SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
        }
    }

    public void ResetManualCameraMovement(bool UserControlled = false)
    {
        ManualControlTimer = 0f;
        ManualAngleChange = 0f;

        // Only a user reset also clears manual zoom and height; the timer expiry keeps them.
        if (UserControlled)
        {
            ManualZoomChange = 0f;
            ManualHeightChange = 0f;
        }
    }

    public void SeamlessTeleport(Vector3 Movement)
    {
        // Shifting LastPosition along with the camera keeps the next movement delta from treating
        // the jump as velocity.
        LastPosition += Movement;
        MainCamera.transform.position += Movement;
    }

    public void SetInitialCamera(Transform VehicleTransform)
    {
        EnableOverrideVelocity(VehicleTransform.forward);
        // The override starts along the vehicle's forward direction and is released one frame plus
        // 2 s of scaled time later.
        StartCoroutine(WaitToDisableVelocityOverride());
    }

    private System.Collections.IEnumerator WaitToDisableVelocityOverride()
    {
        yield return null;

        yield return new WaitForSeconds(2f);

        DisableOverrideVelocity();
    }

    public void EnableOverrideVelocity(Vector3 WantedVelocity, bool TireSkid = false)
    {
        UseVelocityOverride = true;
        VelocityOverride = WantedVelocity;
        VeloFromTireSkid = TireSkid;
    }

    public void DisableOverrideVelocity(bool TireSkid = false)
    {
        // A tire-skid release clears only an override that a tire skid set. Any other release
        // clears whichever override is active.
        if (!TireSkid || VeloFromTireSkid)
        {
            UseVelocityOverride = false;
        }
    }

    // Q:相机对象
    public void SetFollowTarget(Transform Target)
    {
        // A null target leaves the previous one in place and only logs an error.
        if (Target != null)
        {
            ActiveFollowTarget = Target;
        }
        else
        {
            Debug.LogError("Error camera target was null! Make sure the Camera 3rd Person Transform in the inspector of VehicleManager1.cs has been set");
        }
    }

    public void SetCameraAngle(int AngleID, bool IsUserSet = false)
    {
        // The check reads the CameraAngle field, and anything outside 0..1 falls back to 0. So
        // stepping from 1 to 2 lands on 0.
        if (CameraAngle < 0 || CameraAngle > 1)
        {
            CameraAngle = 0;
        }

        // Near plane, FOV and the seeded distance and height change only in driving mode, but the
        // angle is saved in every mode.
        switch (CurrentCameraMode)
        {
            case CameraMode.IngameDriving:
                switch (CameraAngle)
                {
                    case 0:
                        MainCamera.nearClipPlane = 0.1f;
                        UpdateFOV(false);
                        // Seeds the values that CalculateWantedPosition eases from, so the follow
                        // view starts 9 back and 5 up.
                        LastFPDistance = 9f;
                        LastWantedHeightAdjustment = 5f;

                        if (IsUserSet)
                        {
                            IngameMessageManager.Instance.ShowMessage("全景照相机", 1f, 0.2f);
                        }
                        break;
                    case 1:
                        // First person gets a closer near plane and the halved extra field of
                        // view.
                        MainCamera.nearClipPlane = 0.01f;
                        UpdateFOV(true);
                        LastFPDistance = 9.5f;
                        LastWantedHeightAdjustment = 0f;

                        if (IsUserSet)
                        {
                            IngameMessageManager.Instance.ShowMessage("第一人称照相机", 1f, 0.2f);
                        }
                        break;
                }
                break;
            default:
                break;
        }

        PlayerPrefs.SetInt("CameraAngle", CameraAngle);
    }

    public void NextCameraAngle()
    {
        CameraAngle = CameraAngle + 1;
        // An angle past 1 is folded back to 0 by SetCameraAngle, which also saves the angle and
        // shows the angle's message.
        SetCameraAngle(CameraAngle, true);
    }
}
