/*
 * Plays the main music on its own looping audio source, created in Awake. It keeps that source's
 * volume and the linked toggle sprites in step with the musicOn preference. FadeIn and FadeOut
 * start a coroutine that lerps the volume between silence and the preferred level.
 */
using UnityEngine;
using System.Collections;
using CyneVik.GameConstructor;

public class MusicManager : SingletonPrefab<MusicManager>
{
    enum Fade { In, Out };

    private AudioSource m_audioSourceMain;

    private AudioSource currentAudoSourceMusic;

    public ToggleSprites [] toggleSpriteses;

    protected override void Awake()
    {
        base.Awake();

        // Creates a child source named Music, looping, with the main clip from GameConstructor,
        // and starts it at once.
        m_audioSourceMain = SoundManager.NewAudioSource(this.gameObject, "Music", 500, 500, 1, GameConstructor.Instance.musicMain, true, true, true, false);
        m_audioSourceMain.enabled = true;
        SeMainMusic();
    }

    public void UpdateMusicStatus()
    {
        // Ignoring listener volume keeps the music audible when the sound toggle sets
        // AudioListener.volume to 0.
        currentAudoSourceMusic.ignoreListenerVolume = true;
        currentAudoSourceMusic.volume = GetVolumeMusic();
        bool isUseToggle = PlayerPrefsX.GetBool("musicOn", true);
        for (int i = 0; i < toggleSpriteses.Length; i++)
        {
            toggleSpriteses[i].Toggle(isUseToggle);
        }
    }

    private float GetVolumeMusic()
    {

     return PlayerPrefsX.GetBool("musicOn", true) ? 1 : 0;
    }

    public void SeMainMusic()
    {
        currentAudoSourceMusic = m_audioSourceMain;
        currentAudoSourceMusic.enabled = true;
        UpdateMusicStatus();
    }

    public void FadeIn(){
        // Fades in only from silence and only while music is enabled.
        if(currentAudoSourceMusic.volume <= 0 && PlayerPrefsX.GetBool("musicOn", true)){
            StartCoroutine(FadeAudio(1.0f, Fade.In));
        }
    }

    public void FadeOut(){
        if(currentAudoSourceMusic.volume >= 1f && !PlayerPrefsX.GetBool("musicOn", true)){
            StartCoroutine(FadeAudio(1.0f, Fade.Out));
        }
    }

    private IEnumerator FadeAudio(float time, Fade fadeType)
    {
        float start = fadeType == Fade.In ? 0f : currentAudoSourceMusic.volume;
        float end = fadeType == Fade.In ? GetVolumeMusic() : 0f;
        float i = 0.0f;
        float step = 1.0f / time;
        while (i <= 1.0f)
        { 
            // Progress grows by deltaTime divided by time, so with time 1 and steps of 0.02 s it
            // reaches 1 after about 50 steps; Mathf.Lerp clamps any overshoot to the end value.
            i += step * Time.deltaTime;
            currentAudoSourceMusic.volume = Mathf.Lerp(start, end, i);
            yield return new WaitForSeconds(step * Time.deltaTime);
        }
    }
}
