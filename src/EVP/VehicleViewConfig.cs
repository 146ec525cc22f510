/*
 * Public view settings with defaults, edited in the Unity inspector; the class has no behavior.
 */
using UnityEngine;

namespace EVP{
	public class VehicleViewConfig : MonoBehaviour {
		
		public float viewDistance = 10.0f;
		public float viewHeight = 3.5f;
		public float viewDamping = 3.0f;
		public Transform lookAtPoint;
		public Transform driverView;
		public float viewMinDistance = 3.8f;
		public float viewMinHeight;
	}

}
