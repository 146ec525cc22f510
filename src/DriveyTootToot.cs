/*
 * Moves each listed arm's elbow and turns its shoulder and elbow bones every frame, so the arm
 * reaches a hand that travels with a follow target. Awake measures the upper arm's length, records
 * each bone's starting direction and rotation, and reparents the hand under followTarget. Update
 * then places the elbow below a point near the middle of shoulder and hand, at a depth from a
 * right-triangle solve. It also turns each bone from its recorded direction to its new one.
 * DriveyDetectSettings holds lists of lowercase name fragments for sides, body parts and the
 * follow target.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DriveyArmData
{
    /// <summary>
    /// Unit vector from the lower joint back to the upper one, for example from elbow to shoulder
    /// for the upper arm.
    /// </summary>
    public Vector3 originalArmVector = Vector3.zero;
    public Vector3 currentArmVector = Vector3.zero;
    public Quaternion originalArmRotation = Quaternion.identity;
}

[System.Serializable]
public class DriveyBodyPart
{
    [Header("Public Members")]
    public Transform hand;
    public Transform elbow;
    public Transform shoulder;
    public bool relaxElbow;
    public Transform followTarget;
    [Header("Debug (Readonly)")]
    public float maximumExtension_ShoulderToElbow;
    public float maximumExtension_ElbowToHand;
    public float originalElbowOffset;
    /// <summary>
    /// Sign of the sideways elbow push: 1 pushes along the rig's right axis, -1 along its left.
    /// </summary>
    public float rotationDirection = 1.0f;
    /// <summary>
    /// World-space distance the elbow point is pushed sideways from the shoulder–hand midpoint.
    /// </summary>
    public float elbowExtension = 0.1f;
    public DriveyArmData upperArm = new DriveyArmData();
    public DriveyArmData lowerArm = new DriveyArmData();
    public DriveyBodyPart(float inRotationDirection)
    {
        rotationDirection = inRotationDirection;
    }
}

[System.Serializable]
public class DriveyDetectSettings
{
    public Transform overrideRoot;
    public bool autoDetectParts = true;
    [Header("Body Part Separation")]
    public List<string> leftWordMatch = new List<string>(new string[] { "left", "l_", "_l", " l " });
    public List<string> rightWordMatch = new List<string>(new string[] { "right", "r_", "_r", " r " });
    [Header("Body Parts")]
    public List<string> fingerWordMatch = new List<string>(new string[] { "finger", "index", "middle", "thumb", "pinkie", "pinky", "ring", "pointy" });
    public List<string> handWordMatch = new List<string>(new string[] { "hand", "wrist" });
    public List<string> elbowWordMatch = new List<string>(new string[] { "forearm", "elbow", "arm" });
    public List<string> shoulderWordMatch = new List<string>(new string[] { "clavicle", "shoulder", "upperarm", "arm" });
    [Header("Follow Target")]
    public List<string> followTargetWordMatch = new List<string>(new string[] { "steer" });
}

public class DriveyTootToot : MonoBehaviour
{
    public List<DriveyBodyPart> bodyParts = new List<DriveyBodyPart>();
    public DriveyDetectSettings autoDetectSettings = new DriveyDetectSettings();

    private void Awake()
    {
        foreach(DriveyBodyPart bodyPart in bodyParts)
        {
            bodyPart.maximumExtension_ShoulderToElbow = Distance(bodyPart.shoulder, bodyPart.elbow);
            bodyPart.maximumExtension_ElbowToHand = Distance(bodyPart.elbow, bodyPart.hand);

            // Calculate normals for original vector to determine mutation between forward vector and current.
            bodyPart.upperArm.originalArmVector = (bodyPart.shoulder.position - bodyPart.elbow.position).normalized;
            bodyPart.upperArm.originalArmRotation = bodyPart.shoulder.rotation;
            bodyPart.lowerArm.originalArmVector = (bodyPart.elbow.position - bodyPart.hand.position).normalized;
            bodyPart.lowerArm.originalArmRotation = bodyPart.elbow.rotation;

            // The hand then moves with followTarget, and Update bends the arm to reach it.
            bodyPart.hand.parent = bodyPart.followTarget;

            // Vertical drop from shoulder to elbow at rest; used instead of the computed height
            // when relaxElbow is set.
            bodyPart.originalElbowOffset = bodyPart.shoulder.position.y - bodyPart.elbow.position.y;
        }
    }

    void Update ()
    {
        foreach(DriveyBodyPart bodyPart in bodyParts)
        {
            Vector3 midPoint = GetMidPoint(bodyPart.shoulder, bodyPart.hand);
            midPoint += transform.right * bodyPart.elbowExtension * bodyPart.rotationDirection;
            float distance = Distance(bodyPart.shoulder, midPoint);
            float max_shoulderToElbow = bodyPart.maximumExtension_ShoulderToElbow;

            // This is a right triangle with the upper arm as hypotenuse L and d as the distance to
            // the midpoint, giving height = L·sin(acos(d/L)). With L 0.3 and d 0.18, cosA is 0.6
            // and height is 0.24. When d is at or beyond L, cosA clamps to 1 and height to 0,
            // leaving the elbow on the midpoint.
            float cosA = Mathf.Clamp01(distance / max_shoulderToElbow);
            float height = max_shoulderToElbow * Mathf.Sin(Mathf.Acos(cosA));

            // The elbow sits below the midpoint, along the rig's down axis.
            bodyPart.elbow.position = midPoint + (transform.up * (bodyPart.relaxElbow ? bodyPart.originalElbowOffset : height)) * -1.0f;

            bodyPart.upperArm.currentArmVector = (bodyPart.shoulder.position - bodyPart.elbow.position).normalized;
            // FromToRotation turns the recorded direction onto the current one and is applied on
            // top of the starting rotation, so the bone points along its new direction from its
            // original pose.
            bodyPart.shoulder.rotation = Quaternion.FromToRotation(bodyPart.upperArm.originalArmVector, bodyPart.upperArm.currentArmVector) * bodyPart.upperArm.originalArmRotation;

            bodyPart.lowerArm.currentArmVector = (bodyPart.elbow.position - bodyPart.hand.position).normalized;
            bodyPart.elbow.rotation = Quaternion.FromToRotation(bodyPart.lowerArm.originalArmVector, bodyPart.lowerArm.currentArmVector) * bodyPart.lowerArm.originalArmRotation;
        }
	}

    public float Distance(Transform point1, Vector3 position2)
    {
        return Vector3.Distance(point1.position, position2);
    }

    public float Distance(Vector3 position1, Transform point2)
    {
        return Vector3.Distance(position1, point2.position);
    }

    public float Distance(Transform point1, Transform point2)
    {
        return Vector3.Distance(point1.position, point2.position);
    }

    public Vector3 GetMidPoint(Transform point1, Transform point2)
    {
        return (point1.position + point2.position) * 0.5f;
    }
}
