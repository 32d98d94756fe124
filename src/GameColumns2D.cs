/*
 * Spreads the children evenly across a width capped at four reference pads. It can reserve empty
 * margin slots and stretch each child horizontally to the slot width.
 */
using UnityEngine;

public class GameColumns2D : MonoBehaviour {
	public bool leftMargin = false;
	public bool rightMargin = false;
	public bool centerChild = false;
	public bool updateScale = false;
	private float childDistance;

	public float ChildDistance {
		get { return childDistance; }
	}

	// Use this for initialization
	void Start () {
		UpdateChildren();
	}
	
	[ContextMenu("Update Children")]
	private void UpdateChildren() {
		var viewport = CameraController.Instance.Rect;
		var width = Mathf.Min(viewport.width, PadsManager.Instance.referencePadSize * 4);
		var startPosition = Vector2.left * width * 0.5f;

		int channels = transform.childCount;
		int margins;

		if (rightMargin && leftMargin) {
			margins = 2;
		} else if (leftMargin || rightMargin) {
			margins = 1;
		} else {
			margins = 0;
		}

		// Example: four children with both margins and a width of 8 give six slots, so the spacing
		// is 8/5 = 1.6. Max keeps zero or one slot from dividing by zero or less.
		int totalSlots = channels + margins;
	    var prefWidth = width / Mathf.Max(totalSlots - 1, 1);
	    var newScaleX = prefWidth / PadsManager.Instance.referencePadSize;

	    childDistance = prefWidth;

		// Shifting by half a slot puts the children at slot centres instead of slot edges.
		if (centerChild) {
			startPosition += Vector2.right * prefWidth * 0.5f;
		}

		if (leftMargin) {
			startPosition += Vector2.right * prefWidth;
		}

		for (int i = 0; i < transform.childCount; i ++) {
            var child = transform.GetChild(i);
            child.localPosition = startPosition + Vector2.right * i * prefWidth;
			if (updateScale) {
				child.localScale = new Vector3(newScaleX, 1, 1);
			}
        }
	}
}
