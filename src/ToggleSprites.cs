/*
 * Swaps an Image's sprite to match a boolean state and pushes that same state onto the Toggle on
 * this object.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleSprites : MonoBehaviour
{
    public Image changeImage;
    public Sprite inactiveSprite;
    public Sprite activeSrpite;

    private Toggle _toggle;

    private void Awake()
    {
        _toggle = GetComponent<Toggle>();
    }

    public void Toggle(bool isOn)
    {
        changeImage.sprite = isOn ? activeSrpite : inactiveSprite;

        // Covers calls made before Awake has cached the Toggle.
        if (_toggle == null)
        {
            _toggle = GetComponent<Toggle>();
        }

        _toggle.isOn = isOn;
    }
}
