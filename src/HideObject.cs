/*
 * Deactivates the assigned object in Awake, so it is hidden from the first frame.
 */
using UnityEngine;

public class HideObject : MonoBehaviour {

    public GameObject objectForHideOnStart;

    void Awake () {
        objectForHideOnStart.SetActive(false);
    }

}
