/*
 * Serializable settings for one mission: enemy spawn and wave lists, a message text, and a
 * completion bonus time defaulting to 120.
 */
using System.Collections.Generic;

// Inspector-filled setup for one shootout mission.
[System.Serializable]
public class MissionEventData
{
    public List<MissionEnemySpawnData> EnemySpawnData = new List<MissionEnemySpawnData>();
    public List<MissionWaveData> WaveData = new List<MissionWaveData>();
    public string DriveToMissionMessage;
    public float CompletionBonusTime = 120f;
}
