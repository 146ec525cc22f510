/*
 * Lets a lens-flared object be shot down. Damage dims the flare in proportion to remaining health.
 * At zero health the object detaches from its parent, gains a 2000-mass rigidbody under gravity
 * and a visible mesh, then is destroyed once it falls to -100 or below on the y axis.
 */
using UnityEngine;

public class SunHandler : MonoBehaviour
{
    private LensFlare SelfFlare;
    private float InitialBrightness;
    private float Health = 1000;

    private void Awake()
    {
        SelfFlare = GetComponent<LensFlare>();
        InitialBrightness = SelfFlare.brightness;
    }

    public void OnDamaged(float Damage)
    {
        if (Health > 0)
        {
            Health -= Damage;
            // Brightness scales with health out of 1000, so 250 health gives a quarter of the
            // initial brightness.
            SelfFlare.brightness = InitialBrightness * (Health / 1000);

            if (Health <= 0)
            {
                DestroySun();
            }
        }
    }

    private void Update()
    {
        if (Health <= 0)
        {
            // If sun 100 down, destroy
            if (transform.position.y <= -100)
            {
                DestroyWrapper.DestroyObj(gameObject);
            }
        }
    }

    void DestroySun()
    {
        IngameMessageManager.Instance.ShowMessage("太阳的秘密被发现了！", 2.0f, 0.5f, true);
        transform.SetParent(null);

        SelfFlare.enabled = false;
        Rigidbody Body = gameObject.AddComponent<Rigidbody>();
        MeshRenderer Mesh = gameObject.GetComponent<MeshRenderer>();

        Body.useGravity = true;
        Body.isKinematic = false;
        Body.mass = 2000;

        Mesh.enabled = true;
    }
}
