using UnityEngine;

/// <summary>
/// Spins a minigun's barrels (this transform, about its local forward axis) up while firing and
/// down after.
/// </summary>
public class MinigunBarrelSpinHandler : MonoBehaviour
{
    // Full spin in degrees a second, and the time to reach it from rest or to stop from it
    public float MaxSpinSpeed = 1800f;
    public float SpinUpTime = 0.5f;

    private bool IsSpinning;
    private float SpinSpeed;

    public void SetSpin(bool WantSpin)
    {
        IsSpinning = WantSpin;
    }

    void Update()
    {
        SpinSpeed = Mathf.MoveTowards(SpinSpeed, IsSpinning ? MaxSpinSpeed : 0f, MaxSpinSpeed / SpinUpTime * Time.deltaTime);
        transform.Rotate(0f, 0f, SpinSpeed * Time.deltaTime);
    }
}
