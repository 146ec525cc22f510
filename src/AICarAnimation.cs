/*
 * Gives an AI vehicle a health pool that scales with the player's net completed jobs. Each frame,
 * it compares the nav agent's accumulated damage against that pool to turn on smoke and to trigger
 * a one-time crash.
 */
using UnityEngine;


public class AICarAnimation : MonoBehaviour
{
    public AINavAgent AgentScript { get; set; }
    public Transform SelfVehicle;
    public float VehicleHealth { get; set; }

    void Awake()
    {
        AgentScript = SelfVehicle.GetComponent<AINavAgent>();

        // Net difficulty is completions minus failures, floored at zero; 5 completed and 1 failed
        // gives 4.
        var TotalJobDifficulty = Mathf.Clamp(PoliceMissionManager.Instance.TotalJobsCompleted - PoliceMissionManager.Instance.TotalJobsFailed, 0, int.MaxValue);
        if (PoliceMissionManager.Instance.ActiveMissionType == PoliceMissionManager.MissionTypes.Escort_Car)
        {
            // Escort cars gain half as much; a difficulty of 4 gives 1200 here against 1400 otherwise.
            VehicleHealth = 1000f + ((50f * TotalJobDifficulty * TotalJobDifficulty) / 4f);
        }
        else
        {
            // Health grows with the square of difficulty, so a difficulty of 0 keeps the base
            // 1000.
            VehicleHealth = 1000f + ((50f * TotalJobDifficulty * TotalJobDifficulty) / 2f);
        }
    }

    void LateUpdate()
    {
        if (AgentScript.DamageAmount >= VehicleHealth)
        {
            DoCrash();
        }

        // Smoke turns on from three quarters of health onward and is never switched off here.
        if ((AgentScript.DamageAmount / VehicleHealth) >= 0.75f)
        {
            AgentScript.SetSmoke(true);
        }
    }

    public void DoCrash()
    {
        // The Crashed flag makes the repeated per-frame calls after health runs out do nothing
        // further.
        if (!AgentScript.Crashed)
        {
            AgentScript.Crashed = true;

            if (PoliceMissionManager.Instance.ActiveMissionType == PoliceMissionManager.MissionTypes.CarChase_Car)
            {
                PoliceMissionManager.Instance.JobState = 4;
            }
        }
    }
}
