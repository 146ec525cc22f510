/*
 * Instantiates one random prefab from PossibleSpawns at this object's position and facing, scales
 * it by the spawner's own scale, and launches it with the given velocities. Spawned items are
 * tracked in ActiveItems so CleanupItems can destroy them all. RespawnItems runs cleanup and then
 * a spawn, which leaves one live item after each respawn.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creates an item at the random item spawners position and then respawns said item when requested with optional
/// velocity and angular velocity.
/// </summary>
public class RandomItemSpawner : MonoBehaviour
{
    public List<GameObject> PossibleSpawns = new List<GameObject>();

    /// <summary>
    /// Every item spawned and not yet cleaned up; only CleanupItems empties it.
    /// </summary>
    private List<GameObject> ActiveItems = new List<GameObject>();

    /// <summary>
    /// Spawns a random entry found in the list of possible spawns, then resizes it to match the parent resizing.
    /// Includes optional velocity and angular velocity.
    /// </summary>
    public void SpawnItems(Vector3 Velocity = new Vector3(), Vector3 AngularVelocity = new Vector3())
    {
        if (PossibleSpawns.Count <= 0)
        {
            return;
        }

        // Random.Range with int bounds excludes the maximum, so with 3 prefabs SelectedID is 0, 1
        // or 2.
        int SelectedID = Random.Range(0, PossibleSpawns.Count);
        GameObject Item = Instantiate(PossibleSpawns[SelectedID], transform.position, Quaternion.LookRotation(transform.forward));
        if (transform.localScale != Vector3.one)
        {
            // Check if the spawner itself is scaled, if it is, scale the object to match.
            Vector3 ModifiedScale = Item.transform.localScale;

            // Scales per axis, so a prefab scale of (1,2,1) under a spawner scale of (2,2,2)
            // becomes (2,4,2).
            ModifiedScale.x *= transform.localScale.x;
            ModifiedScale.y *= transform.localScale.y;
            ModifiedScale.z *= transform.localScale.z;

            Item.transform.localScale = ModifiedScale;
        }

        // Every prefab needs a Rigidbody. Velocity is assigned even when both vectors keep their
        // zero defaults.
        Rigidbody ItemRigidBody = Item.GetComponent<Rigidbody>();
        ItemRigidBody.velocity = Velocity;
        ItemRigidBody.angularVelocity = AngularVelocity;

        ActiveItems.Add(Item);
    }

    public void CleanupItems()
    {
        foreach (GameObject Item in ActiveItems)
        {
            DestroyWrapper.DestroyObj(Item);
        }

        // Clearing after the loop avoids changing the list while foreach walks it.
        ActiveItems.Clear();
    }

    /// <summary>
    /// Respawns a random item at the location.
    /// Includes optional velocity and angular velocity.
    /// </summary>
    public void RespawnItems(Vector3 Velocity = new Vector3(), Vector3 AngularVelocity = new Vector3())
    {
        CleanupItems();
        SpawnItems(Velocity, AngularVelocity);
    }
}
