// Stand-in for 2D Toolkit's sliced sprite: keeps its tint; nothing is rendered.
using UnityEngine;

public class tk2dSlicedSprite : MonoBehaviour
{
    public Color color = Color.white;
}
