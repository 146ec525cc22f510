using UnityEngine;

// The traffic car's component, on the car's root: TrafficLaneManager drives it, gunfire and
// explosions damage it, and at Health it burns out and leaves the traffic.
public class AICarHandler : MonoBehaviour
{
    public Rigidbody SelfRigidbody;
    public float Health = 100f;

    public float DamageAmount { get; set; }
    public bool Wrecked { get; set; }

    public void OnWeaponAttack(float Damage)
    {
        DamageAmount = DamageAmount + Damage;

        if (DamageAmount >= Health && !Wrecked)
        {
            Wrecked = true;

            foreach (Renderer Part in GetComponentsInChildren<Renderer>())
            {
                Material[] Mats = new Material[Part.materials.Length];
                for (int i = 0; i < Mats.Length; i++)
                    Mats[i] = TrafficLaneManager.Instance.BurntMaterial;
                Part.materials = Mats;
            }
        }
    }
}
