/*
 * Persistent singleton that routes audio clips to dedicated AudioSources. Each Play method checks
 * its on/off flag, then stops its source, swaps in the clip chosen by array index and plays it. A
 * source that is still playing is therefore cut off by the next call. The basic sources are used
 * in rotation so that several one-shot effects can overlap. Volume changes go through DataHolder
 * and are then copied onto the sources.
 */
using UnityEngine;

public class AudioController : MonoBehaviour
{

    /// <summary>
    /// Awake sets this; a second instance destroys its own GameObject, so the first one stays the
    /// only instance.
    /// </summary>
    public static AudioController Instance { get; private set; }


    public AudioClip[] musicClips;
    public AudioClip[] sfxClips;

    public AudioClip[] deathSfxClips;

    public AudioSource musicSource;
    public AudioSource sfxSource;

    public AudioSource deathSfxSource;

    public AudioSource loopingSfxSource;
    public AudioSource powerupLoopSfxSource;

    public AudioSource uiSfxSource2;

    public AudioSource[] basicSources;
    public AudioSource voiceOverSource;

    public AudioClip[] positiveVoiceOver;
    public AudioClip[] negativeVoiceOver;
    public AudioClip[] randomVoiceOver;

    /// <summary>
    /// Index of the next basic source to use; with three sources, successive calls use 0, 1, 2,
    /// then 0 again.
    /// </summary>
    int currentBasicSFXUsed = 0;

    /// <summary>
    /// Both flags stay false until Start, so play calls made between Awake and Start return early.
    /// </summary>
    public bool shouldPlayBGM = false;
    public bool shouldPlaySFX = false;

    void Awake()
    {
        if(Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            Instance = this;
            // Keeps the controller and its sources alive across scene loads.
            DontDestroyOnLoad(this.gameObject);
        }
    }

    // Use this for initialization
    void Start ()
    {
        shouldPlayBGM = true;
        shouldPlaySFX = true;
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void PlayMusic(int musIdx)
    {
        // The clip is stopped and assigned before the flag check, so with BGM off the clip is
        // still queued and EnDisableBGM(true) later plays it.
        musicSource.GetComponent<AudioSource>().Stop();
        musicSource.GetComponent<AudioSource>().clip = musicClips[musIdx];

        if(!shouldPlayBGM)
        {
            return;
        }
        musicSource.GetComponent<AudioSource>().Play();
    }

    public void PlaySFX(int sfxIdx, bool isLooping = false)
    {
        if(!shouldPlaySFX)
        {
            return;
        }

        // Looping requests go to a separate source, so a looping effect and a one-shot effect can
        // play together; this method does not change either source's loop setting.
        if (isLooping == false)
        {
            sfxSource.GetComponent<AudioSource>().Stop();
            sfxSource.GetComponent<AudioSource>().clip = sfxClips[sfxIdx];
            sfxSource.GetComponent<AudioSource>().Play();
        }
        else
        {
            loopingSfxSource.GetComponent<AudioSource>().Stop();
            loopingSfxSource.GetComponent<AudioSource>().clip = sfxClips[sfxIdx];
            loopingSfxSource.GetComponent<AudioSource>().Play();
        }
    }

    public void PlayViaBasicSFX(int sfxIdx)
    {
        if(!shouldPlaySFX)
        {
            return;
        }

        // If every basic source is busy, the least recently started one is stopped and reused.
        basicSources[currentBasicSFXUsed].GetComponent<AudioSource>().Stop();
        basicSources[currentBasicSFXUsed].GetComponent<AudioSource>().clip = sfxClips[sfxIdx];
        basicSources[currentBasicSFXUsed].GetComponent<AudioSource>().Play();

        currentBasicSFXUsed++;
        if(currentBasicSFXUsed >= this.basicSources.Length)
        {
            currentBasicSFXUsed = 0;
        }
    }

    public void PlayViaUISFX2(int sfxIdx)
    {
        if(!shouldPlaySFX)
        {
            return;
        }

        uiSfxSource2.GetComponent<AudioSource>().Stop();
        uiSfxSource2.GetComponent<AudioSource>().clip = sfxClips[sfxIdx];
        uiSfxSource2.GetComponent<AudioSource>().Play();
    }

    public void PlayPowerupSFX(int sfxIdx)
    {
        if(!shouldPlaySFX)
        {
            return;
        }

        powerupLoopSfxSource.GetComponent<AudioSource>().Stop();
        powerupLoopSfxSource.GetComponent<AudioSource>().clip = sfxClips[sfxIdx];
        powerupLoopSfxSource.GetComponent<AudioSource>().Play();
    }

    public void PlayDeathSFX(int sfxIdx)
    {
        if(!shouldPlaySFX)
        {
            return;
        }

        deathSfxSource.GetComponent<AudioSource>().Stop();
        deathSfxSource.GetComponent<AudioSource>().clip = deathSfxClips[sfxIdx];
        deathSfxSource.GetComponent<AudioSource>().Play();
    }

    /// <summary>
    /// voIdx 0 selects the positive clips, 1 the negative clips, and any other value the random
    /// clips; idx then indexes into that array.
    /// </summary>
    public void PlayVoiceOver(int idx, int voIdx = 0)
    {
        if(!shouldPlaySFX)
        {
            return;
        }

        AudioClip[] voiceOverClips = null;
        if(voIdx == 0)
        {
            voiceOverClips = this.positiveVoiceOver;
        }
        else if(voIdx == 1)
        {
            voiceOverClips = this.negativeVoiceOver;
        }
        else
        {
            voiceOverClips = this.randomVoiceOver;
        }

        voiceOverSource.GetComponent<AudioSource>().Stop();
        voiceOverSource.GetComponent<AudioSource>().clip = voiceOverClips[idx];
        voiceOverSource.GetComponent<AudioSource>().Play();
    }

    /// <summary>
    /// This and the other Stop methods ignore the flags, so they work even while sound is switched
    /// off.
    /// </summary>
    public void StopLoopingSFX()
    {
        loopingSfxSource.GetComponent<AudioSource>().Stop();
    }

    public void EnDisableLoopingSFX(bool shouldDisable)
    {
        // Passing true enables the component and passing false disables it.
        loopingSfxSource.GetComponent<AudioSource>().enabled = shouldDisable;
    }

    public void StopBGM()
    {
        musicSource.GetComponent<AudioSource>().Stop();
    }

    public void StopPowerupLoopSFX()
    {
        powerupLoopSfxSource.GetComponent<AudioSource>().Stop();
    }

    public void EnDisableBGM(bool shouldEnable)
    {
        if(shouldEnable == true)
        {
            // Plays whatever clip PlayMusic last assigned.
            musicSource.GetComponent<AudioSource>().Play();
        }
        else
        {
            musicSource.GetComponent<AudioSource>().Stop();
        }

        this.shouldPlayBGM = shouldEnable;
    }

    public void EnDisableSFX(bool shouldEnable)
    {
        this.shouldPlaySFX = shouldEnable;
        // Only the two looping sources are stopped; one-shot effects already playing run to their
        // end.
        if(shouldEnable == false)
        {
            loopingSfxSource.GetComponent<AudioSource>().Stop();
            powerupLoopSfxSource.GetComponent<AudioSource>().Stop();
        }
    }

    public void ChangeSFXVolume(float newValue)
    {
        DataHolder.Instance.SetSFXVolume(newValue);
        // Each source gets the value DataHolder holds after these calls, not newValue directly.
        DataHolder.Instance.SetSFXVolume(DataHolder.Instance.sfxVolume);
        this.sfxSource.volume = DataHolder.Instance.sfxVolume;
        this.loopingSfxSource.volume = DataHolder.Instance.sfxVolume;
        this.powerupLoopSfxSource.volume = DataHolder.Instance.sfxVolume;
        this.uiSfxSource2.volume = DataHolder.Instance.sfxVolume;
        this.deathSfxSource.volume = DataHolder.Instance.sfxVolume;

        // voiceOverSource is not updated here, so voice-over volume does not follow this setting.
        foreach (AudioSource aus in basicSources)
        {
            aus.volume = DataHolder.Instance.sfxVolume;
        }

    }

    public void ChangeBGMVolume(float newValue)
    {
        DataHolder.Instance.SetBGMVolume(newValue);
        DataHolder.Instance.SetBGMVolume(DataHolder.Instance.bgmVolume);
        // Only musicSource follows the BGM volume.
        this.musicSource.volume = DataHolder.Instance.bgmVolume;
    }
}
