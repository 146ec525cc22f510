using UnityEngine;

// One wave of a mission: where the GPS arrow points and the brief shown there.
[System.Serializable]
public class MissionWaveData
{
    public Transform GPSTransform;
    public string MissionMessage;
}
