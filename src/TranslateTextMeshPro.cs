/*
 * Sets the required TextMeshProUGUI on this object to the translation of TranslationKey once at
 * Start, and does nothing if LanguageManager is absent.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TranslateTextMeshPro : MonoBehaviour
{
    public string TranslationKey;

    void Start()
    {
        TextMeshProUGUI textMesh = GetComponent<TextMeshProUGUI>();
        if (!LanguageManager.Instance || !textMesh)
            return;

        textMesh.text = LanguageManager.GetTranslatedText(TranslationKey);
    }
}
