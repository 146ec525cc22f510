// Stand-in for NGUI (outside UI library, not available): UITweener, TweenAlpha, TweenColor, TweenScale, TweenPosition
// and EventDelegate. An enabled tween plays linearly over its duration, in game time or, with ignoreTimeScale, real time.
using System.Collections.Generic;
using System.Reflection;
using AnimationOrTween;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public bool ignoreTimeScale = true;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    Direction mDirection = Direction.Forward;
    float mFactor;
    float mDelayLeft;
    bool mStarted;

    public float tweenFactor
    {
        get { return mFactor; }
        set { mFactor = Mathf.Clamp01(value); Sample(mFactor); }
    }

    void Update()
    {
        float dt = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= dt;
            return;
        }

        mFactor += duration > 0f ? (int)mDirection * dt / duration : (int)mDirection;
        if (style == Style.Loop)
        {
            mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
            mDirection = mDirection == Direction.Forward ? Direction.Reverse : Direction.Forward;
        }

        bool Finished = style == Style.Once && (mDirection == Direction.Forward ? mFactor >= 1f : mFactor <= 0f);
        mFactor = Mathf.Clamp01(mFactor);
        Sample(mFactor);

        if (Finished)
        {
            enabled = false;
            // A copy: a callback may remove itself
            foreach (EventDelegate Callback in onFinished.ToArray()) Callback.Execute();
        }
    }

    public void Sample(float factor) { OnUpdate(factor); }
    protected abstract void OnUpdate(float factor);

    public void Play(bool forward)
    {
        mDirection = forward ? Direction.Forward : Direction.Reverse;
        enabled = true;
    }

    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }

    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDirection == Direction.Reverse ? 1f : 0f;
        Sample(mFactor);
    }

    public void SetOnFinished(EventDelegate del)
    {
        onFinished.Clear();
        onFinished.Add(del);
    }

    public void RemoveOnFinished(EventDelegate del) { onFinished.Remove(del); }
}

public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;

    /// <summary>
    /// Only a UIRect on this object is faded in this stub; NGUI's TweenAlpha also fades a
    /// SpriteRenderer or a renderer's material when the object has no UIRect.
    /// </summary>
    protected override void OnUpdate(float factor)
    {
        UIRect Rect = GetComponent<UIRect>();
        if (Rect != null) Rect.alpha = Mathf.Lerp(from, to, factor);
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white, to = Color.white;

    /// <summary>
    /// Only a UIWidget on this object is tinted in this stub; NGUI's TweenColor also colours a
    /// SpriteRenderer, a Light or a renderer's material.
    /// </summary>
    protected override void OnUpdate(float factor)
    {
        UIWidget Widget = GetComponent<UIWidget>();
        if (Widget != null) Widget.color = Color.Lerp(from, to, factor);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;

    protected override void OnUpdate(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;

    protected override void OnUpdate(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}

// Calls a method of the target by name, private methods included
public class EventDelegate
{
    MonoBehaviour mTarget;
    string mMethodName;

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    public void Execute()
    {
        if (mTarget != null)
            mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(mTarget, null);
    }
}
