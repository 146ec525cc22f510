/*
 * Serializable description of one weapon. It holds sprites, a view model, animation clips, audio
 * clip lists, impact and throw settings, range, damage, and ammo and reload limits. RefId,
 * remaining ammo and reloads, ownership, the equipped and reloading flags and the view model's
 * default position are auto-properties, which Unity does not serialize, so they hold runtime state
 * that the inspector does not set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class WeaponData
{
	public int RefId { get; set; }

	public string Name;

	public string IconSprite;

	public string AttackButtonSprite;

	public int Price;

	public GameObject ViewModel;

	public Animation WeaponAnimation;

	public AnimationClip EquipAnimationClip;

	public AnimationClip UnequipAnimationClip;

	public AnimationClip IdleAnimationClip;

	public AnimationClip AttackAnimationClip;

	public AnimationClip ReloadAnimationClip;

	public List<AudioClip> WarmUpAudioClips = new List<AudioClip>();

	public List<AudioClip> CoolDownAudioClips = new List<AudioClip>();

	public List<AudioClip> AttackAudioClips = new List<AudioClip>();

	public List<AudioClip> ImpactAudioClip = new List<AudioClip>();

	public List<AudioClip> ReloadAudioClips = new List<AudioClip>();

	public float ImpactTimeOffset;

	/// <summary>
	/// The cooldown between attacks is 0.1 unless it is set in the inspector.
	/// </summary>
	public float AttackCooldown = 0.1f;

	public GunSettings WeaponGunSettings;

	public Transform ImpactDuplicateTransform;

	public GameObject ImpactDuplicateTemplate;

	public float ThrowVelocity;

	public string ImpactDecal;

	public float AttackRange;

	public int Damage;

	public Vector3 ViewModelDefaultPosition { get; set; }

	/// <summary>
	/// TotalAmmoCount and ReloadsAvailablePerPurchase are configured limits; the Remaining
	/// properties track the current counts.
	/// </summary>
	public int TotalAmmoCount;

	public int RemainingAmmoCount { get; set; }

	public int ReloadsAvailablePerPurchase;

	public int RemainingReloadsAvailable { get; set; }

	public bool IsOwned { get; set; }

	public bool IsEquipped { get; set; }

	public bool IsReloading { get; set; }
}
