/*
 * Ties a Toggle to the soundOn preference and plays a click on each change. The click handler is
 * added after the stored value is restored, so startup plays no click.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundUpdater : MonoBehaviour {

    private Toggle _toggle;

    // Use this for initialization
    void Start () {
        _toggle = GetComponent<Toggle>();
        _toggle.onValueChanged.AddListener(ToggleSound);
        _toggle.isOn = PlayerPrefsX.GetBool("soundOn", true);

        _toggle.onValueChanged.AddListener((isOn) =>
        {
            SoundManager.Instance.PlayClickMenuSound();
        });
    }

    void ToggleSound(bool isOn)
    {
        PlayerPrefsX.SetBool("soundOn", isOn);
        SoundManager.Instance.UpdateSoundStats();
    }
}
