using UnityEngine;

// A lane's curve: one cubic Bezier on four world points, from the lane's start to its end.
public class LaneBezierHandler : MonoBehaviour
{
    public Bezier Curve = new Bezier();
}
