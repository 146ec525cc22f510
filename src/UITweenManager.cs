/*
 * Groups UITweener components under names so callers can enable, disable or query a whole set of
 * tweens by name through the static Instance. Groups are found by a linear search on GroupName.
 * Turning a group off resets each tween to its beginning before disabling it. IsGroupActive only
 * reflects what this manager last set.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TweenGroup
{
    public string GroupName;
    public bool IsGroupActive { get; set; }
    public List<UITweener> Tweens = new List<UITweener>();
}

public class UITweenManager : MonoBehaviour
{
    public static UITweenManager Instance;

    public List<TweenGroup> TweenGroups = new List<TweenGroup>();

    void Awake()
    {
        // The first instance to wake keeps the static reference; later instances leave it
        // unchanged.
        Instance = (Instance == null) ? this : Instance;
    }

    public void StopAllTweens()
    {
        // Loop through and disable all tweens
        foreach ( TweenGroup CurrentGroup in TweenGroups )
        {
            foreach ( UITweener CurrentTween in CurrentGroup.Tweens )
            {
                CurrentTween.ResetToBeginning();
                CurrentTween.enabled = false;
            }

            CurrentGroup.IsGroupActive = false;
        }
    }

    public void SetTweenGroupActive( string GroupName, bool WantActive )
    {
        Debug.Log( GroupName );

        TweenGroup Group = GetGroupByGroupName( GroupName );
        if ( Group != null )
        {
            foreach ( UITweener CurrentTween in Group.Tweens )
            {
                // Resetting only on deactivation means a group that is switched back on plays from
                // its start state.
                if ( !WantActive )
                {
                    CurrentTween.ResetToBeginning();
                }

                CurrentTween.enabled = WantActive;
            }

            Group.IsGroupActive = WantActive;
        }
        else
        {
            Debug.LogError("Tween group '" + GroupName + "' was not found!");
        }

    }

    public bool IsTweenGroupActive( string GroupName )
    {
        TweenGroup Group = GetGroupByGroupName( GroupName );
        if ( Group != null )
        {
            return Group.IsGroupActive;
        }

        Debug.LogError("Tween group '" + GroupName + "' was not found!");
        // An unknown name logs an error and reports inactive instead of throwing.
        return false;
    }

    private TweenGroup GetGroupByGroupName( string SearchGroupName )
    {
        foreach ( TweenGroup CurrentGroup in TweenGroups )
        {
            // Uses an ordinal string match, so when two groups share a name only the first one can
            // be reached.
            if ( CurrentGroup.GroupName == SearchGroupName )
            {
                return CurrentGroup;
            }
        }

        return null;
    }

}
