/*
 * Plays a frame animation on the attached UISprite by stepping through SpriteNames at mFPS frames
 * per second, driven by NGUI's RealTime.deltaTime. Update adds up elapsed time and moves forward
 * one frame per frame duration. Play, Pause and ResetToBeginning only set the mActive flag that
 * Update checks, and mLoop decides whether playback stops after the last frame.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UISprite))]
[AddComponentMenu("NGUI/UI/Sprite Animation (List)")]
public class UISpriteAnimationList : MonoBehaviour
{
    public int frameIndex;

    protected UISprite mSprite;
    protected float mDelta;

    [HideInInspector]
    [SerializeField]
    protected int mFPS = 30;

    [HideInInspector]
    [SerializeField]
    protected string mPrefix = "";

    [HideInInspector]
    [SerializeField]
    protected bool mLoop = true;

    [HideInInspector]
    [SerializeField]
    protected bool mSnap = true;

    protected bool mActive = true;

    public List<string> SpriteNames = new List<string>();

    public int frames
    {
        get { return SpriteNames.Count; }
    }

    public int framesPerSecond
    {
        get { return mFPS; }
        set { mFPS = value; }
    }

    public bool loop
    {
        get { return mLoop; }
        set { mLoop = value; }
    }

    public bool isPlaying
    {
        get { return mActive; }
    }

    void Awake()
    {
        if ( mSprite == null )
        {
            mSprite = GetComponent<UISprite>();
        }
    }

    protected virtual void Update()
    {
        // A list with one entry never animates, and nothing advances in edit mode even though the
        // component runs there.
        if ( mActive && SpriteNames.Count > 1 && Application.isPlaying && mFPS > 0 )
        {
            // Each Update adds at most one second, which limits how many frames a long stall can
            // skip.
            mDelta += Mathf.Min( 1f, RealTime.deltaTime );
            float frameDuration = 1f / mFPS;

            // Step through as many frames as the elapsed time covers
            while ( frameDuration < mDelta )
            {
                // Example at 30 fps: frameDuration is about 0.0333, so an mDelta of 0.07 runs the
                // loop twice and leaves about 0.0033.
                mDelta = (frameDuration > 0f) ? mDelta - frameDuration : 0f;

                if ( ++frameIndex >= SpriteNames.Count )
                {
                    frameIndex = 0;
                    // After the last frame the index wraps to 0. Without looping, playback stops
                    // there and the sprite is not switched back to frame 0.
                    mActive = mLoop;
                }

                if ( mActive )
                {
                    mSprite.spriteName = SpriteNames[frameIndex];
                    if ( mSnap )
                    {
                        mSprite.MakePixelPerfect();
                    }
                }
            }
        }
    }

    public void Play()
    {
        mActive = true;
    }

    public void Pause()
    {
        mActive = false;
    }

    public void ResetToBeginning()
    {
        mActive = true;
        // Shows frame 0 at once instead of waiting for the next Update step.
        frameIndex = 0;

        if ( mSprite != null && SpriteNames.Count > 0 )
        {
            mSprite.spriteName = SpriteNames[frameIndex];
            if ( mSnap )
            {
                mSprite.MakePixelPerfect();
            }
        }
    }
}
