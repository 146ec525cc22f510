/*
 * Holds a spawned spark object and its particle system, stopped on creation.
 */
using UnityEngine;

public class SparkData
{
    public GameObject Obj;

    public ParticleSystem Particle;

    public SparkData(GameObject InObj)
    {
        Obj = InObj;
        Particle = InObj.GetComponent<ParticleSystem>();
        Particle.Stop(true);
    }
}
