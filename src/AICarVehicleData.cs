using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Path-following state for one traffic car; CurPathId and CornerId index into GeneratedPath and
/// Path.corners, so both must be reset whenever either list is replaced.
/// </summary>
[System.Serializable]

public class AICarVehicleData
{
    // This is a seperate script to handle variables for AI traffic.
    public int CurPathId;
    public int CornerId;
    public bool HasReachedDestination; // This is a seperate flag only used for the AI traffic path.
    public bool HasPathGenerated;
    public NavMeshPath Path { get; set; } // This "agent path" is calculated each time the AI wants to go to it's wanted path position.
    public List<Vector3> GeneratedPath = new List<Vector3>(); // This list holds every single position the AI wants to go to in the AI traffic path.
    public float DistanceToReachWaypoint = 15f; // This variable is used for both Agent and the AI traffic path to output when what position the AI wants to go to.
}
