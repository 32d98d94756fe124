/*
 * Loads one translation table at startup and serves lookups through a static method. Start picks
 * the first LanguageOption whose Language equals the device's system language, or DefaultLanguage
 * if none matches. It parses that JSON with MiniJSON into CurrentLanguage, which GetTranslatedText
 * reads through the singleton.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class LanguageManager : MonoBehaviour
{
    public static LanguageManager Instance;

    public LanguageOption[] PossibleLanguages;
    public TextAsset DefaultLanguage;

    public Dictionary<string, object> CurrentLanguage = new Dictionary<string, object>();

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        LoadLanguage();
    }

    [ContextMenu("Load Language")]
    public void LoadLanguage()
    {
        CurrentLanguage.Clear();

        string jsonContent = GetCurrentLanguage();
        CurrentLanguage = Json.Deserialize(jsonContent) as Dictionary<string, object>;
    }

    public static string GetTranslatedText(string key, string defaultText = null)
    {
        // defaultText is used only when no instance exists. With an instance, a missing key,
        // including any lookup made before Start has loaded the table, returns the fixed not-found
        // string.
        if (!Instance && !string.IsNullOrEmpty(defaultText))
            return defaultText;
        else if (!Instance && string.IsNullOrEmpty(defaultText))
            return "Translation Manager error!";
        
        return Instance.CurrentLanguage.ContainsKey(key) ?
            Instance.CurrentLanguage[key].ToString() : "Translation key not found!";
    }

    string GetCurrentLanguage()
    {
        foreach (var item in PossibleLanguages)
        {
            if (item.Language == Application.systemLanguage)
                return item.JsonFile.text;
        }

        return DefaultLanguage.text;
    }
}

[System.Serializable]
public class LanguageOption
{
    public SystemLanguage Language;
    public TextAsset JsonFile;
}
