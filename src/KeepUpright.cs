using UnityEngine;

//Simple Script to keep the object at a fixed world rotation
public class KeepUpright : MonoBehaviour 
{
	Quaternion WantedRot;
	public Vector3 KeepRot = new Vector3(0, 180, 90);
	
	void Awake() 
    {
        // Converted once in Awake, so later edits to KeepRot have no effect.
        WantedRot = Quaternion.Euler(KeepRot);
	}
	
	// Update is called once per frame
	void LateUpdate() 
    {
		// LateUpdate runs after all Update calls and overrides rotations set there.
		transform.rotation = WantedRot;
	}
}
