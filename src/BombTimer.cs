using UnityEngine;

/// <summary>
/// Shows on a bomb the ticks left before the bombs explode.
/// </summary>
public class BombTimer : MonoBehaviour
{
    public TextMesh timerText;

    public void ResetTimer()
    {
        UpdateView(6);
    }

    public void UpdateView(int ticksLeft)
    {
        timerText.text = ticksLeft.ToString();
    }
}
