using System.Collections.Generic;
using UnityEngine;

// The model parts of one character (its children); EnemyCharacterHandler keeps the chosen one of each
// list and destroys the rest.
[System.Serializable]
public class EnemyHandlerParts
{
    public List<GameObject> Weapon = new List<GameObject>();
    public List<GameObject> Ammo = new List<GameObject>();
    public List<GameObject> Body = new List<GameObject>();
    public List<GameObject> Hand = new List<GameObject>();
    public List<GameObject> Head = new List<GameObject>();
    public List<GameObject> Pants = new List<GameObject>();
    public List<GameObject> Shoes = new List<GameObject>();
}
