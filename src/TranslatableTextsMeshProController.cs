using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TranslatableTextsMeshProController : MonoBehaviour
{
    public TranslatableTextMeshPro[] TranslatableTextsMeshPro;

    void Start()
    {
        if (!LanguageManager.Instance)
            return;

        foreach (var translatableTextMesh in TranslatableTextsMeshPro)
        {
            translatableTextMesh.TextMesh.text = LanguageManager.GetTranslatedText(translatableTextMesh.TranslationKey);
        }
    }

    void Update() { }
}

[System.Serializable]
/// <summary>
/// Contains the Text Mesh Pro reference (NOT MESH GAMEOBJECT) and the Translation key
/// </summary>
public class TranslatableTextMeshPro
{
    public TextMeshProUGUI TextMesh;
    public string TranslationKey;
}
