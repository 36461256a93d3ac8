using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Blows up the bombs that ran out of time, then the level is lost.
/// </summary>
public class ExplosionManager : Singleton<ExplosionManager>
{
    public GameObject explosionPrefab;
    public float explosionTime = 1f;

    public IEnumerator Explode(List<Vector3> positions)
    {
        foreach (Vector3 position in positions)
        {
            GameObject explosion = Instantiate(explosionPrefab, position, Quaternion.identity);
            Destroy(explosion, explosionTime);
        }
        SoundManager.Instance.PlayExplosionSound();
        yield return new WaitForSeconds(explosionTime);
        GameplayManager.Instance.OpenLosePanel();
    }
}
