// Job states that AINavAgent compares with PoliceMissionManager.JobState: an escort car drives
// only while the job is in the follow state (2), and waits before the pickup and at each wave.
public static class STATE_POLICE
{
    public const int PURSUIT = 2;
}
