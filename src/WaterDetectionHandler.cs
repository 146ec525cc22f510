/*
 * Shows or hides an underwater overlay when this object enters or leaves a Water trigger. On foot,
 * it also updates the player's and the sound system's underwater state. While the player is in
 * water on foot, Update counts the time spent there and, after 10 seconds, deals drowning damage
 * whose rate keeps rising.
 */
using UnityEngine;

public class WaterDetectionHandler : MonoBehaviour
{
	public GameObject UIWaterOverlay;
	private float TimeSinceWalkingInWater;

	public bool IsInWater { get; set; }

	public void OnTriggerEnter(Collider Obj)
	{
		if (Obj.CompareTag("Water"))
			SetUnderwaterMode(true);
	}

	public void OnTriggerExit(Collider Obj)
	{
		if (Obj.CompareTag("Water"))
			SetUnderwaterMode(false);
	}

	public void SetUnderwaterMode(bool IsUnderwater)
	{
		// A call that repeats the current state does nothing, so it does not reset the timer.
		if (IsInWater != IsUnderwater)
		{
			IsInWater = IsUnderwater;
            NGUITools.SetActive(UIWaterOverlay, IsUnderwater);
            TimeSinceWalkingInWater = 0.0f;
            // Entering water in vehicle mode leaves player and sound state unchanged, but leaving
            // water always clears them.
            if (GameManager.Instance.IsInVehicleMode == false || IsUnderwater == false)
            {
                PlayerHandler.Instance.IsUnderWater = IsUnderwater;
                SoundManager.Instance.SetUnderwater(IsUnderwater);
            }
		}
	}

	private void Update()
	{
        if (IsInWater == true && GameManager.Instance.IsInVehicleMode == false)
        {
            TimeSinceWalkingInWater = TimeSinceWalkingInWater + Time.deltaTime;
            if (10.0f <= TimeSinceWalkingInWater)
            {
                // The damage rate is (t-10)/5 per second: 1 per second at 15 s and 2 per second at
                // 20 s.
                PlayerManager.Instance.DamagePlayer(Time.deltaTime * ((TimeSinceWalkingInWater - 10.0f) / 5.0f), true, FuelManager.DamageReasons.Drowned);
            }
        }
	}
}
