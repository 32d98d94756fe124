/*
 * Scrubs a paused animation clip by the scroll view's vertical content offset, so scrolling, not
 * time, sets the menu's pose.
 */
using UnityEngine;

public class MenuAnimationController : MonoBehaviour
{
	public UnityEngine.UI.ScrollRect scrollView;
	public float scrollpos = 0f;
	public bool PauseAnimation = false;

	Animation anim;

	void Start()
	{
		if (scrollView != null || PauseAnimation) {
			anim = GetComponent<Animation>();
			anim.Play("MenuQuandoScrolla");
			anim["MenuQuandoScrolla"].speed = 0;
		}
	}
		
	void Update ()
	{
		if (scrollView == null) {
			return;
		}
		float absScrollY = Mathf.Clamp(scrollView.content.anchoredPosition.y, 0, 220);
		// An offset of 90 gives clip time 0.5, and the 220 clamp caps the time near 1.22.
		scrollpos = absScrollY/180;
		anim["MenuQuandoScrolla"].time = scrollpos;
	}
}
