using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// A vehicle's siren light bar, on while a siren sounds. Every vehicle needs one, even without
/// lights, since VehicleManager switches it off on each vehicle change.
/// </summary>
public class SirenHandler : MonoBehaviour
{
    public List<GameObject> SirenLights = new List<GameObject>();

    public void SetSirenState(bool IsOn)
    {
        foreach (GameObject LightObj in SirenLights)
        {
            LightObj.SetActive(IsOn);
        }
    }
}
