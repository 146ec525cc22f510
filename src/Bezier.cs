using UnityEngine;

/// <summary>
/// Quadratic and cubic Bézier helpers; an instance is one cubic curve on its four control Points.
/// </summary>
[System.Serializable]
public class Bezier
{
    public Vector3[] Points = new Vector3[4];

    // Length of the curve whose four control points start at Points[FirstPoint].
    public float GetLength(int FirstPoint, int Accuracy) { return GetLength(Points[FirstPoint], Points[FirstPoint + 1], Points[FirstPoint + 2], Points[FirstPoint + 3], Accuracy); }

    public Vector3 GetPoint(float t) { return GetPoint(Points[0], Points[1], Points[2], Points[3], t); }

    // The heading along the curve at t.
    public Quaternion GetDirection(float t) { return Quaternion.LookRotation(GetFirstDerivative(Points[0], Points[1], Points[2], Points[3], t)); }

    // Getting the bezier curve between two points. (P1 is the edge between 0-1)
    public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, float t)
    {
        // Making sure the virtual point is between 0f and 1f.
        t = Mathf.Clamp01(t);

        float OneMinusT = 1f - t;
        return OneMinusT * OneMinusT * p0 + 2f * OneMinusT * t * p1 + t * t * p2;
    }

    // This function returns the first derivative (direction) of the curve.
    public static Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, float t) {
        // This overload does not clamp t, unlike the others.
        return 2f * (1f - t) * (p1 - p0) + 2f * t * (p2 - p1);
    }

    public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) {
        t = Mathf.Clamp01(t);
        float oneMinusT = 1f - t;

        return oneMinusT * oneMinusT * oneMinusT * p0 + 3f * oneMinusT * oneMinusT * t * p1 + 3f * oneMinusT * t * t * p2 + t * t * t * p3;
    }

    public static Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) {
        t = Mathf.Clamp01(t);
        float OneMinusT = 1f - t;

        return 3f * OneMinusT * OneMinusT * (p1 - p0) + 6f * OneMinusT * t * (p2 - p1) + 3f * t * t * (p3 - p2);
    }

    // This is the more advanced version of using a Bezier Curve. This one allows us to find the total centimeters achieved in one single Bezier Curve, including the accuracy.
    public static float GetLength(Vector3 p0, Vector3 p1, Vector3 p2, int Accuracy = 10) {
        // At least two samples are needed to measure one segment.
        if (Accuracy <= 1)
        {
            Debug.LogError("GetLength accuracy must be higher than 1!"); return 0f;
        }

        Vector3[] TotalAccuracy = new Vector3[Accuracy];
        float TotalDistance = 0f;

        // The samples run from t=0 to t=1.
        for(int i = 0; i < Accuracy; i++) {
            TotalAccuracy[i] = GetPoint(p0, p1, p2, (float)i / (Accuracy - 1));

            if(i > 0)
                TotalDistance = TotalDistance + Vector3.Distance(TotalAccuracy[i - 1], TotalAccuracy[i]);
        }

        return TotalDistance;
    }

    // This does the same thing as the one above, but for a curve with four points.
    public static float GetLength(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, int Accuracy = 10) {
        if (Accuracy <= 1)
        {
            Debug.LogError("GetLength accuracy must be higher than 1!"); return 0f;
        }

        Vector3[] TotalAccuracy = new Vector3[Accuracy];
        float TotalDistance = 0f;

        for (int i = 0; i < Accuracy; i++) {
            TotalAccuracy[i] = GetPoint(p0, p1, p2, p3, (float)i / (Accuracy - 1));

            if (i > 0)
                TotalDistance = TotalDistance + Vector3.Distance(TotalAccuracy[i - 1], TotalAccuracy[i]);
        }

        return TotalDistance;
    }
}
