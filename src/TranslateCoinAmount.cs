/*
 * Labels its own Text with Amount followed by the translated coins word; an Amount of 150 gives
 * "150 " plus that text.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranslateCoinAmount : MonoBehaviour
{
    public float Amount;

    void Start()
    {
        UpdateText();
    }

    void UpdateText()
    {
        Text targetText = GetComponent<Text>();
        targetText.text = string.Format("{0} {1}", Amount, LanguageManager.GetTranslatedText("app_generic_coins"));
    }
}
