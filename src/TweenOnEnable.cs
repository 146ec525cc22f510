/*
 * Restarts the UITweener on the same object from its beginning each time the object is enabled.
 * When AutoReplay is set, it also replays every AutoReplayDelay seconds.
 */
using UnityEngine;

public class TweenOnEnable : MonoBehaviour
{
    private UITweener SelfTween;

    public bool AutoReplay;
    public float AutoReplayDelay;

    private float TimeSincePlay;

    void Awake()
    {
        // Awake runs before OnEnable, so the tween is cached before the first DoPlay.
        SelfTween = GetComponent<UITweener>();
    }

    void OnEnable()
    {
        DoPlay();
    }

    private void DoPlay()
    {
        SelfTween.ResetToBeginning();
        SelfTween.PlayForward();
        TimeSincePlay = 0f;
    }

    void Update()
    {
        // Replay the tween after the given delay
        if ( AutoReplay )
        {
            TimeSincePlay += Time.deltaTime;
            // A delay of zero or less makes the tween restart on every frame.
            if ( TimeSincePlay >= AutoReplayDelay )
            {
                DoPlay();
            }
        }
    }
}
