using UnityEngine;

/// <summary>
/// Progress record for one vehicle in a traffic lane, keyed by VehicleID.
/// </summary>
public class AIVehicleLaneData
{
    public int VehicleID; // VehicleID is used to identify which vehicle it is so when that particular vehicle has finished, we know the path can be removed.
    public float VehicleProgress; // This is the progress it has made throughout it's path, thus is essential.
    public float VehicleSpeed; // The speed of the vehicle which can be used to predict things like how close it is from the previous vehicle.
    public int CalculationMode; // This this value has no meaning and is simply a identifier between what kind of mode is active.
    public float TimeUntilNextProgressCheck; // This timer value is reset when the vehicle has progressed a long distance. The main use of this is to only check that very occasionally to save performance. 
    public float TimeUntilNextDistanceCheck; // This is a similar thing to "TimeUntilNextProgressCheck" except that it is for more demanding calculations (cool ones).
    public float TimeUntilHornCanBeUsedAgain; // This is only use to prevent horn spamming and it is always executed when the wanted vehicle needs it and it hasn't been executed just before.

    /// <summary>
    /// The defaults give progress 0, speed 1 and calculation mode 4 unless the caller passes
    /// others.
    /// </summary>
    public AIVehicleLaneData(int InVehicleID, float InVehicleProgress = 0f, float InSpeed = 1f, int InCalculationMode = 4) { 
        VehicleID = InVehicleID; // This is an important asset as if I used "vehicle.GetInstanceID()" it returns a negative value when there are multiple vehicles of same pattern.
        VehicleProgress = InVehicleProgress; VehicleSpeed = InSpeed; CalculationMode = InCalculationMode; } // Do nothing special here.

    public TrafficLaneManager.BlockageType LastBlockageReason = TrafficLaneManager.BlockageType.None; // This is used for the horn to determine what the reason why a vehicle is blocked in specific circumstances. This of course, doesn't execute every single time on purpose.
}
