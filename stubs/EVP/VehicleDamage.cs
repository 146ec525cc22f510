// Stand-in for the EVP vehicle physics package (outside code, not available): crash damage and body dents.
using System.Collections.Generic;
using UnityEngine;

namespace EVP {
	/// <summary>
	/// A crash reports its side and strength to the VehicleManager and dents the body mesh around the
	/// contact; the dents are recorded in the save, restored from it and repaired.
	/// </summary>
	public class VehicleDamage : MonoBehaviour {

		// The body mesh that takes the dents.
		public MeshFilter bodyMesh;
		// Crashes slower than this (m/s) are ignored; faster ones do impactDamage per m/s.
		public float minImpactSpeed = 3f;
		public float impactDamage = 0.02f;
		// Vertices within dentRadius of the contact go in by dentPerSpeed per m/s, to at most maxDent.
		public float dentRadius = 0.6f;
		public float dentPerSpeed = 0.01f;
		public float maxDent = 0.3f;

		// The undented vertices, kept from the first dent or restore.
		private Vector3[] original;

		void OnCollisionEnter(Collision collision) {
			ContactPoint contact = collision.contacts[0];
			// Ground contacts and landings (a normal along the car's up) are no crash.
			if (Mathf.Abs(Vector3.Dot(contact.normal, transform.up)) > 0.7f) {
				return;
			}
			float impact = Mathf.Abs(Vector3.Dot(collision.relativeVelocity, contact.normal));
			if (impact < minImpactSpeed) {
				return;
			}

			// Clockwise from the car's front: 90 is the right side, -90 the left.
			Vector3 local = transform.InverseTransformPoint(contact.point);
			VehicleManager.Instance.DamageVehicle(Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg, impact * impactDamage, UseCooldown: true);
			VehicleManager.Instance.PlayerCollisionRegistered();

			if (bodyMesh == null) {
				return;
			}
			// The contact normal points into the car.
			Vector3 point = bodyMesh.transform.InverseTransformPoint(contact.point);
			Vector3 push = bodyMesh.transform.InverseTransformDirection(contact.normal) * impact * dentPerSpeed;
			Vector3[] vertices = Vertices();
			List<int> vertIds = new List<int>();
			List<Vector3> offsets = new List<Vector3>();
			for (int i = 0; i < vertices.Length; i++) {
				float distance = Vector3.Distance(vertices[i], point);
				if (distance < dentRadius) {
					vertices[i] = original[i] + Vector3.ClampMagnitude(vertices[i] + push * (1f - distance / dentRadius) - original[i], maxDent);
					vertIds.Add(i);
					offsets.Add(vertices[i] - original[i]);
				}
			}
			bodyMesh.mesh.vertices = vertices;
			if (vertIds.Count > 0) {
				VehicleManager.Instance.RecordVehicleDamage(vertIds, offsets);
			}
		}

		// Clears the dents.
		public void Repair() {
			if (original != null) {
				bodyMesh.mesh.vertices = (Vector3[])original.Clone();
			}
		}

		// Sets the body to the saved dents: each listed vertex at its offset from undented.
		public void RestoreDamage(int[] vertIds, Vector3[] offsets) {
			Vertices();
			Vector3[] vertices = (Vector3[])original.Clone();
			for (int i = 0; i < vertIds.Length; i++) {
				vertices[vertIds[i]] += offsets[i];
			}
			bodyMesh.mesh.vertices = vertices;
		}

		private Vector3[] Vertices() {
			Vector3[] vertices = bodyMesh.mesh.vertices;
			if (original == null) {
				original = (Vector3[])vertices.Clone();
			}
			return vertices;
		}
	}
}
