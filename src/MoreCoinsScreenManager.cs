using UnityEngine;

/// <summary>
/// The "get more money" screen, opened over the current screen when cash falls short.
/// </summary>
public class MoreCoinsScreenManager : MonoBehaviour
{
    public static MoreCoinsScreenManager Instance;

    // The message at the top of the MoreCoins screen (NGUI markup)
    public UILabel MessageLabel;

    void Awake()
    {
        Instance = (Instance == null) ? this : Instance;
    }

    /// <summary>
    /// Shows the MoreCoins screen over the current one, paused; CoinScreenClose hides it and
    /// unpauses.
    /// </summary>
    public void ShowMessage(string Message)
    {
        MessageLabel.text = Message;
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.MoreCoins, false);
        GameManager.Instance.SetPausedState(true);
    }
}
