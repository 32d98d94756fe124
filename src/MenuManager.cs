/*
 * Holds button handlers for menu scenes. Most play the click sound and push a named scene onto
 * SceneNavigation's stack, while the game and tutorial entries go through Initiate's transitions.
 * Start caches the LoadingController found by name and sets frame pacing.
 */
using UnityEngine;
using System.Collections;

public class MenuManager : MonoBehaviour
{
	LoadingController lc;

	#region public
	public MenuManager ()
	{
	}

	public void Start ()
	{
		if (GameObject.Find ("LoadingController") != null) {
			lc = GameObject.Find ("LoadingController").GetComponent<LoadingController> ();
		}
		// Unity ignores targetFrameRate while vSyncCount is nonzero, so vsync is turned off to
		// keep the 60 fps cap.
		Application.targetFrameRate = 60;
		QualitySettings.vSyncCount = 0;
	}
    
	#endregion


	public void ChangeSceneTo (string scene)
	{
		AudioManager.Instance.PlayEffect (AudioManager.BUTTON_CLICK);
		// Uses Show rather than Push, unlike the other handlers here.
		SceneNavigation.Show (scene);
	}

	public void PushScene (string scene)
	{
		SceneNavigation.Push (scene);
	}

	public void PopScene ()
	{
		AudioManager.Instance.PlayEffect (AudioManager.BUTTON_CLICK);
		SceneNavigation.Pop();
	}

    // menu principal
    public void KitsAction ()
	{
		AudioManager.Instance.PlayEffect (AudioManager.BUTTON_CLICK);
		SceneNavigation.Push ("Kits");
	}

	public void PlayAction ()
	{
		AudioManager.Instance.PlayEffect (AudioManager.BUTTON_CLICK);
		// Pushes the same "Kits" scene as KitsAction.
		SceneNavigation.Push ("Kits");
	}

	public void SettingsAction ()
	{
		AudioManager.Instance.PlayEffect (AudioManager.BUTTON_CLICK);
        SceneNavigation.Push("Settings");
	}

	public void AchievementsAction ()
	{
		AudioManager.Instance.PlayEffect (AudioManager.BUTTON_CLICK);
        SceneNavigation.Push("Achievements");
	}

	public void PurchaseAction ()
	{
		AudioManager.Instance.PlayEffect (AudioManager.BUTTON_CLICK);
        SceneNavigation.Push("RemoveAds");
	}

	public void MenuAction()
	{
		AudioManager.Instance.PlayEffect (AudioManager.BUTTON_CLICK);
        SceneNavigation.Push("Menu");
	}

	// Music Selection
	public void GameAction ()
	{
		AudioManager.Instance.PlayEffect (AudioManager.BUTTON_CLICK);
		Initiate.TilesTransition("game");
	}

	public void TutorialAction()
	{
		// TutorialAction and GameFadeAction play no click sound.
		Initiate.TilesTransition("Tutorial");
	}

	public void GameFadeAction ()
	{
		Initiate.Fade("game");
	}

	public void RemoveAdsAction ()
	{
		AudioManager.Instance.PlayEffect (AudioManager.BUTTON_CLICK);
        SceneNavigation.Push("RemoveAds");
	}

	private IEnumerator LoadSceneCoroutine (string scene, bool showLoading = false)
	{
		// The overlay appears only if requested, a LoadingController was found in Start and it is
		// not already loading.
		if (lc != null && !lc.IsLoading && showLoading) {
			lc.Show ();
		}
		Initiate.Fade(scene);
		yield return null;
	}
}
