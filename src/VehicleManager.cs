/*
 * Runs the player's vehicles: selection and purchase, spawning, per-frame damage simulation, HUD
 * warnings, sirens, repair and the saving of body deformation. Update drives each frame: it calls
 * UpdateVehicleStatus for heat, engine loss, smoke, fire and destruction, then either watches the
 * on-foot player's distance to the parked vehicle or adds up drive distance, fuel use and airborne
 * time in 10-frame batches. FixedUpdate keeps a rigidbody snapshot and hands driving input to the
 * controller. ActiveVehicleId indexes both the Vehicles list and SaveDataManager's
 * PlayerVehicleData, so nearly every method depends on the two lists lining up. Mesh dents are
 * queued by RecordVehicleDamage, packed into bytes over several frames by a coroutine, and
 * unpacked by RestoreVehicleDamage when a vehicle is spawned through OnVehicleChanged.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class VehicleManager : MonoBehaviour
{
	/// <summary>
	/// Awake assigns the first instance that wakes; a later instance leaves it unchanged.
	/// </summary>
	public static VehicleManager Instance;

	/// <summary>
	/// Selects which group of part icons UpdateVehicleDamageUI recolours; DamageVehicle picks one
	/// from the hit angle, and some parts, such as the wheels, belong to two sections.
	/// </summary>
	public enum DamageSections
	{
		Front,
		Left,
		Rear,
		Right
	};

	/// <summary>
	/// NextSiren and CycleNextSirenType step through these in declared order and wrap from Yelp
	/// back to None.
	/// </summary>
	public enum SirenTypes
	{
		None,
		Stinger,
		Wail,
		Yelp
	};

	/// <summary>
	/// A vehicle's index here is its vehicle ID, and the same index is used into SaveDataManager's
	/// PlayerVehicleData, so both lists have to hold the vehicles in the same order.
	/// </summary>
	public List<VehicleData> Vehicles = new List<VehicleData>();

	public UILabel IngameSpeedometerLabel;
	public UILabel IngameTotalDriveDistanceLabel;
	public UIWidget IngameSpeedometerInnerBar;
	public VehicleStatusUIParts VehicleStatusUI = new VehicleStatusUIParts();

	/// <summary>
	/// Shown and hidden only through SetAngryComment; Update hides it after about 5 seconds on
	/// screen.
	/// </summary>
	public GameObject AngryComment;
	public UILabel AngryCommentLabel;
	public UISpriteAnimation AngryCommentAnimation;

	/// <summary>
	/// UpdateVehicleStatus shows it while the engine is at or below 0.75 outside a mission and
	/// hides it otherwise.
	/// </summary>
	public GameObject RepairButtonWrench;

	/// <summary>
	/// Start applies one randomly chosen entry to every vehicle's player model.
	/// </summary>
	public List<Material> PlayerSkinMaterials = new List<Material>();

	// Internal
	private int LastSpeed = -1;
	/// <summary>
	/// Grows by the frame time on each PlayWarningTone call and resets to 0 when the tone plays.
	/// </summary>
	private float TimeSinceLastWarningTone = 0f;
	/// <summary>
	/// Seconds left before another DamageVehicle call with UseCooldown is accepted; Update counts
	/// it down and stops at 0.
	/// </summary>
	private float DamageCooldown = 0f;
	/// <summary>
	/// Sum of per-frame speeds since the last 10-frame flush in Update; it only becomes a distance
	/// at the flush.
	/// </summary>
	private float DriveDistanceSinceLastFlush;
	/// <summary>
	/// One counter serves the on-foot proximity check, the every-other-frame speedometer refresh
	/// and the 10-frame flush; each of the first and last resets it.
	/// </summary>
	private int FramesSinceLastFlush;
	/// <summary>
	/// Makes the ReturnVehicle tween toggle fire once on approach and once on leaving, not every
	/// check.
	/// </summary>
	private bool IsNearVehicle = false;
	private float AngryOnScreenTime = 0f;
	/// <summary>
	/// Starts at 20 so the very first collision can show the comment at once.
	/// </summary>
	private float TimeSinceAngryOnScreen = 20f;
	private bool IsAngryOnScreen = false;
	private string LastDriveDistance;
	/// <summary>
	/// LastVelocity, LastAngularVelocity and LastPosition are refreshed each physics step and read
	/// by RestoreLastPlayerVelocities.
	/// </summary>
	private Vector3 LastVelocity;
	private Vector3 LastAngularVelocity;
	private Vector3 LastPosition;
	/// <summary>
	/// Set by PromptPurchaseVehicle and read by ConfirmPurchaseVehicle, which receives no vehicle
	/// argument from the popup.
	/// </summary>
	private int LastPromptedVehiclePurchaseId;

	// Used to index the player vehicle array
	public int ActiveVehicleId
	{
		get;
		set;
	}

	/// <summary>
	/// Lifetime distance: loaded from the PlayerPrefs key in Start, raised at each flush in Update
	/// and written back by SaveDriveDistance.
	/// </summary>
	public float TotalDriveDistance
	{
		get;
		set;
	}

	/// <summary>
	/// Raised by the same amounts as TotalDriveDistance but neither loaded nor saved here, so it
	/// starts at 0 each run.
	/// </summary>
	public float TotalDriveDistanceSession
	{
		get;
		set;
	}

	// Screen Objects
	public GameObject WalkingReturnToVehicleButton;
	public GameObject WalkingReturnToVehicleSelectionButton;

	// Bullet hole collider stuffs
	private bool VehicleBulletColliderFollowVehicle = false;
	/// <summary>
	/// Mesh collider that copies the active body mesh; SetBulletCollider assigns it, and Update
	/// moves it with the vehicle while following is on.
	/// </summary>
	public MeshCollider VehicleBulletCollider;
	/// <summary>
	/// Starts at -1 so the first SetBulletCollider call always assigns a mesh.
	/// </summary>
	private int BulletColliderVehicleId = -1;

	/// <summary>
	/// Estimated airborne seconds, added in 10-frame steps while no drivable wheel is grounded;
	/// reaching 3 shows the ResetVehicle group.
	/// </summary>
	public float TotalTimeNotGrounded
	{
		get;
		set;
	}

	/// <summary>
	/// Adds the frame time per call, so when called once a frame it plays the tone at most every
	/// half second, about every 30th frame at 60 fps. A missing clip skips the play but still
	/// resets the timer.
	/// </summary>
	public void PlayWarningTone ()
	{
		TimeSinceLastWarningTone += Time.deltaTime;

		if (TimeSinceLastWarningTone >= 0.5f)
		{
			TimeSinceLastWarningTone = 0f;

			AudioSource WarningSound = GetActiveVehicle().CarScript.SelfVehicleAudio.WarningTone;
			
			if (WarningSound != null)
				WarningSound.Play();
		}
	}

	/// <summary>
	/// Colours each icon of one section from the active vehicle's saved part values through
	/// CalculateDamageColour. Callers must name every section whose parts changed, or use
	/// UpdateAllVehicleDamageUI to refresh all four.
	/// </summary>
	public void UpdateVehicleDamageUI (DamageSections Section)
	{
		// This restricts us from having multiple cars with different visual damage!

		VehicleStatusData PlayerVehicleStatus = GetActiveVehicleSaveData().VehicleDamage;

		switch (Section)
		{
			case DamageSections.Front:
				VehicleStatusUI.FrontBumper.color = CalculateDamageColour(PlayerVehicleStatus.FrontBumper);
				VehicleStatusUI.Radiator.color = CalculateDamageColour(PlayerVehicleStatus.Radiator);
				VehicleStatusUI.Engine.color = CalculateDamageColour(PlayerVehicleStatus.Engine);
				VehicleStatusUI.FLWheel.color = CalculateDamageColour(PlayerVehicleStatus.FLWheel);
				VehicleStatusUI.FRWheel.color = CalculateDamageColour(PlayerVehicleStatus.FRWheel);
				break;
			case DamageSections.Left:
				VehicleStatusUI.FLWheel.color = CalculateDamageColour(PlayerVehicleStatus.FLWheel);
				VehicleStatusUI.LeftDoor.color = CalculateDamageColour(PlayerVehicleStatus.LeftDoor);
				VehicleStatusUI.RLWheel.color = CalculateDamageColour(PlayerVehicleStatus.RLWheel);
				break;
			case DamageSections.Rear:
				VehicleStatusUI.RLWheel.color = CalculateDamageColour(PlayerVehicleStatus.RLWheel);
				VehicleStatusUI.LeftBumper.color = CalculateDamageColour(PlayerVehicleStatus.LeftBumper);
				VehicleStatusUI.Exhaust.color = CalculateDamageColour(PlayerVehicleStatus.Exhaust);
				VehicleStatusUI.FuelTank.color = CalculateDamageColour(PlayerVehicleStatus.FuelTank);
				VehicleStatusUI.RightBumper.color = CalculateDamageColour(PlayerVehicleStatus.RightBumper);
				VehicleStatusUI.RRWheel.color = CalculateDamageColour(PlayerVehicleStatus.RRWheel);
				break;
			case DamageSections.Right:
				VehicleStatusUI.FRWheel.color = CalculateDamageColour(PlayerVehicleStatus.FRWheel);
				VehicleStatusUI.RightDoor.color = CalculateDamageColour(PlayerVehicleStatus.RightDoor);
				VehicleStatusUI.RRWheel.color = CalculateDamageColour(PlayerVehicleStatus.RRWheel);
				break;
		}
	}

	/// <summary>
	/// Called once per frame from Update and skipped entirely once the active save is marked
	/// destroyed. Steps run in this order: heat, slow engine loss, smoke and fire, explosion, HUD
	/// warnings, repair wrench, then hydrolock.
	/// </summary>
	private void UpdateVehicleStatus ()
	{
		VehicleData ActiveVehicle = GetActiveVehicle();
		VehicleStore ActiveVehicleSave = GetActiveVehicleSaveData();
		VehicleStatusData PlayerVehicleStatus = ActiveVehicleSave.VehicleDamage;

		if (!ActiveVehicleSave.IsDestroyed)
		{
			// Handle overheating
			PlayerVehicleStatus.EngineTemperature -= ((PlayerVehicleStatus.Radiator * 10f) + (PlayerVehicleStatus.Hyrolock <= 0f ? 0f : 0.5f)) * Time.deltaTime;
			// A healthy radiator (1) removes 10 per second. Driving adds heat from -7 per second
			// when stopped up to +5 per second at max speed. Any hydrolock takes another 0.5 per
			// second. Temperature is kept between 0 and 150.
			PlayerVehicleStatus.EngineTemperature += Mathf.Lerp(-7f, 5f, (ActiveVehicle.CarScript.GetSpeed() / ActiveVehicle.CarScript.GetMaxSpeed())) * Time.deltaTime;
			PlayerVehicleStatus.EngineTemperature = Mathf.Clamp(PlayerVehicleStatus.EngineTemperature, 0f, 150f);

			// With radiator 0.3 and no hydrolock the engine cools by 3 per second and gains up to
			// 5 at full speed, netting +2 and reaching 100 from 0 in 50 seconds; a radiator of 0.5
			// or more can never cross 100, since 5 is the most that driving adds.
			if (PlayerVehicleStatus.EngineTemperature >= 100f)
			{
				// The hint appears once: the analytics flag is set and saved straight away, so it
				// also stays off after a restart.
				if (!SaveDataManager.Instance.PlayerAnalytics.HasHadEngineTemperatureHint)
				{
					IngameMessageManager.Instance.ShowMessage("提示: [c]发动机过热了！[/c] 散热器严重损坏，您已经全速行驶了一段时间！停车，让它冷却下来！!", 7f, 0.5f);
					SaveDataManager.Instance.PlayerAnalytics.HasHadEngineTemperatureHint = true;
					SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
				}

				// Each warning icon follows one pattern: start its tween when the condition
				// begins; when it ends, disable the tween and set the icon to white at alpha
				// 50/255 so it settles at a fixed dim colour rather than wherever the tween
				// stopped.
				if (VehicleStatusUI.TemperatureWarningTween.enabled == false)
				{
					VehicleStatusUI.TemperatureWarningTween.PlayForward();
				}

				// Slowly accrue damage to engine
				PlayerVehicleStatus.Engine -= (Time.deltaTime / 60f);
				UpdateVehicleDamageUI(DamageSections.Front);
			}
			else if (VehicleStatusUI.TemperatureWarningTween.enabled == true)
			{
				VehicleStatusUI.TemperatureWarningTween.enabled = false;
				VehicleStatusUI.TemperatureWarning.color = new Color(1f, 1f, 1f, (50f / 255f));
			}

			// Below zero the engine keeps failing by itself at 1/30 per second, so 0 to -0.5 takes
			// 15 seconds, or 10 if it is also overheating (1/30 + 1/60 = 1/20).
			if (PlayerVehicleStatus.Engine <= 0f)
			{
				PlayerVehicleStatus.Engine -= (Time.deltaTime / 30f);
			}

			// Smoke starts at engine 0.75 and grows as it falls: engine 0.5 gives intensity 0.5,
			// one particle per second and a colour halfway from white to gray; engine 0 gives two
			// per second in full gray.
			if (ActiveVehicle.DamageSmoke != null && PlayerVehicleStatus.Engine <= 0.75f)
			{
				float Intensity = Mathf.Clamp01(1f - PlayerVehicleStatus.Engine);

				ParticleSystem.MinMaxCurve MinMaxCurve = new ParticleSystem.MinMaxCurve();
				MinMaxCurve.constant = Intensity * 2f;
				// Particle modules are structs that write through to their particle system, so
				// setting a property on this local copy changes the live effect.
				ParticleSystem.EmissionModule EMit = ActiveVehicle.DamageSmokeEmission;
				EMit.rateOverTime = MinMaxCurve;

				ParticleSystem.MainModule MainModule = ActiveVehicle.DamageSmokeMain;
				MainModule.startColor = new ParticleSystem.MinMaxGradient { color = Color.Lerp(Color.white, Color.gray, Intensity) };
			}

			if (ActiveVehicle.DamageFire != null && PlayerVehicleStatus.Engine <= 0f)
			{
				// Fire scales from engine 0 to -0.5: engine -0.25 gives intensity 0.5, 2.5
				// particles per second and burning volume 0.5; at -0.5 and below it stays at the
				// full rate.
				float Intensity = Mathf.InverseLerp(0f, -0.5f, PlayerVehicleStatus.Engine);

				if (ActiveVehicle.CarScript.SelfVehicleAudio.BurningSound != null)
				{
					if (ActiveVehicle.CarScript.SelfVehicleAudio.BurningSound.isPlaying == false)
					{
						ActiveVehicle.CarScript.SelfVehicleAudio.BurningSound.Play();
					}

					ActiveVehicle.CarScript.SelfVehicleAudio.BurningSound.volume = Intensity;
				}

				PlayWarningTone();

				ParticleSystem.MinMaxCurve MinMaxCurve = new ParticleSystem.MinMaxCurve();
				MinMaxCurve.constant = Intensity * 5f;
				ParticleSystem.EmissionModule EMit = ActiveVehicle.DamageFireEmission;
				EMit.rateOverTime = MinMaxCurve;
			}

			if (ActiveVehicle.DamageExplosion != null)
			{
				// Death to the player!
				if (PlayerVehicleStatus.Engine <= -0.5f)
				{
					// OnVehicleDestroyed marks the save destroyed, so the check at the top skips
					// this method from the next frame on and the destruction runs once. Without an
					// explosion object this check never fires.
					OnVehicleDestroyed(ActiveVehicle);
				}
			}

			if (PlayerVehicleStatus.Engine <= 0f)
			{
				if (VehicleStatusUI.EngineWarningTween.enabled == false)
				{
					VehicleStatusUI.EngineWarningTween.PlayForward();
				}
			}
			else if (VehicleStatusUI.EngineWarningTween.enabled == true)
			{
				VehicleStatusUI.EngineWarningTween.enabled = false;
				VehicleStatusUI.EngineWarning.color = new Color(1f, 1f, 1f, (50f / 255f));
			}

			// Lights once RemainingFuel is 0.1 or less.
			if (FuelManager.Instance.RemainingFuel <= 0.1f)
			{
				if (VehicleStatusUI.FuelWarningTween.enabled == false)
				{
					VehicleStatusUI.FuelWarningTween.PlayForward();
				}
			}
			else if (VehicleStatusUI.FuelWarningTween.enabled == true)
			{
				VehicleStatusUI.FuelWarningTween.enabled = false;
				VehicleStatusUI.FuelWarning.color = new Color(1f, 1f, 1f, (50f / 255f));
			}

			// The icon uses a skid threshold of 0.1, while Update's camera override uses 0.
			if(ActiveVehicle.CarScript.SelfVehicleTireEffects.IsTiresSkidding(0.1f))
			{
				if(VehicleStatusUI.TractionControlWarningTween.enabled == false)
				{
					VehicleStatusUI.TractionControlWarningTween.PlayForward();
				}
			}
			else if(VehicleStatusUI.TractionControlWarningTween.enabled == true)
			{
				VehicleStatusUI.TractionControlWarningTween.enabled = false;
				VehicleStatusUI.TractionControlWarning.color = new Color(1f, 1f, 1f, (50f / 255f));
			}

			// The quick-repair wrench appears only outside missions and at engine 0.75 or less,
			// the same level at which smoke starts.
			if (!PoliceMissionManager.Instance.IsInMission)
			{
				if (PlayerVehicleStatus.Engine <= 0.75f)
				{
					if (!SaveDataManager.Instance.PlayerAnalytics.HasHadIngameRepairHint)
					{
						IngameMessageManager.Instance.ShowMessage("提示: [c]你的车严重损坏！[/c] 轻敲车辆状态上的闪光扳手进行快速维修！（任务期间不可用！）", 7f, 0.5f);
						SaveDataManager.Instance.PlayerAnalytics.HasHadIngameRepairHint = true;
						SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
					}

					if (!RepairButtonWrench.activeSelf)
					{
						RepairButtonWrench.SetActive(true);
					}
				}
				else if (RepairButtonWrench.activeSelf)
				{
					RepairButtonWrench.SetActive(false);
				}
			}
			else if (RepairButtonWrench.activeSelf)
			{
				RepairButtonWrench.SetActive(false);
			}

			// Full hydrolock destroys the vehicle without an explosion, burnt materials or the
			// armour tip. Partial hydrolock drains at 0.25 per second down to 0, so 0.5 clears in
			// 2 seconds if no more water is added.
			if (PlayerVehicleStatus.Hyrolock >= 1f)
			{
				IngameMessageManager.Instance.ShowMessage("车辆锁死了！\n[c]引擎被水破坏了！[/c]", 3f, 0f);
				OnVehicleDestroyed(ActiveVehicle, false);
			}
			else if (PlayerVehicleStatus.Hyrolock > 0f)
			{
				// Posted again every frame while hydrolock lasts, with the share rounded to a
				// whole percent: 0.424 shows 42.
				IngameMessageManager.Instance.ShowMessage("车辆加氢！ (" + Mathf.RoundToInt(PlayerVehicleStatus.Hyrolock * 100) + "%)\n[c]立即出水！[/c]", 0.5f, 0f, true);
				PlayerVehicleStatus.Hyrolock = (PlayerVehicleStatus.Hyrolock - Time.deltaTime * 0.25f) > 0f ? PlayerVehicleStatus.Hyrolock - Time.deltaTime * 0.25f : 0f;
			}
		}
	}

	/// <summary>
	/// Adds water to the active vehicle's save, capped at 1, where the next UpdateVehicleStatus
	/// destroys the vehicle. Only the upper bound is enforced.
	/// </summary>
	public void HydrolockVehicle (float Amount)
	{
		VehicleStore ActiveVehicleSave = GetActiveVehicleSaveData();
		VehicleStatusData PlayerVehicleStatus = ActiveVehicleSave.VehicleDamage;

		PlayerVehicleStatus.Hyrolock = ((PlayerVehicleStatus.Hyrolock + Amount) < 1f) ? (PlayerVehicleStatus.Hyrolock + Amount) : 1f;
	}

	/// <summary>
	/// DamageAngle is in degrees around the vehicle, judged by the sectors below: 0 front, 90
	/// right, 180 rear, 270 left. DamageAmount is first divided by Strength times 1.5, so Strength
	/// 2 turns 0.6 into 0.2. Every part but the engine is clamped to 0..1, and damage a part could
	/// not absorb spills to the engine in the side and rear sectors.
	/// </summary>
	public void DamageVehicle(float DamageAngle, float DamageAmount, bool UseCooldown = false)
	{
		// With UseCooldown only one such hit per second counts; calls without it neither check nor
		// set the cooldown.
		if (UseCooldown)
		{
			if (DamageCooldown > 0f)
				return;

			DamageCooldown = 1f;
		}

		VehicleData ActiveVehicle = GetActiveVehicle();
		VehicleStatusData PlayerVehicleStatus = GetActiveVehicleSaveData().VehicleDamage;
		DamageAmount /= (ActiveVehicle.Strength * 1.5f);

		// Only one turn is folded in: -30 becomes 330 and 400 becomes 40, while an angle still
		// outside 0..360 afterwards matches no sector below and changes nothing.
		if (DamageAngle < 0)
			DamageAngle += 360;

		if (DamageAngle > 360)
			DamageAngle -= 360;

		// Front Of Vehicle
		if ((DamageAngle >= 290 && DamageAngle <= 360) || (DamageAngle >= 0 && DamageAngle <= 70))
		{
			// Engine loss uses the bumper and radiator as they were before this hit, so either one
			// at full health blocks it: bumper 0.5, radiator 0.8 and amount 0.2 give 0.5 × 0.2 ×
			// 0.2 / 1.75 ≈ 0.011. The engine is left unclamped; UpdateVehicleStatus uses its
			// negative range for fire and explosion.
			PlayerVehicleStatus.Engine -= (1 - PlayerVehicleStatus.FrontBumper) * (1 - PlayerVehicleStatus.Radiator) * DamageAmount / 1.75f;
			PlayerVehicleStatus.Radiator -= (1 - PlayerVehicleStatus.FrontBumper) * DamageAmount;

			// A wheel's share grows toward its corner: 0 and 360 give the wheels nothing, 325
			// gives the left front wheel half, and 70 gives the right front wheel the full hit.
			float FLInverseLerpResult = DamageAngle < 290 ? 0f : Mathf.InverseLerp(360, 290, DamageAngle);
			float FRInverseLerpResult = DamageAngle > 70 ? 0f : Mathf.InverseLerp(0, 70, DamageAngle);

			// The bumper can at most halve wheel damage: bumper 1 gives a factor of 0.5, bumper 0
			// a factor of 1.
			PlayerVehicleStatus.FLWheel -= (1 - PlayerVehicleStatus.FrontBumper / 2) * DamageAmount * FLInverseLerpResult;
			PlayerVehicleStatus.FRWheel -= (1 - PlayerVehicleStatus.FrontBumper / 2) * DamageAmount * FRInverseLerpResult;

			// The bumper is lowered last, so it still shields the engine, radiator and wheels from
			// the hit that dents it.
			PlayerVehicleStatus.FrontBumper -= DamageAmount;

			PlayerVehicleStatus.Radiator = Mathf.Clamp01(PlayerVehicleStatus.Radiator);
			PlayerVehicleStatus.FLWheel = Mathf.Clamp01(PlayerVehicleStatus.FLWheel);
			PlayerVehicleStatus.FRWheel = Mathf.Clamp01(PlayerVehicleStatus.FRWheel);
			PlayerVehicleStatus.FrontBumper = Mathf.Clamp01(PlayerVehicleStatus.FrontBumper);

			UpdateVehicleDamageUI(DamageSections.Front);
		}
		// Left Of Vehicle
		else if (DamageAngle > 250 && DamageAngle < 290)
		{
			// At 270 both weights are 0 and only the door is hit; toward 290 the front wheel, and
			// toward 250 the rear wheel, takes up to the full amount.
			float FLInverseLerpResult = Mathf.InverseLerp(270, 290, DamageAngle);
			float RLInverseLerpResult = Mathf.InverseLerp(270, 250, DamageAngle);;

			PlayerVehicleStatus.FLWheel -= (1 - PlayerVehicleStatus.FrontBumper / 2) * DamageAmount * FLInverseLerpResult;
			PlayerVehicleStatus.RLWheel -= (1 - PlayerVehicleStatus.LeftBumper / 2) * DamageAmount * RLInverseLerpResult;
			PlayerVehicleStatus.LeftDoor -= DamageAmount;

			// Damage past zero on any part is summed before the clamps below and passed to the
			// engine at 1/30: a door at 0.1 hit for 0.4 ends at -0.3 and costs the engine 0.01.
			float AdditionalDamage = 0f;

			if (PlayerVehicleStatus.FLWheel < 0)
				AdditionalDamage += Mathf.Abs(PlayerVehicleStatus.FLWheel);

			if (PlayerVehicleStatus.RLWheel < 0)
				AdditionalDamage += Mathf.Abs(PlayerVehicleStatus.RLWheel);

			if (PlayerVehicleStatus.LeftDoor < 0)
				AdditionalDamage += Mathf.Abs(PlayerVehicleStatus.LeftDoor);

			PlayerVehicleStatus.FLWheel = Mathf.Clamp01(PlayerVehicleStatus.FLWheel);
			PlayerVehicleStatus.RLWheel = Mathf.Clamp01(PlayerVehicleStatus.RLWheel);
			PlayerVehicleStatus.LeftDoor = Mathf.Clamp01(PlayerVehicleStatus.LeftDoor);

			UpdateVehicleDamageUI(DamageSections.Left);

			if (AdditionalDamage > 0)
			{
				PlayerVehicleStatus.Engine -= AdditionalDamage / 30;
				UpdateVehicleDamageUI(DamageSections.Front);
			}
		}
		// Rear Vehicle
		else if (DamageAngle >= 110 && DamageAngle <= 250)
		{
			// The fuel tank is shielded by the exhaust as it was before this hit.
			PlayerVehicleStatus.FuelTank -= (1 - PlayerVehicleStatus.Exhaust) * DamageAmount;

			// A centred hit at 180 gives both side weights 0; 250 gives full weight to the left,
			// 110 to the right.
			float LeftInverseLerpResult = Mathf.InverseLerp(180, 250, DamageAngle);
			float RightInverseLerpResult = Mathf.InverseLerp(180, 110, DamageAngle);

			PlayerVehicleStatus.LeftBumper -= DamageAmount * LeftInverseLerpResult;
			PlayerVehicleStatus.RightBumper -= DamageAmount * RightInverseLerpResult;
			// These wheel factors use the bumper values already lowered by this same hit two lines
			// above.
			PlayerVehicleStatus.RLWheel -= (1 - PlayerVehicleStatus.LeftBumper / 2) * DamageAmount * LeftInverseLerpResult;
			PlayerVehicleStatus.RRWheel -= (1 - PlayerVehicleStatus.RightBumper / 2) * DamageAmount * RightInverseLerpResult;
			// The exhaust takes between one and two times the hit: twice at 180, once at 110 or
			// 250.
			PlayerVehicleStatus.Exhaust -= DamageAmount * ((1f - LeftInverseLerpResult) + (1f - RightInverseLerpResult));

			// Additional damage
			float AdditionalDamage = 0f;

			if (PlayerVehicleStatus.FuelTank < 0)
				AdditionalDamage += Mathf.Abs(PlayerVehicleStatus.FuelTank);

			if (PlayerVehicleStatus.LeftBumper < 0)
				AdditionalDamage += Mathf.Abs(PlayerVehicleStatus.LeftBumper);

			if (PlayerVehicleStatus.RightBumper < 0)
				AdditionalDamage += Mathf.Abs(PlayerVehicleStatus.RightBumper);

			if (PlayerVehicleStatus.RLWheel < 0)
				AdditionalDamage += Mathf.Abs(PlayerVehicleStatus.RLWheel);

			if (PlayerVehicleStatus.RRWheel < 0)
				AdditionalDamage += Mathf.Abs(PlayerVehicleStatus.RRWheel);

			if (PlayerVehicleStatus.Exhaust < 0)
				AdditionalDamage += Mathf.Abs(PlayerVehicleStatus.Exhaust);

			PlayerVehicleStatus.FuelTank = Mathf.Clamp01(PlayerVehicleStatus.FuelTank);
			PlayerVehicleStatus.LeftBumper = Mathf.Clamp01(PlayerVehicleStatus.LeftBumper);
			PlayerVehicleStatus.RightBumper = Mathf.Clamp01(PlayerVehicleStatus.RightBumper);
			PlayerVehicleStatus.RLWheel = Mathf.Clamp01(PlayerVehicleStatus.RLWheel);
			PlayerVehicleStatus.RRWheel = Mathf.Clamp01(PlayerVehicleStatus.RRWheel);
			PlayerVehicleStatus.Exhaust = Mathf.Clamp01(PlayerVehicleStatus.Exhaust);

			UpdateVehicleDamageUI(DamageSections.Rear);

			if (AdditionalDamage > 0)
			{
				PlayerVehicleStatus.Engine -= AdditionalDamage / 30;
				UpdateVehicleDamageUI(DamageSections.Front);
			}
		}
		// Right Of Vehicle
		else if (DamageAngle > 70 && DamageAngle < 110)
		{
			// Mirrors the left sector: 90 hits only the door, while toward 70 the front wheel and
			// toward 110 the rear wheel take up to the full amount.
			float FRInverseLerpResult = Mathf.InverseLerp(90, 70, DamageAngle);
			float RRInverseLerpResult = Mathf.InverseLerp(90, 110, DamageAngle);

			PlayerVehicleStatus.FRWheel -= (1 - PlayerVehicleStatus.FrontBumper / 2) * DamageAmount * FRInverseLerpResult;
			PlayerVehicleStatus.RRWheel -= (1 - PlayerVehicleStatus.RightBumper / 2) * DamageAmount * RRInverseLerpResult;
			PlayerVehicleStatus.RightDoor -= DamageAmount;

			float AdditionalDamage = 0f;

			if (PlayerVehicleStatus.FRWheel < 0)
				AdditionalDamage += Mathf.Abs(PlayerVehicleStatus.FRWheel);

			if (PlayerVehicleStatus.RRWheel < 0)
				AdditionalDamage += Mathf.Abs(PlayerVehicleStatus.RRWheel);

			if (PlayerVehicleStatus.RightDoor < 0)
				AdditionalDamage += Mathf.Abs(PlayerVehicleStatus.RightDoor);

			PlayerVehicleStatus.FRWheel = Mathf.Clamp01(PlayerVehicleStatus.FRWheel);
			PlayerVehicleStatus.RRWheel = Mathf.Clamp01(PlayerVehicleStatus.RRWheel);
			PlayerVehicleStatus.RightDoor = Mathf.Clamp01(PlayerVehicleStatus.RightDoor);

			UpdateVehicleDamageUI(DamageSections.Right);

			if (AdditionalDamage > 0)
			{
				PlayerVehicleStatus.Engine -= AdditionalDamage / 30;
				UpdateVehicleDamageUI(DamageSections.Front);
			}
		}
	}

	/// <summary>
	/// Maps health to a tint from white to red. Blue drops to 0 by 75% health, while green falls by
	/// the same amount as health. For example, health 0.75 gives (1, 0.75, 0).
	/// </summary>
	private Color CalculateDamageColour(float HealthAmount)
	{
		// The inner Lerp minus 0.25 equals 1 - health for health in 0..1, so green equals health;
		// since Lerp clamps, health above 1 keeps green at 1 and health 0 or below gives pure red.
		float GValue = Mathf.Lerp(1f, 0f, Mathf.Lerp(0.25f, 1.25f, (1f - HealthAmount)) - 0.25f);
		float BValue = Mathf.Lerp(1f, 0f, Mathf.InverseLerp(0f, 0.25f, (1f - HealthAmount)));

		return new Color(255f / 255f, GValue, BValue);
	}

	private void Awake()
	{
		// A second instance keeps running but is not reachable through Instance.
		Instance = (Instance == null) ? this : Instance;
	}

	private void Start()
	{
		// The lifetime distance lives in PlayerPrefs apart from SaveDataManager and reads as 0
		// when the key is missing.
		TotalDriveDistance = PlayerPrefs.GetFloat("DriveDistance", 0.0f);

		// Integer Random.Range excludes its upper bound, so any entry can be chosen; the list
		// needs at least one entry.
		Material PlayerMaterial = PlayerSkinMaterials[UnityEngine.Random.Range (0, PlayerSkinMaterials.Count)];

		for (int i = 0; i < Vehicles.Count; i++)
		{
			// Brings the scene's unlock flag in line with purchases, unlock-all and premium
			// status; a vehicle already unlocked is not relocked here.
			if (!Vehicles[i].IsUnlocked && CanUseVehicle(i))
			{
				Vehicles[i].IsUnlocked = true;
			}

			if (PlayerMaterial != null && Vehicles[i].PlayerModelRenderer != null)
			{
				Vehicles[i].PlayerModelRenderer.material = PlayerMaterial;
			}
		}

		// Selects the saved vehicle without moving any vehicle or writing the selection back.
		LoadSavedVehicleSelection();
	}

	/// <summary>
	/// Linear search for the first exact product ID match; -1 when none matches.
	/// </summary>
	public int GetVehicleIDFromProductID(string ProductID)
	{
		for (int i = 0; i < Vehicles.Count; i++)
		{
			if (Vehicles[i].InAppPurchaseProductId == ProductID) {
				return i;
			}
		}

		return -1;
	}

	private void OnApplicationQuit()
	{
		SaveDriveDistance();
	}

	/// <summary>
	/// Unity calls this both when pausing and when resuming, and each call saves if any distance
	/// has been recorded.
	/// </summary>
	private void OnApplicationPause(bool isPaused)
	{
		if (TotalDriveDistance > 0)
			SaveDriveDistance();
	}

	/// <summary>
	/// While the distance is 0 or less nothing is written at all, including the vehicle and
	/// analytics saves. DoAsyncSave affects only the vehicle data; analytics is always saved
	/// synchronously.
	/// </summary>
	public void SaveDriveDistance (bool DoAsyncSave = false)
	{
		if (TotalDriveDistance <= 0f)
			return;

		PlayerPrefs.SetFloat("DriveDistance", TotalDriveDistance);
		PlayerPrefs.Save();

		if (DoAsyncSave)
		{
			SaveDataManager.Instance.SaveSingleAsync(SaveDataManager.SaveDataTypes.SavedData_VehicleData);
		}
		else
		{
			SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_VehicleData);
		}

		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
	}

	public void UpdateSpeedLabel (string Speed)
	{
		if (IngameSpeedometerLabel == null)
			return;

		IngameSpeedometerLabel.text = Speed + " mph";
	}

	public void UpdateSpeedBar (float Speed, float MaxSpeed)
	{
		if (IngameSpeedometerInnerBar == null)
			return;

		// Moves the bar's right edge to the speed fraction: speed 30 of max 60 fills half the bar,
		// and values outside 0..1 clamp to empty or full.
		IngameSpeedometerInnerBar.rightAnchor.Set(Mathf.Clamp01(Speed / MaxSpeed), 0);
		IngameSpeedometerInnerBar.ResetAndUpdateAnchors();
	}

	public void UpdateDriveDistanceLabel (string Distance)
	{
		if (IngameTotalDriveDistanceLabel == null)
			return;

		IngameTotalDriveDistanceLabel.text = Distance + "mi";
	}

	/// <summary>
	/// Returns the active rigidbody to the last FixedUpdate snapshot and moves it one frame ahead
	/// along that velocity: velocity (0, 0, 20) at deltaTime 0.02 places it 0.4 units forward of
	/// the saved position.
	/// </summary>
	public void RestoreLastPlayerVelocities()
	{
		Rigidbody ActiveRigidbody = GetActiveVehicle().SelfRigidbody;

		ActiveRigidbody.velocity = LastVelocity;
		ActiveRigidbody.angularVelocity = LastAngularVelocity;
		ActiveRigidbody.transform.position = LastPosition + (LastVelocity * Time.deltaTime);
	}

	/// <summary>
	/// Skipped outside the game; the snapshot is refreshed each physics step so
	/// RestoreLastPlayerVelocities always restores the latest state.
	/// </summary>
	private void FixedUpdate()
	{
		if(ScreenManager.Instance.IsIngame() == false)
		{
			return;
		}

		Rigidbody ActiveRigidbody = GetActiveVehicle().SelfRigidbody;

		if (ActiveRigidbody != null)
		{
			LastVelocity = ActiveRigidbody.velocity;
			LastAngularVelocity = ActiveRigidbody.angularVelocity;
			LastPosition = ActiveRigidbody.transform.position;
		}

		// While the player drives, hands the driving input to the car: acceleration above 0 is
		// throttle, below 0 brake, then reverse once stopped.
		if (GameManager.Instance.IsInVehicleMode)
		{
			EVP.VehicleController Controller = GetActiveVehicle().CarScript.SelfVehicleController;
			float Acceleration = InputManager.Instance.GetAcceleration(InputManager.MovementType.Movement);

			Controller.throttleInput = Mathf.Clamp01(Acceleration);
			Controller.brakeInput = Mathf.Clamp01(-Acceleration);
			// Steering and handbrake are passed through as InputManager returns them.
			Controller.steerInput = InputManager.Instance.GetHorizontalTurn(InputManager.MovementType.Movement);
			Controller.handbrakeInput = InputManager.Instance.GetHandbrake();
		}
	}

	/// <summary>
	/// Skipped outside the game. Each frame it keeps the bullet collider on the car, runs
	/// UpdateVehicleStatus, counts down the damage cooldown, then runs either the on-foot checks or
	/// the driving bookkeeping, and finally advances the frame counter.
	/// </summary>
	void Update()
	{
		if (ScreenManager.Instance.IsIngame() == false)
		{
			return;
		}

		VehicleData ActiveVehicle = GetActiveVehicle();

		if (VehicleBulletColliderFollowVehicle)
		{
			VehicleBulletCollider.transform.position = ActiveVehicle.Container.transform.position;
			VehicleBulletCollider.transform.rotation = ActiveVehicle.Container.transform.rotation;
		}

		UpdateVehicleStatus();

		if (DamageCooldown > 0f)
			DamageCooldown = (DamageCooldown - Time.deltaTime) > 0f ? (DamageCooldown - Time.deltaTime) : 0f;

		if (!GameManager.Instance.IsInVehicleMode)
		{
			// On foot the check runs every 10 frames: coming within 5 units of the intact vehicle
			// shows the ReturnVehicle group once, and moving away hides it once.
			if (FramesSinceLastFlush >= 10)
			{
				if (!GetActiveVehicleSaveData().IsDestroyed)
				{
					if (Vector3.Distance(PlayerHandler.Instance.GetPosition(), ActiveVehicle.Container.transform.position) <= 5f)
					{
						if (!IsNearVehicle)
						{
							if (!UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
							{
								UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", true);
							}

							IsNearVehicle = true;
						}
					}
					else
					{
						if (IsNearVehicle)
						{
							if (UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
							{
								UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", false);
							}
						}

						IsNearVehicle = false;
					}
				}
				else if (!UITweenManager.Instance.IsTweenGroupActive("VehicleSelect"))
				{
					UITweenManager.Instance.SetTweenGroupActive("VehicleSelect", true);
				}

				FramesSinceLastFlush = 0;
			}
		}
		else
		{
			// Taken as an absolute value so reversing also counts toward distance.
			float Speed = Mathf.Abs(GetSpeed());

			if (ActiveVehicle.CarScript != null)
			{
				DriveDistanceSinceLastFlush += Speed;

				// Any skid at all swings the camera to the vehicle's forward direction until the
				// skid ends.
				if(ActiveVehicle.CarScript.SelfVehicleTireEffects.IsTiresSkidding(0))
				{
					CameraManager.Instance.EnableOverrideVelocity(ActiveVehicle.Camera3rdPersonTransform.forward, true);
				}
				else
				{
					CameraManager.Instance.DisableOverrideVelocity(true);
				}

				// The speedometer text and bar refresh every other frame.
				if (FramesSinceLastFlush % 2 == 0 && GameManager.Instance.IsInVehicleMode)
				{
					float MaxSpeed = ActiveVehicle.CarScript.GetMaxSpeed();

					UpdateSpeedLabel(Speed.ToString("F0"));
					UpdateSpeedBar(Speed, MaxSpeed);
				}

				if (FramesSinceLastFlush >= 10)
				{
					// The summed speeds are divided by 3600 and multiplied by this frame's
					// deltaTime, which stands in for every summed frame: speed 60 for 10 frames at
					// deltaTime 1/60 sums 600 and gives 600 / 3600 / 60 ≈ 0.00278, the distance
					// covered in a sixth of a second at 60 per hour.
					DriveDistanceSinceLastFlush = ((((DriveDistanceSinceLastFlush / 60f) / 60f) * Time.deltaTime));

					TotalDriveDistance += DriveDistanceSinceLastFlush;
					TotalDriveDistanceSession += DriveDistanceSinceLastFlush;

					// The same distance is also credited to the active vehicle's saved mileage.
					SaveDataManager.Instance.PlayerVehicleData[ActiveVehicleId].MilesDriven += DriveDistanceSinceLastFlush;

					UpdateDriveDistanceLabel(TotalDriveDistance.ToString("F2"));

					// Fuel drains only when none of these hold: the IsAndroidTVBuild flag, any
					// purchase made, or a premium build.
					if (!GameManager.Instance.IsAndroidTVBuild && !SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything && !GameManager.Instance.IsPremiumBuild)
						FuelManager.Instance.DrainFuel(DriveDistanceSinceLastFlush);

					if (!ActiveVehicle.CarScript.IsAnyDrivableWheelsGrounded())
					{
						// Airborne time is estimated as deltaTime times the frames since the last
						// flush, normally 10.
						TotalTimeNotGrounded += Time.deltaTime * FramesSinceLastFlush;

						if (TotalTimeNotGrounded >= 3f)
						{
							if (!UITweenManager.Instance.IsTweenGroupActive("ResetVehicle"))
							{
								UITweenManager.Instance.SetTweenGroupActive("ResetVehicle", true);

								if (!SaveDataManager.Instance.PlayerAnalytics.HasHadResetVehicleHint)
								{
									IngameMessageManager.Instance.ShowMessage("卡住了？轻触重置车辆按钮以重新启动!\n[c]重置将使任何活动作业失败！", 4f, 0.5f);
									SaveDataManager.Instance.PlayerAnalytics.HasHadResetVehicleHint = true;
									SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
								}
							}
						}
					}
					else if (TotalTimeNotGrounded > 0f)
					{
						// Touching the ground resets the timer and hides the reset group.
						TotalTimeNotGrounded = 0f;

						if (UITweenManager.Instance.IsTweenGroupActive("ResetVehicle"))
						{
							UITweenManager.Instance.SetTweenGroupActive("ResetVehicle", false);
						}
					}

					// The comment timers advance in the same 10-frame steps: a shown comment hides
					// after 5 seconds, and otherwise the time since the last one grows toward the
					// 20 seconds PlayerCollisionRegistered needs.
					if (IsAngryOnScreen)
					{
						AngryOnScreenTime += Time.deltaTime * FramesSinceLastFlush;

						if (AngryOnScreenTime >= 5f)
						{
							SetAngryComment(false);
						}
					}
					else
					{
						TimeSinceAngryOnScreen += Time.deltaTime * FramesSinceLastFlush;
					}

					// Clearing both restarts the window; the increment below makes the next window
					// count frames 1 to 10.
					DriveDistanceSinceLastFlush = 0f;
					FramesSinceLastFlush = 0;
				}
			}
		}

		FramesSinceLastFlush++;
	}

	public void PlayerCollisionRegistered()
	{
		// Shows the comment only when none is showing and at least 20 seconds have passed since
		// the last show or hide, since SetAngryComment resets that clock on both.
		if (TimeSinceAngryOnScreen >= 20f && !IsAngryOnScreen)
		{
			SetAngryComment(true, "[b]警觉的[/b]\n[sup][c]避免撞车！[/c][/sup]", "CarHazard_");
		}
	}

	/// <summary>
	/// Both timers restart on show and on hide; the label and animation are only changed when
	/// showing.
	/// </summary>
	public void SetAngryComment(bool WantActive, string CommentLabel = "", string SpriteAnimationNamePrefix = "")
	{
		IsAngryOnScreen = WantActive;
		AngryOnScreenTime = 0f;
		TimeSinceAngryOnScreen = 0f;

		if (WantActive)
		{
			AngryCommentLabel.text = CommentLabel;
			AngryCommentAnimation.namePrefix = SpriteAnimationNamePrefix;
			AngryCommentAnimation.Play();
		}

		AngryComment.SetActive(WantActive);
	}

	public bool CanUseVehicle(int VehicleId)
	{
		// Vehicle 0 is always usable without reading save data; any other ID needs a saved
		// purchase, unlock-all or a premium build.
		return VehicleId == 0 || SaveDataManager.Instance.PlayerVehicleData[VehicleId].VehiclePurchased == true || SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything == true || GameManager.Instance.IsPremiumBuild;
	}

	public void PromptPurchaseVehicle(int VehicleId)
	{
		// Usable vehicles get no prompt. A short player sees the gap instead: price 5000 with 3200
		// cash shows 1800 more needed.
		if (!CanUseVehicle(VehicleId))
		{
			if (PlayerManager.Instance.GetPlayerCash() >= Vehicles[VehicleId].Price)
			{
				// Kept for ConfirmPurchaseVehicle, since the popup callbacks take no arguments.
				LastPromptedVehiclePurchaseId = VehicleId;
				MessagePopupManager.Instance.ShowMessage("购车?", ("你想买这个吗 [b]" + Vehicles[VehicleId].BikeName + "[/b] 为 " + Vehicles[VehicleId].Price.ToString("N0") + "?"), ConfirmPurchaseVehicle, CancelPurchaseVehicle, "购车", "关闭");
			}
			else
			{
				// Not enough money...
				MoreCoinsScreenManager.Instance.ShowMessage("[b]没有足够的钱购买[/b]\n" + Vehicles[VehicleId].BikeName.ToUpperInvariant() + " [b][FFAA00](需要 " + (Vehicles[VehicleId].Price - PlayerManager.Instance.GetPlayerCash()).ToString("N0") + " 更多)[-][/b]");
			}
		}
	}

	/// <summary>
	/// Acts on LastPromptedVehiclePurchaseId. The cash check happened in PromptPurchaseVehicle
	/// before the popup; this callback takes the price directly and saves the purchase before
	/// showing the result.
	/// </summary>
	public void ConfirmPurchaseVehicle()
	{
		if (!SaveDataManager.Instance.PlayerAnalytics.HasBeenNotifiedAboutBikeSelect)
		{
			SaveDataManager.Instance.PlayerAnalytics.HasBeenNotifiedAboutBikeSelect = true;
			SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
		}

		Vehicles[LastPromptedVehiclePurchaseId].IsUnlocked = true;

		SaveDataManager.Instance.PlayerVehicleData[LastPromptedVehiclePurchaseId].VehiclePurchased = true;
		// Stored as whole seconds since GameManager.EpochStart.
		SaveDataManager.Instance.PlayerVehicleData[LastPromptedVehiclePurchaseId].UnlockTimestamp = (int)(DateTime.UtcNow - GameManager.Instance.EpochStart).TotalSeconds;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_VehicleData);

		SoundManager.Instance.PlaySound(SoundManager.SoundList.BikeUnlock, 1f, 1f, false);

		PlayerManager.Instance.AdjustPlayerCash(-Vehicles[LastPromptedVehiclePurchaseId].Price);

		BikeSelectionHandler.Instance.ChangeSelection(0);
		BikeSelectionHandler.Instance.UpdateLockOverlays();

		MessagePopupManager.Instance.ShowMessage("购车成功!", "成功购买 [b]" + Vehicles[LastPromptedVehiclePurchaseId].BikeName + "[/b] 为 " + Vehicles[LastPromptedVehiclePurchaseId].Price.ToString("N0") + "!");
	}

	public void CancelPurchaseVehicle()
	{
		// Do nothing...
	}

	/// <summary>
	/// Three outcomes: already usable, affordable now, or the missing amount.
	/// </summary>
	public string GetLockedReason(int VehicleId)
	{
		string Reason = string.Empty;

		if (!CanUseVehicle(VehicleId))
		{
			if (PlayerManager.Instance.GetPlayerCash() < Vehicles[VehicleId].Price)
			{
				Reason = "你需要 [FFFF00]" + (Vehicles[VehicleId].Price - PlayerManager.Instance.GetPlayerCash()).ToString("N0") + "[-] 更多的钱来购买这辆车！";
			}
			else
			{
				Reason = "购买这辆车是为了 [FFFF00]" + Vehicles[VehicleId].Price.ToString("N0") + " 钱[-] 现在就开吧!";
			}
		}
		else
		{
			Reason = "你已经拥有这辆车了!";
		}

		return Reason;
	}

	public bool HasEnoughMiles(int VehicleId)
	{
		return TotalDriveDistance >= Vehicles[VehicleId].MilageNeededToUse;
	}

	public bool HasEnoughJobs(int VehicleId)
	{
		return PoliceMissionManager.Instance.TotalJobsCompleted >= Vehicles[VehicleId].JobsNeededToUse;
	}

	public bool HasNeededProStatus(int VehicleId)
	{
		return !Vehicles[VehicleId].ProNeededToUse || SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything || GameManager.Instance.IsPremiumBuild;
	}

	/// <summary>
	/// Positive while short and zero or negative once reached: 120 needed with 150 driven gives
	/// -30.
	/// </summary>
	public float MilesNeededVehicle(int VehicleId)
	{
		return ((Vehicles[VehicleId].MilageNeededToUse - TotalDriveDistance));
	}

	public int JobsNeededVehicle(int VehicleId)
	{
		// Like MilesNeededVehicle, negative once enough jobs are done.
		return ((Vehicles[VehicleId].JobsNeededToUse - PoliceMissionManager.Instance.TotalJobsCompleted));
	}

	/// <summary>
	/// Calls OnVehicleChanged with moving and saving turned off, so it neither relocates a vehicle
	/// nor rewrites the selection it just read.
	/// </summary>
	public void LoadSavedVehicleSelection()
	{
		int VehicleId = SaveDataManager.Instance.PlayerAnalytics.LastSelectedVehicleID;
		OnVehicleChanged(VehicleId, false, false);
	}

	public void HideAllVehicles()
	{
		for (int i = 0; i < Vehicles.Count; i++)
		{
			Vehicles[i].Container.SetActive(false);
		}
	}

	/// <summary>
	/// A null Vehicle means the active vehicle. Velocities are zeroed both before the kinematic
	/// switch and after the move, so no motion from before the teleport carries over.
	/// </summary>
	public void SpawnVehicle(VehicleData Vehicle, Vector3 Position, Quaternion Rotation)
	{
		HideAllVehicles();

		if (Vehicle == null)
			Vehicle = GetActiveVehicle();

		Vehicle.SelfRigidbody.velocity = Vector3.zero;
		Vehicle.SelfRigidbody.angularVelocity = Vector3.zero;

		// NOTE: Things freak out if the rigidbody becomes non-kinematic while sleeging. so set is perminently non kinematic
		Vehicle.SelfRigidbody.isKinematic = true;

		Vehicle.Container.transform.position = Position;
		Vehicle.Container.transform.rotation = Rotation;
		Vehicle.Container.SetActive(true);

		// See one above for comment on why this is set to not kinematic
		Vehicle.SelfRigidbody.isKinematic = false;
		Vehicle.SelfRigidbody.velocity = Vector3.zero;
		Vehicle.SelfRigidbody.angularVelocity = Vector3.zero;

		// The module copies cached here are the ones UpdateVehicleStatus and RepairVehicle write
		// to.
		if (Vehicle.DamageSmoke != null)
		{
			Vehicle.DamageSmokeEmission = Vehicle.DamageSmoke.emission;
			Vehicle.DamageSmokeMain = Vehicle.DamageSmoke.main;
		}

		if (Vehicle.DamageFire != null)
		{
			Vehicle.DamageFireEmission = Vehicle.DamageFire.emission;
		}

		if (Vehicle.VehicleBodyRenderer != null)
		{
			// Captured only while the list is empty, so the burnt set applied by
			// OnVehicleDestroyed never replaces the originals that RepairVehicle restores.
			if (Vehicle.VehicleBodyMaterials == null || Vehicle.VehicleBodyMaterials.Count <= 0)
			{
				Vehicle.VehicleBodyMaterials = new List<Material>();

				for (int i = 0; i < Vehicle.VehicleBodyRenderer.materials.Length; i++)
				{
					Vehicle.VehicleBodyMaterials.Add(Vehicle.VehicleBodyRenderer.materials[i]);
				}
			}
		}
		
		// Each spawn registers the container with the traffic manager and points the camera at it.
		TrafficLaneManager.Instance.AddMonitoredTransform(Vehicle.Container.transform);
		CameraManager.Instance.SetFollowTarget(Vehicle.Camera3rdPersonTransform);
	}

	/// <summary>
	/// Marks the active vehicle's save destroyed and saves it, with or without the explosion; the
	/// hydrolock path passes false. The explosion is placed at the active vehicle's container.
	/// </summary>
	public void OnVehicleDestroyed(VehicleData ActiveVehicle, bool DoExplosion = true)
	{
		if (DoExplosion)
		{
			GameManager.Instance.DoExplosionAtPosition(GetActiveVehicle().Container.transform.position, ActiveVehicle.DamageExplosion, 15f, 5f, false, true, true, true, true);
		}

		GetActiveVehicleSaveData().IsDestroyed = true;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_VehicleData);
		
		// Burnt materials go on only when the original materials were cached, so a later repair
		// can put the originals back.
		if (DoExplosion && ActiveVehicle.VehicleBodyRenderer != null && ActiveVehicle.VehicleBodyMaterials.Count > 0)
		{
			Material[] VehicleMats = new Material[ActiveVehicle.VehicleBodyRenderer.materials.Length];

			for (int i = 0; i < ActiveVehicle.VehicleBodyRenderer.materials.Length; i++)
			{
				VehicleMats[i] = TrafficLaneManager.Instance.BurntMaterial;
			}

			ActiveVehicle.VehicleBodyRenderer.materials = VehicleMats;
		}

		// In vehicle mode this sets RespawnHospitalNextPlay, resets FuelManager's health, fails
		// and cleans up any running mission, and returns to the selection screen after 6 seconds;
		// on foot only the two return buttons swap.
		if (GameManager.Instance.IsInVehicleMode)
		{
			GameManager.Instance.RespawnHospitalNextPlay = true;
			FuelManager.Instance.ResetHealth();
		}
		
		
		if(GameManager.Instance.IsInVehicleMode)
		{
			if (PoliceMissionManager.Instance.IsInMission)
			{
				PoliceMissionManager.Instance.MissionFailed(PoliceMissionManager.FailReason.VehicleDestroyed, true);
				PoliceMissionManager.Instance.Cleanup();
			}
		}
		
		
		// The armour tip follows an explosion only, and only once.
		if (DoExplosion && !SaveDataManager.Instance.PlayerAnalytics.HasShownVehicleArmorTip)
		{
			IngameMessageManager.Instance.ShowMessage("提示：不同的车辆有不同的装甲等级，可以承受更多的伤害！", 4f, 0.5f);
			SaveDataManager.Instance.PlayerAnalytics.HasShownVehicleArmorTip = true;
			SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
		}

		if (GameManager.Instance.IsInVehicleMode)
		{
			StartCoroutine(VehicleDestroyedMenuReturn());
		}
		else
		{
			WalkingReturnToVehicleButton.SetActive(false);
			WalkingReturnToVehicleSelectionButton.SetActive(true);
		}
	}

	IEnumerator VehicleDestroyedMenuReturn ()
	{
		// WaitForSeconds runs on scaled time, so the return is delayed while the time scale is
		// reduced.
		yield return new WaitForSeconds(6f);

		GameManager.Instance.ReturnToGameFromBikeSelect = false;
		ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect);

		GameManager.Instance.SetPausedState(true);
	}

	public void OnVehicleChanged(int NewVehicleId, bool ChangePos = true, bool UpdateSaveData = true)
	{
		// The distance is saved before the ID changes, and the siren is switched off silently
		// while the old vehicle is still active; ChangeSirenType stops the siren clips of every
		// vehicle.
		SaveDriveDistance(true);

		int OldVehicleId = ActiveVehicleId;

		ChangeSirenType(SirenTypes.None, false);

		// An ID not below Vehicles.Count only logs a warning; the distance save and the siren
		// shutdown above have already run.
		if (Vehicles.Count > NewVehicleId)
		{
			ActiveVehicleId = NewVehicleId;

			Debug.Log(ActiveVehicleId);

			if (OldVehicleId >= 0)
			{
				// The previously active car's container is hidden, and the new car spawns at its
				// position and rotation.
				VehicleData NewVehicle = GetActiveVehicle();
				VehicleData OldVehicle = Vehicles[OldVehicleId];

				// The old container is hidden even when ChangePos is false; the new one only
				// becomes visible through SpawnVehicle.
				OldVehicle.Container.SetActive(false);

				if (ChangePos)
				{
					SpawnVehicle(NewVehicle, OldVehicle.Container.transform.position, OldVehicle.Container.transform.rotation);
					// Saved dents are reapplied after the spawn so they sit on the freshly placed
					// vehicle.
					RestoreVehicleDamage(NewVehicleId);
				}
			}
			
			if (UpdateSaveData)
			{
				SaveDataManager.Instance.PlayerAnalytics.LastSelectedVehicleID = NewVehicleId;
				SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
				SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_VehicleData);
			}

			UpdateAllVehicleDamageUI();

			// The return buttons and the VehicleSelect group follow whether the newly chosen
			// vehicle is destroyed.
			if (GetActiveVehicleSaveData().IsDestroyed == false)
			{
				WalkingReturnToVehicleButton.SetActive(true);
				WalkingReturnToVehicleSelectionButton.SetActive(false);
				
				if(UITweenManager.Instance.IsTweenGroupActive("VehicleSelect"))
					UITweenManager.Instance.SetTweenGroupActive("VehicleSelect", false);
			}
			else
			{
				WalkingReturnToVehicleButton.SetActive(false);
				WalkingReturnToVehicleSelectionButton.SetActive(true);

				if (!UITweenManager.Instance.IsTweenGroupActive("VehicleSelect"))
					UITweenManager.Instance.SetTweenGroupActive("VehicleSelect", true);
			}
		}
		else
		{
			Debug.LogWarning("Selected player vehicle does not exist in the PlayerVehicles list!");
		}
	}

	public void UpdateAllVehicleDamageUI()
	{
		UpdateVehicleDamageUI(DamageSections.Front);
		UpdateVehicleDamageUI(DamageSections.Left);
		UpdateVehicleDamageUI(DamageSections.Rear);
		UpdateVehicleDamageUI(DamageSections.Right);
	}

	public VehicleData GetActiveVehicle()
	{
		return Vehicles[ActiveVehicleId];
	}

	/// <summary>
	/// Returns null when SaveDataManager is missing or its list is shorter than the active ID.
	/// </summary>
	public VehicleStore GetActiveVehicleSaveData()
	{
		if(SaveDataManager.Instance != null && SaveDataManager.Instance.PlayerVehicleData.Count > ActiveVehicleId)
			return (SaveDataManager.Instance.PlayerVehicleData[ActiveVehicleId]);

		return null;
	}

	public void NextSiren()
	{
		// Steps None, Stinger, Wail, Yelp and back to None; a vehicle without a siren stays at
		// None.
		VehicleData ActiveVehicle = GetActiveVehicle();

		switch (ActiveVehicle.ActiveSirenType)
		{
			case SirenTypes.None:
				ChangeSirenType(SirenTypes.Stinger);
			break;

			case SirenTypes.Stinger:
				ChangeSirenType(SirenTypes.Wail);
			break;

			case SirenTypes.Wail:
				ChangeSirenType(SirenTypes.Yelp);
			break;

			case SirenTypes.Yelp:
				ChangeSirenType(SirenTypes.None);
			break;
		}
	}

	public bool IsActiveVehicleSirenOn()
	{
		VehicleData ActiveVehicle = GetActiveVehicle();
		return (ActiveVehicle.ActiveSirenType != SirenTypes.None) ? true : false;
	}

	public bool HasActiveVehicleGotSiren()
	{
		// Whether a vehicle has a siren is judged only by its stinger clip.
		VehicleData ActiveVehicle = GetActiveVehicle();
		return ActiveVehicle.CarScript.SelfVehicleAudio.StingerSiren != null ? true : false;
	}

	public void CycleNextSirenType()
	{
		// Follows the same order as NextSiren.
		VehicleData ActiveVehicle = GetActiveVehicle();

		switch (ActiveVehicle.ActiveSirenType)
		{
			case SirenTypes.None:
				ChangeSirenType(SirenTypes.Stinger);
			break;

			case SirenTypes.Stinger:
				ChangeSirenType(SirenTypes.Wail);
			break;

			case SirenTypes.Wail:
				ChangeSirenType(SirenTypes.Yelp);
			break;

			case SirenTypes.Yelp:
				ChangeSirenType(SirenTypes.None);
			break;
		}
	}

	/// <summary>
	/// Without a stinger clip any request becomes None. Every vehicle's three clips are stopped
	/// before the requested one plays, so only one siren sounds. If the requested clip is missing
	/// nothing plays and the light state is left as it was, while ActiveSirenType still records the
	/// request.
	/// </summary>
	public void ChangeSirenType(SirenTypes Type, bool ShowNotification = true)
	{
		VehicleData ActiveVehicle = GetActiveVehicle();

		// If we don't have a siren...
		if(HasActiveVehicleGotSiren() == false)
			Type = SirenTypes.None;

		ActiveVehicle.ActiveSirenType = Type;

		// This starting value only matters when Type is None, and then the else branch below does
		// not read it.
		SoundManager.SoundList SirenType = SoundManager.SoundList.SirenStinger;

		switch (Type)
		{
			case SirenTypes.None:
				if (ShowNotification) IngameMessageManager.Instance.ShowMessage("警笛失灵", 1f, 0.5f);
				break;
			case SirenTypes.Stinger:
				SirenType = SoundManager.SoundList.SirenStinger;
				if (ShowNotification) IngameMessageManager.Instance.ShowMessage("警报器设置为毒刺模式", 1f, 0.5f);
				break;
			case SirenTypes.Wail:
				SirenType = SoundManager.SoundList.SirenWail;
				if (ShowNotification) IngameMessageManager.Instance.ShowMessage("警报器设置为哀号模式", 1f, 0.5f);
				break;
			case SirenTypes.Yelp:
				SirenType = SoundManager.SoundList.SirenYelp;
				if (ShowNotification) IngameMessageManager.Instance.ShowMessage("警报器设置为尖叫模式", 1f, 0.5f);
				break;
		}

		if(IngameLabelManager.Instance != null)
			IngameLabelManager.Instance.UpdateLabel(IngameLabelManager.LabelType.Siren, string.Empty);

		for (int i = 0; i < Vehicles.Count; i++)
		{
			if (Vehicles[i].CarScript != null)
			{
				VehicleHandler CarScript = Vehicles[i].CarScript;

				if (CarScript.SelfVehicleAudio != null)
				{
					if(CarScript.SelfVehicleAudio.StingerSiren != null)
						CarScript.SelfVehicleAudio.StingerSiren.Stop();

					if (CarScript.SelfVehicleAudio.WailSiren != null)
						CarScript.SelfVehicleAudio.WailSiren.Stop();

					if(CarScript.SelfVehicleAudio.YelpSiren != null)
						CarScript.SelfVehicleAudio.YelpSiren.Stop();
				}
			}
		}

		if (Type != SirenTypes.None)
		{
			switch (SirenType)
			{
				case SoundManager.SoundList.SirenStinger:
					if(ActiveVehicle.CarScript.SelfVehicleAudio.StingerSiren != null)
					{
						ActiveVehicle.CarScript.SelfVehicleAudio.StingerSiren.Play();
						ActiveVehicle.Siren.SetSirenState(true);
					}
				break;

				case SoundManager.SoundList.SirenWail:
					if(ActiveVehicle.CarScript.SelfVehicleAudio.WailSiren != null)
					{
						ActiveVehicle.CarScript.SelfVehicleAudio.WailSiren.Play();
						ActiveVehicle.Siren.SetSirenState(true);
					}
				break;

				case SoundManager.SoundList.SirenYelp:
					if(ActiveVehicle.CarScript.SelfVehicleAudio.YelpSiren != null)
					{
						ActiveVehicle.CarScript.SelfVehicleAudio.YelpSiren.Play();
						ActiveVehicle.Siren.SetSirenState(true);
					}
				break;
			}
		}
		else
		{
			ActiveVehicle.Siren.SetSirenState(false);
		}
	}

	public float GetSpeed()
	{
		// Returns 0 when the vehicle has no CarScript.
		VehicleData ActiveVehicle = GetActiveVehicle();
		float Speed = 0;

		if (ActiveVehicle.CarScript != null)
			Speed = ActiveVehicle.CarScript.GetSpeed();

		return Speed;
	}

	public void FlipVehicle()
	{
		VehicleData ActiveVehicle = GetActiveVehicle();

		// Recovery happens by cleaning up the level and entering the game again, and only when a
		// CarScript exists.
		if (ActiveVehicle.CarScript != null)
		{
			GameManager.Instance.CleanupLevel(GameManager.CleanupReason.FlipVehicle);
			GameManager.Instance.EnterGame();
		}
	}

	public void IngameRepairVehicle()
	{
		IngameRepairVehicle(true);
	}

	public void IngameRepairVehicle(bool ChargeMoney)
	{
		// Repairs the active vehicle, refreshes all four icon sections and unpauses the game.
		RepairVehicle(ActiveVehicleId, ChargeMoney);

		UpdateAllVehicleDamageUI();
		GameManager.Instance.SetPausedState(false);
	}

	public void RepairSelectedVehicleAndPlay()
	{
		// Repairs the vehicle picked on the selection screen, charging for it, then continues into
		// play.
		RepairVehicle(BikeSelectionHandler.Instance.ActiveSelectedID);
		GameManager.Instance.OnVehicleSelected();
	}

	/// <summary>
	/// The cost scales with how low the engine is: engine 1 costs nothing, 0.25 costs half of
	/// RepairCost, and -0.5 or lower costs the full amount. If the player cannot pay, the repair
	/// still happens without charging.
	/// </summary>
	public void RepairVehicle(int VehicleId, bool ChargeMoney = true)
	{
		VehicleData VehicleToRepair = Vehicles[VehicleId];

		if (ChargeMoney)
		{
			// For example, RepairCost 400 with engine at -0.2 gives InverseLerp 1.2 / 1.5 = 0.8,
			// so 320 is charged.
			int ActualRepairCost = Mathf.RoundToInt(VehicleToRepair.RepairCost * Mathf.InverseLerp(1f, -0.5f, SaveDataManager.Instance.PlayerVehicleData[VehicleId].VehicleDamage.Engine));

			if (PlayerManager.Instance.GetPlayerCash() >= ActualRepairCost)
			{
				PlayerManager.Instance.AdjustPlayerCash(-ActualRepairCost);
			}
		}

		if (VehicleToRepair.DamageExplosion != null)
		{
			VehicleToRepair.DamageExplosion.SetActive(false);
		}

		if (VehicleToRepair.VehicleBodyMaterials != null)
		{
			if (VehicleToRepair.DamageFire != null)
			{
				ParticleSystem.MinMaxCurve MinMaxCurve = new ParticleSystem.MinMaxCurve();
				MinMaxCurve.constant = 0;
				ParticleSystem.EmissionModule EMit = VehicleToRepair.DamageFireEmission;
				EMit.rateOverTime = MinMaxCurve;
			}

			if (VehicleToRepair.DamageSmoke != null)
			{
				ParticleSystem.MinMaxCurve MinMaxCurve = new ParticleSystem.MinMaxCurve();
				MinMaxCurve.constant = 0;
				ParticleSystem.EmissionModule EMit = VehicleToRepair.DamageSmokeEmission;
				EMit.rateOverTime = MinMaxCurve;

				ParticleSystem.MainModule MainModule = VehicleToRepair.DamageSmokeMain;
				MainModule.startColor = new ParticleSystem.MinMaxGradient { color = Color.white };
			}
		}

		if (VehicleToRepair.CarScript.SelfVehicleAudio.BurningSound != null)
		{
			VehicleToRepair.CarScript.SelfVehicleAudio.BurningSound.Stop();
			VehicleToRepair.CarScript.SelfVehicleAudio.BurningSound.volume = 0f;
		}

		if (VehicleToRepair.VehicleBodyRenderer != null && VehicleToRepair.VehicleBodyMaterials != null && VehicleToRepair.VehicleBodyMaterials.Count > 0)
		{
			// Puts back the materials SpawnVehicle cached, undoing the burnt set from
			// OnVehicleDestroyed.
			VehicleToRepair.VehicleBodyRenderer.materials = VehicleToRepair.VehicleBodyMaterials.ToArray();
		}

		VehicleStore ActiveVehicleSave = SaveDataManager.Instance.PlayerVehicleData[VehicleId];

		ActiveVehicleSave.IsDestroyed = false;
		// A fresh status object resets every part, the temperature and the hydrolock.
		ActiveVehicleSave.VehicleDamage = new VehicleStatusData();

		// We also need to worry about the visuals (so the mesh gets reverted)
		if (VehicleToRepair.CarScript != null)
		{
			// The vehicle script resets the mesh first; ClearVehicleDamage then empties the saved
			// dents so a later RestoreVehicleDamage does not bring them back.
			VehicleToRepair.CarScript.RepairVehicle();
			ClearVehicleDamage(VehicleId);
		}

		// Clean up any bullet holes!
		DecalManager.CleanupDecalsWithParent("BulletHole", VehicleToRepair.Container.transform);

		// A repair also refills the fuel.
		FuelManager.Instance.ResetFuel();

		// Saved again because the status object was replaced above.
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_VehicleData);
	}

	public void SetBulletCollider(bool WantActive)
	{
		VehicleData ActiveVehicle = GetActiveVehicle();

		// We only want to reassign the mesh if we're selecting a different vehicle to the last selection.
		// This should help if we want stuff like damage and other visual elements tracked on a per-mesh basis.
		if (BulletColliderVehicleId != ActiveVehicleId)
		{
			// When the active ID matches the last call, WantActive changes neither the mesh nor
			// the follow flag; only the placement or the decal cleanup below runs.
			VehicleBulletCollider.sharedMesh = WantActive ? ActiveVehicle.VehicleBodyRenderer.GetComponent<MeshFilter>().sharedMesh : null;
			VehicleBulletColliderFollowVehicle = WantActive;
			BulletColliderVehicleId = ActiveVehicleId;
		}

		// Update position once...
		if (WantActive)
		{
			VehicleBulletCollider.transform.position = ActiveVehicle.Container.transform.position;
			VehicleBulletCollider.transform.rotation = ActiveVehicle.Container.transform.rotation;
			VehicleBulletCollider.transform.localScale = ActiveVehicle.Container.transform.localScale;
		}
		else
		{
			// Turning off removes the decals parented to the collider.
			DecalManager.CleanupDecalsWithParent(VehicleBulletCollider.transform);
		}
	}

	
	/// <summary>
	/// Pending lists of vertex ids and their damage offsets, kept in step index for index. New hits
	/// are appended here while a recording pass is still running. The mesh damage recording fields
	/// below are only touched by the methods that follow.
	/// </summary>
	private List<int> PendingVertIds = new List<int>();
	private List<Vector3> PendingMeshDamage = new List<Vector3>();
	/// <summary>
	/// True while a pass runs, which limits AttemptRecordVehicleDamage to one pass at a time.
	/// </summary>
	private bool IsDamageCalculationRunning = false;
	/// <summary>
	/// Handle kept so ForceCancelVehicleDamageRecord can stop the running pass.
	/// </summary>
	private Coroutine DamageRoutine;

	/// <summary>
	/// Both lists must match index for index. Hits are queued and a pass starts if none is running;
	/// otherwise the running pass picks them up when it finishes.
	/// </summary>
	public void RecordVehicleDamage(List<int> VertIds, List<Vector3> MeshDamage)
	{
		PendingVertIds.AddRange(VertIds);
		PendingMeshDamage.AddRange(MeshDamage);

		AttemptRecordVehicleDamage();
	}

	private void AttemptRecordVehicleDamage()
	{
		// The pending lists themselves are passed, not copies. The pass fixes its length when it
		// starts, so hits appended meanwhile stay past that count and wait for the next pass.
		if (!IsDamageCalculationRunning && PendingVertIds.Count > 0)
		{
			IsDamageCalculationRunning = true;
			DamageRoutine = StartCoroutine(AsyncRecordVehicleDamage(PendingVertIds, PendingMeshDamage));
		}
	}

	private void ForceCancelVehicleDamageRecord()
	{
		// Acts only while a pass is running; otherwise the pending hits are kept.
		if (IsDamageCalculationRunning && DamageRoutine != null)
		{
			StopCoroutine(DamageRoutine);
			IsDamageCalculationRunning = false;

			PendingVertIds.Clear();
			PendingMeshDamage.Clear();
		}
	}

   /// <summary>
   /// FloatToByte and ByteToFloat read entries 0 to 6 as the weights of bits 1 to 7.
   /// </summary>
   private int[] BinaryMultiTable = { 128, 64, 32, 16, 8, 4, 2, 1};
   /// <summary>
   /// Largest magnitude the byte encoding holds; larger values saturate at it.
   /// </summary>
   private float MaxValue = 5f;
   /// <summary>
   /// Bit 0 holds the sign and is set for zero and positive values. The magnitude is scaled to
   /// 0..254 and stored greedily in bits 1 to 7 with weights 128 down to 2, dropping a remainder of
   /// 1: 2.5 scales to 127, is stored as 126 and reads back as about 2.480. Anything above 5 fills
   /// every weight and reads back as 5. BitArray.CopyTo puts index 0 in the lowest bit of the byte.
   /// </summary>
   byte FloatToByte(float InFloat)
   {
       System.Collections.BitArray inttobit = new System.Collections.BitArray(8);
       byte[] bytearray = new byte[1];
       inttobit.Set(0, Mathf.Sign(InFloat) == 1); // Sign Bit

       int CurIntVal = Mathf.RoundToInt((Mathf.Abs(InFloat) / MaxValue) * 254f);

       for (int i = 0; i < 8; i++)
       {
           if (i > 0)
           {
               bool ShouldSetToTrue = CurIntVal >= BinaryMultiTable[i-1];
               inttobit.Set(i, ShouldSetToTrue);

               if(ShouldSetToTrue)
               {
                   CurIntVal -= BinaryMultiTable[i-1];
               }
           }
       }

       inttobit.CopyTo(bytearray, 0);
       return bytearray[0];
   }

   /// <summary>
   /// Reverses FloatToByte: adds the weights of the set bits 1 to 7, scales by 5 / 254 and applies
   /// the sign, so a clear bit 0 reads as negative.
   /// </summary>
   float ByteToFloat(byte InByte)
   {
       System.Collections.BitArray inttobit = new System.Collections.BitArray(new byte[] { InByte });
       int CurIntVal = 0;

       for (int i = 0; i < 8; i++)
       {
           if(i > 0)
           {
               CurIntVal += inttobit.Get(i) ? BinaryMultiTable[i-1] : 0;
           }
       }

       float FloatVal = (CurIntVal/254f) * MaxValue;
       return FloatVal * (inttobit.Get(0) ? 1f : -1f);
   }
	
	/// <summary>
	/// One pass over a batch, spread over frames after a first one-frame wait. Each vertex ID maps
	/// through EVPMainMeshId to a position in the three byte lists: a known vertex has its offset
	/// overwritten with the latest value, and a new one is appended at the next position, so the
	/// dictionary values stay 0..n-1 and match list positions.
	/// </summary>
	public IEnumerator AsyncRecordVehicleDamage(List<int> VertIds, List<Vector3> MeshDamage)
	{
		yield return null;

		VehicleStatusData StatusData = GetActiveVehicleSaveData().VehicleDamage;

		// The next free position equals the number of vertices already stored.
		int CachedMeshIdCount = StatusData.EVPMainMeshId.Count;
		int VectorLength = VertIds.Count;

		// Cached reference for faster performance...
		Dictionary<int, int> CachedMainMeshDictionary = StatusData.EVPMainMeshId;

		int Key = -1;
		Vector3 CurMeshDamage = Vector3.zero;
		
		for (int i = 0; i < VectorLength; i++)
		{
			try
			{
				Key = GetKeyByVertId(CachedMainMeshDictionary, VertIds[i]);
				CurMeshDamage = MeshDamage[i];
				
				if (Key >= 0)
				{
					StatusData.EVPMainMeshDamageX[Key] = FloatToByte(CurMeshDamage.x);
					StatusData.EVPMainMeshDamageY[Key] = FloatToByte(CurMeshDamage.y);
					StatusData.EVPMainMeshDamageZ[Key] = FloatToByte(CurMeshDamage.z);
				}
				else
				{
					CachedMainMeshDictionary.Add(VertIds[i], CachedMeshIdCount);
					
					StatusData.EVPMainMeshDamageX.Add(FloatToByte(CurMeshDamage.x));
					StatusData.EVPMainMeshDamageY.Add(FloatToByte(CurMeshDamage.y));
					StatusData.EVPMainMeshDamageZ.Add(FloatToByte(CurMeshDamage.z));
					CachedMeshIdCount++;
				}
			}
			catch (ArgumentOutOfRangeException AddException)
			{
				// An index mismatch for this entry is logged and the loop moves on to the next
				// one.
				Debug.LogError("Argument out of range! " + AddException.Message);
			}

			// Yields after entry 0 and then after every 300th, spreading the work over frames.
			if (i % 300 == 0)
			{
				yield return null;
			}
		}

		// Removes only what this pass read, keeping hits that arrived during it.
		PendingVertIds.RemoveRange(0, VectorLength);
		PendingMeshDamage.RemoveRange(0, VectorLength);
		
		yield return null;
		
		// The flag is cleared before retrying so the next pass can start.
		IsDamageCalculationRunning = false;
		AttemptRecordVehicleDamage();
	}

	private int GetKeyByVertId (Dictionary<int, int> VertIds, int VertId)
	{
		// Stored values are positions from 0 up, so -1 cannot clash with a real entry.
		if (VertIds.ContainsKey(VertId))
		{
			return VertIds[VertId];
		}
		else
		{
			return -1;
		}
	}

	/// <summary>
	/// Inverts the map so each array position holds its vertex ID: {17: 0, 42: 1} becomes [17, 42],
	/// lined up with the byte lists.
	/// </summary>
	private int[] DictionaryToArray (Dictionary<int, int> VertDictionary, int CachedLength)
	{
		int[] DictArray = new int[CachedLength];

		foreach (KeyValuePair<int, int> KVP in VertDictionary)
		{
			DictArray[KVP.Value] = KVP.Key;
		}

		return DictArray;
	}

	/// <summary>
	/// Decodes the saved bytes and hands vertex IDs and offsets, index for index, to the vehicle's
	/// damage component. Offsets come back quantised as described at FloatToByte, and nothing
	/// happens when no save exists or no dents are stored.
	/// </summary>
	public void RestoreVehicleDamage(int VehicleId)
	{
		if (SaveDataManager.Instance != null && SaveDataManager.Instance.PlayerVehicleData.Count > VehicleId)
		{
			VehicleStatusData StatusData = SaveDataManager.Instance.PlayerVehicleData[VehicleId].VehicleDamage;

			int CachedMeshIdsLength = StatusData.EVPMainMeshId.Count;
			
			if(CachedMeshIdsLength > 0)
			{
				int[] VertIds = DictionaryToArray(StatusData.EVPMainMeshId, CachedMeshIdsLength);
				Vector3[] MeshDamage = new Vector3[CachedMeshIdsLength];

				for (int i = 0; i < CachedMeshIdsLength; i++)
				{
					float XDmg = ByteToFloat(StatusData.EVPMainMeshDamageX[i]);
					float YDmg = ByteToFloat(StatusData.EVPMainMeshDamageY[i]);
					float ZDmg = ByteToFloat(StatusData.EVPMainMeshDamageZ[i]);

					MeshDamage[i] = new Vector3(XDmg, YDmg, ZDmg);
				}

				Vehicles[VehicleId].CarScript.SelfVehicleDamage.RestoreDamage(VertIds, MeshDamage);
			}
		}
	}

	/// <summary>
	/// For the active vehicle, stops any pass in progress and drops queued hits first, so a pass
	/// started earlier cannot write old deformation back into the cleared lists.
	/// </summary>
	public void ClearVehicleDamage(int VehicleId)
	{
		if (VehicleId == ActiveVehicleId)
			ForceCancelVehicleDamageRecord();

		VehicleStatusData StatusData = SaveDataManager.Instance.PlayerVehicleData[VehicleId].VehicleDamage;

		StatusData.EVPMainMeshId.Clear();
		StatusData.EVPMainMeshDamageX.Clear();
		StatusData.EVPMainMeshDamageY.Clear();
		StatusData.EVPMainMeshDamageZ.Clear();

		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_VehicleData);
	}
}
