/*
 * Serializable set of UI sprite references that mirror VehicleStatusData's part fields, plus four
 * warning sprites.
 */
using System;

[Serializable]
public class VehicleStatusUIParts
{
	public UISprite FrontBumper;

	public UISprite Radiator;

	public UISprite Engine;

	public UISprite FLWheel;

	public UISprite FRWheel;

	public UISprite LeftDoor;

	public UISprite RightDoor;

	public UISprite RLWheel;

	public UISprite RRWheel;

	public UISprite LeftBumper;

	public UISprite RightBumper;

	public UISprite FuelTank;

	public UISprite Exhaust;

	public UISprite TemperatureWarning;

	public UISprite FuelWarning;

	public UISprite TractionControlWarning;

	public UISprite EngineWarning;

	/// <summary>
	/// Each tween pairs with the warning sprite of the same stem, for example TemperatureWarning
	/// with TemperatureWarningTween.
	/// </summary>
	public UITweener TemperatureWarningTween;

	public UITweener FuelWarningTween;

	public UITweener TractionControlWarningTween;

	public UITweener EngineWarningTween;
}
