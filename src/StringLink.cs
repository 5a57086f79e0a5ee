using System;
using UnityEngine;

/// <summary>
/// A serialized reference to one text of a string library by its key. The text itself is read
/// through the library handed to GetValue, in the current language.
/// </summary>
[Serializable]
public class StringLink : IStringLibraryReader
{
    [SerializeField]
    private string m_key;

    public StringLink()
    {
    }

    public StringLink(string a_key)
    {
        m_key = a_key;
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
    /// Points this link at a_key. Given the library the key belongs to, a key that library does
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
}
