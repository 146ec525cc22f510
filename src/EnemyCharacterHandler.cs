/*
 * Drives one enemy or hostage character. It assembles the character's look from part lists, moves
 * and turns its rigidbody, plays layered animator clips, and resolves its gunfire against the
 * player, the player's vehicle or an escorted vehicle. Update counts the weapon cooldown and picks
 * walk or run clips from the rigidbody's local velocity. Every clip request goes through
 * SetAnimation, which keeps a clip id, tag and cross-fade flag per layer and starts coroutines
 * that pass each finished clip to OnAnimationComplete; those callbacks end reloads, shots and
 * weapon switches. HitEnemy, collisions with the Player layer and KillEnemy share Data.IsAlive and
 * Data.IsRagdolled so cash and mission callbacks happen once before the body goes limp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class EnemyCharacterHandler : MonoBehaviour
{
	/// <summary>
	/// CurrentLowerState and CurrentUpperState each hold one of these. Update sets the lower state
	/// to Walking or Running, and the weapon methods and animation callbacks set the upper state.
	/// </summary>
	public enum AIStates
	{
		Running,
		Walking,
		Idle,
		Shooting,
		Reloading,
		SwitchingWeapon
	}

	/// <summary>
	/// Lower and Upper are cast to ints and used as animator layer indexes 0 and 1. All plays the
	/// clip on both layers, and AllOverride first wipes both layers' tracking so the clip replaces
	/// whatever was playing.
	/// </summary>
	public enum BodySection
	{
		Lower,
		Upper,
		All,
		AllOverride
	}

	public enum Gender
	{
		Male,
		Female
	}

	/// <summary>
	/// SetWeapon copies one of the two flashes into Data.WeaponMuzzleFlash, but tracers and
	/// line-of-sight rays always start from NormalMuzzleFlash's position.
	/// </summary>
	public MuzzleFlash NormalMuzzleFlash;

	public MuzzleFlash MiniMuzzleFlash;

	private Rigidbody SelfRigidbody;

	private Animator SelfAnimator;

	public EnemyCharacterHandler.AIStates CurrentLowerState;

	public EnemyCharacterHandler.AIStates CurrentUpperState;

	private GameObject ActiveWeapon;

	public AnimationClip[] CachedAnimatorClips;

	private float SpawnYPos;

	public TextMesh DebugTierText;

	private float TimeSinceWalkieTalkie;

	private float TimeSinceDeath;

	/// <summary>
	/// Counts shots in a row that did not land. Each miss adds 2 units to the shooting range used
	/// by ShootAtPlayer and ShootAtEscortedVehicle, so hits get likelier until one lands and resets
	/// it to 0.
	/// </summary>
	private int MissedShotsCombo;

	private float TimeSinceLastStep;

	/// <summary>
	/// Limb bodies are kept kinematic while the animator drives the skeleton, and SetRagdollMode
	/// releases them together.
	/// </summary>
	public Rigidbody[] RagdollRigidbodies;

	public string EnemyRagdollLayer;

	public string EnemyLayer;

	/// <summary>
	/// Set the first frame a spawned hostage is alive, and nothing here clears it, so each hostage
	/// shouts at most once.
	/// </summary>
	private bool HasShoutedForHelp;

	public EnemyCharacterHandler.Gender CharacterGender;

	public EnemyHandlerParts PartList = new EnemyHandlerParts();

	public EnemyData Data = new EnemyData();

	public List<GameObject> FilledHPBars = new List<GameObject>();

	public List<GameObject> EmptyHPBars = new List<GameObject>();

	/// <summary>
	/// The three arrays are indexed by layer, 0 for lower and 1 for upper. An id of -1 and an empty
	/// tag mean nothing is tracked on that layer.
	/// </summary>
	public bool[] IsAnimationPlaying = new bool[2];

	public int[] AnimationIdPlaying = new int[2];

	public string[] AnimationTagPlaying = new string[2];

	/// <summary>
	/// True while WaitForCrossFade runs on a layer. While it is set, new clips for that layer are
	/// dropped, and an AllOverride request clears it, which makes the running fade stop.
	/// </summary>
	public bool[] IsLayerCrossFading = new bool[3];

	/// <summary>
	/// Switches between animated and physics-driven bodies. With ragdoll on, the root rigidbody
	/// falls under gravity, the animator stops, the limb rigidbodies become dynamic and the object
	/// moves to EnemyRagdollLayer. Turning ragdoll off reverses each step and restores EnemyLayer.
	/// </summary>
	public void SetRagdollMode(bool WantRagdoll)
	{
		Data.IsRagdolled = WantRagdoll;

		if (SelfRigidbody != null)
		{
			SelfRigidbody.useGravity = WantRagdoll;

			SelfRigidbody.isKinematic = !WantRagdoll;
		}

		if (SelfAnimator != null)
		{
			SelfAnimator.enabled = !WantRagdoll;
		}

		foreach (Rigidbody RagdollRigidbody in RagdollRigidbodies)
		{
			RagdollRigidbody.isKinematic = !WantRagdoll;
		}

		// Uses NGUI's layer helper. OnCollision reads the layer change together with
		// Data.IsRagdolled.
		NGUITools.SetLayer(gameObject, !WantRagdoll ? LayerMask.NameToLayer(EnemyLayer) : LayerMask.NameToLayer(EnemyRagdollLayer));
	}

	private void Awake()
	{
		SelfRigidbody = GetComponent<Rigidbody>();

		SelfAnimator = GetComponent<Animator>();

		// Starts every character animated with frozen limbs. This runs after the component lookups
		// so both null checks in SetRagdollMode see the real components.
		SetRagdollMode(false);

		Data.CanMove = true;
	}

	private void Start()
	{
		// Clip ids used by SetAnimation are indexes into this array. Vehicles and objects without
		// an animator keep whatever array the inspector assigned.
		if (SelfAnimator != null && !Data.IsVehicle)
		{
			CachedAnimatorClips = SelfAnimator.runtimeAnimatorController.animationClips;
		}
	}

	/// <summary>
	/// Destroys every part whose name differs from OtherPart's, so a prefab passed in keeps the
	/// same-named child in this list. A null OtherPart destroys the whole list. Object.Destroy runs
	/// at the end of the frame, so the kept and the destroyed entries are both still in the list
	/// afterwards.
	/// </summary>
	public void DestroyOthers(List<GameObject> Parts, GameObject OtherPart)
	{
		for (int i = 0; i < Parts.Count; i++)
		{
			if (OtherPart == null || Parts[i].name != OtherPart.name)
			{
				UnityEngine.Object.Destroy(Parts[i]);
			}
		}
	}

	/// <summary>
	/// Returns the first entry named like OtherPart, or null when none matches. OtherPart must not
	/// be null because its name is read.
	/// </summary>
	public GameObject GetLocalPart(List<GameObject> Parts, GameObject OtherPart)
	{
		for (int i = 0; i < Parts.Count; i++)
		{
			if (Parts[i].name == OtherPart.name)
			{
				return Parts[i];
			}
		}
		return null;
	}

	/// <summary>
	/// InPart must not be null. A part named exactly "Pistol" switches to the mini muzzle flash and
	/// to the pistol firing clips in FireWeapon.
	/// </summary>
	public void SetWeapon(GameObject InPart, Material InMat = null)
	{
		Data.IsUsingPistol = (InPart.name == "Pistol");
		DestroyOthers(PartList.Weapon, InPart);
		Data.WeaponMuzzleFlash = ((!Data.IsUsingPistol) ? NormalMuzzleFlash : MiniMuzzleFlash);
		ActiveWeapon = GetLocalPart(PartList.Weapon, InPart);
		// The weapon stays hidden until the change_weapon clip finishes and OnAnimationComplete
		// calls OnChangeWeaponNewWeaponGrab.
		ActiveWeapon.SetActive(false);
	}

	/// <summary>
	/// Keeps only the ammo part named like InPart. The material is set on InPart's own renderer,
	/// not on the list entry found by name, and only when both InPart and InMat are given.
	/// </summary>
	public void SetAmmo(GameObject InPart, Material InMat = null)
	{
		DestroyOthers(PartList.Ammo, InPart);
		if (InPart != null && InMat != null)
		{
			Renderer PartRenderer = InPart.GetComponent<Renderer>();
			if (PartRenderer != null)
			{
				PartRenderer.material = InMat;
			}
		}
	}

	/// <summary>
	/// Same pattern as SetAmmo, applied to PartList.Body.
	/// </summary>
	public void SetBody(GameObject InPart, Material InMat = null)
	{
		DestroyOthers(PartList.Body, InPart);
		if (InPart != null && InMat != null)
		{
			Renderer PartRenderer = InPart.GetComponent<Renderer>();
			if (PartRenderer != null)
			{
				PartRenderer.material = InMat;
			}
		}
	}

	/// <summary>
	/// Same pattern as SetAmmo, applied to PartList.Hand.
	/// </summary>
	public void SetHand(GameObject InPart, Material InMat = null)
	{
		DestroyOthers(PartList.Hand, InPart);
		if (InPart != null && InMat != null)
		{
			Renderer PartRenderer = InPart.GetComponent<Renderer>();
			if (PartRenderer != null)
			{
				PartRenderer.material = InMat;
			}
		}
	}

	/// <summary>
	/// Same pattern as SetAmmo, applied to PartList.Head.
	/// </summary>
	public void SetHead(GameObject InPart, Material InMat = null)
	{
		DestroyOthers(PartList.Head, InPart);
		if (InPart != null && InMat != null)
		{
			Renderer PartRenderer = InPart.GetComponent<Renderer>();
			if (PartRenderer != null)
			{
				PartRenderer.material = InMat;
			}
		}
	}

	/// <summary>
	/// Same pattern as SetAmmo, applied to PartList.Pants.
	/// </summary>
	public void SetPant(GameObject InPart, Material InMat = null)
	{
		DestroyOthers(PartList.Pants, InPart);
		if (InPart != null && InMat != null)
		{
			Renderer PartRenderer = InPart.GetComponent<Renderer>();
			if (PartRenderer != null)
			{
				PartRenderer.material = InMat;
			}
		}
	}

	/// <summary>
	/// Same pattern as SetAmmo, applied to PartList.Shoes.
	/// </summary>
	public void SetShoe(GameObject InPart, Material InMat = null)
	{
		DestroyOthers(PartList.Shoes, InPart);
		if (InPart != null && InMat != null)
		{
			Renderer PartRenderer = InPart.GetComponent<Renderer>();
			if (PartRenderer != null)
			{
				PartRenderer.material = InMat;
			}
		}
	}

	/// <summary>
	/// Writes the current pose back through SetPosition. LeaveCover calls it after standing up.
	/// </summary>
	public void UpdatePosition()
	{
		SetPosition(base.transform.position, base.transform.rotation);
	}

	public void SetSpawnPositions(Vector3 Position, Quaternion Rotation)
	{
		base.transform.position = Position;

		base.transform.rotation = Rotation;
	}

	public void SetPosition(Vector3 Position, Quaternion Rotation)
	{
		base.transform.position = Position;

		base.transform.rotation = Rotation;
	}

	/// <summary>
	/// Moves one frame's step toward the target and turns to face the current enemy of this
	/// character. The step is Speed times deltaTime, halved when crouched, and scaled down within 1
	/// unit of the target so the body eases in rather than overshooting.
	/// </summary>
	public void MoveTowardPosition(Vector3 TargetPosition, float Speed = 3f)
	{
		if (!Data.CanMove)
		{
			return;
		}

		// Example: 0.4 units from the target gives 0.4, so the step is 40% of full speed; 1 unit
		// or more gives 1.
		float PosLerp = Mathf.Clamp01(Vector3.Distance(TargetPosition, base.transform.position) / 1f);

		// Height is snapped to the target first, so the physics move only closes the horizontal
		// gap.
		SelfRigidbody.transform.position = new Vector3(base.transform.position.x, TargetPosition.y, base.transform.position.z);

		SelfRigidbody.MovePosition(Vector3.MoveTowards(base.transform.position, TargetPosition, (Time.deltaTime * Speed) * ((!Data.IsCrouched) ? 1f : 0.5f) * PosLerp));

		Vector3 directionVector = Vector3.zero;

		// Outside escort missions, or once escort enemies are angry, the character faces the
		// player or the player's active vehicle. Otherwise it faces the escorted AI vehicle of the
		// active mission.
		PoliceMissionManager.MissionTypes ActiveMissionType = PoliceMissionManager.Instance.ActiveMissionType;

		if (ActiveMissionType != PoliceMissionManager.MissionTypes.Escort_Car)
		{
			directionVector = ((!GameManager.Instance.IsInVehicleMode) ? PlayerHandler.Instance.GetPosition() : VehicleManager.Instance.GetActiveVehicle().Container.transform.position) - base.transform.position;
		}
		else if (PoliceMissionManager.Instance.IsEscortEnemiesAngryAtPlayer)
		{
			directionVector = ((!GameManager.Instance.IsInVehicleMode) ? PlayerHandler.Instance.GetPosition() : VehicleManager.Instance.GetActiveVehicle().Container.transform.position) - base.transform.position;
		}
		else
		{
			directionVector = PoliceMissionManager.Instance.EscortMissionData[PoliceMissionManager.Instance.ActiveMissionId].SpawnedAIVehicle.transform.position - base.transform.position;
		}

		// Pitch and roll are zeroed so the body only yaws and stays upright even when the target
		// is higher or lower.
		Vector3 targetRotation = Quaternion.LookRotation(directionVector).eulerAngles;

		targetRotation.x = 0f;

		targetRotation.z = 0f;

		SelfRigidbody.MoveRotation(Quaternion.Euler(targetRotation));
	}

	/// <summary>
	/// Does nothing while Data.CanMove is false. With UseLerp the height is snapped to Position and
	/// the horizontal gap closes by 10 times deltaTime per frame, for example 20% of the remaining
	/// distance at 0.02 s per frame; without it the body jumps straight to Position.
	/// </summary>
	public void MoveRigidbody(Vector3 Position, Quaternion Rotation, bool UseLerp = true)
	{
		if (!Data.CanMove)
		{
			return;
		}

		if (UseLerp)
		{
			SelfRigidbody.transform.position = new Vector3(base.transform.position.x, Position.y, base.transform.position.z);

			SelfRigidbody.MovePosition(Vector3.Lerp(base.transform.position, Position, Time.deltaTime * 10f));
		}
		else
		{
			SelfRigidbody.MovePosition(Position);
		}

		SelfRigidbody.MoveRotation(Rotation);
	}

	/// <summary>
	/// Returns true only when this call leaves the character arrested or dead, and returns false
	/// for characters already dead. Any call, even a failed arrest, makes escort enemies hostile to
	/// the player.
	/// </summary>
	public bool HitEnemy(int Damage = 1, GameObject PartHit = null)
	{
		if (!Data.IsAlive)
		{
			return false;
		}

		PoliceMissionManager.Instance.IsEscortEnemiesAngryAtPlayer = true;

		// Zero damage is an arrest attempt rather than a shot. It succeeds only at 3 health or
		// less, ending life with the sit_down clip, 100 cash and a mission kill; otherwise a
		// warning message is shown and nothing else changes.
		if (Damage == 0)
		{
			if (Data.RemainingHealth <= 3)
			{
				Data.IsAlive = false;

				SetAnimation("sit_down", 1f, EnemyCharacterHandler.BodySection.AllOverride);

				PlayerManager.Instance.AdjustPlayerCash(100);

				PoliceMissionManager.Instance.OnEnemyKilled();

				IngameMessageManager.Instance.ShowMessage("嫌疑犯在没有致命武力的情况下被捕！（奖励100奖金！）", 1f, 0.5f, true);

				return true;
			}

			IngameMessageManager.Instance.ShowMessage("嫌犯躲过了逮捕！先削弱他们！", 2f, 0.5f, true);

			return false;
		}

		// A hit on the head bone counts double and pays 25 cash. Example: Damage 2 on Bip01_Head
		// removes 4 health, while the same hit elsewhere removes 2.
		if (PartHit != null && PartHit.name == "Bip01_Head")
		{
			Data.RemainingHealth -= Damage * 2;

			PlayerManager.Instance.AdjustPlayerCash(25);
		}
		else
		{
			Data.RemainingHealth -= Damage;
		}

		// The cast makes the ratio a float, so 3 of 10 health shows as 0.3 rather than 0.
		EnemyCharacterManager.Instance.SetEnemyHPBar((float)Data.RemainingHealth / Data.TotalHealth);

		SoundManager.Instance.PlayOneShot("SoldierHit" + (UnityEngine.Random.Range(0, 3) + 1), base.transform, Vector3.zero, 1f, 1f);

		if (Data.RemainingHealth <= 0)
		{
			KillEnemy();

			return true;
		}

		// Hit reactions only play after the first weapon draw has finished, so they do not cut off
		// the change_weapon clip. The AllOverride section replaces both layers.
		if (Data.HasDoneInitialWeaponPullOut)
		{
			switch (UnityEngine.Random.Range(0, 3))
			{
			default:
				SetAnimation("hit_01", 1f, EnemyCharacterHandler.BodySection.AllOverride, "hit");
				break;
			case 1:
				SetAnimation("hit_02", 1f, EnemyCharacterHandler.BodySection.AllOverride, "hit");
				break;
			case 2:
				SetAnimation("hit_03", 1f, EnemyCharacterHandler.BodySection.AllOverride, "hit");
				break;
			}
		}

		return false;
	}

	private void OnCollisionEnter(Collision Obj)
	{
		OnCollision(Obj);
	}

	public void OnChildCollisionEnter(Collision Obj)
	{
		OnCollision(Obj);
	}

	/// <summary>
	/// Only a living or animated body touching the Player layer reacts: it dies straight into
	/// ragdoll, escort enemies turn hostile and the tip about car damage is shown and saved once.
	/// </summary>
	private void OnCollision(Collision Obj)
	{
		if (!Data.IsRagdolled && Obj.gameObject.layer == LayerMask.NameToLayer("Player"))
		{
			KillEnemy(true);

			PoliceMissionManager.Instance.IsEscortEnemiesAngryAtPlayer = true;

			// Puts the player's vehicle back to its earlier velocities so the impact with this
			// body does not slow it.
			VehicleManager.Instance.RestoreLastPlayerVelocities();

			if (!SaveDataManager.Instance.PlayerAnalytics.HasShownCarHitDamageTip)
			{
				IngameMessageManager.Instance.ShowMessage("提示：用你的车撞嫌疑犯会严重损坏车辆！确保在执行任务时不要毁坏你的汽车！", 5f, 0.5f, true);

				SaveDataManager.Instance.PlayerAnalytics.HasShownCarHitDamageTip = true;

				SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
			}
		}
	}

	/// <summary>
	/// Calling this again is harmless once the body is both dead and ragdolled. A character that
	/// died by animation or arrest can still be sent into ragdoll by a later ForceRagdoll call,
	/// without paying cash or reporting the kill again.
	/// </summary>
	public void KillEnemy(bool ForceRagdoll = false)
	{
		if (Data.IsRagdolled && !Data.IsAlive)
		{
			return;
		}

		if (!Data.IsHostage)
		{
			// Cash, the death sound and the mission kill happen only on the living-to-dead
			// transition. A forced ragdoll skips the death clip because SetRagdollMode disables
			// the animator.
			if (Data.IsAlive)
			{
				int RandomDeathAnimation = UnityEngine.Random.Range(0, 3);

				int RandomDeathSound = UnityEngine.Random.Range(1, 6);

				PlayerManager.Instance.AdjustPlayerCash(15);

				SoundManager.Instance.PlayOneShot("Death" + RandomDeathSound, base.transform, Vector3.zero, 1f, 1f);

				if (!ForceRagdoll)
				{
					switch (RandomDeathAnimation)
					{
					default:
						SetAnimation("death_01", 1f, EnemyCharacterHandler.BodySection.AllOverride, "death");
						break;
					case 1:
						SetAnimation("death_02", 1f, EnemyCharacterHandler.BodySection.AllOverride, "death");
						break;
					case 2:
						SetAnimation("death_03", 1f, EnemyCharacterHandler.BodySection.AllOverride, "death");
						break;
					}
				}

				PoliceMissionManager.Instance.OnEnemyKilled();
			}

			if (ForceRagdoll)
			{
				SetRagdollMode(true);
			}
		}
		else
		{
			// Hostages always go limp and report a hostage death instead of an enemy kill, and pay
			// no cash.
			SoundManager.Instance.PlayOneShot("Death" + UnityEngine.Random.Range(1, 6), base.transform.position, 1f, 1f);

			SetRagdollMode(true);

			PoliceMissionManager.Instance.OnHostageKilled();
		}

		// Cleared last so the checks above still see the state the character had before this call.
		Data.IsAlive = false;
	}

	public bool AnimatorIsPlaying(int Layer)
	{
		// Normalized time counts the loops completed, so a non-looping clip ends when it reaches 1.
		return SelfAnimator.isInitialized && SelfAnimator.GetCurrentAnimatorStateInfo(Layer).normalizedTime < 1f;
	}

	/// <summary>
	/// Dead bodies only count time until they are deactivated, after 5 seconds on the lowest
	/// graphics tier and 20 seconds otherwise. Living characters then handle the hostage shout,
	/// weapon cooldown, radio chatter and movement clips.
	/// </summary>
	public void Update()
	{
		if (!Data.IsAlive)
		{
			TimeSinceDeath += Time.deltaTime;

			if (GameManager.Instance.ActiveGraphicsTier != GraphicsTier.Tier1)
			{
				if (TimeSinceDeath >= 20f)
				{
					base.gameObject.SetActive(false);
				}
			}
			else if (TimeSinceDeath >= 5f)
			{
				base.gameObject.SetActive(false);
			}
			return;
		}

		if (Data.IsHostage && Data.HasSpawned && !HasShoutedForHelp)
		{
			HasShoutedForHelp = true;

			if (CharacterGender == Gender.Male)
			{
				SoundManager.Instance.PlayOneShot("MaleShoutHelp" + UnityEngine.Random.Range(1, 4), base.transform.position, 1f, 1f);
			}
			else
			{
				SoundManager.Instance.PlayOneShot("FemaleShoutHelp" + UnityEngine.Random.Range(1, 4), base.transform.position, 1f, 1f);
			}
		}

		// Hostages and objects without a rigidbody skip cooldowns, chatter and movement animation.
		if (Data.IsHostage || SelfRigidbody == null)
		{
			return;
		}

		TimeSinceLastStep += Time.deltaTime;

		// The timer stops once it reaches FireSpeed, and FireWeapon sets it back to 0. Crossing
		// FireSpeed clears the cooldown flag exactly once per shot.
		if (Data.TimeSinceBulletFire < Data.FireSpeed)
		{
			Data.TimeSinceBulletFire += Time.deltaTime;

			if (Data.TimeSinceBulletFire >= Data.FireSpeed)
			{
				Data.IsWaitingOnWeaponCooldown = false;
			}
		}

		TimeSinceWalkieTalkie += Time.deltaTime;

		// Chatter waits at least 10 seconds since the last one, then has a 1-in-250 chance each
		// frame, so the actual gap depends on the frame rate.
		if (UnityEngine.Random.Range(0, 250) == 0 && TimeSinceWalkieTalkie >= 10f)
		{
			TimeSinceWalkieTalkie = 0f;

			int RandomClip = UnityEngine.Random.Range(0, 6) + 1;

			SoundManager.Instance.PlayOneShot("WalkieTalkieChatter" + RandomClip, base.transform, new Vector3(0f, -0.5f, 0f), 1f, 0.5f);
		}

		Vector3 LocalVelocity = base.transform.InverseTransformDirection(SelfRigidbody.velocity);

		Data.CurrentMovementSpeed = SelfRigidbody.velocity.magnitude;

		float velocityMagnitude = SelfRigidbody.velocity.magnitude;

		if (Mathf.Approximately(velocityMagnitude, 0f))
		{
			Data.CurrentMovementSpeed = Mathf.Lerp(Data.CurrentMovementSpeed, velocityMagnitude, 10f * Time.deltaTime);
		}
		else
		{
			Data.CurrentMovementSpeed = velocityMagnitude;
		}

		// When standing still the method returns without choosing a clip or changing
		// CurrentLowerState, so the last movement clip keeps its layer until it ends.
		if (!(Data.CurrentMovementSpeed > 0f))
		{
			return;
		}

		// Below 3.5 units per second the lower layer plays a walk clip at speed divided by 1.25;
		// for example 2.5 gives a playback speed of 2.
		if (Data.CurrentMovementSpeed < 3.5f)
		{
			// The larger of the sideways and forward components picks the direction, and an exact
			// tie goes to the sideways clips.
			if (Mathf.Abs(LocalVelocity.x) >= Mathf.Abs(LocalVelocity.z))
			{
				if (LocalVelocity.x > 0f)
				{
					SetAnimation((!Data.IsCrouched) ? "walk_right" : "crouch_right", Data.CurrentMovementSpeed / 1.25f, EnemyCharacterHandler.BodySection.Lower);
				}
				else if (LocalVelocity.x < 0f)
				{
					SetAnimation((!Data.IsCrouched) ? "walk_left" : "crouch_left", Data.CurrentMovementSpeed / 1.25f, EnemyCharacterHandler.BodySection.Lower);
				}
			}
			else if (LocalVelocity.z > 0f)
			{
				// Forward walking uses walk_03 before the first weapon draw has finished and
				// walk_01 afterwards.
				SetAnimation((!Data.IsCrouched) ? ((!Data.HasDoneInitialWeaponPullOut) ? "walk_03" : "walk_01") : "crouch_walk_01", Data.CurrentMovementSpeed / 1.25f, EnemyCharacterHandler.BodySection.Lower);
			}
			else if (LocalVelocity.z < 0f)
			{
				SetAnimation((!Data.IsCrouched) ? "walk_back" : "crouch_back", Data.CurrentMovementSpeed / 1.25f, EnemyCharacterHandler.BodySection.Lower);
			}

			CurrentLowerState = EnemyCharacterHandler.AIStates.Walking;
		}
		else
		{
			// Running plays on both layers at speed divided by 8, for example 4 gives 0.5, and
			// SetAnimation raises any new clip's speed to at least 0.1. Forward and backward are
			// checked before sideways, each needing at least 0.1 units per second.
			if (LocalVelocity.z >= 0.1f)
			{
				SetAnimation((!Data.IsCrouched) ? ((!Data.HasDoneInitialWeaponPullOut) ? "run_03" : "run_02") : "crouch_walk_02", Data.CurrentMovementSpeed / 8f, EnemyCharacterHandler.BodySection.All);
			}
			else if (LocalVelocity.z <= -0.1f)
			{
				SetAnimation((!Data.IsCrouched) ? "run_back" : "crouch_back", Data.CurrentMovementSpeed / 8f, EnemyCharacterHandler.BodySection.All);
			}
			else if (LocalVelocity.x >= 0.1f)
			{
				SetAnimation((!Data.IsCrouched) ? "run_right" : "crouch_right", Data.CurrentMovementSpeed / 8f, EnemyCharacterHandler.BodySection.All);
			}
			else if (LocalVelocity.x <= -0.1f)
			{
				SetAnimation((!Data.IsCrouched) ? "run_left" : "crouch_left", Data.CurrentMovementSpeed / 8f, EnemyCharacterHandler.BodySection.All);
			}
			else if (LocalVelocity.y >= 0.1f || LocalVelocity.y <= -0.02f)
			{
				// With no clear horizontal direction, vertical motion above 0.1 or below -0.02
				// counts as jumping or falling.
				SetAnimation("jump_loop", 1f, EnemyCharacterHandler.BodySection.Lower);
			}
			else
			{
				SetAnimation((!Data.IsCrouched) ? "run_03" : "crouch_walk_02", Data.CurrentMovementSpeed / 8f, EnemyCharacterHandler.BodySection.All);
			}

			CurrentLowerState = EnemyCharacterHandler.AIStates.Running;
		}
	}

	/// <summary>
	/// Starts the draw animation. While it plays, the change_weapon tag makes repeated calls only
	/// change its speed, and OnChangeWeaponComplete ends the switch.
	/// </summary>
	public void ChangeWeapon()
	{
		Data.IsSwitchingWeapon = true;

		CurrentUpperState = EnemyCharacterHandler.AIStates.SwitchingWeapon;

		// Picks 0 or 1, which chooses between the two pistol sound sets used for tiers not listed
		// in ReloadWeapon and FireWeapon.
		Data.RandomPistolID = UnityEngine.Random.Range(0, 2);

		SetAnimation("change_weapon", Data.WeaponSwitchSpeed, EnemyCharacterHandler.BodySection.AllOverride, "change_weapon");
	}

	/// <summary>
	/// Reloads behind cover with a sound picked by Data.Tier. Tiers not listed, for example 0, use
	/// the pistol sound chosen by RandomPistolID.
	/// </summary>
	public void ReloadWeapon()
	{
		Data.IsReloading = true;

		EnterCover();

		switch (Data.Tier)
		{
		default:
			switch (Data.RandomPistolID)
			{
			case 0:
				SoundManager.Instance.PlayOneShot("DeagleReload", base.transform, Vector3.zero, 1f, 1f);
				break;
			case 1:
				SoundManager.Instance.PlayOneShot("USPReload", base.transform, Vector3.zero, 1f, 1f);
				break;
			}
			break;
		case 1:
			SoundManager.Instance.PlayOneShot("AK47Reload", base.transform, Vector3.zero, 1f, 1f);
			break;
		case 2:
		case 3:
		case 4:
			SoundManager.Instance.PlayOneShot("MP5Reload", base.transform, Vector3.zero, 1f, 1f);
			break;
		}

		// The clip is refilled at once, before the reload_rifle clip finishes. IsReloading stays
		// true until OnReloadComplete runs at the end of that clip.
		Data.AmmoRemaining = Data.AmmoPerClip;

		CurrentUpperState = EnemyCharacterHandler.AIStates.Running;

		SetAnimation("reload_rifle", Data.ReloadSpeed, EnemyCharacterHandler.BodySection.Upper, "reload_weapon");
	}

	/// <summary>
	/// Resetting TimeSinceEnemyToggleHide restarts the hiding timer kept in Data on each change of
	/// cover state.
	/// </summary>
	public void EnterCover()
	{
		Data.IsHiding = true;

		Data.TimeSinceEnemyToggleHide = 0f;
	}

	public void LeaveCover()
	{
		Data.IsHiding = false;

		Data.IsCrouched = false;

		UpdatePosition();

		Data.TimeSinceEnemyToggleHide = 0f;
	}

	/// <summary>
	/// Fires one round and resolves it immediately. Vehicles and empty clips do nothing; otherwise
	/// the cooldown restarts, one round is used, the sound and muzzle flash play, a tracer is
	/// spawned and the hit is decided by ShootAtPlayer or ShootAtEscortedVehicle.
	/// </summary>
	public void FireWeapon(bool UseRandomAnimation = false)
	{
		if (Data.IsVehicle || Data.AmmoRemaining <= 0)
		{
			return;
		}

		Data.TimeSinceBulletFire = 0f;

		Data.IsWaitingOnWeaponCooldown = true;

		Data.AmmoRemaining--;

		// Each shot's pitch varies by up to 5% either way so rapid fire does not sound identical.
		float RandomPitch = UnityEngine.Random.Range(0.95f, 1.05f);

		switch (Data.Tier)
		{
		default:
			switch (Data.RandomPistolID)
			{
			case 0:
				SoundManager.Instance.PlayOneShot("DeagleFire", base.transform, Vector3.zero, RandomPitch, 1f);
				break;
			case 1:
				SoundManager.Instance.PlayOneShot("USPFire1", base.transform, Vector3.zero, RandomPitch, 1f);
				break;
			}
			break;
		case 1:
			SoundManager.Instance.PlayOneShot("AK47Fire" + UnityEngine.Random.Range(1, 3), base.transform, Vector3.zero, RandomPitch, 1f);
			break;
		case 2:
		case 3:
		case 4:
			SoundManager.Instance.PlayOneShot("MP5Fire" + UnityEngine.Random.Range(1, 3), base.transform, Vector3.zero, RandomPitch, 1f);
			break;
		}

		Data.WeaponMuzzleFlash.Shoot();

		// The tracer starts at NormalMuzzleFlash, and the chosen shoot method sets its end point.
		// On a blocked shot that hits nothing the end point is never set.
		GameObject Tracer = UnityEngine.Object.Instantiate(EnemyCharacterManager.Instance.TracerPrefab, Vector3.zero, Quaternion.identity);

		LineRenderer TracerLineRenderer = Tracer.GetComponent<LineRenderer>();

		TracerLineRenderer.SetPosition(0, NormalMuzzleFlash.transform.position);

		// The same target rule as MoveTowardPosition: the escorted vehicle is shot only during
		// escort missions while the enemies are not yet angry at the player.
		PoliceMissionManager.MissionTypes ActiveMissionType = PoliceMissionManager.Instance.ActiveMissionType;

		if (ActiveMissionType != PoliceMissionManager.MissionTypes.Escort_Car)
		{
			ShootAtPlayer(TracerLineRenderer);
		}
		else if (PoliceMissionManager.Instance.IsEscortEnemiesAngryAtPlayer)
		{
			ShootAtPlayer(TracerLineRenderer);
		}
		else
		{
			ShootAtEscortedVehicle(TracerLineRenderer);
		}

		CurrentUpperState = EnemyCharacterHandler.AIStates.Shooting;

		// Rifles pick one of three fire clips by stance, with crouch taking priority over prone.
		// Pistols use two clips. FireSpeed is passed as the playback speed.
		if (!Data.IsUsingPistol)
		{
			if (Data.IsCrouched)
			{
				switch (UnityEngine.Random.Range(0, 3))
				{
				default:
					SetAnimation("firing_01_squat", Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "squat_fire_weapon");
					break;
				case 1:
					SetAnimation("firing_02_squat", Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "squat_fire_weapon");
					break;
				case 2:
					SetAnimation("firing_03_squat", Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "squat_fire_weapon");
					break;
				}
			}
			else if (Data.IsProne)
			{
				switch (UnityEngine.Random.Range(0, 3))
				{
				default:
					SetAnimation("prone_firing_01", Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "prone_fire_weapon");
					break;
				case 1:
					SetAnimation("prone_firing_02", Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "prone_fire_weapon");
					break;
				case 2:
					SetAnimation("prone_firing_03", Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "prone_fire_weapon");
					break;
				}
			}
			else
			{
				switch (UnityEngine.Random.Range(0, 3))
				{
				default:
					SetAnimation("firing_01_standing", Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "fire_weapon");
					break;
				case 1:
					SetAnimation("firing_02_standing", Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "fire_weapon");
					break;
				case 2:
					SetAnimation("firing_03_standing", Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "fire_weapon");
					break;
				}
			}
			return;
		}

		switch (UnityEngine.Random.Range(0, 2))
		{
		case 0:
			SetAnimation("firing_pistol_01", Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "fire_weapon");
			break;
		case 1:
			SetAnimation("firing_pistol_02", Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "fire_weapon");
			break;
		}
	}

	/// <summary>
	/// Rolls hits against the active escorted vehicle. The line-of-sight test fills HitInfo, which
	/// serves as the hit point on both hits and blocked shots.
	/// </summary>
	private void ShootAtEscortedVehicle(LineRenderer TracerLineRenderer)
	{
		RaycastHit HitInfo;

		bool RaycastHasLOS = PoliceMissionManager.Instance.HasLineOfSightWithEscortedVehicle(NormalMuzzleFlash.transform.position, out HitInfo);

		float DistanceToEscortedVehicle = Vector3.Distance(base.transform.position, PoliceMissionManager.Instance.EscortMissionData[PoliceMissionManager.Instance.ActiveMissionId].SpawnedAIVehicle.transform.position);

		// Range grows with tier and misses. Example: tier 1 after 2 misses gives 50 + 20 + 4 = 74,
		// and a vehicle 42 units away gives 1 - 37/74 = 0.5.
		float MaxDistanceShootable = 50f + Data.Tier * 20f + MissedShotsCombo * 2f;

		float ShootProbability = 1f - Mathf.Clamp(DistanceToEscortedVehicle - 5f, 0f, MaxDistanceShootable) / MaxDistanceShootable;

		int TotalJobDifficulty = Mathf.Clamp(PoliceMissionManager.Instance.TotalJobsCompleted - PoliceMissionManager.Instance.TotalJobsFailed, 0, 40);

		if (RaycastHasLOS)
		{
			// The chance is multiplied by 1.5, so shots always hit when the base chance is two
			// thirds or more; at tier 0 with no misses that is within about 21.7 units.
			bool RandomRoll = UnityEngine.Random.value <= ShootProbability * 1.5f;

			if (RandomRoll)
			{
				TracerLineRenderer.SetPosition(1, HitInfo.point);

				PoliceMissionManager.Instance.EscortMissionData[PoliceMissionManager.Instance.ActiveMissionId].CarAnimation.AgentScript.OnWeaponAttack(0.5f + (Data.Tier * 0.5f) + (TotalJobDifficulty * 0.05f));

				MissedShotsCombo = 0;
			}
			else
			{
				MissedShotsCombo++;

				Vector3 ShootPosition = HitInfo.point + (-0.5f * HitInfo.normal) + UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(0.5f, 1f);

				TracerLineRenderer.SetPosition(1, ShootPosition);

				int RandomRicochetSound = UnityEngine.Random.Range(0, 5) + 1;

				SoundManager.Instance.PlayOneShot("Ricochet" + RandomRicochetSound, PoliceMissionManager.Instance.EscortMissionData[PoliceMissionManager.Instance.ActiveMissionId].SpawnedAIVehicle.transform.position, 1f, 1f);
			}
		}
		else
		{
			MissedShotsCombo++;

			// A blocked shot whose ray hit the player becomes a full shot at the player, with its
			// own ray and roll on the same tracer. Any other blocker takes the tracer end and may
			// be knocked loose.
			if (HitInfo.collider != null)
			{
				if (HitInfo.collider.CompareTag("Player"))
				{
					ShootAtPlayer(TracerLineRenderer);
				}
				else
				{
					TracerLineRenderer.SetPosition(1, HitInfo.point);
					UnfreezeOnCollision UnfreezeAction  = HitInfo.collider.GetComponent<UnfreezeOnCollision>();

					if (UnfreezeAction != null)
					{
						UnfreezeAction.OnWeaponAttack(HitInfo.point, 100f, 2f);
					}
				}
			}
		}
	}

	/// <summary>
	/// Resolves a shot at the player on foot or in the active vehicle. A hit resets
	/// MissedShotsCombo, and each miss or blocked shot adds one.
	/// </summary>
	private void ShootAtPlayer(LineRenderer TracerLineRenderer)
	{
		RaycastHit HitInfo;

		bool RaycastHasLOS = PoliceMissionManager.Instance.HasLineOfSightWithPlayer(NormalMuzzleFlash.transform.position, out HitInfo);

		float DistanceToPlayer;

		if (!GameManager.Instance.IsInVehicleMode)
		{
			DistanceToPlayer = Vector3.Distance(base.transform.position, PlayerHandler.Instance.GetPosition());
		}
		else
		{
			DistanceToPlayer = Vector3.Distance(base.transform.position, VehicleManager.Instance.GetActiveVehicle().Container.transform.position);
		}

		// Example: tier 0 with no misses gives a range of 50. A player 30 units away gives 1 -
		// 25/50 = 0.5, anyone within 5 units is always hit, and anyone beyond 55 units is never
		// hit.
		float MaxDistanceShootable = 50f + Data.Tier * 20f + MissedShotsCombo * 2f;

		float ShootProbability = 1f - Mathf.Clamp(DistanceToPlayer - 5f, 0f, MaxDistanceShootable) / MaxDistanceShootable;

		// Jobs completed minus jobs failed, held between 0 and 40, raises damage as the player
		// progresses.
		int TotalJobDifficulty = Mathf.Clamp(PoliceMissionManager.Instance.TotalJobsCompleted - PoliceMissionManager.Instance.TotalJobsFailed, 0, 40);

		if (!GameManager.Instance.IsInVehicleMode)
		{
			if (RaycastHasLOS)
			{
				bool RandomRoll = UnityEngine.Random.value <= ShootProbability;

				if (RandomRoll)
				{
					TracerLineRenderer.SetPosition(1, HitInfo.point);

					// Example: difficulty 10 at tier 2 deals 1 to 3 plus 7.5 plus 2, so 10.5 to
					// 12.5 damage.
					PlayerManager.Instance.DamagePlayer(UnityEngine.Random.Range(1f, 3f) + TotalJobDifficulty * 0.75f + Data.Tier * 1f, false, FuelManager.DamageReasons.ShotByAI);

					MissedShotsCombo = 0;
				}
				else
				{
					MissedShotsCombo++;

					// Misses land just behind the surface hit, pushed along the negative normal,
					// plus a random offset of 0.5 to 1 unit so the tracer visibly strays.
					Vector3 ShootPosition = HitInfo.point + (-0.5f * HitInfo.normal) + UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(0.5f, 1f);

					TracerLineRenderer.SetPosition(1, ShootPosition);

					int RandomRicochetSound = UnityEngine.Random.Range(0, 5) + 1;

					SoundManager.Instance.PlayOneShot("Ricochet" + RandomRicochetSound, PlayerHandler.Instance.GetPosition(), 1f, 1f);
				}
			}
			else
			{
				MissedShotsCombo++;

				if (HitInfo.collider != null)
				{
					TracerLineRenderer.SetPosition(1, HitInfo.point);

					UnfreezeOnCollision UnfreezeAction  = HitInfo.collider.GetComponent<UnfreezeOnCollision>();

					if (UnfreezeAction != null)
					{
						UnfreezeAction.OnWeaponAttack(HitInfo.point, 100f, 2f);
					}
				}
			}
		}
		else if (RaycastHasLOS)
		{
			// Vehicles use the 1.5 times chance, so they are hit more often than a player on foot
			// at the same distance.
			bool RandomRoll = UnityEngine.Random.value <= ShootProbability * 1.5f;

			if (RandomRoll)
			{
				TracerLineRenderer.SetPosition(1, HitInfo.point);

				DecalManager.CreateDecal("BulletHole", HitInfo.point + HitInfo.normal * 0.05f, Quaternion.LookRotation(HitInfo.normal), HitInfo.transform, false);

				Transform PlayerTransform = VehicleManager.Instance.GetActiveVehicle().Container.transform;

				Vector3 localHit = PlayerTransform.transform.InverseTransformPoint(HitInfo.point);

				// Vector3.Angle gives only 0 to 180 degrees. Hits on the left side, with negative
				// local x, are turned into 360 minus that angle, so the side is kept; for example
				// 90 on the left becomes 270.
				float HitAngle = Vector3.Angle(Vector3.forward, localHit);

				if (localHit.x < 0f)
				{
					HitAngle -= 360f;

					HitAngle = Mathf.Abs(HitAngle);
				}

				// Example: tier 1 with difficulty 20 deals 0.025 * 2 + 0.2 = 0.25 damage at the
				// computed angle.
				VehicleManager.Instance.DamageVehicle(HitAngle, 0.025f * (1 + Data.Tier) + TotalJobDifficulty * 0.01f, false);

				MissedShotsCombo = 0;
			}
			else
			{
				MissedShotsCombo++;

				Vector3 ShootPosition = HitInfo.point + (-0.5f * HitInfo.normal) + UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(0.5f, 1f);

				TracerLineRenderer.SetPosition(1, ShootPosition);

				int RandomRicochetSound = UnityEngine.Random.Range(0, 5) + 1;

				SoundManager.Instance.PlayOneShot("Ricochet" + RandomRicochetSound, ShootPosition, 1f, 1f);
			}
		}
		else
		{
			MissedShotsCombo++;

			if (HitInfo.collider != null)
			{
				TracerLineRenderer.SetPosition(1, HitInfo.point);

				DecalManager.CreateDecal("BulletHole", HitInfo.point + HitInfo.normal * 0.05f, Quaternion.LookRotation(HitInfo.normal), HitInfo.transform, false);

				UnfreezeOnCollision UnfreezeAction  = HitInfo.collider.GetComponent<UnfreezeOnCollision>();

				if (UnfreezeAction != null)
				{
					UnfreezeAction.OnWeaponAttack(HitInfo.point, 100f, 2f);
				}
			}
		}
	}

	/// <summary>
	/// Runs when reload_rifle ends, and lets the upper body act again.
	/// </summary>
	public void OnReloadComplete()
	{
		Data.IsReloading = false;

		CurrentUpperState = EnemyCharacterHandler.AIStates.Idle;
	}

	public void OnEnterProne()
	{
	}

	public void OnExitProne()
	{
	}

	public void OnDeathComplete()
	{
	}

	public void OnBulletFireComplete()
	{
		CurrentUpperState = EnemyCharacterHandler.AIStates.Idle;
	}

	/// <summary>
	/// Runs at the end of change_weapon and reveals the weapon hidden by SetWeapon. It needs
	/// SetWeapon to have set ActiveWeapon first.
	/// </summary>
	public void OnChangeWeaponNewWeaponGrab()
	{
		ActiveWeapon.SetActive(true);
	}

	/// <summary>
	/// Marks the first draw as done, which enables hit reactions and switches walk_03 and run_03 to
	/// the armed walk and run clips.
	/// </summary>
	public void OnChangeWeaponComplete()
	{
		Data.HasDoneInitialWeaponPullOut = true;

		Data.IsSwitchingWeapon = false;

		CurrentUpperState = EnemyCharacterHandler.AIStates.Idle;
	}

	public void OnGrenadeThrowComplete()
	{
	}

	/// <summary>
	/// Restarts the step timer only if at least 0.1 seconds passed since the last step, so several
	/// movement clips ending close together count as one step.
	/// </summary>
	public void OnMovementStepComplete()
	{
		if (TimeSinceLastStep >= 0.1f)
		{
			TimeSinceLastStep = 0f;
		}
	}

	/// <summary>
	/// The single entry point for clips. The request is dropped for vehicles, for an uninitialised
	/// animator, and for dead characters unless the clip name contains death or sit_down.
	/// </summary>
	public void SetAnimation(string AnimationName, float AnimationSpeed = 1f, EnemyCharacterHandler.BodySection BodyAnimationPart = EnemyCharacterHandler.BodySection.Lower, string AnimationTag = "")
	{
		if (!Data.IsAlive && !AnimationName.Contains("death") && !AnimationName.Contains("sit_down"))
		{
			return;
		}

		if (Data.IsVehicle)
		{
			return;
		}

		if (SelfAnimator == null || !SelfAnimator.isInitialized)
		{
			return;
		}

		// All and AllOverride recurse into both layers by casting 0 and 1 to Lower and Upper. Only
		// AllOverride wipes the tracking first, so only it can interrupt a clip or a running fade.
		if (BodyAnimationPart == EnemyCharacterHandler.BodySection.AllOverride || BodyAnimationPart == EnemyCharacterHandler.BodySection.All)
		{
			for (int i = 0; i < 2; i++)
			{
				if (BodyAnimationPart == EnemyCharacterHandler.BodySection.AllOverride)
				{
					AnimationIdPlaying[i] = -1;

					AnimationTagPlaying[i] = string.Empty;

					IsAnimationPlaying[i] = false;

					IsLayerCrossFading[i] = false;
				}

				SetAnimation(AnimationName, AnimationSpeed, (EnemyCharacterHandler.BodySection)i, AnimationTag);
			}
		}
		else if (AnimationIdPlaying[(int)BodyAnimationPart] == GetAnimationID(AnimationName))
		{
			// The same clip is already on this layer, so only its speed parameter changes and the
			// clip is not restarted.
			SelfAnimator.SetFloat("PlaybackSpeed_Layer" + (int)BodyAnimationPart, AnimationSpeed);
		}
		else if (AnimationTag != string.Empty && AnimationTagPlaying[(int)BodyAnimationPart] == AnimationTag)
		{
			// A different clip with the same non-empty tag keeps the current clip and only changes
			// the speed; for example the fire_weapon tag stops consecutive shots from switching
			// between the firing variants.
			SelfAnimator.SetFloat("PlaybackSpeed_Layer" + (int)BodyAnimationPart, AnimationSpeed);
		}
		else
		{
			// A layer that is still fading ignores new clips until the fade ends.
			if (IsLayerCrossFading[(int)BodyAnimationPart])
			{
				return;
			}

			// The clamp applies only when a new clip starts. Speed-only updates above pass the raw
			// value, so 0 can pause a clip that is already playing.
			AnimationSpeed = Mathf.Clamp(AnimationSpeed, 0.1f, 10f);

			SelfAnimator.SetFloat("PlaybackSpeed_Layer" + (int)BodyAnimationPart, AnimationSpeed);

			AnimationIdPlaying[(int)BodyAnimationPart] = GetAnimationID(AnimationName);

			AnimationTagPlaying[(int)BodyAnimationPart] = AnimationTag;

			// If the layer was already playing something, the new clip fades in over
			// WaitForCrossFade. An idle layer plays it at once and starts watching for its end.
			if (IsAnimationPlaying[(int)BodyAnimationPart])
			{
				IsAnimationPlaying[(int)BodyAnimationPart] = true;

				IsLayerCrossFading[(int)BodyAnimationPart] = true;

				StartCoroutine(WaitForCrossFade((int)BodyAnimationPart));
			}
			else
			{
				IsAnimationPlaying[(int)BodyAnimationPart] = true;

				IsLayerCrossFading[(int)BodyAnimationPart] = false;

				SelfAnimator.Play(AnimationName, (int)BodyAnimationPart);

				StartCoroutine(WaitForAnimationToEnd((int)BodyAnimationPart));
			}
		}
	}

	/// <summary>
	/// Fades for 0.1 seconds of game time, then forces the clip to play so the layer is firmly in
	/// the new state. The fade stops early if an AllOverride request clears the flag.
	/// </summary>
	private IEnumerator WaitForCrossFade(int AnimationLayer)
	{
		int AnimationId = AnimationIdPlaying[AnimationLayer];

		string AnimationName = GetAnimationName(AnimationId);

		float TotalWaitTime = 0f;

		SelfAnimator.CrossFade(AnimationName, 0.1f, AnimationLayer, 0f);

		while (TotalWaitTime < 0.1f)
		{
			TotalWaitTime += Time.deltaTime;

			if (!IsLayerCrossFading[AnimationLayer])
			{
				yield break;
			}

			yield return null;
		}

		SelfAnimator.Play(AnimationName, AnimationLayer);

		IsLayerCrossFading[AnimationLayer] = false;

		// The end watcher starts only if the layer still tracks the clip this fade started with.
		if (AnimationIdPlaying[AnimationLayer] == AnimationId)
		{
			StartCoroutine(WaitForAnimationToEnd(AnimationLayer));
		}
	}

	/// <summary>
	/// Fires OnAnimationComplete once the layer leaves this clip or its normalized time reaches 1.
	/// It exits silently if the layer was reset or given another clip first, so callbacks fire
	/// only for the clip still in charge.
	/// </summary>
	private IEnumerator WaitForAnimationToEnd(int AnimationLayer)
	{
		int AnimationID = AnimationIdPlaying[AnimationLayer];

		string AnimationName = GetAnimationName(AnimationID);

		// Animator.Play only takes effect on the next animator update. Waiting here keeps the
		// check below from seeing the previous state and firing the completion straight away.
		yield return new WaitForEndOfFrame();

		while (SelfAnimator.GetCurrentAnimatorStateInfo(AnimationLayer).IsName(AnimationName) && AnimatorIsPlaying(AnimationLayer))
		{
			if (!IsAnimationPlaying[AnimationLayer] || AnimationIdPlaying[AnimationLayer] != AnimationID)
			{
				yield break;
			}

			yield return null;
		}

		OnAnimationComplete(AnimationName);

		IsAnimationPlaying[AnimationLayer] = false;

		AnimationIdPlaying[AnimationLayer] = -1;

		AnimationTagPlaying[AnimationLayer] = string.Empty;
	}

	/// <summary>
	/// Returns the index of the first cached clip with this exact name, or -1. Example: if the clip
	/// run_02 is at index 7, the ids are compared as 7, so two different names never match.
	/// </summary>
	public int GetAnimationID(string AnimationName)
	{
		for (int i = 0; i < CachedAnimatorClips.Length; i++)
		{
			if (CachedAnimatorClips[i].name == AnimationName)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// ID must be a valid index into CachedAnimatorClips.
	/// </summary>
	public string GetAnimationName(int ID)
	{
		return CachedAnimatorClips[ID].name;
	}

	/// <summary>
	/// Maps each finished clip name to its callback. Names not listed, such as hit_01 or sit_down,
	/// do nothing. change_weapon both shows the weapon and ends the switch, in that order.
	/// </summary>
	public void OnAnimationComplete(string AnimationName)
	{
		switch (AnimationName)
		{
		case "reload_rifle":
			OnReloadComplete();
			break;
		case "lie_down":
			OnEnterProne();
			break;
		case "prone_stand_up":
			OnExitProne();
			break;
		case "death_01":
		case "death_02":
		case "death_03":
			OnDeathComplete();
			break;
		case "crouch_shooting":
		case "firing_01_squat":
		case "firing_01_standing":
		case "firing_02_squat":
		case "firing_02_standing":
		case "firing_03_squat":
		case "firing_03_standing":
		case "prone_firing_01":
		case "prone_firing_02":
		case "prone_firing_03":
		case "run_shooting":
		case "squat_walk_shoot":
		case "walk_shooting":
		case "firing_pistol_01":
		case "firing_pistol_02":
			OnBulletFireComplete();
			break;
		case "crouch_right":
		case "walk_right":
		case "crouch_left":
		case "walk_left":
		case "crouch_walk_01":
		case "crouch_back":
		case "walk_back":
		case "walk_01":
		case "walk_03":
		case "crouch_walk_02":
		case "run_02":
		case "run_03":
		case "run_back":
		case "run_right":
		case "run_left":
			OnMovementStepComplete();
			break;
		case "change_weapon":
			OnChangeWeaponNewWeaponGrab();
			OnChangeWeaponComplete();
			break;
		case "throw_grenade_01":
		case "throw_grenade_02":
			OnGrenadeThrowComplete();
			break;
		}
	}
}
