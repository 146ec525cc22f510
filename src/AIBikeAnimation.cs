using UnityEngine;

// The chased bike: once its damage reaches its health the bike stops and the rider must be
// knocked off.
public class AIBikeAnimation : MonoBehaviour
{
    public AINavAgent BikeScript;
    public GameObject Rider;
    public float VehicleHealth = 1000f;

    void LateUpdate()
    {
        if (!BikeScript.Crashed && BikeScript.DamageAmount >= VehicleHealth)
        {
            // Crashed holds the bike at a full stop.
            BikeScript.Crashed = true;

            if (PoliceMissionManager.Instance.JobState == (int)PoliceMissionManager.JobStates.JobState_Active_AttackStarted)
            {
                PoliceMissionManager.Instance.JobState = (int)PoliceMissionManager.JobStates.JobState_Active_AttackStarted_PlayerNeedsToFall;
            }
        }
    }
}
