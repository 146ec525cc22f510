using UnityEngine;

// The state of one enemy, hostage or enemy vehicle during a mission.
[System.Serializable]
public class EnemyData
{
    public bool IsAlive = true;
    public bool IsVehicle;
    public bool IsHostage;
    public bool IsRagdolled;
    public bool CanMove;
    public bool IsCrouched;
    public bool IsProne;
    public bool IsHiding;
    public bool IsMoving;
    public bool IsReloading;
    public bool IsSwitchingWeapon;
    public bool IsWaitingOnWeaponCooldown;
    public bool IsUsingPistol;
    public bool HasDoneInitialWeaponPullOut;
    public bool HasReachedDestination;
    // Enemies stay hidden until their first move; hostages are spawned shown.
    public bool HasSpawned;
    // While set, seeing the player does not cut RemainingDelay short.
    public bool WaitForSpawn;

    // 0 pistol, 1 AK47, 2 to 4 MP5.
    public int Tier;
    public int RemainingHealth = 10;
    public int TotalHealth = 10;
    public int AmmoRemaining = 10;
    public int AmmoPerClip = 10;
    public int RandomPistolID;

    // Seconds between shots, and the playback speed of the firing clips.
    public float FireSpeed = 1f;
    public float ReloadSpeed = 1f;
    public float WeaponSwitchSpeed = 1f;
    public float TimeSinceBulletFire;
    public float CurrentMovementSpeed;
    // Under 2 means the target was seen lately, so it starts at 2 (not seen yet).
    public float TimeSinceLineOfSightTarget = 2f;
    public float TimeSinceLastOutOfVisionLineOfSightCheck;
    public float TimeSinceEnemyToggleHide;
    public float EnemyHideTime = 2f;
    public float EnemyShowTime = 4f;
    // Seconds after the player reaches the location before this one moves.
    public float RemainingDelay;
    public float SpeedMultiplier = 1f;
    // 0 until the Bezier's length is first measured.
    public float BezierLength;
    public float CurPercentFromDest;

    public Vector3 CurrentRandomMoveAmount;
    public MuzzleFlash WeaponMuzzleFlash;
}
