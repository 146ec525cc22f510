/*
 * Checks a slice of UnfreezeOnCollision objects against the main camera position each frame.
 * Objects within range are activated and objects beyond it are deactivated. The slice moves
 * forward by RigidbodiesToUpdatePerFrame each frame and wraps to the start once it passes the
 * cached count, so the whole list is visited over several frames. Because the count is cached in
 * Awake, the array has to be filled, for example with the PopulateList context menu, before the
 * object wakes.
 */
using UnityEngine;

public class UnfreezeManager : MonoBehaviour
{
    public static UnfreezeManager Instance;

    public UnfreezeOnCollision[] UnfreezeRigidbodies;

    public int RigidbodiesToUpdatePerFrame = 20;

    private int RigidbodyCachedCount;
    private int UpdateProgress = 0;

    void Awake()
    {
        Instance = this;
        // Later changes to the array length are not seen by Update.
        RigidbodyCachedCount = UnfreezeRigidbodies.Length;
    }

    [ContextMenu("PopulateList")]
    public void PopulateList()
    {
        UnfreezeRigidbodies = GetComponentsInChildren<UnfreezeOnCollision>();
    }

    public void HideAllPhysicalObjects()
    {
        foreach ( UnfreezeOnCollision CurrentUnfreezeRigidbody in UnfreezeRigidbodies )
        {
            CurrentUnfreezeRigidbody.Hide();
        }
    }

    public void ShowAllPhysicalObjects()
    {
        foreach ( UnfreezeOnCollision CurrentUnfreezeRigidbody in UnfreezeRigidbodies )
        {
            CurrentUnfreezeRigidbody.Show();
        }
    }

    void Update()
    {
        Vector3 CameraPosition = CameraManager.Instance.MainCamera.transform.position;

        // Determine if we want to wrap back around
        if ( UpdateProgress * RigidbodiesToUpdatePerFrame >= RigidbodyCachedCount )
        {
            // Example with 45 objects and 20 per frame: frames cover indices 0-19, 20-39 and
            // 40-44, then progress 3 gives 60 >= 45 and the cycle restarts at 0.
            UpdateProgress = 0;
        }

        // Only update a few rigidbodies per update loop to increase performance
        for ( int i = UpdateProgress*RigidbodiesToUpdatePerFrame ; i < (UpdateProgress*RigidbodiesToUpdatePerFrame)+RigidbodiesToUpdatePerFrame && i < RigidbodyCachedCount ; ++i )
        {
            float CameraToBoxDistance = (CameraPosition - UnfreezeRigidbodies[i].gameObject.transform.position).sqrMagnitude;

            // Comparing squared distances avoids a square root; 22500 is 150 squared, so the range
            // is 150 units.
            if ( CameraToBoxDistance <= 22500f )
            {
                // If we are within range, but the item was disabled, re-enable it
                if ( !UnfreezeRigidbodies[i].IsActiveNearCamera )
                {
                    UnfreezeRigidbodies[i].gameObject.SetActive(true);
                    // The flag means SetActive is called only when the state changes. Reactivation
                    // also triggers the object's OnEnable, which resets a prop that has been
                    // knocked loose.
                    UnfreezeRigidbodies[i].IsActiveNearCamera = true;
                }
            }
            else
            {
                // If we are outside of distance, disable it!
                if ( UnfreezeRigidbodies[i].IsActiveNearCamera )
                {
                    UnfreezeRigidbodies[i].gameObject.SetActive(false);
                    UnfreezeRigidbodies[i].IsActiveNearCamera = false;
                }
            }
        }

        UpdateProgress++;
    }

}
