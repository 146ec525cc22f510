/*
 * Shows screens from ScreenObj, indexed by ScreenType value, through a queue that applies
 * SetScreen requests one after another, each starting a frame after the previous. ActiveScreens
 * keeps the order screens were logged in, and its last entry counts as topmost. LastScreen
 * remembers the previous topmost screen of a regular type. The class also toggles the weapon
 * selection overlay, pausing the game and driving tutorial prompts through PoliceMissionManager.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Handles the switching of screens in game!
/// </summary>
public class ScreenManager : MonoBehaviour
{
    public enum ScreenType
    {
        /// <summary>
        /// Each value is cast to an index into ScreenObj, so the inspector list must follow this
        /// order.
        /// </summary>
        Loading, // Careful, changing any of these values will have drastic side effects.
        Menu,
        Ingame,
        Pause,
        Backscreen,
        OutOfFuel,
        BikeSelect,
        ControlSelectAdvanced,
        OutOfHealth,
        UnlockEverything,
        MoreCoins,
        Options,
        Unknown
    }

    public static ScreenManager Instance;

    public GameObject BikeSelectionBikes;
    public GameObject ActiveWeapon;
    public GameObject WeaponSelection;

    public bool IsWeaponSelectionActive
    {
        get;
        set;
    }

    public List<GameObject> ScreenObj = new List<GameObject>();
    /// <summary>
    /// Screens turned off by SetScreen with CloseOthers stay in this list; only HideScreen removes
    /// entries. AddScreenToActiveOrBringToFront keeps one copy per screen.
    /// </summary>
    private List<ScreenType> ActiveScreens = new List<ScreenType>();

    public ScreenType LastScreen
    {
        get;
        set;
    }

    /// <summary>
    /// Pending SetScreen requests. The head stays in the list until it has been applied, so a
    /// nonempty list means a ProcessScreenQueue chain is running.
    /// </summary>
    private List<ScreenQueue> ScreenQueueList = new List<ScreenQueue>();

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    /// <summary>
    /// Shows the weapon selection screen
    /// </summary>
    public void ShowWeaponSelection()
    {
        PoliceMissionManager.Instance.TempHidePrompt();
        ActiveWeapon.SetActive(false);
        WeaponSelection.SetActive(true);
        IsWeaponSelectionActive = true;
        GameManager.Instance.SetPausedState(true);

        PoliceMissionManager.Instance.HasViewedWeaponSelection = true;
        PoliceMissionManager.Instance.HideTutorials();
        // Tutorial 5 needs at least 500 cash, weapon ref 1 unowned, no weapon switch yet and the
        // initial tutorial flag set. The inner check keeps it from being shown twice.
        if (PlayerManager.Instance.GetPlayerCash() >= 500 && !PlayerManager.Instance.GetWeaponByRefId(1).IsOwned
                    && !PoliceMissionManager.Instance.HasSwitchedWeapons && SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial)
        {
            if (!PoliceMissionManager.Instance.IsTutorialActive(5))
            {
                PoliceMissionManager.Instance.ShowTutorial(5);
            }
        }
    }

    /// <summary>
    /// Hides the weapon selection screen
    /// </summary>
    public void HideWeaponSelection()
    {
        // Closing the selection counts as a weapon switch, which stops the tutorial condition in
        // ShowWeaponSelection from passing again.
        PoliceMissionManager.Instance.HasSwitchedWeapons = true;
        PoliceMissionManager.Instance.HideTutorials();

        ActiveWeapon.SetActive(true);
        WeaponSelection.SetActive(false);
        IsWeaponSelectionActive = false;
        GameManager.Instance.SetPausedState(false);
        PoliceMissionManager.Instance.TempUnhidePrompt();
    }

    /// <summary>
    /// Switches screens in a save manner, check for null value errors. Set CloseOthers to false to set a screen active and not remove the previous screens.
    /// </summary>
    public void SetScreen(ScreenType RequestedScreen, bool CloseOthers = true)
    {
        ScreenQueueList.Add(new ScreenQueue(RequestedScreen, CloseOthers));
        // Only the request that makes the list nonempty starts the coroutine. Later requests wait
        // for the running chain, so screens are applied in call order.
        if (ScreenQueueList.Count == 1)
        {
            StartCoroutine(ProcessScreenQueue());
        }
    }

    /// <summary>
    /// Goes through the list of queued screen methods and executes them at the end of each frame
    /// </summary>
    private IEnumerator ProcessScreenQueue()
    {
        if (ScreenQueueList.Count > 0)
        {
            yield return null;

            ScreenType LastScreenTemp = GetTopmostScreen();
            // LastScreen is updated only when the current topmost screen is not Backscreen,
            // ControlSelectAdvanced, Options, Unknown or Loading.
            if (LastScreenTemp != ScreenType.Backscreen && LastScreenTemp != ScreenType.ControlSelectAdvanced)
            {
                if (LastScreenTemp != ScreenType.Options && LastScreenTemp != ScreenType.Unknown && LastScreenTemp != ScreenType.Loading)
                {
                    LastScreen = LastScreenTemp;
                }
            }

            ScreenType RequestedScreen = ScreenQueueList[0].Type;
            bool CloseOthers = ScreenQueueList[0].CloseOthers;
            // BikeSelectionBikes follows the BikeSelect screen: hidden when leaving it with
            // CloseOthers, shown when entering it. Opening a screen on top without closing others
            // keeps the bikes visible.
            if (IsScreenActive(ScreenType.BikeSelect))
            {
                if (RequestedScreen != ScreenType.BikeSelect && CloseOthers)
                {
                    NGUITools.SetActive(BikeSelectionBikes, false);
                }
            }
            else if (RequestedScreen == ScreenType.BikeSelect)
            {
                NGUITools.SetActive(BikeSelectionBikes, true);
            }

            NGUITools.SetActive(ScreenObj[(int)RequestedScreen], true);
            // With CloseOthers false, only the activation above happens and other screens stay on.
            if (CloseOthers)
            {
                for (int i = 0; i < ScreenObj.Count; i++)
                {
                    if (i != (int)RequestedScreen && ScreenObj[i].activeSelf)
                    {
                        NGUITools.SetActive(ScreenObj[i], false);
                    }
                }
            }

            yield return null;
            // The screen is logged as topmost a frame after activation, so each request takes at
            // least two frames before the next one starts.
            LogScreen(RequestedScreen);
            ScreenQueueList.RemoveAt(0);
            if (ScreenQueueList.Count > 0)
            {
                StartCoroutine(ProcessScreenQueue());
            }
        }
    }

    /// <summary>
    /// Hides a specific screen.
    /// </summary>
    public void HideScreen(ScreenType RequestedScreen)
    {
        // Only an active screen is hidden and removed. Logging the new last entry moves it to the
        // end, where it already is, so the order is unchanged.
        if (ScreenObj[(int)RequestedScreen].activeSelf)
        {
            ScreenObj[(int)RequestedScreen].SetActive(false);
            ActiveScreens.Remove(RequestedScreen);
            if (ActiveScreens.Count > 0)
            {
                LogScreen(ActiveScreens[ActiveScreens.Count - 1]);
            }
        }
    }

    /// <summary>
    /// Adds (or moves to end of list if it already exists) a specific screen to the active screens list.
    /// </summary>
    public void AddScreenToActiveOrBringToFront(ScreenType RequestedScreen)
    {
        // If the screen already exists in the array, remove it.
        if (ActiveScreens.Contains(RequestedScreen))
        {
            // Since the list holds at most one copy, this removes that copy before it is added
            // again at the end.
            for (int i = 0; i < ActiveScreens.Count; i++)
            {
                if (ActiveScreens[i] == RequestedScreen)
                {
                    ActiveScreens.RemoveAt(i);
                }
            }
        }

        // For now, just add it to the list!
        // As things are currently, we should never see a duplicate topmost screen since the only way to return to menus is by going
        // forward through screens with swipe-backs, except with the Ingame screen, but that isn't an overlay screen, and not caught by this system
        ActiveScreens.Add(RequestedScreen);
    }

    /// <summary>
    /// Gets whether we are on the ingame screen.
    /// </summary>
    public bool IsIngame()
    {
        return IsScreenTopmost(ScreenType.Ingame);
    }

    /// <summary>
    /// Gets whether a specific screen is active.
    /// </summary>
    public bool IsScreenActive(ScreenType RequestedScreen)
    {
        // Gives false for Unknown, or any value without a ScreenObj entry, instead of indexing
        // past the list.
        for (int i = 0; i < ScreenObj.Count; i++)
        {
            if (i == (int)RequestedScreen)
            {
                return ScreenObj[i].activeSelf;
            }
        }

        return false;
    }

    /// <summary>
    /// Gets whether a specific screen is topmost, returns false if the screen type is invalid.
    /// </summary>
    public bool IsScreenTopmost(ScreenType RequestedScreen)
    {
        // Uses ActiveScreens order, not activeSelf, so a screen can be active without being
        // topmost.
        return ActiveScreens.Count > 0 && RequestedScreen == ActiveScreens[ActiveScreens.Count - 1];
    }

    /// <summary>
    /// Returns the type of screen thats currently at the topmost order-in-list level in active screens.
    /// </summary>
    public ScreenType GetTopmostScreen()
    {
        if (ActiveScreens.Count > 0)
        {
            return ActiveScreens[ActiveScreens.Count - 1];
        }

        // Unknown signals an empty ActiveScreens list.
        return ScreenType.Unknown;
    }

    /// <summary>
    /// Records the screen as the topmost active screen
    /// </summary>
    private void LogScreen(ScreenType RequestedScreen)
    {
        AddScreenToActiveOrBringToFront(RequestedScreen);
    }
}
