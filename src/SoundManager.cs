/*
 * Plays every sound effect through one shared AudioSource, created in Awake with no clip, so each
 * call is a one-shot and calls may overlap. UpdateSoundStats applies the soundOn preference as the
 * global AudioListener volume and updates the toggle sprites. NewAudioSource is a static helper,
 * also used by the music manager, that builds a configured AudioSource on a new child object.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundManager : SingletonPrefab<SoundManager>
{
    public AudioClip showHelpDialog;
    public AudioClip click;
    public AudioClip[] clickBlock;
    public AudioClip clickUnmovedBlock;
    public AudioClip pairRemoveClip;

    public AudioClip finishAudio;
    public AudioClip loseAudio;
    public AudioClip diffuseKitAudio;
    public AudioClip explosionAudio;
    public AudioClip unfreezeAudio;
    public AudioClip tourchFireAudio;
    public AudioClip clock_1;
    public AudioClip clock_2;

    private AudioSource m_audioSourceMain;

    public ToggleSprites[] toggleSpriteses;

    /// <summary>
    /// Play click when block is removed
    /// </summary>
    public void PlayRemovedBlock()
    {
        m_audioSourceMain.PlayOneShot(pairRemoveClip);
    }

    /// <summary>
    /// Play click on menu sound
    /// </summary>
    public void PlayClickMenuSound()
    {
        m_audioSourceMain.PlayOneShot(click);
    }

    /// <summary>
    /// Play block click sound, on block
    /// </summary>
    public void PlayClickBlockSound()
    {
        // Random.Range with int bounds excludes the upper bound, so every clickBlock index can be
        // picked.
        int randomIndex = UnityEngine.Random.Range(0, clickBlock.Length);
        m_audioSourceMain.PlayOneShot(clickBlock[randomIndex]);
    }

    /// <summary>
    /// Play unmoved clik sound
    /// </summary>
    public void PlayUnmovedClickSound()
    {
        m_audioSourceMain.PlayOneShot(clickUnmovedBlock);
    }

    /// <summary>
    /// Finish game or unlock new stage sound
    /// </summary>
    public void PlayFinishSound()
    {
        m_audioSourceMain.PlayOneShot(finishAudio);
    }

    public void PlayLoseSound()
    {
        m_audioSourceMain.PlayOneShot(loseAudio);
    }

    public void PlayHowToPlaySound()
    {
        m_audioSourceMain.PlayOneShot(showHelpDialog);
    }

    public void PlayDiffuseKitUseSound()
    {
        m_audioSourceMain.PlayOneShot(diffuseKitAudio);
    }

    public void PlayExplosionSound()
    {
        m_audioSourceMain.PlayOneShot(explosionAudio);
    }

    public void PlayUnfreezeSound()
    {
        m_audioSourceMain.PlayOneShot(unfreezeAudio);
    }

    public void PlayTourchFireSound()
    {
        m_audioSourceMain.PlayOneShot(tourchFireAudio);
    }

    public void PlayClock_1Sound()
    {
        m_audioSourceMain.PlayOneShot(clock_1, 0.7f);
    }

    public void PlayClock_2Sound()
    {
        m_audioSourceMain.PlayOneShot(clock_2, 0.7f);
    }

    protected override void Awake()
    {
        base.Awake();

        // Awake must run before any Play call, since the shared source is null until this line.
        m_audioSourceMain = NewAudioSource(this.gameObject, "Sound", 500, 500, 1, null, false, false, false, false);
        m_audioSourceMain.enabled = true;
    }


    public void UpdateSoundStats()
    {
        bool isUseToggle = PlayerPrefsX.GetBool("soundOn", true);
        // This mutes all audio except sources with ignoreListenerVolume set, such as the music
        // source.
        AudioListener.volume = isUseToggle  ? 1 : 0;
        //Change sound toggles
        for (int i = 0; i < toggleSpriteses.Length; i++)
        {
            toggleSpriteses[i].Toggle(isUseToggle);
        }
    }

    public static AudioSource NewAudioSource(GameObject go, string audioName, float minDistance, float maxDistance, float volume, AudioClip audioClip, bool loop, bool playNow, bool playOnAwake, bool destroyAfterFinished)
    {
        GameObject audio = new GameObject(audioName);
        audio.transform.position = go.transform.position;
        audio.transform.rotation = go.transform.rotation;
        audio.transform.parent = go.transform;
        AudioSource source = audio.AddComponent<AudioSource>();
        source.minDistance = minDistance;
        source.maxDistance = maxDistance;
        source.volume = volume;
        source.clip = audioClip;
        source.loop = loop;
        source.playOnAwake = playOnAwake;
        // A spatialBlend of 0 makes the source fully 2D, so its position and min/max distance do
        // not change its loudness.
        source.spatialBlend = 0.0f;

        if (playNow)
        {
            source.Play();
        }

        // With a clip, the object is destroyed once the clip's length has passed; without one, it
        // is destroyed at once.
        if (destroyAfterFinished)
        {
            if (audioClip)
                Destroy(audio, audioClip.length);
            else
                Destroy(audio);
        }

        // The child moves under an All Audio Sources child when one exists; otherwise it stays
        // under go with its local values kept.
        if (go.transform.FindChild("All Audio Sources"))
        {
            audio.transform.SetParent(go.transform.FindChild("All Audio Sources"));
        }

        else
        {
            audio.transform.SetParent(go.transform, false);
        }
        return source;
    }
}
