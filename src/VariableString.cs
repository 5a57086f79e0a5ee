using System;
using UnityEngine;

/// <summary>
/// A text of a string library whose key is set in code or by the tools rather than only in the
/// inspector. Reads like a StringLink, and can check that its key is present in a library.
/// </summary>
[Serializable]
public class VariableString : IStringLibraryReader, IValidatable
{
    [SerializeField]
    private string m_key;

    public VariableString()
    {
    }

    public string Key
    {
        get { return m_key; }
    }

    public bool HasKey
    {
        get { return !string.IsNullOrEmpty(m_key); }
    }

    public string GetValue(StringLibrary a_library)
    {
        return a_library.Localise(m_key);
    }

    /// <summary>
    /// The text as the tools show it: empty without a key, else the text in the current language.
    /// </summary>
    public string GetPreview(StringLibrary a_library)
    {
        if (!HasKey)
        {
            return string.Empty;
        }

        return GetValue(a_library);
    }

    /// <summary>
    /// Points this string at a_key. Given the library the key belongs to, a key that library does
    /// not hold is still set, and reported.
    /// </summary>
    public void SetKey(string a_key, StringLibrary a_library)
    {
        m_key = a_key;

        if (a_library != null && StringLibrary.GetEntryInfoByKey(a_key, a_library) == null)
        {
            Debug.LogWarning("Key " + a_key + " is not in string library " + a_library.name, a_library);
        }
    }

    /// <summary>
    /// Reports a missing key, or a key that the card's string library cannot find, under a_label.
    /// </summary>
    public void CheckConfig(string a_label, Card a_card)
    {
        if (!HasKey)
        {
            Debug.LogError(a_label + " has no string key", a_card);
        }
        else if (StringLibrary.GetEntryInfoByKey(m_key, a_card.StringLibrary) == null)
        {
            Debug.LogError(a_label + " key " + m_key + " is not in the string library of " + a_card.name, a_card);
        }
    }
}
