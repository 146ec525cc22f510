// Stand-in for the EVP vehicle physics package (outside code, not available): the car's sound sources.
using UnityEngine;

namespace EVP {
	/// <summary>
	/// The car's warning, fire and siren sounds, set in the Inspector; any may be left empty.
	/// </summary>
	public class VehicleAudio : MonoBehaviour {

		public AudioSource WarningTone;
		public AudioSource BurningSound;
		// No StingerSiren means the car has no siren.
		public AudioSource StingerSiren;
		public AudioSource WailSiren;
		public AudioSource YelpSiren;
	}
}
