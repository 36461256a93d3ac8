using UnityEngine;

/// <summary>
/// An instance that registers itself when it wakes; subclasses that override Awake call
/// base.Awake() first.
/// </summary>
public class SingletonPrefab<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        Instance = this as T;
    }
}
