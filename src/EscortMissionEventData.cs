using System.Collections.Generic;
using UnityEngine;

// Inspector-filled setup for one escort mission, along with the objects it creates at runtime.
[System.Serializable]
public class EscortMissionEventData
{
    // Inspector references
    public GameObject AIVehicleTemplate;
    public List<string> MissionMessages;
    public List<MissionWaveData> WaveData = new List<MissionWaveData>();
    public List<MissionEnemySpawnData> EnemySpawnData = new List<MissionEnemySpawnData>();

    // Runtime references
    public GameObject SpawnedAIVehicle { get; set; }
    public AICarAnimation CarAnimation { get; set; }
}
