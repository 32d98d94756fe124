/*
 * Persistent singleton carrying the chosen kit and the count of kit starts across scenes.
 */
using UnityEngine;

public class MainManager : MonoBehaviour
{
	public static MainManager Instance;

	public Kit CurrentKit;
	public int KitStartCount;

	void Awake()
	{
		if (Instance != null) {
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}
}
