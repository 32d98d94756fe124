/*
 * Fills each listed Text with the translation of its key once at Start, and skips them all when no
 * LanguageManager exists. The TranslatableText pairs are set up in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranslatableTextsController : MonoBehaviour
{
    public TranslatableText[] TranslatableTexts;

    void Start()
    {
        if (!LanguageManager.Instance)
            return;

        foreach (var translatableText in TranslatableTexts)
        {
            translatableText.Text.text = LanguageManager.GetTranslatedText(translatableText.TranslationKey);
        }
    }
}

[System.Serializable]
/// <summary>
/// Contains the Text reference and the Translation key
/// </summary>
public class TranslatableText
{
    public Text Text;
    public string TranslationKey;
}
