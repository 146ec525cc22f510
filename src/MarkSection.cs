/*
 * Holds one mark section's position, normal, tangent, side points, intensity and last index.
 */
using UnityEngine;

public class MarkSection
{
	public Vector3 pos = Vector3.zero;
	public Vector3 normal = Vector3.zero;
	public Vector4 tangent = Vector4.zero;
	public Vector3 posl = Vector3.zero;
	public Vector3 posr = Vector3.zero;
	public float intensity = 0;
	public int lastIndex = 0;
}
