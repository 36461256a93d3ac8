using UnityEngine;

/// <summary>
/// The anchor of one board cell; a block sits under it.
/// </summary>
public class BlockPoint : MonoBehaviour
{
    public Point point;
}
