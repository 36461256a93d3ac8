/*
 * Fills one level-select button. It picks a random block sprite and shows the locked or unlocked
 * look. For unlocked levels it wires the click to store the level index and open the in-game
 * panel. It also lights the earned stars and writes the one-based level number into every label.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LevelItemPrefab : MonoBehaviour {

    public Sprite[] blockSprites;

    public GameObject lockedPart;
    public GameObject unlockedPart;

    public Text[] numberLevelTexts;

    public Image randomImage;
    public Color colorRandomImageActive;
    public Color colorRandomImageNotActive;

    public Image [] stars;
    public Color colorStarActive;
    public Color colorStarNotActive;

    public void UpdateInfo(int indexLevel)
    {
        int randomIndex = UnityEngine.Random.Range(0, blockSprites.Length);
        randomImage.sprite = blockSprites[randomIndex];

        // Old handlers are cleared so a reused item never keeps another level's click; a locked
        // item ends with no handler at all.
        GetComponent<Button>().onClick.RemoveAllListeners();

        if (LevelManager.Instance.IsUnlockedLevel(indexLevel))
        {
            lockedPart.SetActive(false);
            unlockedPart.SetActive(true);
            randomImage.color = colorRandomImageActive;

            GetComponent<Button>().onClick.AddListener(() => {
                PlayerPrefsX.SetInt("selectedLevel", indexLevel);
                SoundManager.Instance.PlayClickMenuSound();
                GameplayManager.Instance.OpenInGamePanel();
            });
        }

        else
        {
            randomImage.color = colorRandomImageNotActive;
            lockedPart.SetActive(true);
            unlockedPart.SetActive(false);
        }

        int countStar = LevelManager.Instance.GetCountStars(indexLevel); 
        for (int i = 0; i < stars.Length; i++)
        {
            // Stars fill from the left: with countStar 2, stars[0] and stars[1] are active and the
            // rest are inactive.
            if (i + 1 <= countStar)
            {
                stars[i].color = colorStarActive;
            }

            else
            {
                stars[i].color = colorStarNotActive;
            }
        }

        for (int i = 0; i < numberLevelTexts.Length; i++)
        {
            // indexLevel is zero-based, so index 0 is shown as 1.
            numberLevelTexts[i].text = (indexLevel + 1).ToString();
        }
    }


}
