// Stand-in for the EVP vehicle physics package (outside code, not available): the car's driving controller.
using System.Linq;
using UnityEngine;

namespace EVP {
	/// <summary>
	/// Each physics step the inputs accelerate, brake, reverse and turn the car on its Rigidbody while a
	/// wheel touches the ground; grip takes out the sideways slide.
	/// </summary>
	public class VehicleController : MonoBehaviour {

		public Wheel[] wheels = new Wheel[0];
		// Speeds in m/s, accelerations in m/s², the steering angle in degrees.
		public float maxSpeedForward = 27.78f;
		public float maxSpeedReverse = 12f;
		public float maxAcceleration = 4f;
		public float maxDeceleration = 8f;
		// 0..1: how long the pull holds up as the speed nears its top; higher pulls harder at speed.
		public float forceCurveShape = 0.5f;
		// Sideways grip in g.
		public float tireFriction = 1f;
		public float maxSteerAngle = 35f;

		// Held for one physics step, then cleared: throttle, brake and handbrake 0..1, steer -1..1.
		public float throttleInput, brakeInput, handbrakeInput, steerInput;

		// Sideways speed (m/s) left after the tires' grip in the last step.
		public float sidewaysSlip { get; private set; }

		private Rigidbody body;

		void Awake() {
			body = GetComponent<Rigidbody>();
		}

		// Along the car, negative in reverse (m/s).
		public float speed {
			get { return Vector3.Dot(body.velocity, transform.forward); }
		}

		void FixedUpdate() {
			if (wheels.Any(w => w.wheelCollider.isGrounded)) {
				float dt = Time.fixedDeltaTime, s = speed, g = -Physics.gravity.y;
				Vector3 v = body.velocity;

				// Throttle drives forward and brakes a reversing car; brake slows a car going forward and
				// reverses a stopped one. Without pedals it rolls out at 0.1 g.
				float pull = s < -0.1f ? 0f : throttleInput * Pull(s / maxSpeedForward);
				float back = s > 0.1f ? 0f : brakeInput * Pull(-s / maxSpeedReverse);
				float stop = (s > 0.1f ? brakeInput : s < -0.1f ? throttleInput : 0f) + handbrakeInput;
				float roll = throttleInput + brakeInput == 0f ? 0.1f * g : 0f;
				s = Mathf.MoveTowards(s + (pull - back) * maxAcceleration * dt, 0f, (stop * maxDeceleration + roll) * dt);

				// Turns like a bicycle, yaw rate = speed × tan(steer angle) / wheelbase, up to what the grip
				// (tireFriction g, less on the handbrake) holds; past that the front tires slide.
				float grip = tireFriction * g * (1f - 0.5f * handbrakeInput), limit = grip / Mathf.Max(Mathf.Abs(s), 1f);
				float wheelbase = Mathf.Max(1f, wheels.Max(w => Z(w)) - wheels.Min(w => Z(w)));
				float want = s * Mathf.Tan(Mathf.Clamp(steerInput, -1f, 1f) * maxSteerAngle * Mathf.Deg2Rad) / wheelbase;
				float yaw = Mathf.Clamp(want, -limit, limit);
				Vector3 up = transform.up, moved = transform.forward * s + transform.right * Vector3.Dot(v, transform.right) + up * Vector3.Dot(v, up);
				transform.rotation = Quaternion.AngleAxis(yaw * Mathf.Rad2Deg * dt, up) * transform.rotation;

				// Seen from the new heading the old motion slides sideways; the grip takes that out.
				float side = Mathf.MoveTowards(Vector3.Dot(moved, transform.right), 0f, grip * dt);
				sidewaysSlip = Mathf.Abs(side) + Mathf.Abs(want - yaw) * wheelbase;
				body.velocity = transform.forward * Vector3.Dot(moved, transform.forward) + transform.right * side + up * Vector3.Dot(moved, up);
			}
			else {
				sidewaysSlip = 0f;
			}

			throttleInput = brakeInput = handbrakeInput = steerInput = 0f;
		}

		// Share of the full pull at this fraction of the top speed: none at the top.
		private float Pull(float fraction) {
			return 1f - System.MathF.Pow(Mathf.Clamp01(fraction), 4f * forceCurveShape);
		}

		private float Z(Wheel w) {
			return transform.InverseTransformPoint(w.wheelCollider.transform.position).z;
		}
	}
}
