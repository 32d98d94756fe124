/*
 * Removes its GameObject in non-development builds, so it stays only in the editor and development
 * builds.
 */
using UnityEngine;

public class DestroyIfRelease : MonoBehaviour {
	void Awake () {
        if (!Debug.isDebugBuild) {
            Destroy(gameObject);
        }
	}
}
