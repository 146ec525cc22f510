/*
 * Moves and turns a first-person player on each physics step. FixedUpdate reads movement input and
 * adds aim assist to the turning that SetWantedRotationPlayer collected. It then runs movement,
 * rotation and a collision check. MovePlayer ray-casts for ground or water to choose a target
 * height and stops horizontal motion at obstacles. It then adds headbob and pending knockback.
 * Footstep events, damage and weapon sway are passed to PlayerManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerHandler : MonoBehaviour {
    public static PlayerHandler Instance;

    public Transform CameraTransform;
    public LayerMask ImpactSourceLayers;

    float HeadbobVal;
    float LastYPos;
    bool HeadbobRise = true;
    float PlayerHeight = 1.5f;
    Vector2 WantedRotation = Vector2.zero;
    Vector3 WantedKnockback = Vector3.zero;

    public bool IsUnderWater { get; set; }
    public bool IsInWater { get; set; }

    void Awake() {
        // Keeps the first instance as the shared one.
        Instance = Instance == null ? this : Instance;
    }
    void OnEnable() {
        if(PlayerManager.Instance != null) {
            PlayerManager.Instance.UpdateEquippedWeapon();
        }
    }
    void FixedUpdate() {
        Vector2 PlayerDelta = Vector2.zero;
        PlayerDelta.y = InputManager.Instance.GetAcceleration(InputManager.MovementType.Movement);
        PlayerDelta.x = InputManager.Instance.GetHorizontalTurn(InputManager.MovementType.Movement);
        if(GameManager.Instance.UseAimAssist) {
            WantedRotation -= AimAssistCalculations();
        }
        // The speed factor is 1 on land, 0.75 at the water surface and 0.5 under water. IsInWater
        // is the value MovePlayer set on the previous step.
        MovePlayer(PlayerDelta * (IsInWater ? IsUnderWater ? 0.5f : 0.75f : 1.0f));
        RotatePlayer(WantedRotation);
        CheckForPlayerCollisions();
        // Turn requests are used once; without this reset, the same input would keep turning the
        // player.
        WantedRotation = Vector2.zero;
    }
    public void SetSpawnPosition(Vector3 Position, Vector3 Forward) {
        this.transform.position = Position;
        this.transform.forward = Forward;
    }
    public void PlayerKnockback(Vector3 Delta) {
        WantedKnockback = Delta;
    }
    /// <summary>
    /// Moves by the pending knockback unless an obstacle is in the way; in that case it stops there
    /// and cancels the knockback. Otherwise the knockback shrinks by 0.85 units per second. The
    /// result is never lower than the input height.
    /// </summary>
    Vector3 CalculateKnockback(Vector3 Position) {
        float LastY = Position.y;
        Vector3 ResultPosition;
        if(ObstacleHitTest(Position, Position + WantedKnockback, out ResultPosition)) {
            Position = ResultPosition;
            WantedKnockback = Vector3.zero;
        } else {
            Position += WantedKnockback;
            WantedKnockback = Vector3.MoveTowards(WantedKnockback, Vector3.zero, Time.deltaTime * 0.85f);
        }
        if(Position.y <= LastY) {
            Position.y = LastY;
        }
        return Position;
    }
    public bool ObstacleHitTest(Vector3 FromPos, Vector3 ToPos, out Vector3 ResultPosition) {
        RaycastHit InfoHit = new RaycastHit();
        ResultPosition = Vector3.zero;
        // Checks a second segment half of PlayerHeight (0.75) lower, so lower obstacles also
        // block.
        if(Physics.Linecast(FromPos, ToPos, out InfoHit, PlayerManager.Instance.ObstacleLayers) || Physics.Linecast(FromPos + Vector3.down * (PlayerHeight / 2.0f), ToPos + Vector3.down * (PlayerHeight / 2.0f), out InfoHit, PlayerManager.Instance.ObstacleLayers)) {
            // Moves toward a point 1.25 out from the hit surface along its normal, by at most the
            // hit distance.
            ResultPosition = Vector3.MoveTowards(FromPos, InfoHit.point + InfoHit.normal * 1.25f, InfoHit.distance / 1f);
            return true;
        }
        return false;
    }
    public void CheckForPlayerCollisions() {
        RaycastHit CarHit = new RaycastHit();
        Vector3 FeetPos = this.transform.position;
        // The radius 0.65 sphere sweeps 8 units up from 4 below the position, so it covers 4 below
        // to 4 above.
        if(Physics.SphereCast(FeetPos + Vector3.down * 4.0f, 0.65f, Vector3.up, out CarHit, 8f, ImpactSourceLayers)) {
            if(CarHit.rigidbody != null) {
                float CollisionVelocity = CarHit.rigidbody.velocity.magnitude;
                Vector3 CollisionDelta = (FeetPos - CarHit.point).normalized * CollisionVelocity;
                // Since the speed is at least 2, speed / 10 is at least 0.2, so the clamp makes
                // the damage 0.2 each time. The knockback points away from the hit point with
                // length speed × deltaTime.
                if(CollisionVelocity >= 2f) {
                    PlayerKnockback(CollisionDelta * Time.deltaTime);
                    PlayerManager.Instance.DamagePlayer(Mathf.Clamp(CollisionVelocity / 10f, 0.0f, 0.2f), false, FuelManager.DamageReasons.RanOver);
                }
            }
        }
    }
    public void MovePlayer(Vector2 Delta) {
        Vector3 WantedPosition = this.transform.position;
        WantedPosition += this.transform.forward * Delta.y;
        WantedPosition += this.transform.right * Delta.x;
        RaycastHit GroundHit = new RaycastHit();
        // Under water the Water layer is left out, so the ray finds the bottom; above water, the
        // surface itself can be hit.
        LayerMask ActiveGroundLayers = IsUnderWater ? PlayerManager.Instance.GroundLayers : PlayerManager.Instance.GroundLayers | (1 << LayerMask.NameToLayer("Water"));
        if(Physics.Raycast(this.transform.position + Vector3.up, Vector3.down, out GroundHit, 100f, ActiveGroundLayers)) {
            if(!IsUnderWater) {
                if(GroundHit.collider.CompareTag("Water")) {
                    IsInWater = true;
                    RaycastHit BottomHit = new RaycastHit();
                    if(Physics.Raycast(GroundHit.point, Vector3.down, out BottomHit, 100f, PlayerManager.Instance.GroundLayers)) {
                        float DistanceToWaterBottom = BottomHit.distance;
                        // Deep water, with the bottom at least 1.875 below the surface, caps the
                        // height at 0.375 above the surface.
                        if(DistanceToWaterBottom >= PlayerHeight * 1.25f) {
                            if(WantedPosition.y >= GroundHit.point.y + PlayerHeight * 0.25f) {
                                WantedPosition.y = GroundHit.point.y + PlayerHeight * 0.25f;
                            }
                        } else {
                            // This equals bottom height plus PlayerHeight, e.g. surface 0 and
                            // bottom 1 below gives 0 + 1.5 - 1 = 0.5, standing on the bottom.
                            WantedPosition.y = GroundHit.point.y + PlayerHeight - DistanceToWaterBottom;
                        }
                    } else if(WantedPosition.y >= GroundHit.point.y + PlayerHeight / 2.0f) {
                        WantedPosition.y = GroundHit.point.y + PlayerHeight / 2.0f;
                    }
                } else {
                    IsInWater = false;
                    WantedPosition.y = GroundHit.point.y + PlayerHeight;
                }
            } else {
                IsInWater = true;
                // Under water the player may rise but never drops below standing height over the
                // bottom.
                if(WantedPosition.y <= GroundHit.point.y + PlayerHeight) {
                    WantedPosition.y = GroundHit.point.y + PlayerHeight;
                }
            }
        } else {
            // With no ground within 100 units, the last height is kept.
            WantedPosition.y = LastYPos;
        }
        Vector3 WantedDirection = (WantedPosition - this.transform.position).normalized;
        Vector3 ResultPosition;
        // The target is extended 1.25 along the move so walls are caught early; only x and z are
        // corrected.
        if(ObstacleHitTest(this.transform.position, WantedPosition + WantedDirection * 1.25f, out ResultPosition)) {
            WantedPosition.x = ResultPosition.x;
            WantedPosition.z = ResultPosition.z;
        }
        LastYPos = WantedPosition.y;
        // Headbob swings between -0.5 and 1 at 7 × input magnitude per second and eases toward 0.5
        // when idle. Each downswing to -0.5 fires one step event.
        if(Mathf.Approximately(Delta.magnitude, 0f)) {
            if(!Mathf.Approximately(HeadbobVal, 0.5f)) {
                HeadbobVal = Mathf.MoveTowards(HeadbobVal, 0.5f, Time.deltaTime);
            }
        } else {
            HeadbobVal += (HeadbobRise ? Time.deltaTime : -Time.deltaTime) * (Delta.magnitude * 7f);
            if(HeadbobRise && HeadbobVal >= 1f) {
                HeadbobRise = false;
                HeadbobVal = 1f;
            } else if(!HeadbobRise && HeadbobVal <= -0.5f) {
                HeadbobRise = true;
                HeadbobVal = -0.5f;
                if(!IsInWater) {
                    if(GroundHit.collider != null) PlayerManager.Instance.OnFootstepCompleted(LayerMask.LayerToName(GroundHit.collider.gameObject.layer));
                } else if(IsUnderWater) {
                    PlayerManager.Instance.OnUnderwaterMovementCompleted();
                } else {
                    PlayerManager.Instance.OnOverwaterMovementCompleted();
                }
            }
        }
        // Eases toward the target at 7 × deltaTime, then lifts by 0.01 per headbob unit, e.g. 1
        // gives 0.01.
        Vector3 ResultPos = Vector3.Lerp(this.transform.position, WantedPosition, 7f * Time.deltaTime);
        ResultPos += Vector3.up * HeadbobVal * 0.01f;
        ResultPos = CalculateKnockback(ResultPos);
        this.transform.position = ResultPos;
        PlayerManager.Instance.OffsetWeaponMovement(new Vector3(-Delta.x, -HeadbobVal * 0.5f, 0f) * Time.deltaTime);
    }
    public void RotatePlayer(Vector2 Delta) {
        // Pitch input is clamped to ±90 and yaw is negated. Euler x is kept in 0–360, so 90–180 is
        // held at 90 and 180–270 at 270.
        Vector3 ResultRotation = this.transform.eulerAngles + new Vector3(Mathf.Clamp(Delta.y, -90.0f, 90.0f), -Delta.x, 0.0f);
        if(ResultRotation.x >= 90.0f && ResultRotation.x <= 180.0f) {
            ResultRotation.x = 90.0f;
        }
        if(ResultRotation.x >= 180.0f && ResultRotation.x <= 270.0f) {
            ResultRotation.x = 270.0f;
        }
        this.transform.eulerAngles = Vector3.Lerp(this.transform.eulerAngles, ResultRotation, 10.0f * Time.deltaTime);
        PlayerManager.Instance.OffsetWeaponRotation(new Vector3(0f, Delta.x, 0f) * 2f * Time.deltaTime);
    }
    public void SetWantedRotationPlayer(Vector2 Delta) {
        // Vertical input is cut to 70%, then scaled. Calls add up until FixedUpdate applies and
        // clears them.
        Delta.y -= Delta.y * 0.3f;
        WantedRotation -= Delta * Time.deltaTime * GameManager.Instance.RotationSensitivity;
    }
    public Vector2 AimAssistCalculations() {
        List<int> EnemyIDs = PoliceMissionManager.Instance.GetActiveAI(true);
        float LastDistance = float.MaxValue;
        Vector2 Result = Vector2.zero;
        for(int i = 0; i < EnemyIDs.Count; i++) {
            EnemyCharacterHandler Handle = EnemyCharacterManager.Instance.CurrentActiveEnemies[EnemyIDs[i]].GetComponent<EnemyCharacterHandler>();
            Vector3 EnemyPos = CameraManager.Instance.MainCamera.WorldToScreenPoint(Handle.transform.position + Vector3.up * 1.5f);
            Vector2 ScreenPos = CameraManager.Instance.MainUICamera.WorldToScreenPoint(CameraManager.Instance.CrosshairWidget.cachedTransform.position);
            float Distance = Vector2.Distance(ScreenPos, EnemyPos);
            // Picks the enemy in front of the camera whose point 1.5 above its pivot is nearest the
            // crosshair, within 50 px.
            if(Distance <= 50f && Distance < LastDistance && EnemyPos.z > 0f) {
                Result = (Vector2)EnemyPos - ScreenPos;
                LastDistance = Distance;
            }
        }
        // With no enemy chosen, LastDistance stays at float.MaxValue and zero is returned.
        // Otherwise the screen offset is scaled by 0.85 × deltaTime.
        if(LastDistance <= 50f) {
            return Result * (Time.deltaTime * 0.85f);
        }
        return Vector2.zero;
    }
    public Vector3 GetPosition() {
        return this.transform.position;
    }
    public Quaternion GetRotation() {
        return this.transform.rotation;
    }
    public Vector3 GetCameraPosition() {
        return CameraTransform.position;
    }
    public Quaternion GetCameraRotation() {
        return CameraTransform.rotation;
    }
}
