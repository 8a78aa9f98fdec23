/*
 * Loads a tab-separated translation table into four dictionaries, one per language, and answers
 * lookups for the language code read from a text file in streaming assets. Awake keeps a single
 * persistent instance and starts LoadTextConfig, which reads the code first and then fills the
 * dictionaries. Until that finishes, Localize returns the key itself, or an empty string when
 * asked for one. Localize is static and reads the shared instance and code, so every caller sees
 * the same language.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LocalizationLoader : MonoBehaviour
{
    /// <summary>
    /// Each value is an index into dictionary; the same value plus one is that language's column in
    /// a table row, after the key column.
    /// </summary>
    public enum Language
    {
        EN,
        DE,
        FR,
        NL
    } // Language

    /// <summary>
    /// Localize matches this code exactly, so anything other than de, fr or nl falls back to
    /// English; the file's text is read without surrounding white space, such as a trailing newline.
    /// </summary>
    private static string currentLanguage = "en";
    public static LocalizationLoader localization;

    public TextAsset lang;

    public List<Dictionary<string, string>> dictionary = new List<Dictionary<string, string>>();

    public IEnumerator LoadTextConfig()
    {
        //--- Where are we getting our Files from?
        string filePath = Path.Combine(Application.streamingAssetsPath, "language.txt");
        var loadingPath = "file://" + filePath;

        //--- Create a new WWW Object called localFile and equal it to the path and file we just setup.
        WWW localFile = new WWW(loadingPath);

        // Waits for the file read to finish; if the returned text is empty, the current code is
        // left unchanged.
        yield return localFile;

        if (localFile != null && !string.IsNullOrEmpty(localFile.text))
        {
            currentLanguage = localFile.text.Trim();
        }

        if (string.IsNullOrEmpty(currentLanguage))
        {
            currentLanguage = "en";
        }

        LoadAsset(lang);
    }

    public static string Localize(string key, bool returnEmpty = false)
    {
        if (localization == null || localization.dictionary == null || localization.dictionary.Count == 0)
        {
            if (returnEmpty)
            {
                return "";
            }
            else
            {
                return key;
            }
        }

        // For example, the code fr looks only in dictionary[2]; a key missing there goes to the
        // return below rather than to English.
        switch (currentLanguage)
        {
            case "de":
                if (localization.dictionary[(int)Language.DE].ContainsKey(key)) return localization.dictionary[(int)Language.DE][key];
                break;
            case "fr":
                if (localization.dictionary[(int)Language.FR].ContainsKey(key)) return localization.dictionary[(int)Language.FR][key];
                break;
            case "nl":
                if (localization.dictionary[(int)Language.NL].ContainsKey(key)) return localization.dictionary[(int)Language.NL][key];
                break;
            default:
                if (localization.dictionary[(int)Language.EN].ContainsKey(key)) return localization.dictionary[(int)Language.EN][key];
                break;
        }

        if (returnEmpty)
        {
            return "";
        }

        return key;
    }

    private void LoadAsset(TextAsset asset)
    {
        // Empty lines, including a trailing one, are dropped; Windows line endings split as well.
        string[] lines = asset.text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

        // The order must match the Language enum, because every lookup indexes by its values.
        dictionary.Add(new Dictionary<string, string>()); // EN
        dictionary.Add(new Dictionary<string, string>()); // DE
        dictionary.Add(new Dictionary<string, string>()); // FR
        dictionary.Add(new Dictionary<string, string>()); // NL

        foreach (string line in lines)
        {
            string[] words = line.Split(new string[] { "\t" }, StringSplitOptions.RemoveEmptyEntries);
            // A row needs a key and four translations; because empty cells are removed, a blank
            // cell moves later cells one column left. For a duplicate key the first row is kept.
            if (words.Length >= 5 && !dictionary[(int)Language.EN].ContainsKey(words[(int)Language.EN])) {
                dictionary[(int)Language.EN].Add(words[(int)Language.EN], words[(int)Language.EN + 1]);
                dictionary[(int)Language.DE].Add(words[(int)Language.EN], words[(int)Language.EN + 2]);
                dictionary[(int)Language.FR].Add(words[(int)Language.EN], words[(int)Language.EN + 3]);
                dictionary[(int)Language.NL].Add(words[(int)Language.EN], words[(int)Language.EN + 4]);
            }
        }
    }

    void Awake()
    {
        // Any later copy is destroyed, so the table is loaded once by the persistent instance.
        if (localization != this && localization != null)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            localization = this;
        
            StartCoroutine(LoadTextConfig());
        }
    }
}
