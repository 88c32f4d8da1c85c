/*
 * Keeps one instance that loads a key-to-text table for the active language and translates UI
 * strings through it. The language comes from a saved preference, from the system language or from
 * an explicit argument, with English as the fallback. Each line of the language file is split into
 * key and translation.
 */
using System.Collections.Generic;
using UnityEngine;

public class LanguageLocalization : MonoBehaviour
{
    public static LanguageLocalization Instance;
    [HideInInspector]
    public string PlayerPrefsLanguageTag = "LANGUAGE";
    public LANGUAGES currentLanguage;

    public Dictionary<string, string> langDictionary = new Dictionary<string, string>();
    
    private TextAsset langFile;
    private string[] fileLines;
    private string[] singleLineElements;

    void Awake()
    {
        if (Instance == null)
        {
            //If no instance of this class is assigned, assign this clas to the field.
            Instance = this;
            Initialize();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public string ConvertText(string text)
    {
        // Unknown keys come back unchanged, so untranslated text still shows in its original form.
        if (langDictionary.TryGetValue(text, out string convertedText))
        {
            return convertedText;
        }
        else
        {
            return text;
        }
    }

    public void Initialize()
    {
        // Cleared first, so switching languages leaves no keys from the previous table behind.
        langDictionary.Clear();

        if (PlayerPrefs.HasKey(PlayerPrefsLanguageTag))
        {
            // A saved code other than ENG, TR or ESP falls back to English.
            switch (PlayerPrefs.GetString(PlayerPrefsLanguageTag))
            {
                case "ENG":
                    currentLanguage = LANGUAGES.ENG;
                    langFile = Resources.Load("Languages/ENG") as TextAsset;
                    break;
                case "TR":
                    currentLanguage = LANGUAGES.TR;
                    langFile = Resources.Load("Languages/TR") as TextAsset;
                    break;
                case "ESP":
                    currentLanguage = LANGUAGES.ESP;
                    langFile = Resources.Load("Languages/ESP") as TextAsset;
                    break;
                default:
                    currentLanguage = LANGUAGES.ENG;
                    langFile = Resources.Load("Languages/ENG") as TextAsset;
                    break;
            }
        }
        else
        {
            // Used only when no language was saved; any system language other than English,
            // Turkish or Spanish gets English.
            switch (Application.systemLanguage.ToString())
            {
                case "English":
                    Debug.Log("System Language English");
                    currentLanguage = LANGUAGES.ENG;
                    langFile = Resources.Load("Languages/ENG") as TextAsset;
                    break;
                case "Turkish":
                    currentLanguage = LANGUAGES.TR;
                    Debug.Log("System Language Turkish");
                    langFile = Resources.Load("Languages/TR") as TextAsset;
                    break;
                case "Spanish":
                    currentLanguage = LANGUAGES.ESP;
                    Debug.Log("System Language Espanol");
                    langFile = Resources.Load("Languages/ESP") as TextAsset;
                    break;
                default:
                    currentLanguage = LANGUAGES.ENG;
                    Debug.Log("System Language Default");
                    langFile = Resources.Load("Languages/ENG") as TextAsset;
                    break;
            }
        }

        // Each line is split at every semicolon. Lines with exactly one semicolon, such as
        // "play;oyna", become entries; blank lines and lines with none or several semicolons are
        // skipped.
        fileLines = langFile.text.Split("\n"[0]);
        foreach (var singleLine in fileLines)
        {
            singleLineElements = singleLine.Split(";"[0]);
            if (singleLineElements.Length == 2)
            {
                // Dictionary.Add throws on a repeated key, so the file must not list a key twice.
                langDictionary.Add(singleLineElements[0], singleLineElements[1]);
            }
        }
    }

    /// <summary>
    /// Loads the table for a given language. Like the other overload, it does not save the choice
    /// to preferences.
    /// </summary>
    public void Initialize(LANGUAGES currentLang)
    {
        langDictionary.Clear();

        switch (currentLang)
        {
            case LANGUAGES.ENG:
                currentLanguage = LANGUAGES.ENG;
                Debug.Log("System Language English");
                langFile = Resources.Load("Languages/ENG") as TextAsset;
                break;
            case LANGUAGES.TR:
                currentLanguage = LANGUAGES.TR;
                Debug.Log("System Language Turkish");
                langFile = Resources.Load("Languages/TR") as TextAsset;
                break;
            case LANGUAGES.ESP:
                currentLanguage = LANGUAGES.ESP;
                Debug.Log("System Language Espanol");
                langFile = Resources.Load("Languages/ESP") as TextAsset;
                break;
            default:
                currentLanguage = LANGUAGES.ENG;
                Debug.Log("System Language Default");
                langFile = Resources.Load("Languages/ENG") as TextAsset;
                break;
        }

        fileLines = langFile.text.Split("\n"[0]);
        foreach (var singleLine in fileLines)
        {
            singleLineElements = singleLine.Split(";"[0]);
            if (singleLineElements.Length == 2)
            {
                langDictionary.Add(singleLineElements[0], singleLineElements[1]);
            }
        }
    }
}
