// Stand-in for the Unity engine (not rebuilt): colliders (boxes on their bounds), wheel colliders, rigidbodies and joints.
namespace UnityEngine
{
    /// <summary>
    /// Unity's collider, wheel, rigidbody and joint types reduced to data that the physics step
    /// reads. Every collider reports only a local centre and size, whatever its shape, and Box
    /// turns that into a world-axis box. Rigidbodies move only when the step or a Move call sets
    /// their transform. Joints only hold a connected body, so unlike Unity they never constrain
    /// motion.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    [System.Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        internal virtual bool Solid { get { return enabled; } }
        internal virtual void Local(out Vector3 center, out Vector3 size) { center = Vector3.zero; size = Vector3.one; }

        // The world box around the collider: its local box turned and scaled by the transform.
        internal void Box(out Vector3 lo, out Vector3 hi)
        {
            Local(out Vector3 c, out Vector3 s);
            Vector3 e = Vector3.Scale(transform.lossyScale, s * 0.5f), m = transform.TransformPoint(c);
            Quaternion r = transform.rotation;
            Vector3 h = Physics.Abs(r * new Vector3(e.x, 0f, 0f)) + Physics.Abs(r * new Vector3(0f, e.y, 0f)) + Physics.Abs(r * new Vector3(0f, 0f, e.z));
            lo = m - h; hi = m + h;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override void Local(out Vector3 c, out Vector3 s) { c = center; s = size; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override void Local(out Vector3 c, out Vector3 s) { c = center; s = Vector3.one * radius * 2f; }
        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
        internal float WorldRadius { get { Vector3 s = Physics.Abs(transform.lossyScale); return radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        internal override void Local(out Vector3 c, out Vector3 s)
        {
            float l = Mathf.Max(height, radius * 2f), d = radius * 2f;
            c = center; s = new Vector3(direction == 0 ? l : d, direction == 1 ? l : d, direction == 2 ? l : d);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override bool Solid { get { return enabled && sharedMesh != null && sharedMesh.vertices.Length > 0; } }
        internal override void Local(out Vector3 c, out Vector3 s)
        {
            Vector3 lo = sharedMesh.vertices[0], hi = lo;
            foreach (Vector3 v in sharedMesh.vertices) { lo = Physics.Min(lo, v); hi = Physics.Max(hi, v); }
            c = (lo + hi) * 0.5f; s = hi - lo;
        }
    }

    public struct WheelFrictionCurve { public float stiffness; }

    public struct WheelHit
    {
        public Vector3 point, normal;
        public Collider collider;
    }

    // Not a solid: each physics step the wheel feels the ground with a ray down over its suspension and radius.
    public class WheelCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, suspensionDistance = 0.3f, motorTorque, brakeTorque, steerAngle;
        public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1f }, sidewaysFriction = new WheelFrictionCurve { stiffness = 1f };
        internal override bool Solid { get { return false; } }
        internal WheelHit Ground;
        public bool isGrounded { get; private set; }
        public bool GetGroundHit(out WheelHit hit) { hit = Ground; return isGrounded; }

        internal void Feel()
        {
            isGrounded = Physics.Cast(transform.TransformPoint(center), -transform.up, 0f, out RaycastHit h, suspensionDistance + radius, Physics.AllLayers, false, attachedRigidbody) && enabled;
            Ground = new WheelHit { point = h.point, normal = h.normal, collider = h.collider };
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool isKinematic, useGravity = true;
        public int solverIterations = 6, solverVelocityIterations = 1;
        public RigidbodyConstraints constraints;
        public RigidbodyInterpolation interpolation;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
        public void Sleep() { velocity = angularVelocity = Vector3.zero; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) force = force / mass;
            // Velocity changes at once here, while Unity applies added forces during the next
            // physics step, so velocity read straight after the call differs from Unity.
            velocity += mode == ForceMode.Force || mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime : force;
        }

        // Only the push: the turn a force off the centre would give is left out.
        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force); }

        // Away from the blast, falling off linearly to nothing at the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 d = transform.position - explosionPosition;
            if (d.magnitude <= explosionRadius) AddForce(d.normalized * explosionForce * (1f - d.magnitude / explosionRadius));
        }
    }

    public class Joint : Component { public Rigidbody connectedBody; }
    public class CharacterJoint : Joint { }
    public class ConfigurableJoint : Joint { }
}
