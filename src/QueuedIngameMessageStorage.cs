/// <summary>
/// An in game message that will be displayed after a certain period of time.
/// </summary>
public class QueuedIngameMessageStorage
{
    /// <summary>
    /// Text of the queued message.
    /// </summary>
    public string Message;

    /// <summary>
    /// The time before the message is removed.
    /// </summary>
    public float TimeUntilFade = 5.0f;

    /// <summary>
    /// The time that is taken to fade the message in and out.
    /// </summary>
    public float TimeOfFadeInOut = 1.0f;

    /// <summary>
    /// The only constructor, so it always overwrites the 5 and 1 second field defaults with the
    /// caller's values.
    /// </summary>
    public QueuedIngameMessageStorage(string InMessage, float InTimeUntilFade, float InTimeOfFadeInOut)
    {
        Message = InMessage;
        TimeUntilFade = InTimeUntilFade;
        TimeOfFadeInOut = InTimeOfFadeInOut;
    }
}
