/*
 * Destroys its game object once LiveTime seconds of scaled game time have passed, so a timeScale
 * of zero stops the clock.
 */
using UnityEngine;

public class SelfDestruct : MonoBehaviour
{
    public float LiveTime = 0.5f;

    private float CurrentLiveTime;

    private void Update()
    {
        CurrentLiveTime += Time.deltaTime;
        if (CurrentLiveTime >= LiveTime)
        {
            DestroyWrapper.DestroyObj(gameObject);
        }
    }
}
