/*
 * Describes one selectable vehicle for the inspector: shop and purchase data, unlock requirements,
 * strength, camera placement, and references to its scene objects and damage effects. Unity does
 * not serialize the auto-properties, so they are only filled at runtime. Strength is what
 * VehicleHandler.GetStrengthRating reads, and its default of 1 rates as one highlighted bar.
 */
using UnityEngine;

[System.Serializable]
public class VehicleData
{
    public string BikeName;
    public string SkinName;
    public string FunFact;
    public string InAppPurchaseProductId;
    public string InAppPurchaseDiscountedId;
    public int Price;
    public int RepairCost;
    public float Strength = 1;
    public GameObject Container;
    public VehicleHandler CarScript;
    public SirenHandler Siren;
    public Rigidbody SelfRigidbody;
    public float CameraHeightAdjustment = 4;
    public float CameraDistance = 12;
    public Transform Camera3rdPersonTransform;
    public Transform Camera1stPersonTransform;
    public Transform HoseConnectionPoint;
    public ParticleSystem DamageSmoke;
    public ParticleSystem DamageFire;
    public GameObject DamageExplosion;
    public GameObject PlayerModelContainer;
    public Renderer PlayerModelRenderer;
    public Renderer VehicleBodyRenderer;
    public float MilageNeededToUse;
    public int JobsNeededToUse;
    public bool ProNeededToUse;
    public bool IsUnlocked { get; set; }
    public ParticleSystem.EmissionModule DamageSmokeEmission { get; set; }
    public ParticleSystem.MainModule DamageSmokeMain { get; set; }
    public ParticleSystem.EmissionModule DamageFireEmission { get; set; }
    public System.Collections.Generic.List<Material> VehicleBodyMaterials {get;set;}
    public VehicleManager.SirenTypes ActiveSirenType;
    public Transform ExitTransform;
}
