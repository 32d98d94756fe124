/*
 * Looks up a translated string by key, optionally changes its case, fills its placeholders from
 * arguments, and writes the result into a Text or TextMeshProUGUI on the same object. UpdateText
 * runs once at Start and can be called again to refresh the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranslateText : MonoBehaviour
{
    public string TranslationKey;
    public Transformation TextTransformation;
    public string[] arguments = new string[] {};

    public enum Transformation
    {
        Normal,
        UpperCase,
        LowerCase
    }

    void Start()
    {
        UpdateText();
    }
    public void UpdateText()
    {
        // Without a LanguageManager instance, the displayed text is left unchanged.
        if (!LanguageManager.Instance)
            return;

        string TargetValue = LanguageManager.GetTranslatedText(TranslationKey);
        switch (TextTransformation)
        {
            case Transformation.LowerCase:
                TargetValue = TargetValue.ToLower();
                break;
            case Transformation.UpperCase:
                TargetValue = TargetValue.ToUpper();
                break;
        }

        // Placeholders such as {0} take the arguments in order, and an index beyond the array
        // makes string.Format throw.
        string TargetString = string.Format(TargetValue, arguments);

        ApplyText(TargetString);
    }

    void ApplyText(string text)
    {
        Text uiText = GetComponent<Text>();
        if (uiText != null)
        {
            uiText.text = text;
            return;
        }

        TMPro.TextMeshProUGUI textMesh = GetComponent<TMPro.TextMeshProUGUI>();
        if (textMesh != null)
        {
            textMesh.text = text;
            return;
        }

        Debug.LogError("Could not apply Translate Text because neither Text nor TextMeshProUGUI components were found.", gameObject);
    }
}
