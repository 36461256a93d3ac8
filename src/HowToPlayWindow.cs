using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The how-to-play window shown when a level (counted from 0) starts.
/// </summary>
[System.Serializable]
public class HowToPlayWindow
{
    public int levelNumber;
    public GameObject window;
    public Button closeWindowButton;
}
