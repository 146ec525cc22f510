/*
 * Runs one modal popup with a title, body and either a single confirm button or a yes/no pair,
 * calling the stored callback for the pressed button. Every ShowMessage overload forwards to
 * ShowStandardMessage or ShowQuestionMessage, which fill the labels, store the callbacks and may
 * raise a click blocker. Update counts the blocker time down, then fades the blocker out with a
 * tween. A click closes the popup unless its callback showed another message.
 */
using UnityEngine;

public class MessagePopupManager : MonoBehaviour
{
    /// <summary>
    /// Shared access point; Awake keeps the first assigned instance, so later copies do not replace
    /// it.
    /// </summary>
    public static MessagePopupManager Instance;

    public GameObject Container;

    public UILabel TitleLabel;
    public UILabel BodyLabel;

    public GameObject YesContainer;
    public GameObject NoContainer;
    public GameObject OkContainer;

    public UILabel YesLabel;
    public UILabel NoLabel;
    public UILabel OkLabel;

    private CallbackFunction StoredYesFunction;
    private CallbackFunction StoredNoFunction;

    public UIWidget ClickBlockWidget;
    public UITweener ClickBlockTween;

    private EventDelegate ClickblockTweenFinishedFunction;

    /// <summary>
    /// Seconds left before the blocker starts fading; zero or less means no countdown runs.
    /// </summary>
    private float ClickBlockTimeRemaining;

    public delegate void CallbackFunction();

    void Awake()
    {
        Instance = (Instance == null) ? this : Instance;
        // Built once so the same delegate can be added to and removed from the tween's finish
        // list.
        ClickblockTweenFinishedFunction = new EventDelegate(this, "OnClickBlockTweenFinish");
    }

    /// <summary>
    /// Single-button overloads default the confirm text to "是" and the block time to zero.
    /// </summary>
    public void ShowMessage(string Title, string Body)
    {
        ShowStandardMessage(Title, Body, null, "是", 0.0f);
    }
    public void ShowMessage(string Title, string Body, float ClickBlockTime)
    {
        ShowStandardMessage(Title, Body, null, "是", ClickBlockTime);
    }
    public void ShowMessage(string Title, string Body, CallbackFunction Y)
    {
        ShowStandardMessage(Title, Body, Y, "是", 0.0f);
    }
    public void ShowMessage(string Title, string Body, CallbackFunction Y, float ClickBlockTime)
    {
        ShowStandardMessage(Title, Body, Y, "是", ClickBlockTime);
    }
    public void ShowMessage(string Title, string Body, CallbackFunction Y, string ConfirmString)
    {
        ShowStandardMessage(Title, Body, Y, ConfirmString, 0.0f);
    }
    public void ShowMessage(string Title, string Body, CallbackFunction Y, string ConfirmString, float ClickBlockTime)
    {
        ShowStandardMessage(Title, Body, Y, ConfirmString, ClickBlockTime);
    }
    /// <summary>
    /// Overloads taking a second callback show the yes/no layout, with "是" and "否" as default
    /// captions.
    /// </summary>
    public void ShowMessage(string Title, string Body, CallbackFunction Y, CallbackFunction N)
    {
        ShowQuestionMessage(Title, Body, Y, N, "是", "否", 0.0f);
    }
    public void ShowMessage(string Title, string Body, CallbackFunction Y, CallbackFunction N, float ClickBlockTime)
    {
        ShowQuestionMessage(Title, Body, Y, N, "是", "否", ClickBlockTime);
    }
    public void ShowMessage(string Title, string Body, CallbackFunction Y, CallbackFunction N, string YesString, string NoString)
    {
        ShowQuestionMessage(Title, Body, Y, N, YesString, NoString, 0.0f);
    }
    public void ShowMessage(string Title, string Body, CallbackFunction Y, CallbackFunction N, string YesString, string NoString, float ClickBlockTime)
    {
        ShowQuestionMessage(Title, Body, Y, N, YesString, NoString, ClickBlockTime);
    }
    private void ShowStandardMessage(string Title, string Body, CallbackFunction Y = null, string ConfirmString = "Ok", float ClickBlockTime=0.0f)
    {
        // Cleared so that, when a button's callback opens this message, the click handler sees the
        // flag drop and leaves the new popup open.
        ShouldRunCleanup = false;

        Container.SetActive(true);

        TitleLabel.text = Title;
        BodyLabel.text = Body;

        YesContainer.SetActive(false);
        NoContainer.SetActive(false);
        OkContainer.SetActive(true);

        OkLabel.text = ConfirmString;

        StoredYesFunction = Y;

        ClickBlockTimeRemaining = ClickBlockTime;
        // A positive time shows the blocker fully opaque and stops its tween so it cannot fade
        // before the countdown ends.
        if (ClickBlockTimeRemaining > 0.0f)
        {
            ClickBlockWidget.cachedGameObject.SetActive(true);
            ClickBlockWidget.alpha = 1.0f;
            ClickBlockTween.enabled = false;
        }
        else
        {
            ClickBlockWidget.cachedGameObject.SetActive(false);
        }
    }

    private void ShowQuestionMessage(string Title, string Body, CallbackFunction Y, CallbackFunction N, string YesString = "Yes", string NoString = "No", float ClickBlockTime=0.0f)
    {
        ShouldRunCleanup = false;
        Container.SetActive(true);

        TitleLabel.text = Title;
        BodyLabel.text = Body;

        YesContainer.SetActive(true);
        NoContainer.SetActive(true);
        OkContainer.SetActive(false);

        YesLabel.text = YesString;
        NoLabel.text = NoString;

        StoredYesFunction = Y;
        StoredNoFunction = N;

        ClickBlockTimeRemaining = ClickBlockTime;
        if (ClickBlockTimeRemaining > 0.0f)
        {
            ClickBlockWidget.cachedGameObject.SetActive(true);
            ClickBlockWidget.alpha = 1.0f;
            ClickBlockTween.enabled = false;
        }
        else
        {
            ClickBlockWidget.cachedGameObject.SetActive(false);
        }
    }

    void Update()
    {
        // Runs only while a countdown is pending, so the fade starts once per message.
        if (ClickBlockTimeRemaining > 0.0f)
        {
            // Unscaled time keeps counting while the game is paused; the result clamps at zero,
            // e.g. 0.3 left with a 0.5 frame gives 0.
            ClickBlockTimeRemaining = (ClickBlockTimeRemaining - Time.unscaledDeltaTime > 0.0f) ? ClickBlockTimeRemaining - Time.unscaledDeltaTime : 0.0f;

            if (ClickBlockTimeRemaining <= 0.0f)
            {
                // Start the fade from its beginning and hide the blocker when it ends.
                ClickBlockTween.PlayForward();
                ClickBlockTween.ResetToBeginning();
                ClickBlockTween.SetOnFinished(ClickblockTweenFinishedFunction);
            }
        }
    }

    private void OnClickBlockTweenFinish()
    {
        // Unhooks itself, since Update hooks it again on each countdown.
        ClickBlockTween.RemoveOnFinished(ClickblockTweenFinishedFunction);

        ClickBlockWidget.cachedGameObject.SetActive(false);

    }

    public void OnYesClick()
    {
        // Set before the callback; a Show call inside it clears the flag and keeps the popup open.
        ShouldRunCleanup = true;

        if (StoredYesFunction != null)
        {
            StoredYesFunction();
        }

        if (ShouldRunCleanup)
        {
            CleanupStoredFunctions();
        }
    }

    public void OnNoClick()
    {
        // Same flow as OnYesClick, with the no callback.
        ShouldRunCleanup = true;

        if (StoredNoFunction != null)
        {
            StoredNoFunction();
        }

        if (ShouldRunCleanup)
        {
            CleanupStoredFunctions();
        }
    }

    private bool ShouldRunCleanup = false;

    private void CleanupStoredFunctions()
    {
        // Drops both callbacks and hides the whole popup.
        StoredYesFunction = null;
        StoredNoFunction = null;

        Container.SetActive(false);
    }
}
