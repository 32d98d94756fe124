/*
 * Enables the listed LayoutGroups for a single frame so they arrange their children once, then
 * disables them until UpdateLayouts runs again. Every array entry must be assigned, since a null
 * entry throws.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExecuteLayoutsOnce : MonoBehaviour {
	public LayoutGroup[] layouts = new LayoutGroup[1];
	
	void Start() {
		UpdateLayouts();
	}

	public void UpdateLayouts() {
		StartCoroutine(UpdateForOneFrame());
	}

	private void SetLayoutsEnabled(bool enabled) {
		foreach (var layout in layouts) {
			layout.enabled = enabled;
		}
	}

	private IEnumerator UpdateForOneFrame() {
		SetLayoutsEnabled(true);
		yield return new WaitForEndOfFrame();
		SetLayoutsEnabled(false);
	}
}
