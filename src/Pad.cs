/*
 * One falling pad, placed each frame at topOffset plus its time-to-perfect times the pad speed:
 * 0.5 s at speed 5 sits 2.5 units higher.
 */
using System;
using UnityEngine;

public class Pad : MonoBehaviour
{
	public TileData tile;
	public bool highlighted;

	public Action<Pad> onPress;

	public float TimeToPerfect {
		get { return tile.time + LevelController.Instance.MusicDelay - LevelController.Instance.LevelTime; }
	}

	void Update()
	{
		transform.localPosition = Vector3.up * (PerfectArea.Instance.topOffset + TimeToPerfect * PadsManager.Instance.padSpeed);
	}

	public void Press()
	{
		if (onPress != null) {
			onPress(this);
		}
	}
}
