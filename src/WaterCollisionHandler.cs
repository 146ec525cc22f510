/*
 * Tracks whether this vehicle's rigidbody is inside a trigger tagged Water. Entering caps the
 * speed at 50 and plays a splash sound. While the vehicle stays in water during play, Update
 * raises drag and passes a depth-scaled hydrolock amount to VehicleManager each frame. Leaving the
 * water or disabling the component clears the flags and the stored hydrolock value and sets drag
 * to zero.
 */
using UnityEngine;

public class WaterCollisionHandler : MonoBehaviour
{
    private Rigidbody SelfRigidbody;
    private float EngineHydroLockPercent;


    public bool IsTouchingWater { get; set; }
    public bool HasScriptTriggered { get; set; }



    private void Awake()
    {
        SelfRigidbody = GetComponent<Rigidbody>();
    }
    public void VehicleResetWaterState()
    {
        IsTouchingWater = false;
        HasScriptTriggered = false;
        EngineHydroLockPercent = 0.0f;
        // Drag and angular drag are set to zero, not restored to any earlier value.
        SelfRigidbody.drag = 0.0f;
        SelfRigidbody.angularDrag = 0.0f;
    }
    private void OnTriggerEnter(Collider HitCollider)
    {
        if (HitCollider.CompareTag("Water"))
            OnWaterCollisionEnter(HitCollider.name);
    }
    private void OnTriggerExit(Collider HitCollider)
    {
        if (HitCollider.CompareTag("Water"))
            OnWaterCollisionExit();
    }
    public void OnWaterCollisionEnter(string DebugObjName = "")
    {
        IsTouchingWater = true;
        // ClampMagnitude keeps the direction of travel and only shortens speeds above 50.
        SelfRigidbody.velocity = Vector3.ClampMagnitude(SelfRigidbody.velocity, 50.0f);
        SoundManager.Instance.PlaySound(SoundManager.SoundList.WaterSplash, transform.position, 1.0f, 1.0f, false);
    }
    public void OnWaterCollisionExit()
    {
        VehicleResetWaterState();
    }
    public void OnDisable()
    {
        VehicleResetWaterState();
    }
    private void Update()
    {
        // Once HasScriptTriggered is set, the water effects stop until VehicleResetWaterState
        // clears it.
        if (ScreenManager.Instance.IsIngame() == false || HasScriptTriggered == true)
            return;
        if (IsTouchingWater == true)
        {
            SelfRigidbody.drag = 2.0f;
            SelfRigidbody.angularDrag = 1.5f;
            // The depth factor runs from 0 at y=0 to 1 at y=-7. At y=-3.5 it is 0.5, so hydrolock
            // grows by 0.275 per second of deltaTime. At or above y=0 it adds nothing.
            VehicleManager.Instance.HydrolockVehicle(Time.deltaTime * Mathf.InverseLerp(0.0f, -7.0f, transform.position.y) * 0.55f);
        }
    }
}
