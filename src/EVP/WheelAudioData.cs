/*
 * Plain data holder of two floats, with no behavior.
 */
using UnityEngine;

namespace EVP { 

	public class WheelAudioData {
		public float lastDownforce;
		public float lastWheelBumpTime;
	}
}
