/*
 * Updates the in-game speed and siren labels while playing. Update refreshes each label every
 * frame unless its manual flag is set; other code can call UpdateLabel to refresh a label or force
 * custom text onto it.
 */
using UnityEngine;

public class IngameLabelManager : MonoBehaviour 
{
	public enum LabelType
	{
		Speed,
		Siren,
	};
	
	public static IngameLabelManager Instance;
	
	public UILabel SpeedLabel;
	public UILabel SirenLabel;
	
	/// <summary>
	/// When true, Update skips this label and it changes only through direct UpdateLabel calls; by
	/// default speed refreshes every frame and siren does not.
	/// </summary>
	public bool SpeedLabelManualUpdate = false;
	public bool SirenLabelManualUpdate = true;
	
	private void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
	}
	
	private void Update()
	{
		// Don't show ingame messages if we're not playing!
		if(!ScreenManager.Instance.IsIngame())
		{
			return;
		}
		
		if(!SpeedLabelManualUpdate && (SpeedLabel != null))
		{
			UpdateLabel(LabelType.Speed);
		}
		
		if(!SirenLabelManualUpdate && (SirenLabel != null))
		{
			UpdateLabel(LabelType.Siren);
		}
	}
	
	public void UpdateLabel(LabelType Label, string ForceLabel = "")
	{
		switch(Label)
		{
			case LabelType.Speed:
			{
				float SelfSpeed = VehicleManager.Instance.GetSpeed();
				
				// An empty ForceLabel selects the computed text; a speed of -42.6 rounds to -43,
				// becomes 43 through Abs, and shows as "[b]Speed:[/b] 43 mph".
				SpeedLabel.text = (ForceLabel == string.Empty) ? "[b]Speed:[/b] " + Mathf.Abs(Mathf.RoundToInt(SelfSpeed)) + " mph" : ForceLabel;
				Debug.Log("Speed updated!");
				break;
			}
			
			case LabelType.Siren:
			{
				SirenLabel.text = (ForceLabel == string.Empty) ? VehicleManager.Instance.GetActiveVehicle().ActiveSirenType.ToString() : ForceLabel;
				break;
			}
		}
	}
}
