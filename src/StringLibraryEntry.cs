using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One text of a string library: its key and its translations, one per language code ("en", "fr",
/// "pt-br", ...).
/// </summary>
[Serializable]
public class StringLibraryEntry
{
    [Serializable]
    public class Translation
    {
        public string Language;
        public string Text;
    }

    [SerializeField]
    private string m_key;

    [SerializeField]
    private List<Translation> m_translations = new List<Translation>();

    public StringLibraryEntry(string a_key)
    {
        m_key = a_key;
    }

    public string Key
    {
        get { return m_key; }
    }

    /// <summary>
    /// The text in a_language. A language without a translation falls back to the default
    /// language, and an entry with neither gives an empty text.
    /// </summary>
    public string GetText(string a_language)
    {
        Translation fallback = null;
        foreach (Translation translation in m_translations)
        {
            if (translation.Language == a_language)
            {
                return translation.Text;
            }

            if (translation.Language == LanguageManager.DefaultLanguage)
            {
                fallback = translation;
            }
        }

        return fallback != null ? fallback.Text : string.Empty;
    }
}
