/*
 * Opens a barrier arm while the player, on foot or in the active vehicle, is within 15 units, and
 * closes it otherwise, but only while in game. ArmStatusValue maps onto the arm's X angle from -90
 * to -160, and movement audio plays only while it changes.
 */
using UnityEngine;

public class BarrierHandler : MonoBehaviour
{
    private Vector3 CachedSelfPos;
    private bool ArmWantedOpen; // Default value = false.
    private float ArmStatusValue; // Default value = 0f;
    public Transform BarrierArm;
    public AudioSource BarrierMovementAudio;

    private void Awake()
    {
        // Cached once, so the trigger point stays where the barrier started.
        CachedSelfPos = transform.position;
    }

    private void Update()
    {
        if (ScreenManager.Instance.IsIngame() == false)
            return;

        Vector3 PositionToUse = GameManager.Instance.IsInVehicleMode == false ? PlayerHandler.Instance.GetPosition() : VehicleManager.Instance.GetActiveVehicle().Container.transform.position;
        ArmWantedOpen = Vector3.Distance(PositionToUse, CachedSelfPos) <= 15f;

        if (((ArmStatusValue < 1f && ArmWantedOpen == true) || (ArmStatusValue > 0f && ArmWantedOpen == false)))
        {
            float Increment = Time.deltaTime / 0.75f;
            // A full swing takes 0.75 s. Example: at 60 fps the step is about 0.022, and the value
            // is clamped to 0..1.
            ArmStatusValue = ArmWantedOpen == false ? ArmStatusValue - Increment > 0f ? ArmStatusValue - Increment : 0f : ArmStatusValue + Increment < 1f ? ArmStatusValue + Increment : 1f;

            if (BarrierMovementAudio.isPlaying == false)
                BarrierMovementAudio.Play();

            BarrierMovementAudio.pitch = ArmWantedOpen == false ? 1.2f : 0.8f;
            BarrierArm.localEulerAngles = new Vector3(Mathf.Lerp(-90f, -160f, ArmStatusValue), 0f, 0f);
        }

        else
        {
            if (BarrierMovementAudio.isPlaying == true)
                BarrierMovementAudio.Stop();
        }
    }
}
