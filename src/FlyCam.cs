using System;
using UnityEngine;

// Simple flycam that is controlled by mouse and WASD keyboard input
[Serializable]
public class FlyCam : MonoBehaviour
{
	/// <summary>
	/// Degrees of yaw or pitch per unit of mouse axis input.
	/// </summary>
	public float lookSpeed = 15f;

	/// <summary>
	/// Distance moved per frame at full axis input.
	/// </summary>
	public float moveSpeed = 15f;

	// The current yaw
	public float rotationX;

	// The current pitch
	public float rotationY;

	public virtual void Update()
	{
		// Accumulate current yaw/pitch based on Yaw/Pitch input and speeds
		this.rotationX += Input.GetAxis("Mouse X") * this.lookSpeed;
		this.rotationY += Input.GetAxis("Mouse Y") * this.lookSpeed;
		// Make sure we clamp our current pitch so we can't look behind us.
		this.rotationY = Mathf.Clamp (this.rotationY, -90f, 90f);

		// Set our rotation to these new values (Yaw on the world Y axis, pitch on the local X axis)
		base.transform.localRotation = Quaternion.AngleAxis (this.rotationX, Vector3.up);
		// Pitch is applied after yaw, so it tilts about the already-yawed local X axis rather than
		// the world X axis.
		base.transform.localRotation = base.transform.localRotation * Quaternion.AngleAxis (this.rotationY, Vector3.left);

		// Now process Forward/Back (W/S) and Left/Strafe (A/D) movement
		base.transform.position = base.transform.position + base.transform.forward * moveSpeed * Input.GetAxis ("Vertical");
		base.transform.position = base.transform.position + base.transform.right * moveSpeed * Input.GetAxis ("Horizontal");
	}

	public virtual void Main()
	{
	}
}
