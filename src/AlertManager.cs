/*
 * Keeps one persistent modal alert across scenes. Callers chain SetTitle, SetMessage and the
 * button setters to stage an alert. Show then copies the staged texts into the labels, moves the
 * staged actions into the shown ones and clears the staging, so the next chain starts empty.
 * Pressing either button hides the alert and then runs that button's shown action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AlertManager : MonoBehaviour
{
	public static AlertManager Instance;

	public GameObject alert;
	public Text titleLabel;
	public Text messageLabel;
	public Button falseButton;
	public Button trueButton;
	public Text falseLabel;
	public Text trueLabel;
	public GameObject interstitialPrefab;

	string title;
	string message;
	string falseText;
	string trueText;
	Action falseAction;
	Action trueAction;
	Action shownFalseAction;
	Action shownTrueAction;

	void Awake()
	{
		if (Instance != null) {
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
		// The listeners read the shown actions at press time, not when they are added, so each
		// press runs whatever the last Show installed.
		falseButton.onClick.AddListener(() => Close(shownFalseAction));
		trueButton.onClick.AddListener(() => Close(shownTrueAction));
		alert.SetActive(false);
	}

	public AlertManager SetTitle(string title)
	{
		this.title = title;
		return this;
	}

	public AlertManager SetMessage(string message)
	{
		this.message = message;
		return this;
	}

	public AlertManager SetButtonFalse(string text, Action action = null)
	{
		falseText = text;
		falseAction = action;
		return this;
	}

	public AlertManager SetButtonTrue(string text, Action action)
	{
		trueText = text;
		trueAction = action;
		return this;
	}

	public void Show()
	{
		titleLabel.text = title;
		messageLabel.text = message;
		falseLabel.text = falseText;
		trueLabel.text = trueText;
		// A button whose text was not set stays hidden, so Show(id, onClose) displays only the
		// false button.
		falseButton.gameObject.SetActive(falseText != null);
		trueButton.gameObject.SetActive(trueText != null);
		shownFalseAction = falseAction;
		shownTrueAction = trueAction;
		alert.SetActive(true);

		title = message = falseText = trueText = null;
		falseAction = trueAction = null;
	}

	public void Show(string id, Action onClose)
	{
		SetTitle(LanguageManager.GetTranslatedText("alert_" + id + "_title"))
			.SetMessage(LanguageManager.GetTranslatedText("alert_" + id + "_message"))
			.SetButtonFalse(LanguageManager.GetTranslatedText("app_generic_close"), onClose)
			.Show();
	}

	public InterstitialController ShowInterstitial()
	{
		GameObject instance = Instantiate(interstitialPrefab);
		return instance.GetComponent<InterstitialController>();
	}

	void Close(Action action)
	{
		alert.SetActive(false);
		if (action != null) {
			action();
		}
	}
}
