/*
 * Keeps the player's on-foot weapons, cash and weapon shop. Start loads ownership, reload counts
 * and the last equipped weapon from SaveDataManager, then builds a grid of shop icons over several
 * frames; purchases, equips and reload use are written back to the save data.
 * UpdateWeaponSelection re-sorts Weapons so the equipped weapon sits at index 0, and Update,
 * attacking, reloading and the animation code all treat Weapons[0] as the active weapon. Holding
 * attack drives AttackWeapon each frame, and a fired attack ends in DelayedAttackImpact, which
 * raycasts from the main camera and acts on the hit collider's tag. A coroutine watches each
 * played weapon clip and reports back through OnAnimationComplete, which finishes reloads and
 * returns the weapon to idle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerManager : MonoBehaviour
{
  /// <summary>
  /// Set once in Awake. A later instance leaves it pointing at the first one.
  /// </summary>
  public static PlayerManager Instance;

  /// <summary>
  /// Each entry's RefId is its position in this list as set up before Start. The list is later
  /// re-sorted, so list index and RefId stop matching, and lookups by id go through
  /// GetWeaponByRefId.
  /// </summary>
  public List<WeaponData> Weapons = new List<WeaponData>();

  /// <summary>
  /// Each list is indexed with Random.Range(0, Count), so an empty list throws as soon as its sound
  /// is requested.
  /// </summary>
  public List<AudioClip> DirtFootstepAudioClips = new List<AudioClip>();
  public List<AudioClip> StoneFootstepAudioClips = new List<AudioClip>();
  public List<AudioClip> OverwaterMovementAudioClips = new List<AudioClip>();
  public List<AudioClip> UnderwaterMovementAudioClips = new List<AudioClip>();

  public List<UISprite> AttackButtons = new List<UISprite>();

  public LayerMask GroundLayers;
  public LayerMask ObstacleLayers;
  public LayerMask ExitVehicleObstacleLayers;

  public UISprite EquippedWeaponIconUI;
  public UILabel EquippedWeaponNameUI;
  public UILabel EquippedWeaponAmmoUI;

  int ActiveSoundSourceId = 0;
  public AudioSource WeaponSoundSource;
  public AudioSource FootstepSoundSource;

  public AudioClip OutOfAmmoClickClip;

  public int PlayerCash { get; set; }

  public GameObject WeaponSelectPrefab;
  public GameObject MoreCoinsPrefab;
  public GameObject ArmorPrefab;
  public Transform WeaponSelectContainer;

  public UILabel MoneyUIPlayerLabel;
  public UILabel MoneyUIVehicleLabel;
  public UILabel MoneyUIShopLabel;
  public UILabel MoneyUIVehicleSelectLabel;
  public UILabel JobCompletedUIVehicleSelectLabel;

  /// <summary>
  /// Grows every in-game frame and is reset to 0 when an attack fires. AttackWeapon compares it
  /// against the weapon's AttackCooldown.
  /// </summary>
  float TimeSinceLastAttack = 0;
  /// <summary>
  /// Counts how long attack has been held since the press began. It gates firing until
  /// WeaponWarmupTime has passed.
  /// </summary>
  float TimeSinceAttackStart = 0;

  List<GameObject> SpawnedImpacts = new List<GameObject>();

  public UISprite DamageScreen;


  public bool PlayerInCover { get; set; }

  public bool IsAttackButtonDown { get; set; }

  /// <summary>
  /// Intensity of the damage overlay, from 0 to 1. DamagePlayer raises it, UpdateDamageScreen
  /// lowers it, and the sprite shows half of it.
  /// </summary>
  float WantedDamageScreenAlpha = 0;
  /// <summary>
  /// One handler per weapon in creation order. UpdateWeaponSelection relabels them by position in
  /// the sorted Weapons list.
  /// </summary>
  List<WeaponIconHandler> SpawnedWeaponIcons = new List<WeaponIconHandler>();

  /// <summary>
  /// Lets Update tell the first frame of a press or release apart from a held state.
  /// </summary>
  bool WasAttackingLastFrame = false;
  /// <summary>
  /// The confirm callback takes no arguments, so PromptPurchaseWeapon stores the weapon's RefId
  /// here for ConfirmPurchaseWeapon to read.
  /// </summary>
  int LastPromptedWeaponPurchaseId = 0;

  public LayerMask BulletHitLayers;

  void Awake()
  {
    // Keeps the first instance that woke up. A second PlayerManager does not replace it.
    Instance = Instance != null ? Instance : this;
  }

  public void OnFootstepCompleted(string GroundLayer)
  {
    // Only the layer name "Terrain" picks dirt clips; every other name, including null or empty,
    // falls to the stone clips.
    switch (GroundLayer)
    {
      case "Terrain":
        FootstepSoundSource.PlayOneShot(DirtFootstepAudioClips[Random.Range(0, DirtFootstepAudioClips.Count)]);
        break;
      default:
        FootstepSoundSource.PlayOneShot(StoneFootstepAudioClips[Random.Range(0, StoneFootstepAudioClips.Count)]);
        break;
    }
  }

  public void OnOverwaterMovementCompleted()
  {
    FootstepSoundSource.PlayOneShot(OverwaterMovementAudioClips[Random.Range(0, OverwaterMovementAudioClips.Count)]);
  }

  public void OnUnderwaterMovementCompleted()
  {
    FootstepSoundSource.PlayOneShot(UnderwaterMovementAudioClips[Random.Range(0, UnderwaterMovementAudioClips.Count)]);
  }

  public void PlayWeaponSoundClip(AudioClip SoundClip)
  {
    WeaponSoundSource.PlayOneShot(SoundClip);
  }

  void Start()
  {
    // Assign the refIds
    for (int i = 0; i < Weapons.Count; i++)
    {
      // RefId has to be assigned here, before anything sorts the list, because it indexes
      // PlayerWeaponData. Adding or reordering weapons in the list changes which saved entry each
      // weapon reads.
      Weapons[i].RefId = i;
      if (Weapons[i].RefId == SaveDataManager.Instance.PlayerAnalytics.LastEquippedWeaponId)
      {
        Weapons[i].IsEquipped = true;
      }
      // A weapon counts as owned if it is free (price 0 or below), was bought before, or
      // everything has been unlocked.
      if (Weapons[i].Price <= 0 || SaveDataManager.Instance.PlayerWeaponData[Weapons[i].RefId].WeaponPurchased || SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything)
      {
        Weapons[i].IsOwned = true;
      }

      // Reload counts survive restarts. Magazine ammo does not: it is refilled to full a few lines
      // below.
      Weapons[i].RemainingReloadsAvailable = SaveDataManager.Instance.PlayerWeaponData[Weapons[i].RefId].RemainingReloadsAvailable;

      if (Weapons[i].ViewModel != null)
      {
        // Captured once so OffsetWeaponMovement can set absolute offsets from this rest position
        // instead of accumulating them.
        Weapons[i].ViewModelDefaultPosition = Weapons[i].ViewModel.transform.localPosition;
      }
      Weapons[i].RemainingAmmoCount = Weapons[i].TotalAmmoCount;
    }
    PlayerCash = SaveDataManager.Instance.PlayerAnalytics.PlayerCash;
    UpdateMoneyLabels();
    UpdateJobsCompletedLabels();

    // Runs across several frames and sorts the list only at its end. Until then Weapons[0] is
    // whatever sat first in the list as set up.
    StartCoroutine(GenerateWeaponSelection());
  }

  public void OffsetWeaponMovement(Vector3 Amount)
  {
    // Replaces the position each call rather than adding to it; passing Vector3.zero returns the
    // view model to its rest position.
    if (Weapons[0].ViewModel != null)
    {
      Weapons[0].ViewModel.transform.localPosition = Weapons[0].ViewModelDefaultPosition + Amount;
    }
  }

  public void OffsetWeaponRotation(Vector3 Amount)
  {
    if (Weapons[0].ViewModel != null)
    {
      // Eases toward the target rotation with a factor of 5 × deltaTime, about 8% of the remaining
      // angle per frame at 60 fps, so a steady input settles over a few tenths of a second.
      Weapons[0].ViewModel.transform.localRotation = Quaternion.Lerp(Weapons[0].ViewModel.transform.localRotation, Quaternion.Euler(Amount), 5 * Time.deltaTime);
    }
  }

  /// <summary>
  /// Spacing and icon sizes are fractions of the container, from 0 to 1, used by
  /// GenerateWeaponSelection.
  /// </summary>
  public float WeaponSelectionSpacingPercent = 0.015f;
  public int WeaponSelectionIconsPerRow = 8;

  /// <summary>
  /// Orders equipped before unequipped, then owned before unowned, then cheaper first, then by
  /// name. For example, the equipped weapon comes first, an owned 500 weapon comes before an
  /// unowned 100 one, and two unowned 100 weapons are ordered by name.
  /// </summary>
  static int SortByOwned(WeaponData o1, WeaponData o2)
  {
    // Comparing o2 to o1 puts true ahead of false; the price comparison below uses o1 to o2 for
    // ascending order.
    int EquippedCompare = o2.IsEquipped.CompareTo(o1.IsEquipped);
    if (EquippedCompare != 0)
    {
      return EquippedCompare;
    }
    int OwnedCompare = o2.IsOwned.CompareTo(o1.IsOwned);
    if (OwnedCompare != 0)
    {
      return OwnedCompare;
    }
    int PriceCompare = o1.Price.CompareTo(o2.Price);
    if (PriceCompare != 0)
    {
      return PriceCompare;
    }
    return o1.Name.CompareTo(o2.Name);
  }

  public void SortWeaponsList()
  {
    // This sort keeps the equipped weapon at index 0, which every Weapons[0] access in this class
    // relies on.
    Weapons.Sort(SortByOwned);
  }

  public void UpdateMoneyLabels()
  {
    // "N0" gives whole numbers with the current culture's group separators, for example 12500 as
    // "12,500".
    string TotalCurrency = PlayerCash.ToString("N0");
    MoneyUIPlayerLabel.text = TotalCurrency;
    MoneyUIVehicleLabel.text = TotalCurrency;
    MoneyUIShopLabel.text = TotalCurrency;
    MoneyUIVehicleSelectLabel.text = TotalCurrency;
  }

  public void UpdateJobsCompletedLabels()
  {
    string TotalJobsCompleted = SaveDataManager.Instance.PlayerAnalytics.TotalJobsCompleted.ToString();
    JobCompletedUIVehicleSelectLabel.text = TotalJobsCompleted;
  }

  void Update()
  {
    // Nothing below runs while driving or outside gameplay. The attack timers also pause then.
    if (GameManager.Instance.IsInVehicleMode || !ScreenManager.Instance.IsIngame())
    {
      return;
    }
    UpdateDamageScreen();

    // Index 0 is the equipped weapon once UpdateWeaponSelection has sorted the list.
    WeaponData ActiveWeapon = Weapons[0];
    if (ActiveWeapon != null)
    {
      // When the weapon has no clip playing and is not reloading, idle is put back. Stop clears
      // any leftover state before the idle clip is queued.
      if (!ActiveWeapon.WeaponAnimation.isPlaying && !ActiveWeapon.IsReloading && ActiveWeapon.IdleAnimationClip != null)
      {
        ActiveWeapon.WeaponAnimation.Stop();
        ActiveWeapon.WeaponAnimation.PlayQueued(ActiveWeapon.IdleAnimationClip.name);
      }

      // Keeps counting even while attack is not held, so the first shot after a pause can fire at
      // once.
      TimeSinceLastAttack += Time.deltaTime;


      // Attack is held if the on-screen button flag is set or a controller is in use with its
      // bottom button pressed.
      if (IsAttackButtonDown || (InputManager.Instance.IsControllerInUse() && InputManager.Instance.GetControllerInputValue("btn_bottom") > 0))
      {
        if (WasAttackingLastFrame)
        {
          TimeSinceAttackStart += Time.deltaTime;
        }
        else
        {
          // First frame of a press: the warmup timer restarts, so weapons with WeaponWarmupTime
          // wait that long before their first shot.
          TimeSinceAttackStart = 0;
          if (ActiveWeapon.WeaponGunSettings.WeaponBarrelSpinHandler != null)
          {
            ActiveWeapon.WeaponGunSettings.WeaponBarrelSpinHandler.SetSpin(true);
          }

          if (ActiveWeapon.WarmUpAudioClips.Count > 0)
          {
            PlayWeaponSoundClip(ActiveWeapon.WarmUpAudioClips[Random.Range(0, ActiveWeapon.WarmUpAudioClips.Count)]);
          }
        }
        WasAttackingLastFrame = true;
        AttackWeapon();
      }
      else
      {
        // First frame after release: warmup is cleared, and the barrel spin and cool-down sound
        // mirror the press branch.
        if (WasAttackingLastFrame)
        {
          TimeSinceAttackStart = 0;
          WasAttackingLastFrame = false;
          if (ActiveWeapon.WeaponGunSettings.WeaponBarrelSpinHandler != null)
          {
            ActiveWeapon.WeaponGunSettings.WeaponBarrelSpinHandler.SetSpin(false);
          }

          if (ActiveWeapon.CoolDownAudioClips.Count > 0)
          {
            PlayWeaponSoundClip(ActiveWeapon.CoolDownAudioClips[Random.Range(0, ActiveWeapon.CoolDownAudioClips.Count)]);
          }
        }
      }
    }
  }

  public IEnumerator GenerateWeaponSelection()
  {
    // Two extra slots are reserved for the armor and more-coins buttons. For example, 10 weapons
    // with 8 per row give ceil(12 / 8) = 2 rows.
    int TotalRows = Mathf.CeilToInt((float)(Weapons.Count + 2) / WeaponSelectionIconsPerRow);

    // With the default 0.015 spacing and 8 per row, each icon is (1 − 0.015 × 7) / 8 = 0.111875
    // wide. With 2 rows, each row is (1 − 0.015) / 2 = 0.4925 high.
    float IconWidth = (1 - WeaponSelectionSpacingPercent * (WeaponSelectionIconsPerRow - 1)) / WeaponSelectionIconsPerRow;
    float IconHeight = (1 - WeaponSelectionSpacingPercent * (TotalRows - 1)) / TotalRows;

    for (int i = 0; i < Weapons.Count; i++)
    {
      WeaponData CurWeapon = Weapons[i];
      GameObject Weapon = Instantiate(WeaponSelectPrefab, WeaponSelectContainer);
      WeaponIconHandler WeaponIconData = Weapon.GetComponent<WeaponIconHandler>();
      SpawnedWeaponIcons.Add(WeaponIconData);

      UIWidget WeaponWidget = Weapon.GetComponent<UIWidget>();
      // Zero-based row: icons 0–7 land in row 0 and icons 8–15 in row 1.
      int CurRow = Mathf.CeilToInt((float)(i + 1) / WeaponSelectionIconsPerRow) - 1;

      // The anchors are left, bottom, right and top as fractions of the container, with row 0 at
      // the top. For i = 9 with the numbers above: left 0.111875 + 0.015 = 0.126875, right 2 ×
      // 0.111875 + 0.015 = 0.23875, bottom 1 − (2 × 0.4925 + 0.015) = 0, top 1 − (0.4925 + 0.015)
      // = 0.4925. The last column's right edge reaches 8 × 0.111875 + 0.105 = 1.
      WeaponWidget.SetAnchor(WeaponSelectContainer.gameObject,
                             (IconWidth * (i % WeaponSelectionIconsPerRow)) + (WeaponSelectionSpacingPercent * (i % WeaponSelectionIconsPerRow)),
                             1 - ((IconHeight * (CurRow + 1)) + (CurRow <= 0 ? 0 : (WeaponSelectionSpacingPercent * (CurRow)))),
                             (IconWidth * ((i + 1) % WeaponSelectionIconsPerRow == 0 ? WeaponSelectionIconsPerRow : (i + 1) % WeaponSelectionIconsPerRow)) + (WeaponSelectionSpacingPercent * (i % WeaponSelectionIconsPerRow)),
                             1 - ((IconHeight * CurRow) + (CurRow <= 0 ? 0 : (WeaponSelectionSpacingPercent * (CurRow)))));
      WeaponWidget.ResetAndUpdateAnchors();
      WeaponWidget.ResizeCollider();
      // Waiting a frame per icon spreads the instantiation cost over several frames.
      yield return null;
    }


    GameObject ArmorButton = Instantiate(ArmorPrefab, WeaponSelectContainer);
    UIWidget ArmorWidget = ArmorButton.GetComponent<UIWidget>();

    // The armor button takes the slot right after the last weapon, using the same grid formula.
    int ArmorIconId = Weapons.Count;
    int ArmorFinalRow = Mathf.CeilToInt((float)(ArmorIconId + 1) / WeaponSelectionIconsPerRow) - 1;

    ArmorWidget.SetAnchor(WeaponSelectContainer.gameObject,
                           (IconWidth * (ArmorIconId % WeaponSelectionIconsPerRow)) + (WeaponSelectionSpacingPercent * (ArmorIconId % WeaponSelectionIconsPerRow)),
                           1 - ((IconHeight * (ArmorFinalRow + 1)) + (ArmorFinalRow <= 0 ? 0 : (WeaponSelectionSpacingPercent * (ArmorFinalRow)))),
                           (IconWidth * ((ArmorIconId + 1) % WeaponSelectionIconsPerRow == 0 ? WeaponSelectionIconsPerRow : (ArmorIconId + 1) % WeaponSelectionIconsPerRow)) + (WeaponSelectionSpacingPercent * (ArmorIconId % WeaponSelectionIconsPerRow)),
                           1 - ((IconHeight * ArmorFinalRow) + (ArmorFinalRow <= 0 ? 0 : (WeaponSelectionSpacingPercent * (ArmorFinalRow)))));
    ArmorWidget.ResetAndUpdateAnchors();
    ArmorWidget.ResizeCollider();
    yield return null;


    GameObject MoreCoinsButton = Instantiate(MoreCoinsPrefab, WeaponSelectContainer);
    UIWidget MoreCoinsWidget = MoreCoinsButton.GetComponent<UIWidget>();

    // The more-coins button takes the slot after the armor button.
    int MoreCoinsIconId = Weapons.Count + 1;
    int MoreCoinsFinalRow = Mathf.CeilToInt((float)(MoreCoinsIconId + 1) / WeaponSelectionIconsPerRow) - 1;

    MoreCoinsWidget.SetAnchor(WeaponSelectContainer.gameObject,
                           (IconWidth * (MoreCoinsIconId % WeaponSelectionIconsPerRow)) + (WeaponSelectionSpacingPercent * (MoreCoinsIconId % WeaponSelectionIconsPerRow)),
                           1 - ((IconHeight * (MoreCoinsFinalRow + 1)) + (MoreCoinsFinalRow <= 0 ? 0 : (WeaponSelectionSpacingPercent * (MoreCoinsFinalRow)))),
                           (IconWidth * ((MoreCoinsIconId + 1) % WeaponSelectionIconsPerRow == 0 ? WeaponSelectionIconsPerRow : (MoreCoinsIconId + 1) % WeaponSelectionIconsPerRow)) + (WeaponSelectionSpacingPercent * (MoreCoinsIconId % WeaponSelectionIconsPerRow)),
                           1 - ((IconHeight * MoreCoinsFinalRow) + (MoreCoinsFinalRow <= 0 ? 0 : (WeaponSelectionSpacingPercent * (MoreCoinsFinalRow)))));
    MoreCoinsWidget.ResetAndUpdateAnchors();
    MoreCoinsWidget.ResizeCollider();
    yield return null;

    // Only now are all icons spawned, so the first sort and labelling can pass the count check.
    UpdateWeaponSelection();
  }

  public void UpdateWeaponSelection()
  {
    // Any call made while GenerateWeaponSelection is still spawning lands here. The same happens
    // if icons were generated more than once. In both cases the list is left unsorted.
    if (SpawnedWeaponIcons.Count != Weapons.Count)
    {
      Debug.LogError("Generated weapon icons count did not match weapon count! Make sure PlayerHandler was not enabled by default in the scene! (" + SpawnedWeaponIcons.Count + " vs " + Weapons.Count + ")");
      return;
    }

    // Sorting first means icon i always shows the i-th weapon in equipped/owned/price order.
    SortWeaponsList();
    for (int i = 0; i < Weapons.Count; i++)
    {
      WeaponData CurWeapon = Weapons[i];
      WeaponIconHandler WeaponIconData = SpawnedWeaponIcons[i];

      if (WeaponIconData != null)
      {
        WeaponIconData.Icon.spriteName = CurWeapon.IconSprite;
        WeaponIconData.Name.text = CurWeapon.Name;
        WeaponIconData.WeaponID = i;

        // Three label states follow: equipped in yellow, owned in green, and unowned in orange
        // with its price.
        if (CurWeapon.IsOwned || SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything)
        {
          if (CurWeapon.IsEquipped)
          {
            WeaponIconData.Price.text = "< 装备 >";
            WeaponIconData.Price.color = new Color(1.0f, 1.0f, 0.0f);
            WeaponIconData.BottomBG.color = new Color(0.824f, 0.804f, 0.055f);
          }
          else
          {
            WeaponIconData.Price.text = "拥有";

            WeaponIconData.Price.color = new Color(0.0f, 1.0f, 0.0f);
            WeaponIconData.BottomBG.color = new Color(0.082f, 0.824f, 0.055f);
          }
        }
        else
        {
          WeaponIconData.Price.text = CurWeapon.Price.ToString("N0") + " ￥";
          WeaponIconData.Price.color = new Color(1.0f, 0.5f, 0.0f);
          WeaponIconData.BottomBG.color = new Color(0.824f, 0.357f, 0.055f);
        }
      }
    }
  }

  public bool CanSpawnAtPosition(Vector3 Position)
  {
    // A spawn point is free when nothing on ExitVehicleObstacleLayers lies within a 1 unit sphere
    // around it.
    return !Physics.CheckSphere(Position, 1f, ExitVehicleObstacleLayers);
  }

  public int GetPlayerCash()
  {
    return PlayerCash;
  }

  public void AdjustPlayerCash(int Amount)
  {
    // No lower bound is applied. Callers such as PurchaseWeapon check the balance first.
    PlayerCash += Amount;

    UpdateMoneyLabels();
    UpdateJobsCompletedLabels();

    // Each change is saved right away, along with the job counter label refresh above.
    SaveDataManager.Instance.PlayerAnalytics.PlayerCash = PlayerCash;
    SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
  }

  public WeaponData GetWeaponByRefId(int refId)
  {
    for (int i = 0; i < Weapons.Count; i++)
    {
      if (Weapons[i].RefId == refId)
      {
        return Weapons[i];
      }
    }
    return null;
  }

  public void PromptPurchaseWeapon(int refId)
  {
    WeaponData WeaponInfo = GetWeaponByRefId(refId);
    if (!WeaponInfo.IsOwned && !SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything)
    {
      // With enough cash a confirmation popup is shown; otherwise the shortfall is reported. For
      // example, a price of 5000 with 3200 in hand shows 1,800 more needed.
      if (GetPlayerCash() >= WeaponInfo.Price)
      {
        // Read back by ConfirmPurchaseWeapon when the popup's confirm button calls it.
        LastPromptedWeaponPurchaseId = refId;
        MessagePopupManager.Instance.ShowMessage(
          "购买武器？",
          "你想买这个吗 [b]" + WeaponInfo.Name + "[/b] 为 " + WeaponInfo.Price.ToString("N0") + "?",
          ConfirmPurchaseWeapon,
          CancelPurchaseWeapon,
          "购买武器",
          "关闭",
          0.5f
        );
      }
      else
      {
        MoreCoinsScreenManager.Instance.ShowMessage("[b]没有足够的钱购买[/b]\n" + WeaponInfo.Name.ToUpperInvariant() + " [b][FFAA00](需要 " + (WeaponInfo.Price - GetPlayerCash()).ToString("N0") + " 更多)[-][/b]");
      }
    }
    else
    {
      MessagePopupManager.Instance.ShowMessage("已经拥有了！", "你已经拥有这个武器了！");
    }
  }

  public void ConfirmPurchaseWeapon()
  {
    // Equipping follows only when PurchaseWeapon reports success.
    if (PurchaseWeapon(LastPromptedWeaponPurchaseId))
    {
      EquipWeapon(LastPromptedWeaponPurchaseId);
    }
  }

  public void CancelPurchaseWeapon()
  {

  }

  public bool PurchaseWeapon(int refId)
  {
    WeaponData WeaponInfo = GetWeaponByRefId(refId);


    // Ownership and cash are checked again here because the state can change between the prompt
    // and the confirmation. If cash falls short, this returns false with no message.
    if (!WeaponInfo.IsOwned && !SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything)
    {
      if (GetPlayerCash() >= WeaponInfo.Price)
      {
        AdjustPlayerCash(-WeaponInfo.Price);

        // A weapon with a positive ReloadsAvailablePerPurchase gets a fresh allowance on each
        // purchase. Zero or less means unlimited reloads, and the stored count is left as it is.
        if (WeaponInfo.ReloadsAvailablePerPurchase > 0)
        {
          WeaponInfo.RemainingReloadsAvailable = WeaponInfo.ReloadsAvailablePerPurchase;
        }

        WeaponInfo.IsOwned = true;

        SaveDataManager.Instance.PlayerWeaponData[WeaponInfo.RefId].RemainingReloadsAvailable = WeaponInfo.RemainingReloadsAvailable;
        SaveDataManager.Instance.PlayerWeaponData[WeaponInfo.RefId].WeaponPurchased = true;
        // Stores the unlock time as whole seconds since GameManager.EpochStart, cast to int.
        SaveDataManager.Instance.PlayerWeaponData[WeaponInfo.RefId].UnlockTimestamp = (int)((System.DateTime.UtcNow - GameManager.Instance.EpochStart).TotalSeconds);
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_WeaponData);

        if (!SaveDataManager.Instance.PlayerAnalytics.HasPurchasedGun)
        {
          // Only weapons with an AttackRange of 20 or more set this flag.
          if (WeaponInfo.AttackRange >= 20)
          {
            SaveDataManager.Instance.PlayerAnalytics.HasPurchasedGun = true;
          }
        }


        UpdateWeaponSelection();
        return true;
      }
    }
    else
    {
      MessagePopupManager.Instance.ShowMessage("已经拥有了！", "你已经拥有这个武器了");
    }
    return false;
  }

  public void EquipWeapon(int refId, bool automated = false)
  {
    WeaponData WeaponInfo = GetWeaponByRefId(refId);

    // Unowned weapons route to the purchase prompt, which equips through ConfirmPurchaseWeapon
    // when the purchase goes through.
    if (WeaponInfo.IsOwned || SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything)
    {
      SetWeapon(refId);
      ScreenManager.Instance.HideWeaponSelection();
    }
    else
    {
      PromptPurchaseWeapon(refId);
    }
  }

  public void SetWeapon(int refId)
  {
    for (int i = 0; i < Weapons.Count; i++)
    {
      // Clears the flag on every other weapon, so exactly one weapon is equipped when the id
      // exists.
      Weapons[i].IsEquipped = (Weapons[i].RefId == refId);
    }

    SaveDataManager.Instance.PlayerAnalytics.LastEquippedWeaponId = refId;
    SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

    // The sort inside this call moves the newly equipped weapon to index 0.
    UpdateEquippedWeapon();
  }

  public void UpdateAmmoCountOnly()
  {
    WeaponData WeaponInfo = Weapons[0];
    // A TotalAmmoCount of 0 or less marks a weapon with no ammo limit, shown as an infinity sign.
    EquippedWeaponAmmoUI.text = WeaponInfo.TotalAmmoCount > 0 ? WeaponInfo.RemainingAmmoCount.ToString() : "∞";
  }

  public void UpdateEquippedWeapon()
  {
    // Runs first so the list is sorted. The loop below then treats index 0 as the newly equipped
    // weapon.
    UpdateWeaponSelection();
    for (int i = 0; i < Weapons.Count; i++)
    {
      WeaponData WeaponInfo = Weapons[i];
      if (WeaponInfo.ViewModel != null)
      {
        // Only the active weapon's view model stays visible.
        WeaponInfo.ViewModel.SetActive(i == 0);
      }
      if (i == 0)
      {
        SetWeaponAnimation(WeaponInfo.WeaponAnimation, WeaponInfo.EquipAnimationClip);
        WeaponInfo.IsReloading = false;
        // Equipping always refills the magazine and cancels any reload in progress.
        WeaponInfo.RemainingAmmoCount = WeaponInfo.TotalAmmoCount;
        EquippedWeaponIconUI.spriteName = WeaponInfo.IconSprite;
        EquippedWeaponNameUI.text = WeaponInfo.Name;
        EquippedWeaponAmmoUI.text = WeaponInfo.TotalAmmoCount > 0 ? WeaponInfo.RemainingAmmoCount.ToString() : "∞";
        foreach (UISprite AttackButton in AttackButtons)
        {
          AttackButton.spriteName = WeaponInfo.AttackButtonSprite;
        }

        // A one-time tip tied to RefId 3. The flag is saved so the tip never repeats.
        if (WeaponInfo.RefId == 3 && !SaveDataManager.Instance.PlayerAnalytics.HadHadNonLethalForceTip)
        {
          IngameMessageManager.Instance.ShowMessage("小贴士：用手铐而不是使用致命武力逮捕嫌疑人每次逮捕奖励100美元！", 5f, 0.5f, true);
          SaveDataManager.Instance.PlayerAnalytics.HadHadNonLethalForceTip = true;
          SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
        }
      }
      else if (WeaponInfo.WeaponAnimation != null)
      {
        WeaponInfo.WeaponAnimation.Stop();
      }
    }
  }

  public void AttackWeapon()
  {
    WeaponData ActiveWeapon = Weapons[0];
    // Both gates must pass. With AttackCooldown 0.1 at 60 fps, a held button fires about every 6
    // frames; a 0.5 warmup delays the first of those shots by half a second after the press.
    if (TimeSinceLastAttack >= ActiveWeapon.AttackCooldown && TimeSinceAttackStart >= ActiveWeapon.WeaponGunSettings.WeaponWarmupTime)
    {
      bool UsesAmmo = ActiveWeapon.TotalAmmoCount > 0;
      // Ammo is not spent here. DelayedAttackImpact takes it after ImpactTimeOffset.
      bool HasEnoughAmmo = ActiveWeapon.RemainingAmmoCount > 0;
      if (!UsesAmmo || HasEnoughAmmo)
      {
        if (ActiveWeapon.AttackAnimationClip != null)
        {
          SetWeaponAnimation(ActiveWeapon.WeaponAnimation, ActiveWeapon.AttackAnimationClip);
        }
        else
        {
          Debug.Log("Weapon " + ActiveWeapon.Name + " is missing an attack animation!");
        }

        if (ActiveWeapon.AttackAudioClips.Count > 0)
        {
          PlayWeaponSoundClip(ActiveWeapon.AttackAudioClips[Random.Range(0, ActiveWeapon.AttackAudioClips.Count)]);
        }
        // Restarts the cooldown from this shot.
        TimeSinceLastAttack = 0;

        // The hit is resolved after the weapon's ImpactTimeOffset so it lines up with the attack
        // animation.
        StartCoroutine(DelayedAttackImpact());
      }
      else
      {
        // Reload when you press attack without any ammo
        ReloadWeapon();
      }
    }
  }

  public void ReloadWeapon()
  {
    WeaponData ActiveWeapon = Weapons[0];
    bool UsesAmmo = ActiveWeapon.TotalAmmoCount > 0;
    // Repeat presses during a reload do nothing, including the reload that AttackWeapon starts on
    // an empty magazine.
    if (ActiveWeapon.IsReloading)
    {
      return;
    }
    // A reload is allowed if the weapon has no per-purchase limit (0 or less), still has reloads
    // left, or everything is unlocked.
    if (ActiveWeapon.ReloadsAvailablePerPurchase <= 0 || ActiveWeapon.RemainingReloadsAvailable > 0 || SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything)
    {
      if (UsesAmmo)
      {
        if (ActiveWeapon.ReloadAnimationClip != null)
        {
          SetWeaponAnimation(ActiveWeapon.WeaponAnimation, ActiveWeapon.ReloadAnimationClip);
          ActiveWeapon.IsReloading = true;
        }
        else
        {
          ActiveWeapon.IsReloading = true;
          // With no reload clip, completion runs at once, which refills the magazine in
          // OnAnimationComplete.
          OnAnimationComplete(AnimationTypes.Reload);
        }

        if (ActiveWeapon.ReloadAudioClips.Count > 0)
        {
          PlayWeaponSoundClip(ActiveWeapon.ReloadAudioClips[Random.Range(0, ActiveWeapon.ReloadAudioClips.Count)]);
        }
      }

      // The count drops for every allowed reload of a limited weapon, including under the
      // unlock-everything flag and for weapons without ammo.
      if (ActiveWeapon.ReloadsAvailablePerPurchase > 0)
      {
        ActiveWeapon.RemainingReloadsAvailable--;
        SaveDataManager.Instance.PlayerWeaponData[ActiveWeapon.RefId].RemainingReloadsAvailable = ActiveWeapon.RemainingReloadsAvailable;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_WeaponData);
      }
    }
    else
    {
      // Out of reloads: the weapon is marked unowned in memory and in the save, and the player is
      // switched to the weapon with RefId 0.
      ActiveWeapon.IsOwned = false;
      SaveDataManager.Instance.PlayerWeaponData[ActiveWeapon.RefId].WeaponPurchased = false;
      SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_WeaponData);
      IngameMessageManager.Instance.ShowMessage("离开 " + ActiveWeapon.Name + "s!", 4f, 0.5f, true);
      // Goes through EquipWeapon, so a RefId 0 weapon that is not owned opens the purchase prompt
      // instead.
      EquipWeapon(0, true);
    }
  }


  void UpdateDamageScreen()
  {
    if (WantedDamageScreenAlpha > 0)
    {
      // Fades at 0.3 per second, so a full-strength overlay clears in about 3.3 seconds. The last
      // step sets the sprite to exactly 0.
      float DecreaseAmount = Time.deltaTime * 0.3f;
      WantedDamageScreenAlpha = WantedDamageScreenAlpha - DecreaseAmount > 0 ? WantedDamageScreenAlpha - DecreaseAmount : 0;
      DamageScreen.alpha = WantedDamageScreenAlpha * 0.5f;
    }
  }

  public void DamagePlayer(float Damage, bool IgnoreArmor = false, FuelManager.DamageReasons DamageReason = FuelManager.DamageReasons.Unknown)
  {
    // Every 15 damage adds the full 1.0. For example, 7.5 damage adds 0.5, which shows as sprite
    // alpha 0.25 and fades in about 1.7 seconds.
    WantedDamageScreenAlpha = Mathf.Clamp01(WantedDamageScreenAlpha + (Damage / 15));
    FuelManager.Instance.DrainHealth(Damage, IgnoreArmor, DamageReason);
  }


  public void SetWeaponAnimation(Animation TargetWeaponAnimation, AnimationClip TargetAnimationClip)
  {
    if (TargetAnimationClip != null)
    {
      SetWeaponAnimation(TargetWeaponAnimation, TargetAnimationClip.name);
    }
  }

  public void SetWeaponAnimation(Animation TargetWeaponAnimation, string AnimationName)
  {
    // StopAll cuts off whatever clip was running, which ends that clip's watcher loop as well.
    TargetWeaponAnimation.Play(AnimationName, PlayMode.StopAll);
    // Each play starts its own watcher, so overlapping calls can each report a completion.
    StartCoroutine(WaitForAnimationToEnd(AnimationName));
  }

  IEnumerator WaitForAnimationToEnd(string AnimationName)
  {
    // The weapon is captured now; if the list is re-sorted while waiting, the watcher keeps
    // following this weapon's Animation.
    WeaponData ActiveWeapon = Weapons[0];
    // Waiting to the end of the frame lets Play take effect before isPlaying is polled.
    yield return new WaitForEndOfFrame();
    // The loop also ends when another clip replaces this one, so an interrupted clip still reports
    // completion.
    while (ActiveWeapon.WeaponAnimation.isPlaying && ActiveWeapon.WeaponAnimation.IsPlaying(AnimationName))
    {
      yield return null;
    }
    // Passing the name lets GetAnimationType decide whether this was an attack, reload or other
    // clip.
    OnAnimationComplete(AnimationName);
  }

  IEnumerator DelayedAttackImpact()
  {
    // Captured before the delay, so a weapon switch during ImpactTimeOffset still fires and spends
    // ammo on this weapon.
    WeaponData ActiveWeapon = Weapons[0];

    yield return new WaitForSeconds(ActiveWeapon.ImpactTimeOffset);

    if (ActiveWeapon.WeaponGunSettings.GunMuzzleFlash != null)
    {
      ActiveWeapon.WeaponGunSettings.GunMuzzleFlash.Shoot();
    }

    if (ActiveWeapon.WeaponGunSettings.DoBulletsFragmentation)
    {
      // The int overload of Random.Range excludes its upper bound, so a spread shot fires 5 to 9
      // pellets with a wider 0.05 spread.
      int TotalBullets = Random.Range(5, 10);
      for (int i = 0; i < TotalBullets; i++)
      {
        ShootBullet(ActiveWeapon, 0.05f, TotalBullets);
      }
    }
    else
    {
      ShootBullet(ActiveWeapon, 0.01f);
    }



    // Spent once per attack, however many pellets fired. Weapons without an ammo limit also count
    // down here, but their label still shows infinity.
    ActiveWeapon.RemainingAmmoCount--;
    UpdateAmmoCountOnly();
  }

  void ShootBullet(WeaponData ActiveWeapon, float Radius, int Fragments = 1)
  {
    Vector3 BulletOrigin = CameraManager.Instance.MainCamera.transform.position;
    Vector3 BulletDirection = CameraManager.Instance.MainCamera.transform.forward;

    RaycastHit HitRayCast;
    // The ray starts at the main camera, along its forward direction jittered by Radius, and
    // reaches as far as AttackRange.
    if (Physics.Raycast(BulletOrigin, BulletDirection + (Random.insideUnitSphere * Radius), out HitRayCast, ActiveWeapon.AttackRange, BulletHitLayers))
    {
      switch (HitRayCast.collider.tag)
      {
        case "Soldier":
          EnemyCharacterHandler EnemyCharacter = HitRayCast.collider.GetComponentInParent<EnemyCharacterHandler>();
          // Only Soldier and Hostage hits split damage across pellets, rounding up. For example,
          // 25 damage over 7 pellets gives ceil(3.57) = 4 each, 28 in total. Other targets take
          // full damage from each pellet.
          EnemyCharacter.HitEnemy(Mathf.CeilToInt((float)ActiveWeapon.Damage / Fragments), HitRayCast.collider.gameObject);
          break;
        case "Hostage":
          EnemyCharacterHandler HostageCharacter = HitRayCast.collider.GetComponentInParent<EnemyCharacterHandler>();
          HostageCharacter.HitEnemy(Mathf.CeilToInt((float)ActiveWeapon.Damage / Fragments), HitRayCast.collider.gameObject);
          break;
        case "AI":
          if (ActiveWeapon.ImpactDecal != string.Empty)
          {
            // The decal sits 0.05 along the surface normal so it stays just above the hit surface.
            // It is parented to the hit object's transform.
            DecalManager.CreateDecal(ActiveWeapon.ImpactDecal, HitRayCast.point + (HitRayCast.normal * 0.05f), Quaternion.LookRotation(HitRayCast.normal), HitRayCast.transform, false);
          }
          AICarHandler AI = HitRayCast.collider.GetComponentInParent<AICarHandler>();
          if (AI != null)
          {
            AI.OnWeaponAttack(ActiveWeapon.Damage);
          }
          break;
        case "AIBike":
          if (ActiveWeapon.ImpactDecal != string.Empty)
          {
            DecalManager.CreateDecal(ActiveWeapon.ImpactDecal, HitRayCast.point + (HitRayCast.normal * 0.05f), Quaternion.LookRotation(HitRayCast.normal), HitRayCast.transform, false);
          }
          AINavAgent BikeAI = HitRayCast.collider.GetComponentInParent<AINavAgent>();
          if (BikeAI != null)
          {
            BikeAI.OnWeaponAttack(ActiveWeapon.Damage);
          }
          break;
        case "AIBikeRider":
          AINavAgent BikeRiderAI = HitRayCast.collider.GetComponentInParent<AINavAgent>();
          // A rider hit depends on the mission state: it deals damage only during an active
          // attack, and it only moves the mission forward while the player is meant to fall. Any
          // other state ignores the hit, though the impact sound still plays.
          int CurrentJobState = PoliceMissionManager.Instance.JobState;
          switch (CurrentJobState)
          {
            case (int)PoliceMissionManager.JobStates.JobState_Active_AttackStarted:
              if (BikeRiderAI != null)
              {
                BikeRiderAI.OnWeaponAttack(ActiveWeapon.Damage);
              }
              break;
            // A weapon with zero or less damage counts as knocking the player off the bike; a
            // damaging weapon moves the mission to the skipped-fall state instead.
            case (int)PoliceMissionManager.JobStates.JobState_Active_AttackStarted_PlayerNeedsToFall:
              if (ActiveWeapon.Damage <= 0)
              {
                PoliceMissionManager.Instance.JobState = (int)PoliceMissionManager.JobStates.JobState_Active_AttackStarted_PlayerIsOffBike;
              }
              else
              {
                PoliceMissionManager.Instance.JobState = (int)PoliceMissionManager.JobStates.JobState_Active_AttackStarted_SkippedPlayerFall;
              }
              break;
          }
          break;
        case "PlayerWontFallOff":
        case "PlayerEasierFallOff":
          if (ActiveWeapon.ImpactDecal != string.Empty)
          {
            DecalManager.CreateDecal(ActiveWeapon.ImpactDecal, HitRayCast.point + (HitRayCast.normal * 0.05f), Quaternion.LookRotation(HitRayCast.normal), HitRayCast.transform, false);
          }
          AINavAgent MotorcyclePlayerAI = HitRayCast.collider.GetComponentInParent<AINavAgent>();
          if (MotorcyclePlayerAI != null)
          {
            MotorcyclePlayerAI.OnWeaponAttack(ActiveWeapon.Damage);
          }
          break;
        case "Player":
          if (ActiveWeapon.ImpactDecal != string.Empty)
          {
            DecalManager.CreateDecal(ActiveWeapon.ImpactDecal, HitRayCast.point + (HitRayCast.normal * 0.05f), Quaternion.LookRotation(HitRayCast.normal), HitRayCast.transform, false);
          }
          Transform ContainerTransform = VehicleManager.Instance.GetActiveVehicle().Container.transform;
          // The hit point is converted to the vehicle container's local space to find which side
          // was struck.
          Vector3 RelPos = ContainerTransform.InverseTransformPoint(HitRayCast.point);
          float RelRot = Vector3.Angle(Vector3.forward, RelPos);
          if (RelPos.x < 0.0f)
          {
            // Angle gives 0 to 180 degrees from forward, so points on the left are flipped to 360
            // − angle. For example, local (−1, 0, 0) gives 90, then 270, while (1, 0, 0) stays 90.
            RelRot -= 360.0f;
            RelRot = Mathf.Abs(RelRot);
          }
          // The vehicle takes a tenth of the weapon's damage.
          VehicleManager.Instance.DamageVehicle(RelRot, ActiveWeapon.Damage * 0.1f, false);
          break;
        case "Sun":
          var SunComponent = HitRayCast.collider.GetComponent<SunHandler>();
          SunComponent.OnDamaged(ActiveWeapon.Damage);
          break;
        default:
          if (ActiveWeapon.ImpactDecal != string.Empty)
          {
            DecalManager.CreateDecal(ActiveWeapon.ImpactDecal, HitRayCast.point + (HitRayCast.normal * 0.05f), Quaternion.LookRotation(HitRayCast.normal), HitRayCast.transform, false);
          }
          // Anything untagged or unmatched gets a decal, and any UnfreezeOnCollision on the
          // collider is hit at the impact point with 100 and 2.
          UnfreezeOnCollision UnfreezeAction = HitRayCast.collider.GetComponent<UnfreezeOnCollision>();
          if (UnfreezeAction != null)
          {
            UnfreezeAction.OnWeaponAttack(HitRayCast.point, 100f, 2f);
          }
          break;
      }

      // Plays for every hit pellet, whatever was hit.
      if (ActiveWeapon.ImpactAudioClip.Count > 0)
      {
        PlayWeaponSoundClip(ActiveWeapon.ImpactAudioClip[Random.Range(0, ActiveWeapon.ImpactAudioClip.Count)]);
      }
    }
    else if (ActiveWeapon.ImpactDuplicateTransform != null && ActiveWeapon.ImpactDuplicateTemplate != null)
    {
      // On a miss, weapons with a duplicate template spawn a copy at the weapon's template
      // transform instead of an impact.
      GameObject SpawnedObject = Instantiate(ActiveWeapon.ImpactDuplicateTemplate, ActiveWeapon.ImpactDuplicateTransform.position, ActiveWeapon.ImpactDuplicateTransform.rotation);

      // The impulse follows the camera's forward direction without the pellet spread. A
      // ThrowVelocity near zero spawns the copy with no push.
      if (!Mathf.Approximately(ActiveWeapon.ThrowVelocity, 0))
      {
        Rigidbody SpawnedObjectRigidbody = SpawnedObject.GetComponent<Rigidbody>();
        if (SpawnedObjectRigidbody != null)
        {
          SpawnedObjectRigidbody.AddForce(BulletDirection * ActiveWeapon.ThrowVelocity, ForceMode.Impulse);
        }
      }

      // Spawned copies are kept in SpawnedImpacts.
      SpawnedImpacts.Add(SpawnedObject);
    }
  }

  public enum AnimationTypes
  {
    Equip = 0,
    Unequip,
    Idle,
    Attack,
    Reload
  }

  public AnimationTypes GetAnimationType(string AnimationName)
  {
    // Every weapon's clips are checked, not only the active one, and the first name match wins.
    // Per weapon the order is equip, unequip, idle, attack, reload.
    for (int i = 0; i < Weapons.Count; i++)
    {
      WeaponData WeaponInfo = Weapons[i];
      if (WeaponInfo.EquipAnimationClip != null && WeaponInfo.EquipAnimationClip.name == AnimationName)
      {
        return AnimationTypes.Equip;
      }
      else if (WeaponInfo.UnequipAnimationClip != null && WeaponInfo.UnequipAnimationClip.name == AnimationName)
      {
        return AnimationTypes.Unequip;
      }
      else if (WeaponInfo.IdleAnimationClip != null && WeaponInfo.IdleAnimationClip.name == AnimationName)
      {
        return AnimationTypes.Idle;
      }
      else if (WeaponInfo.AttackAnimationClip != null && WeaponInfo.AttackAnimationClip.name == AnimationName)
      {
        return AnimationTypes.Attack;
      }
      else if (WeaponInfo.ReloadAnimationClip != null && WeaponInfo.ReloadAnimationClip.name == AnimationName)
      {
        return AnimationTypes.Reload;
      }
    }
    // Names that match no clip are treated as idle, which triggers no attack or reload handling.
    return AnimationTypes.Idle;
  }

  public void OnAnimationComplete(string AnimationName)
  {
    AnimationTypes AnimationType = GetAnimationType(AnimationName);
    OnAnimationComplete(AnimationType);
  }

  public void OnAnimationComplete(AnimationTypes AnimationType)
  {
    WeaponData ActiveWeapon = Weapons[0];
    switch (AnimationType)
    {
      case AnimationTypes.Attack:
        // An attack that empties the magazine reloads on its own, but only for weapons with an
        // ammo limit.
        if (ActiveWeapon.TotalAmmoCount > 0 && ActiveWeapon.RemainingAmmoCount <= 0)
        {
          ReloadWeapon();
        }
        break;
      case AnimationTypes.Reload:
        // A finished reload refills the magazine and clears IsReloading, which also lets Update
        // resume the idle clip.
        ActiveWeapon.RemainingAmmoCount = ActiveWeapon.TotalAmmoCount;
        ActiveWeapon.IsReloading = false;
        UpdateAmmoCountOnly();
        break;
    }

    // When nothing else is playing, idle starts again; that play starts its own watcher, so idle
    // keeps cycling through this method.
    if (!ActiveWeapon.WeaponAnimation.isPlaying)
    {
      SetWeaponAnimation(ActiveWeapon.WeaponAnimation, ActiveWeapon.IdleAnimationClip);
    }
  }
}
