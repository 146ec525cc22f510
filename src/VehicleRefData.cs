/*
 * Holds the references for one vehicle that are assigned in the inspector: horn audio, collider
 * object, AI handler, rigidbody, wheels and hazard-light transforms.
 */
using System.Collections.Generic;
using UnityEngine;

public class VehicleRefData : MonoBehaviour
{
	public AudioSource HornAudio;

	public GameObject ColliderObj;

	public AICarHandler CarHandlerScript;

	public Rigidbody Rigidbody;

	public List<Transform> Wheels = new List<Transform>();

	public Transform HazardLightsOff;

	public Transform HazardLightsOn;
}
