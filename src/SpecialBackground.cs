/*
 * Shows or hides its GameObject at once, and Show runs the completion callback right after
 * activating it.
 */
using UnityEngine;
using DG.Tweening;

public class SpecialBackground : MonoBehaviour
{
	public void Show(TweenCallback completion)
	{
		gameObject.SetActive(true);
		if (completion != null) {
			completion();
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
