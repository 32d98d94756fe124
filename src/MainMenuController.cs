/*
 * Hides the remove-ads buttons at start when IAPManager reports a subscription.
 */
using UnityEngine;

public class MainMenuController : MonoBehaviour
{
	public GameObject[] removeAdsButtons;

	void Start()
	{
		if (IAPManager.Instance.IsSubscribed) {
			HiddeButtonsMenu();
		}
	}

	public void HiddeButtonsMenu()
	{
		foreach (var button in removeAdsButtons) {
			button.SetActive(false);
		}
	}
}
