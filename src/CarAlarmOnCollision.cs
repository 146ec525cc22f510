/*
 * Sets off a car alarm the first time a Player-layer object hits it. The audio plays and the
 * hazard objects flash, switching every 0.25 s, until 10 s have passed, and then both stop. Hits
 * during those 10 s are ignored.
 */
using UnityEngine;

public class CarAlarmOnCollision : MonoBehaviour
{
    // Q:碰撞侦测部分
    private bool IsTriggered;
    private float TimeSinceTriggered;
    public AudioSource AlarmAudio;

    private float TimeSinceHazardsChanged;
    private bool ShowingHazards;

    // Q:资源对象
    public GameObject HazardsOn;
    public GameObject HazardsOff;

    private void OnCollisionEnter(Collision Obj)
    {
        if (!IsTriggered)
        {
            // Q:层
            if (Obj.gameObject.layer == LayerMask.NameToLayer("Player"))
            {
                IsTriggered = true;
                TimeSinceTriggered = 0f;

                AlarmAudio.Play();
                SetHazards(true);
            }
        }
    }

    private void Update()
    {
        if (IsTriggered)
        {
            TimeSinceTriggered += Time.deltaTime;
            TimeSinceHazardsChanged += Time.deltaTime;

            if (TimeSinceTriggered >= 10f)
            {
                IsTriggered = false;
                AlarmAudio.Stop();
                SetHazards(false);
            }
            else if (TimeSinceHazardsChanged >= 0.25f)
            {
                // Each toggle goes through SetHazards, which also resets the flash timer.
                SetHazards(!ShowingHazards);
            }
        }
    }

    // Q:更新状态
    public void SetHazards(bool ShowHazards)
    {
        // The objects change only on a real state change, but the timer and the flag are always
        // updated.
        if (ShowingHazards != ShowHazards)
        {
            HazardsOn.SetActive(ShowHazards);
            HazardsOff.SetActive(!ShowHazards);
        }

        TimeSinceHazardsChanged = 0;
        ShowingHazards = ShowHazards;
    }
}
