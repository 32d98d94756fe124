/*
 * Persistent loading overlay whose IsLoading flag other code polls. Show sets the text, the cancel
 * button and the cancel action. Hide clears the flag and the action, and every scene load hides
 * the overlay.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingController : MonoBehaviour
{
	public static LoadingController Instance;

	public LoadingCanvasController canvas;

	Action onCancel;

	public bool IsLoading { get; private set; }

	void Awake()
	{
		if (Instance != null) {
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
		SceneManager.sceneLoaded += OnSceneLoaded;
		canvas.gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		if (Instance == this) {
			SceneManager.sceneLoaded -= OnSceneLoaded;
			Instance = null;
		}
	}

	public void Show()
	{
		Show(LanguageManager.GetTranslatedText("app_generic_loading"), false, null);
	}

	public void Show(string text, bool cancellable, Action onCancel)
	{
		this.onCancel = onCancel;
		canvas.text.text = text;
		canvas.cancelButton.SetActive(cancellable);
		canvas.gameObject.SetActive(true);
		IsLoading = true;
	}

	public void Hide()
	{
		canvas.gameObject.SetActive(false);
		IsLoading = false;
		onCancel = null;
	}

	public void Cancel()
	{
		// The action is read before Hide clears it, so Cancel hides the overlay first and then
		// runs what Show was given.
		Action action = onCancel;
		Hide();
		if (action != null) {
			action();
		}
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		Hide();
	}
}
