/*
 * Ties a Toggle to the musicOn preference and plays a click on each change; without a Toggle it
 * does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
public class MusicUpdater : MonoBehaviour
{

    private Toggle toggle;
    private bool isPlaySoundClickOnStart;

    void Start()
    {
        toggle = GetComponent<Toggle>();
        if(toggle == null) return;
        toggle.onValueChanged.AddListener(ToggleSound);
        // The save handler is attached before this sync and the click handler after, so restoring
        // the stored value makes no click.
        toggle.isOn = PlayerPrefsX.GetBool("musicOn", true);
        toggle.onValueChanged.AddListener((isOn) =>
        {
            SoundManager.Instance.PlayClickMenuSound();
        });
       
    }

    void ToggleSound(bool isOn)
    {
        PlayerPrefsX.SetBool("musicOn", isOn);
        MusicManager.Instance.UpdateMusicStatus();
    }
}
