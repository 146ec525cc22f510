using System;

/// <summary>
/// Serialised player settings; as in AnalyticsStore, the field names form the stored format.
/// </summary>
[Serializable]
public class SettingsStore
{
    public bool SoundEnabled;
    public bool MusicEnabled;
    public GameManager.ControlMethods ControlMethod;
    // New profiles start right handed, as GameManager does
    public bool IsRightHanded = true;
    public bool UseAimAssist;
    // Set by the options sensitivity bar (10 to 30); GameManager reads anything else as 17
    public float RotationSensitivity;

    public SettingsStore(bool InSoundEnabled, bool InMusicEnabled, GameManager.ControlMethods InControlMethod)
    {
        SoundEnabled = InSoundEnabled;
        MusicEnabled = InMusicEnabled;
        ControlMethod = InControlMethod;
    }
}
