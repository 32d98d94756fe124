/*
 * Persistent singleton. AddCoins adds to the PlayerPrefs "coins" total, a missing key counting as
 * 0, and saves at once.
 */
using UnityEngine;

public class CoinsController : MonoBehaviour
{
	public static CoinsController Instance;

	void Awake()
	{
		if (Instance != null) {
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void AddCoins(int amount)
	{
		PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + amount);
		PlayerPrefs.Save();
	}
}
