/*
 * Fills the sibling UILabel with total and session drive distances, to two decimals, each time it
 * is enabled.
 */
using UnityEngine;

public class DisplayMilesDriven : MonoBehaviour
{
    private UILabel SelfUILabel;
	
	void Awake ()
    {
        SelfUILabel = GetComponent<UILabel>();
	}

    void OnEnable()
    {
        SelfUILabel.text = "[FFEE00][b]" + VehicleManager.Instance.TotalDriveDistance.ToString("F2") + "[/b][-] 行驶总里程\n[sup][FFBB00]" + VehicleManager.Instance.TotalDriveDistanceSession.ToString("F2") + "[-] 本次行驶[/sup]";
    }
}
