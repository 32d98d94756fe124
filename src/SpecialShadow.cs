/*
 * Shown and hidden by toggling its GameObject; Instance is the latest awakened one.
 */
using UnityEngine;

public class SpecialShadow : MonoBehaviour
{
	public static SpecialShadow Instance;

	void Awake()
	{
		Instance = this;
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
