using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

/// <summary>
/// Manages Sounds within game, which aren't attached to a specific game transform, or need to be controlled by code.
/// </summary>
public class SoundManager : MonoBehaviour
{
    //The soundmanager instance
    public static SoundManager Instance;

    //The main global audio mixer
    public AudioMixer MainAudioMixer;

    // A list of all sources used for sound purposes
    public List<AudioSource> SourceList = new List<AudioSource>();

    //When True. this indicates that the sound is wanted by code.
    //By storing whether this is true for a sound, we can ensure that if the coroutines no longer sees it as wanted, they can cease and desist
    List<bool> WantSoundPlayed = new List<bool>();

    //A list of directions, used by fading coroutines, to see if they're still fading in or out, or have been asked to change direction mid fade
    List<Directions> WantedFadeDirection = new List<Directions>();

    /// <summary>
    /// Always empty; nothing adds to, reads or clears it.
    /// </summary>
    List<AudioSource> TempDuplicateSources = new List<AudioSource>();

    //A list containing all the current active one shot sounds.
    //It stores the object, and the ref of the audio clip used, so that only sounds of a specific clip can be stopped.
    List<PlaySoundAudioData> ActiveOneShotSounds = new List<PlaySoundAudioData>();

    //The different directions a fade could be going on for, In or Out or No Fading.
    public enum Directions
    {
        /// <summary>
        /// The fade coroutines compare against In and Out each frame; a new request of the other
        /// direction makes the running one exit its loop.
        /// </summary>
        In,
        Out,
        None
    }

    /// <summary>
    /// A List of all different sounds.
    /// Each one points to a different audiosource on the soundmanager
    /// </summary>
    public enum SoundList
    {
        /// <summary>
        /// Each value is used as an index into SourceList, WantSoundPlayed and WantedFadeDirection,
        /// so the order here must match the order of sources assigned in the inspector. Inserting
        /// or reordering a value shifts every later sound.
        /// </summary>
        WaterSplash,
        SirenStinger,
        SirenWail,
        SirenYelp,
        NotificationBeep,

        MenuMusic,

        EnterVehicle,
        ExitVehicle,

        //radio chatter
        Radio_AcceptJob1,
        Radio_AcceptJob2,
        Radio_OnScene1,
        Radio_OnScene2,

        Radio_PromptJob_All_1,
        Radio_PromptJob_All_2,
        Radio_PromptJob_All_3,
        Radio_PromptJob_All_4,
        Radio_PromptJob_All_5,
        Radio_PromptJob_Chase_1,
        Radio_PromptJob_Chase_2,
        Radio_PromptJob_Chase_3,
        Radio_PromptJob_Shootout_1,
        Radio_PromptJob_Shootout_2,
        Radio_PromptJob_Shootout_3,

        Radio_Random1,
        Radio_Random2,

        // menu music
        ShopMusic,

        //menu noises
        ConfirmSelect,
        CancelSelect,
        ErrorSelect,
        LeftMove,
        RightMove,
        BikeUnlock,
        Select,
        LowSelect,
        HighSelect,

        Ricochet1,
        Ricochet2,
        Ricochet3,
        Ricochet4,
        Ricochet5,

        SoldierHit1,
        SoldierHit2,
        SoldierHit3,
        Death1,
        Death2,
        Death3,
        Death4,
        Death5,

        WalkieTalkieChatter1,
        WalkieTalkieChatter2,
        WalkieTalkieChatter3,
        WalkieTalkieChatter4,
        WalkieTalkieChatter5,
        WalkieTalkieChatter6,

        DeagleReload,
        USPReload,
        AK47Reload,
        MP5Reload,
        DeagleFire,
        USPFire1,
        AK47Fire1,
        AK47Fire2,
        MP5Fire1,
        MP5Fire2,

        MaleShoutHelp1,
        MaleShoutHelp2,
        MaleShoutHelp3,
        FemaleShoutHelp1,
        FemaleShoutHelp2,
        FemaleShoutHelp3,

        BirdAmbience,

        //Music
        MissionMusic_ShooterIntro,
        MissionMusic_ShooterMain,
        MissionMusic_Chase,
        MissionMusic_Escort

    }



    //Check if sound is enabled (toggled via sound button in menu)
    public bool SoundEnabled { get; set; }

    //Check if music is enabled (toggled via sound button in menu)
    public bool MusicEnabled { get; set; }

    /// <summary>
    /// Called when the soundmanager is created, will add audiosource data to lists
    /// </summary>
    void Awake()
    {
        // Set before the lists are filled; callers that use Instance from their own Awake may run
        // before this one.
        Instance = this;

        // The parallel lists are sized once from SourceList; sources added later have no entry and
        // indexing them throws.
        for (int i = 0; i < SourceList.Count; i++)
        {
            WantedFadeDirection.Add(Directions.None);
            WantSoundPlayed.Add(false);
        }
    }

    void Start()
    {
        //get the saved setting on whether music/sound is enabled
        SoundEnabled = SaveDataManager.Instance.PlayerSettings.SoundEnabled;
        // Read in Start rather than Awake, so SaveDataManager.Instance has had its own Awake; the
        // mixer keeps its asset values until then.
        MusicEnabled = SaveDataManager.Instance.PlayerSettings.MusicEnabled;

        //update settings for sound/music
        UpdateSettings();
    }

    /// <summary>
    /// Call to set if sound is enabled or disabled
    /// </summary>
    /// <param name="WantEnabled"></param>
    /// <param name="IsUserAction"></param>
    public void SetSoundEnabled(bool WantEnabled, bool IsUserAction = true)
    {
        SoundEnabled = WantEnabled;

        // A non-user call changes the current state only, so it can mute or unmute without
        // overwriting the saved preference.
        if (IsUserAction)
        {
            SaveDataManager.Instance.PlayerSettings.SoundEnabled = WantEnabled;
            SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Settings);
        }

        UpdateSettings();
    }

    /// <summary>
    /// Call to set if music is enabled or disabled
    /// </summary>
    /// <param name="WantEnabled"></param>
    /// <param name="IsUserAction"></param>
    public void SetMusicEnabled(bool WantEnabled, bool IsUserAction = true)
    {
        MusicEnabled = WantEnabled;

        if (IsUserAction)
        {
            SaveDataManager.Instance.PlayerSettings.MusicEnabled = WantEnabled;
            SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Settings);
        }

        UpdateSettings();
    }

    /// <summary>
    /// Called when the player enters or exits water, so a splash sound can be played, as well as a filter over the sounds, incase the player is underwater
    /// </summary>
    /// <param name="IsUnderwater"></param>
    public void SetUnderwater(bool IsUnderwater)
    {
        //update the mixer volume so that when the player gets underwater, it does a low pass on the mixer output. if not underwater, it goes normal
        MainAudioMixer.SetFloat("MasterResonance", IsUnderwater == false ? 1.0f : 3.0f);
        // 22000 Hz leaves the low pass effectively open; 500 Hz with resonance 3 gives the muffled
        // underwater sound. Both exposed mixer parameter names must exist on MainAudioMixer.
        MainAudioMixer.SetFloat("MasterCutoffFreq", IsUnderwater == false ? 22000.0f : 500.0f);

        //if cooldown is up, play a splash sound at the camera
        if (GameManager.Instance.TimeSinceUnderwaterSplash >= 0.1f)
        {
            // The 0.1 second cooldown stops repeated enter and exit toggles at the surface from
            // stacking splashes; the timer is reset only when a splash plays.
            Transform CamTransform = PlayerHandler.Instance.CameraTransform;
            PlayOneShot(SoundManager.SoundList.WaterSplash, CamTransform, Vector3.zero, 1.0f, 1.0f);
            GameManager.Instance.TimeSinceUnderwaterSplash = 0.0f;
        }
    }

    /// <summary>
    /// Call to update music & sound volume from settings
    /// </summary>
    public void UpdateSettings()
    {
        // -80 dB is the mixer floor and acts as silence; 0 dB is the group's unchanged level.
        MainAudioMixer.SetFloat("SoundVolume", SoundEnabled == false ? -80.0f : 0.0f);
        MainAudioMixer.SetFloat("MusicVolume", MusicEnabled == false ? -80.0f : 0.0f);
    }

    public void PlayOneShot(string SoundRef, Transform Parent, Vector3 OffsetPosition, float Pitch = 1.0f, float Volume = 1.0f)
    {
        PlayOneShot(GetSoundRefByString(SoundRef), Parent, OffsetPosition, Pitch, Volume);
    }
    public void PlayOneShot(string SoundRef, Vector3 WorldPosition, float Pitch = 1.0f, float Volume = 1.0f)
    {
        PlayOneShot(GetSoundRefByString(SoundRef), WorldPosition, Pitch, Volume);
    }
    public void PlayOneShot(string SoundRef, float Pitch = 1.0f, float Volume = 1.0f)
    {
        PlayOneShot(GetSoundRefByString(SoundRef), Pitch, Volume);
    }
    public SoundList GetSoundRefByString(string SoundRef)
    {
        // Enum.Parse throws for a string that is not an exact SoundList name.
        return (SoundList)Enum.Parse(typeof(SoundList), SoundRef);
    }



    /// <summary>
    /// Play a specific sound attached to a game transform, that doesn't loop
    /// </summary>
    /// <param name="SoundRef">The sound reference</param>
    /// <param name="Parent">The parent it should be attached to</param>
    /// <param name="OffsetPosition">The offset from the parent it should be</param>
    public void PlayOneShot(SoundList SoundRef, Transform Parent, Vector3 OffsetPosition, float Pitch = 1.0f, float Volume = 1.0f)
    {
        // Parent must not be null here; the spawn position is the parent's position plus the
        // offset, in world space.
        DoPlayOneShot(Parent.position + OffsetPosition, Parent, SoundRef, Pitch, Volume);
    }

    /// <summary>
    /// Called to play a sound at a specific world location
    /// </summary>
    /// <param name="SoundRef"></param>
    /// <param name="WorldPosition"></param>
    public void PlayOneShot(SoundList SoundRef, Vector3 WorldPosition, float Pitch = 1.0f, float Volume = 1.0f)
    {
        DoPlayOneShot(WorldPosition, null, SoundRef, Pitch, Volume);
    }

    /// <summary>
    /// Called to play a sound
    /// </summary>
    /// <param name="SoundRef"></param>
    public void PlayOneShot(SoundList SoundRef, float Pitch = 1.0f, float Volume = 1.0f)
    {
        // With no parent, the copy spawns at the world origin, so it only sounds right for sources
        // with a 2D spatial blend.
        DoPlayOneShot(Vector3.zero, null, SoundRef, Pitch, Volume);
    }

    /// <summary>
    /// Gets a list of all one shot sound datas that use a specific sound clip ref
    /// </summary>
    /// <param name="SoundRef"></param>
    /// <returns></returns>
    public List<PlaySoundAudioData> GetAudioDataUsingSoundRef(SoundList SoundRef)
    {
        List<PlaySoundAudioData> Found = new List<PlaySoundAudioData>();

        for (int i = 0; i < ActiveOneShotSounds.Count; i++)
        {
            if (ActiveOneShotSounds[i] != null && ActiveOneShotSounds[i].Obj != null)
            {
                if (ActiveOneShotSounds[i].SoundRef == SoundRef)
                {
                    Found.Add(ActiveOneShotSounds[i]);
                }
            }
        }

        return Found;
    }

    /// <summary>
    /// Gets a list of all one shot sound datas that use a specific sound clip ref, and have that parent
    /// </summary>
    /// <param name="SoundRef"></param>
    /// <param name="Parent"></param>
    /// <returns></returns>
    public List<PlaySoundAudioData> GetAudioDataUsingSoundRef(SoundList SoundRef, Transform Parent = null)
    {
        // With Parent left null this matches only sounds without a parent, unlike the overload
        // above that ignores parents.
        List<PlaySoundAudioData> Found = new List<PlaySoundAudioData>();

        for (int i = 0; i < ActiveOneShotSounds.Count; i++)
        {
            if (ActiveOneShotSounds[i] != null && ActiveOneShotSounds[i].Obj != null)
            {
                if (ActiveOneShotSounds[i].SoundRef == SoundRef && ActiveOneShotSounds[i].Obj.transform.parent == Parent)
                {
                    Found.Add(ActiveOneShotSounds[i]);
                }
            }
        }

        return Found;
    }

    /// <summary>
    /// Gets the id of all one shot sound datas that use a specific sound clip ref
    /// </summary>
    /// <param name="SoundRef"></param>
    /// <returns></returns>
    public List<int> GetAudioDataIdsUsingSoundRef(SoundList SoundRef)
    {
        List<int> Found = new List<int>();

        for (int i = 0; i < ActiveOneShotSounds.Count; i++)
        {
            if (ActiveOneShotSounds[i] != null && ActiveOneShotSounds[i].Obj != null)
            {
                if (ActiveOneShotSounds[i].SoundRef == SoundRef)
                {
                    // Returned ids are indices into ActiveOneShotSounds and are valid only until
                    // that list next changes.
                    Found.Add(i);
                }
            }
        }

        return Found;
    }

    /// <summary>
    /// Gets the id of all one shot sound datas that use a specific sound clip ref, and have that parent
    /// </summary>
    /// <param name="SoundRef"></param>
    /// <param name="Parent"></param>
    /// <returns></returns>
    public List<int> GetAudioDataIdsUsingSoundRef(SoundList SoundRef, Transform Parent = null)
    {
        List<int> Found = new List<int>();

        for (int i = 0; i < ActiveOneShotSounds.Count; i++)
        {
            if (ActiveOneShotSounds[i] != null && ActiveOneShotSounds[i].Obj != null)
            {
                if (ActiveOneShotSounds[i].SoundRef == SoundRef && ActiveOneShotSounds[i].Obj.transform.parent == Parent)
                {
                    Found.Add(i);
                }
            }
        }

        return Found;
    }

    /// <summary>
    /// Gets the id of all sounds that have that parent
    /// </summary>
    /// <param name="Parent"></param>
    /// <returns></returns>
    public List<int> GetAudioDataIdsWithParent(Transform Parent)
    {
        List<int> Found = new List<int>();

        for (int i = 0; i < ActiveOneShotSounds.Count; i++)
        {
            if (ActiveOneShotSounds[i] != null && ActiveOneShotSounds[i].Obj != null)
            {
                if (ActiveOneShotSounds[i].Obj.transform.parent == Parent)
                {
                    Found.Add(i);
                }
            }
        }

        return Found;
    }

    public void StopOneShots(SoundList SoundRef, Transform Parent = null)
    {
        List<int> SoundsIds = GetAudioDataIdsUsingSoundRef(SoundRef, Parent);

        // Removes from the highest index down, so earlier ids in the ascending list stay valid
        // after each RemoveAt.
        for (int i = SoundsIds.Count - 1; i >= 0; i--)
        {
            PlaySoundAudioData AudioData = ActiveOneShotSounds[SoundsIds[i]];

            if (AudioData != null && AudioData.Obj != null)
            {
                if(AudioData.Source != null)
                {
                    AudioData.Source.Stop();
                }
                AudioData.IsPlaying = false;
                AudioData.IsPaused = false;
                Destroy(AudioData.Obj);
            }

            // Sounds whose object was destroyed elsewhere are filtered out by the id lookup, so
            // they stay in the list until the next play drops them.
            ActiveOneShotSounds.RemoveAt(SoundsIds[i]);
        }
    }

    public void StopOneShots(Transform Parent)
    {
        List<int> SoundsIds = GetAudioDataIdsWithParent(Parent);

        for (int i = SoundsIds.Count - 1; i >= 0; i--)
        {
            PlaySoundAudioData AudioData = ActiveOneShotSounds[SoundsIds[i]];

            if (AudioData != null && AudioData.Obj != null)
            {
                if (AudioData.Source != null)
                {
                    AudioData.Source.Stop();
                }
                AudioData.IsPlaying = false;
                AudioData.IsPaused = false;
                Destroy(AudioData.Obj);
            }

            ActiveOneShotSounds.RemoveAt(SoundsIds[i]);
        }
    }

    public void StopAllOneShots()
    {
        // Entries are stopped and their objects destroyed, then the whole list is cleared,
        // including stale entries.
        for (int i = 0; i < ActiveOneShotSounds.Count; i++)
        {
            if (ActiveOneShotSounds[i] != null)
            {
                if (ActiveOneShotSounds[i].Source != null)
                {
                    ActiveOneShotSounds[i].Source.Stop();
                }
                ActiveOneShotSounds[i].IsPlaying = false;
                ActiveOneShotSounds[i].IsPaused = false;
                if (ActiveOneShotSounds[i].Obj != null)
                {
                    Destroy(ActiveOneShotSounds[i].Obj);
                }
            }
        }
        ActiveOneShotSounds.Clear();
    }

    public void PauseAllOneShots()
    {
        for (int i = 0; i < ActiveOneShotSounds.Count; i++)
        {
            if (ActiveOneShotSounds[i] != null)
            {
                if (ActiveOneShotSounds[i].Source != null)
                {
                    ActiveOneShotSounds[i].Source.Pause();
                }
                ActiveOneShotSounds[i].IsPlaying = false;
                ActiveOneShotSounds[i].IsPaused = true;
            }
        }
    }

    public void UnPauseAllOneShots()
    {
        for (int i = 0; i < ActiveOneShotSounds.Count; i++)
        {
            if (ActiveOneShotSounds[i] != null)
            {
                // Only sounds paused through PauseAllOneShots resume, so sounds that had already
                // finished are not restarted.
                if(ActiveOneShotSounds[i].IsPaused == true)
                {
                    if (ActiveOneShotSounds[i].Source != null)
                    {
                        ActiveOneShotSounds[i].Source.UnPause();
                    }
                    ActiveOneShotSounds[i].IsPlaying = true;
                    ActiveOneShotSounds[i].IsPaused = false;
                }
            }
        }
    }

    void DoPlayOneShot(Vector3 WorldPosition, Transform Parent, SoundList SoundRef, float Pitch, float Volume)
    {
        // Reuses an existing copy with the same clip and parent, moved to the new position, so
        // repeated calls layer PlayOneShot on one object instead of spawning new ones.
        // Entries whose object is gone, e.g. with a destroyed parent, are dropped first.
        ActiveOneShotSounds.RemoveAll(Data => Data == null || Data.Obj == null);
        List<int> FoundSoundIndexs = GetAudioDataIdsUsingSoundRef(SoundRef, Parent);

        // The configured source is only a template; its settings are copied onto the instance on
        // every play, overriding earlier pitch and volume.
        AudioSource SourceRef = SourceList[(int)SoundRef];

        PlaySoundAudioData NewObj = null;

        if (FoundSoundIndexs.Count >= 1)
        {
            NewObj = ActiveOneShotSounds[FoundSoundIndexs[0]];
            NewObj.Obj.transform.position = WorldPosition;
        }
        else
        {
            NewObj = new PlaySoundAudioData();
            // Spawned copies are never destroyed when the clip ends; they stay until one of the
            // Stop calls removes them.
            NewObj.Obj = Instantiate(SourceRef.gameObject, WorldPosition, Quaternion.identity);

            if (Parent != null)
            {
                NewObj.Obj.transform.SetParent(Parent);
            }

            NewObj.SoundRef = SoundRef;
            NewObj.Source = NewObj.Obj.GetComponent<AudioSource>();
        }

        NewObj.IsPlaying = true;
        NewObj.IsPaused = false;

        NewObj.Source.pitch = Pitch;
        NewObj.Source.volume = Volume;
        NewObj.Source.outputAudioMixerGroup = SourceRef.outputAudioMixerGroup;
        NewObj.Source.spatialBlend = SourceRef.spatialBlend;
        NewObj.Source.rolloffMode = SourceRef.rolloffMode;
        NewObj.Source.minDistance = SourceRef.minDistance;
        NewObj.Source.maxDistance = SourceRef.maxDistance;

        NewObj.Source.PlayOneShot(SourceRef.clip);

        // Only newly created entries are added, so a reused entry is not listed twice.
        if (FoundSoundIndexs.Count <= 0)
        {
            ActiveOneShotSounds.Add(NewObj);
        }
    }









    /// <summary>
    /// Call to play a loopable sound. sound volume/pitch is adjustable
    /// </summary>
    /// <param name="Sound">The requested sound</param>
    /// <param name="Pitch">Pitch, from -3 to 3</param>
    /// <param name="Volume">Volume, from 0 to 1</param>
    /// <param name="Loop">Should it loop?</param>
    public void PlaySound(AudioSource Sound, float Pitch = 1.0f, float Volume = 1.0f, bool Loop = false)
    {
        //enable sound source
        Sound.enabled = true;

        //set the sound settings
        Sound.loop = Loop;
        // Disabled sources are re-enabled first, since StopSound with an AudioSource disables it.
        Sound.pitch = Pitch;
        Sound.volume = Volume;

        //play sound
        Sound.Play();
    }

    /// <summary>
    /// Call to stop playing a loopable sound.
    /// </summary>
    /// <param name="Sound">The requested sound</param>
    public void StopSound(AudioSource Sound, float Pitch = 1.0f, float Volume = 1.0f, bool Loop = false)
    {
        //stop sound
        Sound.Stop();

        //disable sound source
        Sound.enabled = false;
    }

    /// <summary>
    /// Call to pause a sound. Good for pausing background sound i.e the city noises
    /// </summary>
    /// <param name="RequestedSound">The requested sound</param>
    public void PauseSound(SoundList RequestedSound)
    {
        //ensure we have a source, otherwise return
        if (SourceList[(int)RequestedSound] == null) { return; }

        AudioSource SourceRef = SourceList[(int)RequestedSound];

        //pause it
        SourceRef.Pause();
    }

    /// <summary>
    /// Call to unpause a sound. Good for unpausing background sounds i.e the city noises
    /// </summary>
    /// <param name="RequestedSound"></param>
    public void UnPauseSound(SoundList RequestedSound)
    {
        //ensure we have a source, otherwise return
        if (SourceList[(int)RequestedSound] == null) { return; }

        AudioSource SourceRef = SourceList[(int)RequestedSound];

        //unpasuse it
        SourceRef.UnPause();
    }

    #region Delayed Sounds

    /// <summary>
    /// The wanted flag is cleared by StopSound, so a stop during the delay cancels the play.
    /// </summary>
    public void PlaySoundDelayed(SoundList RequestedSound, float Pitch = 1.0f, float Volume = 1.0f, bool Loop = false, float Delay = 1.0f)
    {
        //mark the sound as wanted, so the delayed coroutine will play it
        WantSoundPlayed[(int)RequestedSound] = true;

        StartCoroutine(DelayPlaySound(RequestedSound, Pitch, Volume, Loop, Delay));
    }
    /// <summary>
    /// The enabled flag acts as the wanted flag; a StopSound on this source during the delay
    /// disables it and the coroutine skips playing.
    /// </summary>
    public void PlaySoundDelayed(AudioSource RequestedSound, float Pitch = 1.0f, float Volume = 1.0f, bool Loop = false, float Delay = 1.0f)
    {
        //enable the dount source
        RequestedSound.enabled = true;

        StartCoroutine(DelayPlaySound(RequestedSound, Pitch, Volume, Loop, Delay));
    }

    /// <summary>
    /// Coroutine that implements the logic for delayed playing of a sound, with a delay in seconds
    /// </summary>
    /// <param name="RequestedSound">The requested audio</param>
    /// <param name="Pitch">the pitch</param>
    /// <param name="Volume">the volume</param>
    /// <param name="Loop">Should it loop</param>
    /// <param name="Delay">How long till it plays</param>
    private IEnumerator DelayPlaySound(AudioSource RequestedSound, float Pitch = 1.0f, float Volume = 1.0f, bool Loop = false, float Delay = 1.0f)
    {
        //delay by specified time
        yield return new WaitForSeconds(Delay);

        //if the wanted sound is still enabled
        if (RequestedSound.enabled)
        {
            //play sound
            PlaySound(RequestedSound, Pitch, Volume, Loop);
        }
    }

    /// <summary>
    /// Coroutine that implements the logic for delayed playing of a sound, with a delay in seconds
    /// </summary>
    /// <param name="RequestedSound">The requested audio</param>
    /// <param name="Pitch">the pitch</param>
    /// <param name="Volume">the volume</param>
    /// <param name="Loop">Should it loop</param>
    /// <param name="Delay">How long till it plays</param>
    private IEnumerator DelayPlaySound(SoundList RequestedSound, float Pitch = 1.0f, float Volume = 1.0f, bool Loop = false, float Delay = 1.0f)
    {
        //delay by specified amount in seconds
        yield return new WaitForSeconds(Delay);

        //if the wanted requested sound is still wanted
        if (WantSoundPlayed[(int)RequestedSound] == true)
        {
            //play sound
            PlaySound(RequestedSound, Pitch, Volume, Loop);
        }
    }

    #endregion Delayed Sounds

    /// <summary>
    /// Call to play a loopable sound. sound volume/pitch is adjustable
    /// </summary>
    /// <param name="RequestedSound">The requested sound</param>
    /// <param name="Pitch">Pitch, from -3 to 3</param>
    /// <param name="Volume">Volume, from 0 to 1</param>
    /// <param name="Loop">Should it loop?</param>
    public void PlaySound(SoundList RequestedSound, float Pitch = 1.0f, float Volume = 1.0f, bool Loop = false)
    {
        //ensure we have a source, otherwise return
        if (SourceList[(int)RequestedSound] == null) { return; }

        // Clearing the fade direction makes any running fade coroutine on this sound exit on its
        // next frame.
        AudioSource SourceRef = SourceList[(int)RequestedSound];

        //reset the fade direction
        WantedFadeDirection[(int)RequestedSound] = Directions.None;

        //set the sound settings
        SourceRef.loop = Loop;
        SourceRef.pitch = Pitch;
        SourceRef.volume = Volume;

        //play sound
        SourceRef.Play();
    }

    /// <summary>
    /// Call to play a loopable sound. sound volume/pitch is adjustable
    /// </summary>
    /// <param name="RequestedSound">The requested sound</param>
    /// <param name="Pitch">Pitch, from -3 to 3</param>
    /// <param name="Volume">Volume, from 0 to 1</param>
    /// <param name="Loop">Should it loop?</param>
    public void PlaySound(SoundList RequestedSound, Vector3 Position, float Pitch = 1.0f, float Volume = 1.0f, bool Loop = false)
    {
        //ensure we have a source, otherwise return
        if (SourceList[(int)RequestedSound] == null) { return; }

        AudioSource SourceRef = SourceList[(int)RequestedSound];

        //set its position
        SourceRef.transform.position = Position;

        //reset the fade direction
        WantedFadeDirection[(int)RequestedSound] = Directions.None;

        //set the sound settings
        SourceRef.loop = Loop;
        SourceRef.pitch = Pitch;
        SourceRef.volume = Volume;

        //play sound
        SourceRef.Play();
    }



    /// <summary>
    /// Call to stop playing a loopable sound.
    /// </summary>
    /// <param name="RequestedSound">The requested sound</param>
    public void StopSound(SoundList RequestedSound)
    {
        //ensure we have a source, otherwise return
        if (SourceList[(int)RequestedSound] == null) { return; }

        AudioSource SourceRef = SourceList[(int)RequestedSound];

        //reset the fade direction
        WantedFadeDirection[(int)RequestedSound] = Directions.None;

        //stop playing the sound
        SourceRef.Stop();

        //set want sound to false, so that if it was in the midst of a delayedcoroutine, it'll stop
        WantSoundPlayed[(int)RequestedSound] = false;
    }

    /// <summary>
    /// Call to adjust the pitch / volume of a currently playing sound
    /// </summary>
    /// <param name="RequestedSound"></param>
    /// <param name="Pitch">Pitch, from -3 to 3</param>
    /// <param name="Volume">Volume, from 0 to 1</param>
    public void AdjustSound(SoundList RequestedSound, float Pitch = 1.0f, float Volume = 1.0f)
    {
        //ensure we have a source, otherwise return
        if (SourceList[(int)RequestedSound] == null) { return; }

        AudioSource SourceRef = SourceList[(int)RequestedSound];

        AdjustSound(RequestedSound, Pitch, Volume, SourceRef.loop);
    }

    /// <summary>
    /// Call to adjust the pitch / volume of a currently playing sound
    /// </summary>
    /// <param name="RequestedSound"></param>
    /// <param name="Pitch">Pitch, from -3 to 3</param>
    /// <param name="Volume">Volume, from 0 to 1</param>
    /// <param name="Loop">Should it loop</param>
    public void AdjustSound(SoundList RequestedSound, float Pitch, float Volume, bool Loop)
    {
        //ensure we have a source, otherwise return
        if (SourceList[(int)RequestedSound] == null) { return; }

        AudioSource SourceRef = SourceList[(int)RequestedSound];

        //set new sound settings
        SourceRef.loop = Loop;
        SourceRef.pitch = Pitch;
        SourceRef.volume = Volume;
    }

    /// <summary>
    /// Call to fade out audio
    /// </summary>
    /// <param name="RequestedSound">The requested sound</param>
    public void FadeOutAudio(SoundList RequestedSound, bool StopWhenDone = false)
    {
        //ensure we have a source, otherwise return
        if (SourceList[(int)RequestedSound] == null) { return; }

        //if its playing, trigger a fade out
        if (SourceList[(int)RequestedSound].isPlaying)
        {
            StartCoroutine(FadeAudio(RequestedSound, true, StopWhenDone));
        }
    }

    /// <summary>
    /// Call to fade in audio
    /// </summary>
    /// <param name="RequestedSound">The requested sound</param>
    public void FadeInAudio(SoundList RequestedSound, float Pitch = 1.0f, float Volume = 1.0f, bool Loop = false)
    {
        //ensure we have a source, otherwise return
        if (SourceList[(int)RequestedSound] == null) { return; }

        AudioSource SourceRef = SourceList[(int)RequestedSound];

        // Starts from silence when not playing; an already playing sound fades up from its current
        // volume.
        if (!SourceRef.isPlaying) { PlaySound(RequestedSound, Pitch, 0.0f, Loop); }

        StartCoroutine(FadeAudio(RequestedSound, false, false));
    }

    /// <summary>
    /// Gets the fade direction of a specific sound
    /// </summary>
    public Directions GetWantedFadeDirection(SoundList RequestedSound)
    {
        return WantedFadeDirection[(int)RequestedSound];
    }

    /// <summary>
    /// Coroutine that implements the logic for fading audio in and out
    /// </summary>
    private IEnumerator FadeAudio(SoundList RequestedSound, bool FadeOut = true, bool StopWhenDone = false)
    {
        //set the wanted fade direction on the sound
        WantedFadeDirection[(int)RequestedSound] = FadeOut == true ? Directions.Out : Directions.In;

        //save its initial volume so we can fade it in/ out
        float WantedVolume = SourceList[(int)RequestedSound].volume;

        //fade in/ out as long as the volume is within range
        while (((FadeOut == true && WantedVolume > 0) || (FadeOut == false && WantedVolume < 1)) &&
               GetWantedFadeDirection(RequestedSound) == (FadeOut == true ? Directions.Out : Directions.In))
        {
            // 0.3 per unscaled second, so a full fade from 1 to 0 takes about 3.3 seconds and
            // still runs while the game is paused.
            WantedVolume += (FadeOut == false ? 1 : -1) * (Time.unscaledDeltaTime * 0.3f);

            WantedVolume = Mathf.Clamp(WantedVolume, 0.0f, 1.0f);

            // Pitch is kept as the sound was played.
            AdjustSound(RequestedSound, SourceList[(int)RequestedSound].pitch, WantedVolume);

            yield return null;
        }

        //if the fade direction is still the same, reset it to none
        if (GetWantedFadeDirection(RequestedSound) == (FadeOut == true ? Directions.Out : Directions.In))
        {
            // Only the coroutine that still owns the direction stops or resets the sound, so a
            // fade replaced midway leaves the new fade in control.
            if (StopWhenDone == true) { StopSound(RequestedSound); }
            WantedFadeDirection[(int)RequestedSound] = Directions.None;
        }
    }

    /// <summary>
    /// Call to mute sound temporarily
    /// </summary>
    public void TempMuteSound()
    {
        // Uses its own MasterVolume parameter, so it does not change the sound or music settings
        // restored by UpdateSettings.
        MainAudioMixer.SetFloat("MasterVolume", -80.0f);
    }

    /// <summary>
    /// Call to unmute temporarily muted sound
    /// </summary>
    public void TempUnmuteSound()
    {
        MainAudioMixer.SetFloat("MasterVolume", 0.0f);
    }
}
