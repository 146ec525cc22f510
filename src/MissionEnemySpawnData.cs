using UnityEngine;

// One enemy, hostage or enemy vehicle of a mission: it appears at the start of its Bezier and
// walks (or drives) to the end, which is its post.
[System.Serializable]
public class MissionEnemySpawnData
{
    public int WaveId;
    public bool IsVehicle;
    public bool IsHostage;
    public int EnemySeed;
    public int EnemyHeadSeed;
    public Transform HidePos;
    public Bezier Bezier = new Bezier();
}
