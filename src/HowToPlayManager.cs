/*
 * Hides every help window on Start. When a level begins, OnLevelStart opens the first window whose
 * levelNumber equals the saved selectedLevel. It then freezes time and sets the game state to
 * HintNewBlock until that window's close button restores Playing and timeScale 1.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Shows the how-to-play window that belongs to the selected level
/// </summary>
public class HowToPlayManager : Singleton<HowToPlayManager>
{
    public HowToPlayWindow[] howToPlayWindows;

    private bool[] levelShowing;
    void Start()
    {
        HideAllWindow();
    }
 
    public void OnLevelStart()
    {
        int level = PlayerPrefsX.GetInt("selectedLevel", 0);
        for (int i = 0; i < howToPlayWindows.Length; i++)
        {
            if (howToPlayWindows[i].levelNumber == level )
            {
                GameplayManager.Instance.gameState = GameState.HintNewBlock;
                Time.timeScale = 0;
                howToPlayWindows[i].window.SetActive(true);
                // Clearing first stops repeated level starts from stacking handlers on the same
                // button.
                howToPlayWindows[i].closeWindowButton.onClick.RemoveAllListeners();
                howToPlayWindows[i].closeWindowButton.onClick.AddListener(() =>
                {
                    Time.timeScale = 1;
                    GameplayManager.Instance.gameState = GameState.Playing;
                    howToPlayWindows[i].window.SetActive(false);
                    SoundManager.Instance.PlayClickMenuSound();
                });
                // Break keeps i at the matched index, which the close handler reads when it is
                // clicked.
                break;
            }
        }
    }

    public void HideAllWindow()
    {
        for (int i = 0; i < howToPlayWindows.Length; i++)
        {
            howToPlayWindows[i].window.SetActive(false);
        }
    }
}
