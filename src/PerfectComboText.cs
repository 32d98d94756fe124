/*
 * Shows the score multiplier: x2 and visible while the special is active, otherwise x1 and hidden.
 * Both updates treat a missing SpecialManager as inactive. Awake runs both once, and later changes
 * need explicit calls.
 */
using UnityEngine;
using TMPro;

public class PerfectComboText : MonoBehaviour
{
	public static PerfectComboText Instance;

	public TextMeshProUGUI multiplierText;

	void Awake()
	{
		Instance = this;
		UpdateMultiplierText();
		UpdateVisibility();
	}

	public void UpdateMultiplierText()
	{
		bool special = SpecialManager.Instance != null && SpecialManager.Instance.isSpecialActivated;
		multiplierText.text = "x" + (special ? 2 : 1);
	}

	public void UpdateVisibility()
	{
		bool special = SpecialManager.Instance != null && SpecialManager.Instance.isSpecialActivated;
		multiplierText.gameObject.SetActive(special);
	}
}
