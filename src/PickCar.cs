using UnityEngine;

/// <summary>
/// Set on BikeSelectDragHandler in the vehicle shop; nothing in the game calls it.
/// </summary>
public class PickCar : MonoBehaviour
{
}
