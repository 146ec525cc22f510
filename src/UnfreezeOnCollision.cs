/*
 * Holds a physics prop kinematic and asleep at its spawn pose until something hits it, then hands
 * it to the physics simulation. A collision with an object on the Player, EnemyVehicle or Dynamic
 * Props layer unfreezes it once, and so does a weapon hit. ResetObj puts a triggered prop back at
 * its spawn pose whenever the object is re-enabled. Hide and Show only toggle the renderer and
 * leave physics untouched.
 */
using UnityEngine;

public class UnfreezeOnCollision : MonoBehaviour
{
    private Rigidbody SelfRigidbody;
    private Renderer SelfRenderer;
    private Collider SelfCollider;
    private Vector3 SpawnPosition;
    private Quaternion SpawnRotation;
    private bool HasTriggered;

    public bool IsActiveNearCamera { get; set; }

    void Awake()
    {
        // Grab components as needed
        transform.SetParent(null);
        SelfRigidbody = GetComponent<Rigidbody>();
        SelfRenderer = GetComponent<Renderer>();
        SelfCollider = GetComponent<Collider>();
        SpawnPosition = transform.position;
        SpawnRotation = transform.rotation;
        IsActiveNearCamera = true;

        Hide();
        // The init call skips restoring the pose, which has just been saved, and lowers the solver
        // iteration counts to 1.
        ResetObj(true);
    }

    public void ResetObj( bool InitCall = false )
    {
        // An untouched prop is left as it is, so re-enabling it does nothing.
        if ( HasTriggered || InitCall )
        {
            // Reset

            HasTriggered = false;
            SelfRigidbody.isKinematic = true;

            if (!InitCall)
            {
                transform.position = SpawnPosition;
                transform.rotation = SpawnRotation;    
            }
            else
            {
                SelfRigidbody.solverIterations = 1;
                SelfRigidbody.solverVelocityIterations = 1;
            }

            SelfRigidbody.Sleep();
        }
    }

    void OnEnable()
    {
        ResetObj();
    }

    void OnCollisionEnter( Collision Obj )
    {
        // The layer indices are looked up by name on every collision, before the HasTriggered
        // check.
        bool IsPlayer = (Obj.gameObject.layer == LayerMask.NameToLayer("Player"));
        bool IsEnemyCar = (Obj.gameObject.layer == LayerMask.NameToLayer("EnemyVehicle"));
        bool IsDynamicProp = (Obj.gameObject.layer == LayerMask.NameToLayer("Dynamic Props"));

        // Unfreeze the rigidbody
        if ( !HasTriggered )
        {
            if ( IsPlayer || IsEnemyCar || IsDynamicProp )
            {
                SelfRigidbody.isKinematic = false;
                SelfRigidbody.interpolation = RigidbodyInterpolation.Interpolate;

                HasTriggered = true;

                // Only on the hit that unfreezes the prop is the player vehicle, or the enemy
                // car's AINavAgent found up its hierarchy, asked to restore its last velocities.
                if ( IsPlayer )
                {
                    VehicleManager.Instance.RestoreLastPlayerVelocities();
                }
                else if ( IsEnemyCar )
                {
                    AINavAgent FoundNavAgent = Obj.gameObject.GetComponentInParent<AINavAgent>();
                    if ( FoundNavAgent != null )
                    {
                        FoundNavAgent.RestoreLastVelocities();
                    }
                }
            }
        }
    }

    public void OnWeaponAttack( Vector3 HitSource, float ExplosionForce = 100f, float ExplosionRadius = 2f )
    {
        // Unlike a collision, a weapon hit unfreezes the prop no matter what caused it.
        if ( !HasTriggered )
        {
            SelfRigidbody.isKinematic = false;
            SelfRigidbody.interpolation = RigidbodyInterpolation.Interpolate;

            HasTriggered = true;
        }

        // This is applied every collision, even if it's already switched back on
        SelfRigidbody.AddExplosionForce( ExplosionForce, HitSource, ExplosionRadius );
    }

    public void Hide()
    {
        // The null check covers props that have no Renderer.
        if ( SelfRenderer != null )
        {
            SelfRenderer.enabled = false;
        }
    }

    public void Show()
    {
        if ( SelfRenderer != null )
        {
            SelfRenderer.enabled = true;
        }
    }

}
