/*
 * Serializable data linking a WheelCollider and transforms with role flags; only brake starts
 * enabled.
 */
using UnityEngine;

namespace EVP {
	[System.Serializable]
	public class Wheel {

		public WheelCollider wheelCollider;
		public Transform wheelTransform;
		public Transform caliperTransform;
		public bool steer;
		public bool drive;
		public bool brake = true;
		public bool handbrake;	
	}
}
