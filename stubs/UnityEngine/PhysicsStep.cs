// Stand-in for the Unity engine (not rebuilt): the physics step — bodies move, grounded wheels drive them, and
// triggers and contacts between collider bounds are reported by message.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Physics
    {
        /// <summary>
        /// Each fixed step first moves every non-kinematic body by its grounded wheels, gravity and
        /// drag. It then tests every pair of collider boxes that belong to different outermost
        /// bodies. Trigger pairs get OnTriggerEnter. Touching solid pairs are pushed apart and get
        /// OnCollisionEnter. Pairs held in Triggers or Contacts from the last step that no longer
        /// meet get the Exit messages. Unlike Unity, contacts use world-axis boxes rather than the
        /// real shapes, with no friction or bounce, and no Stay message is ever sent.
        /// </summary>
        static partial void OnFixedStep(float dt)
        {
            foreach (Rigidbody b in Object.FindObjectsOfType<Rigidbody>())
            {
                if (b.isKinematic) continue;
                bool held = Drive(b, dt);
                if (b.useGravity && !held) b.velocity += gravity * dt;
                else if (held && b.velocity.y < 0f) b.velocity = new Vector3(b.velocity.x, 0f, b.velocity.z);
                b.velocity *= Mathf.Clamp01(1f - b.drag * dt);
                b.angularVelocity *= Mathf.Clamp01(1f - b.angularDrag * dt);
                b.transform.position += b.velocity * dt;
                if (b.angularVelocity != Vector3.zero)
                    b.transform.rotation = Quaternion.AngleAxis(b.angularVelocity.magnitude * dt * Mathf.Rad2Deg, b.angularVelocity) * b.transform.rotation;
            }

            // Colliders on bodies first, each list in a fixed order, so every pair that can meet is seen once, the same way round.
            var sorted = Colliders(AllLayers, true).Select(c => (c, r: c.attachedRigidbody)).OrderBy(x => x.r == null).ThenBy(x => x.c.GetInstanceID()).ToArray();
            int n = sorted.Length;
            var all = new Collider[n]; var rb = new Rigidbody[n]; var top = new Rigidbody[n]; var lo = new Vector3[n]; var hi = new Vector3[n];
            for (int i = 0; i < n; i++) { (all[i], rb[i]) = sorted[i]; top[i] = Top(rb[i]); all[i].Box(out lo[i], out hi[i]); }
            var trig = new HashSet<(Collider, Collider)>(); var touch = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < n && top[i] != null; i++)
                for (int j = i + 1; j < n; j++)
                {
                    if (ReferenceEquals(top[i], top[j])) continue;
                    Collider a = all[i], c = all[j];
                    if (a.isTrigger || c.isTrigger)
                    {
                        if (!Overlap(lo[i], hi[i], lo[j], hi[j], 0f)) continue;
                        trig.Add((a, c));
                        if (!Triggers.Contains((a, c))) { Send(a, rb[i], "OnTriggerEnter", c); Send(c, rb[j], "OnTriggerEnter", a); }
                        continue;
                    }
                    bool da = Dynamic(rb[i]), dc = Dynamic(rb[j]);
                    if (!da && !dc || !Overlap(lo[i], hi[i], lo[j], hi[j], 0.01f)) continue;
                    touch.Add((a, c));
                    Vector3 rel = Vel(rb[i]) - Vel(rb[j]), nrm = Separate(lo[i], hi[i], lo[j], hi[j], out float depth);
                    if (depth > 0f)
                    {
                        // Push the moving side(s) apart along the shallowest axis and stop their closing speed.
                        float wa = da ? (dc ? rb[j].mass / (rb[i].mass + rb[j].mass) : 1f) : 0f;
                        if (da) rb[i].transform.position += nrm * depth * wa;
                        if (dc) rb[j].transform.position -= nrm * depth * (1f - wa);
                        float va = Vector3.Dot(Vel(rb[i]), nrm), vc = Vector3.Dot(Vel(rb[j]), nrm);
                        if (va < vc)
                        {
                            float v = da && dc ? (rb[i].mass * va + rb[j].mass * vc) / (rb[i].mass + rb[j].mass) : da ? vc : va;
                            if (da) rb[i].velocity += nrm * (v - va);
                            if (dc) rb[j].velocity += nrm * (v - vc);
                        }
                    }
                    if (Contacts.Contains((a, c))) continue;
                    Vector3 p = Max(lo[j], Min(hi[j], (lo[i] + hi[i]) * 0.5f));
                    Send(a, rb[i], "OnCollisionEnter", Hit(c, rb[j], rel, p, nrm));
                    Send(c, rb[j], "OnCollisionEnter", Hit(a, rb[i], -rel, p, -nrm));
                }

            var live = new HashSet<Collider>(all);
            foreach (var (a, c) in Triggers)
                if (!trig.Contains((a, c)) && live.Contains(a) && live.Contains(c)) { Send(a, a.attachedRigidbody, "OnTriggerExit", c); Send(c, c.attachedRigidbody, "OnTriggerExit", a); }
            foreach (var (a, c) in Contacts)
                if (!touch.Contains((a, c)) && live.Contains(a) && live.Contains(c))
                {
                    Send(a, a.attachedRigidbody, "OnCollisionExit", Hit(c, c.attachedRigidbody, Vector3.zero, Vector3.zero, Vector3.zero));
                    Send(c, c.attachedRigidbody, "OnCollisionExit", Hit(a, a.attachedRigidbody, Vector3.zero, Vector3.zero, Vector3.zero));
                }
            Triggers = trig; Contacts = touch;
        }

        // Grounded wheels carry the body: motor torque pushes along the wheel, brake torque holds it back, steering turns it.
        static bool Drive(Rigidbody b, float dt)
        {
            bool held = false;
            float yaw = 0f; int steered = 0;
            foreach (WheelCollider w in b.GetComponentsInChildren<WheelCollider>())
            {
                w.Feel();
                if (!w.isGrounded) continue;
                held = true;
                Vector3 f = w.transform.rotation * (Quaternion.AngleAxis(w.steerAngle, Vector3.up) * Vector3.forward);
                // Unlike Unity's wheel model, friction stiffness, suspension springs and slip play
                // no part here. Each grounded wheel changes speed along itself by torque × dt /
                // (radius × mass).
                float s = Vector3.Dot(b.velocity, f), k = dt / (w.radius * b.mass), brake = w.brakeTorque * k;
                b.velocity += f * (w.motorTorque * k - Mathf.Clamp(s, -brake, brake));
                if (w.steerAngle == 0f) continue;
                yaw += s * System.MathF.Tan(w.steerAngle * Mathf.Deg2Rad) / Mathf.Max(1f, 2f * Mathf.Abs(b.transform.InverseTransformPoint(w.transform.position).z));
                steered++;
            }
            if (steered > 0)
            {
                Quaternion q = Quaternion.AngleAxis(yaw / steered * dt * Mathf.Rad2Deg, b.transform.up);
                b.transform.rotation = q * b.transform.rotation;
                b.velocity = q * b.velocity;
            }
            return held;
        }

        // The outermost body a collider moves with.
        static Rigidbody Top(Rigidbody r)
        {
            for (Transform t = r == null ? null : r.transform.parent; t != null; t = t.parent)
                if (t.GetComponent<Rigidbody>() != null) r = t.GetComponent<Rigidbody>();
            return r;
        }

        static bool Dynamic(Rigidbody r) { return r != null && !r.isKinematic; }
        static Vector3 Vel(Rigidbody r) { return r == null ? Vector3.zero : r.velocity; }

        static bool Overlap(Vector3 lo1, Vector3 hi1, Vector3 lo2, Vector3 hi2, float e)
        {
            return lo1.x <= hi2.x + e && lo2.x <= hi1.x + e && lo1.y <= hi2.y + e && lo2.y <= hi1.y + e && lo1.z <= hi2.z + e && lo2.z <= hi1.z + e;
        }

        // The axis of least overlap, pointing from the second box to the first, and the overlap along it.
        static Vector3 Separate(Vector3 lo1, Vector3 hi1, Vector3 lo2, Vector3 hi2, out float depth)
        {
            float x = Mathf.Min(hi1.x - lo2.x, hi2.x - lo1.x), y = Mathf.Min(hi1.y - lo2.y, hi2.y - lo1.y), z = Mathf.Min(hi1.z - lo2.z, hi2.z - lo1.z);
            Vector3 d = lo1 + hi1 - lo2 - hi2;
            depth = Mathf.Min(x, Mathf.Min(y, z));
            return depth == x ? new Vector3(d.x < 0f ? -1f : 1f, 0f, 0f) : depth == y ? new Vector3(0f, d.y < 0f ? -1f : 1f, 0f) : new Vector3(0f, 0f, d.z < 0f ? -1f : 1f);
        }

        // The other side of a contact, with the contact's normal pointing into the receiver.
        static Collision Hit(Collider other, Rigidbody body, Vector3 rel, Vector3 p, Vector3 n)
        {
            return new Collision { collider = other, rigidbody = body, relativeVelocity = rel, contacts = new[] { new ContactPoint { point = p, normal = n } } };
        }

        static void Send(Collider c, Rigidbody r, string m, object arg)
        {
            if (c == null) return;
            c.gameObject.SendMessage(m, arg, SendMessageOptions.DontRequireReceiver);
            if (r != null && r.gameObject != c.gameObject) r.gameObject.SendMessage(m, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
