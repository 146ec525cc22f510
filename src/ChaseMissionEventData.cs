/*
 * Serializable mission data: an AI vehicle template, messages and a bonus time set in the
 * inspector, plus runtime properties for the spawned vehicle and its bike or car animation.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ChaseMissionEventData
{
    // Inspector references
    public GameObject AIVehicleTemplate;
    public List<string> MissionMessages;
    public float CompletionBonusTime = 120f;

    // Runtime references
    public GameObject SpawnedAIVehicle { get; set; }
    public AIBikeAnimation BikeAnimation { get; set; }
    public AICarAnimation CarAnimation { get; set; }
}
