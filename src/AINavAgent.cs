using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Drives one AI car each frame: it works out inputs from the navmesh path and a rotating
/// sphere-cast fan, then applies them to the wheel colliders.
/// </summary>
public class AINavAgent : MonoBehaviour
{
    // This is the navigation agent for vehicles.
    [HideInInspector]
    public List<Vector3> GeneratedPaths = new List<Vector3>();
    [HideInInspector]
    public List<Vector3> StoredBestRunawayPath = new List<Vector3>();
    public Rigidbody SelfRigidbody;
    public Vector3 WantedLocation;
    private float Timer;
    private int CurPathId;
    public bool DrawDebugMarkers;
    /// <summary>
    /// The angle in degrees between neighbouring sensor rays; the ray count and the left/right
    /// weight of each ray are derived from it.
    /// </summary>
    private float AngleInc = 5f;
    public int PointsToGenerate = 100;
    public float MaxTurnAngle = 60f;
    public Transform[] WheelTransforms;
    public WheelCollider[] FrontWheels;
    public WheelCollider[] RearWheels;
    public Vector3 CenterOfMass;
    public float RigidbodyDrag = 0.05f;
    public float ForwardStiffness;
    public float SidewaysStuffness;
    [Header("Public exposed inputs (DEBUG)")]
    public float InputAcceleration;
    public float InputBrake;
    public float InputHorizontal;
    public float InputVertical;
    public float InputNitro;
    public float Speed;
    public float WantedRPM;
    public float RaycastHorizontalAdjustment;
    public float RaycastSpeedAdjustment;
    public bool WantToReverse;
    public float WantToReverseTimer;
    private bool WantFullStop;
    [Space]
    public float MaxSteer = 20f;
    public float LowMaxSpeed = 20f;
    public float HighMaxSpeed = 100f;
    public float TimeToReachFullMaxSpeed = 10f;
    public float SpeedPercentLimitSteer = 0.7f;
    public float MaxSteerLimit = 0.9f;
    public float DistanceToReachWaypoint = 15f;
    private float Slip = 1f;
    private float Drag = 1f;
    public float ForceAmount = 5500f;
    [HideInInspector]
    public NavMeshPath Path;
    private int CornerId;
    public ParticleSystem SmokeParticles;
    private ParticleSystem.EmissionModule SmokeEmision;

    public bool Crashed { get; set; }
    public bool Grounded { get; set; }
    public float DamageAmount { get; set; }

    private Vector3 LastVelocity;
    private Vector3 LastAngularVelocity;
    private int TotalWorldCollisions;
    /// <summary>
    /// The first part's material is copied to all the others, so every listed renderer ends up
    /// sharing one material instance.
    /// </summary>
    public List<Renderer> VehicleParts = new List<Renderer>(); // These renders or direct mesh objects are referenced theough the VEHICLE SCRIPT. This is because calculating every single mesh rather then putting them in this list and editing the colour will result in dramatically lower framerates.
    private List<float> RaycastHitDistance = new List<float>();
    public float VisionAngle = 65f;
    public bool IsWantedPathTypeAI;

    private int CurRaycastId;
    public LayerMask RayHitLayers;
    /// <summary>
    /// One entry for each of WheelTransforms, filled in VehicleInitialSetup.
    /// </summary>
    private Vector3[] InitialWheelRotations = new Vector3[4];

    private bool IsHandbrakeActive;
    private float RPMPercent;
    private float SpeedPercent;

    public bool HasReachedDestination { get; set; }
    public float MaxSpeed { get; set; }

    private void Awake()
    {
        // Setting up the smoke effect emission module.
        SmokeEmision = SmokeParticles.emission;

        // Performing required initial setup.
        VehicleInitialSetup();
    }

    public void SetVehicleColour(Color NewColour)
    {
        // This null check is required as there's a special case where the vehicle wont appear in certain direction (due to an AI with no vehicle parts).
        if (VehicleParts.Count > 0)
        {
            // Reading .material creates a per-renderer instance, so the recolour never touches the
            // shared asset material.
            Material PartMaterial = VehicleParts[0].material;
            PartMaterial.color = NewColour;

            foreach (Renderer Part in VehicleParts)
                Part.material = PartMaterial;
        }

        else
            Debug.Log("Could not set vehicle colour because no parts were assigned!");
    }

    /// <summary>
    /// The order here matters: inputs are computed first, then applied to the wheels, and the ray
    /// sweep is updated afterwards, so steering works from sensor distances read on an earlier
    /// frame.
    /// </summary>
    private void Update()
    {
        VehicleUpdate();
        VehicleMovement();
        UpdateRaycast();
    }

    /// <summary>
    /// Puts back the velocities recorded in the last FixedUpdate, for use after something has
    /// altered the rigidbody's motion.
    /// </summary>
    public void RestoreLastVelocities() { SelfRigidbody.velocity = LastVelocity; SelfRigidbody.angularVelocity = LastAngularVelocity; }

    /// <summary>
    /// Grounded is cleared first and only set again if some wheel touches the ground, so if no
    /// wheel touches it stays false.
    /// </summary>
    public void VehicleMovement()
    {
        // This is the main script which controls the overall vehicle movement.
        Grounded = false;

        foreach (var W in FrontWheels)
        {
            // This equially separates the motor torque for both wheel colliders given by the inputs from the AI.
            W.motorTorque = WantedRPM / 2;

            // Making sure the vehicle doesn't brake during a handbrake as handbrake is "brake torque" itself.
            if (IsHandbrakeActive == false)
                W.brakeTorque = InputBrake * ForceAmount * (WantFullStop == true ? 3f : 1f);

            // Turning of the brake during a handbrake.
            else W.brakeTorque = 0f;

            // This is the main formula used with the inputs from (probably) artifical steer (also adding more calculations of maximum steering formula).
            W.steerAngle = Mathf.MoveTowardsAngle(W.steerAngle, InputHorizontal * MaxSteer * Mathf.Clamp((1f - (SpeedPercent - SpeedPercentLimitSteer) * (1f / (1f - SpeedPercentLimitSteer))), MaxSteerLimit, 1f), 50f * Time.deltaTime);

            // This is a small sharp cornring formula which is based on using handbrake.
            if (IsHandbrakeActive == true)
            {
                // WheelFrictionCurve is a struct, so it has to be copied, changed and assigned
                // back; setting the field directly would change only a temporary copy.
                WheelFrictionCurve Test = W.forwardFriction; // This might be really confising but this is the ONLY WAY (for now of course if Unity devs don't read this forum or anyone else actually changes the structure in the future) to change a property in a "nested" point.
                Test.stiffness = ForwardStiffness / Slip;
                W.forwardFriction = Test;

                Test = W.sidewaysFriction;
                Test.stiffness = SidewaysStuffness / Slip;
                W.sidewaysFriction = Test;
            }

            else
            {
                WheelFrictionCurve Test = W.forwardFriction;
                Test.stiffness = ForwardStiffness / Slip;
                W.forwardFriction = Test;

                Test = W.sidewaysFriction;
                Test.stiffness = SidewaysStuffness / Slip;
                W.sidewaysFriction = Test;
            }

            // Making sure the vehicle isn't airborne by using "IsGrounded" wheel collider function and checking every single wheel.
            if (W.isGrounded == true) Grounded = true;
        }

        // This is the same principle as with the front wheels.
        foreach (var W in RearWheels)
        {
            // The rear wheels get the full WantedRPM, while the front wheels get half of it.
            W.motorTorque = WantedRPM;

            if (IsHandbrakeActive == false)
            {
                W.brakeTorque = InputBrake * ForceAmount * (WantFullStop == true ? 3f : 1f);

                // Both branches move Slip back towards 1, but when the car is moving the approach
                // is ten times slower.
                if (Speed > 1f) { Slip = Mathf.Lerp(Slip, 1f, 0.002f); } else { Slip = Mathf.Lerp(Slip, 1.0f, 0.02f); }
            }

            else { W.brakeTorque = InputBrake * ForceAmount; Slip = Mathf.Lerp(Slip, 3f, (Mathf.Abs(InputAcceleration) * 0.9f)); }
                
            // Until this point, we changing the slip in the nested point in the wheel collider which we can't access (unlike steering angle) while driving.
            WheelFrictionCurve Test = W.forwardFriction;
            Test.stiffness = ForwardStiffness / Slip;
            W.forwardFriction = Test;

            Test = W.sidewaysFriction;
            Test.stiffness = SidewaysStuffness / Slip;
            W.sidewaysFriction = Test;

            if (W.isGrounded == true) Grounded = true;
        }

        // This is used to calculate how much the wheels will be spin in air without any other parameters.
        WantedRPM = WantedRPM * (1f - InputBrake);
    }

    private void FixedUpdate()
    {
        // This makes sure the vehicle doesn't flip inside out when it is moved.
        if(SelfRigidbody.constraints == RigidbodyConstraints.FreezeRotationZ) {
            // This only acts while the Z rotation is frozen; it rewrites the rotation with the
            // roll set to zero.
            Vector3 RestoreRotation = new Vector3(SelfRigidbody.rotation.eulerAngles.x, SelfRigidbody.rotation.eulerAngles.y, 0f);
            SelfRigidbody.MoveRotation(Quaternion.Euler(RestoreRotation));
        }

        // This snapshot is what RestoreLastVelocities puts back.
        LastVelocity = SelfRigidbody.velocity;
        LastAngularVelocity = SelfRigidbody.angularVelocity;
    }

    private void OnCollisionEnter(Collision Col)
    {
        // This function is a placeholder only used for water.
        if (Col.collider.gameObject.CompareTag("Water"))
            DamageAmount = DamageAmount + 10000f;

        OnCrash(Col);
        TotalWorldCollisions++;
    }

    private void OnCollisionExit(Collision Col) { TotalWorldCollisions--; }

    public void SetSmoke(bool WantEnabled)
    {
        // This only toggles the smoke effuct.
        if (SmokeEmision.enabled != WantEnabled)
            SmokeEmision.enabled = WantEnabled;
    }

    public void OnWeaponAttack(float Damage)
    {
        // Applying weapon damage to the vehicle.
        DamageAmount = DamageAmount + (Damage * 35f);
    }

    private void OnCrash(Collision Col)
    {
        // Only collisions with objects on a layer contained in RayHitLayers do any damage.
        if((int)RayHitLayers == ((int)RayHitLayers | (1 << Col.gameObject.layer)))
        {
            // A single impact adds between 30 and 75 damage, whatever the actual impact speed; a ram
            // by the player's car adds it times the car's strength + 0.5.
            DamageAmount = DamageAmount + Mathf.Clamp(Col.relativeVelocity.magnitude, 30f, 75f) * (Col.gameObject.CompareTag("Player") == true ? VehicleManager.Instance.GetActiveVehicle().Strength + 0.5f : 1f);
        }
    }

    private void UpdateDestination()
    {
        // Updating paths, however, this is always done in this version of the asset.
        CurPathId++;
        // Clearing Path makes the next CalculateAIInputs build a new navmesh route to
        // GeneratedPaths[CurPathId].
        Path = null;
    }

    private void VehicleInitialSetup()
    {
        // Adding extra center of mass to the original one if the author wants to for custom vehicles if they need to.
        SelfRigidbody.centerOfMass = SelfRigidbody.centerOfMass + CenterOfMass;

        // Setting up initial wheel rotations for each mesh to put them back to norma after rotating them.
        InitialWheelRotations = new Vector3[WheelTransforms.Length];
        for (int i = 0; i < WheelTransforms.Length; i++)
            InitialWheelRotations[i] = WheelTransforms[i].localEulerAngles;

        // Making sure all AI cars have the same max speed at the beginning.
        MaxSpeed = LowMaxSpeed;
    }

    private void DoAIInputCalculations(Vector3 FromPos, Vector3 TargetPos, out float Distance)
    {
        Vector2 Direction = new Vector2(FromPos.x, FromPos.z) - new Vector2(TargetPos.x, TargetPos.z);
        // 57.29578 converts radians to degrees; the 90 degree shift lines the atan2 angle up with
        // the car's yaw.
        float AngleToTarget = Mathf.Atan2(Direction.y, Direction.x) * 57.29578f + (transform.localEulerAngles.y - 90f);

        AngleToTarget = -FixDegrees(AngleToTarget);
        Distance = Vector3.Distance(FromPos, TargetPos);
        RaycastSpeedAdjustment = 1f;


        // For now, we do really cool stuff behind the scenes with the rays to determine which way we steer.
        float RaycastCalculationSum = 0f;
        bool WantToSlowDownALot = false;

        for(int i = 0; i < RaycastHitDistance.Count; i++) {
            if(RaycastHitDistance[i] >= 0f) {
                // This maps ray i across the fan from +1 at the far left edge to -1 at the right
                // edge; a ray pointing straight ahead gives 0.
                float RaycastInputMult = -((AngleInc * i) / VisionAngle * 2f - 1f);

                if (Mathf.Approximately(RaycastInputMult, 0f) == false) {
                    float RaycastMultValue = RaycastInputMult >= 0f ? 1f : -1f;
                    // Side rays are flipped so that the ones nearest the centre push hardest, away
                    // from their own side.
                    RaycastInputMult = (RaycastInputMult >= 0f ? 1f : -1f) - RaycastInputMult + (RaycastInputMult >= 0f ? 0.1f : -0.1f);

                    if (RaycastMultValue == -1f)
                        RaycastInputMult = Mathf.Clamp(RaycastInputMult, RaycastMultValue, 0f);

                    else RaycastInputMult = Mathf.Clamp(RaycastInputMult, 0f, RaycastMultValue);

                    float Calcullation = RaycastInputMult * (1f - RaycastHitDistance[i] / 15f);
                    
                    // A hit further off pushes less: at 15 units the ray adds nothing.
                    if (RaycastMultValue == -1f)
                        Calcullation = Mathf.Clamp(Calcullation, RaycastMultValue, 0f);

                    else Calcullation = Mathf.Clamp(Calcullation, 0f, RaycastMultValue);

                    RaycastCalculationSum += Calcullation;
                }

                else
                {
                    RaycastInputMult = RaycastInputMult + (InputHorizontal <= 0f ? -0.25f : 0.25f);

                    // The centre ray sets the speed factor: at 15 it is 0.5, at 7.5 it is 0, and
                    // at 0 it is -0.5 (which then becomes -0.25).
                    RaycastSpeedAdjustment = Mathf.Clamp(RaycastHitDistance[i] / 15f - 0.5f, -1f, 1f);

                    if (RaycastSpeedAdjustment <= 0f) { RaycastSpeedAdjustment = RaycastSpeedAdjustment + 0.25f;
                        if (RaycastSpeedAdjustment >= 0f) RaycastSpeedAdjustment = 0f; }

                    WantToSlowDownALot = RaycastHitDistance[i] <= 10f;
                    RaycastCalculationSum += RaycastInputMult * (1f - RaycastHitDistance[i] / 15f / 2f);
                }
            }
        }

        // The car is judged stuck if something blocks close ahead, or if it is pushing the
        // throttle while almost still; that must last one second before it reverses.
        if(RaycastSpeedAdjustment < 0f || WantToSlowDownALot == true || (InputAcceleration >= 0.5f && Mathf.Abs(Speed) < 1f)) {
            WantToReverseTimer = WantToReverseTimer + Time.deltaTime;

            // Setting the timer to 3 means the reverse then lasts about three seconds.
            if (WantToReverseTimer >= 1f) { WantToReverse = true; WantToReverseTimer = 3f; }
        }

        else {
            if (WantToReverse == true) {
                WantToReverseTimer = WantToReverseTimer - Time.deltaTime;

                // The -8 value holds off another reverse for a while, because the timer has to
                // climb back up past 1 first.
                if (WantToReverseTimer < 0f) { WantToReverse = false; WantToReverseTimer = -8f; }
            }

            else WantToReverseTimer = Mathf.MoveTowards(WantToReverseTimer, 0f, Time.deltaTime);
        }

        RaycastCalculationSum = Mathf.Clamp(RaycastCalculationSum, -1f, 1f);
        RaycastHorizontalAdjustment = RaycastCalculationSum;

        // A 45 degree error to the target gives full steering lock; the avoidance term is only
        // added while the car is going forward.
        InputHorizontal = Mathf.Clamp((AngleToTarget / 45f) + (WantToReverse == false ? RaycastHorizontalAdjustment * 1f : 0f), -1f, 1f);

        if(WantToReverse == false) {
            RaycastSpeedAdjustment = Mathf.Clamp(RaycastSpeedAdjustment, 0.1f, 1f);
            // Sharp steering at high speed cuts throttle, and once Speed is past MaxSpeed the
            // upper limit drops to 0, so the car can coast but not accelerate.
            InputAcceleration = Mathf.Clamp(1f - Mathf.Abs(InputHorizontal * (Speed / MaxSpeed) * 2f), -1f, Speed <= MaxSpeed ? 1f : 0f) * RaycastSpeedAdjustment; }

        else {
            // When reversing the steering is mirrored, so the back of the car swings away from the
            // target.
            InputAcceleration = -1f; InputHorizontal = -InputHorizontal;
        }
    }

    private void CalculateAIInputs()
    {
        // The car holds a full stop when it has reached the end of its path, when it has crashed,
        // or when it is path-type AI and the mission is not in pursuit.
        if( (HasReachedDestination == true && IsWantedPathTypeAI == true) || (Crashed == true || (IsWantedPathTypeAI == true && PoliceMissionManager.Instance.JobState != STATE_POLICE.PURSUIT))) {
            InputAcceleration = 0f;
            InputBrake = 1f;
            InputNitro = 0f;
            InputVertical = 0f;
            WantedRPM = 0f;

            WantFullStop = true;
            return;
        }

        InputBrake = 0f;
        WantFullStop = false;

        // A car that is not path-type AI loops back to waypoint 1 instead of stopping at the end.
        if(HasReachedDestination == true && IsWantedPathTypeAI == false) { CurPathId = 1; HasReachedDestination = false; }

        // In path mode the last waypoint is steered to directly, with no navmesh route built to
        // it.
        bool IsAIPathModeWithLastPath = IsWantedPathTypeAI == true && CurPathId == GeneratedPaths.Count - 1;

        if (Path != null) {
            if (Path.status == NavMeshPathStatus.PathComplete) {
                // An empty corner list throws the path away so that one is built again next frame.
                if(Path.corners.Length <= 0) {
                    Path = null; return;
                }
            
                DoAIInputCalculations(SelfRigidbody.position, Path.corners[CornerId], out float DistanceWaypoint);

                if(DistanceWaypoint < DistanceToReachWaypoint) {
                    CornerId++;

                    if (CornerId >= Path.corners.Length)
                        UpdateDestination();
                }
            }

            else if(Path.status == NavMeshPathStatus.PathPartial) { Path = null; }

            else if (Path.status == NavMeshPathStatus.PathInvalid) { Path = null; }
        }

        else {
            if(IsAIPathModeWithLastPath == true) {
                DoAIInputCalculations(SelfRigidbody.position, GeneratedPaths[CurPathId], out float DistanceWaypoint);

                if (DistanceWaypoint < DistanceToReachWaypoint) {
                    CornerId++;

                    if (Path == null || CornerId >= Path.corners.Length) UpdateDestination();
                }
            }

            else
            {
                if (CurPathId < GeneratedPaths.Count) {
                    Path = new NavMeshPath();
                    NavMeshHit HitSelf = new NavMeshHit();
                    NavMeshHit HitTarget = new NavMeshHit();

                    if (NavMesh.SamplePosition(SelfRigidbody.position, out HitSelf, 50f, -1) == false)
                        HasReachedDestination = true;  

                    if (NavMesh.SamplePosition(GeneratedPaths[CurPathId], out HitTarget, 50f, -1) == false)
                        HasReachedDestination = true;

                    if (NavMesh.CalculatePath(HitSelf.position, HitTarget.position, -1, Path) == false)
                        HasReachedDestination = true;

                    // Corner 0 is the sampled start point, so following begins at corner 1.
                    CornerId = 1;
                }

                else HasReachedDestination = true;
            }
        }
    }

    private void UpdateRaycast() {
        // With the defaults, 65 / 5 rounds up to 13 rays; only one ray is cast each frame, so a
        // full sweep takes 13 frames.
        int TotalRays = Mathf.CeilToInt(VisionAngle / AngleInc);

        Vector3 RayStartPos = transform.position;

        // The list is filled only once, so changing VisionAngle or AngleInc at runtime would not
        // resize it.
        if (RaycastHitDistance.Count == 0)
        {
            for (int i = 0; i < TotalRays; i++)
                RaycastHitDistance.Add(-1f); // -1f = NULL.
        }

        Vector3 RayTargetPos = RayStartPos + (Quaternion.AngleAxis(AngleInc * CurRaycastId - VisionAngle / 2f, Vector3.up) * transform.forward);
        Vector3 Direction = (RayTargetPos - RayStartPos).normalized;

        // The cast reaches 15 units, the same length that the distance fractions in
        // DoAIInputCalculations divide by.
        if(Physics.SphereCast(RayStartPos, 1f, Direction, out RaycastHit ResultHit, 15f, (int)RayHitLayers) == true)
        {
            RaycastHitDistance[CurRaycastId] = ResultHit.distance;
        } else RaycastHitDistance[CurRaycastId] = -1f;

        CurRaycastId = (CurRaycastId + 1 < TotalRays) ? CurRaycastId + 1 : 0;
    }

    private void VehicleUpdate()
    {
        // This executed EVERY SINGLE FRAME, like all other updates but this is just a usefull one separated from the actual updates.
        if (MaxSpeed < HighMaxSpeed)
            MaxSpeed = (MaxSpeed + ((Time.deltaTime * (HighMaxSpeed - MaxSpeed)) / TimeToReachFullMaxSpeed)) < HighMaxSpeed ? (MaxSpeed + ((Time.deltaTime * (HighMaxSpeed - MaxSpeed)) / TimeToReachFullMaxSpeed)) : HighMaxSpeed;

        // Calculating inputs to be sent over to the sensetive controller
        CalculateAIInputs();

        // Calculating the speed in MPH and applying it to the "Speed" property.
        Speed = Mathf.MoveTowards(Speed, transform.InverseTransformDirection(SelfRigidbody.velocity).z * 2.23694f, 50f * Time.deltaTime);

        // Animating wheels according to its speed in MPH to make wheel rotations for more realistic.
        foreach (Transform T in WheelTransforms)
            T.Rotate(Vector3.right * Speed * 70f * Time.deltaTime);

        // Only the first two wheel meshes are turned for steering.
        Vector3 WheelMeshProperty = new Vector3(WheelTransforms[0].localEulerAngles.x, (InitialWheelRotations[0].y + (InputHorizontal * MaxSteer)), 0f);
        WheelTransforms[0].localRotation = Quaternion.Lerp(WheelTransforms[0].localRotation, Quaternion.Euler(WheelMeshProperty), Time.deltaTime * 5f);

        if (WheelTransforms.Length >= 4)
        {
            WheelMeshProperty = new Vector3(WheelTransforms[1].localEulerAngles.x, (InitialWheelRotations[1].y + (InputHorizontal * MaxSteer)), 0f);
            WheelTransforms[1].localRotation = Quaternion.Lerp(WheelTransforms[1].localRotation, Quaternion.Euler(WheelMeshProperty), Time.deltaTime * 5f);
        }

        // Not all functions do the required jobs. Otherwise this is just a default handbrake below which is executed when the artifical player wants to break.
        IsHandbrakeActive = (Speed > 30f && (InputAcceleration == -1f));
        // The handbrake only comes on when the car is in full reverse input at more than 30 mph.
        InputBrake = IsHandbrakeActive == false ? InputBrake : 1f;

        if (InputAcceleration != 0f)
        {
            // WantedRPM eases towards its target at 10% per frame; reversing the direction of
            // input first drops it to zero.
            if ((InputAcceleration > 0f && WantedRPM >= 0f) || (InputAcceleration < 0f && WantedRPM <= 0f))
                WantedRPM = ((ForceAmount * InputAcceleration) * 0.1f) + (WantedRPM * 0.9f);

            else WantedRPM = 0f;
        }

        else WantedRPM = 0f;

        // Driving against the current direction of motion brakes hard and lowers Slip to 0.35,
        // which raises the friction stiffness.
        if (Speed > 1f && InputAcceleration < 0f || Speed < -1f && InputAcceleration > 0f) { InputBrake = 1f; Slip = 0.35f; }

        // Values to be returned
        RPMPercent = Mathf.Clamp01(WantedRPM / ForceAmount);
        SpeedPercent = Mathf.Clamp01((Speed / MaxSpeed));
        SelfRigidbody.drag = RigidbodyDrag * Drag;
        Drag = Mathf.Lerp(Drag, 1f, Time.deltaTime);

        // Calculating anti roll!
        if (FrontWheels.Length > 1 && RearWheels.Length > 1)
            CalculateAntiRoll();
    }

    private void CalculateAntiRoll()
    {
        float Travel4WL = 0;
        float Travel4WR = 0;

        WheelHit WH;

        // Only the first two wheels on each axle take part, paired left and right.
        WheelCollider[] WC = new WheelCollider[4] {
            FrontWheels[0],
            FrontWheels[1],
            RearWheels[0],
            RearWheels[1]
        };

        for (int i = 0; i < WC.Length; i += 2) {
            bool groundedL = WC[i].GetGroundHit(out WH);
            if (groundedL)
                Travel4WL = (-WC[i].transform.InverseTransformPoint(WH.point).y - WC[i].radius) / WC[i].suspensionDistance;

            else Travel4WL = 1f;

            bool groundedR = WC[i + 1].GetGroundHit(out WH);
            if (groundedR)
                Travel4WR = (-WC[i + 1].transform.InverseTransformPoint(WH.point).y - WC[i + 1].radius) / WC[i + 1].suspensionDistance;

            else Travel4WR = 1f;

            // A wheel off the ground counts as fully extended (a travel of 1).
            float AntiRollForce = (Travel4WL - Travel4WR) * 100f;

            if (groundedL)
                SelfRigidbody.AddForceAtPosition(WC[i].transform.up * -AntiRollForce, WC[i].transform.position);

            if (groundedR)
                SelfRigidbody.AddForceAtPosition(WC[i + 1].transform.up * AntiRollForce, WC[i + 1].transform.position);
        }
    }

    /// <summary>
    /// This folds the angle to the range -180 to 180 and then shifts it by 180; for example, 10
    /// gives -170.
    /// </summary>
    private float FixDegrees(float input)
    {
        float output = input;

        for (; output < 0; output += 360f) { }
        for (; output > 360f; output -= 360f) { }
        for (; output > 180f; output -= 360f) { }

        if (output < 0) output += 180f; else output -= 180f;
        return output;
    }
}
