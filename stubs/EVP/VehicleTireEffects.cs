// Stand-in for the EVP vehicle physics package (outside code, not available): the tires' skid state.
using UnityEngine;

namespace EVP {
	public class VehicleTireEffects : MonoBehaviour {

		private VehicleController controller;

		void Awake() {
			controller = GetComponent<VehicleController>();
		}

		// True while the car slides sideways faster than threshold (m/s).
		public bool IsTiresSkidding(float threshold) {
			return controller.sidewaysSlip > threshold;
		}
	}
}
