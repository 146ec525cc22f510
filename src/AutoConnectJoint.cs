using UnityEngine;

public class AutoConnectJoint : MonoBehaviour
{
    private void Awake()
    {
        // Connects this joint (only the chest has one) to the parent's rigidbody.
        GetComponent<CharacterJoint>().connectedBody = transform.parent.GetComponent<Rigidbody>();
    }
}
