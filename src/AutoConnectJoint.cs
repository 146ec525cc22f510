using UnityEngine;

public class AutoConnectJoint : MonoBehaviour
{
    private void Awake()
    {
        // This makes the parent character's searched (ONLY THE CHEST) joint look pretty.
        GetComponent<CharacterJoint>().connectedBody = ((Component)transform.parent).GetComponent<Rigidbody>();
    }
}
