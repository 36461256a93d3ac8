/*
 * Keeps per-level progress in PlayerPrefsX under keys built from the level index, unlockLevel_N
 * and starInfoOnLevel_N, and reads the selectedLevel stored by level buttons. Start unlocks every
 * level when Godmode.AmIGod() is true.
 */
using UnityEngine;
using CyneVik.Utils;

public class LevelManager : Singleton<LevelManager>
{

    void Start()
    {
        if (Godmode.AmIGod())
        {
            for (int i = 0; i < Levels.Instance.levels.Count; i++)
            {
                UnlockLevel(i);
            }
        }
    }

    public int GetCountUniqPair()
    {
        int level = PlayerPrefsX.GetInt("selectedLevel");
        // Values outside 0..30 are clamped; for example, 45 becomes 30.
        return Mathf.Clamp(Levels.Instance.levels[level].countUniqBlockPair, 0, 30);
    }

    public void UnlockLevel(int numberSelectedLevel)
    {
        PlayerPrefsX.SetBool("unlockLevel_" + numberSelectedLevel, true);
    }

    public bool IsUnlockedLevel(int numberSelectedLevel)
    {
        // Level 0 is written as unlocked on every check, so the first level is never locked.
        if (numberSelectedLevel == 0) UnlockLevel(numberSelectedLevel);
        return PlayerPrefsX.GetBool("unlockLevel_" + numberSelectedLevel, false);
    }

    public void UnlockNextLevel(bool setNextLvlVars = false)
    {
        int level = PlayerPrefsX.GetInt("selectedLevel");
        // Clamping to the last index makes the final level unlock itself again; with 10 levels and
        // selectedLevel 9, level 9 is unlocked.
        level = Mathf.Clamp(level+1, 0, (Levels.Instance.levels.Count-1));
        UnlockLevel(level);
        if(setNextLvlVars){
            PlayerPrefsX.SetInt("selectedLevel", level);
        }
    }

    public int GetCountStars(int indexLevel)
    {
        return PlayerPrefsX.GetInt("starInfoOnLevel_" + indexLevel, 0);
    }

    public void SetCountStars(int indexLevel, int countStars)
    {
        PlayerPrefsX.SetInt("starInfoOnLevel_" + indexLevel, countStars);
    }

}
