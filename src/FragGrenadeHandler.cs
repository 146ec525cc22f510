/*
 * Runs a grenade fuse from enable time. At two seconds it hides the renderer, makes the rigidbody
 * kinematic and asks GameManager for an explosion at its position. At twelve seconds it destroys
 * the object through DestroyWrapper.
 */
using UnityEngine;

public class FragGrenadeHandler : MonoBehaviour {

	Renderer GrenadeModel; 
	Rigidbody SelfRigidbody;

	public GameObject ExplosionParticles;

	float ExplosionCounter;

	bool IsPendingDestroy;
	bool IsExplosionActive;

	void Awake(){

		GrenadeModel = GetComponent<Renderer>();
		SelfRigidbody = GetComponent<Rigidbody>();
	}

	void OnEnable(){

		// Reset on enable so a re-enabled grenade restarts its fuse, and one that has exploded can
		// explode again.
		ExplosionCounter = 0f;
		// A grenade that already exploded gets its renderer and physics back, so it can explode
		// again.
		if(IsExplosionActive){

			GrenadeModel.enabled = true;
			SelfRigidbody.isKinematic = false;
			IsExplosionActive = false;
		}
	}

	void Update(){

		ExplosionCounter += Time.deltaTime;

		if(!IsPendingDestroy){

			if(!IsExplosionActive && ExplosionCounter >= 2f){

				GrenadeModel.enabled = false;
				SelfRigidbody.isKinematic = true;
				IsExplosionActive = true;
				GameManager.Instance.DoExplosionAtPosition(transform.position, ExplosionParticles, 15f, 5f, true, true, true, true, true);
			}
			else if(ExplosionCounter >= 12f){

				DestroyWrapper.DestroyObj(gameObject);
			}		
		}
	}
}
