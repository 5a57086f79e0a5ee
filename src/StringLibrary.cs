using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A component holding texts by key, each in several languages. A key that the library does not
/// hold is looked for in its nested libraries, depth first and in their order, each library at
/// most once. Texts are given in the language that the LanguageManager has current.
/// </summary>
[ExecuteInEditMode]
public class StringLibrary : MonoBehaviour
{
    public const string DECKBUILDER_ALL = "DECKBUILDER_ALL";

    [SerializeField]
    private List<StringLibraryEntry> m_entries = new List<StringLibraryEntry>();

    [SerializeField]
    private List<StringLibrary> m_nestedLibraries = new List<StringLibrary>();

    private Dictionary<string, StringLibraryEntry> m_entriesByKey;

    /// <summary>
    /// The libraries searched after this one: those set in the inspector and those added at run
    /// time, in that order.
    /// </summary>
    public virtual IEnumerable<StringLibrary> NestedLibraries
    {
        get
        {
            for (int i = 0; i < m_nestedLibraries.Count; i++)
            {
                yield return m_nestedLibraries[i];
            }
        }
    }

    public virtual void Awake()
    {
        BuildLookup();
    }

    protected virtual void OnDestroy()
    {
        m_entriesByKey = null;
    }

    /// <summary>
    /// Finds the entry for a_key in a_library or its nested libraries, or null when none holds it.
    /// </summary>
    public static StringLibraryEntryInfo GetEntryInfoByKey(string a_key, StringLibrary a_library)
    {
        if (string.IsNullOrEmpty(a_key) || a_library == null)
        {
            return null;
        }

        return a_library.FindEntry(a_key, new HashSet<StringLibrary>());
    }

    /// <summary>
    /// The text for a_key in the current language. A key that no library holds is given back as
    /// it is, so a missing text shows its key.
    /// </summary>
    public string Localise(string a_key)
    {
        StringLibraryEntryInfo info = GetEntryInfoByKey(a_key, this);
        if (info == null)
        {
            return a_key;
        }

        LanguageManager languageManager = LanguageManager.Instance;
        string language = languageManager != null ? languageManager.CurrentLanguage : LanguageManager.DefaultLanguage;
        return info.Entry.GetText(language);
    }

    /// <summary>
    /// Adds an empty entry under a_key to this library and returns it.
    /// </summary>
    public StringLibraryEntry AddKey(string a_key)
    {
        StringLibraryEntry entry = new StringLibraryEntry(a_key);
        m_entries.Add(entry);
        Lookup[a_key] = entry;
        return entry;
    }

    public void AddNestedLibrary(StringLibrary a_library)
    {
        m_nestedLibraries.Add(a_library);
    }

    /// <summary>
    /// Takes out one library added by AddNestedLibrary, so paired adds and removes balance.
    /// </summary>
    public void RemoveNestedLibtrary(StringLibrary a_library)
    {
        m_nestedLibraries.Remove(a_library);
    }

    private Dictionary<string, StringLibraryEntry> Lookup
    {
        get
        {
            if (m_entriesByKey == null)
            {
                BuildLookup();
            }
            return m_entriesByKey;
        }
    }

    private void BuildLookup()
    {
        m_entriesByKey = new Dictionary<string, StringLibraryEntry>();
        foreach (StringLibraryEntry entry in m_entries)
        {
            // The first entry of a key wins, as the tools list it.
            if (!m_entriesByKey.ContainsKey(entry.Key))
            {
                m_entriesByKey.Add(entry.Key, entry);
            }
        }
    }

    private StringLibraryEntryInfo FindEntry(string a_key, HashSet<StringLibrary> a_visited)
    {
        if (!a_visited.Add(this))
        {
            return null;
        }

        StringLibraryEntry entry;
        if (Lookup.TryGetValue(a_key, out entry))
        {
            return new StringLibraryEntryInfo(entry, this);
        }

        foreach (StringLibrary nested in NestedLibraries)
        {
            if (nested == null)
            {
                continue;
            }

            StringLibraryEntryInfo info = nested.FindEntry(a_key, a_visited);
            if (info != null)
            {
                return info;
            }
        }

        return null;
    }
}
