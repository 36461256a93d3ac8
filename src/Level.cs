/*
 * Stores one level's settings as a ScriptableObject asset: grid size, random and freeze block
 * counts, time limit, unique pair count, row definitions and three star thresholds.
 */
using UnityEngine;

#pragma warning disable 414
[System.Serializable]
public class Level : ScriptableObject {

    [SerializeField]
    private int sizeX;
    [SerializeField]
    private int sizeY;
    [SerializeField]
    private int countRandomBlock; 
    [SerializeField]
    private int countFreezeBlock;

    public int CountRandomBlock
    {
        get
        {
            return countRandomBlock;
        }

        set
        {
            countRandomBlock = value;
        }
    }

    public int CountFreezeBlock
    {
        get
        {
            return countFreezeBlock;
        }

        set
        {
            countFreezeBlock = value;
        }
    }

    public int SizeX
    {
        get
        {
            return sizeX;
        }

        set
        {
            sizeX = Mathf.Clamp(sizeX, 12, 12);
        }
    }

    public int SizeY
    {
        get
        {
            return sizeY;
        }

        set
        {
            sizeY = Mathf.Clamp(sizeY, 5, 5);
        }
    }

    [Range(1, 400)]
    public int timePerLevel;
    public int countUniqBlockPair;

    public string [] levelDef;

    /// <summary>
    /// Star thresholds in ascending order, which TimerStars compares against its slider value; with
    /// 25/50/80, a slider above 80 keeps all three stars.
    /// </summary>
    public float [] percentByStar = new float[3] {25, 50, 80};

    public override string ToString()
    {
        // A null levelDef joins as empty, giving for example "12 5 " with a trailing space.
        return "" + sizeX + " " + sizeY + " " + string.Join(" ", levelDef ?? new string[0]);
    }
}
#pragma warning restore 414
