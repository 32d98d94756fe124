/*
 * On Awake, destroys the target's GameObject, or its own when no target is set, and then this
 * component.
 */
using UnityEngine;

public class DestroyOnPlay : MonoBehaviour {
	public Transform target;

	void Awake () {
		Destroy(target == null ? this.gameObject : target.gameObject);
		Destroy(this);
	}
}
