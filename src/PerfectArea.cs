/*
 * Exposes the last awakened instance and the topOffset that pads measure their height from.
 */
using UnityEngine;

public class PerfectArea : MonoBehaviour
{
	public static PerfectArea Instance;

	public float topOffset;

	void Awake()
	{
		Instance = this;
	}
}
