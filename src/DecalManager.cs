/*
 * Keeps a pool of decal objects for each template and reuses them in rotating order, through
 * static methods that all act on the selfRef manager. Start fills each template's pool with
 * deactivated instances: one per frame when asyncDecalPools is set, otherwise all at once.
 * CreateDecal moves the next pool slot to a position under a hit transform, and instantiates a new
 * object only while the pool holds fewer objects than that slot. The cleanup methods deactivate
 * decals and unparent them, either all of them or those under a given transform, so destroying
 * that transform does not take pooled decals with it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool state for one template; spawnedDecals and lastDecalId are properties, so Unity's serializer
/// leaves them out and they start fresh at runtime.
/// </summary>
[System.Serializable]
public class DecalStorage
{
    public string refName;
    public GameObject prefab;
    /// <summary>
    /// Number of instances created at Start.
    /// </summary>
    public int poolAmount = 32;
    /// <summary>
    /// Number of slots the rotating index cycles through.
    /// </summary>
    public int maxSpawn = 32;
    public List<GameObject> spawnedDecals { get; set; } = new List<GameObject>();
    public int lastDecalId { get; set; }
}

public class DecalManager : MonoBehaviour
{
    public static DecalManager selfRef;

    public List<DecalStorage> decalTemplates = new List<DecalStorage>();
    public bool asyncDecalPools = true;

    private void Awake()
    {
        // Only the first manager to wake becomes selfRef, and it must exist before any static
        // method is called.
        selfRef = selfRef == null ? this : selfRef;
    }

    private void Start()
    {
        if (asyncDecalPools)
        {
            StartCoroutine(SpawnDecalPoolsAsync());
        }
        else
        {
            SpawnDecalPools();
        }
    }

    private IEnumerator SpawnDecalPoolsAsync()
    {
        for (int decalId = 0; decalId < decalTemplates.Count; decalId++)
        {
            for (int decalPoolId = 0; decalPoolId < decalTemplates[decalId].poolAmount; decalPoolId++)
            {
                CreateDecal(decalTemplates[decalId], Vector3.zero, Quaternion.identity, null, true);
                // Yielding after each instance spreads pool creation over frames, one decal per
                // frame.
                yield return null;
            }
        }
    }

    private void SpawnDecalPools()
    {

        for (int decalId = 0; decalId < decalTemplates.Count; decalId++)
        {
            for (int decalPoolId = 0; decalPoolId < decalTemplates[decalId].poolAmount; decalPoolId++)
            {
                CreateDecal(decalTemplates[decalId], Vector3.zero, Quaternion.identity, null, true);
            }
        }
    }

    private DecalStorage GetDecalByRefName(string requestedRefName)
    {
        // Linear search; the first template with a matching refName wins, and no match returns
        // null.
        for (int decalId = 0; decalId < decalTemplates.Count; decalId++)
        {
            if (decalTemplates[decalId].refName == requestedRefName)
            {
                return decalTemplates[decalId];
            }
        }
        return null;
    }

    public static void CreateDecal(string spawnRefName, Vector3 spawnPosition = new Vector3(), Quaternion spawnRotation = new Quaternion(), Transform spawnHitTransform = null, bool spawnDeactivated = false)
    {
        DecalStorage refDecal = selfRef.GetDecalByRefName(spawnRefName);
        if (refDecal != null)
        {
            CreateDecal(refDecal, spawnPosition, spawnRotation, spawnHitTransform, spawnDeactivated);
        }
        else
        {
            Debug.LogError("Attempted to create unknown decal '" + spawnRefName + "'!");
        }
    }

    public static void CreateDecal(DecalStorage spawnDecal, Vector3 spawnPosition = new Vector3(), Quaternion spawnRotation = new Quaternion(), Transform spawnHitTransform = null, bool spawnDeactivated = false)
    {
        if (spawnDecal != null)
        {
            // The index advances before use and wraps to 0 when it reaches maxSpawn. With maxSpawn
            // 3 on a fresh storage it goes 1, 2, 0, 1: the first two calls append objects (Count
            // 1, then 2), and the third finds Count 2 above index 0 and reuses slot 0.
            spawnDecal.lastDecalId = (spawnDecal.lastDecalId + 1) < spawnDecal.maxSpawn ? (spawnDecal.lastDecalId + 1) : 0;
            if (spawnDecal.spawnedDecals == null)
            {
                spawnDecal.spawnedDecals = new List<GameObject>();
            }
            // A filled slot is reused; otherwise a new instance is appended.
            if (spawnDecal.spawnedDecals.Count > spawnDecal.lastDecalId)
            {
                GameObject recycleObject = spawnDecal.spawnedDecals[spawnDecal.lastDecalId];
                if (recycleObject != null)
                {
                    recycleObject.transform.position = spawnPosition;
                    recycleObject.transform.rotation = spawnRotation;
                    // SetParent keeps world position by default, so the decal stays where it was
                    // placed and then moves with the hit object.
                    recycleObject.transform.SetParent(spawnHitTransform);
                    recycleObject.SetActive(!spawnDeactivated);
                }
                else
                {
                    Debug.LogError("Attempted to create decal with an invalid decal object!");
                }
            }
            else
            {
                GameObject newDecal = GameObject.Instantiate(spawnDecal.prefab, spawnPosition, spawnRotation, spawnHitTransform);
                newDecal.SetActive(!spawnDeactivated);
                spawnDecal.spawnedDecals.Add(newDecal);
            }
        }
        else
        {
            Debug.LogError("Attempted to create unknown decal with an invalid spawnDecal!");
        }
    }

    public static void CleanupDecal(string decalRefName)
    {
        DecalStorage refDecal = selfRef.GetDecalByRefName(decalRefName);
        if (refDecal != null)
        {
            CleanupDecal(refDecal);
        }
        else
        {
            Debug.LogError("Attempted to cleanup unknown decal '" + decalRefName + "'!");
        }
    }

    public static void CleanupDecal(DecalStorage decalRef)
    {
        if (decalRef != null)
        {
            for (int decalId = 0; decalId < decalRef.spawnedDecals.Count; decalId++)
            {
                // A decal destroyed along with the object it was on is skipped.
                if (decalRef.spawnedDecals[decalId] != null)
                {
                    decalRef.spawnedDecals[decalId].SetActive(false);
                    // Detaching returns the decal to the scene root, so it is not destroyed along
                    // with its former parent.
                    decalRef.spawnedDecals[decalId].transform.SetParent(null);
                }
            }
        }
        else
        {
            Debug.LogError("Attempted to cleanup unknown decal with an invalid decalRef!");
        }
    }

    public static void CleanupDecalsWithParent(string decalRefName, Transform decalParent)
    {
        DecalStorage refDecal = selfRef.GetDecalByRefName(decalRefName);
        if (refDecal != null)
        {
            CleanupDecalsWithParent(refDecal, decalParent);
        }
        else
        {
            Debug.LogError("Attempted to cleanup unknown decal '" + decalRefName + "'!");
        }
    }

    public static void CleanupDecalsWithParent(DecalStorage decalRef, Transform decalParent)
    {
        if (decalRef != null)
        {
            for (int decalId = 0; decalId < decalRef.spawnedDecals.Count; decalId++)
            {
                if (decalRef.spawnedDecals[decalId] != null)
                {
                    // IsChildOf is also true for decalParent itself, so decals attached directly
                    // to it or to any of its descendants are released.
                    if (decalRef.spawnedDecals[decalId].transform.IsChildOf(decalParent))
                    {
                        decalRef.spawnedDecals[decalId].SetActive(false);
                        decalRef.spawnedDecals[decalId].transform.SetParent(null);
                    }
                }
                else
                {
                    // A slot whose object was destroyed gets a fresh deactivated instance at the
                    // origin, so the slot can be recycled again.
                    GameObject newDecal = GameObject.Instantiate(decalRef.prefab, Vector3.zero, Quaternion.identity);
                    newDecal.SetActive(false);
                    decalRef.spawnedDecals[decalId] = newDecal;
                }
            }
        }
        else
        {
            Debug.LogError("Attempted to cleanup unknown decal with an invalid decalRef!");
        }
    }

    /// <summary>
    /// Runs the parent cleanup for every template; DestroyWrapper calls this before destroying an
    /// object.
    /// </summary>
    public static void CleanupDecalsWithParent(Transform decalParent)
    {
        for (int decalId = 0; decalId < selfRef.decalTemplates.Count; decalId++)
        {
            CleanupDecalsWithParent(selfRef.decalTemplates[decalId], decalParent);
        }
    }

    /// <summary>
    /// Hides and detaches every pooled decal of every template.
    /// </summary>
    public static void CleanupDecals()
    {
        for (int decalId = 0; decalId < selfRef.decalTemplates.Count; decalId++)
        {
            for (int decalPoolId = 0; decalPoolId < selfRef.decalTemplates[decalId].poolAmount; decalPoolId++)
            {
                CleanupDecal(selfRef.decalTemplates[decalId]);
            }
        }
    }
}
