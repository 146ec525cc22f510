/*
 * Forwards this object's collisions to the assigned EnemyCharacterHandler, which must be set.
 */
using UnityEngine;

public class EnemyCharacterChildCollisionHandler : MonoBehaviour
{
    public EnemyCharacterHandler CharacterHandler;

    private void OnCollisionEnter(Collision Obj)
    {
        CharacterHandler.OnChildCollisionEnter(Obj);
    }
}
