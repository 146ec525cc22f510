/*
 * Runs the police job loop: a per-frame state machine waits out prompt timers, picks a mission and
 * offers it, then drives the accepted mission until it completes or fails and is cleaned up.
 * JobState holds the stage (-1 idle, 0 offer on screen, 1 to 4 in-mission stages per type, 6
 * completed, 7 failed, 8 tutorial wrap-up). Update reads JobState together with IsInMission,
 * IsInMissionEndStage and IsMissionReady, which the accept, spawn, complete, fail and cleanup
 * paths set. Shootout and escort enemies are filtered per wave: their combat runs in Update and
 * their movement in FixedUpdate. Counters and prompt history persist through the saved analytics.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PoliceMissionManager:MonoBehaviour {


	/// <summary>
	/// Singleton reference that the rest of this class and other managers reach the mission state
	/// through.
	/// </summary>
	public static PoliceMissionManager Instance;

	// Use this for initialization
	void Awake () {
		// Only the first manager to wake claims the singleton; a later one keeps the existing
		// reference and stays alive but is not reachable through Instance.
		Instance = (Instance==null) ? this : Instance;
	}

	void Start()
	{
		// Seeds the in-memory job counters from saved analytics. MissionComplete and MissionFailed
		// increment these copies and write them back, and the spawn coroutines read them to pick
		// enemy model tiers.
		TotalJobsCompleted = SaveDataManager.Instance.PlayerAnalytics.TotalJobsCompleted;
		TotalJobsFailed = SaveDataManager.Instance.PlayerAnalytics.TotalJobsFailed;
	}

	/// <summary>
	/// Timer panel shown during the drive-to stage (state 1). The three status panels (timer,
	/// remaining stats, suspect status) are switched through setters that each hide the other two
	/// when showing theirs, so at most one of them is visible.
	/// </summary>
	public GameObject MissionTimeContainer;
	public UILabel MissionTimeRemainingLabel;
	public UISprite MissionTimeRemainingInner;

	/// <summary>
	/// Health readout used both for a chase suspect and for the escorted car; the inner sprite's
	/// right anchor is set to the remaining health fraction every frame.
	/// </summary>
	public GameObject MissionSuspectStatusContainer;
	public UILabel MissionSuspectStatusTitleLabel;
	public UILabel MissionSuspectStatusValueLabel;
	public UISprite MissionSuspectStatusInner;

	/// <summary>
	/// GPS arrow and distance readout, refreshed every in-mission frame from TargetCalculations and
	/// once by AcceptMission.
	/// </summary>
	public GameObject MissionArrowContainer;
	public Transform MissionArrowTransform;
	public UILabel MissionDistanceLabel;

	/// <summary>
	/// Brief panel whose label Update rewrites every frame with the message for the current stage.
	/// </summary>
	public GameObject MissionBriefContainer;
	public UILabel MissionBriefLabel;
	public UISprite MissionBriefIcon;

	/// <summary>
	/// Offer panel, shown by AsyncPromptMission and hidden by AcceptMission, DeclineMission and
	/// TempHidePrompt.
	/// </summary>
	public GameObject MissionPromptContainer;
	public UILabel MissionPromptLabel;
	public UISprite MissionPromptIcon;

	/// <summary>
	/// Enemy and hostage counts panel, shown when a shootout reaches its fight stage.
	/// </summary>
	public GameObject MissionRemainingStats;
	public UILabel MissionRemainingStatsEnemyLabel;
	public UILabel MissionRemainingStatsHostagesLabel;

	/// <summary>
	/// Two parallel card lists read by the same tutorial id, one per input mode. Ids 0 to 9 are
	/// used by this class, so each list needs at least ten entries.
	/// </summary>
	public GameObject TutorialContainer;
	public List<GameObject> TutorialsTouch = new List<GameObject>();
	public List<GameObject> TutorialsController = new List<GameObject>();

	/// <summary>
	/// Lets the first prompt of the session come after 30 s instead of 45 or 70; set after the
	/// first PromptMission call and not cleared again by this class.
	/// </summary>
	bool HasHadInitialMissionPrompt = false;
	/// <summary>
	/// Failure streak: MissionComplete resets it to 0, and from the second failure in a row each
	/// failure turns the initial tutorial back on.
	/// </summary>
	int MissionFailsInRow = 0;

	public void PauseTutorial()
	{
		TutorialContainer.SetActive(false);
	}

	public void ResumeTutorial()
	{
		TutorialContainer.SetActive(true);
	}

	/// <summary>
	/// One-shot flash request for the GPS arrow tween group. Update runs the flash for 3 seconds of
	/// in-mission time and then stops it; calling DoFlashGPSArrow during a flash restarts the 3
	/// seconds.
	/// </summary>
	bool FlashGPSArrow = false;
	float GPSArrowFlashTime = 0.0f;

	public void DoFlashGPSArrow()
	{
		FlashGPSArrow = true;
		GPSArrowFlashTime = 0.0f;
	}

	#region Debug
	/// <summary>
	/// Filled each frame only while the saved DebugMode flag is on.
	/// </summary>
	public UILabel DebugMissionInfoLabel;
	#endregion

	/// <summary>
	/// Layers the enemy sight raycasts can hit. Sight counts only if the first collider hit carries
	/// the expected tag, so any other collider in these layers between shooter and target blocks
	/// it.
	/// </summary>
	public LayerMask LineOfSightLayerMask;

	/// <summary>
	/// Set by TempHidePrompt so that TempUnhidePrompt restores only an offer it withdrew itself.
	/// </summary>
	bool IsTempMissionPromptHidden = false;
	/// <summary>
	/// True while AsyncPromptMission is running its selection. It is set before the coroutine's
	/// first yield, so a second PromptMission in the same frame is ignored.
	/// </summary>
	bool IsMissionPromptPending = false;

	/// <summary>
	/// Counts declines made while ForceStarterMission is on; AcceptMission resets it to 0 in that
	/// mode.
	/// </summary>
	int StarterTrackingDeclinedMissions = 0;

	#region MissionInfo
	/// <summary>
	/// True from the moment selection starts in AsyncPromptMission until the offer is accepted,
	/// declined, withdrawn or cleaned up; while true, the prompt timer does not advance.
	/// </summary>
	public bool IsMissionPrompted { get; set; }

	/// <summary>
	/// Set by AcceptMission and cleared by Cleanup and DeclineMission.
	/// </summary>
	public bool IsInMission { get; set; }

	/// <summary>
	/// Set by MissionComplete and MissionFailed. It freezes both in-mission blocks of Update until
	/// Cleanup clears it together with IsInMission.
	/// </summary>
	public bool IsInMissionEndStage { get; set; }

	/// <summary>
	/// Seconds of active mission play. It advances only while the mission is ready and not ending,
	/// so spawn time and the end stage are not counted.
	/// </summary>
	public float TimeInMission { get; set; }

	/// <summary>
	/// Time limit for the drive-to stage, set by AcceptMission from the distance to the first
	/// target.
	/// </summary>
	public float MissionTotalTime { get; set; }

	public float TimeSinceLastMission { get; set; }

	/// <summary>
	/// Seconds spent idle without an offer on screen. It is compared against 30, 45 or 70 to decide
	/// when to prompt.
	/// </summary>
	public float TimeSinceLastMissionPrompt { get; set; }

	/// <summary>
	/// Chooses the longer 70 s wait before the next prompt; set by DeclineMission and cleared by
	/// AcceptMission.
	/// </summary>
	public bool WasLastMissionDenied { get; set; }

	public int TotalJobsCompleted { get; set; }

	public int TotalJobsFailed { get; set; }

	/// <summary>
	/// While false, walking with a short-range first weapon keeps the change-weapon hint running in
	/// the shootout fight stage.
	/// </summary>
	public bool HasViewedWeaponSelection { get; set; }

	public bool HasSwitchedWeapons { get; set; }

	public bool HasMovedOnFoot { get; set; }

	/// <summary>
	/// Hostage deaths this mission. Each one lowers the shootout reward, up to half at all hostages
	/// killed.
	/// </summary>
	public int TotalHostagesKilledInActiveMission { get; set; }

	/// <summary>
	/// Totals counted once after all spawns. The remaining counts shown are these cached totals
	/// minus the kill counters, not a live count.
	/// </summary>
	public int ActiveMissionCachedTotalHostages { get; set; }

	public int TotalEnemiesKilledInActiveMission { get; set; }

	public int ActiveMissionCachedTotalEnemies { get; set; }

	/// <summary>
	/// Stage of the job as a plain int; -1 is idle. The stage numbers 1 to 4 mean different things
	/// per mission type, and Update reads and writes them directly.
	/// </summary>
	private int _JobState = -1;
	public int JobState
	{
		get { return _JobState; }
		set { _JobState = value; }
	}

	/// <summary>
	/// Gates UpdateAIMovement: enemies stand still until the player first reaches the site or the
	/// escorted car.
	/// </summary>
	public bool IsPlayerAtMissionLocation { get; set; }

	/// <summary>
	/// Chosen by AsyncPromptMission and read by nearly every branch to pick which data list and
	/// stage logic apply.
	/// </summary>
	public MissionTypes ActiveMissionType { get; set; }

	/// <summary>
	/// Index into MissionData, ChaseMissionData or EscortMissionData depending on
	/// ActiveMissionType; it comes from the picked MissionInfo entry's MissionId, not from the pick
	/// index.
	/// </summary>
	public int ActiveMissionId { get; set; }

	public int ActiveWaveId { get; set; }

	/// <summary>
	/// Set once the player comes within 30 units of the wave point during escort stage 3, and
	/// cleared on every stage 2 frame.
	/// </summary>
	public bool IsEscortEnemiesAngryAtPlayer { get; set; }
	#endregion

	#region MissionInit
	/// <summary>
	/// The integer values double as indexes into the saved MissionTypesPlayed list and as the
	/// values stored in LastMissionTypePrompted, so reordering the members changes the meaning of
	/// saved data.
	/// </summary>
	public enum MissionTypes
	{
		Shootout_NoHostages, Shootout_Hostages, CarChase_Bike, CarChase_Car, Escort_Car
	}

	// The chase states of JobState, as the cases in Update use them.
	public enum JobStates
	{
		/// <summary>
		/// JobState is an int, so these are compared through casts; shootout and escort stages
		/// reuse the numbers 1 to 3 with their own meanings.
		/// </summary>
		JobState_Active_AttackStarted = 1, JobState_Active_AttackStarted_PlayerNeedsToFall = 2, JobState_Active_AttackStarted_PlayerIsOffBike = 3, JobState_Active_AttackStarted_SkippedPlayerFall = 4
	}

	/// <summary>
	/// Per-type mission data indexed by ActiveMissionId. Chase and escort entries also hold the
	/// spawned vehicle and its animation component while a mission runs, which Cleanup destroys.
	/// </summary>
	public List<ChaseMissionEventData> ChaseMissionData = new List<ChaseMissionEventData>();
	public List<EscortMissionEventData> EscortMissionData = new List<EscortMissionEventData>();
	public List<MissionEventData> MissionData = new List<MissionEventData>();

	/// <summary>
	/// Set from LastPromptedMissionId when a mission is accepted.
	/// </summary>
	int LastPlayedMissionId = -1;
	/// <summary>
	/// Index into MissionInfo chosen by the last prompt. It is also the position written into
	/// LevelsPrompted and LastLevelsPrompted.
	/// </summary>
	int LastPromptedMissionId = -1;

	/// <summary>
	/// Base travel speed along an enemy's spawn curve, in curve units per second before
	/// SpeedMultiplier. UpdateAIMovement divides it by the curve length to get a fraction per
	/// second: 0.025 × 2 on a 5-unit curve gives 0.01 of the path per second, or 100 s to arrive.
	/// </summary>
	public float AISpeed = 0.025f;

	/// <summary>
	/// Catalogue the prompt picks from. It must have the same length as the saved LevelsPrompted
	/// list, since the two are read at the same indexes in both directions.
	/// </summary>
	public List<RawMissionData> MissionInfo = new List<RawMissionData>();
	#endregion

	#region PreMission
	void Update()
	{
		// Nothing below runs outside gameplay, so prompt timers and mission clocks freeze while
		// menus are up.
		if(!ScreenManager.Instance.IsIngame())
		{
			return;
		}

		// Combat and wave-advance pass. It runs before the stage logic further down in the same
		// frame, so a wave cleared here is already advanced when the stage logic reads
		// ActiveWaveId.
		if(IsInMission && !IsInMissionEndStage && IsMissionReady)
		{
			if(FlashGPSArrow)
			{
				if(!UITweenManager.Instance.IsTweenGroupActive("GPSArrow"))
				{
					UITweenManager.Instance.SetTweenGroupActive("GPSArrow", true);
				}

				// Measured with Time.deltaTime, so the 3 s flash counts only frames spent in a
				// ready, running mission.
				GPSArrowFlashTime += Time.deltaTime;
				
				if(GPSArrowFlashTime >= 3)
				{
					if(UITweenManager.Instance.IsTweenGroupActive("GPSArrow"))
					{
						UITweenManager.Instance.SetTweenGroupActive("GPSArrow", false);
					}
					
					FlashGPSArrow = false;
					GPSArrowFlashTime = 0.0f;
				}
			}

			List<int> ActiveEnemyIds = new List<int>();

			switch(ActiveMissionType)
			{
				case MissionTypes.Shootout_NoHostages:
				case MissionTypes.Shootout_Hostages:
					//Update AI actions
					ActiveEnemyIds = GetActiveAI(ActiveWaveId);
					// A wave with no living non-vehicle, non-hostage enemies counts as cleared.
					// The id advances, and if the next wave has none either the mission completes.
					// With waves 0 and 1, clearing 0 moves to 1 and flashes the arrow; clearing 1
					// finds wave 2 empty and completes.
					if(ActiveEnemyIds.Count>0)
					{
						UpdateAIActions(ActiveEnemyIds);
					}
					else
					{	
                        //Go to next wave
                        ActiveWaveId++;
                        if(GetActiveAI(ActiveWaveId).Count<=0)
                        {
                            MissionComplete();
                        }
                        else
                        {
                            DoFlashGPSArrow();
                        }
					}
					break;
				case MissionTypes.Escort_Car:
					//Update AI actions
					ActiveEnemyIds = GetActiveAI(ActiveWaveId);
					// Escort waves advance only while the car waits at a wave point (state 3); an
					// empty wave in states 1 or 2 leaves the id unchanged. Running out of waves
					// does not complete an escort; that needs the car to reach its destination.
					if(ActiveEnemyIds.Count>0)
					{
						UpdateAIActions(ActiveEnemyIds);
					}
					else if(JobState==3)
					{	
                        //Go to next wave
                        ActiveWaveId++;

                        DoFlashGPSArrow();
						// An escort wave cleared while the car waits at it (state 3) returns the
						// job to the follow-the-vehicle state (2), which will re-enter state 3
						// when the escorted car nears the next wave's GPS point.
						JobState = 2;
                    }
					break;
			}
		}

		//Tutorials
		if(SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial)
		{
			// During the initial tutorial, states 6 and 7 are consumed once. The matching card is
			// shown with the ReturnVehicle hint, or with the VehicleSelect hint if the active
			// vehicle is destroyed, and the job moves to 8.
			if(JobState==6)//Completed mission!
			{
				HideTutorials();

				if(VehicleManager.Instance.GetActiveVehicleSaveData().IsDestroyed)
				{
					ShowTutorial(6);

					if(!UITweenManager.Instance.IsTweenGroupActive("VehicleSelect"))
					{
						UITweenManager.Instance.SetTweenGroupActive("VehicleSelect", true);
					}
				}
				else
				{
					ShowTutorial(3);
				
					if(!UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
					{
						UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", true);
					}
				}

				JobState = 8;
			}
			else if(JobState==7)//Failed mission!
			{
				HideTutorials();

				if(VehicleManager.Instance.GetActiveVehicleSaveData().IsDestroyed)
				{
					ShowTutorial(7);

					if(!UITweenManager.Instance.IsTweenGroupActive("VehicleSelect"))
					{
						UITweenManager.Instance.SetTweenGroupActive("VehicleSelect", true);
					}
				}
				else
				{
					ShowTutorial(4);
				
					if(!UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
					{
						UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", true);
					}
                }

                JobState = 8;
			}

			if(JobState==8)
			{
				// Getting back into a vehicle ends the initial tutorial for good. The flag is
				// saved off, all tweens stop, and the idle state -1 lets prompt timing resume.
				if(GameManager.Instance.IsInVehicleMode)
				{
					HideTutorials();

					SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial = false;
					SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

					UITweenManager.Instance.StopAllTweens();

					JobState = -1;
				}
			}
		}
		else
		{
			// Without the tutorial, states 6 and 7 stay in place while the player is on foot and
			// keep the hint running every frame. Entering a vehicle stops tweens and returns to
			// -1, which is what restarts the prompt timer.
			if(JobState==6 || JobState==7)
			{
				if(!GameManager.Instance.IsInVehicleMode)
				{
					if(VehicleManager.Instance.GetActiveVehicleSaveData().IsDestroyed)
					{
						if(!UITweenManager.Instance.IsTweenGroupActive("VehicleSelect"))
						{
							UITweenManager.Instance.SetTweenGroupActive("VehicleSelect", true);
						}
					}
					else
					{
						if(!UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
						{
							UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", true);
						}
					}
				}
				else
				{
					UITweenManager.Instance.StopAllTweens();

					JobState = -1;
				}
			}
		}

		//Mission Specific
		if(IsInMission && !IsInMissionEndStage && IsMissionReady)
		{
			// The clock advances only here, so it is paused during spawning (IsMissionReady false)
			// and during the end stage.
			TimeInMission+=Time.deltaTime;

			float RemainingTime = MissionTotalTime - TimeInMission;
			float TargetDistance = 0.0f, TargetDirection = 0.0f, MissionSuspectHp = 0.0f;
			Vector3 MissionArrowRotation = Vector3.zero;

			switch(ActiveMissionType)
			{
				case MissionTypes.Shootout_NoHostages:
				case MissionTypes.Shootout_Hostages:
					switch(JobState)
					{
						// Shootout drive-to stage. The timer bar shrinks from full to empty over
						// MissionTotalTime: 30 s into a 120 s limit sets its right anchor to 0.75.
						case 1:
							if(RemainingTime>0)
							{
								MissionTimeRemainingInner.rightAnchor.Set(1.0f-(TimeInMission/MissionTotalTime), 0);
								MissionTimeRemainingInner.ResetAndUpdateAnchors();

								MissionTimeRemainingLabel.text = FormatTime(RemainingTime);

								// On foot, a fixed brief replaces the mission message and the
								// arrow points to the active vehicle instead of the mission site.
								if(!GameManager.Instance.IsInVehicleMode)
								{
									if(SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial && !IsTutorialActive(1))
									{
										ShowTutorial(3);
									}

									MissionBriefLabel.text = "回到警车里去！";

									if(!UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
									{
										UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", true);
									}

									TargetCalculations(out TargetDistance, out MissionArrowRotation.z, VehicleManager.Instance.GetActiveVehicle().Container.transform.position);
								}
								else
								{
									if(SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial && IsTutorialActive(3))
									{
										HideTutorials();
									}

									if(UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
									{
										UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", false);
									}

									TargetCalculations(out TargetDistance, out MissionArrowRotation.z, MissionData[ActiveMissionId].WaveData[ActiveWaveId].GPSTransform.position);
									MissionBriefLabel.text = MissionData[ActiveMissionId].DriveToMissionMessage;
								}

								// Arrival is measured in full 3D distance, so 30 units includes
								// height difference; only while driving, as on foot it is the car's.
								if(TargetDistance<=30.0f && GameManager.Instance.IsInVehicleMode)
								{
									// Reaching the site starts the fight stage. The timer panel
									// gives way to the remaining-stats panel, the intro music is
									// swapped for the main track, and enemy movement is unlocked
									// through IsPlayerAtMissionLocation.
									JobState = 2;

									IsPlayerAtMissionLocation = true;

									SetMissionRemainingStatsUIActive(true);

									SoundManager.Instance.FadeOutAudio(SoundManager.SoundList.MissionMusic_ShooterIntro, false);
									SoundManager.Instance.FadeInAudio(SoundManager.SoundList.MissionMusic_ShooterMain, 1.0f, 1.0f, true);
									DoFlashGPSArrow();
                                }
							}
							else
							{
								// MissionFailed with this reason also calls Cleanup straight away.
								MissionFailed(FailReason.OutOfTime, false);
							}
							break;
						// The fight stage has no time limit. The arrow tracks the current wave's
						// GPS point; when the wave pass above completes the mission,
						// IsInMissionEndStage keeps this stage from reading a wave past the last
						// one.
						case 2:
							TargetCalculations(out TargetDistance, out MissionArrowRotation.z, MissionData[ActiveMissionId].WaveData[ActiveWaveId].GPSTransform.position);
							// With 8 enemies spawned and 3 killed, the label shows 5 and 3; the
							// no-enemies text is used when none were spawned.
							int remainingEnemies = ActiveMissionCachedTotalEnemies - TotalEnemiesKilledInActiveMission;

							if(ActiveMissionCachedTotalEnemies>0)
							{
								MissionRemainingStatsEnemyLabel.text = " [FFFF00]"+remainingEnemies+" 剩下的[-]\n [FFAA00]"+TotalEnemiesKilledInActiveMission+" 击败的[-]";
							}
							else
							{
								MissionRemainingStatsEnemyLabel.text = " [FFFF00]没有敌人[-]";
							}

							// Same count for hostages: 4 spawned and 1 killed shows 3 and 1.
							int remaningHostages = ActiveMissionCachedTotalHostages - TotalHostagesKilledInActiveMission;

							if(ActiveMissionCachedTotalHostages>0)
							{
								MissionRemainingStatsHostagesLabel.text = " [FFFF00]"+remaningHostages+" 幸存者[-]\n [FFAA00]"+TotalHostagesKilledInActiveMission+" 击败的[-]";
							}
							else
							{
								MissionRemainingStatsHostagesLabel.text = " [FFFF00]没有人质[-]";
							}

							if(SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial)
							{
								if(IsTutorialActive(3))
								{
									HideTutorials();
								}
							}

							// In a vehicle, the exit-vehicle hint runs and the change-weapon hint
							// is dropped. On foot, the exit hint stops and the weapon check below
							// decides the change-weapon hint.
							if(GameManager.Instance.IsInVehicleMode)
							{
								MissionBriefLabel.text = MissionData[ActiveMissionId].WaveData[ActiveWaveId].MissionMessage;

								if(IsTutorialActive(2))
								{
									HideTutorials();

									if(UITweenManager.Instance.IsTweenGroupActive("ChangeWeapon"))
									{
										UITweenManager.Instance.SetTweenGroupActive("ChangeWeapon", false);
									}
								}

								if(SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial  && !IsTutorialActive(1))
								{
									ShowTutorial(1);
								}
								
								if(!UITweenManager.Instance.IsTweenGroupActive("ExitVehicle"))
								{
									UITweenManager.Instance.SetTweenGroupActive("ExitVehicle", true);
								}
							}
							else
							{
								if(SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial  && IsTutorialActive(1))
								{
									HideTutorials();
								}

								if(UITweenManager.Instance.IsTweenGroupActive("ExitVehicle"))
								{
									UITweenManager.Instance.SetTweenGroupActive("ExitVehicle", false);
								}

								// The change-weapon hint runs only for a first-slot weapon with a
								// range strictly between 0 and 10, and only until the weapon list
								// has been viewed.
								float CurWeaponAttackRange = PlayerManager.Instance.Weapons[0].AttackRange;

								if(!HasViewedWeaponSelection &&  CurWeaponAttackRange>0 && CurWeaponAttackRange<10)
								{
									if(SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial  && !IsTutorialActive(2))
									{
										ShowTutorial(2);
									}

									if(!UITweenManager.Instance.IsTweenGroupActive("ChangeWeapon"))
									{
										UITweenManager.Instance.SetTweenGroupActive("ChangeWeapon", true);
									}
								}
								else if(UITweenManager.Instance.IsTweenGroupActive("ChangeWeapon"))
								{
									UITweenManager.Instance.SetTweenGroupActive("ChangeWeapon", false);
								}

								MissionBriefLabel.text = MissionData[ActiveMissionId].WaveData[ActiveWaveId].MissionMessage;
							}
							break;
					}
					break;
				case MissionTypes.CarChase_Bike:
				case MissionTypes.CarChase_Car:
					switch(JobState)
					{
						// Chase pursuit stage: the arrow follows the spawned suspect vehicle
						// itself, and health is 1 minus damage over vehicle health, clamped to
						// 0..1. For example, 300 damage of 1200 health shows 75%.
						case (int)JobStates.JobState_Active_AttackStarted:
							TargetCalculations(out TargetDistance, out MissionArrowRotation.z, ChaseMissionData[ActiveMissionId].SpawnedAIVehicle.transform.position);
							MissionBriefLabel.text = ChaseMissionData[ActiveMissionId].MissionMessages[0];

							//Suspect GUI Update
							if(ActiveMissionType==MissionTypes.CarChase_Bike)
							{
								MissionSuspectHp = 1.0f-Mathf.Clamp01(ChaseMissionData[ActiveMissionId].BikeAnimation.BikeScript.DamageAmount/ChaseMissionData[ActiveMissionId].BikeAnimation.VehicleHealth);
							}
							else if(ActiveMissionType==MissionTypes.CarChase_Car)
							{
								MissionSuspectHp = 1.0f-Mathf.Clamp01(ChaseMissionData[ActiveMissionId].CarAnimation.AgentScript.DamageAmount/ChaseMissionData[ActiveMissionId].CarAnimation.VehicleHealth);
							}

							MissionSuspectStatusTitleLabel.text = "犯罪嫌疑人 HP";

							// Ceil makes any nonzero remainder show at least 1%: a fraction of
							// 0.004 gives ceil(0.4) = 1.
							MissionSuspectStatusValueLabel.text = Mathf.CeilToInt(MissionSuspectHp*100).ToString("N0")+"%";

							MissionSuspectStatusInner.rightAnchor.Set(MissionSuspectHp, 0);
							MissionSuspectStatusInner.ResetAndUpdateAnchors();
							break;
						// This stage reads BikeAnimation and its Rider, which AsyncSpawnAIVehicle
						// assigns only for bike chases.
						case (int)JobStates.JobState_Active_AttackStarted_PlayerNeedsToFall:
							TargetCalculations(out TargetDistance, out MissionArrowRotation.z, ChaseMissionData[ActiveMissionId].BikeAnimation.Rider.transform.position);
							MissionBriefLabel.text = ChaseMissionData[ActiveMissionId].MissionMessages[1];

							// While the handcuff tutorial is pending and the player is on foot: if
							// the first weapon slot has no damage and no throw velocity, the
							// tutorial is marked done and saved. Otherwise card 8 with the
							// change-weapon hint shows until weapon selection opens, and card 9
							// shows while it is open.
							if(SaveDataManager.Instance.PlayerAnalytics.DoShowHandcuffTutorial && !GameManager.Instance.IsInVehicleMode)
							{
								if(PlayerManager.Instance.Weapons[0].Damage<=0 && PlayerManager.Instance.Weapons[0].ThrowVelocity <= 0.0f)
								{
									SaveDataManager.Instance.PlayerAnalytics.DoShowHandcuffTutorial = false;
									SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
								}
								else
								{
									if(!ScreenManager.Instance.IsWeaponSelectionActive)
									{
										if(!UITweenManager.Instance.IsTweenGroupActive("ChangeWeapon"))
										{
											UITweenManager.Instance.SetTweenGroupActive("ChangeWeapon", true);
										}
										
										if(!IsTutorialActive(8))
										{
											ShowTutorial(8);
										}
									}
									else
									{
										if(UITweenManager.Instance.IsTweenGroupActive("ChangeWeapon"))
										{
											UITweenManager.Instance.SetTweenGroupActive("ChangeWeapon", false);
										}

										if(!IsTutorialActive(9))
										{
											ShowTutorial(9);
										}
									}
								}
							}
							else
							{
								HideTutorials();

								if(UITweenManager.Instance.IsTweenGroupActive("ChangeWeapon"))
								{
									UITweenManager.Instance.SetTweenGroupActive("ChangeWeapon", false);
								}
							}
							break;
						// Completes with a flat 100 cash bonus on top of the mission reward. The
						// bike reward in MissionComplete is also paid in full only in this state.
						case (int)JobStates.JobState_Active_AttackStarted_PlayerIsOffBike:
							PlayerManager.Instance.AdjustPlayerCash(100);
							IngameMessageManager.Instance.ShowMessage("嫌疑犯在没有致命武力的情况下被捕！（奖励100奖金！）", 4, 0.5f, true);
							MissionComplete();
							break;
						// Completes without the bonus; MissionComplete halves the bike reward for
						// any state other than 3.
						case (int)JobStates.JobState_Active_AttackStarted_SkippedPlayerFall:
							MissionComplete();
							break;
					}
					break;
				case MissionTypes.Escort_Car:
					switch(JobState)
					{
						// Escort stage 1: on foot the arrow points at the player's vehicle, and in
						// a vehicle it points at the escorted car.
						case 1:
							if(RemainingTime>0)
							{
								MissionTimeRemainingInner.rightAnchor.Set(1.0f-(TimeInMission/MissionTotalTime), 0);
								MissionTimeRemainingInner.ResetAndUpdateAnchors();

								MissionTimeRemainingLabel.text = FormatTime(RemainingTime);
								
								if(!GameManager.Instance.IsInVehicleMode)
								{
									if(SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial  && !IsTutorialActive(1))
									{
										ShowTutorial(3);
									}

									if(!UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
									{
										UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", true);
									}

									MissionBriefLabel.text = "回到警车里去!";
									TargetCalculations(out TargetDistance, out MissionArrowRotation.z, VehicleManager.Instance.GetActiveVehicle().Container.transform.position);
								}
								else
								{
									if(SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial  && IsTutorialActive(3))
									{
										HideTutorials();
									}

									if(UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
									{
										UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", false);
									}

									TargetCalculations(out TargetDistance, out MissionArrowRotation.z, EscortMissionData[ActiveMissionId].SpawnedAIVehicle.transform.position);
									MissionBriefLabel.text = EscortMissionData[ActiveMissionId].MissionMessages[0];

									// Coming within 40 units (3D distance) of the escorted car
									// while driving starts the follow stage, and the suspect panel
									// takes the timer's place.
									if(TargetDistance<=40.0f)
									{
										JobState = 2;

										IsPlayerAtMissionLocation = true;

										SetMissionSuspectStatus(true);

										DoFlashGPSArrow();
                                    }
								}
							}
							else
							{
								MissionFailed(FailReason.OutOfTime, false);
							}
							break;
						// The follow stage has no time limit.
						case 2:
							Vector3 EscortVehiclePos = EscortMissionData[ActiveMissionId].SpawnedAIVehicle.transform.position;

							// Reset on every follow-stage frame, so the flag can stay set only
							// while in stage 3.
							IsEscortEnemiesAngryAtPlayer = false;

							TargetCalculations(out TargetDistance, out MissionArrowRotation.z, EscortVehiclePos);
							MissionBriefLabel.text = EscortMissionData[ActiveMissionId].MissionMessages[1];

							//Target GUI Update
							MissionSuspectHp = 1.0f-Mathf.Clamp01(EscortMissionData[ActiveMissionId].CarAnimation.AgentScript.DamageAmount/EscortMissionData[ActiveMissionId].CarAnimation.VehicleHealth);

							MissionSuspectStatusTitleLabel.text = "目标 HP";

							MissionSuspectStatusValueLabel.text = Mathf.CeilToInt(MissionSuspectHp*100).ToString("N0")+"%";

							MissionSuspectStatusInner.rightAnchor.Set(MissionSuspectHp, 0);
							MissionSuspectStatusInner.ResetAndUpdateAnchors();

							if(!GameManager.Instance.IsInVehicleMode)
							{
								if(!UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
								{
									UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", true);
								}
							}
							else
							{
								if(UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
								{
									UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", false);
								}
							}

							//GPSArea Location logic
							if(EscortMissionData[ActiveMissionId].WaveData.Count>ActiveWaveId)
							{
								// The car hands over to the wave stage within 50 units of the
								// current wave's point. The count check stops this once
								// ActiveWaveId is past the last wave, leaving only the destination
								// and crash checks.
								if(Vector3.Distance(EscortVehiclePos, EscortMissionData[ActiveMissionId].WaveData[ActiveWaveId].GPSTransform.position)<=50)
								{
									JobState = 3;
									DoFlashGPSArrow();
								}
							}

							//Complete/Fail State
							if(EscortMissionData[ActiveMissionId].CarAnimation.AgentScript.HasReachedDestination)
							{
								// Reaching the destination wins over a crash reported in the same
								// frame; stage 3 runs the same two checks.
								MissionComplete();
							}
							else if(EscortMissionData[ActiveMissionId].CarAnimation.AgentScript.Crashed)
							{
								MissionFailed(FailReason.EscortTargetDestroyed, false);
							}
							break;
						// The wave stage points the arrow at the wave point, not the car. The
						// angry flag depends on the player's distance, not the car's.
						case 3:
							TargetCalculations(out TargetDistance, out MissionArrowRotation.z, EscortMissionData[ActiveMissionId].WaveData[ActiveWaveId].GPSTransform.position);
							if(!IsEscortEnemiesAngryAtPlayer && TargetDistance<=30.0f)
							{
								IsEscortEnemiesAngryAtPlayer = true;
							}

							MissionBriefLabel.text = EscortMissionData[ActiveMissionId].WaveData[ActiveWaveId].MissionMessage;

							//Target GUI Update
							MissionSuspectHp = 1.0f-Mathf.Clamp01(EscortMissionData[ActiveMissionId].CarAnimation.AgentScript.DamageAmount/EscortMissionData[ActiveMissionId].CarAnimation.VehicleHealth);

							MissionSuspectStatusTitleLabel.text = "目标 HP";

							MissionSuspectStatusValueLabel.text = Mathf.CeilToInt(MissionSuspectHp*100).ToString("N0")+"%";

							MissionSuspectStatusInner.rightAnchor.Set(MissionSuspectHp, 0);
							MissionSuspectStatusInner.ResetAndUpdateAnchors();

							if(UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
							{
								UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", false);
							}

							//Complete/Fail State
							if(EscortMissionData[ActiveMissionId].CarAnimation.AgentScript.HasReachedDestination)
							{
								MissionComplete();
							}
							else if(EscortMissionData[ActiveMissionId].CarAnimation.AgentScript.Crashed)
							{
								MissionFailed(FailReason.EscortTargetDestroyed, false);
							}
							break;
					}
					break;
			}

			// The arrow and distance are written after the switch, so any type or state without a
			// target shows a zero rotation and 0.0m.
			MissionArrowTransform.localEulerAngles = MissionArrowRotation;

			// 12.345 shows 12.3m, while 1534.6 shows 1535m.
			MissionDistanceLabel.text = TargetDistance<1000 ? TargetDistance.ToString("F1")+"m" : TargetDistance.ToString("F0")+"m";
		}
		else
		{
			// Prompt timing runs only when there is no job (JobState below 0). An offer on screen
			// (0) or an unconsumed end state (6 to 8) holds both timers.
			if(JobState<0)
			{
				TimeSinceLastMission+=Time.deltaTime;

				if(!IsMissionPrompted)
				{
					TimeSinceLastMissionPrompt+=Time.deltaTime;

					//Wait at least 5 seconds after paused game to prompt a new mission.
					if(GameManager.Instance.TimeSincePaused>=5)
					{
						// After a decline the next offer waits 70 s of unprompted time, otherwise
						// 45 s; the first offer of the session may come at 30 s. TempHidePrompt
						// sets the timer to 70 s, so a withdrawn offer is replaced as soon as the
						// 5 s pause guard passes.
						if(TimeSinceLastMissionPrompt >= (!WasLastMissionDenied ? 45f : 70f) || (!HasHadInitialMissionPrompt && TimeSinceLastMissionPrompt>=30f))
						{
							// If the coroutine exits early, IsMissionPrompted stays false, so
							// Update retries each frame while the interval is met.
							// HasHadInitialMissionPrompt is still set, so a retry after a 30 s
							// first attempt waits until 45 s.
							PromptMission();
							HasHadInitialMissionPrompt = true;
						}
                        else if(!SaveDataManager.Instance.PlayerAnalytics.HasShownWelcomeMessage)
						{
							// Shown once per save, and only on a frame where no prompt is due.
							IngameMessageManager.Instance.ShowMessage("[c]欢迎来到街道警察局！[/c] 你的收音机会通知你新的犯罪行为。 [c]探索这座城市，你很快就会接到第一个警察电台的电话！[/c]", 6, 1.0f, true);
							SaveDataManager.Instance.PlayerAnalytics.HasShownWelcomeMessage = true;
							SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
                        }
                    }
				}
			}
		}
		#region Debug
		// One line each for the idle time, prompt flag, prompt timer, job state and the three
		// mission flags.
		if(SaveDataManager.Instance.PlayerAnalytics.DebugMode)
		{
			DebugMissionInfoLabel.text = TimeSinceLastMission.ToString("F2")+"\n"+
										(!IsMissionPrompted ? "false" : "true")+"\n"+
										TimeSinceLastMissionPrompt.ToString("F2")+"\n"+
										JobState.ToString ()+"\n"+
										(!IsInMission ? "false" : "true")+"\n"+
										(!IsInMissionEndStage ? "false" : "true")+"\n"+
										(!IsMissionReady ? "false" : "true");
		}
		#endregion
	}

	/// <summary>
	/// Mission-related movement physics.
	/// </summary>
	void FixedUpdate()
	{
		// Only movement runs here. Inside FixedUpdate, Unity's Time.deltaTime returns the fixed
		// step, so UpdateAIMovement advances per physics tick.
		if(!IsInMission)
		{
			return;
		}

		List<int> ActiveEnemyIds = new List<int>();
		switch(ActiveMissionType)
		{
			case MissionTypes.Escort_Car:
			case MissionTypes.Shootout_NoHostages:
			case MissionTypes.Shootout_Hostages:
				//Update AI movement
				ActiveEnemyIds = GetActiveAI(ActiveWaveId, true);
				// Vehicles are included here, unlike the combat pass. The second call asks for
				// spawn-data indexes; in GetActiveAI both counters advance together, so both lists
				// hold the same numbers.
				if(ActiveEnemyIds.Count>0)
				{
					List<int> ActiveEnemySpawnDataIds = GetActiveAI(ActiveWaveId, true, false);

					UpdateAIMovement(ActiveEnemyIds, ActiveEnemySpawnDataIds);
				}
				break;
		}
	}

	/// <summary>
	/// Called once per hostage death; the count lowers the completion reward and the survivor
	/// figure on the stats panel.
	/// </summary>
	public void OnHostageKilled()
	{
		TotalHostagesKilledInActiveMission++;

		VehicleManager.Instance.SetAngryComment(true, "[b]人质遇害![/b]\n[sup][c]增加了工作惩罚[/c][/sup]", "Angry_");
	}

	public void OnEnemyKilled()
	{
		TotalEnemiesKilledInActiveMission++;
	}

	/// <summary>
	/// Per-frame combat for the given enemies, as positions in the active enemy list: refreshes
	/// each one's sight timer, cycles cover, and fires or reloads. An enemy has sight while
	/// TimeSinceLineOfSightTarget is below 2; the timer climbs to 2 and stays there, and a
	/// successful raycast resets it to 0.
	/// </summary>
	public void UpdateAIActions(List<int> ActiveEnemyIds)
	{
		if(ActiveEnemyIds==null || ActiveEnemyIds.Count<=0)
		{
			return;
		}

		// A shot that kills the player ends the job and removes the enemies, so the loop stops there.
		for(int curEnemy=0; curEnemy<ActiveEnemyIds.Count && IsInMission && !IsInMissionEndStage; curEnemy++)
		{
			//EnemyCharacterHandler 
			EnemyCharacterHandler ECH = EnemyCharacterManager.Instance.CurrentActiveEnemies[ActiveEnemyIds[curEnemy]].GetComponent<EnemyCharacterHandler>();

			//If the enemy is not a hostage and not in a vehicle and has reached it's destination and is alive
			if(!ECH.Data.IsVehicle && !ECH.Data.IsHostage && ECH.Data.HasReachedDestination && ECH.Data.IsAlive)
			{
				//Check for line of sight
				if(ECH.Data.TimeSinceLineOfSightTarget<2)
				{
					// Clamped add: 1.98 plus a 0.05 frame gives 2.0, not 2.03, so the checks
					// against 2 stay exact.
					ECH.Data.TimeSinceLineOfSightTarget = ECH.Data.TimeSinceLineOfSightTarget + Time.deltaTime < 2.0f ? ECH.Data.TimeSinceLineOfSightTarget + Time.deltaTime : 2.0f;

					//We should avoid filling the array with unnecessary indices so check and reset this timer
					if(ECH.Data.TimeSinceLineOfSightTarget>=2)
					{
						// The raycast happens on the frame the timer reaches 2, giving one recheck
						// before sight is lost. Escort enemies test against the escorted car and
						// all others against the player.
						switch(ActiveMissionType)
						{
							case MissionTypes.Escort_Car:
								if(HasLineOfSightWithEscortedVehicle(ECH.NormalMuzzleFlash.transform.position))
								{
									ECH.Data.TimeSinceLineOfSightTarget = 0;
								}
								break;
							default:
								if(HasLineOfSightWithPlayer(ECH.NormalMuzzleFlash.transform.position))
								{
									ECH.Data.TimeSinceLineOfSightTarget = 0;
								}
								break;
						}
					}
				}
				else
				{
					//Don't update this often since the raycast is only used to check whether an enemy
					//can gain Line Of Sight on the player AFTER they cannot see him anymore. This raycast will only be done
					//while the timer is over 2 seconds
					ECH.Data.TimeSinceLastOutOfVisionLineOfSightCheck+=Time.deltaTime;

					// After sight is lost, the recheck runs once per accumulated second instead of
					// every frame.
					if(ECH.Data.TimeSinceLastOutOfVisionLineOfSightCheck >= 1)
					{
						ECH.Data.TimeSinceLastOutOfVisionLineOfSightCheck = 0;

						switch(ActiveMissionType)
						{
							case MissionTypes.Escort_Car:
								if(HasLineOfSightWithEscortedVehicle(ECH.NormalMuzzleFlash.transform.position))
								{
									ECH.Data.TimeSinceLineOfSightTarget = 0;
								}
								break;
							default:
								if(HasLineOfSightWithPlayer(ECH.NormalMuzzleFlash.transform.position))
								{
									ECH.Data.TimeSinceLineOfSightTarget = 0;
								}
								break;
						}
					}
				}

				//Cover Logic
				MissionEnemySpawnData CurSpawnData;

				// Spawn data is looked up with the same index as the active enemy list, so entry n
				// of one must be the same enemy as entry n of the other.
				switch(ActiveMissionType)
				{
					case MissionTypes.Escort_Car:
						CurSpawnData = EscortMissionData[ActiveMissionId].EnemySpawnData[ActiveEnemyIds[curEnemy]];
						break;
					default:
						CurSpawnData = MissionData[ActiveMissionId].EnemySpawnData[ActiveEnemyIds[curEnemy]];
						break;
				}

				// A hiding enemy crouches within 0.5 units of its hide point and leaves cover
				// after EnemyHideTime; with no hide point it leaves cover at once. In the open, it
				// goes back into cover after EnemyShowTime.
				if(ECH.Data.IsHiding)
				{
					//Peek over box
					if(CurSpawnData.HidePos!=null)
					{
						ECH.Data.TimeSinceEnemyToggleHide+=Time.deltaTime;

						if(Vector3.Distance(ECH.transform.position, CurSpawnData.HidePos.position)<=0.5f && !ECH.Data.IsCrouched)
						{
							//Crouch when at hide position
							ECH.Data.IsCrouched = true;
							ECH.UpdatePosition();
						}

						if(ECH.Data.TimeSinceEnemyToggleHide>=ECH.Data.EnemyHideTime)
						{
							ECH.LeaveCover();
						}
					}
					else
					{
						ECH.LeaveCover();
					}
				}
				else
				{
					ECH.Data.TimeSinceEnemyToggleHide+=Time.deltaTime;

					if(ECH.Data.TimeSinceEnemyToggleHide>=ECH.Data.EnemyShowTime)
					{
						ECH.EnterCover();
					}
				}

				//Can Attack
				if(ECH.Data.HasDoneInitialWeaponPullOut)
				{
					// Firing from the open needs at least 1 s out of cover and current sight.
					// IsWaitingOnWeaponCooldown is set before FireWeapon, and while it stays set
					// this pass starts no new shot.
					if(!ECH.Data.IsHiding && ECH.Data.TimeSinceEnemyToggleHide>=1.0f)
					{
						//The AI is not hiding, meaning he is out for enough time to start shooting at the player
						if(!ECH.Data.IsWaitingOnWeaponCooldown)
						{
							// An empty magazine starts a reload only when no reload is already
							// running.
							if(!ECH.Data.IsReloading && ECH.Data.AmmoRemaining>0)
							{
								if(ECH.Data.TimeSinceLineOfSightTarget<2)
								{
									ECH.Data.IsWaitingOnWeaponCooldown = true;
									ECH.FireWeapon(true);
								}
							}
							else if(!ECH.Data.IsReloading)
							{
								ECH.ReloadWeapon();
							}
						}
					}
					else
					{
						//The enemy is hiding, however if the AI is so close to the player that he does not have enough opportunity to attack
						//even though he has LOS, then we should let him shoot anyway

						if(ECH.Data.TimeSinceLineOfSightTarget<2 && !ECH.Data.IsWaitingOnWeaponCooldown)
						{
							if(!ECH.Data.IsReloading && ECH.Data.AmmoRemaining>0)
							{
								ECH.Data.IsWaitingOnWeaponCooldown = true;
								ECH.FireWeapon(true);
							}
							else if(!ECH.Data.IsReloading)
							{
								ECH.ReloadWeapon();
							}
						}
					}
				}
				else if(!ECH.Data.IsSwitchingWeapon)
				{
					// Until the first weapon draw is done, the enemy does nothing here but change
					// weapon, and only if no change is already running.
					ECH.ChangeWeapon();
				}
			}
		}
	}

	/// <summary>
	/// Current-wave ids without vehicles, as positions or as spawn-data indexes.
	/// </summary>
	public List<int> GetActiveAI(bool UseCurrentMissionEnemyIds = true)
	{
		return GetActiveAI(ActiveWaveId, false, UseCurrentMissionEnemyIds);
	}

	/// <summary>
	/// Walks every active enemy and keeps those in the ActiveWaveId wave that are alive and not
	/// hostages, including vehicles only when asked. Entry i of the mission's spawn data is read
	/// for the enemy at position i, so both lists must be in the same order. The result is empty
	/// when no enemies are active.
	/// </summary>
	public List<int> GetActiveAI(int WaveId, bool IncludeVehicles = false, bool UseCurrentMissionEnemyIds = true)
	{
		List<int> ActiveEnemyIds = new List<int>();
		List<MissionEnemySpawnData> CurrentMissionEnemySpawnData = new List<MissionEnemySpawnData>();

		switch(ActiveMissionType)
		{
			case MissionTypes.Shootout_NoHostages:
			case MissionTypes.Shootout_Hostages:
				CurrentMissionEnemySpawnData = MissionData[ActiveMissionId].EnemySpawnData;
				break;
			case MissionTypes.Escort_Car:
				CurrentMissionEnemySpawnData = EscortMissionData[ActiveMissionId].EnemySpawnData;
				break;
		}

		List<GameObject> curEnemies = EnemyCharacterManager.Instance.CurrentActiveEnemies;

		int CurrentMissionIdOffset = 0;

		if(curEnemies.Count>0)
		{
			for(int i=0; i<curEnemies.Count; i++)
			{
				// The offset advances with i on every pass, so the enemy read here is the one at
				// position i.
				EnemyCharacterHandler ECH = curEnemies[CurrentMissionIdOffset].GetComponent<EnemyCharacterHandler>();

				if(CurrentMissionEnemySpawnData[i].WaveId == ActiveWaveId &&
						ECH.Data.IsAlive && (IncludeVehicles || !ECH.Data.IsVehicle)
						&& !ECH.Data.IsHostage)
				{
					ActiveEnemyIds.Add(UseCurrentMissionEnemyIds ? CurrentMissionIdOffset : i);
				}

				CurrentMissionIdOffset++;
			}
		}

		return ActiveEnemyIds;
	}

	/// <summary>
	/// Counts every active non-vehicle, non-hostage, alive or dead and from any wave. It is called
	/// right after spawning, so the result is the mission total.
	/// </summary>
	public int GetTotalEnemies()
	{
		List<GameObject> curEnemies = EnemyCharacterManager.Instance.CurrentActiveEnemies;

		int TotalEnemies = 0;

		for(int i=0; i<curEnemies.Count; i++)
		{
			EnemyCharacterHandler ECH = curEnemies[i].GetComponent<EnemyCharacterHandler>();

			if(!ECH.Data.IsVehicle && !ECH.Data.IsHostage)
			{
				TotalEnemies++;
			}
		}

		return TotalEnemies;
	}

	/// <summary>
	/// Counts every active hostage, alive or dead; used right after spawning as the mission total.
	/// </summary>
	public int GetTotalHostages()
	{
		List<GameObject> curEnemies = EnemyCharacterManager.Instance.CurrentActiveEnemies;
		
		int TotalHostages = 0;
		
		for(int i=0; i<curEnemies.Count; i++)
		{
			EnemyCharacterHandler ECH = curEnemies[i].GetComponent<EnemyCharacterHandler>();
			
			if(ECH.Data.IsHostage)
			{
				TotalHostages++;
			}
		}
		
		return TotalHostages;
	}

	/// <summary>
	/// Moves each current-wave enemy, vehicles included, along its spawn curve until it arrives.
	/// After arriving, a non-vehicle keeps facing the player and either walks to its hide point or
	/// drifts around the curve's end.
	/// </summary>
	public void UpdateAIMovement(List<int> ActiveEnemyCurrentMissionIds, List<int> ActiveEnemySpawnDataIds)
	{
		if(!IsPlayerAtMissionLocation)
		{
			//Don't move AI if they haven't seen the location yet
			return;
		}

		// The two id lists are read at the same position, so they must be the same length and
		// order.
		for(int curActiveEnemyId=0; curActiveEnemyId<ActiveEnemyCurrentMissionIds.Count; curActiveEnemyId++)
		{
			//EnemyCharacterHandler 
			EnemyCharacterHandler ECH = EnemyCharacterManager.Instance.CurrentActiveEnemies[ActiveEnemyCurrentMissionIds[curActiveEnemyId]].GetComponent<EnemyCharacterHandler>();

			MissionEnemySpawnData CurSpawnData = new MissionEnemySpawnData();

			switch(ActiveMissionType)
			{
				case MissionTypes.Shootout_NoHostages:
				case MissionTypes.Shootout_Hostages:
					CurSpawnData = MissionData[ActiveMissionId].EnemySpawnData[ActiveEnemySpawnDataIds[curActiveEnemyId]];
					break;
				case MissionTypes.Escort_Car:
					CurSpawnData = EscortMissionData[ActiveMissionId].EnemySpawnData[ActiveEnemySpawnDataIds[curActiveEnemyId]];
					break;
			}

			if(!ECH.Data.IsHostage)
			{
				if(!ECH.Data.HasReachedDestination)
				{
					// A waiting enemy counts its delay down and stands still. One not flagged
					// WaitForSpawn stops waiting as soon as it has sight of its target.
					if(ECH.Data.RemainingDelay>0)
					{
						//Delay for next movement.
						ECH.Data.RemainingDelay-=Time.deltaTime;
						ECH.Data.IsMoving = false;

						if(!ECH.Data.WaitForSpawn && ECH.Data.TimeSinceLineOfSightTarget<2)
						{
							ECH.Data.RemainingDelay = 0;
						}
					}
					else
					{
						// The enemy object is enabled the first time its delay runs out, so an
						// enemy with a delay stays hidden until then.
						if(!ECH.Data.HasSpawned)
						{
							ECH.Data.HasSpawned = true;
							ECH.gameObject.SetActive(true);
						}

						// The curve length is measured once and cached; a value of zero or less
						// means it has not been measured yet.
						if(ECH.Data.BezierLength<=0)
						{
							ECH.Data.BezierLength = CurSpawnData.Bezier.GetLength(0,10);
						}

						if(ECH.Data.CurPercentFromDest<1)
						{
							// Progress is a 0..1 fraction along the curve, clamped so it lands
							// exactly on 1 at the end.
							ECH.Data.CurPercentFromDest = Mathf.Clamp01(ECH.Data.CurPercentFromDest + ((AISpeed*ECH.Data.SpeedMultiplier)/ECH.Data.BezierLength) * Time.deltaTime);
						}

						ECH.MoveRigidbody(CurSpawnData.Bezier.GetPoint(ECH.Data.CurPercentFromDest), CurSpawnData.Bezier.GetDirection(ECH.Data.CurPercentFromDest), false);

						// On arrival a non-vehicle turns once toward the player; afterwards the
						// branch below keeps it turned every tick.
						if(ECH.Data.CurPercentFromDest>=1.0f)
						{
							ECH.Data.HasReachedDestination = true;
							ECH.Data.IsMoving = false;

							//Idle turns towards player
							if(!ECH.Data.IsVehicle)
							{
								// The target is the camera on foot and the active vehicle's
								// container in a vehicle. Pitch and roll are zeroed so the enemy
								// only turns about the vertical axis.
								Vector3 DirectionOfPlayer;

								if(!GameManager.Instance.IsInVehicleMode)
								{
									DirectionOfPlayer = CameraManager.Instance.MainCamera.transform.position - ECH.transform.position;
								}
								else
								{
									DirectionOfPlayer = VehicleManager.Instance.GetActiveVehicle().Container.transform.position - ECH.transform.position;
								}

								Vector3 EulerAngles = Quaternion.LookRotation(DirectionOfPlayer).eulerAngles;
								EulerAngles.x = 0.0f;
								EulerAngles.z = 0.0f;
								ECH.MoveRigidbody(ECH.transform.position, Quaternion.Euler(EulerAngles), true);
							}
						}
						else
						{
							ECH.Data.IsMoving = true;
						}
					}
				}
				else
				{
					if(!ECH.Data.IsVehicle)
					{
						Vector3 DirectionOfPlayer;
						
						if(!GameManager.Instance.IsInVehicleMode)
						{
							DirectionOfPlayer = CameraManager.Instance.MainCamera.transform.position - ECH.transform.position;
						}
						else
						{
							DirectionOfPlayer = VehicleManager.Instance.GetActiveVehicle().Container.transform.position - ECH.transform.position;
						}
						
						Vector3 EulerAngles = Quaternion.LookRotation(DirectionOfPlayer).eulerAngles;
						EulerAngles.x = 0.0f;
						EulerAngles.z = 0.0f;
						ECH.MoveRigidbody(ECH.transform.position, Quaternion.Euler(EulerAngles), true);

						// Before the first weapon draw, an arrived enemy only turns and stays put.
						if(ECH.Data.HasDoneInitialWeaponPullOut)
						{
							if(ECH.Data.IsHiding)
							{
								if(CurSpawnData.HidePos!=null)
								{
									// The hide point counts as reached within 0.1 units. Without a
									// hide point, hiding is dropped here and the enemy goes back
									// to drifting.
									if(Vector3.Distance(ECH.transform.position, CurSpawnData.HidePos.position)>0.1f)
									{
										ECH.MoveTowardPosition(CurSpawnData.HidePos.position, 2);
										ECH.Data.IsMoving = true;
									}
									else
									{
										ECH.Data.IsMoving = false;
									}
								}
								else
								{
									ECH.Data.IsHiding = false;
								}
							}
							else
							{
								//Random movement around desired position
								Vector3 PreJobPos = CurSpawnData.Bezier.GetPoint(1.0f)+ECH.Data.CurrentRandomMoveAmount;

								// Idle drift: the enemy walks to the curve's end plus a random
								// offset. Within 0.2 units it picks a new offset of up to ±1.5 on
								// world x and ±0.5 on world z.
								if(Vector3.Distance(ECH.transform.position, PreJobPos)>0.2f)
								{
									ECH.MoveTowardPosition(PreJobPos, 2);
									ECH.Data.IsMoving = true;
								}
								else
								{
									ECH.Data.CurrentRandomMoveAmount = new Vector3(Random.Range(-1.5f,1.5f), 0, Random.Range(-0.5f,0.5f));
									ECH.Data.IsMoving = false;
								}
							}
						}
						else
						{
							ECH.Data.IsMoving = false;
						}
					}
				}
			}
		}
	}

	public bool HasLineOfSightWithPlayer(Vector3 Position)
	{
		RaycastHit RayCastHitData;
		return HasLineOfSightWithPlayer(Position, out RayCastHitData);
	}

	/// <summary>
	/// Casts up to 150 units from 1.5 units above the given point. On foot it aims at the camera;
	/// in a vehicle it aims one unit along the vehicle's up from its container. The result is true
	/// only when the first hit is tagged Player; HitData holds that hit even when the tag does not
	/// match.
	/// </summary>
	public bool HasLineOfSightWithPlayer(Vector3 Position, out RaycastHit HitData)
	{
		Position += Vector3.up*1.5f;

		Vector3 Direction;

		if(!GameManager.Instance.IsInVehicleMode)
		{
			Direction = CameraManager.Instance.MainCamera.transform.position - Position;
		}
		else
		{
			Transform VehicleContainer = VehicleManager.Instance.GetActiveVehicle().Container.transform;
			Direction = (VehicleContainer.position+VehicleContainer.up) - Position;
		}

		//Add a random unit offset so our aim is slightly loose to make it more rewarding to see an indicator or be close to killing when it hits you
		Direction+=Random.onUnitSphere;

		// Because a unit vector is added to a direction as long as the distance, the wobble
		// narrows with range: up to about 6 degrees at 10 units and about 0.6 at 100.
		return (Physics.Raycast(Position, Direction, out HitData, 150f, LineOfSightLayerMask) && HitData.collider.CompareTag("Player"));
	}

	public bool HasLineOfSightWithEscortedVehicle(Vector3 Position)
	{
		RaycastHit RayCastHitData;
		return HasLineOfSightWithEscortedVehicle(Position, out RayCastHitData);
	}

	/// <summary>
	/// Same test against the escorted car, one unit along its up, with a 100-unit range and the
	/// PlayerEasierFallOff tag.
	/// </summary>
	public bool HasLineOfSightWithEscortedVehicle(Vector3 Position, out RaycastHit HitData)
	{
		Position += Vector3.up*1.5f;

		Transform VehicleContainer = EscortMissionData[ActiveMissionId].SpawnedAIVehicle.transform;
		Vector3 Direction = (VehicleContainer.position+VehicleContainer.up) - Position;

		//Add a random unit offset so our aim is slightly loose to make it more rewarding to see an indicator or be close to killing when it hits you
		Direction+=Random.onUnitSphere;

		return (Physics.Raycast(Position, Direction, out HitData, 100f, LineOfSightLayerMask) && HitData.collider.CompareTag("PlayerEasierFallOff"));
	}
	#endregion

	#region InMissionPromptUI
	/// <summary>
	/// Checks only the list for the current input mode, so a card shown under the other mode reads
	/// as inactive.
	/// </summary>
	public bool IsTutorialActive(int Id)
	{
		if(InputManager.Instance.IsControllerActive)
		{
			return TutorialsController[Id].activeSelf;
		}
		else
		{
			return TutorialsTouch[Id].activeSelf;
		}
	}

	public void ShowTutorial(int Id)
	{
		if(InputManager.Instance.IsControllerActive)
		{
			TutorialsController[Id].SetActive(true);
		}
		else
		{
			TutorialsTouch[Id].SetActive(true);
		}
	}

	/// <summary>
	/// Clears both lists, so a card shown under either input mode is hidden.
	/// </summary>
	public void HideTutorials()
	{
		foreach(GameObject TutorialObject in TutorialsTouch)
		{
			TutorialObject.SetActive(false);
		}

		foreach(GameObject TutorialObject in TutorialsController)
		{
			TutorialObject.SetActive(false);
		}
	}

	/// <summary>
	/// The distance is full 3D, while the direction uses only x and z. The angle is atan2 of the z
	/// and x differences in degrees plus the camera's yaw minus 90, and callers write it into the
	/// arrow's local z rotation. A target along +x with a camera yaw of 90 gives 0.
	/// </summary>
	private void TargetCalculations(out float TargetDistance, out float TargetDirection, Vector3 TargetPos)
	{
		Transform PlayerTransform = !GameManager.Instance.IsInVehicleMode ? null : VehicleManager.Instance.GetActiveVehicle().Container.transform;
		Vector3 MyPosition = !GameManager.Instance.IsInVehicleMode ? PlayerHandler.Instance.GetPosition() : PlayerTransform.position;
		Vector2 MyDeltaPosition = new Vector2(TargetPos.x,TargetPos.z) - new Vector2(MyPosition.x, MyPosition.z);

		TargetDirection = (Mathf.Atan2(MyDeltaPosition.y, MyDeltaPosition.x)* Mathf.Rad2Deg) + (CameraManager.Instance.MainCamera.transform.localEulerAngles.y-90);
		TargetDistance = Vector3.Distance(MyPosition, TargetPos);
	}

	/// <summary>
	/// Withdraws an offer on screen without counting as a decline: JobState returns to idle and the
	/// prompt timer jumps to 70 s. Update then offers again as soon as the pause guard allows,
	/// unless TempUnhidePrompt restores this offer first.
	/// </summary>
	public void TempHidePrompt()
	{
		if(IsMissionPrompted)
		{
			IsMissionPrompted = false;
			
			MissionPromptContainer.SetActive(false);
			JobState = -1;

			HideTutorials();

			TimeSinceLastMissionPrompt = 70.0f;

			IsTempMissionPromptHidden = true;
		}
	}

	/// <summary>
	/// Restores the withdrawn offer as it was: the picked mission, type and id were not changed by
	/// hiding, so accepting still starts the same mission.
	/// </summary>
	public void TempUnhidePrompt()
	{
		if(IsTempMissionPromptHidden)
		{
			IsTempMissionPromptHidden = false;
			
			IsMissionPrompted = true;
			
			MissionPromptContainer.SetActive(true);
			JobState = 0;
		}
	}

	/// <summary>
	/// The pending flag keeps a second selection from starting while one is running.
	/// </summary>
	public void PromptMission()
	{
		if(!IsMissionPromptPending)
		{
			StartCoroutine(AsyncPromptMission());
		}
	}

	/// <summary>
	/// Chooses a MissionInfo entry by random trials, records it in the saved prompt history, then
	/// shows the offer over the next frames. While any mission type is unplayed, only missions of
	/// unplayed types are accepted. After that, a mission must not be marked in LevelsPrompted, and
	/// neither its type nor its index may be in the recent lists. ForceStarterMission pins the pick
	/// to index 2.
	/// </summary>
	public IEnumerator AsyncPromptMission()
	{

        // Exits before any flags are set, so IsMissionPrompted stays false and Update tries again
        // the next frame.
        if (VehicleManager.Instance.GetActiveVehicleSaveData().IsDestroyed || ScreenManager.Instance.IsWeaponSelectionActive)
		{
			yield break;
		}

		bool ValidMissionFound = false;

		List<bool> MissionTypesPlayed = SaveDataManager.Instance.PlayerAnalytics.MissionTypesPlayed;

		List<bool> LevelsPrompted = SaveDataManager.Instance.PlayerAnalytics.LevelsPrompted;
		List<int> LastLevelsPrompted = SaveDataManager.Instance.PlayerAnalytics.LastLevelsPrompted;
		List<int> LastMissionTypePrompted = SaveDataManager.Instance.PlayerAnalytics.LastMissionTypePrompted;

		bool HasPlayedAllLevels = true;

		int AvailableModes = 0;

		// Counts unprompted missions whose type is not in the recent-type list. If none remain,
		// every prompted mark is cleared and saved so the trials below can succeed; three
		// unprompted missions that all share a recent type count as zero and trigger the reset.
		for(int i=0; i<LevelsPrompted.Count; i++)
		{
			if(!LevelsPrompted[i])
			{
				HasPlayedAllLevels = false;
				bool UseLevel = true;

				for(int curMode=0; curMode<LastMissionTypePrompted.Count; curMode++)
				{
					// MissionInfo is read at each LevelsPrompted index, so it must be at least as
					// long as that saved list.
					if((int)MissionInfo[i].MissionType==LastMissionTypePrompted[curMode])
					{
						UseLevel = false;
						break;
					}
				}

				if(UseLevel)
				{
					AvailableModes++;
				}
			}
		}

		if(AvailableModes<=0)
		{
			HasPlayedAllLevels = true;
		}

		if(HasPlayedAllLevels)
		{
			for(int i=0; i<SaveDataManager.Instance.PlayerAnalytics.LevelsPrompted.Count; i++)
			{
				SaveDataManager.Instance.PlayerAnalytics.LevelsPrompted[i] = false;
			}
			LevelsPrompted = SaveDataManager.Instance.PlayerAnalytics.LevelsPrompted;

			SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
		}

		// Set before the first yield, while everything above ran in the same call as
		// StartCoroutine.
		IsMissionPromptPending = true;

		// Set now, before the search, so the prompt timer stops while trials run across frames.
		IsMissionPrompted = true;

		int TotalMissions = MissionInfo.Count;

		string MissionDescription = string.Empty;
		string MissionIcon = string.Empty;

		int Attempts = 0;
		// Each trial draws a random index; after 500 failed trials any random mission is taken.
		// The loop yields on trials 0, 20, 40 and so on, spreading the search over frames, so the
		// first trial is already followed by a one-frame pause.
		while(!ValidMissionFound)
		{
			if(Attempts>=500)
			{
				//Defaults
				LastPromptedMissionId = UnityEngine.Random.Range(0,TotalMissions);
				ActiveMissionType = MissionInfo[LastPromptedMissionId].MissionType;

				ValidMissionFound = true;
			}
			else
			{
				// In starter mode every trial takes index 2 and accepts it, so the loop ends on
				// the first trial.
				if(SaveDataManager.Instance.PlayerAnalytics.ForceStarterMission)
				{
					LastPromptedMissionId = 2;
				}
				else
				{
					LastPromptedMissionId = UnityEngine.Random.Range(0,TotalMissions);
				}
				ActiveMissionType = MissionInfo[LastPromptedMissionId].MissionType;

				bool HasPlayedAllMissionTypes = true;

				for (int iType = 0; iType < MissionTypesPlayed.Count; iType++)
				{
					if(!MissionTypesPlayed[iType])
					{
						HasPlayedAllMissionTypes = false;
						break;
					}
				}

				if(!SaveDataManager.Instance.PlayerAnalytics.ForceStarterMission)
				{
					if(!HasPlayedAllMissionTypes)
					{
						// MissionTypesPlayed is read at the enum value, so it needs an entry for
						// every MissionTypes member.
						if(!MissionTypesPlayed[(int)ActiveMissionType])
						{
							ValidMissionFound = true;
						}
						else
						{
							ValidMissionFound = false;
						}
					}
					else
					{
						// This branch applies only once every type has been played: the pick must
						// be unmarked and outside both recent lists.
						if(LevelsPrompted[LastPromptedMissionId])
						{
							ValidMissionFound = false;
						}
						else
						{
							bool InLastMissionPrompt = false;

							for(int i=0; i<LastMissionTypePrompted.Count; i++)
							{
								if(LastMissionTypePrompted[i]==(int)ActiveMissionType)
								{
									InLastMissionPrompt = true;
									break;
								}
							}

							if(!InLastMissionPrompt)
							{
								bool InLastLevelPrompt = false;

								for(int i=0; i<LastLevelsPrompted.Count; i++)
								{
									if(LastLevelsPrompted[i]==LastPromptedMissionId)
									{
										InLastLevelPrompt = true;
										break;
									}
								}
					
								if(!InLastLevelPrompt)
								{
									ValidMissionFound = true;
								}
								else
								{
									ValidMissionFound = false;
								}
							}
							else
							{
								ValidMissionFound = false;
							}
						}
					}
				}
				else
				{
					ValidMissionFound = true;
				}				

				if(Attempts%20 == 0)
				{
					yield return null;
				}
			}

			Attempts++;
		}

		// Literal backslash-n pairs in the description become real line breaks.
		MissionDescription = MissionInfo[LastPromptedMissionId].MissionDescription.Replace("\\n","\n");
		MissionIcon = MissionInfo[LastPromptedMissionId].MissionIcon;

		// The MissionId of the entry, not the pick index, becomes ActiveMissionId, so it indexes
		// the list for its own type.
		ActiveMissionId = MissionInfo[LastPromptedMissionId].MissionId;

		//Mission Prompt Was Valid!

		LevelsPrompted[LastPromptedMissionId] = true;
	
		// Both recent lists shift right by one and the new pick goes first, keeping their length:
		// [4,1,7] becomes [new,4,1]. Each saved list must hold at least one entry for the write at
		// index 0.
		for(int i=LastLevelsPrompted.Count-1; i>0; i--)
		{
			LastLevelsPrompted[i] = LastLevelsPrompted[i-1];
		}
		LastLevelsPrompted[0] = LastPromptedMissionId;
		
		for(int i=LastMissionTypePrompted.Count-1; i>0; i--)
		{
			LastMissionTypePrompted[i] = LastMissionTypePrompted[i-1];
		}
		LastMissionTypePrompted[0] = (int)ActiveMissionType;

		SaveDataManager.Instance.PlayerAnalytics.LastLevelsPrompted = LastLevelsPrompted;
		SaveDataManager.Instance.PlayerAnalytics.LastMissionTypePrompted = LastMissionTypePrompted;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

		yield return null;

		MissionPromptContainer.SetActive(true);

		yield return null;

		MissionPromptLabel.text = MissionDescription;
        MissionPromptIcon.spriteName = MissionIcon;
		
		if(SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial)
		{
			ShowTutorial(0);
		}

		int RandSoundGroup = Random.Range(0,2);
		int RandSound = 0;

        // JobState stays below 0 until here, so the idle branch keeps counting
        // TimeSinceLastMission during the search, while IsMissionPrompted holds the prompt timer.
        JobState = 0;
        ActiveWaveId = 0;

        if(RandSoundGroup==0)
		{
			RandSound = Random.Range(1,6);
			SoundManager.Instance.PlayOneShot("Radio_PromptJob_All_"+RandSound, VehicleManager.Instance.GetActiveVehicle().Container.transform, Vector3.zero);
		}
		else
		{
			switch(ActiveMissionType)
			{
				case MissionTypes.Shootout_NoHostages:
				case MissionTypes.Shootout_Hostages:
					RandSound = Random.Range(1,4);
					SoundManager.Instance.PlayOneShot("Radio_PromptJob_Shootout_"+RandSound, VehicleManager.Instance.GetActiveVehicle().Container.transform, Vector3.zero);
					break;
				case MissionTypes.CarChase_Bike:
				case MissionTypes.CarChase_Car:
					RandSound = Random.Range(1,4);
					SoundManager.Instance.PlayOneShot("Radio_PromptJob_Chase_"+RandSound, VehicleManager.Instance.GetActiveVehicle().Container.transform, Vector3.zero);
					break;
				default:
					RandSound = Random.Range(1,6);
					SoundManager.Instance.PlayOneShot("Radio_PromptJob_All_"+RandSound, VehicleManager.Instance.GetActiveVehicle().Container.transform, Vector3.zero);
					break;
			}
		}

		// Hides the arrow, brief and all three status panels while the offer is on screen.
		SetMissionUIActive(false);

		IsMissionPromptPending = false;

		yield break;
	}
	#endregion

	/// <summary>
	/// False while a spawn coroutine creates the mission. Each coroutine sets it before its first
	/// yield, so it is already false when AcceptMission returns, and Update skips all in-mission
	/// logic until it turns true.
	/// </summary>
	public bool IsMissionReady { get; set;  }
	#region PostMissionPromptProcess
	/// <summary>
	/// Starts the offered mission. It resets the per-mission counters, marks the type played in
	/// memory (saved by the next analytics save), spawns the mission's content, sets the time limit
	/// from the distance to the first target and starts the music. JobState becomes 1.
	/// </summary>
	public void AcceptMission()
	{
		MissionPromptContainer.SetActive(false);

		//Reset in case of ones in progress!
		IsMissionPrompted = false;

		WasLastMissionDenied = false;
		IsInMission = true;
		TimeSinceLastMissionPrompt = 0.0f;

		TimeInMission = 0.0f;

		ActiveWaveId = 0;
		TotalHostagesKilledInActiveMission = 0;
		TotalEnemiesKilledInActiveMission = 0;

		
		HideTutorials();

		// The starter decline count restarts whenever a mission is accepted in starter mode.
		if(SaveDataManager.Instance.PlayerAnalytics.ForceStarterMission)
		{
			StarterTrackingDeclinedMissions = 0;
		}

		int RandSound = Random.Range(0,2);

		LastPlayedMissionId = LastPromptedMissionId;

		JobState = 1;

		IsPlayerAtMissionLocation = false;

		switch(RandSound)
		{
			case 0:
				SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_AcceptJob1, VehicleManager.Instance.GetActiveVehicle().Container.transform.position, 1, 1, false);
				break;
            case 1:
				SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_AcceptJob2, VehicleManager.Instance.GetActiveVehicle().Container.transform.position, 1, 1, false);
				break;
		}
        ActiveWaveId = 0;
        float TargetDistance = 0.0f;
        Vector3 MissionArrowRotation = Vector3.zero;

        SaveDataManager.Instance.PlayerAnalytics.MissionTypesPlayed[(int)ActiveMissionType] = true;

		switch(ActiveMissionType)
		{
			case MissionTypes.CarChase_Bike:
			case MissionTypes.CarChase_Car:
				// The coroutine runs up to its first yield inside this call, so SpawnedAIVehicle
				// already exists when TargetCalculations reads it below.
				StartCoroutine(AsyncSpawnAIVehicle(ChaseMissionData[ActiveMissionId]));

				TrafficLaneManager.Instance.DespawnAllTraffic();

				int TrafficSpawnCount = 0;
				// Traffic is despawned and then refilled until the lane manager reports 50 AI
				// vehicles; the loop ends only when each spawn raises that count.
				while(TrafficLaneManager.Instance.TotalAIVehicles<50)
				{
					TrafficLaneManager.Instance.SpawnRandomTrafficVehicle();
					TrafficSpawnCount++;
				}

				TargetCalculations(out TargetDistance, out MissionArrowRotation.z, ChaseMissionData[ActiveMissionId].SpawnedAIVehicle.transform.position);

				// Lerp clamps its fraction: 1000 units away gives 60 + 140 × 0.5 = 130 s, and
				// anything past 2000 gives 200 s.
				MissionTotalTime = Mathf.Lerp(60, 200, TargetDistance/2000);

				SoundManager.Instance.FadeInAudio(SoundManager.SoundList.MissionMusic_Chase, 1.0f, 1.0f, true);
				break;
			case MissionTypes.Escort_Car:
				// The escorted car is created synchronously before its enemies, so the distance
				// below can read its position at once.
				SpawnEscortAI(EscortMissionData[ActiveMissionId]);

				StartCoroutine(AsyncSpawnEscortEnemies(EscortMissionData[ActiveMissionId]));

				// Escorts run with no traffic; Cleanup brings it back through GameManager.
				TrafficLaneManager.Instance.DespawnAllTraffic();
				
				TargetCalculations(out TargetDistance, out MissionArrowRotation.z, EscortMissionData[ActiveMissionId].SpawnedAIVehicle.transform.position);
				
				MissionTotalTime = Mathf.Lerp(60, 200, TargetDistance/2000);

				SoundManager.Instance.FadeInAudio(SoundManager.SoundList.MissionMusic_Escort, 1.0f, 1.0f, true);
				break;
			default:
				StartCoroutine(AsyncSpawnEnemies(MissionData[ActiveMissionId]));

				TargetCalculations(out TargetDistance, out MissionArrowRotation.z, MissionData[ActiveMissionId].WaveData[ActiveWaveId].GPSTransform.position);

				// 1000 units gives 30 + 90 × 0.5 = 75 s, tripled to 225 s in starter mode.
				MissionTotalTime = Mathf.Lerp(30, 120, TargetDistance/2000)
									*(!SaveDataManager.Instance.PlayerAnalytics.ForceStarterMission ? 1.0f : 3.0f);

				SoundManager.Instance.FadeInAudio(SoundManager.SoundList.MissionMusic_ShooterIntro, 1.0f, 1.0f, true);
				break;
		}

		MissionArrowTransform.localEulerAngles = MissionArrowRotation;
		// First readout before Update's per-frame refresh, which starts once the mission is ready.
		MissionDistanceLabel.text = TargetDistance<1000 ? TargetDistance.ToString("F1") : TargetDistance.ToString("F0");

		// Placeholder text until Update writes the stage messages, which it does only once
		// IsMissionReady is true.
		MissionBriefLabel.text = "正在接收任务详细信息。。";
		MissionBriefContainer.SetActive(true);
	}

	/// <summary>
	/// The car's animation component is fetched from the instance root, and the escort stages read
	/// its damage, destination and crash state.
	/// </summary>
	void SpawnEscortAI(EscortMissionEventData InMissionData)
	{
		InMissionData.SpawnedAIVehicle = GameObject.Instantiate(InMissionData.AIVehicleTemplate);
		InMissionData.CarAnimation = InMissionData.SpawnedAIVehicle.GetComponent<AICarAnimation>();
	}


	/// <summary>
	/// Creates one character per spawn entry and after each waits up to 50 frames while the enemy
	/// manager reports a spawn in progress. It then caches the totals, shows the timer and mission
	/// UI, and marks the mission ready.
	/// </summary>
	IEnumerator AsyncSpawnEscortEnemies(EscortMissionEventData InMissionData)
	{
		IsMissionReady = false;

		for (int curEnemy = 0; curEnemy < InMissionData.EnemySpawnData.Count; curEnemy++) {
			if (InMissionData.EnemySpawnData [curEnemy].IsVehicle) {
				EnemyCharacterManager.Instance.CreateVehicle (InMissionData.EnemySpawnData [curEnemy]);
			} else if (InMissionData.EnemySpawnData [curEnemy].IsHostage) {
				EnemyCharacterManager.Instance.CreateHostage (InMissionData.EnemySpawnData [curEnemy]);
			} else {
				// Escort tiers use completed minus failed jobs. A net of 10 gives a minimum of 1
				// and a maximum of 2.5, so the floor of a random value in that range is 1 or 2.
				// Both bounds clamp to 0..4, so a net of zero or less always gives tier 0.
				float CurMinModelTier = Mathf.Clamp(((float)(TotalJobsCompleted-TotalJobsFailed)/40f)*4, 0, 4);
				float CurMaxModelTier = Mathf.Clamp((float)(TotalJobsCompleted-TotalJobsFailed)/4, 0, 4);

				int RandomModelTier = Mathf.FloorToInt(Random.Range(CurMinModelTier, CurMaxModelTier));

				EnemyCharacterManager.Instance.CreateEnemy (InMissionData.EnemySpawnData [curEnemy], RandomModelTier, InMissionData.EnemySpawnData [curEnemy].EnemySeed, InMissionData.EnemySpawnData [curEnemy].EnemyHeadSeed);
			}

			int WaitFrames = 0;
			// The 50-frame cap stops a stuck spawn flag from holding up the mission.
			while(WaitFrames<50 && EnemyCharacterManager.Instance.IsEnemyBeingSpawned)
			{
				yield return null;
				WaitFrames++;
			}
		}

		// Counted after every spawn so the cached totals cover the whole mission.
		ActiveMissionCachedTotalHostages = GetTotalHostages();
		ActiveMissionCachedTotalEnemies = GetTotalEnemies();

		//Set GUI ready!
		SetMissionTimerUIActive(true);
		SetMissionUIActive(true);

		IsMissionReady = true;
		
		yield break;
	}

	/// <summary>
	/// Instantiates the suspect, fetches the bike or car animation component for the type, and one
	/// frame later shows the suspect panel and marks the mission ready.
	/// </summary>
	IEnumerator AsyncSpawnAIVehicle(ChaseMissionEventData InMissionData)
	{
		IsMissionReady = false;

		InMissionData.SpawnedAIVehicle = GameObject.Instantiate(InMissionData.AIVehicleTemplate);

		if(ActiveMissionType==MissionTypes.CarChase_Bike)
		{
			InMissionData.BikeAnimation = InMissionData.SpawnedAIVehicle.GetComponentInChildren<AIBikeAnimation>();
		}

		if(ActiveMissionType==MissionTypes.CarChase_Car)
		{
			InMissionData.CarAnimation = InMissionData.SpawnedAIVehicle.GetComponent<AICarAnimation>();
		}

		yield return null;

		//Set GUI ready!
		SetMissionSuspectStatus(true);
		SetMissionUIActive(true);
		IsMissionReady = true;
		yield break;
	}

	/// <summary>
	/// Same spawn sequence as the escort version, but tiers depend on completed jobs only.
	/// </summary>
	IEnumerator AsyncSpawnEnemies(MissionEventData InMissionData)
	{
		IsMissionReady = false;

		for (int curEnemy = 0; curEnemy < InMissionData.EnemySpawnData.Count; curEnemy++) {
			if (InMissionData.EnemySpawnData [curEnemy].IsVehicle) {
				EnemyCharacterManager.Instance.CreateVehicle (InMissionData.EnemySpawnData [curEnemy]);
			} else if (InMissionData.EnemySpawnData [curEnemy].IsHostage) {
				EnemyCharacterManager.Instance.CreateHostage (InMissionData.EnemySpawnData [curEnemy]);
			} else {
				// 20 completed jobs give a minimum of 2 and a maximum of 5 clamped to 4, so tiers
				// 2 to 4.
				float CurMinModelTier = Mathf.Clamp((TotalJobsCompleted/40f)*4, 0, 4);
				float CurMaxModelTier = Mathf.Clamp(TotalJobsCompleted/4f, 0, 4);

				int RandomModelTier = Mathf.FloorToInt(Random.Range(CurMinModelTier, CurMaxModelTier));

				EnemyCharacterManager.Instance.CreateEnemy (InMissionData.EnemySpawnData [curEnemy], RandomModelTier, InMissionData.EnemySpawnData [curEnemy].EnemySeed, InMissionData.EnemySpawnData [curEnemy].EnemyHeadSeed);
			}

			int WaitFrames = 0;
			while(WaitFrames<50 && EnemyCharacterManager.Instance.IsEnemyBeingSpawned)
			{
				yield return null;
				WaitFrames++;
			}
		}

		ActiveMissionCachedTotalHostages = GetTotalHostages();
		ActiveMissionCachedTotalEnemies = GetTotalEnemies();

		//Set GUI ready!
		SetMissionTimerUIActive(true);
		SetMissionUIActive(true);
		IsMissionReady = true;
		
		yield break;
	}

	/// <summary>
	/// Drops the offer: the job returns to -1 and the prompt timer to 0 with WasLastMissionDenied
	/// set, so the next offer comes after 70 s.
	/// </summary>
	public void DeclineMission()
	{
		MissionPromptContainer.SetActive(false);

		//Reset in case of ones in progress!
		IsMissionPrompted = false;

		HideTutorials ();

		if(SaveDataManager.Instance.PlayerAnalytics.ForceStarterMission)
		{
			StarterTrackingDeclinedMissions++;
		}

		JobState = -1;

		WasLastMissionDenied = true;

		IsInMission = false;
		TimeSinceLastMissionPrompt = 0.0f;

        SetMissionUIActive (false);
	}

	
	/// <summary>
	/// Only OutOfTime and EscortTargetDestroyed make MissionFailed call Cleanup, and only
	/// PlayerKilled ends starter mode.
	/// </summary>
	public enum FailReason
	{
		QuitToMenu = 0,
		QuitToVehicleSelect = 1,
		VehicleDestroyed = 2,
		PlayerKilled = 3,
		OutOfTime = 4,
		RespawnedVehicle = 5,
		EscortTargetDestroyed = 6
	}

	/// <summary>
	/// Enters the end stage and records the failure; JobState becomes 7 last. Silent skips only the
	/// sound and the message, while the counters and saves still run.
	/// </summary>
	public void MissionFailed(FailReason Reason, bool Silent = false)
	{
		IsInMissionEndStage = true;

		if(!Silent)
		{
			SoundManager.Instance.PlaySound(SoundManager.SoundList.ErrorSelect, 1, 1, false);
		}

		string ReasonString = string.Empty;

		switch(Reason)
		{
			case FailReason.QuitToMenu:
				ReasonString = "Quit to menu";
				break;
			case FailReason.QuitToVehicleSelect:
				ReasonString = "Quit to vehicle selection";
				break;
			case FailReason.VehicleDestroyed:
				ReasonString = "You died! (Vehicle destroyed)";
				break;
			case FailReason.PlayerKilled:
				ReasonString = "You died!";
				break;
			case FailReason.OutOfTime:
				ReasonString = "Ran out of time to reach destination";
				break;
			case FailReason.RespawnedVehicle:
				ReasonString = "Player respawned vehicle";
				break;
			case FailReason.EscortTargetDestroyed:
				ReasonString = "Escorted vehicle was destroyed!";
				break;
		}

		if(!Silent)
		{
			IngameMessageManager.Instance.ShowMessage("任务失败了！\n"+ReasonString, 5, 1, false);
		}

		// A streak of two or more turns the initial tutorial back on. The streak itself is only a
		// field and is not written to save data here.
		MissionFailsInRow++;
		if(MissionFailsInRow>=2)
		{
			SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial = true;
			SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
		}

		TotalJobsFailed++;
		SaveDataManager.Instance.PlayerAnalytics.TotalJobsFailed = TotalJobsFailed;
		
		// Dying ends starter mode; other reasons leave it on.
		if(Reason==FailReason.PlayerKilled)
		{
			if(SaveDataManager.Instance.PlayerAnalytics.ForceStarterMission)
			{
				SaveDataManager.Instance.PlayerAnalytics.ForceStarterMission = false;
			}
		}
		else if(Reason==FailReason.EscortTargetDestroyed || Reason==FailReason.OutOfTime)
		{
			OnMissionEndButtonPress();
		}

		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
		JobState = 7;
	}


	/// <summary>
	/// Enters the end stage, pays a reward that depends on the type, shows a popup whose button
	/// runs Cleanup, saves the counters, and sets JobState to 6 last.
	/// </summary>
	public void MissionComplete()
	{
        IsInMissionEndStage = true;
        SoundManager.Instance.PlaySound(SoundManager.SoundList.HighSelect, 1, 1, false);


		MissionFailsInRow = 0;

		TotalJobsCompleted++;

		float TotalMissionReward;

		switch (ActiveMissionType) {
			case MissionTypes.Shootout_NoHostages:
			case MissionTypes.Shootout_Hostages:
				// The time bonus runs from 2000 at zero time down to 1000 at CompletionBonusTime
				// and stays there, since Lerp clamps. Then +5% per completed job, counting this
				// one: half the bonus time with 9 earlier jobs gives 1500 × 1.5 = 2250.
				TotalMissionReward = Mathf.Lerp (2000, 1000, TimeInMission / MissionData [ActiveMissionId].CompletionBonusTime);
				TotalMissionReward *= 1.0f + (TotalJobsCompleted*0.05f);

				float HostageDeductionReward = TotalMissionReward;

				if (ActiveMissionCachedTotalHostages > 0) {
					// The hostage penalty goes up to half. Killing 1 of 4 multiplies by 0.875, so
					// 2250 becomes 1968.75, and HostageDeductionReward ends up as the 281.25
					// removed.
					TotalMissionReward *= 1.0f - (((float)TotalHostagesKilledInActiveMission / (float)ActiveMissionCachedTotalHostages) * 0.5f);

					HostageDeductionReward -= TotalMissionReward;
				}

				PlayerManager.Instance.AdjustPlayerCash (Mathf.RoundToInt (TotalMissionReward));

				// Four messages: no hostages, none killed, all killed, and some killed.
				if (ActiveMissionCachedTotalHostages <= 0) {

					MessagePopupManager.Instance.ShowMessage ("任务完成！", "干得好！你赚了 [b]" + Mathf.RoundToInt (TotalMissionReward) + " 更多[/b] 作为奖励！", OnMissionEndButtonPress, 0.5f);
				} else if (TotalHostagesKilledInActiveMission <= 0) {
					MessagePopupManager.Instance.ShowMessage ("任务完成！", "你赚了 [b]" + Mathf.RoundToInt (TotalMissionReward) + " 更多[/b] 和 " + (ActiveMissionCachedTotalHostages != 1 ? "全部 " + ActiveMissionCachedTotalHostages + " 人质也成功获救！" : "人质也成功获救了！"), OnMissionEndButtonPress, 0.5f);
				} else if (TotalHostagesKilledInActiveMission >= ActiveMissionCachedTotalHostages) {
					MessagePopupManager.Instance.ShowMessage ("任务完成！", "你伤害了 " + (ActiveMissionCachedTotalHostages <= 1 ? "人质" : "全部 " + ActiveMissionCachedTotalHostages + " 人质") + "! 你的收入被削减了 [FF5500]" + Mathf.RoundToInt (HostageDeductionReward) + "[-]. 你赚了 [b]" + Mathf.RoundToInt (TotalMissionReward) + " 更多[/b] 作为完成工作的奖励！", OnMissionEndButtonPress, 0.5f);
				} else {
					MessagePopupManager.Instance.ShowMessage ("任务完成！", "你只是设法营救了我" + (ActiveMissionCachedTotalHostages - TotalHostagesKilledInActiveMission) + " 人质离开 " + ActiveMissionCachedTotalHostages + " 你的收入也被削减了 [FF5500]" + Mathf.RoundToInt (HostageDeductionReward) + "[-]. 你赚了 [b]" + Mathf.RoundToInt (TotalMissionReward) + " 更多[/b] 作为完成工作的奖励！", OnMissionEndButtonPress, 0.5f);
				}
				break;
			case MissionTypes.CarChase_Bike:
				TotalMissionReward = Mathf.Lerp (2000, 1000, TimeInMission / ChaseMissionData [ActiveMissionId].CompletionBonusTime);
				TotalMissionReward *= 1.0f + (TotalJobsCompleted*0.05f);
				// The bike reward is halved unless the suspect was caught in state 3.
				TotalMissionReward *= JobState != (int)JobStates.JobState_Active_AttackStarted_PlayerIsOffBike ? 0.5f : 1.0f;

				PlayerManager.Instance.AdjustPlayerCash (Mathf.RoundToInt (TotalMissionReward));

				if(JobState==(int)JobStates.JobState_Active_AttackStarted_PlayerIsOffBike)
				{
					MessagePopupManager.Instance.ShowMessage ("任务完成！", "干得好！你逮捕了那个危险的司机并赢得了 [b]" + Mathf.RoundToInt (TotalMissionReward) + " 更多[/b] 作为奖励!", OnMissionEndButtonPress, 0.5f);
				}
				else
				{
					MessagePopupManager.Instance.ShowMessage ("任务完成!", "骑手被拦住了。。但是你也伤害了他们！你的收入被削减了 [FF5500]" + Mathf.RoundToInt (TotalMissionReward) + "[-] 所以你赚了 [b]" + Mathf.RoundToInt (TotalMissionReward) + " 更多[/b]. 下次用你的手铐!", OnMissionEndButtonPress, 0.5f);
				}
				break;
			case MissionTypes.CarChase_Car:
				TotalMissionReward = Mathf.Lerp (2000, 1000, TimeInMission / ChaseMissionData [ActiveMissionId].CompletionBonusTime);
				TotalMissionReward *= 1.0f + (TotalJobsCompleted*0.05f);
				
				PlayerManager.Instance.AdjustPlayerCash (Mathf.RoundToInt (TotalMissionReward));
				
				MessagePopupManager.Instance.ShowMessage ("任务完成！", "干得好！你拦住了那个危险的司机，赢得了胜利 [b]" + Mathf.RoundToInt (TotalMissionReward) + " 更多[/b] 作为奖励！", OnMissionEndButtonPress, 0.5f);
				break;
			case MissionTypes.Escort_Car:
				// The escort reward depends on damage to the escorted car instead of time: 0
				// damage pays 2000, 1000 or more pays 1000, and 250 pays 1750 before the job
				// multiplier.
				TotalMissionReward = Mathf.Lerp (2000, 1000, Mathf.Clamp01(EscortMissionData[ActiveMissionId].CarAnimation.AgentScript.DamageAmount/1000f));
				TotalMissionReward *= 1.0f + (TotalJobsCompleted*0.05f);
				
				PlayerManager.Instance.AdjustPlayerCash (Mathf.RoundToInt (TotalMissionReward));

				
				MessagePopupManager.Instance.ShowMessage ("任务完成！", "干得好！您成功护送车辆安全到达目的地 [b]" + Mathf.RoundToInt (TotalMissionReward) + " 更多[/b] 作为奖励！", OnMissionEndButtonPress, 0.5f);
				break;
		}

		// Writes the incremented count back before the single save below.
		SaveDataManager.Instance.PlayerAnalytics.TotalJobsCompleted = TotalJobsCompleted;
		// Refreshes the jobs-done labels with the count just stored.
		PlayerManager.Instance.UpdateJobsCompletedLabels();

		// Any completion ends starter mode.
		if(SaveDataManager.Instance.PlayerAnalytics.ForceStarterMission)
		{
			SaveDataManager.Instance.PlayerAnalytics.ForceStarterMission = false;
		}
		
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
		
		// Set last, so Update's end-state handling starts on its next frame.
		JobState = 6;
	}

	/// <summary>
	/// Passed to popups as their button callback, and called by MissionFailed for the reasons that
	/// end at once.
	/// </summary>
	public void OnMissionEndButtonPress()
	{
		Cleanup();
	}

	/// <summary>
	/// Returns to free roam. It clears the mission flags, hides the UI, removes all enemies, fades
	/// every mission track and destroys every spawned chase and escort vehicle, not just the active
	/// one's, then restores traffic. JobState is left alone, so Update still processes an end
	/// state.
	/// </summary>
	public void Cleanup()
	{
		IsInMission = false;
		IsInMissionEndStage = false;

		IsMissionPrompted = false;
		IsMissionReady = false;

		SetMissionUIActive(false);

		EnemyCharacterManager.Instance.RemoveAllEnemies();

		SoundManager.Instance.FadeOutAudio(SoundManager.SoundList.MissionMusic_ShooterIntro, false);
		SoundManager.Instance.FadeOutAudio(SoundManager.SoundList.MissionMusic_ShooterMain, false);
		SoundManager.Instance.FadeOutAudio(SoundManager.SoundList.MissionMusic_Chase, false);
		SoundManager.Instance.FadeOutAudio(SoundManager.SoundList.MissionMusic_Escort, false);

		// Spawned references are only destroyed, not set to null here; the null checks rely on
		// Unity treating destroyed objects as null.
		for(int i=0; i<ChaseMissionData.Count; i++)
		{
			if(ChaseMissionData[i].SpawnedAIVehicle!=null)
			{
				DestroyWrapper.DestroyObj(ChaseMissionData[i].SpawnedAIVehicle);
			}

			if(ChaseMissionData[i].BikeAnimation!=null)
			{
				DestroyWrapper.DestroyObj(ChaseMissionData[i].BikeAnimation.gameObject);
			}
		}

		for(int i=0; i<EscortMissionData.Count; i++)
		{
			if(EscortMissionData[i].SpawnedAIVehicle!=null)
			{
				DestroyWrapper.DestroyObj(EscortMissionData[i].SpawnedAIVehicle);
			}
		}

		// Brings traffic back after chases and escorts despawned it.
		GameManager.Instance.SpawnAITraffic();

		HideTutorials();
	}
	#endregion

	#region GUI
	/// <summary>
	/// Turning on shows only the arrow and brief; turning off also hides the timer, stats and
	/// suspect panels.
	/// </summary>
	private void SetMissionUIActive(bool WantActive)
	{
		MissionArrowContainer.SetActive(WantActive);
		MissionBriefContainer.SetActive(WantActive);

		if(!WantActive)
		{
			SetMissionTimerUIActive(WantActive);
			SetMissionRemainingStatsUIActive(WantActive);
			SetMissionSuspectStatus(WantActive);
		}
	}

	/// <summary>
	/// Showing the timer hides the stats and suspect panels; hiding it touches nothing else.
	/// </summary>
	public void SetMissionTimerUIActive(bool WantActive)
	{
		MissionTimeContainer.SetActive(WantActive);
		
		if(WantActive)
		{
			MissionRemainingStats.SetActive(false);
			MissionSuspectStatusContainer.SetActive(false);
		}
	}
	
	public void SetMissionRemainingStatsUIActive(bool WantActive)
	{
		MissionRemainingStats.SetActive(WantActive);
		
		if(WantActive)
		{
			MissionTimeContainer.SetActive(false);
			MissionSuspectStatusContainer.SetActive(false);
		}
	}

	public void SetMissionSuspectStatus(bool WantActive)
	{
		MissionSuspectStatusContainer.SetActive(WantActive);
		
		if(WantActive)
		{
			MissionTimeContainer.SetActive(false);
			MissionRemainingStats.SetActive(false);
		}
	}
	#endregion

	#region Helpers
	/// <summary>
	/// Formats seconds as mm:ss with both parts padded to two digits and minutes not capped: 125.7
	/// s gives 02:05 and 3700 s gives 61:40.
	/// </summary>
	private string FormatTime(float InTime)
	{
		string ResultMins = Mathf.FloorToInt(InTime/60).ToString();
		string ResultSecs = Mathf.FloorToInt(InTime % 60).ToString();

		while(ResultMins.Length<2)
		{
			ResultMins = "0"+ResultMins;
		}

		while(ResultSecs.Length<2)
		{
			ResultSecs = "0"+ResultSecs;
		}

		return ResultMins + ":" + ResultSecs;
	}
	#endregion
}
