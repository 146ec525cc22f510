/*
 * Holds the physics pieces of one ragdoll limb under a name, serializable so they can be set in
 * the Unity inspector. A part can carry a box, sphere or capsule collider, and the constructor
 * stores every argument as given, nulls included.
 */
using System;

using UnityEngine;

/// <summary>
/// Represents a ragdoll part consisting of a collider, rigid body, and joint.
/// </summary>
[Serializable]
public class RagdollPart
{
    public string PartName;
    public BoxCollider PartCollider;
    public SphereCollider PartSphereCollider;
    public CapsuleCollider PartCapsuleCollider;
    public Rigidbody PartRigidbody;
    public CharacterJoint PartJoint;

    public RagdollPart(string InName, BoxCollider InCollider, SphereCollider InSphereCollider, CapsuleCollider InCapsuleCollider, Rigidbody InRigidbody, CharacterJoint InJoint)
    {
        PartName = InName;
        PartCollider = InCollider;
        PartSphereCollider = InSphereCollider;
        PartCapsuleCollider = InCapsuleCollider;
        PartRigidbody = InRigidbody;
        PartJoint = InJoint;
    }
}
