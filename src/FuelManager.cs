/*
 * Keeps the player's fuel, health and armor as fractions where 1 is full, and shows each as a bar
 * anchor and a percent label. Fuel use and damage are divided by the freeplay maxima before being
 * subtracted, and armor absorbs damage first unless it is ignored. Empty fuel pauses the game,
 * shows the out-of-fuel screen and refills at once. Death runs a coroutine that shows the death
 * screen and fails any police mission before restoring health. Health and armor are saved through
 * SaveDataManager, but fuel is not.
 */
using System.Collections;
using UnityEngine;

public class FuelManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake; a later duplicate destroys its own GameObject.
	/// </summary>
	public static FuelManager Instance;

	public float RemainingFuel{

		get;
		private set;
	}

	public float RemainingHealth{

		get;
		private set;
	}

	public float RemainingArmor{

		get;
		private set;
	}

	public float MaxFuelFreeplay = 2.5f;
	public float MaxHealthFreeplay = 2.5f;

	public UIWidget FuelbarForeground;
	public UILabel FuelbarValueLabel;

	public UIWidget HealthbarForeground;
	public UILabel HealthbarValueLabel;

	public UIWidget ArmorbarForeground;
	public UILabel ArmorbarValueLabel;

	public GameObject FuelContainer;
	public GameObject HealthbarContainer;
	public GameObject ArmorbarContainer;

	public UILabel DeathScreenLabel;

	//damage reasons
	public enum DamageReasons{
		JumpedOutVehicle,
		ShotByAI,
		Explosion,
		Drowned,
		RanOver,
		Unknown
	}

	void Awake(){

		if(!Instance){

			Instance = this;
		}
		else{

			Destroy(gameObject);
		}
	}

	// Use this for initialization
	void Start () {

		SetFuel(1);
		// A saved health at or below zero would start the player dead, so full health is used
		// instead; false skips saving the value just loaded.
		SetHealth( SaveDataManager.Instance.PlayerAnalytics.PlayerHealth <= 0 ? 1 : SaveDataManager.Instance.PlayerAnalytics.PlayerHealth, false);
		SetArmor(SaveDataManager.Instance.PlayerAnalytics.PlayerArmor, false);
	}

	public void DrainFuel(float DrainAmount){

		// Fuel is refilled as this screen opens, so drain while it is showing is ignored.
		if(ScreenManager.Instance.IsScreenActive(ScreenManager.ScreenType.OutOfFuel)) return;

		// With MaxFuelFreeplay 2.5, a drain of 0.25 removes 0.1, shown as 10%.
		SetFuel(RemainingFuel - DrainAmount/MaxFuelFreeplay);

		if(RemainingFuel <= 0){

			GameManager.Instance.SetPausedState(true);

			ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.OutOfFuel, true);

			InputManager.Instance.SetAxis("Vertical_TouchInput",0f);
			InputManager.Instance.SetAxis("Horizontal_TouchInput",0f);
			InputManager.Instance.SetAxis("Lean_TouchInput",0f);
			InputManager.Instance.SetAxis("Acceleration",0f);

			GameManager.Instance.AnalyticsTotalRefuels++;

			ResetFuel();
		}
	}

	public void DrainHealth(float DrainAmount, bool IgnoreArmor = false, DamageReasons HealthLossReason = DamageReasons.Unknown){

		if(ScreenManager.Instance.IsScreenActive(ScreenManager.ScreenType.OutOfHealth)) return;

		DrainAmount /= MaxHealthFreeplay;

		if(!IgnoreArmor && RemainingArmor > 0){

			// With MaxHealthFreeplay 2.5 and armor 0.3, a drain of 1 becomes 0.4: armor drops to 0
			// and health loses the 0.1 armor could not cover.
			float HealthDamage = Mathf.Clamp(DrainAmount - RemainingArmor, 0f, float.MaxValue);
			SetArmor( Mathf.Clamp01(RemainingArmor - DrainAmount), true);
			DrainAmount = HealthDamage;
		}

		SetHealth(RemainingHealth - DrainAmount);

		if(RemainingHealth <= 0) StartCoroutine(DoDelayedDeathScreen(HealthLossReason));
	}

	public IEnumerator DoDelayedDeathScreen(DamageReasons HealthLossReason){

		// Reasons without their own case, including Unknown, get the generic label.
		switch(HealthLossReason){
			
			case DamageReasons.JumpedOutVehicle :			
				DeathScreenLabel.text = "你死了！（从行驶中的车辆上跳下！）";				
				break;
			case DamageReasons.ShotByAI :			
				DeathScreenLabel.text = "你死了！（在战斗中阵亡！）";
				break;
			case DamageReasons.Explosion :			
				DeathScreenLabel.text = "你死了！（死于爆炸！）";
				break;
			case DamageReasons.Drowned :			
				DeathScreenLabel.text = "你死了！（淹死了！）";
				break;
			case DamageReasons.RanOver :	
				DeathScreenLabel.text = "你死了！（被移动的车辆击中！）";
				break;
			default :			
				DeathScreenLabel.text = "你死了！";
				break;
		}

		GameManager.Instance.SetPausedState(true);

		ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.OutOfHealth, true);
		
		InputManager.Instance.SetAxis("Vertical_TouchInput",0f);
		InputManager.Instance.SetAxis("Horizontal_TouchInput",0f);
		InputManager.Instance.SetAxis("Lean_TouchInput",0f);
		InputManager.Instance.SetAxis("Acceleration",0f);
		
		GameManager.Instance.AnalyticsTotalHealthRefills++;

		if(PoliceMissionManager.Instance.IsInMission){
			
			PoliceMissionManager.Instance.MissionFailed(PoliceMissionManager.FailReason.PlayerKilled, true);	
			PoliceMissionManager.Instance.Cleanup();
		}
		
		// Health is refilled only on the next frame; until then the active out-of-health screen
		// makes DrainHealth return early.
		yield return null;
		
		ResetHealth();
		// Fuel below half is raised to 0.5, and a higher level is kept.
		SetMinFuel();
	}

	public void SetMinFuel(){

		if(RemainingFuel < 0.5f) SetFuel(0.5f);
	}

	public void SetMinHealth(){

		if(RemainingHealth < 0.5f) SetHealth(0.5f);
	}

	public void QuickRefuelWithAd(){

		ResetFuel();
	}

	public void ResetFuel(){
		
		SetFuel(1);
	}

	public void ResetHealth(){
		
		SetHealth(1);
	}
	
	public void SetFuel(float Value){

		RemainingFuel = Value;
		
		// The relative anchor value moves the right edge, so 0.6 fills the bar 60% of the way
		// across its target; the label rounds, so 0.456 reads 46%.
		FuelbarForeground.rightAnchor.Set(RemainingFuel, 0);
		FuelbarForeground.ResetAndUpdateAnchors();
		FuelbarValueLabel.text = Mathf.RoundToInt(RemainingFuel*100).ToString() + "%";
	}

	public void SetHealth(float Value, bool SaveChanges = true){

		RemainingHealth = Value;
		
		HealthbarForeground.rightAnchor.Set(RemainingHealth, 0);
		HealthbarForeground.ResetAndUpdateAnchors();
		HealthbarValueLabel.text = Mathf.RoundToInt(RemainingHealth*100).ToString() + "%";

		// Start passes false so that applying loaded values writes nothing back.
		if(SaveChanges){

			SaveDataManager.Instance.PlayerAnalytics.PlayerHealth = RemainingHealth;

			SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
		}
	}

	public void SetArmor(float Value, bool SaveChanges = true){

		RemainingArmor = Value;
		
		ArmorbarForeground.rightAnchor.Set(RemainingArmor, 0);
		ArmorbarForeground.ResetAndUpdateAnchors();
		ArmorbarValueLabel.text = Mathf.RoundToInt(RemainingArmor*100).ToString() + "%";
		
		if(SaveChanges){

			SaveDataManager.Instance.PlayerAnalytics.PlayerArmor = RemainingArmor;

			SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
		}
	}
}
