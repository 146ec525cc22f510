/*
 * Detaches pooled decals under an object before destroying it, keeping them pooled.
 */
using UnityEngine;

public class DestroyWrapper : MonoBehaviour
{
    public static void DestroyObj(GameObject Object)
    {
        DecalManager.CleanupDecalsWithParent(Object.transform);

        GameObject.Destroy(Object);
    }
}
