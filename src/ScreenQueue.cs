/*
 * Holds one pending SetScreen request: the screen to show and whether other screens close.
 * ScreenManager creates one per SetScreen call, applies the queue in order, and drops each entry
 * once applied. The constructor stores both values unchanged.
 */
using UnityEngine;

/// <summary>
/// Screen queue class containing information about a screen we wish to set, and whether or not to close others.
/// </summary>
public class ScreenQueue
{
    //Screen to be queued
    public ScreenManager.ScreenType Type;

    //Whether or not to close other screens, should be false when adding onto another screen.
    public bool CloseOthers;

    /// <summary>
    /// Default constructor for setting initial field values of new screen queue.
    /// </summary>
    ///<param name="InType">Requested screen to set.</param>
    ///<param name="InCloseOthers">Whether or not to close all other screens.</param>
    public ScreenQueue(ScreenManager.ScreenType InType, bool InCloseOthers)
    {
        Type = InType;
        CloseOthers = InCloseOthers;
    }
}
