/*
 * Each physics step, steers the sibling VehicleController toward a target yaw heading by adding to
 * its steer input.
 */
using UnityEngine;
using EVP;

public class FollowHeading : MonoBehaviour {

	[Range(-180,180)]
	public float heading;
	VehicleController m_vehicle;

	void OnEnable(){
		m_vehicle = GetComponent<VehicleController> ();
	}

	void FixedUpdate(){
		float headingError = Mathf.DeltaAngle (transform.eulerAngles.y, heading);
		// An error of 15° with maxSteerAngle 30 adds 0.5.
		float steer = Mathf.Clamp (headingError / m_vehicle.maxSteerAngle, -1, 1);

		m_vehicle.steerInput += steer;
	}
}
