using System.Collections.Generic;
using UnityEngine;

public class EnemyCharacterManager : MonoBehaviour
{
	public static EnemyCharacterManager Instance;

	void Awake()
	{
		Instance = (Instance==null) ? this : Instance;
	}

	// Inactive templates, each with an EnemyCharacterHandler on its root.
	public GameObject EnemyTemplate;
	public GameObject HostageTemplate;
	public GameObject VehicleTemplate;

	// Needs a LineRenderer.
	public GameObject TracerPrefab;

	public UISprite EnemyHPBarInner;

	// One entry per EnemySpawnData item of the active mission, in the same order.
	public List<GameObject> CurrentActiveEnemies = new List<GameObject>();

	// Creation is immediate, so no spawn is ever pending.
	public bool IsEnemyBeingSpawned { get; set; }

	public void CreateEnemy(MissionEnemySpawnData SpawnData, int Tier, int Seed, int HeadSeed)
	{
		EnemyCharacterHandler ECH = Spawn(EnemyTemplate, SpawnData);
		ECH.Data.Tier = Tier;

		// The weapon list is ordered by tier: Pistol, AK47, then MP5 for the tiers above.
		ECH.SetWeapon(ECH.PartList.Weapon[Mathf.Min(Tier, ECH.PartList.Weapon.Count-1)]);
	}

	public void CreateHostage(MissionEnemySpawnData SpawnData)
	{
		Spawn(HostageTemplate, SpawnData);
	}

	public void CreateVehicle(MissionEnemySpawnData SpawnData)
	{
		Spawn(VehicleTemplate, SpawnData);
	}

	EnemyCharacterHandler Spawn(GameObject Template, MissionEnemySpawnData SpawnData)
	{
		GameObject Enemy = Instantiate(Template);
		CurrentActiveEnemies.Add(Enemy);

		EnemyCharacterHandler ECH = Enemy.GetComponent<EnemyCharacterHandler>();
		ECH.Data.IsVehicle = SpawnData.IsVehicle;
		ECH.Data.IsHostage = SpawnData.IsHostage;
		ECH.SetSpawnPositions(SpawnData.Bezier.GetPoint(0), SpawnData.Bezier.GetDirection(0));

		// The seeds pick the clothes; the head has its own seed.
		System.Random Rand = new System.Random(SpawnData.EnemySeed);
		ECH.SetAmmo(Pick(ECH.PartList.Ammo, Rand));
		ECH.SetBody(Pick(ECH.PartList.Body, Rand));
		ECH.SetHand(Pick(ECH.PartList.Hand, Rand));
		ECH.SetPant(Pick(ECH.PartList.Pants, Rand));
		ECH.SetShoe(Pick(ECH.PartList.Shoes, Rand));
		ECH.SetHead(Pick(ECH.PartList.Head, new System.Random(SpawnData.EnemyHeadSeed)));

		// Enemies and vehicles are shown by PoliceMissionManager when they first move; hostages
		// stand at the start of their Bezier from the outset.
		ECH.Data.HasSpawned = SpawnData.IsHostage;
		Enemy.SetActive(SpawnData.IsHostage);

		return ECH;
	}

	GameObject Pick(List<GameObject> Parts, System.Random Rand)
	{
		return Parts.Count > 0 ? Parts[Rand.Next(Parts.Count)] : null;
	}

	public void RemoveAllEnemies()
	{
		foreach(GameObject Enemy in CurrentActiveEnemies)
		{
			DestroyWrapper.DestroyObj(Enemy);
		}

		CurrentActiveEnemies.Clear();
	}

	// Shows the health of the enemy hit last, 0 to 1.
	public void SetEnemyHPBar(float HealthFraction)
	{
		EnemyHPBarInner.rightAnchor.Set(Mathf.Clamp01(HealthFraction), 0);
		EnemyHPBarInner.ResetAndUpdateAnchors();
	}
}
